using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace Sims4.GameData.Resources
{
    /// <summary>
    /// The game's run-length encoded DXT5 texture, version RLE2 or RLES. Header: FourCC "DXT5",
    /// version, then width, height, mip count and a reserved word (16-bit each). Then, per mip
    /// level, the file offsets of its streams: commands, colour endpoints (4 bytes a block), colour
    /// indices (4), alpha endpoints (2), alpha indices (6), and for RLES a specular stream (8).
    /// A command is a 16-bit word: the low 2 bits give the kind, the rest a count of blocks.
    /// Kind 0 blocks are transparent, kind 1 read all four streams, kind 2 are opaque and read the
    /// colour streams only. The specular layer is not shown.
    /// </summary>
    public class RLETexture
    {
        private DDSFile dds;

        #region - Properties

        private string format;
        /// <summary>The version: "RLE2" or "RLES".</summary>
        public string Format { get { return format; } }

        private int imageCount;
        public int ImageCount { get { return imageCount; } }

        private Size size;
        public Size Size { get { return size; } }

        #endregion

        public static RLETexture LoadFrom(Stream stream, bool headerOnly = false, int maxImages = 0)
        {
            var texture = new RLETexture();
            texture.Parse(stream, headerOnly, maxImages);
            return texture;
        }

        /// <summary>
        /// Reads the texture from the stream's position. With headerOnly only the size, version and
        /// image count are read. maxImages (0 for all) limits the mip levels decoded.
        /// </summary>
        public void Parse(Stream stream, bool headerOnly = false, int maxImages = 0)
        {
            var r = new BinaryReader(stream, Encoding.ASCII, true);
            string fourCC = Encoding.ASCII.GetString(r.ReadBytes(4));
            format = Encoding.ASCII.GetString(r.ReadBytes(4));
            if (fourCC != "DXT5" || (format != "RLE2" && format != "RLES"))
                throw new InvalidDataException("Not an RLE2 or RLES texture.");
            size = new Size(r.ReadUInt16(), r.ReadUInt16());
            int mipCount = r.ReadUInt16();
            r.ReadUInt16();
            imageCount = maxImages > 0 ? Math.Min(mipCount, maxImages) : mipCount;
            dds = null;
            if (headerOnly)
                return;

            int streams = format == "RLES" ? 6 : 5;
            var offsets = new int[mipCount, streams];
            for (int mip = 0; mip < mipCount; mip++)
                for (int s = 0; s < streams; s++)
                    offsets[mip, s] = r.ReadInt32();
            int start = 16 + mipCount * streams * 4;
            var rest = new MemoryStream();
            stream.CopyTo(rest);
            byte[] data = rest.ToArray();

            // The blocks are rebuilt as a DXT5 DDS, which DDSFile decodes.
            var output = new MemoryStream();
            var w = new BinaryWriter(output);
            w.Write(Encoding.ASCII.GetBytes("DDS "));
            w.Write(124);
            w.Write(0x21007); // caps, height, width, pixel format, mip count
            w.Write(size.Height);
            w.Write(size.Width);
            w.Write(new byte[8]);
            w.Write(imageCount);
            w.Write(new byte[44]);
            w.Write(32);
            w.Write(0x4); // FourCC
            w.Write(Encoding.ASCII.GetBytes("DXT5"));
            w.Write(new byte[20]);
            w.Write(0x401008); // texture, mipmap, complex
            w.Write(new byte[16]);
            var block = new byte[16];
            for (int mip = 0; mip < imageCount; mip++)
            {
                int blocks = ((Math.Max(1, size.Width >> mip) + 3) / 4) * ((Math.Max(1, size.Height >> mip) + 3) / 4);
                int command = offsets[mip, 0] - start, colors = offsets[mip, 1] - start, colorIndices = offsets[mip, 2] - start;
                int alphas = offsets[mip, 3] - start, alphaIndices = offsets[mip, 4] - start;
                for (int done = 0; done < blocks; command += 2)
                {
                    int word = data[command] | data[command + 1] << 8, kind = word & 3;
                    if (kind == 3)
                        throw new InvalidDataException("Unknown RLE command.");
                    for (int n = word >> 2; n > 0 && done < blocks; n--, done++)
                    {
                        Array.Clear(block, 0, 16);
                        if (kind == 1)
                        {
                            Array.Copy(data, alphas, block, 0, 2);
                            Array.Copy(data, alphaIndices, block, 2, 6);
                            alphas += 2;
                            alphaIndices += 6;
                        }
                        else if (kind == 2)
                            block[0] = block[1] = 255;
                        if (kind != 0)
                        {
                            Array.Copy(data, colors, block, 8, 4);
                            Array.Copy(data, colorIndices, block, 12, 4);
                            colors += 4;
                            colorIndices += 4;
                        }
                        w.Write(block);
                    }
                }
            }
            output.Position = 0;
            dds = DDSFile.LoadFrom(output);
        }

        /// <summary>Returns the full-size image.</summary>
        public Image GetImage()
        {
            return dds.GetImage(0);
        }

        /// <summary>Returns the smallest mip level that still covers the size (the full size when none does).</summary>
        public Image GetImage(Size size)
        {
            return dds.GetImage(size, true);
        }
    }
}
