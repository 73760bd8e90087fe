using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Sims4.UserData
{
    public static class Utility
    {
        /// <summary>
        /// Reads a thumbnail JPEG (or a tray image holding one) whose alpha mask is a grayscale PNG
        /// in an APPn segment labelled "ALFA", and returns a 32-bit image with that alpha. Without
        /// the segment the image is opaque. length is the byte count to read, -1 for the rest.
        /// </summary>
        public static Image LoadImageWithAlpha(Stream stream, long length = -1)
        {
            byte[] data = length >= 0 ? new BinaryReader(stream).ReadBytes((int)length) : ReadToEnd(stream);
            if (data.Length > 1 && (data[0] != 0xFF || data[1] != 0xD8))
            {
                using (Stream content = TrayImageUtility.OpenStream(new MemoryStream(data)))
                {
                    content.Position = 24;
                    data = ReadToEnd(content);
                }
            }
            byte[] mask = null;
            for (int pos = 2; pos + 4 <= data.Length && data[pos] == 0xFF && data[pos + 1] != 0xDA; pos += 2 + (data[pos + 2] << 8 | data[pos + 3]))
            {
                int size = data[pos + 2] << 8 | data[pos + 3];
                if ((data[pos + 1] & 0xF0) == 0xE0 && size > 6 && Encoding.ASCII.GetString(data, pos + 4, 4) == "ALFA")
                {
                    mask = new byte[size - 6];
                    System.Array.Copy(data, pos + 8, mask, 0, mask.Length);
                }
            }
            Bitmap image;
            using (Image jpeg = Image.FromStream(new MemoryStream(data)))
                image = new Bitmap(jpeg);
            if (mask == null)
                return image;
            var rectangle = new Rectangle(Point.Empty, image.Size);
            var pixels = new int[image.Width * image.Height];
            var alpha = new int[pixels.Length];
            using (Image maskImage = Image.FromStream(new MemoryStream(mask)))
            using (var maskBitmap = new Bitmap(maskImage, image.Size))
            {
                BitmapData maskBits = maskBitmap.LockBits(rectangle, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(maskBits.Scan0, alpha, 0, alpha.Length);
                maskBitmap.UnlockBits(maskBits);
            }
            BitmapData bits = image.LockBits(rectangle, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            Marshal.Copy(bits.Scan0, pixels, 0, pixels.Length);
            // The mask's red channel (its gray level) becomes the alpha.
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = pixels[i] & 0x00FFFFFF | (alpha[i] >> 16 & 0xFF) << 24;
            Marshal.Copy(pixels, 0, bits.Scan0, pixels.Length);
            image.UnlockBits(bits);
            return image;
        }

        private static byte[] ReadToEnd(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }
    }
}
