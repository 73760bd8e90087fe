using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace SeldaZa.Imaging
{
    /// <summary>
    /// Reads a JPEG as a flat list of marker segments. In pointer mode each segment records its
    /// offset and length, and the payload is skipped. Otherwise the payload bytes are copied into
    /// the chunk.
    /// </summary>
    public class JpegParser : System.IDisposable
    {
        /// <summary>
        /// Each value is the two marker bytes read as a little-endian ushort from the stream. FF D8
        /// therefore becomes 0xD8FF, and the first byte FF sits in the low half.
        /// </summary>
        public enum ChunkType : ushort
        {
            //The JPEG SOI marker (D8) and EOI termination marker (D9) are the only markers that are not included in a marker segment
            StartOfImage = 0xD8FF, //FF D8		SOI		Start Of Image
            EndOfImage = 0xD9FF, //FF D9		EOI		End Of Image

            //Baseline DCT
            StartOfIFrame = 0xC0FF,  //FF C0		SOF0	Start Of Frame (Baseline DCT) Indicates that this is a baseline DCT-based JPEG, and specifies the width, height, number of components, and component subsampling (e.g., 4:2:0).
            StartOfPFrame = 0xC2FF, //FF C2		SOF2	Start of Frame(Progressive DCT) Indicates that this is a progressive DCT-based JPEG, and specifies the width, height, number of components, and component subsampling (e.g., 4:2:0).
            DefineHuffTables = 0xC4FF, //FF C4		DHT 	Define Huffman Table(s) Specifies one or more Huffman tables.
            DefineQuantTables = 0xDBFF, //FF DB		DQT 	Define Quantization Table(s) Specifies one or more quantization tables.
            DefineRestartInterval = 0xDDFF, //FF DD		DRI 	Define Restart Interval Specifies the interval between RSTn markers, in Minimum Coded Units (MCUs).
            StartOfScan = 0xDAFF, //FF DA		SOS 	Start Of Scan Specifies which slice of the image is in this scan, and which color components are in the scan.
            Restart0 = 0xD0FF, //FF D0		RSTn	Restart Inserted every r MCUs, where r is the restart interval set by a DRI marker. Not used if there was no DRI marker. The low 3 bits of the marker code cycle in value from 0 to 7.
            Restart1 = 0xD1FF, //FF D1		RSTn	Restart Inserted every r MCUs, where r is the restart interval set by a DRI marker. Not used if there was no DRI marker. The low 3 bits of the marker code cycle in value from 0 to 7.
            Restart2 = 0xD2FF, //FF D2		RSTn	Restart Inserted every r MCUs, where r is the restart interval set by a DRI marker. Not used if there was no DRI marker. The low 3 bits of the marker code cycle in value from 0 to 7.
            Restart3 = 0xD3FF, //FF D3		RSTn	Restart Inserted every r MCUs, where r is the restart interval set by a DRI marker. Not used if there was no DRI marker. The low 3 bits of the marker code cycle in value from 0 to 7.
            Restart4 = 0xD4FF, //FF D4		RSTn	Restart Inserted every r MCUs, where r is the restart interval set by a DRI marker. Not used if there was no DRI marker. The low 3 bits of the marker code cycle in value from 0 to 7.
            Restart5 = 0xD5FF, //FF D5		RSTn	Restart Inserted every r MCUs, where r is the restart interval set by a DRI marker. Not used if there was no DRI marker. The low 3 bits of the marker code cycle in value from 0 to 7.
            Restart6 = 0xD6FF, //FF D6		RSTn	Restart Inserted every r MCUs, where r is the restart interval set by a DRI marker. Not used if there was no DRI marker. The low 3 bits of the marker code cycle in value from 0 to 7.
            Restart7 = 0xD7FF, //FF D7		RSTn	Restart Inserted every r MCUs, where r is the restart interval set by a DRI marker. Not used if there was no DRI marker. The low 3 bits of the marker code cycle in value from 0 to 7.

            AppSpecific0 = 0xE0FF, //FF E0		APP0	Application-specific, eg. JFIF, JFXX, AVIMJPG for old JPEG frames in AVIMJPG. Below are Formats for APP0, not markers.
            AppSpecific1 = 0xE1FF, //FF E1		APP1	Application-specific
            AppSpecific2 = 0xE2FF, //FF E2		APP2	Application-specific
            AppSpecific3 = 0xE3FF, //FF E3		APP3	Application-specific
            AppSpecific4 = 0xE4FF, //FF E4		APP4	Application-specific
            AppSpecific5 = 0xE5FF, //FF E5		APP5	Application-specific
            AppSpecific6 = 0xE6FF, //FF E6		APP6	Application-specific
            AppSpecific7 = 0xE7FF, //FF E7		APP7	Application-specific
            AppSpecific8 = 0xE8FF, //FF E8		APP8	Application-specific
            AppSpecific9 = 0xE9FF, //FF E9		APP9	Application-specific
            AppSpecificA = 0xEAFF, //FF EA		APPA	Application-specific
            AppSpecificB = 0xEBFF, //FF EB		APPB	Application-specific
            AppSpecificC = 0xECFF, //FF EC		APPC	Application-specific
            AppSpecificD = 0xEDFF, //FF ED		APPD	Application-specific
            AppSpecificE = 0xEEFF, //FF EE		APPE	Application-specific
            AppSpecificF = 0xEFFF, //FF EF		APPF	Application-specific
            Comment = 0xFEFF, //FF FE		COM 	Comment
        }

        /// <summary>
        /// A marker with no payload. Length stays -1 to tell it apart from a segment whose payload
        /// is empty.
        /// </summary>
        public class Chunk
        {
            public Chunk(ChunkType type)
            {
                Type = type;
                Length = -1;
            }

            public Chunk(ChunkType type, int length)
            {
                Type = type;
                Length = length;
            }

            public Chunk(ushort type) : this((ChunkType)type) { }
            public Chunk(ushort type, int length) : this((ChunkType)type, length) { }

            public ChunkType Type { get; set; }
            public int Length { get; set; }

            public override string ToString()
            {
                return Type.ToString();
            }
        }

        /// <summary>
        /// When data is null, Length keeps the -1 set by the base constructor instead of 0.
        /// </summary>
        public class ChunkData : Chunk
        {
            public ChunkData(ChunkType type) : base(type) { }
            public ChunkData(ChunkType type, byte[] data) : base(type)
            {
                if (data != null)
                    Length = data.Length;

                Data = data;
            }

            public ChunkData(ushort type) : base(type) { }
            public ChunkData(ushort type, byte[] data) : this((ChunkType)type,data) { }

            public byte[] Data { get; set; }
        }

        /// <summary>
        /// Offset is the position of the payload in the stream.
        /// </summary>
        public class ChunkPointer : Chunk
        {
            public ChunkPointer(ChunkType type, int offset) : base(type)
            {
                Offset = offset;
            }
            public ChunkPointer(ChunkType type, int offset, int length) : base(type, length)
            {
                Offset = offset;
            }
            public ChunkPointer(ushort type, int offset) : this((ChunkType)type, offset) { }
            public ChunkPointer(ushort type, int offset, int length) : this((ChunkType)type, offset, length) { }

            public int Offset { get; set; }
        }

        /// <summary>
        /// Holds a Start Of Scan segment. The entropy-coded bytes that follow are scanned past and
        /// are not stored in Data.
        /// </summary>
        public class ChunkScanData : ChunkData
        {
            public ChunkScanData(ChunkType type) : base(type) { }
            public ChunkScanData(ChunkType type, byte[] data) : base(type, data) { }

            public ChunkScanData(ushort type) : base(type) { }
            public ChunkScanData(ushort type, byte[] data) : base(type, data) { }

            public byte[] Scanline { get; set; }
        }

        /// <summary>
        /// ScanLength is the count of entropy-coded bytes after the SOS header, restart markers
        /// included, up to but not including the FF of the next marker.
        /// </summary>
        public class ChunkScanPointer : ChunkPointer
        {
            public ChunkScanPointer(ChunkType type, int offset) : base(type, offset) { }
            public ChunkScanPointer(ChunkType type, int offset, int length) : base(type, offset, length) { }

            public ChunkScanPointer(ushort type, int offset) : base(type, offset) { }
            public ChunkScanPointer(ushort type, int offset, int length) : base(type, offset, length) { }

            public int ScanLength { get; set; }
        }

        private Stream _stream = null;
        private string _filename = null;
        private bool _usePointers = false;

        private List<Chunk> _chunks = null;

        /// <summary>
        /// Parsing runs at construction, so the file must exist and be a readable JPEG, or the
        /// constructor throws.
        /// </summary>
        public JpegParser(string filename, bool pointers = true)
        {
            _filename = filename;
            _usePointers = pointers;
            Parse(_filename);
        }

        public JpegParser(Stream stream, bool pointers = true)
        {
            _stream = stream;
            _usePointers = pointers;
            Parse(stream);
        }

        /// <summary>
        /// Builds an empty parser for use with ReadNextChunk. Chunks stays null until the first
        /// call.
        /// </summary>
        public JpegParser(bool pointers = true)
        {
            _usePointers = pointers;
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing has been parsed yet.
        /// </summary>
        public IReadOnlyList<Chunk> Chunks { get { if (_chunks != null) { return _chunks.AsReadOnly(); } else { return null; } } }

        private void Parse(string filename)
        {
            using (FileStream fs = File.OpenRead(filename))
            {
                Parse(fs);
            }
        }

        private void Parse(Stream stream)
        {
            // This local hides the field. The parsed list is only published by the assignment at
            // the end, so a throw part-way leaves the field unchanged.
            List<Chunk> _chunks = new List<Chunk>(10);

            byte[] chunkHeader = new byte[4];
            bool eos = false;
            int start_pos = 0;

            bool isBuffered = false;
            byte[] bufferedData = null;
            int bufferedLength = 0;

            // The loop reads one marker per pass. Bytes taken past the end of a scan are replayed
            // from bufferedData before the stream is read again.
            do
            {
                if (!isBuffered)
                {
                    if (stream.Read(chunkHeader, 0, 2) != 2)
                        throw new InvalidDataException("End of Stream !");
                }
                else
                {
                    // Copies the next unread buffered bytes to the front of the header. If only
                    // one byte is buffered, the second comes from the stream.
                    Buffer.BlockCopy(bufferedData, bufferedData.Length - bufferedLength, chunkHeader, 0, Math.Min(2, bufferedLength));

                    // With one byte buffered, the read goes to offset 1 for one byte. Example:
                    // bufferedLength 1 gives 2 + (1 - 2) = 1 and 2 - 1 = 1.
                    if ((bufferedLength - 2 < 0) && (stream.Read(chunkHeader, 2 + (bufferedLength - 2), 2 - bufferedLength) != (2 - bufferedLength)))
                        throw new InvalidDataException("Buffered data too short !");

                    if ((bufferedLength -= 2) <= 0)
                        isBuffered = false;
                }

                start_pos += 2;

                if (chunkHeader[0] != 0xFF)
                    throw new InvalidDataException("Invalid chunk first byte !");

                // D0 to D9 cover RST0 to RST7, SOI and EOI, which carry no length field. They are
                // recorded without a length, and the loop moves on.
                if ((chunkHeader[1] >= 0xD0) && (chunkHeader[1] <= 0xD9))
                {
                    _chunks.Add(new Chunk(BitConverter.ToUInt16(chunkHeader, 0)));

                    if (chunkHeader[1] == 0xD9)
                    {
                        eos = true;
                        break;
                    } // Exit in EndOfSequence

                    continue;
                }

                if (!isBuffered)
                {
                    if (stream.Read(chunkHeader, 2, 2) != 2)
                        throw new InvalidDataException("End of Stream !");
                }
                else
                {
                    // In buffered mode the length bytes are copied to offset 2, after the marker.
                    Buffer.BlockCopy(bufferedData, bufferedData.Length - bufferedLength, chunkHeader, 2, Math.Min(2, bufferedLength));

                    if ((bufferedLength - 2 < 0) && (stream.Read(chunkHeader, 4 + (bufferedLength - 2), 2 - bufferedLength) != (2 - bufferedLength)))
                        throw new InvalidDataException("Buffered data too short !");

                    if ((bufferedLength -= 2) <= 0)
                        isBuffered = false;
                }

                start_pos += 2;

                // The length field is big-endian and counts its own two bytes. Example: bytes 00
                // 11 give 17 - 2 = 15 payload bytes.
                int l = ((chunkHeader[2] << 8) | chunkHeader[3]) - 2;

                if (l < 0)
                    throw new InvalidDataException("Invalid segment length !");

                // Payload bytes still in the buffer are taken from there first.
                int fromBuffer = isBuffered ? Math.Min(l, bufferedLength) : 0;

                if (_usePointers)
                {
                    if (chunkHeader[1] != 0xDA)
                        _chunks.Add(new ChunkPointer(BitConverter.ToUInt16(chunkHeader, 0), start_pos, l));
                    else
                        _chunks.Add(new ChunkScanPointer(BitConverter.ToUInt16(chunkHeader, 0), start_pos, l));

                    // On a stream that cannot seek, the payload is read into a throwaway buffer of
                    // the same size.
                    if (stream.CanSeek)
                    {
                        stream.Seek(l - fromBuffer, SeekOrigin.Current);
                    }
                    else
                    {
                        Seek(stream, l - fromBuffer);
                    }
                }
                else
                {
                    byte[] data = new byte[l];
                    if (isBuffered)
                        Buffer.BlockCopy(bufferedData, bufferedData.Length - bufferedLength, data, 0, fromBuffer);
                    if (stream.Read(data, fromBuffer, l - fromBuffer) != l - fromBuffer)
                        throw new InvalidDataException("Data length mismatch !");
                    if (chunkHeader[1] != 0xDA)
                        _chunks.Add(new ChunkData(BitConverter.ToUInt16(chunkHeader, 0), data));
                    else
                        _chunks.Add(new ChunkScanData(BitConverter.ToUInt16(chunkHeader, 0), data));
                }

                if ((bufferedLength -= fromBuffer) <= 0)
                    isBuffered = false;

                start_pos += l;

                // After SOS comes entropy-coded data with no length field. It is read 8 bytes at a
                // time until an FF followed by a byte other than 00 or D0 to D7 is found.
                if (chunkHeader[1] == 0xDA)
                {
                    int pos = 0;
                    bool foundmarker = false, foundMarkerAtEos = false;
                    int byteReaden = 0;
                    byte[] data = new byte[8];
                    do
                    {
                        if ((byteReaden = stream.Read(data, 0, 8)) != 8)
                            eos = true;
                        for (int i = 0; i < byteReaden; i++)
                        {
                            if (foundmarker)
                            {
                                // FF 00 is a stuffed data byte and FF D0 to D7 a restart marker, so
                                // scanning goes on. Any other byte after FF starts the next marker.
                                if ((data[i]) != 0 && ((data[i]) < 0xD0 || (data[i]) > 0xD7))
                                {
                                    foundMarkerAtEos = true;
                                    // Steps back over the FF, so pos counts only scan bytes before
                                    // the marker.
                                    pos--;
                                    break;
                                }
                                else
                                {
                                    foundmarker = false;
                                }

                            }
                            if (!foundmarker)
                                if ((data[i]) == 0xFF)
                                    foundmarker = true;
                            pos++;
                        }
                    } while ((((!eos) && (!foundMarkerAtEos)) && (byteReaden == 8)));

                    // Throws if the stream ends inside scan data without reaching a marker.
                    if (!foundMarkerAtEos)
                        throw new InvalidDataException("Reach EOS while skipping scanline !");

                    // The marker bytes, and whatever follows them in the last 8-byte block, are
                    // kept so the next pass can read from them. Example: pos 13 gives an offset of
                    // 5, and the 3 bytes from data[5] onward are kept, FF first.
                    if ((pos % 8) < 7)
                    {
                        bufferedLength = 8 - (pos % 8);
                        bufferedData = new byte[bufferedLength];
                        Buffer.BlockCopy(data, (pos % 8), bufferedData, 0, bufferedLength);
                    }
                    else
                    {
                        // When the FF was the last byte of an earlier block, it is put back in
                        // front of the bytes just read.
                        bufferedLength = byteReaden + 1;
                        bufferedData = new byte[bufferedLength];
                        bufferedData[0] = 0xFF;
                        Buffer.BlockCopy(data, 0, bufferedData, 1, bufferedLength - 1);
                    }
                    isBuffered = true;

                    if (_usePointers)
                    {
                        (_chunks[_chunks.Count - 1] as ChunkScanPointer).ScanLength = pos;
                    }

                    start_pos += pos;
                }
            } while (isBuffered || !eos);

            this._chunks = _chunks;
        }

        /// <summary>
        /// Skips forward by reading until count bytes are read or the stream ends, and returns how
        /// many bytes were really skipped. The caller ignores a short count.
        /// </summary>
        private int Seek(Stream stream, int count)
        {
            byte[] skip = new byte[count];
            int read = 0, n;
            while (read < count && (n = stream.Read(skip, read, count - read)) > 0)
                read += n;
            return read;
        }

        /// <summary>
        /// Carries the bytes left over after a scan, and the stream position, from one ReadNextChunk
        /// call to the next.
        /// </summary>
        private class BufferedRead
        {
            public bool isBuffered = false;
            public byte[] data = null;
            public int length = 0;
            public int position = 0;
        }

        private BufferedRead bufferedRead;

        /// <summary>
        /// Reads next chunk from the sequential JPEG stream.
        /// <param name="stream">The input stream to read.</param>
        /// <param name="chunk">The Chunk read.</param>
        /// <returns>true if there is more data in stream, false if end of sequence is reached.</returns>
        /// </summary>
        public bool ReadNextChunk(Stream stream, out Chunk chunk)
        {
            if (_chunks == null)
                _chunks = new List<Chunk>(10);

            byte[] chunkHeader = new byte[4];
            bool eos = false;

            if (bufferedRead == null)
                bufferedRead = new BufferedRead();

            if (!bufferedRead.isBuffered)
            {
                if (stream.Read(chunkHeader, 0, 2) != 2)
                    throw new InvalidDataException("End of Stream !");
            }
            else
            {
                Buffer.BlockCopy(bufferedRead.data, bufferedRead.data.Length - bufferedRead.length, chunkHeader, 0, Math.Min(2, bufferedRead.length));

                if ((bufferedRead.length - 2 < 0) && (stream.Read(chunkHeader, 2 + (bufferedRead.length - 2), 2 - bufferedRead.length) != (2 - bufferedRead.length)))
                    throw new InvalidDataException("Buffered data too short !");

                if ((bufferedRead.length -= 2) <= 0)
                    bufferedRead.isBuffered = false;
            }

            bufferedRead.position += 2;

            if (chunkHeader[0] != 0xFF)
                throw new InvalidDataException("Invalid chunk first byte !");

            if ((chunkHeader[1] >= 0xD0) && (chunkHeader[1] <= 0xD9))
            {
                chunk = new Chunk(BitConverter.ToUInt16(chunkHeader, 0));

                _chunks.Add(chunk);

                // Returns false only on EOI. The assignment is only there to return false.
                if (chunkHeader[1] == 0xD9)
                    return eos = false; // Exit in EndOfSequence

                return true;
            }

            if (!bufferedRead.isBuffered)
            {
                if (stream.Read(chunkHeader, 2, 2) != 2)
                    throw new InvalidDataException("End of Stream !");
            }
            else
            {
                Buffer.BlockCopy(bufferedRead.data, bufferedRead.data.Length - bufferedRead.length, chunkHeader, 2, Math.Min(2, bufferedRead.length));

                if ((bufferedRead.length - 2 < 0) && (stream.Read(chunkHeader, 4 + (bufferedRead.length - 2), 2 - bufferedRead.length) != (2 - bufferedRead.length)))
                    throw new InvalidDataException("Buffered data too short !");

                if ((bufferedRead.length -= 2) <= 0)
                    bufferedRead.isBuffered = false;
            }

            bufferedRead.position += 2;

            int l = ((chunkHeader[2] << 8) | chunkHeader[3]) - 2;

            if (l < 0)
                throw new InvalidDataException("Invalid segment length !");

            int fromBuffer = bufferedRead.isBuffered ? Math.Min(l, bufferedRead.length) : 0;

            if (_usePointers)
            {
                if (chunkHeader[1] != 0xDA)
                    chunk = new ChunkPointer(BitConverter.ToUInt16(chunkHeader, 0), bufferedRead.position, l);
                else
                    chunk = new ChunkScanPointer(BitConverter.ToUInt16(chunkHeader, 0), bufferedRead.position, l);

                if (stream.CanSeek)
                {
                    stream.Seek(l - fromBuffer, SeekOrigin.Current);
                }
                else
                {
                    Seek(stream, l - fromBuffer);
                }
            }
            else
            {
                byte[] data = new byte[l];
                if (bufferedRead.isBuffered)
                    Buffer.BlockCopy(bufferedRead.data, bufferedRead.data.Length - bufferedRead.length, data, 0, fromBuffer);
                if (stream.Read(data, fromBuffer, l - fromBuffer) != l - fromBuffer)
                    throw new InvalidDataException("Data length mismatch !");
                if (chunkHeader[1] != 0xDA)
                    chunk = new ChunkData(BitConverter.ToUInt16(chunkHeader, 0), data);
                else
                    chunk = new ChunkScanData(BitConverter.ToUInt16(chunkHeader, 0), data);
            }

            // Chunk is assigned on both branches above, so it is always set here.
            _chunks.Add(chunk);

            if ((bufferedRead.length -= fromBuffer) <= 0)
                bufferedRead.isBuffered = false;

            bufferedRead.position += l;

            if (chunkHeader[1] == 0xDA)
            {
                SkipScanline(stream, chunk, bufferedRead, ref bufferedRead.position, ref eos);
            }

            return bufferedRead.isBuffered || !eos;
        }

        /// <summary>
        /// The same scan-skipping rule as in Parse. Leftover bytes go into bufferedRead, and pos
        /// moves forward by the scan length.
        /// </summary>
        private void SkipScanline(Stream stream, Chunk chunk, BufferedRead bufferedRead, ref int pos, ref bool eos)
        {
            int desti = 0;
            bool foundmarker = false, foundMarkerAtEos = false;
            int byteReaden = 0;
            byte[] data = new byte[8];

            do
            {
                if ((byteReaden = stream.Read(data, 0, 8)) != 8)
                    eos = true;
                for (int i = 0; i < byteReaden; i++)
                {
                    if (foundmarker)
                    {
                        if ((data[i]) != 0 && ((data[i]) < 0xD0 || (data[i]) > 0xD7))
                        {
                            foundMarkerAtEos = true;
                            desti--;
                            break;
                        }
                        else
                        {
                            foundmarker = false;
                        }

                    }
                    if (!foundmarker)
                        if ((data[i]) == 0xFF)
                            foundmarker = true;
                    desti++;
                }
            } while ((((!eos) && (!foundMarkerAtEos)) && (byteReaden == 8)));

            if (!foundMarkerAtEos)
                throw new InvalidDataException("Reach EOS while skipping scanline !");

            if ((desti % 8) < 7)
            {
                bufferedRead.length = 8 - (desti % 8);
                bufferedRead.data = new byte[bufferedRead.length];
                Buffer.BlockCopy(data, (desti % 8), bufferedRead.data, 0, bufferedRead.length);
            }
            else
            {
                bufferedRead.length = byteReaden + 1;
                bufferedRead.data = new byte[bufferedRead.length];
                bufferedRead.data[0] = 0xFF;
                Buffer.BlockCopy(data, 0, bufferedRead.data, 1, bufferedRead.length - 1);
            }
            bufferedRead.isBuffered = true;

            if (_usePointers)
            {
                (chunk as ChunkScanPointer).ScanLength = desti;
            }

            pos += desti;
        }

        /// <summary>
        /// Reads image size without fully parsing the image.
        /// </summary>
        public static Size ReadImageSize(Stream stream)
        {
            using (JpegParser parser = new JpegParser(false))
            {
                Chunk currentChunk;
                while (parser.ReadNextChunk(stream, out currentChunk))
                {
                    if (currentChunk.Type == ChunkType.StartOfIFrame || currentChunk.Type == ChunkType.StartOfPFrame)
                    {
                        ChunkData chunkData = currentChunk as ChunkData;

                        // SOF payload: byte 0 is precision, bytes 1-2 are height and bytes 3-4 are
                        // width, both big-endian.
                        if (chunkData.Length > 4)
                        {
                            int height = chunkData.Data[1] << 8 | chunkData.Data[2];
                            int width = chunkData.Data[3] << 8 | chunkData.Data[4];

                            return new Size(width, height);
                        }
                    }
                }
            }
            return Size.Empty;
        }

        /// <summary>
        /// Only drops references. A stream passed in is not closed here.
        /// </summary>
        public void Dispose()
        {
            if (_stream != null)
            {
                _stream = null;
            }
            if (bufferedRead != null)
            {
                bufferedRead = null;
            }

            System.GC.SuppressFinalize(this);
        }
    }
}
