using System;
using System.Collections.Generic;
using System.IO;

namespace Sims4.GameData.IO {
    /// <summary>
    /// How PackageWriter stores the data it is given.
    /// </summary>
    public enum CompressionLib {
        /// <summary>Stored as given.</summary>
        None
    }

    /// <summary>
    /// Writes a DBPF 2.1 package that Package.Open reads: BeginWrite puts a 96-byte header
    /// placeholder, each entry's data follows, and EndWrite appends the index, fills in the header
    /// and leaves the stream at the end of the package. The stream must be writable and seekable.
    /// </summary>
    public class PackageWriter : IDisposable {
        Stream baseStream;
        List<Package.IndexEntry> entries;
        long startPosition;

        /// <param name="count">Expected number of entries; more or fewer may be written.</param>
        public PackageWriter(Stream stream, int count, CompressionLib compression) {
            baseStream = stream ?? throw new ArgumentNullException(nameof(stream));
            entries = new List<Package.IndexEntry>(Math.Max(count, 0));
        }

        public void BeginWrite() {
            startPosition = baseStream.Position;
            baseStream.Write(new byte[96], 0, 96);
        }

        /// <summary>
        /// Copies the data as it stands (compressed or not) and keeps the entry's key, compression
        /// type and decompressed size; position and size come from what is written.
        /// </summary>
        public void WriteEntryRaw(Package.IndexEntry entry, Stream data) {
            entry.mnPosition = (uint)(baseStream.Position - startPosition);
            var start = baseStream.Position;
            data?.CopyTo(baseStream);
            entry.mnSize = (uint)(baseStream.Position - start);
            entries.Add(entry);
        }

        /// <summary>
        /// Appends the index and fills in the header.
        /// </summary>
        public void EndWrite() {
            var indexPosition = baseStream.Position - startPosition;
            var writer = new BinaryWriter(baseStream);
            writer.Write(0u); // index flags: no constant fields
            foreach (var e in entries) {
                writer.Write(e.mType);
                writer.Write(e.mGroup);
                writer.Write(e.mInstanceEx);
                writer.Write(e.mInstance);
                writer.Write(e.mnPosition);
                writer.Write(e.mnSizeAndExtendedCompressionType);
                writer.Write(e.mnSizeDecompressed);
                writer.Write((ushort)e.mnCompressionType);
                writer.Write(e.mnCommitted);
            }
            writer.Flush();
            var end = baseStream.Position;

            baseStream.Position = startPosition;
            writer.Write(Package.DBPF);
            writer.Write(2u); // version 2.1
            writer.Write(1u);
            baseStream.Position = startPosition + 0x24;
            writer.Write((uint)entries.Count);
            writer.Write((uint)indexPosition);
            writer.Write((uint)(end - startPosition - indexPosition));
            baseStream.Position = startPosition + 0x40;
            writer.Write((ulong)indexPosition);
            writer.Flush();
            baseStream.Position = end;
        }

        /// <summary>
        /// Leaves the stream open; the caller owns it.
        /// </summary>
        public void Dispose() {
            entries = null;
        }
    }
}
