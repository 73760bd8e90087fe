// Stand-in: the stand-in's encoders for the image formats that only the game's own tools write
// (DDS with DXT1/DXT5/ATI2 blocks, RLE2/RLES textures, JPEG thumbnails with an ALFA mask, tray
// images). Used by the stand-in generator and by the tests. Block encoding is plain min/max.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GameStandIn
{
    public static class ImageEncoders
    {
        /// <summary>
        /// Writes a DDS with mipCount levels. fourCC is "DXT1", "DXT5" or "ATI2" (red and green as
        /// two BC4 blocks); null writes uncompressed 32-bit BGRA.
        /// </summary>
        public static void WriteDds(Stream stream, Bitmap image, string fourCC, int mipCount = 1)
        {
            var w = new BinaryWriter(stream, Encoding.ASCII, true);
            bool dxt1 = fourCC == "DXT1";
            w.Write(0x20534444); // "DDS "
            w.Write(124);
            w.Write(0x1 | 0x2 | 0x4 | 0x1000 | 0x20000); // caps, height, width, pixel format, mip count
            w.Write(image.Height);
            w.Write(image.Width);
            w.Write(0); // pitch or linear size
            w.Write(0); // depth
            w.Write(mipCount);
            w.Write(new byte[44]);
            w.Write(32);
            if (fourCC != null)
            {
                w.Write(0x4); // FourCC
                w.Write(Encoding.ASCII.GetBytes(fourCC));
                w.Write(new byte[20]);
            }
            else
            {
                w.Write(0x41); // RGB with alpha
                w.Write(0);
                w.Write(32);
                w.Write(0x00FF0000);
                w.Write(0x0000FF00);
                w.Write(0x000000FF);
                w.Write(unchecked((int)0xFF000000));
            }
            w.Write(0x1000 | 0x400000 | 0x8); // texture, mipmap, complex
            w.Write(new byte[16]);
            for (int mip = 0; mip < mipCount; mip++)
            {
                using (Bitmap level = Scale(image, mip))
                {
                    Color[] px = Pixels(level);
                    if (fourCC == null)
                    {
                        foreach (Color c in px)
                            w.Write(c.ToArgb());
                        continue;
                    }
                    foreach (Color[] block in Blocks(px, level.Width, level.Height))
                    {
                        if (fourCC == "ATI2")
                        {
                            WriteAlphaBlock(w, block, c => c.R);
                            WriteAlphaBlock(w, block, c => c.G);
                            continue;
                        }
                        if (!dxt1)
                            WriteAlphaBlock(w, block, c => c.A);
                        WriteColorBlock(w, block);
                    }
                }
            }
            w.Flush();
        }

        /// <summary>
        /// Writes an RLE2 (or, with specular, RLES) texture: the DXT5 blocks of each level split into
        /// a command stream and separate streams of alpha endpoints, alpha indices, colour endpoints
        /// and colour indices, with fully transparent and fully opaque blocks run-length encoded.
        /// RLES adds a stream with one 8-byte colour block (the specular layer) per written block.
        /// </summary>
        public static void WriteRle(Stream stream, Bitmap image, int mipCount, bool specular = false)
        {
            int streams = specular ? 6 : 5;
            var data = new MemoryStream[streams, mipCount];
            for (int mip = 0; mip < mipCount; mip++)
            {
                for (int s = 0; s < streams; s++)
                    data[s, mip] = new MemoryStream();
                var cmd = new BinaryWriter(data[0, mip]);
                var blocks = new MemoryStream();
                using (Bitmap level = Scale(image, mip))
                {
                    var bw = new BinaryWriter(blocks);
                    foreach (Color[] block in Blocks(Pixels(level), level.Width, level.Height))
                    {
                        WriteAlphaBlock(bw, block, c => c.A);
                        WriteColorBlock(bw, block);
                    }
                }
                byte[] dxt = blocks.ToArray();
                int count = dxt.Length / 16, op = -1, run = 0;
                for (int b = 0; b <= count; b++)
                {
                    // 0: transparent, 1: full block, 2: opaque (alpha endpoints 255, 255).
                    int kind = b == count ? -1 : dxt[b * 16] == 0 && dxt[b * 16 + 1] == 0 ? 0 : dxt[b * 16] == 255 && dxt[b * 16 + 1] == 255 ? 2 : 1;
                    if (kind != op || run == 0x3FFF)
                    {
                        if (run > 0)
                            cmd.Write((ushort)(run << 2 | op));
                        op = kind;
                        run = 0;
                    }
                    if (kind < 0)
                        break;
                    run++;
                    if (kind == 0)
                        continue;
                    if (kind == 1)
                    {
                        data[3, mip].Write(dxt, b * 16, 2);
                        data[4, mip].Write(dxt, b * 16 + 2, 6);
                    }
                    data[1, mip].Write(dxt, b * 16 + 8, 4);
                    data[2, mip].Write(dxt, b * 16 + 12, 4);
                    if (specular)
                        data[5, mip].Write(dxt, b * 16 + 8, 8);
                }
            }
            var w = new BinaryWriter(stream, Encoding.ASCII, true);
            w.Write(Encoding.ASCII.GetBytes("DXT5"));
            w.Write(Encoding.ASCII.GetBytes(specular ? "RLES" : "RLE2"));
            w.Write((ushort)image.Width);
            w.Write((ushort)image.Height);
            w.Write((ushort)mipCount);
            w.Write((ushort)0);
            // Per level: offsets of its command, colour endpoint, colour index, alpha endpoint,
            // alpha index (and specular) streams, all streams of one kind laid out together.
            int offset = 16 + mipCount * streams * 4;
            var offsets = new int[streams, mipCount];
            for (int s = 0; s < streams; s++)
                for (int mip = 0; mip < mipCount; mip++)
                {
                    offsets[s, mip] = offset;
                    offset += (int)data[s, mip].Length;
                }
            for (int mip = 0; mip < mipCount; mip++)
                for (int s = 0; s < streams; s++)
                    w.Write(offsets[s, mip]);
            for (int s = 0; s < streams; s++)
                for (int mip = 0; mip < mipCount; mip++)
                    w.Write(data[s, mip].ToArray());
            w.Flush();
        }

        /// <summary>
        /// Writes a thumbnail JPEG whose alpha is kept as a grayscale PNG in an APP0 segment labelled
        /// "ALFA" right after the start marker: the label, then the PNG.
        /// </summary>
        public static void WriteJpegWithAlpha(Stream stream, Bitmap image)
        {
            byte[] jpeg, png;
            using (var opaque = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb))
            using (var mask = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                    {
                        Color c = image.GetPixel(x, y);
                        opaque.SetPixel(x, y, Color.FromArgb(c.R, c.G, c.B));
                        mask.SetPixel(x, y, Color.FromArgb(c.A, c.A, c.A));
                    }
                var ms = new MemoryStream();
                opaque.Save(ms, ImageFormat.Jpeg);
                jpeg = ms.ToArray();
                ms = new MemoryStream();
                mask.Save(ms, ImageFormat.Png);
                png = ms.ToArray();
            }
            int length = 2 + 4 + png.Length;
            if (length > 0xFFFF)
                throw new ArgumentException("The alpha mask does not fit in one segment.");
            stream.Write(jpeg, 0, 2);
            stream.Write(new byte[] { 0xFF, 0xE0, (byte)(length >> 8), (byte)length }, 0, 4);
            stream.Write(Encoding.ASCII.GetBytes("ALFA"), 0, 4);
            stream.Write(png, 0, png.Length);
            stream.Write(jpeg, 2, jpeg.Length - 2);
        }

        /// <summary>
        /// Writes a tray image: a zlib stream holding a 24-byte header (version 1, the thumbnail's
        /// length, 16 reserved bytes) followed by the thumbnail, a JPEG with its ALFA mask.
        /// </summary>
        public static void WriteTrayImage(Stream stream, Bitmap image)
        {
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(new byte[24]);
            WriteJpegWithAlpha(body, image);
            body.Position = 0;
            w.Write(1);
            w.Write((int)body.Length - 24);
            byte[] packed = Zlib(body.ToArray());
            stream.Write(packed, 0, packed.Length);
        }

        /// <summary>
        /// A zlib stream of the data: the 2-byte header, raw deflate data and the big-endian
        /// Adler-32 of the data.
        /// </summary>
        public static byte[] Zlib(byte[] raw)
        {
            var stream = new MemoryStream();
            uint a = 1, b = 0;
            foreach (byte x in raw)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            stream.Write(new byte[] { 0x78, 0x9C }, 0, 2);
            using (var deflate = new DeflateStream(stream, CompressionMode.Compress, true))
                deflate.Write(raw, 0, raw.Length);
            uint adler = b << 16 | a;
            stream.Write(new byte[] { (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler }, 0, 4);
            return stream.ToArray();
        }

        private static Bitmap Scale(Bitmap image, int mip)
        {
            var level = new Bitmap(Math.Max(1, image.Width >> mip), Math.Max(1, image.Height >> mip), PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(level))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                g.InterpolationMode = mip == 0 ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBilinear;
                g.DrawImage(image, new Rectangle(0, 0, level.Width, level.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
            }
            return level;
        }

        private static Color[] Pixels(Bitmap image)
        {
            var px = new Color[image.Width * image.Height];
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    px[y * image.Width + x] = image.GetPixel(x, y);
            return px;
        }

        /// <summary>The 4x4 blocks in row order; edge pixels repeat past the image.</summary>
        private static IEnumerable<Color[]> Blocks(Color[] px, int width, int height)
        {
            for (int by = 0; by < height; by += 4)
                for (int bx = 0; bx < width; bx += 4)
                {
                    var block = new Color[16];
                    for (int i = 0; i < 16; i++)
                        block[i] = px[Math.Min(by + i / 4, height - 1) * width + Math.Min(bx + i % 4, width - 1)];
                    yield return block;
                }
        }

        /// <summary>A BC4/DXT5 alpha block: max and min as endpoints, eight-value mode.</summary>
        private static void WriteAlphaBlock(BinaryWriter w, Color[] block, Func<Color, int> channel)
        {
            int a0 = 0, a1 = 255;
            foreach (Color c in block)
            {
                a0 = Math.Max(a0, channel(c));
                a1 = Math.Min(a1, channel(c));
            }
            ulong bits = 0;
            for (int i = 0; i < 16 && a0 > a1; i++)
            {
                // Palette order: a0, a1, then six steps from a0 towards a1.
                int step = (int)Math.Round((a0 - channel(block[i])) * 7.0 / (a0 - a1));
                ulong index = (ulong)(step == 0 ? 0 : step == 7 ? 1 : step + 1);
                bits |= index << (3 * i);
            }
            w.Write((byte)a0);
            w.Write((byte)a1);
            for (int i = 0; i < 6; i++)
                w.Write((byte)(bits >> (8 * i)));
        }

        /// <summary>A DXT1 colour block in four-colour mode: the brightest and darkest colours as endpoints.</summary>
        private static void WriteColorBlock(BinaryWriter w, Color[] block)
        {
            Color hi = block[0], lo = block[0];
            foreach (Color c in block)
            {
                if (c.R + c.G + c.B > hi.R + hi.G + hi.B)
                    hi = c;
                if (c.R + c.G + c.B < lo.R + lo.G + lo.B)
                    lo = c;
            }
            ushort c0 = To565(hi), c1 = To565(lo);
            uint bits = 0;
            if (c0 < c1)
            {
                ushort t = c0;
                c0 = c1;
                c1 = t;
            }
            if (c0 != c1)
            {
                Color e0 = From565(c0), e1 = From565(c1);
                for (int i = 0; i < 16; i++)
                {
                    // Palette order: c0, c1, 2/3 c0 + 1/3 c1, 1/3 c0 + 2/3 c1.
                    int best = 0, bestDistance = int.MaxValue;
                    for (int k = 0; k < 4; k++)
                    {
                        int t = k == 0 ? 0 : k == 1 ? 3 : k - 1;
                        int r = (e0.R * (3 - t) + e1.R * t) / 3, g = (e0.G * (3 - t) + e1.G * t) / 3, b = (e0.B * (3 - t) + e1.B * t) / 3;
                        int d = (r - block[i].R) * (r - block[i].R) + (g - block[i].G) * (g - block[i].G) + (b - block[i].B) * (b - block[i].B);
                        if (d < bestDistance)
                        {
                            best = k;
                            bestDistance = d;
                        }
                    }
                    bits |= (uint)best << (2 * i);
                }
            }
            w.Write(c0);
            w.Write(c1);
            w.Write(bits);
        }

        private static ushort To565(Color c)
        {
            return (ushort)((c.R >> 3) << 11 | (c.G >> 2) << 5 | c.B >> 3);
        }

        private static Color From565(ushort c)
        {
            int r = c >> 11, g = c >> 5 & 63, b = c & 31;
            return Color.FromArgb(r << 3 | r >> 2, g << 2 | g >> 4, b << 3 | b >> 2);
        }
    }
}
