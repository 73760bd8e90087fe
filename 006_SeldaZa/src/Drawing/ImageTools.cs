/*
 * Gives GDI+ image helpers: alpha detection, masking, opacity and gray color-matrix filters,
 * cropping, aspect-ratio reduction, and size fitting for scaling or drawing images. The alpha
 * checks lock the bitmap bits and scan each 32-bit pixel's top byte, and the HBITMAP import reuses
 * that scan to decide whether to read the pixels again as ARGB. The scaling methods share one fit
 * rule: height is derived from the width bound by integer arithmetic, and if it overflows the
 * height bound, width is derived from the height bound instead. GetScaledSize computes the size
 * that GetScaledImage and DrawScaledImage actually render.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SeldaZa.Drawing
{
    public static class ImageTools
    {
        /// <summary>
        /// Returns true when a bitmap with an alpha pixel format either reports alpha or
        /// translucency in its Flags, or (for 32bppArgb only) has at least one pixel whose alpha
        /// byte is below 255. Other alpha formats that report neither flag return false without a
        /// pixel scan.
        /// </summary>
        public static bool IsAlphaBitmap(this Bitmap bmp)
        {
            // Check if input image has alpha at all
            if (!Image.IsAlphaPixelFormat(bmp.PixelFormat))
                return false;
            else
            {
                // Check if Flags property says that it really has transparency (alpha channel).
                if ((bmp.Flags & (Int32)(ImageFlags.HasAlpha | ImageFlags.HasTranslucent)) != 0)
                    return true;

                // If Flags property didn't say that bitmap contains alpha then still it may have the alpha.
                // Direct opacity check needed
                Size size = bmp.Size;
                var rect = new Rectangle(0, 0, size.Width, size.Height);
                // The bits are locked in the bitmap's own format so the scan reads the stored
                // bytes with no conversion; each branch below unlocks them again.
                BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadOnly, bmp.PixelFormat);

                if (bmp.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    try
                    {
                        for (int y = 0; y <= bmpData.Height - 1; y++)
                        {
                            for (int x = 0; x <= bmpData.Width - 1; x++)
                            {
                                // Each row starts Stride bytes after the previous one and each
                                // pixel takes 4 bytes, so pixel (x, y) sits at Stride*y + 4*x;
                                // Stride can include row padding, which is why Width*4 is not
                                // used.
                                int off = bmpData.Stride * y + 4 * x;
                                // The pixel is read as one little-endian Int32, so shifting by 24
                                // leaves the alpha byte; for example 0x80FF0000 gives 0x80, below
                                // 0xFF, so the image counts as transparent. The early return still
                                // runs the finally block and unlocks.
                                if ((uint)Marshal.ReadInt32(bmpData.Scan0, off) >> 24 < 0xFF)
                                    return true;
                            }
                        }
                    }

                    finally
                    {
                        bmp.UnlockBits(bmpData);
                    }
                }
                else
                    bmp.UnlockBits(bmpData);
            }

            return false;
        }

        /// <summary>
        /// This overload locks the bits before any check, and the data is handed back through
        /// bmpData already unlocked.
        /// </summary>
        public static bool IsAlphaBitmap(this Bitmap bmp, out BitmapData bmpData)
        {
            Size size = bmp.Size;
            var rect = new Rectangle(0, 0, size.Width, size.Height);
            // Unlike the other overload, the bits are locked before the format check, so every
            // return path below has to call UnlockBits itself.
            bmpData = bmp.LockBits(rect, ImageLockMode.ReadOnly, bmp.PixelFormat);

            // Check if input image has alpha at all
            if (!Image.IsAlphaPixelFormat(bmp.PixelFormat))
            {
                bmp.UnlockBits(bmpData);
                return false;
            }
            else
            {
                // Check if Flags property says that it really has transparency (alpha channel).
                if ((bmp.Flags & (Int32)(ImageFlags.HasAlpha | ImageFlags.HasTranslucent)) != 0)
                {
                    bmp.UnlockBits(bmpData);
                    return true;
                }

                // If Flags property didn't say that bitmap contains alpha then still it may have the alpha.
                // Direct opacity check needed


                if (bmp.PixelFormat == PixelFormat.Format32bppArgb)
                {
                    // Same scan as the first overload: the first pixel with alpha under 255 ends
                    // the loop with true, and the finally block unlocks in every case.
                    try
                    {
                        for (int y = 0; y <= bmpData.Height - 1; y++)
                        {
                            for (int x = 0; x <= bmpData.Width - 1; x++)
                            {
                                int off = bmpData.Stride * y + 4 * x;
                                if ((uint)Marshal.ReadInt32(bmpData.Scan0, off) >> 24 < 0xFF)
                                    return true;
                            }
                        }
                    }

                    finally
                    {
                        bmp.UnlockBits(bmpData);
                    }
                }
                else
                    bmp.UnlockBits(bmpData);
            }

            return false;
        }

        /// <summary>
        /// The Image is cast to Bitmap, so passing a non-Bitmap image such as a Metafile throws
        /// InvalidCastException.
        /// </summary>
        public static bool IsAlphaImage(this Image bmp)
        {
            return ((Bitmap)bmp).IsAlphaBitmap();
        }

        /// <summary>
        /// Same cast as the overload above; the BitmapData comes back from the Bitmap overload
        /// after UnlockBits has been called on it.
        /// </summary>
        public static bool IsAlphaImage(this Image bmp, out BitmapData bmpData)
        {
            return ((Bitmap)bmp).IsAlphaBitmap(out bmpData);
        }

        /// <summary>
        /// Builds a new image with the input's color channels and the mask's first byte per pixel
        /// as alpha. Only the overlap of the two sizes is written; for example a 100x50 input with
        /// an 80x60 mask fills the 80x50 top-left area of a 100x50 output.
        /// </summary>
        public unsafe static Image MaskImage(Bitmap input, Bitmap mask)
        {
            Size size = input.Size;
            Size sizemask = mask.Size;
            var output = new Bitmap(size.Width, size.Height,
                PixelFormat.Format32bppPArgb);
            // One rectangle, covering the area shared by the mask and the input, is used to lock all three bitmaps.
            var r = new Rectangle(0, 0, Math.Min(size.Width, sizemask.Width), Math.Min(size.Height, sizemask.Height));
            // All three bitmaps are locked as 32bppArgb over the same rectangle, so a single byte
            // offset per pixel addresses the same pixel in each of them.
            BitmapData bdMask = mask.LockBits(r, ImageLockMode.ReadOnly,
                PixelFormat.Format32bppArgb);
            BitmapData bdInput = input.LockBits(r, ImageLockMode.ReadOnly,
                PixelFormat.Format32bppArgb);
            BitmapData bdOutput = output.LockBits(r, ImageLockMode.WriteOnly,
                PixelFormat.Format32bppArgb);
            try
            {
                for (int iy = 0; iy < r.Height; iy++)
                {
                    // Row pointers are recomputed from each bitmap's own Stride, since the three
                    // strides can differ.
                    byte* pmask = (byte*)bdMask.Scan0 + iy * bdMask.Stride;
                    byte* pinput = (byte*)bdInput.Scan0 + iy * bdInput.Stride;
                    byte* pout = (byte*)bdOutput.Scan0 + iy * bdOutput.Stride;
                    for (int ix = 0; ix < r.Width; ix++)
                    {
                        // In 32bppArgb memory each pixel is stored as blue, green, red, alpha, so
                        // offsets 0 to 2 are the color bytes and offset 3 is alpha.
                        var a3 = 4 * ix;
                        pout[a3] = pinput[a3];
                        pout[a3 + 1] = pinput[a3 + 1];
                        pout[a3 + 2] = pinput[a3 + 2];
                        // The alpha comes from the mask's blue byte, so a mask pixel with blue 0
                        // gives a fully transparent output pixel and blue 255 gives a fully opaque
                        // one.
                        pout[a3 + 3] = pmask[a3];
                    }
                }
            }
            finally
            {
                // The finally block unlocks all three bitmaps even if the pixel loop throws, so
                // the bitmaps stay usable afterwards.
                mask.UnlockBits(bdMask);
                input.UnlockBits(bdInput);
                output.UnlockBits(bdOutput);
            }
            return output;
        }


        /// <summary>
        /// Changes the opacity of the image.
        /// </summary>
        public static Image ChangeOpacity(Image image, float opacityvalue)
        {
            // Draws the image into a new bitmap of the same size through a color matrix.
            Size size = image.Size;
            var output = new Bitmap(size.Width, size.Height);
            using (Graphics graphics = Graphics.FromImage(output))
            {
                using (var imageAttributes = new ImageAttributes())
                {
                    var colorMatrix = new ColorMatrix();
                    // A new ColorMatrix is the identity, and Matrix33 multiplies alpha only, so
                    // 0.5 turns an opaque pixel's alpha of 255 into about 128 while leaving the
                    // colors unchanged.
                    colorMatrix.Matrix33 = opacityvalue;
                    imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                    graphics.DrawImage(image, new Rectangle(0, 0, size.Width, size.Height), 0, 0, size.Width, size.Height, GraphicsUnit.Pixel, imageAttributes);
                }
            }
            return output;
        }


        /// <summary>
        /// Crops a bitmap and copies selected contents to new image
        /// </summary>
        /// <param name="image"></param>
        /// <param name="cropRegion"></param>
        /// <returns></returns>
        public static Bitmap CropImage(Image image, Rectangle cropRegion)
        {
            // The region is clipped to the image bounds before the result is allocated. For a
            // 100x80 image and region (-10, 5, 50, 100): X is negative, so Width becomes 40 and X
            // becomes 0; Bottom is 105, so Height shrinks by 25 to 75, giving a 40x75 bitmap.
            Size size = image.Size;

            if (cropRegion.X < 0)
            {
                // Adding the negative X shortens the width by the part that lies left of the
                // image, so the right edge stays where it was.
                cropRegion.Width += cropRegion.X;
                cropRegion.X = 0;
            }
            if (cropRegion.Right > size.Width)
                cropRegion.Width -= cropRegion.Right - size.Width;

            if (cropRegion.Y < 0)
            {
                cropRegion.Height += cropRegion.Y;
                cropRegion.Y = 0;
            }
            if (cropRegion.Bottom > size.Height)
                cropRegion.Height -= cropRegion.Bottom - size.Height;

            // A region lying wholly outside the image leaves Width or Height at zero or below, and
            // the Bitmap constructor then throws ArgumentException.
            var result = new Bitmap(cropRegion.Width, cropRegion.Height);
            using (Graphics g = Graphics.FromImage(result))
            {
                // This overload draws the cropRegion part of the source at the origin of the
                // result.
                g.DrawImage(image, 0, 0, cropRegion, GraphicsUnit.Pixel);
            }

            return result;
        }

        /// <summary>
        /// Create a grayed version of an image using the GrayScale3 colormatrix.
        /// </summary>
        public static Image CreateGrayedImage(Image image, float alpha = 1.0f)
        {
            // use this preset for image graying: you get moderately dim, very gray icon
            const ColorMatrixPreset defaultGrayScalePreset = ColorMatrixPreset.GrayScale3;

            // Goes through the enum overload, which turns the preset into its ColorMatrix.
            return CreateGrayedImage(image, defaultGrayScalePreset, alpha);
        }

        /// <summary>
        /// A null image gives null instead of an exception, and a null preset falls back to
        /// ColorMatrixPresets.GrayScale3; the chosen matrix and alpha go through
        /// ColorMatrixPresets.SetAlphaBlend before drawing.
        /// </summary>
        public static Image CreateGrayedImage(Image image, ColorMatrix grayPreset, float alpha = 1.0f)
        {
            if (image == null)
                return null;

            var bmp = new Bitmap(image.Width, image.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // create a color matrix object using custom or predefined preset; set alpha transparency if requested
                ColorMatrix colorMatrix = ColorMatrixPresets.SetAlphaBlend(grayPreset ?? ColorMatrixPresets.GrayScale3, alpha);

                // create image attributes object using the given colormatrix
                var attributes = new ImageAttributes();
                // This SetColorMatrix overload applies the matrix to every kind of drawing done
                // with these attributes, not only to bitmaps.
                attributes.SetColorMatrix(colorMatrix);

                Size size = image.Size;
                g.DrawImage(image, new Rectangle(0, 0, size.Width, size.Height), 0, 0, size.Width, size.Height,
                    GraphicsUnit.Pixel, attributes);
            }

            return bmp;
        }

        /// <summary>
        /// Maps each enum value to the matching ColorMatrixPresets member, then draws through the
        /// ColorMatrix overload.
        /// </summary>
        public static Image CreateGrayedImage(Image image, ColorMatrixPreset grayPreset, float alpha = 1.0f)
        {
            ColorMatrix preset;

            switch (grayPreset)
            {
                // special presets
                case ColorMatrixPreset.Default: preset = ColorMatrixPresets.DefaultColors; break;
                case ColorMatrixPreset.Negative: preset = ColorMatrixPresets.NegativeColors; break;
                case ColorMatrixPreset.Shift: preset = ColorMatrixPresets.ShiftColors; break;

                // alpha presets
                case ColorMatrixPreset.AlphaBlend25: preset = ColorMatrixPresets.AlphaBlend25; break;
                case ColorMatrixPreset.AlphaBlend33: preset = ColorMatrixPresets.AlphaBlend33; break;
                case ColorMatrixPreset.AlphaBlend50: preset = ColorMatrixPresets.AlphaBlend50; break;
                case ColorMatrixPreset.AlphaBlend66: preset = ColorMatrixPresets.AlphaBlend66; break;
                case ColorMatrixPreset.AlphaBlend75: preset = ColorMatrixPresets.AlphaBlend75; break;

                // gray scale presets
                case ColorMatrixPreset.GrayScale0: preset = ColorMatrixPresets.GrayScale0; break;
                case ColorMatrixPreset.GrayScale1: preset = ColorMatrixPresets.GrayScale1; break;
                case ColorMatrixPreset.GrayScale2: preset = ColorMatrixPresets.GrayScale2; break;
                case ColorMatrixPreset.GrayScale3:
                // GrayScale3 and any value without its own case, such as a cast integer, both give
                // GrayScale3.
                default: preset = ColorMatrixPresets.GrayScale3; break; // medium dim; very gray (default preset)
            }

            return CreateGrayedImage(image, preset, alpha);
        }
        
        /// <summary>
        /// Turns a GDI bitmap handle into a 32bppPArgb Bitmap. When the source is 32 bits per pixel
        /// and any pixel has alpha under 255, its bits are read again as 32bppArgb so the alpha
        /// byte is kept.
        /// </summary>
        public static Bitmap GetBitmapAndAlphaFromHbitmap(IntPtr bmHandle)
        {
            // The Bitmap from FromHbitmap is then cloned, and from there on only the clone is
            // used.
            Bitmap source = Image.FromHbitmap(bmHandle);
            if (source != null)
                source = (Bitmap)source.Clone();
            BitmapData bmpData;
            // The bit-depth check has to come first, because IsAlphaBitmapInternal reads 4 bytes
            // per pixel and does no format check of its own.
            if (source != null && Image.GetPixelFormatSize(source.PixelFormat) == 32 && IsAlphaBitmapInternal(source, out bmpData))
                source = GetAlphaBitmapFromBitmapData(bmpData);
            if (source != null)
            {
                // Drawing onto a fresh 32bppPArgb bitmap gives every path, with or without the
                // alpha branch, the same output pixel format.
                var output = new Bitmap(source.Width,
                    source.Height, PixelFormat.Format32bppPArgb);
                using (Graphics g = Graphics.FromImage(output))
                {
                    g.DrawImageUnscaled(source, 0, 0);
                }
                return output;
            }
            return source;
        }

        /// <summary>
        /// Uses the Bitmap constructor that wraps existing memory: width, height and stride come
        /// from the BitmapData and the pixels at Scan0 are read as 32bppArgb without being copied.
        /// </summary>
        public static Bitmap GetAlphaBitmapFromBitmapData(BitmapData bmpData)
        {
            return new Bitmap(bmpData.Width, bmpData.Height, bmpData.Stride, PixelFormat.Format32bppArgb, bmpData.Scan0);
        }

        /// <summary>
        /// Scans every pixel for an alpha byte under 255, with no pixel-format or Flags check, and
        /// always unlocks in the finally block.
        /// </summary>
        private static bool IsAlphaBitmapInternal(Bitmap bmp, out BitmapData bmpData)
        {
            var rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            bmpData = bmp.LockBits(rect, ImageLockMode.ReadOnly, bmp.PixelFormat);
            
            try
            {
                for (int y = 0; y <= bmpData.Height - 1; y++)
                {
                    for (int x = 0; x <= bmpData.Width - 1; x++)
                    {
                        // Same addressing as in IsAlphaBitmap: Stride*y bytes to the row, 4*x
                        // bytes to the pixel.
                        int off = bmpData.Stride * y + 4 * x;
                        if ((uint)Marshal.ReadInt32(bmpData.Scan0, off) >> 24 < 0xFF)
                            return true;
                    }
                }
            }


            finally
            {
                bmp.UnlockBits(bmpData);
            }

            return false;
        }


        /// <summary>
        /// Euclid's algorithm by recursion: GCD(1080, 1920) goes (1920, 1080), (1080, 840), (840,
        /// 240), (240, 120), (120, 0) and returns 120.
        /// </summary>
        private static int GetGreatestCommonDivisor(int a, int b)
        {
            if (b == 0)
                return a;
            else
                return GetGreatestCommonDivisor(b, a % b);
        }

        /// <summary>
        /// Divides both sides by their greatest common divisor. The returned Size holds the reduced
        /// height in Width and the reduced width in Height: for 1920x1080 the divider is 120 and
        /// the result is Size(9, 16).
        /// </summary>
        public static Size GetAspectRatio(int width, int height)
        {
            int divider = GetGreatestCommonDivisor(height, width);
            return new Size(height / divider, width / divider);
        }

        public static Size GetAspectRatio(Size size)
        {
            return GetAspectRatio(size.Width, size.Height);
        }

        public static Size GetAspectRatio(Image image)
        {
            return GetAspectRatio(image.Width, image.Height);
        }

        /// <summary>
        /// Uses the full bounds of the primary screen, taskbar included, not its working area.
        /// </summary>
        public static Size GetScreenAspectRatio()
        {
            return GetAspectRatio(Screen.PrimaryScreen.Bounds.Size);
        }



        /// <summary>
        /// Fits a size into preferedSize keeping its proportions, where a zero width or height in
        /// preferedSize means no limit on that side; width is never enlarged.
        /// </summary>
        public static Size GetNewSize(Size original, Size preferedSize)
        {
            Size origSize = original;
            // Zero on either side is replaced by the original dimension, so (0, 0) gives back the
            // original size.
            int maxWidth = preferedSize.Width == 0 ? original.Width : preferedSize.Width;
            int maxHeight = preferedSize.Height == 0 ? original.Height : preferedSize.Height;

            if (origSize.Width <= maxWidth)
                maxWidth = origSize.Width;

            // Integer division truncates: 800x600 fitted into 400x200 first gives height
            // 600*400/800 = 300, which is over 200, so width becomes 800*200/600 = 266 and the
            // result is 266x200.
            int numThreadsHeight = origSize.Height * maxWidth / origSize.Width;
            if (numThreadsHeight > maxHeight)
            {
                maxWidth = origSize.Width * maxHeight / origSize.Height;
                numThreadsHeight = maxHeight;
            }

            // If the fitted size is not smaller than the original on either side, the original
            // Size is returned unchanged.
            if (origSize.Width <= maxWidth && origSize.Height <= numThreadsHeight)
                return original;

            return new Size(maxWidth, numThreadsHeight);
        }

        /// <summary>
        /// Scales the image to fit within maxWidth and maxHeight, keeping its aspect ratio.
        /// If image is smaller than both,
        /// the result would be same size as given image.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <param name="maxWidth">Maximum width.</param>
        /// <param name="maxHeight">Maximum height.</param>
        /// <returns></returns>
        [Obsolete]
        public static Image KeepAspectRatio(this Image original, int maxWidth, int maxHeight)
        {
            // Forwards with width capping on and the embedded-thumbnail workaround off.
            return KeepAspectRatio(original, maxWidth, maxHeight, true, false);
        }

        /// <summary>
        /// Scales the image to fit within maxWidth and maxHeight, keeping its aspect ratio.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <param name="maxWidth">Maximum width.</param>
        /// <param name="maxHeight">Maximum height.</param>
        /// <param name="resizeIfWider">if set to <c>true</c> the image is not enlarged beyond its original width.</param>
        /// <returns></returns>
        [Obsolete]
        public static Image KeepAspectRatio(this Image original, int maxWidth, int maxHeight, bool resizeIfWider)
        {
            // Forwards with the embedded-thumbnail workaround off.
            return KeepAspectRatio(original, maxWidth, maxHeight, resizeIfWider, false);
        }

        /// <summary>
        /// Scales the image to fit within maxWidth and maxHeight, keeping its aspect ratio.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <param name="maxWidth">Maximum width.</param>
        /// <param name="maxHeight">Maximum height.</param>
        /// <param name="resizeIfWider">if set to <c>true</c> the image is not enlarged beyond its original width.</param>
        /// <param name="dontUsePreGeneratedThumbnail">if set to <c>true</c> rotate(flip) twice to eliminate the prebuilt thumbnail</param>
        /// <returns></returns>
        [Obsolete]
        public static Image KeepAspectRatio(this Image original, int maxWidth, int maxHeight, bool resizeIfWider, bool dontUsePreGeneratedThumbnail)
        {
            Size origSize = original.Size;

            // The fit math matches GetNewSize, except that width is capped to the original only
            // when resizeIfWider is true, so with false a small image can be enlarged.
            if (resizeIfWider && origSize.Width <= maxWidth)
                maxWidth = origSize.Width;

            int numThreadsHeight = origSize.Height * maxWidth / origSize.Width;
            if (numThreadsHeight > maxHeight)
            {
                maxWidth = origSize.Width * maxHeight / origSize.Height;
                numThreadsHeight = maxHeight;
            }

            if (origSize.Width <= maxWidth && origSize.Height <= numThreadsHeight)
                return original;

            // don't use prebuilt thumbnail
            if (maxWidth != origSize.Width && numThreadsHeight != origSize.Height)
            {
                // GetThumbnailImage can return a thumbnail stored inside the image file instead of
                // scaling the full image; flipping twice leaves the pixels as they were but drops
                // that stored thumbnail. This modifies the passed image in place, and it only
                // happens when both target sides differ from the original and one side exceeds 120
                // or the flag asks for it.
                if (maxWidth > 120 || numThreadsHeight > 120 || dontUsePreGeneratedThumbnail)
                {
                    // in case it returns thumbnail image
                    original.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    original.RotateFlip(RotateFlipType.RotateNoneFlipX);
                }
            }

            // When the image already fits, the same Image instance was returned above; on this
            // path a new image is made, so callers cannot tell from the type alone whether they
            // own a copy.
            return original.GetThumbnailImage(maxWidth, numThreadsHeight, null, IntPtr.Zero);
        }

        /// <summary>
        /// Forwards the Size as separate width and height bounds.
        /// </summary>
        public static Image GetScaledImage(this Image image, Size preferredSize, ImageScaleMode scaleMode = ImageScaleMode.Larger, InterpolationMode quality = InterpolationMode.High)
        {
            return GetScaledImage(image, preferredSize.Width, preferredSize.Height, scaleMode, quality);
        }

        /// <summary>
        /// Renders the image into a new bitmap at the size chosen by scaleMode. Throws on a null
        /// image or InterpolationMode.Invalid; unlike GetScaledSize it has no guard against a
        /// zero-sized image.
        /// </summary>
        public static Image GetScaledImage(this Image image, int maxWidth, int maxHeight, ImageScaleMode scaleMode = ImageScaleMode.Larger, InterpolationMode quality = InterpolationMode.High)
        {
            if (image == null)
                throw new ArgumentNullException("image");

            if (quality == InterpolationMode.Invalid)
                throw new ArgumentException("InvalideInterpolationMode.", "quality");

            Size origSize = image.Size;
            bool needToModifySize = false;

            // Larger scales only when the image is over a bound, and otherwise keeps the original
            // size; Wider and Taller cap one bound at the original so that side is not enlarged;
            // every other mode, Fill and Zoom included, always recomputes the size.
            switch (scaleMode)
            {
                case ImageScaleMode.Larger:
                    if (origSize.Width > maxWidth || origSize.Height > maxHeight)
                        needToModifySize = true;
                    else
                        maxWidth = origSize.Width;
                    break;
                case ImageScaleMode.Wider:
                    if (origSize.Width < maxWidth)
                        maxWidth = origSize.Width;
                    needToModifySize = true;
                    break;
                case ImageScaleMode.Taller:
                    if (origSize.Height < maxHeight)
                        maxHeight = origSize.Height;
                    needToModifySize = true;
                    break;
                default:
                    needToModifySize = true;
                    break;
            }

            int numThreadsHeight;

            if (needToModifySize)
            {
                // Fill scales by the smaller nonzero bound. For a 200x100 image with bounds 50x80,
                // maxWidth is not above maxHeight, so width is 200*50/200 = 50 and height
                // 100*50/200 = 25.
                if (scaleMode == ImageScaleMode.Fill)
                {
                    // Determine which side the image is scaled by;
                    // when both width and height are 0, the image is returned unchanged

                    int width;

                    if (maxWidth == 0 && maxHeight == 0)
                        return image;

                    // A zero maxHeight forces the width branch, so a bound of (50, 0) scales by
                    // width alone.
                    if (maxHeight == 0 || maxWidth <= maxHeight)
                    {
                        width = origSize.Width * maxWidth / origSize.Width;
                        numThreadsHeight = origSize.Height * maxWidth / origSize.Width;
                    }
                    else
                    {
                        width = origSize.Width * maxHeight / origSize.Height;
                        numThreadsHeight = origSize.Height * maxHeight / origSize.Height;
                    }
                    maxWidth = width;
                }
                else
                {
                    // .KeepAspectRatio
                    numThreadsHeight = origSize.Height * maxWidth / origSize.Width;
                    // If the height derived from the width bound is too tall, width is taken from
                    // the height bound instead, so both bounds hold and the proportions are kept
                    // up to integer truncation.
                    if (numThreadsHeight > maxHeight)
                    {
                        maxWidth = origSize.Width * maxHeight / origSize.Height;
                        numThreadsHeight = maxHeight;
                    }
                }
            }
            else
                numThreadsHeight = origSize.Height;



            PixelFormat format = image.PixelFormat;

            bool translatePalette = false;
            // Graphics.FromImage cannot draw onto indexed pixel formats, so indexed sources get a
            // 32bppArgb output, and nearest-neighbor is chosen so no blended colors appear outside
            // the palette.
            switch (format)
            {
                case PixelFormat.Indexed:
                case PixelFormat.Format1bppIndexed:
                case PixelFormat.Format4bppIndexed:
                case PixelFormat.Format8bppIndexed:
                    format = PixelFormat.Format32bppArgb;
                    translatePalette = true;
                    quality = InterpolationMode.NearestNeighbor;

                    break;
            }

            // A zero width or height at this point makes the Bitmap constructor throw
            // ArgumentException.
            var output = new Bitmap(maxWidth, numThreadsHeight, format);
            if (translatePalette && image.Palette != null && image.Palette.Entries.Length != 0)
                output.Palette = image.Palette;

            using (Graphics graphics = Graphics.FromImage(output))
            {
                using (var attribute = new ImageAttributes())
                {
                    // TileFlipXY samples past the image edge from mirrored copies of the image
                    // instead of from empty space, which keeps scaled borders from fading or
                    // darkening.
                    attribute.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.InterpolationMode = quality;

                    // The requested quality applies only when the output is not smaller than the
                    // source; when shrinking, HighQualityBicubic is used, which also overrides the
                    // nearest-neighbor choice made for indexed images.
                    if (origSize.Width <= maxWidth && origSize.Height <= numThreadsHeight)
                        graphics.DrawImage(image, new Rectangle(0, 0, maxWidth, numThreadsHeight), 0, 0, origSize.Width, origSize.Height, GraphicsUnit.Pixel, attribute);
                    else
                    {
                        // The mode is restored after drawing; on this private Graphics it has no
                        // effect outside the method.
                        InterpolationMode currentMode = graphics.InterpolationMode;
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(image, new Rectangle(0, 0, maxWidth, numThreadsHeight), 0, 0, origSize.Width, origSize.Height, GraphicsUnit.Pixel, attribute);
                        graphics.InterpolationMode = currentMode;
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Calculates the size of the scaled, valid only if <see cref="Image"/> is valid.
        /// </summary>
        public static Size GetScaledSize(this Image image, Size preferredSize, ImageScaleMode scaleMode = ImageScaleMode.Larger)
        {
            // Measures with the image's current Size; the image is not touched.
            return GetScaledSize(image.Size, preferredSize.Width, preferredSize.Height, scaleMode);
        }

        /// <summary>
        /// Calculates the size of the scaled, valid only if <see cref="Image"/> is valid.
        /// </summary>
        public static Size GetScaledSize(this Image image, int maxWidth, int maxHeight, ImageScaleMode scaleMode = ImageScaleMode.Larger)
        {
            // Same as above with separate bounds.
            return GetScaledSize(image.Size, maxWidth, maxHeight, scaleMode);
        }

        /// <summary>
        /// Calculates the size of the scaled, valid only if <see cref="Image"/> is valid.
        /// </summary>
        public static Size GetScaledSize(Size originalSize, Size preferredSize, ImageScaleMode scaleMode = ImageScaleMode.Larger)
        {
            // Forwards the Size as separate width and height bounds.
            return GetScaledSize(originalSize, preferredSize.Width, preferredSize.Height, scaleMode);
        }

        /// <summary>
        /// Calculates the size of the scaled, valid only if <see cref="Image"/> is valid.
        /// </summary>
        public static Size GetScaledSize(Size originalSize, int maxWidth, int maxHeight, ImageScaleMode scaleMode = ImageScaleMode.Larger)
        {
            // Protect the viewer from divide-by-zero exceptions
            if ((originalSize.Width == 0) || (originalSize.Height == 0)) return originalSize;

            // Nothing to scale when the sizes already match.
            if (originalSize.Width == maxWidth && originalSize.Height == maxHeight) 
                return originalSize;

            // The early returns above cover a zero-sized original and bounds that match it
            // exactly; Larger also returns the original when it already fits, and Wider or Taller
            // cap one bound at the original.
            switch (scaleMode)
            {
                case ImageScaleMode.Larger:
                    if (originalSize.Width <= maxWidth && originalSize.Height <= maxHeight) 
                        return originalSize;
                    break;

                case ImageScaleMode.Wider:
                    if (originalSize.Width < maxWidth) 
                        maxWidth = originalSize.Width;
                    break;

                case ImageScaleMode.Taller:
                    if (originalSize.Height < maxHeight) 
                        maxHeight = originalSize.Height;
                    break;
            }

            int numThreadsHeight;

            // Fill uses float math here, while GetScaledImage uses integers, so the two results
            // can differ by a pixel.
            if (scaleMode == ImageScaleMode.Fill)
            {
                // Determine ratio to use and if not induce divide by zero sets to default size.

                if (maxWidth == 0 && maxHeight == 0) return originalSize;

                // The ratio comes from the smaller bound unless maxHeight is zero: 200x100 with
                // bounds 50x80 gives 50/200 = 0.25 and a size of 50x25.
                float scaleRatio = (maxHeight == 0 || maxWidth <= maxHeight)
                    ? (float) maxWidth/(float) originalSize.Width
                    : (float) maxHeight/(float) originalSize.Height;

                // A ratio of zero comes from a zero maxWidth with a positive maxHeight, and gives
                // Size.Empty instead of a zero-sized result from the multiplication.
                if (scaleRatio == 0)
                    return Size.Empty;
                
                var width = (int)(originalSize.Width * scaleRatio);
                numThreadsHeight = (int)(originalSize.Height * scaleRatio);
                return new Size(width, numThreadsHeight);
            }
            // Same width-then-height fit as in GetScaledImage, using integer division.
            numThreadsHeight = originalSize.Height * maxWidth / originalSize.Width;
            if (numThreadsHeight > maxHeight)
            {
                maxWidth = originalSize.Width * maxHeight / originalSize.Height;
                numThreadsHeight = maxHeight;
            }

            // Protect viewer from users attempting to zoom outside the range
            if ((scaleMode != ImageScaleMode.Zoom) && (originalSize.Width <= maxWidth)
                && (originalSize.Height <= numThreadsHeight))
                return originalSize;

            // Only Zoom can return a size larger than the original: 100x50 with bounds 400x400
            // gives 400x200 under Zoom, while the other modes return 100x50 from the check above.
            return new Size(maxWidth, numThreadsHeight);
        }

        /// <summary>
        /// Forwards the Point and Size as separate coordinates and bounds.
        /// </summary>
        public static void DrawScaledImage(this Graphics graphics, Image image, Point location, Size preferredSize, ImageScaleMode scaleMode = ImageScaleMode.Larger)
        {
            DrawScaledImage(graphics, image, location.X, location.Y, preferredSize.Width, preferredSize.Height, scaleMode);
        }

        /// <summary>
        /// Draws onto the caller's Graphics at (x, y) using the same size choice as GetScaledImage,
        /// except that Fill has no branch of its own and falls through to the aspect-ratio fit.
        /// </summary>
        public static void DrawScaledImage(this Graphics graphics, Image image, int x, int y, int maxWidth, int maxHeight, ImageScaleMode scaleMode = ImageScaleMode.Larger)
        {
            if (image == null)
                throw new ArgumentNullException("image");

            if (graphics == null)
                throw new ArgumentNullException("graphics");


            Size origSize = image.Size;

            bool needToModifySize = false;

            // Larger draws an image that fits at its own size; Wider and Taller cap one bound; any
            // other mode always fits to the bounds.
            switch (scaleMode)
            {
                case ImageScaleMode.Larger:
                    if (origSize.Width > maxWidth || origSize.Height > maxHeight)
                        needToModifySize = true;
                    else
                        maxWidth = origSize.Width;
                    break;
                case ImageScaleMode.Wider:
                    if (origSize.Width < maxWidth)
                        maxWidth = origSize.Width;
                    needToModifySize = true;
                    break;
                case ImageScaleMode.Taller:
                    if (origSize.Height < maxHeight)
                        maxHeight = origSize.Height;
                    needToModifySize = true;
                    break;
                default:
                    needToModifySize = true;
                    break;
            }

            int numThreadsHeight;

            // If the height derived from the width is over maxHeight, width is recomputed from the
            // height bound, so the drawn rectangle keeps the image's proportions.
            if (needToModifySize)
            {
                numThreadsHeight = origSize.Height * maxWidth / origSize.Width;
                if (numThreadsHeight > maxHeight)
                {
                    maxWidth = origSize.Width * maxHeight / origSize.Height;
                    numThreadsHeight = maxHeight;
                }
            }
            else
                numThreadsHeight = origSize.Height;

            using (var attribute = new ImageAttributes())
            {
                // Mirrored edge sampling, as in GetScaledImage, keeps the drawn borders from
                // fading.
                attribute.SetWrapMode(WrapMode.TileFlipXY);

                // An image that is not being shrunk is drawn with the caller's interpolation mode;
                // when shrinking, HighQualityBicubic is set for this one call and the caller's
                // mode is put back afterwards.
                if (origSize.Width <= maxWidth && origSize.Height <= numThreadsHeight)
                    graphics.DrawImage(image, new Rectangle(x, y, maxWidth, numThreadsHeight), 0, 0, origSize.Width, origSize.Height, GraphicsUnit.Pixel, attribute);
                else
                {
                    InterpolationMode currentMode = graphics.InterpolationMode;
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(image, new Rectangle(x, y, maxWidth, numThreadsHeight), 0, 0, origSize.Width, origSize.Height, GraphicsUnit.Pixel, attribute);
                    graphics.InterpolationMode = currentMode;
                }
            }
        }

        /// <summary>
        /// Uses the rectangle's location as the draw point and its size as the bounds.
        /// </summary>
        public static void DrawScaledImage(this Graphics graphics, Image image, Rectangle bounds, ImageScaleMode scaleMode = ImageScaleMode.Larger)
        {
            DrawScaledImage(graphics, image, bounds.X, bounds.Y, bounds.Width, bounds.Height, scaleMode);
        }


    }
}
