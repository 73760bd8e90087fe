/*
 * Reads a package through a stream it owns unless told to leave it open, exposing Stream-like read
 * and seek members without deriving from Stream. ReadHeader and ReadRedcords parse the fixed
 * header and return the raw index bytes. Instance resource calls share one lazily created
 * ResourceExtractor over baseStream. Static helpers open the file themselves and dispose it once
 * the data is copied into memory. Header and index problems surface as InvalidPackageException
 * wrapping an InvalidDataException, named after the file when the stream is a FileStream.
 */
using System;
using System.IO;

using Sims4.GameData.Exceptions;

namespace Sims4.GameData.IO {
    public class PackageStreamReader : IDisposable {
        Stream baseStream;
        /// <summary>
        /// Only the (Stream, bool) constructor can set this true; the filename constructors always
        /// own the FileStream they open.
        /// </summary>
        bool leaveOpen;

        /// <summary>
        /// Created on the first resource call and reused by every later one on this reader.
        /// </summary>
        ResourceExtractor resourceExtractor;

        public PackageStreamReader(Stream stream) {
            baseStream = stream ?? throw new ArgumentNullException(nameof(stream));
            leaveOpen = false;
        }

        public PackageStreamReader(Stream stream, bool leaveOpen) {
            baseStream = stream ?? throw new ArgumentNullException(nameof(stream));
            this.leaveOpen = leaveOpen;
        }

        /// <summary>
        /// The file is opened read-only for random access, sharing read, write and delete, so other
        /// processes may still change or remove it while it is being read.
        /// </summary>
        public PackageStreamReader(string filename) {
            baseStream = OpenFileStream(filename);
            leaveOpen = false;
        }

        public PackageStreamReader(string filename, int bufferSize) {
            baseStream = OpenFileStream(filename, bufferSize);
            leaveOpen = false;
        }

        public Stream BaseStream => baseStream;

        public bool CanRead => baseStream.CanRead;

        public bool CanSeek => baseStream.CanSeek;

        /// <summary>
        /// The reader is read-only: Flush, SetLength and Write all throw NotSupportedException.
        /// </summary>
        public bool CanWrite => false;

        public long Length => baseStream.Length;

        public long Position {
            get {
                return baseStream.Position;
            }
            set {
                baseStream.Position = value;
            }
        }

        public void Flush() {
            throw new NotSupportedException();
        }

        public int Read(byte[] buffer, int offset, int count) {
            return baseStream.Read(buffer, offset, count);
        }

        public long Seek(long offset, SeekOrigin origin) {
            return baseStream.Seek(offset, origin);
        }

        public void SetLength(long value) {
            throw new NotSupportedException();
        }

        public void Write(byte[] buffer, int offset, int count) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// baseStream is nulled even when leaveOpen keeps the stream alive, so the reader cannot
        /// touch it after disposal.
        /// </summary>
        protected void Dispose(bool disposing) {
            if (disposing && !leaveOpen) {
                if (baseStream != null)
                    baseStream.Dispose();
            }
            baseStream = null;
        }

        public void Dispose() {
            Dispose(true);
            GC.Collect();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Rewinds to 0 only when the stream can seek and read and is not already there. It then
        /// needs 96 bytes from one Read; fewer throws InvalidPackageException.
        /// </summary>
        public byte[] ReadHeader() {
            byte[] header = new byte[96];
            if (baseStream.CanSeek && baseStream.CanRead) {
                if (baseStream.Position > 0) {
                    baseStream.Position = 0;
                }
            }
            if (baseStream.Read(header, 0, 96) < 96) ThrowInvalidPackageError(baseStream, 1, "Header size is too short");
            return header;
        }

        /// <summary>
        /// Re-reads the header, so the stream position moves. A zero count returns an empty array.
        /// The offset is the 64-bit value at byte 64, falling back to the 32-bit value at 40 when
        /// that is zero. The size is read at 44.
        /// </summary>
        public byte[] ReadRedcords() {
            byte[] header = ReadHeader();
            uint idx_rec_count = BitConverter.ToUInt32(header, 36);
            if (idx_rec_count == 0)
                return new byte[0];
            ulong idx_rec_offset = BitConverter.ToUInt64(header, 64);
            if (idx_rec_offset == 0)
                idx_rec_offset = BitConverter.ToUInt32(header, 40);
            uint idx_size = BitConverter.ToUInt32(header, 40 + 4);
            ulong streamLength = (ulong)baseStream.Length;
            // The offset is checked first, so the subtraction cannot wrap. Example: length 1000,
            // offset 900, size 200 gives 200 > 100, which throws.
            if (idx_rec_offset > streamLength || idx_size > streamLength - idx_rec_offset)
                ThrowInvalidPackageError(baseStream, 1, "Index size exceeds package length");
            
            baseStream.Seek((long)idx_rec_offset, SeekOrigin.Begin);

            uint num = idx_size;

            byte[] array = new byte[num];
            _ = baseStream.Read(array, 0, (int)num);
            return array;
        }

        /// <summary>
        /// Returns a live window over baseStream rather than a copy, so it must be read before the
        /// reader is disposed; the Extract methods copy into memory instead.
        /// </summary>
        public Stream OpenResource(Package.IndexEntry indexEntry) {
            if (resourceExtractor == null)
                resourceExtractor = new ResourceExtractor();
            return resourceExtractor.OpenResource(baseStream, indexEntry);
        }

        public Stream[] OpenResources(params Package.IndexEntry[] indexEntries) {
            if (resourceExtractor == null)
                resourceExtractor = new ResourceExtractor();
            return resourceExtractor.OpenResources(baseStream, indexEntries);
        }

        public Stream ExtractResource(Package.IndexEntry indexEntry) {
            if (resourceExtractor == null)
                resourceExtractor = new ResourceExtractor();
            return resourceExtractor.ExtractResource(baseStream, indexEntry);
        }

        public Stream[] ExtractResources(params Package.IndexEntry[] indexEntries) {
            if (resourceExtractor == null)
                resourceExtractor = new ResourceExtractor();
            return resourceExtractor.ExtractResources(baseStream, indexEntries);
        }

        static Stream OpenFileStream(string packageFilename, int bufferSize = 4096) {
            return new FileStream(packageFilename, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete, bufferSize, FileOptions.RandomAccess);
        }

        /// <summary>
        /// Deleted, zero-size or empty entries return null without opening the file. This differs
        /// from the extractor, which gives an empty MemoryStream for zero size. Otherwise the data
        /// is copied into memory before the file stream is disposed.
        /// </summary>
        public static Stream ExtractResource(string packageFilename, Package.IndexEntry indexEntry) {
            if (packageFilename == null) throw new ArgumentNullException(nameof(packageFilename));
            if (indexEntry.mnCompressionType == Package.CompressionType.DeletedRecord
            || indexEntry.mnSize == 0 || indexEntry.IsEmpty)
                return null;
            using (var packageStream = OpenFileStream(packageFilename))
                return ExtractResource(packageStream, indexEntry);
        }

        /// <summary>
        /// Uses a fresh extractor each call; the caller keeps ownership of packageStream.
        /// </summary>
        public static Stream ExtractResource(Stream packageStream, Package.IndexEntry indexEntry) {
            return ExtractResources(packageStream, indexEntry)[0];
        }

        /// <summary>
        /// Counts the entries that would yield no data. If all of them are like that, no file is
        /// opened. For example, three entries with two deleted and one of zero size give rLen 0 and
        /// a Stream[3] of nulls. A null or empty input gives an empty array.
        /// </summary>
        public static Stream[] ExtractResources(string packageFilename, params Package.IndexEntry[] indexEntries) {
            if (packageFilename == null) throw new ArgumentNullException(nameof(packageFilename));
            if (indexEntries != null && indexEntries.Length > 0) {
                int len = indexEntries.Length;
                int rLen = len;
                for (int i = 0; i < len; i++) {
                    if (indexEntries[i].mnCompressionType == Package.CompressionType.DeletedRecord
                    || indexEntries[i].mnSize == 0 || indexEntries[i].IsEmpty)
                        --rLen;
                }
                if (rLen > 0) {
                    using (var packageStream = OpenFileStream(packageFilename))
                        return ExtractResources(packageStream, indexEntries);
                } else {
                    return new Stream[len];
                }
            } else {
                return new Stream[0];
            }
        }

        public static Stream[] ExtractResources(Stream packageStream, params Package.IndexEntry[] indexEntries) {
            return new ResourceExtractor().ExtractResources(packageStream, indexEntries);
        }
        
        /// <summary>
        /// Type 1 wraps an InvalidDataException, 2 a NotSupportedException, and any other value a
        /// plain Exception. A null message means no inner exception. It always ends by throwing.
        /// </summary>
        static void ThrowInvalidPackageError(Stream stream, int type, string message)
        {
            Exception innerException;
            if (message != null)
            {
                switch (type)
                {
                    case 1:
                        innerException = new InvalidDataException(message);
                        break;
                    case 2:
                        innerException = new NotSupportedException(message);
                        break;
                    default:
                        innerException = new Exception(message);
                        break;
                }
            }
            else
            {
                innerException = null;
            }
            ThrowInvalidPackageError(stream, innerException);
        }
        
        /// <summary>
        /// A non-file stream, or any failure while reading Name, leaves filename null, so the
        /// exception is still thrown without the quoted name.
        /// </summary>
        static void ThrowInvalidPackageError(Stream stream, Exception innerException = null) {
            string filename;
            try {
                filename = (stream as FileStream)?.Name;
            } catch {
                filename = null;
            }
            throw new InvalidPackageException(filename, innerException);
        }
    }
}
