using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Pfim;

namespace Sims4.GameData.Resources
{
    /// <summary>
    /// A DirectDraw Surface texture: DXT1, DXT3, DXT5, ATI2 (BC5) or uncompressed, with its mip
    /// levels as images (image 0 is the full size). The blocks are decoded by Pfim.
    /// </summary>
    public class DDSFile : IDisposable
    {
        private Dds dds;

        #region - Properties

        private string format;
        /// <summary>The FourCC of the pixel format ("DXT1", "DXT5", "ATI2"...); NULs when uncompressed.</summary>
        public string Format { get { return format; } }

        private int imageCount;
        public int ImageCount { get { return imageCount; } }

        private int width;
        public int Width { get { return width; } }

        private int height;
        public int Height { get { return height; } }

        public Size Size { get { return new Size(width, height); } }

        #endregion

        /// <summary>
        /// Reads a texture from the stream's position. With headerOnly only the 128-byte header is
        /// read: size, format and image count, and no image. maxImages (0 for all) limits the images.
        /// </summary>
        public static DDSFile LoadFrom(Stream stream, bool headerOnly = false, int maxImages = 0)
        {
            var file = new DDSFile();
            var r = new BinaryReader(stream, Encoding.ASCII, true);
            byte[] header = r.ReadBytes(128);
            if (header.Length < 128)
                throw new EndOfStreamException("The DDS header is truncated.");
            if (Encoding.ASCII.GetString(header, 0, 4) != "DDS ")
                throw new InvalidDataException("Not a DDS texture.");
            file.height = BitConverter.ToInt32(header, 12);
            file.width = BitConverter.ToInt32(header, 16);
            file.imageCount = Math.Max(1, BitConverter.ToInt32(header, 28));
            if (maxImages > 0)
                file.imageCount = Math.Min(file.imageCount, maxImages);
            bool compressed = (header[80] & 0x4) != 0;
            file.format = Encoding.ASCII.GetString(header, 84, 4);
            if (headerOnly)
                return file;

            var data = new MemoryStream();
            data.Write(header, 0, header.Length);
            stream.CopyTo(data);
            // The data must hold every level of the header; a DX10 header is left to Pfim.
            long needed = header.Length;
            int blockSize = file.format == "DXT1" || file.format == "ATI1" || file.format.StartsWith("BC4") ? 8 : 16;
            for (int i = 0; i < file.imageCount && file.format != "DX10"; i++)
            {
                int w = Math.Max(1, file.width >> i), h = Math.Max(1, file.height >> i);
                needed += compressed ? ((w + 3) / 4) * ((h + 3) / 4) * blockSize : (long)w * h * BitConverter.ToInt32(header, 88) / 8;
            }
            if (data.Length < needed)
                throw new EndOfStreamException("The DDS data is truncated.");
            file.dds = Dds.Create(data.ToArray(), new PfimConfig());
            return file;
        }

        /// <summary>Returns image index (the mip level) as a new bitmap.</summary>
        public Image GetImage(int index = 0)
        {
            if (dds == null)
                throw new InvalidOperationException("Only the header was loaded.");
            if (index < 0 || index >= imageCount)
                throw new ArgumentOutOfRangeException(nameof(index));
            int w = dds.Width, h = dds.Height, stride = dds.Stride, offset = 0;
            if (index > 0)
            {
                MipMapOffset mip = dds.MipMaps[index - 1];
                w = mip.Width;
                h = mip.Height;
                stride = mip.Stride;
                offset = mip.DataOffset;
            }
            PixelFormat pixelFormat;
            switch (dds.Format)
            {
                case Pfim.ImageFormat.Rgba32: pixelFormat = PixelFormat.Format32bppArgb; break;
                case Pfim.ImageFormat.Rgb24: pixelFormat = PixelFormat.Format24bppRgb; break;
                case Pfim.ImageFormat.R5g6b5: pixelFormat = PixelFormat.Format16bppRgb565; break;
                case Pfim.ImageFormat.R5g5b5: pixelFormat = PixelFormat.Format16bppRgb555; break;
                default: throw new NotSupportedException("Pixel format " + dds.Format + " is not supported.");
            }
            var bitmap = new Bitmap(w, h, pixelFormat);
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, pixelFormat);
            for (int y = 0; y < h; y++)
                Marshal.Copy(dds.Data, offset + y * stride, bits.Scan0 + y * bits.Stride, w * dds.BytesPerPixel);
            bitmap.UnlockBits(bits);
            return bitmap;
        }

        /// <summary>
        /// Returns the image nearest the size. With enlarge, the smallest image that still covers it
        /// (image 0 when none does); without, the largest that fits in it (the smallest when none does).
        /// </summary>
        public Image GetImage(Size size, bool enlarge)
        {
            int index = enlarge ? 0 : imageCount - 1;
            for (int i = 0; i < imageCount; i++)
            {
                int w = Math.Max(1, width >> i), h = Math.Max(1, height >> i);
                if (enlarge && w >= size.Width && h >= size.Height)
                    index = i;
                else if (!enlarge && w <= size.Width && h <= size.Height)
                {
                    index = i;
                    break;
                }
            }
            return GetImage(index);
        }

        public void Dispose()
        {
            dds?.Dispose();
            dds = null;
        }
    }
}
