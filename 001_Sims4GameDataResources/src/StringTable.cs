/*
 * Parses a string table that maps 32-bit hashes to UTF-8 strings. The constructor, or the static
 * Open, runs Parse. Parse checks the signature and version and reads the header. It then reads
 * entries until the header's count is reached or the summed string sizes pass the header's flat
 * size. Duplicate hashes or an early stop leave the dictionary shorter than Count; that prints a
 * warning, and it throws only when the summed size also differs from the flat size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Sims4.GameData.Resources
{
    public class StringTable
    {
        public StringTable(Stream stream)
        {
            Parse(stream);
        }

        #region - Properties

        private int version;
        public int Version { get { return version; } }

        private short reserved2;
        public short Reserved2 { get { return reserved2; } }

        /// <summary>
        /// Entry count from the header, which can be larger than Entries.Count.
        /// </summary>
        private int count;
        public int Count { get { return count; } }

        private byte[] reserved4;
        public byte[] Reserved4 { get { return reserved4; } }

        private Dictionary<uint, string> entries;
        public Dictionary<uint, string> Entries { get { return entries; } }

        #endregion

        private void Parse(Stream stream)
        {
            // leaveOpen is true, so the caller's stream stays open after parsing.
            using (BinaryReader r = new BinaryReader(stream, Encoding.UTF8, true))
            {
                var signature = r.ReadBytes(4);
                if (Encoding.ASCII.GetString(signature) != "STBL")
                    throw new InvalidDataException("Invalid signature, expected STBL as first bytes");

                // The version takes one byte, widened to int. Versions below 5 are rejected, and
                // no upper bound is checked.
                this.version = r.ReadByte();
                if (version < 5)
                    throw new InvalidDataException("Expected atleast version 5, but got version " + this.version);

                reserved2 = r.ReadInt16();

                int count = r.ReadInt32();
                if (count < 0)
                    throw new InvalidDataException("Invalid dictionary size");
                // 7 bytes is the smallest entry: 4 for the hash, 1 for the flags byte and 2 for
                // the length. A count of 100, for example, needs at least 700 bytes left.
                if (stream.CanSeek && (long)count * 7 > stream.Length - stream.Position)
                    throw new InvalidDataException("Invalid dictionary size");

                reserved4 = r.ReadBytes(6);
                uint flatSize = r.ReadUInt32();

                uint sizeCountedBytes = 0;

                Dictionary<uint, string> dictionary = new Dictionary<uint, string>(count);
                for (uint i = 0; i < count; i++)
                {
                    uint hash = r.ReadUInt32();
                    // Read only to move past it; the value is discarded.
                    byte length_flags = r.ReadByte();
                    ushort length = r.ReadUInt16();

                    // A repeated hash replaces the earlier string, so the last one read wins.
                    dictionary[hash] = Encoding.UTF8.GetString(r.ReadBytes(length));

                    // Each entry adds its length plus one. For example, lengths 3 and 4 sum to 4 +
                    // 5 = 9, which matches a flatSize of 9.
                    sizeCountedBytes += (uint)length + 1;
                    // If this stop comes before the last entry, the dictionary is short and the
                    // sum differs from flatSize, so the check below throws.
                    if (sizeCountedBytes > flatSize)
                        break;
                }

                if (dictionary.Count < count)
                    System.Console.WriteLine("Warning: The dictionary size is smaller than the number of entry. The most common reason is duplicated entries.");

                if (sizeCountedBytes != flatSize)
                {
                    if (dictionary.Count < count)
                        throw new InvalidDataException($"Readed data size don't matches. Expected {flatSize}, but got {sizeCountedBytes}.");
                }
                this.count = count;
                this.entries = dictionary;
            }
        }

        private static int Read7BitEncodedInt32(BinaryReader br)
        {
            int length;
            return Read7BitEncodedInt32(br, out length);
        }

        /// <summary>
        /// Reads the low 7 bits of each byte, least significant group first, and stops at the first
        /// byte whose high bit is clear; length counts the bytes consumed. For example, 0xAC 0x02
        /// gives 0x2C | (2 &lt;&lt; 7) = 44 + 256 = 300, with length 2.
        /// </summary>
        private static int Read7BitEncodedInt32(BinaryReader br, out int length)
        {
            int value = 0;
            int bitPos = 0;
            length = 0;

            // bitPos reaches 35 after five bytes, which caps the read even if every byte has its
            // high bit set.
            while (bitPos != 35)
            {
                var b = br.ReadByte();
                length++;
                value = value | ((b & 127) << bitPos);
                if ((b & 128) == 0)
                    return value;

                bitPos += 7;
            }

            return value;
        }

        /// <summary>
        /// Equivalent to calling the constructor.
        /// </summary>
        public static StringTable Open(Stream stream)
        {
            return new StringTable(stream);
        }
    }
}
