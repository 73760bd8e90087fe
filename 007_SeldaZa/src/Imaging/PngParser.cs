/*
 * Reads a PNG image, given as a byte array, a file or a stream, into an ordered list of chunks,
 * and can write that list back out as PNG bytes. Each Parse method checks the 8-byte signature,
 * then reads length, type code, data and CRC for every chunk until IEND. Each chunk goes to
 * _PngChunck.Parse, which picks a subclass that reads and writes fields inside the chunk's data
 * array. The first chunk becomes the header only if it is IHDR, and Width, Height, Size and
 * GetBitDepth all depend on that header. ReadImageSize runs the same loop but stops at IHDR.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using System.IO.Compression;

namespace SeldaZa.Imaging
{
    /// <summary>
    /// Holds one image's chunks in file order plus its IHDR header. Only the static Parse methods
    /// fill them, since the constructor is private.
    /// </summary>
    public class PngParser
    {
        #region  Faked BitConverter to littleEndian
        /// <summary>
        /// Despite the name, every method here puts the most significant byte first, which is the
        /// byte order PNG uses for lengths and header fields.
        /// </summary>
        private static class BitConverterLittleEndian
        {
            public static byte[] GetBytes(int value)
            {
                // Splits the value from the top byte down, e.g. 13 becomes 00 00 00 0D.
                return new byte[] {
                    (byte)((value >> 24) & 0xFF),
                    (byte)((value >> 16) & 0xFF),
                    (byte)((value >> 8) & 0xFF),
                    (byte)(value & 0xFF) };
            }

            public static byte[] GetBytes(uint value)
            {
                return GetBytes((int)value);
            }

            public static int ToInt16(byte[] value, int startIndex)
            {
                // The first byte is the high half, e.g. bytes 01 02 give 258.
                return value[startIndex + 1] | (value[startIndex + 0] << 8);
            }

            public static uint ToUInt16(byte[] value, int startIndex)
            {
                return ((uint)(ToInt16(value, startIndex)));
            }

            public static Int32 ToInt32(byte[] value, int startIndex)
            {
                // The first byte is the highest. A first byte of 0x80 or more gives a negative
                // int, and ToUInt32 casts that back to the unsigned value.
                return value[startIndex + 3] | (value[startIndex + 2] << 8) | (value[startIndex + 1] << 16) | (value[startIndex + 0] << 24);
            }

            public static uint ToUInt32(byte[] value, int startIndex)
            {
                return ((uint)(ToInt32(value, startIndex)));
            }
        }
        #endregion

        /// <summary>
        /// Compared with the first 8 bytes read through BitConverter.ToUInt64, which uses host byte
        /// order, and written back by BinaryWriter in GetRawData, which writes little-endian.
        /// </summary>
        private const UInt64 _png_signature = 727905341920923785;
        /// <summary>
        /// A generic chunk with its type code, raw data and the CRC as read. The CRC is kept but
        /// never checked against the data.
        /// </summary>
        public class _PngChunck
        {
            internal string type;
            internal byte[] data;
            internal int crc;

            /// <summary>
            /// Reads the field directly, so it needs data to be non-null. Only the Data getter
            /// replaces null with an empty array.
            /// </summary>
            public int Length { get { return data.Length; } }

            public string Type { get { return type; } }

            public byte[] Data { get { if (data == null) data = new byte[0]; return data; } set { data = value; } }
            public int CRC { get { return crc; } set { crc = value; } }

            /// <summary>
            /// Picks the subclass from the four-character type code, and unknown codes get a plain
            /// _PngChunck. The array is stored as given, so subclass setters write straight into
            /// it.
            /// </summary>
            public static _PngChunck Parse(string type, byte[] chunkdata, int crc)
            {
                _PngChunck pc;
                switch (type)
                {
                    case "IHDR":
                        pc = new HeaderChunck();
                        break;
                    case "sRGB":
                        pc = new SRGBChunk();
                        break;
                    case "gAMA":
                        pc = new GammaChunk();
                        break;
                    case "pHYs":
                        pc = new PHYSChunk();
                        break;
                    default:
                        pc = new _PngChunck();
                        break;
                }

                pc.type = type;
                pc.data = chunkdata;
                pc.crc = crc;
                return pc;
            }

            public override string ToString()
            {
                return String.Format("{0}, Length:{1}, CRC:{2}", type, this.Length, this.crc);
            }
        }

        /// <summary>
        /// Reads IHDR data at fixed offsets: width at 0, height at 4, then bit depth, color type,
        /// compression, filter and interlace at bytes 8 to 12. The data must hold at least 13
        /// bytes.
        /// </summary>
        public class HeaderChunck : _PngChunck
        {
            public int Width { get { return BitConverterLittleEndian.ToInt32(data, 0); } set { Array.Copy(BitConverterLittleEndian.GetBytes(value), 0, data, 0, 4); } }
            public int Height { get { return BitConverterLittleEndian.ToInt32(data, 4); } set { Array.Copy(BitConverterLittleEndian.GetBytes(value), 0, data, 4, 4); } }
            public byte BitDepth { get { return data[8]; } set { data[8] = value; } }
            public ColorType ColorType { get { return (ColorType)data[9]; } set { data[9] = (byte)value; } }
            public CompressionType Compression { get { return (CompressionType)data[10]; } set { data[10] = (byte)value; } }
            public FilterType Filter { get { return (FilterType)data[11]; } set { data[11] = (byte)value; } }
            /// <summary>
            /// Only a byte value of 1 reads as interlaced, and every other value reads as false.
            /// </summary>
            public bool Interlace { get { return data[12] == 1; } set { data[12] = (byte)(value ? 1 : 0); } }

            protected bool IsBitDepthValid()
            {
                byte bitDepth = this.BitDepth;
                switch (ColorType)
                {
                    case ColorType.GrayScale:
                        return (bitDepth == 1) || (bitDepth == 2) || (bitDepth == 4) || (bitDepth == 8) || (bitDepth == 16);
                    case ColorType.Indexed:
                        return (bitDepth == 8) || (bitDepth == 16);
                    case ColorType.TrueColor:
                    case ColorType.GrayScaleAlpha:
                    case ColorType.TrueColorAlpha:
                        return (bitDepth == 1) || (bitDepth == 2) || (bitDepth == 4) || (bitDepth == 8);
                    default:
                        return false;
                }
            }
        }

        public class PaletteChunck : _PngChunck
        {
            private PaletteChunckEntry[] _entries;

            /// <summary>
            /// Three bytes make one entry and leftover bytes are ignored, e.g. 770 bytes give 256
            /// entries.
            /// </summary>
            public int Count { get { return data.Length / 3; } }

            /// <summary>
            /// The entries are built on the first read and cached, so later changes to data don't
            /// show in them.
            /// </summary>
            public PaletteChunckEntry[] Entries
            {
                get
                {
                    int i, l;
                    if (_entries == null)
                    {
                        _entries = new PaletteChunckEntry[Count];
                        for (i = 0; i < Count; i++)
                        {
                            l = i * 3;
                            _entries[i] = new PaletteChunckEntry()
                            {
                                R = data[l],
                                G = data[l + 1],
                                B = data[l + 2]
                            };
                        }
                    }
                    return _entries;
                }
            }
        }

        public class PaletteChunckEntry
        {
            public byte R, G, B;
        }

        /// <summary>
        /// gAMA stores gamma times 100000 as a big-endian integer.
        /// </summary>
        public class GammaChunk : _PngChunck
        {
            public uint Gamma { get { return BitConverterLittleEndian.ToUInt32(data, 0); } set { Array.Copy(BitConverterLittleEndian.GetBytes(value), 0, data, 0, 4); } }
            /// <summary>
            /// E.g. a stored 45455 reads as 0.45455. The setter multiplies by 100000 and truncates
            /// the result to an integer.
            /// </summary>
            public double GammaValue { get { return ((double)Gamma) / ((double)100000); } set { Gamma = (uint)(value * 100000d); } }
        }

        public class SRGBChunk : _PngChunck
        {
            public byte Value { get { return data[0]; } set { data[0] = value; } }
        }

        /// <summary>
        /// pHYs data holds pixels per unit on X at offset 0 and on Y at offset 4, then the unit
        /// byte at 8, where 1 means meter.
        /// </summary>
        public class PHYSChunk : _PngChunck
        {
            public uint PixelsPerUnitX { get { return BitConverterLittleEndian.ToUInt32(data, 0); } set { Array.Copy(BitConverterLittleEndian.GetBytes(value), 0, data, 0, 4); } }
            public uint PixelsPerUnitY { get { return BitConverterLittleEndian.ToUInt32(data, 4); } set { Array.Copy(BitConverterLittleEndian.GetBytes(value), 0, data, 4, 4); } }
            public PHYSUniSpecifier UnitSpecifier { get { return (PHYSUniSpecifier)data[8]; } set { data[8] = (byte)value; } }
        }

        public enum ColorType : byte
        {
            GrayScale = 0,
            TrueColor = 2,
            Indexed = 3,
            GrayScaleAlpha = 4,
            TrueColorAlpha = 6
        }

        public enum CompressionType : byte
        {
            Default = 0, Deflate = 0
        }

        public enum FilterType : byte
        {
            Default = 0, Adaptative = 0
        }

        public enum PHYSUniSpecifier : byte
        {
            None = 0,
            Meter = 1
        }

        /// <summary>
        /// Set only when the first parsed chunk is IHDR. Otherwise it stays null, and Width,
        /// Height, Interlaced, Size and GetBitDepth throw.
        /// </summary>
        private HeaderChunck _header;
        private IList<_PngChunck> _chunks;

        public HeaderChunck Header { get { return _header; } }

        /// <summary>
        /// The list is created on first access, and the Parse methods add to it through this
        /// property.
        /// </summary>
        public IList<_PngChunck> Chunks { get { if (_chunks == null) _chunks = new List<_PngChunck>(3); return _chunks; } }

        public int Width { get { return _header.Width; } }
        public int Height { get { return _header.Height; } }
        public bool Interlaced { get { return _header.Interlace; } }

        public Size Size { get { return new Size(_header.Width, _header.Height); } }

        private PngParser() { }

        /// <summary>
        /// Parses a PNG held in memory. If the signature doesn't match, the returned parser has no
        /// chunks and no header.
        /// </summary>
        public static PngParser Parse(byte[] pngData)
        {
            PngParser parser = new PngParser();

            if (BitConverter.ToUInt64(pngData, 0) == _png_signature)
            {
                int chunkDataPos = 8;

                int length;
                byte[] chunkData;
                int CRC;
                _PngChunck chunk;

                do
                {
                    // A chunk is 4 bytes of length, 4 bytes of type code, the data, then 4 bytes
                    // of CRC.
                    length = BitConverterLittleEndian.ToInt32(pngData, chunkDataPos);
                    // Rejects any length that would run past the array. E.g. a 13-byte chunk at
                    // position 8 needs 8 + 12 + 13 = 33 bytes of input.
                    if (length < 0 || length > pngData.Length - chunkDataPos - 12)
                        throw new InvalidDataException("Invalid PNG chunk length.");
                    // Encoding.Default turns the four type bytes into the string that is compared
                    // with codes such as IHDR and IEND.
                    string type = Encoding.Default.GetString(pngData, chunkDataPos + 4, 4);
                    chunkData = new byte[length];
                    Array.Copy(pngData, chunkDataPos + 8, chunkData, 0, length);
                    // Unlike the length, the CRC is read in host byte order, and it is kept only
                    // so GetRawData can write it back.
                    CRC = BitConverter.ToInt32(pngData, chunkDataPos + 8 + length);

                    chunk = _PngChunck.Parse(type, chunkData, CRC);
                    parser.Chunks.Add(chunk);
                    // Next chunk
                    chunkDataPos += 8 + length + 4;

                } while (chunk.type != "IEND");

                // The as cast leaves the header null unless the first chunk is IHDR.
                if (parser._chunks.Count > 0)
                    parser._header = parser._chunks[0] as HeaderChunck;
            }

            return parser;
        }

        public static PngParser Parse(string filename)
        {
            using (FileStream fs = File.OpenRead(filename))
            {
                return Parse(fs);
            }
        }

        /// <summary>
        /// Runs the same chunk loop as the byte-array version but reads through ReadChunkData. If
        /// the stream ends before IEND, ReadChunkData throws.
        /// </summary>
        public static PngParser Parse(Stream stream)
        {
            PngParser parser = new PngParser();

            byte[] sigdata = new byte[8];

            stream.Read(sigdata, 0, 8);
            // A signature that doesn't match returns an empty parser instead of throwing.
            if (BitConverter.ToUInt64(sigdata, 0) == _png_signature)
            {
                int length;
                byte[] chunkData;
                int CRC;
                _PngChunck chunk;

                do
                {
                    sigdata = ReadChunkData(stream, 4);
                    length = BitConverterLittleEndian.ToInt32(sigdata, 0);
                    sigdata = ReadChunkData(stream, 4);
                    string type = Encoding.Default.GetString(sigdata, 0, 4);
                    chunkData = ReadChunkData(stream, length);
                    sigdata = ReadChunkData(stream, 4);
                    CRC = BitConverter.ToInt32(sigdata, 0);

                    chunk = _PngChunck.Parse(type, chunkData, CRC);

                    parser.Chunks.Add(chunk);
                } while (chunk.type != "IEND");

                if (parser._chunks.Count > 0)
                    parser._header = parser._chunks[0] as HeaderChunck;
            }

            return parser;
        }

        /// <summary>
        /// Reads chunks only up to the first IHDR or IEND and returns the size from the header.
        /// Unlike Parse, it throws on a bad signature.
        /// </summary>
        public static Size ReadImageSize(Stream stream)
        {
            PngParser parser = new PngParser();

            byte[] sigdata = new byte[8];

            stream.Read(sigdata, 0, 8);
            if (BitConverter.ToUInt64(sigdata, 0) == _png_signature)
            {
                int length;
                byte[] chunkData;
                int CRC;
                _PngChunck chunk;

                do
                {
                    sigdata = ReadChunkData(stream, 4);
                    length = BitConverterLittleEndian.ToInt32(sigdata, 0);
                    sigdata = ReadChunkData(stream, 4);
                    string type = Encoding.Default.GetString(sigdata, 0, 4);
                    chunkData = ReadChunkData(stream, length);
                    sigdata = ReadChunkData(stream, 4);
                    CRC = BitConverter.ToInt32(sigdata, 0);

                    chunk = _PngChunck.Parse(type, chunkData, CRC);

                    parser.Chunks.Add(chunk);
                    // IHDR is first and give information on image size.
                } while (chunk.type != "IHDR" && chunk.type != "IEND");

                if (parser._chunks.Count > 0)
                    parser._header = parser._chunks[0] as HeaderChunck;
            }
            else
                throw new InvalidDataException("Invalid PNG signature.");

            return parser.Size;
        }

        /// <summary>
        /// Returns exactly length bytes or throws. A length of 0 returns an empty array without
        /// reading the stream.
        /// </summary>
        private static byte[] ReadChunkData(Stream stream, int length)
        {
            if (length < 0)
                throw new InvalidDataException("Invalid PNG chunk length.");
            // On a seekable stream, a length past the remaining bytes is rejected before any
            // buffer is allocated.
            if (stream.CanSeek && length > stream.Length - stream.Position)
                throw new InvalidDataException("PNG chunk exceeds end of stream.");

            using (MemoryStream ms = new MemoryStream())
            {
                // The buffer is capped at 81920 bytes, so a larger chunk is gathered piece by
                // piece into the MemoryStream.
                byte[] buffer = new byte[Math.Min(length, 81920)];
                int remaining = length;
                while (remaining > 0)
                {
                    int read = stream.Read(buffer, 0, Math.Min(remaining, buffer.Length));
                    if (read <= 0)
                        throw new InvalidDataException("Unexpected end of PNG stream.");
                    ms.Write(buffer, 0, read);
                    remaining -= read;
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// For 8-bit TrueColorAlpha the figure is worked out from the inflated image data, and for
        /// 8-bit TrueColor it comes from the header fields. In all other cases it is the header's
        /// bit depth.
        /// </summary>
        public int GetBitDepth()
        {
            int bitDepth = 1;

            if (_header.BitDepth == 8 && _header.ColorType == ColorType.TrueColorAlpha)
            { // 8 bit with alpha ?
                // Find IDAT chunck(s), get data then Unzip it (ignore ZLIB header and trailer)
                byte[][] datafragments = _chunks.Where(k => k.type == "IDAT").Select(k => k.Data).ToArray();

                byte[] data;

                // Needs at least one IDAT chunk, since the single-chunk branch indexes element 0.
                // Several IDAT chunks are joined in file order into one zlib stream.
                if (datafragments.Length > 1)
                {
                    int dataLength = 0;
                    int dataPos = 0;
                    for (int f = 0; f < datafragments.Length; f++)
                        dataLength += datafragments[f].Length;
                    data = new byte[dataLength];
                    for (int f = 0; f < datafragments.Length; f++)
                    {
                        dataLength += datafragments[f].Length;
                        Array.Copy(datafragments[f], 0, data, dataPos, datafragments[f].Length);
                        dataPos += datafragments[f].Length;
                    }
                }
                else
                    data = datafragments[0];
                datafragments = null;

                int rawLength = 0;
                // Skipping the 2-byte zlib header and the 4-byte trailing checksum leaves raw
                // deflate data for DeflateStream. The loop only counts the inflated bytes and
                // keeps none of them.
                using (DeflateStream zip = new DeflateStream(new MemoryStream(data, 2, data.Length - 2 - 4, false), CompressionMode.Decompress))
                {
                    int l = -1;
                    byte[] b = new byte[4096];
                    while (l != 0)
                    {
                        l = zip.Read(b, 0, 4096);
                        rawLength += l;
                    }
                }
                // Unprocessed png line look like a jpeg black and white scanline
                rawLength = rawLength / (_header.Width * _header.Height + 1);
                // Deflated raw = scanline, meaning pixel size
                rawLength = rawLength << 3;
                // Traced: 18 inflated bytes for a 2 by 2 image give 18 / (4 + 1) = 3, then 3 << 3
                // = 24. A quotient of 0 falls back to 4.
                if (rawLength == 0)
                    rawLength = 4;
                bitDepth = rawLength;
            }
            else if (_header.BitDepth == 8 && _header.ColorType == ColorType.TrueColor)
            {
                // For 8-bit TrueColor (type value 2) this gives 8 + 8 * 2 = 24.
                bitDepth = _header.BitDepth + (_header.BitDepth * (byte)_header.ColorType);
            }
            else
            {
                bitDepth = _header.BitDepth;
            }
            return bitDepth;
        }

        /// <summary>
        /// Writes the signature and then every chunk, in list order, as one byte array.
        /// </summary>
        public byte[] GetRawData()
        {
            int size = 8;

            // Precomputes the exact output size, assuming each type code encodes to 4 bytes.
            size += _chunks.Count * 12; // 4 size, 4 type, 4 crc
            for (int i = 0; i < _chunks.Count; i++) size += _chunks[i].data.Length;

            byte[] result;

            using (BinaryWriter stream = new BinaryWriter(new MemoryStream(size)))
            {
                // BinaryWriter writes the ulong little-endian, so the original signature bytes
                // come back only on hosts where BitConverter also read them little-endian.
                stream.Write(_png_signature);
                for (int i = 0; i < _chunks.Count; i++)
                {
                    // The length int is written big-endian, as PNG stores lengths.
                    stream.Write(BitConverterLittleEndian.GetBytes(_chunks[i].Length));
                    // The type code is written as its 4 raw bytes, with no length prefix.
                    stream.Write(Encoding.Default.GetBytes(_chunks[i].type));
                    stream.Write(_chunks[i].data);
                    // The CRC goes out little-endian through BinaryWriter, the order BitConverter
                    // read it in on a little-endian host.
                    stream.Write(_chunks[i].crc);
                }
                // GetBuffer returns the stream's whole internal array, not a trimmed copy. It
                // matches the content only because the capacity was preset to the exact size.
                result = (stream.BaseStream as MemoryStream).GetBuffer();
            }
            return result;
        }
    }
}
