/*
 * Decodes a DDS resource into an Image. For ATI2 textures, it also looks for a second texture of
 * the same type and FullInstance in another group and blends the two pixel by pixel into a new
 * premultiplied ARGB bitmap. That bitmap is returned through the out parameter, alongside the
 * decoded image.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using static Sims4.GameData.Package;
using Sims4.GameData.Resources;

namespace ImageViewer
{
	internal class DDSLoader
	{
		public DDSLoader(LibraryStore store)
		{
			Store = store;
		}

		private LibraryStore Store { get; }

		public Image LoadDDSImage(ref IndexEntry itemEntry, Stream resourceData, out Image restoredImage)
		{
			var dds = DDSFile.LoadFrom(resourceData, false, 0);
			Image image = dds.GetImage(0);
			// Stays null unless a partner is found and blended. The empty catch swallows any
			// failure on that path, and the decoded image is still returned.
			restoredImage = null;
			try
			{
				if (dds.Format == "ATI2")
				{
					// Unfortunatly we can't load textures with effects, but we can to find mask with alpha-channel.
					uint groupInstance = itemEntry.mGroup;
					// Drops candidates in the same group or with compression type 65504.
					// FirstOrDefault yields an empty entry when nothing matches.
					IndexEntry maskEntry = Store.PackageInternal.FindAll(itemEntry.mType, null, itemEntry.FullInstance, false).Where(k => (int) k.mnCompressionType != 65504 && k.mGroup != groupInstance).FirstOrDefault();
					if (!maskEntry.IsEmpty)
					{
						var maskDds = DDSFile.LoadFrom(Store.PackageInternal.OpenResource(maskEntry, false), false, 0);
						Image maskImage = maskDds.GetImage(0);

						// The larger texture, or at equal size the entry shown, is passed as the base,
						// so the rebuilt image takes the larger size and the other one is scaled to fit.
						if (dds.Width >= maskDds.Width || dds.Height >= maskDds.Height)
						{
							restoredImage = RestoreDDSImage(image, maskImage);
						}
						else
						{
							restoredImage = RestoreDDSImage(maskImage, image);
						}
					}
				}
			}
			catch
			{
			}

			return image;
		}

		public unsafe Image RestoreDDSImage(Image image, Image mask)
		{
			var imageBitmap = image as Bitmap;
			var rectangle = new Rectangle(Point.Empty, image.Size);
			BitmapData imageBits = imageBitmap.LockBits(rectangle, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);

			var maskBitmap = mask as Bitmap;
			if (maskBitmap.Size != rectangle.Size)
			{
				// Scales the mask to the base size, so one rectangle and one byte offset serve
				// both bitmaps.
				maskBitmap = new Bitmap(maskBitmap, rectangle.Size);
			}
			BitmapData maskBits = maskBitmap.LockBits(rectangle, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);

			var restoredBitmap = new Bitmap(rectangle.Width, rectangle.Height, PixelFormat.Format32bppPArgb);
			BitmapData restoredBits = restoredBitmap.LockBits(rectangle, ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);

			byte* imagePtr = (byte*) imageBits.Scan0;
			byte* maskPtr = (byte*) maskBits.Scan0;
			byte* restoredPtr = (byte*) restoredBits.Scan0;
			int width = rectangle.Width;

			for (int height = rectangle.Height, y = 0; y < height; ++y)
			{
				int x = 0;

				for (int i = 0; i < width; ++i)
				{
					// Pixels are four bytes in B, G, R, A order. The base's green byte becomes the
					// output alpha.
					byte red = imagePtr[x + 2];
					byte alpha = imagePtr[x + 1];
					int maskRed = maskPtr[x + 2];
					int maskGreen = maskPtr[x + 1];

					int colorR = red + maskGreen - maskRed;
					int colorG = red + maskRed - 128;
					int colorB = red - maskGreen - maskRed + 256;

					if (colorR < 0 || colorR > 255)
					{
						// Clamps without branching on the sign: -5 gives ~(-5) = 4, and 4 >> 31 =
						// 0. 300 gives ~300 = -301, -301 >> 31 = -1, and -1 & 0xFF = 255.
						colorR = ~colorR >> 31 & 0xFF;
					}
					if (colorG < 0 || colorG > 255)
					{
						colorG = ~colorG >> 31 & 0xFF;
					}
					if (colorB < 0 || colorB > 255)
					{
						colorB = ~colorB >> 31 & 0xFF;
					}

					// Premultiplies with an integer percentage of alpha: alpha 128 gives 12800 /
					// 255 = 50, which halves each channel.
					int coef = alpha * 100 / 255;
					colorR = colorR * coef / 100;
					colorG = colorG * coef / 100;
					colorB = colorB * coef / 100;

					if (colorR < 0 || colorR > 255)
					{
						colorR = ~colorR >> 31 & 0xFF;
					}
					if (colorG < 0 || colorG > 255)
					{
						colorG = ~colorG >> 31 & 0xFF;
					}
					if (colorB < 0 || colorB > 255)
					{
						colorB = ~colorB >> 31 & 0xFF;
					}

					restoredPtr[x + 0] = (byte) colorB;
					restoredPtr[x + 1] = (byte) colorG;
					restoredPtr[x + 2] = (byte) colorR;
					restoredPtr[x + 3] = alpha;

					x += 4;
				}

				// Each pointer advances by its own bitmap's Stride, and x restarts at 0 for every
				// row.
				imagePtr += imageBits.Stride;
				maskPtr += maskBits.Stride;
				restoredPtr += restoredBits.Stride;
			}

			restoredBitmap.UnlockBits(restoredBits);
			maskBitmap.UnlockBits(maskBits);
			imageBitmap.UnlockBits(imageBits);

			return restoredBitmap;
		}
	}
}
