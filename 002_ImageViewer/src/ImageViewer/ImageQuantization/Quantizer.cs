using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ImageQuantization {
	/// <summary>
	/// Reduces an image to an 8 bpp indexed bitmap, as GIF frames need. The source is read once to
	/// build the palette and once more to map each pixel to its palette entry. Pixels whose alpha is
	/// under half share one fully transparent entry, placed after the colours.
	/// </summary>
	public abstract class Quantizer {

		/// <summary>
		/// Alpha under which a pixel is written as the transparent entry.
		/// </summary>
		protected const int AlphaThreshold = 128;

		/// <summary>
		/// Returns an 8 bpp indexed copy of <paramref name="source"/>, with the palette made by
		/// the quantizer and, if any pixel is transparent, one transparent entry after it.
		/// </summary>
		public Bitmap Quantize(Image source) {
			int width = source.Width;
			int height = source.Height;
			int[] pixels = ReadPixels(source, width, height);

			bool hasAlpha = false;
			foreach(int argb in pixels) {
				if(((argb >> 24) & 0xFF) < AlphaThreshold)
					hasAlpha = true;
				else
					AddColor(argb);
			}

			Color[] colors = GetPalette();
			int transparentIndex = colors.Length;

			var output = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
			ColorPalette palette = output.Palette;
			for(int i = 0; i < palette.Entries.Length; i++) {
				if(i < colors.Length)
					palette.Entries[i] = colors[i];
				else if(i == transparentIndex && hasAlpha)
					palette.Entries[i] = Color.FromArgb(0, 0, 0, 0);
				else
					palette.Entries[i] = Color.Black;
			}
			output.Palette = palette;

			var rect = new Rectangle(0, 0, width, height);
			BitmapData data = output.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
			try {
				var row = new byte[width];
				for(int y = 0; y < height; y++) {
					for(int x = 0; x < width; x++) {
						int argb = pixels[y * width + x];
						row[x] = ((argb >> 24) & 0xFF) < AlphaThreshold ? (byte) transparentIndex : QuantizePixel(argb);
					}
					Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, width);
				}
			} finally {
				output.UnlockBits(data);
			}
			return output;
		}

		/// <summary>
		/// Draws the source on a 32 bpp ARGB bitmap and returns its pixels, row after row.
		/// </summary>
		static int[] ReadPixels(Image source, int width, int height) {
			var pixels = new int[width * height];
			var rect = new Rectangle(0, 0, width, height);
			using(var copy = new Bitmap(width, height, PixelFormat.Format32bppArgb)) {
				using(Graphics g = Graphics.FromImage(copy)) {
					g.CompositingMode = CompositingMode.SourceCopy;
					g.DrawImage(source, rect, 0, 0, width, height, GraphicsUnit.Pixel);
				}
				BitmapData data = copy.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				try {
					for(int y = 0; y < height; y++)
						Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * width, width);
				} finally {
					copy.UnlockBits(data);
				}
			}
			return pixels;
		}

		/// <summary>
		/// Takes one opaque pixel (0xAARRGGBB) into account for the palette.
		/// </summary>
		protected abstract void AddColor(int argb);

		/// <summary>
		/// Returns the palette made from the colours added, at most 255 entries.
		/// </summary>
		protected abstract Color[] GetPalette();

		/// <summary>
		/// Returns the palette index of an opaque pixel that was added; called after <see cref="GetPalette"/>.
		/// </summary>
		protected abstract byte QuantizePixel(int argb);
	}
}
