/*
 * Fits an image into a rectangle and draws it there. CalcDrawingSize picks the drawn size for a
 * stretch mode, and CalcDrawingOffset centres that size within the bounds. The two drawing
 * extensions add that offset to the bounds' location and paint under a clip equal to the bounds,
 * which cuts off any overflow. DrawImageStretched2 also switches to high-quality rendering and
 * restores the previous state afterwards.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ImageViewer.Drawing
{
	/// <summary>Class for calculating stretch bounds</summary>
	public static class ImageStretcher
	{
		public static Size CalcDrawingSize(Size imageSize, Size constrainSize, ImageStretchMode stretch, ImageStretchDirection direction)
		{
			switch (stretch)
			{
				case ImageStretchMode.None:
				{
					//doesnt change the image geometry
					return imageSize;
				}
				case ImageStretchMode.Uniform:
				{
					//retains aspect ratio

					Size boundSize = constrainSize;
					// Each ratio is target divided by source for one axis, and it is 1 when the
					// sides already match.
					float ratioX = (imageSize.Width != boundSize.Width) ? (boundSize.Width / (float)imageSize.Width) : 1f;
					float ratioY = (imageSize.Height != boundSize.Height) ? (boundSize.Height / (float)imageSize.Height) : 1f;
					float ratio;

					// If the image fits on both axes, it is scaled up by the smaller ratio. For
					// example, 100x50 into 200x200 gives ratios 2 and 4, so the ratio is 2 and the
					// result is 200x100.
					if (imageSize.Width <= boundSize.Width && imageSize.Height <= boundSize.Height)
					{
						if (ratioX > ratioY)
							ratio = ratioY;
						else
							ratio = ratioX;
					}
					else
					{
						// If the image is too large, the smaller ratio shrinks it. For example,
						// 400x200 into 200x200 gives ratios 0.5 and 1, so the result is 200x100.
						if (ratioX <= ratioY)
							ratio = ratioX;
						else if (ratioY <= 1f)
							ratio = ratioY;
						else
							ratio = 1f;
					}

					// ToSize truncates, so a scaled width of 199.6 becomes 199.
					return new SizeF(imageSize.Width * ratio, imageSize.Height * ratio).ToSize();
				}
				case ImageStretchMode.UniformToFill:
				{
					//uniform scale is fill and scale up if larger area
					//same as uniform but zoom for larger size
					Size boundSize = constrainSize;

					float ratioX = (imageSize.Width != boundSize.Width) ? (boundSize.Width / (float)imageSize.Width) : 1f;
					float ratioY = (imageSize.Height != boundSize.Height) ? (boundSize.Height / (float)imageSize.Height) : 1f;

					float ratio;

					// These branches amount to taking the larger ratio, so the image covers the
					// bounds and overflows on one axis. For example, 400x200 into 200x200 gives
					// ratio 1, and the image stays 400x200 for the clip to crop.
					if (ratioX >= ratioY)
						ratio = ratioX;
					else if (ratioY != 1f)
						ratio = ratioY;
					else
						ratio = 1f;

					return new SizeF(imageSize.Width * ratio, imageSize.Height * ratio).ToSize();
				}
				// Fill and any other mode value return the bounds unchanged, ignoring the aspect
				// ratio.
				default:
				{
					// Fill
					// stretches to fit constrain, doesnt retain aspect
					return constrainSize;
				}
			}
		}

		public static Point CalcDrawingOffset(Size imageSize, Size constrainSize)
		{
			Size boundSize = constrainSize;
			// The offset goes negative when the drawn size exceeds the bounds, which centres the
			// overflow: 400 wide in 200 gives -100. Integer division drops the odd pixel, so 201
			// minus 100 gives 50.
			int offsetX = (boundSize.Width - imageSize.Width) / 2;
			int offsetY = (boundSize.Height - imageSize.Height) / 2;
			return new Point(offsetX, offsetY);
		}

		/// <summary>Draws an image with a custom Stretch method and clip rectangle</summary>
		/// <param name = "graphics">Graphics handle</param>
		/// <param name = "image">Image to be painted</param>
		/// <param name = "constrainBounds">Bounding Rectangle use to adjust sizes</param>
		/// <param name = "stretch">Image stretch method</param>
		/// <param name = "stretchDirection">Image stretch direction only and uniform methods</param>
		public static void DrawImageStretched(this Graphics graphics, Image image, Rectangle constrainBounds, ImageStretchMode stretch = ImageStretchMode.Fill, ImageStretchDirection direction = ImageStretchDirection.Both)
		{
			Size imageSize = image.Size;
			Point imageLocation = constrainBounds.Location;

			imageSize = CalcDrawingSize(imageSize, constrainBounds.Size, stretch, direction);

			Point imageOffset = CalcDrawingOffset(imageSize, constrainBounds.Size);

			imageLocation.Offset(imageOffset);

			// The caller's clip is kept here so it can be put back once drawing inside the bounds
			// is done.
			Region old = graphics.Clip;

			using (Region newRegion = new Region(constrainBounds))
			{
				graphics.Clip = newRegion;
				graphics.DrawImage(image, new Rectangle(imageLocation, imageSize));
				graphics.Clip = old;
			}
		}

		public static void DrawImageStretched2(this Graphics graphics, Image image, Rectangle constrainBounds, ImageStretchMode stretch = ImageStretchMode.Fill, ImageStretchDirection direction = ImageStretchDirection.Both)
		{
			Size imageSize = image.Size;

			// Bounds with zero or negative size draw nothing.
			if (constrainBounds.Width > 0 && constrainBounds.Height > 0)
			{
				Size drawingSize = CalcDrawingSize(imageSize, constrainBounds.Size, stretch, direction);

				Point imageLocation = CalcDrawingOffset(drawingSize, constrainBounds.Size);

				imageLocation.Offset(constrainBounds.Location);

				// The state is saved before the quality settings change and restored at the end,
				// so the caller's rendering settings survive.
				GraphicsState state = graphics.SetHighQuality();
				Region oldClip = graphics.Clip;

				using (Region newClip = new Region(constrainBounds))
				{
					graphics.Clip = newClip;

					using (ImageAttributes wrapping = new ImageAttributes())
					{
						// TileFlipXY makes the interpolator sample mirrored pixels beyond the
						// image edges. This avoids the faint border that bicubic scaling otherwise
						// blends in.
						wrapping.SetWrapMode(WrapMode.TileFlipXY);
						graphics.DrawImage(image, new Rectangle(imageLocation, drawingSize), 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, wrapping);
					}

					graphics.Clip = oldClip;
				}

				graphics.Restore(state);
			}
		}

		public static GraphicsState SetHighQuality(this Graphics graphics)
		{
			// The state is saved before any setting changes, so passing it to Restore undoes all
			// four.
			GraphicsState state = graphics.Save();
			graphics.CompositingQuality = CompositingQuality.HighQuality;
			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			return state;
		}
	}
}
