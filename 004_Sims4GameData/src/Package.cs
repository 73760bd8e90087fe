/*
 * Reads package files. Open parses the 96-byte header, checks the signature and version, seeks to
 * the index record and decodes its entries into IndexEntry values, which Find and FindAll then
 * filter by type, group and instance. The resource readers seek to an entry's position and return
 * or write its bytes, inflating ZLIB data with DeflateStream or expanding the internal format with
 * OldDecompress. A package either keeps the stream it was parsed from, which all readers then
 * share and reposition, or keeps only a file name and opens a fresh file stream for each read.
 * Dispose releases a kept stream unless leaveOpen was set, and drops the entry table.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

using Sims4.GameData.Exceptions;
using Sims4.GameData.IO;

namespace Sims4.GameData
{
    /// <summary>
    /// Holds the parsed header and entry table of one package plus the source of its resource
    /// bytes: a kept stream, a file name, or neither. With neither, the instance readers return
    /// null or write nothing.
    /// </summary>
    public class Package : IDisposable
    {
        #region File Types
        /// <summary>
        /// Compared against the first four header bytes read as one native uint; any other value
        /// except DBPP is reported as not a package.
        /// </summary>
        internal const uint DBPF = 0x46504244; // 0x44 0x42 0x50 0x46; // DBPF
        /// <summary>
        /// A second recognised signature, which Open rejects as not supported instead of as not a
        /// package.
        /// </summary>
        internal const uint DBPP = 0x50504244; // 0x44 0x42 0x50 0x50;

        /// <summary>
        /// Two consecutive uints read straight from the header by pointer cast, so the field order
        /// must stay major then minor.
        /// </summary>
        internal struct PPVersion
        {
            public uint major;
            public uint minor;
            public PPVersion(uint major, uint minor)
            {
                this.major = major;
                this.minor = minor;
            }

            public override string ToString()
            {
                // For example, major 2 and minor 1 print as 2.1.
                return major + "." + minor;
            }
        }

        #endregion

        /// <summary>
        /// Wraps the entry array. Dispose sets it to null, after which Entries also returns null.
        /// </summary>
        struct PPIndex
        {
            public IndexEntry[] entries;

            public override string ToString()
            {
                if (entries != null) return entries.Length + " entries";
                return "0 entries";
            }
        }

        /// <summary>
        /// Returns the live array rather than a copy, so a caller that changes it also changes what
        /// Find, FindAll and the index-based overloads see.
        /// </summary>
        public Package.IndexEntry[] Entries { get { return index.entries; } }

        /// <summary>
        /// Parses the file and then lets its stream go; the package keeps only the file name, so
        /// each later resource read opens its own file stream.
        /// </summary>
        public static Package Open(string filename)
        {
            Package package;
            // keepStream and leaveOpen are both false, so Open disposes this stream itself before
            // the using block releases it again.
            using (var stream = OpenFileStream(filename))
            {
                package = Open(stream, false, false);
                package.filename = filename;
            }
            return package;
        }

        /// <summary>
        /// Keeps the given stream for later reads and takes ownership of it, so Dispose will close
        /// it.
        /// </summary>
        public static Package Open(Stream stream)
        {
            return Open(stream, true, false);
        }

        /// <summary>
        /// keepStream stores the stream for resource reads, and leaveOpen stops both this method
        /// and Dispose from closing it. With neither flag the stream is disposed before returning,
        /// and the package can then read no resources because no file name is set on this path.
        /// </summary>
        public static unsafe Package Open(Stream stream, bool keepStream, bool leaveOpen)
        {
            uint signature;
            var buffer = new byte[96];
            // A single Read may return fewer bytes than asked for; the two length checks below
            // treat a short read as a bad header.
            var index = stream.Read(buffer, 0, 96);

            // Fewer than four bytes cannot hold a signature; this throws with no inner exception.
            if (index < 4) ThrowInvalidPackageError(stream);

            fixed (byte* _headerBuffer = &buffer[0])
            {
                signature = *(uint*)_headerBuffer;

                if (signature != DBPF)
                {
                    if (signature == DBPP)
                        ThrowInvalidPackageError(stream, 2, "Not Supported package file!");
                    else
                        ThrowInvalidPackageError(stream, 1, "Not a package file!");
                }
            }

            // The signature is checked before the length, so a short file that is not a package
            // gets the more specific message.
            if (index < 96) ThrowInvalidPackageError(stream, 1, "Header size is too short");

            Package ret = new Package();

            // The pointer starts at byte 4, so fields[k] is the uint at file offset 4 + 4k. For
            // example, fields[8], the entry count, sits at offset 36, and fields[0xA], the index
            // size, sits at offset 44.
            fixed (byte* _headerBuffer = &buffer[4])
            {
                uint* fields = (uint*)_headerBuffer;

                ret.header.mnFileIdentifier = signature;
                // Covers fields[0] and fields[1] as major and minor; the user version follows at
                // file offset 12.
                ret.header.mnFileVersion = *((PPVersion*)_headerBuffer);
                ret.header.mnUserVersion = *((PPVersion*)(_headerBuffer + 0x8));
                ret.header.unused1 = fields[0x4];
                ret.header.mnCreationTime = fields[0x5];
                ret.header.mnUpdatedTime = fields[0x6];
                ret.header.unused2 = fields[0x7];
                ret.header.mnIndexRecordEntryCount = fields[0x8];
                ret.header.mnIndexRecordPositionLow = fields[0x9];
                ret.header.mnIndexRecordSize = fields[0xA];
                ret.header.unused3 = new uint[] { fields[0xB], fields[0xC], fields[0xD] };
                ret.header.unused4 = fields[0xE];
                // Offset 0x3C from byte 4 is file offset 64, a 64-bit position that overlaps
                // fields[0xF] and fields[0x10]; for that reason neither of those two is read as a
                // separate field.
                ret.header.mnIndexRecordPosition = *((ulong*)(_headerBuffer + 0x3C));
                // fields[0x16] ends at file offset 96, the last byte of the buffer.
                ret.header.unused5 = new uint[] { fields[0x11], fields[0x12], fields[0x13], fields[0x14], fields[0x15], fields[0x16], };
            }

            // Throws when either part is below its bound: 2.1 and 3.1 pass, while 2.0 and 1.5 both
            // throw InvalidPackageFormatException.
            if ((ret.header.mnFileVersion.major < 2) || (ret.header.mnFileVersion.minor < 1))
                throw new InvalidPackageFormatException((int)ret.header.mnFileVersion.major, (int)ret.header.mnFileVersion.minor);

            // An empty package gets a zero-length array, so Find, FindAll and Entries never see
            // null before Dispose.
            if (ret.header.mnIndexRecordEntryCount == 0)
                ret.index.entries = new IndexEntry[0];
            else
            {
                // The 64-bit position is used whenever it is nonzero; only a zero there falls back
                // to the 32-bit position from offset 40.
                stream.Seek((long)(ret.header.mnIndexRecordPosition != 0 ? ret.header.mnIndexRecordPosition : ret.header.mnIndexRecordPositionLow), SeekOrigin.Begin);

                var flagsData = new byte[4];
                // The index record opens with a flags word saying which key parts are shared by
                // every entry.
                if (stream.Read(flagsData, 0, 4) < 4) ThrowInvalidPackageError(stream, 1, "Read Flags Error!");

                var flags = (Flags)BitConverter.ToUInt32(flagsData, 0);

                // The stream now sits just past the flags word, which is where ReadEntries expects
                // any shared constant values.
                ret.index.entries = ReadEntries(stream, ret.header.mnIndexRecordSize, flags, (int)ret.header.mnIndexRecordEntryCount);
            }

            // Order matters: with leaveOpen the stream is never disposed here, even when it is not
            // kept, and it is closed only when both flags are false.
            if (keepStream) ret.stream = stream;
            if (leaveOpen) ret.leaveOpen = true;
            else if (!keepStream)
            {
                stream.Dispose();
                ret.stream = null;
            }

            return ret;
        }

        /// <summary>
        /// Decodes count entries from the current stream position. On disk a full entry is eight
        /// uints, but each flag for a constant type, group or instance high part moves that uint
        /// out of every entry into one shared value stored after the flags, which shrinks each
        /// entry by four bytes. Full entries are copied by casting the buffer to IndexEntry, and
        /// compact ones are rebuilt uint by uint in a 32-byte scratch buffer.
        /// </summary>
        private static unsafe IndexEntry[] ReadEntries(Stream stream, uint indexRecordSize, Flags flags, int count)
        {
            var entries = new Package.IndexEntry[count];

            var entrySize = 32u;
            // constBuffer also serves as the scratch entry. Slots 0 to 2 hold the shared values
            // and are never overwritten for a constant field, so each rebuilt entry inherits them.
            var constBuffer = new byte[32];
            // The reserved bit is not tested, so it changes neither the entry size nor the values
            // read here.
            if (flags != Flags.none)
            {
                if ((flags & Flags.constantType) == Flags.constantType)
                {
                    stream.Read(constBuffer, 0, 4);
                    entrySize -= 4;
                }
                if ((flags & Flags.constantGroup) == Flags.constantGroup)
                {
                    stream.Read(constBuffer, 4, 4);
                    entrySize -= 4;
                }
                if ((flags & Flags.constantInstanceEx) == Flags.constantInstanceEx)
                {
                    stream.Read(constBuffer, 8, 4);
                    entrySize -= 4;
                }
            }

            // 36 - entrySize is the byte count already taken from the record: 4 for the flags plus
            // 4 per constant. With constant type and group, entrySize is 24 and the header is 12
            // bytes, so 100 entries need an index size of at least 2412. The first test keeps the
            // unsigned subtraction in the second from wrapping.
            if (indexRecordSize < 36 - entrySize || (ulong)count * entrySize > indexRecordSize - (36 - entrySize))
                ThrowInvalidPackageError(stream, 1, "Index size is too short");

            // The buffer is sized from the declared index size, which may exceed count *
            // entrySize; any extra bytes are read but not used.
            var entryBuffer = new byte[indexRecordSize - (36 - entrySize)];
            var entryBytes = stream.Read(entryBuffer, 0, entryBuffer.Length);

            // Open calls this only with a nonzero count, and the size check then guarantees a
            // non-empty buffer, so taking element 0 is valid.
            fixed (byte* _entryBuffer = &entryBuffer[0])
            {
                if (entrySize == 32)
                {
                    var src = (Package.IndexEntry*)_entryBuffer;
                    // This direct copy relies on IndexEntry's sequential 32-byte layout matching a
                    // full on-disk entry.
                    for (var i = 0; i < count; i++) entries[i] = (src)[i];
                }
                else
                {
                    fixed (byte* _constBuffer = &constBuffer[0])
                    {
                        var dest = (uint*)_constBuffer;
                        var src = (uint*)_entryBuffer;
                        // loc is a running uint cursor through entryBuffer. Because this branch
                        // has at least one constant field, it advances by 5 to 7 per entry.
                        var loc = 0u;
                        for (var i = 0; i < count; i++)
                        {
                            if ((flags & Flags.constantType) == 0) *dest = *(src + loc++);
                            if ((flags & Flags.constantGroup) == 0) *(dest + 1) = *(src + loc++);
                            if ((flags & Flags.constantInstanceEx) == 0) *(dest + 2) = *(src + loc++);

                            *(dest + 3) = *(src + (loc++));
                            *(dest + 4) = *(src + (loc++));
                            *(dest + 5) = *(src + (loc++));
                            *(dest + 6) = *(src + (loc++));
                            *(dest + 7) = *(src + (loc++));

                            // The scratch buffer is copied out by value, so reusing it for the
                            // next entry leaves this one intact.
                            entries[i] = (*(Package.IndexEntry*)_constBuffer);
                        }
                    }
                }
            }

            return entries;
        }

        /// <summary>
        /// Maps type 1 to InvalidDataException, type 2 to NotSupportedException and any other value
        /// to Exception, then throws. A null message means no inner exception.
        /// </summary>
        static void ThrowInvalidPackageError(Stream stream, int type, string message)
        {
            Exception inner;

            if (message == null) inner = null;
            else switch (type)
                {
                    default: inner = new Exception(message); break;
                    case 1: inner = new InvalidDataException(message); break;
                    case 2: inner = new NotSupportedException(message); break;
                }

            ThrowInvalidPackageError(stream, inner);
        }

        /// <summary>
        /// Always throws InvalidPackageException and never returns. The file name is taken only
        /// from a FileStream, and any failure while reading it is swallowed so that the package
        /// error is the one that surfaces.
        /// </summary>
        static void ThrowInvalidPackageError(Stream stream, Exception innerException = null)
        {
            string fileName;

            try { fileName = (stream as FileStream)?.Name; }
            catch { fileName = null; }

            throw new InvalidPackageException(fileName, innerException);
        }

        #region Instance members

        public string FileName => filename;

        /// <summary>
        /// Returns the first entry that matches every key part given, where a null argument means
        /// that part is ignored. If all three arguments are null it returns null instead of the
        /// first entry. Deleted records are skipped unless includeDeleted is set.
        /// </summary>
        public IndexEntry? Find(uint? type, uint? group, ulong? instance, bool includeDeleted = false)
        {
            var byType = (type != null);
            var byGroup = (group != null);
            var byInstance = (instance != null);

            if (byType || byGroup || byInstance)
            {
                var typeValue = (uint)(byType ? type.Value : 0);
                var groupValue = (uint)(byGroup ? group.Value : 0);
                // The 64-bit instance splits into high and low halves: 0x0000000100000002 gives
                // instanceEx 1 and instance 2.
                var instanceExValue = (uint)(byInstance ? (instance.Value >> 32) : 0);
                var instanceValue = (uint)(byInstance ? instance.Value : 0);

                // FirstOrDefault on a struct array yields a zeroed entry when nothing matches,
                // which cannot be told apart from a real entry. The lambda therefore records in
                // success whether the last tested entry matched, and since the search stops at the
                // first match, success is true exactly when one was found.
                var success = false;
                var wantedEntry = index.entries.FirstOrDefault(entry =>
                {
                    if (!includeDeleted && entry.mnCompressionType == CompressionType.DeletedRecord)
                        return false;

                    // Each clause means either that the part is not being filtered or that the
                    // filter matched. When byType is false, both sides are false and the clause
                    // holds; when it is true, the clause reduces to entry.mType == typeValue. The
                    // non-short-circuit & evaluates all three clauses.
                    return success = (
                        byType == (byType && entry.mType == typeValue) &
                        byGroup == (byGroup && entry.mGroup == groupValue) &
                        byInstance == (byInstance && entry.mInstanceEx == instanceExValue && entry.mInstance == instanceValue));
                });

                if (success) return wantedEntry;
            }

            return null;
        }

        /// <summary>
        /// Uses the same matching as Find but returns every match lazily, so the query runs again
        /// each time it is enumerated. With no key part given it returns the whole array, deleted
        /// records included, whatever includeDeleted says.
        /// </summary>
        public IEnumerable<IndexEntry> FindAll(uint? type, uint? group, ulong? instance, bool includeDeleted = false)
        {
            var byType = (type != null);
            var byGroup = (group != null);
            var byInstance = (instance != null);

            if (byType || byGroup || byInstance)
            {
                var typeValue = (uint)(byType ? type.Value : 0);
                var groupValue = (uint)(byGroup ? group.Value : 0);
                var instanceExValue = (uint)(byInstance ? (instance.Value >> 32) : 0);
                var instanceValue = (uint)(byInstance ? instance.Value : 0);

                return index.entries.Where(entry =>
                {
                    if (!includeDeleted && entry.mnCompressionType == CompressionType.DeletedRecord) return false;

                    return (
                        byType == (byType && entry.mType == typeValue) &
                        byGroup == (byGroup && entry.mGroup == groupValue) &
                        byInstance == (byInstance && entry.mInstanceEx == instanceExValue && entry.mInstance == instanceValue));
                });
            }

            return index.entries;
        }

        #region Resource Extraction

        #region GetResource

        [Obsolete("See OpenResource() or ExtractResource()")]
        public Stream GetResource(int index)
        {
            // The index refers to Entries, so an out-of-range value throws from the array access.
            return GetResource(this.index.entries[index]);
        }

        /// <summary>
        /// Reads one entry's bytes fully into a memory stream. The input is the kept stream or,
        /// failing that, a file stream opened from the file name and closed before returning; with
        /// neither it returns null. Deleted entries also return null.
        /// </summary>
        [Obsolete("See OpenResource() or ExtractResource()")]
        public Stream GetResource(IndexEntry indexEntry)
        {
            if (indexEntry.mnCompressionType == CompressionType.DeletedRecord) return null;

            Stream input;
            if (this.stream == null)                { if (this.filename != null) input = OpenFileStream(this.filename); else input = null; }
            else                                    input = this.stream;

            // closeInput is true only for a stream opened here, so a read never closes the
            // package's own stream.
            var closeInput = (input != null && input != this.stream);
            if (input != null)
            {
                input.Seek((long)indexEntry.mnPosition, SeekOrigin.Begin);
                byte[] data;
                if (indexEntry.mnCompressionType != CompressionType.Uncompressed)
                {
                    if (indexEntry.mnCompressionType == CompressionType.ZLIB)
                    {
                        // The output buffer is fixed at mnSizeDecompressed. A MemoryStream over a
                        // supplied array cannot grow, so a larger inflated payload makes CopyTo
                        // throw.
                        data = new byte[indexEntry.mnSizeDecompressed];
                        var stream = new MemoryStream(data, 0, data.Length, true, true);

                        var signature = new byte[2];
                        // DeflateStream reads raw deflate data, so the two-byte zlib header is
                        // read and checked here before inflation starts.
                        if (input.Read(signature, 0, 2) == 2 && signature[0] == 0x78)
                        {
                            if (signature[1] != 0x01 && signature[1] != 0xDA && signature[1] != 0x9C && signature[1] != 0x5E)
                                throw new InvalidDataException();

                            // leaveOpen is true, so input stays alive and is disposed only when
                            // closeInput shows it was opened here.
                            using (var zlib = new DeflateStream(input, CompressionMode.Decompress, true))
                                zlib.CopyTo(stream);
                            stream.Position = 0;

                            if (closeInput) input.Dispose();
                            return stream;
                        }

                        if (closeInput) input.Dispose();
                        throw new InvalidDataException();
                    }

                    if (indexEntry.mnCompressionType == CompressionType.InternalCompression)
                    {
                        // mnSize is the stored size. data[0] is then passed as the type byte that
                        // selects a 3- or 4-byte length field.
                        data = new byte[indexEntry.mnSize];
                        input.Read(data, 0, data.Length);

                        data = OldDecompress(ref data, data[0]);

                        if (closeInput) input.Dispose();
                        return new MemoryStream(data, 0, data.Length, true, true);
                    }

                    // Any other type, including StreamableCompression, falls through to the raw
                    // read below after this warning.
                    Console.WriteLine("Warning!  CompressionType 0x{0:x8} ({1}) not supported! RawData returned.", (uint)indexEntry.mnCompressionType, indexEntry.mnCompressionType);
                }

                data = new byte[indexEntry.mnSize];
                input.Read(data, 0, data.Length);

                if (closeInput) input.Dispose();
                return new MemoryStream(data, 0, data.Length, true, true);
            }

            if (closeInput) input.Dispose();
            return null;
        }

        /// <summary>
        /// Reads up to maxReadLength stored bytes, or all of them when it is 0 or less, into a
        /// buffer of mnSize bytes, then decodes from memory. The two-byte zlib header is skipped by
        /// offset without being checked.
        /// </summary>
        [Obsolete("See OpenResource() or ExtractResource()")]
        public Stream GetResource(IndexEntry indexEntry, int maxReadLength = 0)
        {
            if (indexEntry.mnCompressionType == CompressionType.DeletedRecord) return null;

            Stream input;
            if (this.stream == null)
            {
                if (this.filename != null)
                {
                    var fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    fs.Dispose();
                    input = OpenFileStream(this.filename); 
                }
                else input = null;
            }
            else input = this.stream;

            var closeInput = (input != null && input != this.stream);
            if (input != null)
            {
                input.Seek((long)indexEntry.mnPosition, SeekOrigin.Begin);
                var data = new byte[indexEntry.mnSize];
                // With maxReadLength 100 and mnSize 400, only the first 100 bytes are filled and
                // the remaining 300 stay zero.
                input.Read(data, 0, maxReadLength > 0 ? Math.Min(maxReadLength, data.Length) : data.Length);
                if (closeInput) input.Dispose();

                if (indexEntry.mnCompressionType != CompressionType.Uncompressed)
                {
                    byte[] newdata;

                    if (indexEntry.mnCompressionType == CompressionType.ZLIB)
                    {
                        newdata = new byte[indexEntry.mnSizeDecompressed];
                        var stream = new MemoryStream(newdata, 0, newdata.Length, true, true);

                        using (var zlib = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
                            zlib.CopyTo(stream);
                        stream.Position = 0;
                        return stream;
                    }

                    if (indexEntry.mnCompressionType == CompressionType.InternalCompression)
                    {
                        newdata = OldDecompress(ref data, data[0]);
                        return new MemoryStream(newdata, 0, newdata.Length, true, true);
                    }
                }

                return new MemoryStream(data, 0, data.Length, true, true);
            }

            return null;
        }

        [Obsolete("See OpenResource() or ExtractResource()")]
        public Stream GetResource(uint type, uint group, ulong instance)
        {
            // Matches the exact key, skips deleted entries, and returns null when nothing matches.
            var entry = Find(type, group, instance);
            if (entry.HasValue) return GetResource(entry.Value);
            return null;
        }

        #endregion

        #region GetResourceEx

        [Obsolete("See OpenResource() or ExtractResource()")]
        public Stream GetResourceEx(int index)
        {
            return GetResourceEx(this.index.entries[index]);
        }

        /// <summary>
        /// Works like GetResource but streams where it can: ZLIB data comes back as a DeflateStream
        /// over the input itself, and uncompressed or unknown data as a RangeStream over it, so
        /// nothing is buffered. For a file stream opened here, DeflateStream is given ownership of
        /// it through leaveOpen = false.
        /// </summary>
        [Obsolete("See OpenResource() or ExtractResource()")]
        public Stream GetResourceEx(IndexEntry indexEntry)
        {
            if (indexEntry.mnCompressionType == CompressionType.DeletedRecord) return null;

            Stream input;
            if (this.stream == null)                { if (this.filename != null) input = OpenFileStream(this.filename); else input = null; }
            else                                    input = this.stream;

            var closeInput = (input != null && input != this.stream);
            if (input != null)
            {
                input.Seek((long)indexEntry.mnPosition, SeekOrigin.Begin);
                if (indexEntry.mnCompressionType != CompressionType.Uncompressed)
                {
                    byte[] data;
                    if (indexEntry.mnCompressionType == CompressionType.ZLIB)
                    {
                        data = new byte[2];
                        // Only the first header byte is checked here; the second is consumed
                        // without validation.
                        if (input.Read(data, 0, 2) == 2 && data[0] == 0x78)
                            return new DeflateStream(input, CompressionMode.Decompress, !closeInput);

                        throw new InvalidDataException();
                    }

                    if (indexEntry.mnCompressionType == CompressionType.InternalCompression)
                    {
                        data = new byte[indexEntry.mnSize];
                        input.Read(data, 0, data.Length);

                        data = OldDecompress(ref data, data[0]);

                        if (closeInput) input.Dispose();
                        return new MemoryStream(data, 0, data.Length, true, true);
                    }

                    Console.WriteLine("Warning!  CompressionType 0x{0:x8} ({1}) not supported! RawData returned.", (uint)indexEntry.mnCompressionType, indexEntry.mnCompressionType);
                }

                return new RangeStream(input, (long)indexEntry.mnPosition, indexEntry.mnSize, false, !closeInput);
            }

            return null;
        }

        #endregion

        public Stream OpenResource(int index, bool raw = false)
        {
            return OpenResource(this.index.entries[index], raw);
        }

        /// <summary>
        /// Returns a stream for one entry, decoded unless raw is set. When it reads from a file it
        /// opened itself, it buffers the result in memory and closes the file. When it uses the
        /// kept stream, it returns a RangeStream or DeflateStream that reads straight from that
        /// shared stream, so any later call that seeks the stream moves the data under an
        /// unfinished reader. Deleted entries and packages with no source give null.
        /// </summary>
        public Stream OpenResource(IndexEntry indexEntry, bool raw = false)
        {
            if (indexEntry.mnCompressionType == CompressionType.DeletedRecord) return null;

            var closeInput = false;

            Stream input;
            if (this.stream == null)                { if (this.filename != null) { input = OpenFileStream(this.filename); closeInput = true; } else input = null; }
            else                                    input = this.stream;

            if (input != null)
            {
                // raw returns the stored bytes even for compressed entries.
                if (raw || indexEntry.mnCompressionType == CompressionType.Uncompressed)
                {
                    if (closeInput)
                    {
                        // The seek is needed here because this branch runs instead of the shared
                        // seek in the else branch.
                        input.Seek((long)indexEntry.mnPosition, SeekOrigin.Begin);
                        var data = new byte[indexEntry.mnSize];
                        input.Read(data, 0, data.Length);
                        input.Dispose();
                        return new MemoryStream(data, 0, data.Length, true, true);
                    }

                    return new RangeStream(input, (long)indexEntry.mnPosition, indexEntry.mnSize);
                }
                else
                {
                    input.Seek((long)indexEntry.mnPosition, SeekOrigin.Begin);
                    if (indexEntry.mnCompressionType == CompressionType.ZLIB)
                    {
                        var data = new byte[2];
                        if (input.Read(data, 0, 2) == 2 && data[0] == 0x78)
                        {
                            // Maxis strips off the first post-header word, which appears to be a valid ZLIB signature (0x01, 0x5E, 0x9C, or 0xDA)
                            // it's validated here, then thrown out
                            // this word is often 0x9C78 or 0xDA78 (btw)
                            if (data[1] != 0x01 && data[1] != 0xDA && data[1] != 0x9C && data[1] != 0x5E) throw new InvalidDataException(invalidZLIBCompression);

                            // The decompressed size is not used on this path; the default
                            // MemoryStream grows as needed.
                            if (closeInput)
                            {
                                var ms = new MemoryStream();
                                using (var zlib = new DeflateStream(input, CompressionMode.Decompress, true))
                                    zlib.CopyTo(ms);
                                ms.Position = 0;

                                input.Dispose();
                                return ms;
                            }
                            
                            // leaveOpen is true, so closing the returned stream leaves the package
                            // stream usable.
                            return new DeflateStream(input, CompressionMode.Decompress, true);
                        }

                        if (closeInput) input.Dispose();
                        throw new InvalidDataException(invalidZLIBSignature);
                    }

                    if (indexEntry.mnCompressionType == CompressionType.InternalCompression)
                    {
                        var data = new byte[indexEntry.mnSize];
                        input.Read(data, 0, data.Length);

                        // Decoding happens entirely in memory, so the result stays valid whatever
                        // later reads do to the stream.
                        data = OldDecompress(ref data, data[0]);

                        if (closeInput) input.Dispose();
                        return new MemoryStream(data, 0, data.Length, true, true);
                    }

                    Console.WriteLine("Warning!  CompressionType 0x{0:x8} ({1}) not supported! RawData returned.", (uint)indexEntry.mnCompressionType, indexEntry.mnCompressionType);

                    if (closeInput)
                    {
                        var data = new byte[indexEntry.mnSize];
                        input.Read(data, 0, data.Length);
                        input.Dispose();
                        return new MemoryStream(data, 0, data.Length, true, true);
                    }

                    // The range is given mnPosition explicitly, along with mnSize as its length.
                    return new RangeStream(input, (long)indexEntry.mnPosition, indexEntry.mnSize);
                }
            }

            return null;
        }

        public Stream OpenResource(uint type, uint group, ulong instance, bool raw = false)
        {
            var entry = Find(type, group, instance);
            // Matches the exact key, skips deleted entries, and returns null when nothing matches.
            if (entry.HasValue) return OpenResource(entry.Value, raw);
            return null;
        }

        public void ExtractResource(int index, Stream output, bool raw = false)
        {
            ExtractResource(this.index.entries[index], output, raw);
        }

        /// <summary>
        /// Writes one entry's bytes to output, decoded unless raw is set. Deleted entries return
        /// before output is checked, so they write nothing and accept a null output. ZLIB data is
        /// inflated straight into output with no size limit, while other types are read whole
        /// first.
        /// </summary>
        public void ExtractResource(IndexEntry indexEntry, Stream output, bool raw = false)
        {
            if (indexEntry.mnCompressionType == CompressionType.DeletedRecord) return;

            if (output == null) throw new ArgumentNullException("output");
            // Both checks happen before any input is opened, so a rejected output leaves no file
            // handle behind.
            if (!output.CanWrite) throw new NotSupportedException();

            var closeInput = false;

            Stream input;
            if (this.stream == null)                { if (this.filename != null) { input = OpenFileStream(this.filename); closeInput = true; } else input = null; }
            else                                    input = this.stream;

            if (input != null)
            {
                input.Seek((long)indexEntry.mnPosition, SeekOrigin.Begin);

                if (raw || indexEntry.mnCompressionType == CompressionType.Uncompressed)
                {
                    var data = new byte[indexEntry.mnSize];
                    input.Read(data, 0, data.Length);

                    if (closeInput) input.Dispose();

                    output.Write(data, 0, data.Length);
                    return;
                }
                else
                {
                    if (indexEntry.mnCompressionType == CompressionType.ZLIB)
                    {
                        var data = new byte[2];
                        if (input.Read(data, 0, 2) == 2 && data[0] == 0x78)
                        {
                            // Maxis strips off the first post-header word, which appears to be a valid ZLIB signature (0x01, 0x5E, 0x9C, or 0xDA)
                            // it's validated here, then thrown out
                            // this word is often 0x9C78 or 0xDA78 (btw)
                            if (data[1] != 0x01 && data[1] != 0xDA && data[1] != 0x9C && data[1] != 0x5E) throw new InvalidDataException(invalidZLIBCompression);

                            // Inflation stops at the deflate stream's end marker, not at
                            // mnSizeDecompressed.
                            using (var zlib = new DeflateStream(input, CompressionMode.Decompress, true))
                                zlib.CopyTo(output);

                            if (closeInput) input.Dispose();
                            return;
                        }

                        if (closeInput) input.Dispose();
                        throw new InvalidDataException(invalidZLIBSignature);
                    }

                    // Reached for InternalCompression and for unknown types, both of which need
                    // the full stored bytes first.
                    var data2 = new byte[indexEntry.mnSize];
                    input.Read(data2, 0, data2.Length);

                    if (indexEntry.mnCompressionType == CompressionType.InternalCompression)
                        data2 = OldDecompress(ref data2, data2[0]);
                    else
                        Console.WriteLine("Warning!  CompressionType 0x{0:x8} ({1}) not supported! RawData returned.", (uint)indexEntry.mnCompressionType, indexEntry.mnCompressionType);

                    if (closeInput) input.Dispose();
                    output.Write(data2, 0, data2.Length);
                }
            }
        }

        public void ExtractResource(uint type, uint group, ulong instance, Stream output, bool raw = false)
        {
            var entry = Find(type, group, instance);
            // When no entry matches the key, nothing is written and no error is raised.
            if (entry.HasValue) ExtractResource(entry.Value, output, raw);
        }

        internal const string invalidZLIBSignature = "Invalid ZLIB signature";
        internal const string invalidZLIBCompression = "Unknown ZLIB Compression Type";

        /// <summary>
        /// Opens the file only for this call. The result is fully buffered in memory, so it stays
        /// readable after the file stream is disposed.
        /// </summary>
        public static Stream ExtractResource(string packageFilename, IndexEntry indexEntry, int maxReadLength = 0)
        {
            if (packageFilename == null) throw new ArgumentNullException("packageFilename");
            if (indexEntry.mnCompressionType == CompressionType.DeletedRecord) return null;

            using (var stream = OpenFileStream(packageFilename))
                return ExtractResource(stream, indexEntry, maxReadLength);
        }

        public static Stream ExtractResource(Stream packageStream, IndexEntry indexEntry, int maxReadLength = 0)
        {
            // Delegates to ExtractResources with one entry and returns its only result.
            return ExtractResources(packageStream, indexEntry)[0];
        }

        public static Stream[] ExtractResources(string packageFilename, params IndexEntry[] indexEntries)
        {
            if (packageFilename == null) throw new ArgumentNullException("packageFilename");
            // A null or empty entry list returns an empty array before the file is opened.
            if (indexEntries == null || indexEntries.Length == 0) return new Stream[0];

            using (var stream = OpenFileStream(packageFilename))
                return ExtractResources(stream, indexEntries);
        }

        /// <summary>
        /// Buffers each entry into its own memory stream, in the order given, seeking before each
        /// one so entries may be listed in any order. A bad zlib header or a short
        /// InternalCompression read throws, and no results are returned. A deleted entry is not
        /// skipped: it prints the unsupported-type warning and yields its stored bytes.
        /// </summary>
        public static Stream[] ExtractResources(Stream packageStream, params IndexEntry[] indexEntries)
        {
            if (packageStream == null) throw new ArgumentNullException("packageStream");
            if (indexEntries == null || indexEntries.Length == 0) return new Stream[0];

            var streams = new Stream[indexEntries.Length];
            for (var i = 0; i < indexEntries.Length; i++)
            {
                try
                {
                    packageStream.Seek((long)indexEntries[i].mnPosition, SeekOrigin.Begin);
                    byte[] data;
                    if (indexEntries[i].mnCompressionType != CompressionType.Uncompressed)
                    {
                        if (indexEntries[i].mnCompressionType == CompressionType.ZLIB)
                        {
                            data = new byte[2];
                            if (packageStream.Read(data, 0, 2) == 2 && data[0] == 0x78)
                            {
                                // Maxis strips off the first post-header word, which appears to be a valid ZLIB signature (0x01, 0x5E, 0x9C, or 0xDA)
                                // it's validated here, then thrown out
                                // this word is often 0x9C78 or 0xDA78 (btw)
                                if (data[1] != 0x01 && data[1] != 0xDA && data[1] != 0x9C && data[1] != 0x5E) throw new InvalidDataException(invalidZLIBCompression);

                                data = new byte[indexEntries[i].mnSizeDecompressed];
                                var stream = new MemoryStream(data, 0, data.Length, true, true);
                                using (var zlib = new DeflateStream(packageStream, CompressionMode.Decompress, true))
                                    zlib.CopyTo(stream);
                                stream.Position = 0;

                                streams[i] = stream;
                                continue;
                            }

                            throw new InvalidDataException(invalidZLIBSignature);
                        }

                        if (indexEntries[i].mnCompressionType == CompressionType.InternalCompression)
                        {
                            data = new byte[indexEntries[i].mnSize];
                            // Unlike the other readers, this path requires the full stored size to
                            // be read.
                            if (packageStream.Read(data, 0, data.Length) != data.Length) throw new InvalidDataException("Data length is shorter than expected.");

                            data = OldDecompress(ref data, data[0]);

                            streams[i] = new MemoryStream(data, 0, data.Length, true, true);
                            continue;
                        }

                        Console.WriteLine("Warning!  CompressionType 0x{0:x8} ({1}) not supported! RawData returned.", (uint)indexEntries[i].mnCompressionType, indexEntries[i].mnCompressionType);
                    }

                    data = new byte[indexEntries[i].mnSize];
                    packageStream.Read(data, 0, data.Length);

                    streams[i] = new MemoryStream(data, 0, data.Length, true, true);
                }
                catch { throw; }
            }

            return streams;
        }

        /// <summary>
        /// Shares read and write access so the file can stay open elsewhere, and hints random
        /// access because reads seek to scattered entries.
        /// </summary>
        private static Stream OpenFileStream(string packageFilename, int bufferSize = 4096)
        {
            return new FileStream(packageFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, bufferSize, FileOptions.RandomAccess);
        }

        #endregion Resource Extraction

        /// <summary>
        /// After this, Entries is null, so lookups by index or by filter no longer work. The file
        /// name stays set, so readers that fall back to it can still open the file.
        /// </summary>
        public void Dispose()
        {
            index.entries = null;
            if (this.stream != null && !leaveOpen)
            {
                this.stream.Dispose();
                this.stream = null;
            }
            GC.SuppressFinalize(this);
        }

        #region Compression

        /// <summary>
        /// Expands the internal compression format from a buffer held fully in memory. Bytes 0 and
        /// 1 form a header whose first byte picks the length width: 0x80 means a 4-byte
        /// decompressed length and any other value means 3 bytes, read big-endian from offset 2.
        /// Each control byte then emits some literal bytes copied from the input, optionally
        /// followed by a copy from earlier output, until the output length is reached.
        /// </summary>
        internal static byte[] OldDecompress(ref byte[] rawData, byte compressionType)
        {
            var idx = (compressionType == 0x80 ? 3 : 2);
            var decompressedLength = 0;
            // For a type byte other than 0x80 and bytes 00 01 00 at offsets 2 to 4, the loop gives
            // 0x000100 = 256, and the data then starts at offset 5.
            for (var i = 0; i <= idx; i++)
            {
                decompressedLength <<= 8;
                decompressedLength |= rawData[2 + i];
            }

            var data = new byte[decompressedLength];

            var position = 2 + idx + 1;
            var destIdx = 0;
            while (destIdx < decompressedLength)
            {
                var cc = rawData[position++];
                // For 0x00 to 0x7F, the command is two bytes. For example, cc 0x45 with b1 0x10
                // gives 1 literal, 4 copied bytes, and an offset of (0x40 << 3) + 0x10 + 1 = 529.
                if (cc <= 0x7F)
                {
                    var b1 = rawData[position++];
                    var numplain = cc & 0x3;
                    var numcomp = ((cc & 0x1C) >> 2) + 3;
                    var offset = ((cc & 0x60) << 3) + b1 + 1;
                    Buffer.BlockCopy(rawData, position, data, destIdx, numplain);
                    position += numplain;
                    destIdx += numplain;

                    CopyCompressedText(ref data, numcomp, ref destIdx, offset);
                }
                else if (cc <= 0xBF && cc > 0x7F)
                {
                    var b1 = rawData[position++];
                    var b2 = rawData[position++];
                    var numplain = ((b1 & 0xC0) >> 6) & 3;
                    var numcomp = (cc & 0x3F) + 4;
                    var offset = ((b1 & 0x3F) << 8) + b2 + 1;
                    Buffer.BlockCopy(rawData, position, data, destIdx, numplain);
                    position += numplain;
                    destIdx += numplain;

                    CopyCompressedText(ref data, numcomp, ref destIdx, offset);
                }
                else if (cc <= 0xDF && cc > 0xBF)
                {
                    var b1 = rawData[position++];
                    var b2 = rawData[position++];
                    var b3 = rawData[position++];
                    var numplain = cc & 3;
                    var numcomp = ((cc & 0x0C) << 6) + b3 + 5;
                    var offset = ((cc & 0x10) << 12) + (b1 << 8) + b2 + 1;
                    Buffer.BlockCopy(rawData, position, data, destIdx, numplain);
                    position += numplain;
                    destIdx += numplain;

                    CopyCompressedText(ref data, numcomp, ref destIdx, offset);
                }
                else if (cc <= 0xFB && cc > 0xDF)
                {
                    var numplain = ((cc & 0x1F) << 2) + 4;
                    Buffer.BlockCopy(rawData, position, data, destIdx, numplain);
                    position += numplain;
                    destIdx += numplain;
                }
                else if (cc <= 0xFF && cc > 0xFB)
                {
                    var numplain = cc & 3;
                    Buffer.BlockCopy(rawData, position, data, destIdx, numplain);
                    position += numplain;
                    destIdx += numplain;
                }
            }

            return data;
        }

        /// <summary>
        /// Decodes the same format as the array version, but reads from a stream positioned just
        /// past the two header bytes, because it begins with the length field.
        /// </summary>
        internal static byte[] OldDecompress(Stream compressed, byte compressionType)
        {
            var sr = new BinaryReader(compressed);

            var idx = (compressionType == 0x80 ? 3 : 2);
            var ub = new byte[4];
            // The first byte read lands in the highest slot, so the length comes out big-endian,
            // as in the array version; with idx 2, bytes 00 01 00 give 256.
            for (var i = idx; i >= 0; i--) { ub[i] = sr.ReadByte(); }
            var ub_length = ub[0] | (ub[1] << 8) | (ub[2] << 16) | (ub[3] << 24);
            var data = new byte[ub_length];

            var destIdx = 0;
            while (destIdx < ub_length)
            {
                var cc = sr.ReadByte();
                if (cc <= 0x7F)
                {
                    var b1 = sr.ReadByte();
                    var numplain = cc & 0x3;
                    var numcomp = ((cc & 0x1C) >> 2) + 3;
                    var offset = ((cc & 0x60) << 3) + b1 + 1;
                    CopyPlainText(compressed, ref data, numplain, ref destIdx);
                    CopyCompressedText(ref data, numcomp, ref destIdx, offset);
                }
                else if (cc <= 0xBF && cc > 0x7F)
                {
                    var b1 = sr.ReadByte();
                    var b2 = sr.ReadByte();
                    var numplain = ((b1 & 0xC0) >> 6) & 3;
                    var numcomp = (cc & 0x3F) + 4;
                    var offset = ((b1 & 0x3F) << 8) + b2 + 1;
                    CopyPlainText(compressed, ref data, numplain, ref destIdx);
                    CopyCompressedText(ref data, numcomp, ref destIdx, offset);
                }
                else if (cc <= 0xDF && cc > 0xBF)
                {
                    var b1 = sr.ReadByte();
                    var b2 = sr.ReadByte();
                    var b3 = sr.ReadByte();
                    var numplain = cc & 3;
                    var numcomp = ((cc & 0x0C) << 6) + b3 + 5;
                    var offset = ((cc & 0x10) << 12) + (b1 << 8) + b2 + 1;
                    CopyPlainText(compressed, ref data, numplain, ref destIdx);
                    CopyCompressedText(ref data, numcomp, ref destIdx, offset);
                }
                else if (cc <= 0xFB && cc > 0xDF)
                {
                    var numplain = ((cc & 0x1F) << 2) + 4;
                    CopyPlainText(compressed, ref data, numplain, ref destIdx);
                }
                else if (cc <= 0xFF && cc > 0xFB)
                {
                    var numplain = cc & 3;
                    CopyPlainText(compressed, ref data, numplain, ref destIdx);
                }
            }
            return data;
        }
        /// <summary>
        /// Advances position by the requested count whatever Read actually returns.
        /// </summary>
        static void CopyPlainText(Stream s, ref byte[] Data, int numPlainText, ref int position)
        {
            s.Read(Data, position, numPlainText);
            position += numPlainText;
        }

        /// <summary>
        /// Copies byte by byte from copyOffest bytes back, so an offset smaller than the length
        /// repeats recent output: offset 1 and length 4 after an 'A' write 'AAAA'. An offset
        /// reaching before the start of the output throws IndexOutOfRangeException.
        /// </summary>
        static void CopyCompressedText(ref byte[] Data, int numToCopy, ref int position, int copyOffest)
        {
            var startPos = position - copyOffest;
            var endPos = position + numToCopy;
            while (position < endPos)
            {
                Data[position++] = Data[startPos++];
            }
        }
        #endregion
        #endregion
        #region Structures

        /// <summary>
        /// Stored in the high half of each entry's last uint. The readers branch on these exact
        /// values, and any other value is treated as raw data with a warning.
        /// </summary>
        public enum CompressionType : ushort
        {
            Uncompressed = 0x0000,
            StreamableCompression = 0xFFFE,
            InternalCompression = 0xFFFF,
            DeletedRecord = 0xFFE0,
            ZLIB = 0x5A42,
        }

        /// <summary>
        /// Bits of the index record's flags word; each set bit except reserved marks one key part
        /// as shared by all entries.
        /// </summary>
        [Flags]
        internal enum Flags : uint
        {
            none = 0,
            constantType = 1,
            constantGroup = 1 << 1,
            constantInstanceEx = 1 << 2,
            reserved = 1 << 3
        }

        /// <summary>
        /// A sequential layout of eight 32-bit slots, with the last split into two ushorts, gives
        /// exactly 32 bytes, one full on-disk entry. ReadEntries casts raw bytes to this type, so
        /// fields must not be reordered, added or resized.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct IndexEntry
        {
            /// <summary>
            /// All fields are zero, so IsEmpty is true for it.
            /// </summary>
            public static readonly IndexEntry Empty = new IndexEntry();

            public uint mType;
            public uint mGroup;
            public uint mInstanceEx;
            public uint mInstance;
            public uint mnPosition;
            public uint mnSizeAndExtendedCompressionType;
            public uint mnSizeDecompressed;
            public CompressionType mnCompressionType;
            public ushort mnCommitted;

            public ulong FullInstance
            {
                // Joins the halves back together: instanceEx 1 and instance 2 give
                // 0x0000000100000002.
                get { return (ulong)mInstanceEx << 32 | mInstance; }
            }

            /// <summary>
            /// The low 31 bits of the size word; the top bit is the extended flag. 0x80000010 gives
            /// mnSize 16 and mbExtendedCompressionType 1, and the setter keeps the top bit
            /// unchanged.
            /// </summary>
            public uint mnSize
            {
                get { return mnSizeAndExtendedCompressionType & 0x7FFFFFFF; }
                set { mnSizeAndExtendedCompressionType = mnSizeAndExtendedCompressionType & 0x80000000 | value & 0x7FFFFFFF; }
            }

            public uint mbExtendedCompressionType
            {
                get { return mnSizeAndExtendedCompressionType >> 31; }
                // Only the lowest bit of value survives the shift, so 2 clears the flag and 3 sets
                // it.
                set { mnSizeAndExtendedCompressionType = mnSizeAndExtendedCompressionType & 0x7FFFFFFF | value << 31; }
            }

            public bool IsEmpty
            {
                get
                {
                    // The non-short-circuit & evaluates every comparison; the result is true only
                    // when all nine fields are zero.
                    return (mType == 0 &
                        mGroup == 0 &
                        mInstanceEx == 0 &
                        mInstance == 0 &
                        mnPosition == 0 &
                        mnSizeAndExtendedCompressionType == 0 &
                        mnSizeDecompressed == 0 &
                        mnCompressionType == 0 &
                        mnCommitted == 0);
                }
            }

            public bool Equals(uint type, uint group, ulong instance)
            {
                // Compares the same key parts as Find, with the instance given as one 64-bit
                // value.
                return (mType == type && mGroup == group && ((ulong)mInstanceEx << 32 | mInstance) == instance);
            }

            /// <summary>
            /// Equality covers only type, group and full instance. Position, sizes, compression and
            /// committed are ignored, so two entries for the same key at different offsets compare
            /// equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is IndexEntry)
                {
                    var sid = (IndexEntry)obj;
                    return (mType == sid.mType && mGroup == sid.mGroup && ((ulong)mInstanceEx << 32 | mInstance) == ((ulong)sid.mInstanceEx << 32 | sid.mInstance));
                }
                return false;
            }

            public override int GetHashCode()
            {
                // Uses the same key parts as Equals, so equal entries always get equal hashes.
                return (int)(mType ^ mGroup ^ mInstanceEx ^ mInstance);
            }

            public override string ToString()
            {
                // Shows DELETED only when the extended bit is also set; a deleted entry without
                // that bit prints its position and length instead.
                if (mbExtendedCompressionType != 0 && mnCompressionType == CompressionType.DeletedRecord)
                    return string.Format("0x{0:x8}:0x{1:x8}:0x{2:x8}{3:x8} DELETED", mType, mGroup, mInstanceEx, mInstance);
                return string.Format("0x{0:x8}:0x{1:x8}:0x{2:x8}{3:x8} pos:{4},len:{5}", mType, mGroup, mInstanceEx, mInstance, mnPosition, mnSize);
            }

            /// <summary>
            /// Uses key-only Equals, so == ignores position and size as well.
            /// </summary>
            public static bool operator ==(IndexEntry a, IndexEntry b)
            {
                return (a.Equals(b));
            }

            public static bool operator !=(IndexEntry a, IndexEntry b)
            {
                return (!a.Equals(b));
            }
        }

        /// <summary>
        /// Filled field by field from the header buffer in Open rather than by pointer cast, so its
        /// layout need not match the file; only the PPVersion fields are cast directly.
        /// </summary>
        internal struct PPHeader
        {
            /// Must equal "DBPF"
            public uint mnFileIdentifier;
            /// Database file version
            public PPVersion mnFileVersion;
            /// Database user version
            public PPVersion mnUserVersion;
            /// Unused 0
            public uint unused1;
            /// Database creation time
            public uint mnCreationTime;
            /// Database update time
            public uint mnUpdatedTime;
            /// Unused 0
            public uint unused2;
            /// Index record entry count
            public uint mnIndexRecordEntryCount;
            /// Index record position
            public uint mnIndexRecordPositionLow;
            /// Index record size
            public uint mnIndexRecordSize;
            /// Unused
            public uint[] unused3;
            /// Unused
            public uint unused4;
            /// Index record position
            public ulong mnIndexRecordPosition;
            /// Unused
            public uint[] unused5;
        }

        /// <summary>
        /// Pairs an index and a size with a buffer of that many bytes.
        /// </summary>
        struct RawRecord
        {
            private uint mIndex;
            private uint mSize;

            public byte[] data;

            public RawRecord(uint index, uint size)
            {
                this.mIndex = index; this.mSize = size;
                data = new byte[size];
            }

            public override string ToString()
            {
                return mSize + " bytes";
            }
        }

        #endregion
        #region Attributes
        /// <summary>
        /// Set only by Open; when true, neither Open nor Dispose closes the stream.
        /// </summary>
        private bool leaveOpen;
        /// <summary>
        /// Non-null only when Open was told to keep the stream, and the readers use it in
        /// preference to filename.
        /// </summary>
        private Stream stream;
        /// <summary>
        /// Set only by Open(string); it lets readers open the file for each read when no stream is
        /// kept.
        /// </summary>
        private string filename;
        /// <summary>
        /// Kept after Open for its version and index fields; nothing else in this class reads it
        /// again.
        /// </summary>
        private PPHeader header;
        /// <summary>
        /// Holds the entry array that Entries, Find, FindAll and the index-based overloads read.
        /// </summary>
        private PPIndex index;

        #endregion
    }
}
