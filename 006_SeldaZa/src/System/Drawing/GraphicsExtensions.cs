using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.Security.Permissions;
using SeldaZa;
using SeldaZa.Drawing;

namespace System.Drawing
{
    /// <summary>
    /// Extensions methods that complement the <see cref="Graphics"/> class.
    /// </summary>
    public static class GraphicsExtensions
    {
        /// <summary>
        /// Draws the an image to the specified graphics surface using the currently assigned image attributes.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="bounds">The bounds rectangle that indicates where the specified image will be drawn.</param>
        /// <param name="imageAttributes">The image attributes to use in the drawing.</param>
        public static void DrawImage(this Graphics graphics, Image image, Rectangle bounds, ImageAttributes imageAttributes)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            if (imageAttributes == null)
            {
                throw new ArgumentNullException("imageAttributes");
            }

            // The whole source image is used as the source rectangle, so it is stretched to fit
            // bounds.
            Size imageSize = image.Size;

            // The pixel overload is used because it is one that takes ImageAttributes.
            graphics.DrawImage(image, bounds, 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, imageAttributes);
        }

        /// <summary>
        /// Draws the an image to the specified graphics surface using the currently assigned image attributes.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="x">The x-coordinate of the upper left corner of the drawn image.</param>
        /// <param name="y">The y-coordinate of the upper left corner of the drawn image.</param>
        /// <param name="imageAttributes">The image attributes to use in the drawing.</param>
        public static void DrawImage(this Graphics graphics, Image image, int x, int y, ImageAttributes imageAttributes)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            if (imageAttributes == null)
            {
                throw new ArgumentNullException("imageAttributes");
            }

            Size imageSize = image.Size;

            // The destination equals the image size in pixels, so the image is drawn without
            // scaling whatever the source DPI.
            graphics.DrawImage(image, new Rectangle(x, y, imageSize.Width, imageSize.Height), 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, imageAttributes);
        }

        /// <summary>
        /// Draws the an image to the specified graphics surface using the currently assigned image attributes.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="point">The Point structure that specifies the upper-left corner of the drawn image.</param>
        /// <param name="imageAttributes">The image attributes to use in the drawing.</param>
        public static void DrawImage(this Graphics graphics, Image image, Point point, ImageAttributes imageAttributes)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            if (imageAttributes == null)
            {
                throw new ArgumentNullException("imageAttributes");
            }

            Size imageSize = image.Size;

            graphics.DrawImage(image, new Rectangle(point.X, point.Y, imageSize.Width, imageSize.Height), 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, imageAttributes);
        }

        /// <summary>
        /// Draws the specified image, using its original physical size unscaled, at the location specified by a destination rectangle using the currently assigned image attributes.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="bounds">The bounds rectangle that indicates where the specified image will be drawn.</param>
        /// <param name="imageAttributes">The image attributes to use in the drawing.</param>
        public static void DrawImageUnscaled(this Graphics graphics, Image image, Rectangle bounds, ImageAttributes imageAttributes)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            if (imageAttributes == null)
            {
                throw new ArgumentNullException("imageAttributes");
            }

            Size imageSize = image.Size;

            // Only the location of bounds is used; the image keeps its own size.
            graphics.DrawImage(image, new Rectangle(bounds.X, bounds.Y, imageSize.Width, imageSize.Height), 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, imageAttributes);
        }

        /// <summary>
        /// Draws the specified image, using its original physical size unscaled, at the location specified using the currently assigned image attributes.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="x">The x-coordinate of upper left corner of the drawn image.</param>
        /// <param name="y">The y-coordinate of upper left corner of the drawn image.</param>
        /// <param name="imageAttributes">The image attributes to use in the drawing.</param>
        public static void DrawImageUnscaled(this Graphics graphics, Image image, int x, int y, ImageAttributes imageAttributes)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            if (imageAttributes == null)
            {
                throw new ArgumentNullException("imageAttributes");
            }

            Size imageSize = image.Size;

            graphics.DrawImage(image, new Rectangle(x, y, imageSize.Width, imageSize.Height), 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, imageAttributes);
        }

        /// <summary>
        /// Draws the specified image, using its original physical size unscaled, at the location specified using the currently assigned image attributes.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="point">The Point structure that specifies the upper-left corner of the drawn image.</param>
        /// <param name="imageAttributes">The image attributes to use in the drawing.</param>
        public static void DrawImageUnscaled(this Graphics graphics, Image image, Point point, ImageAttributes imageAttributes)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            if (imageAttributes == null)
            {
                throw new ArgumentNullException("imageAttributes");
            }

            Size imageSize = image.Size;

            graphics.DrawImage(image, new Rectangle(point.X, point.Y, imageSize.Width, imageSize.Height), 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, imageAttributes);
        }

        /// <summary>
        /// Draws the specified image by sizing it to fit into rectangle specified.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="bounds">A Rectangle structure that specifies the bounds of the drawn image.</param>
        /// <returns>A Rectangle indicating where the image was drawn.</returns>
        public static Rectangle DrawImageCentered(this Graphics graphics, Image image, Rectangle bounds)
        {
            // No null checks here; the overload called checks graphics and image, then also
            // rejects a null imageAttributes.
            return DrawImageCentered(graphics, image, bounds, DrawImageCenteredDirection.Default, ImageScaleMode.Larger);
        }

        /// <summary>
        /// Draws the specified image by sizing it to fit into rectangle specified.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="bounds">A Rectangle structure that specifies the bounds of the drawn image.</param>
        /// <param name="imageAttributes">The image attributes to use in the drawing.</param>
        /// <returns>A Rectangle indicating where the image was drawn.</returns>
        public static Rectangle DrawImageCentered(this Graphics graphics, Image image, Rectangle bounds, ImageAttributes imageAttributes)
        {
            return DrawImageCentered(graphics, image, bounds, DrawImageCenteredDirection.Default, ImageScaleMode.Larger, imageAttributes);
        }

        /// <summary>
        /// Draws the specified image by sizing it to fit into rectangle specified.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="bounds">A Rectangle structure that specifies the bounds of the drawn image.</param>
        /// <param name="direction">The direction to use in the centering process.</param>
        /// <returns>A Rectangle indicating where the image was drawn.</returns>
        public static Rectangle DrawImageCentered(this Graphics graphics, Image image, Rectangle bounds, DrawImageCenteredDirection direction)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            // Null attributes are passed on and are accepted by Graphics.DrawImage.
            return DrawImageCenteredCore(graphics, image, bounds, direction, ImageScaleMode.Larger, null);
        }

        /// <summary>
        /// Draws the specified image by sizing it to fit into rectangle specified and sizing it w/the ratio, zoom or stretch specified.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="bounds">A Rectangle structure that specifies the bounds of the drawn image.</param>
        /// <param name="direction">The direction to use in the centering process.</param>
        /// <param name="scaleMode">A <see cref="ImageScaleMode"/> indicating if the image should be centered using the larger, smaller or specified dimensions as a base.</param>
        /// <returns>A Rectangle indicating where the image was drawn.</returns>
        public static Rectangle DrawImageCentered(this Graphics graphics, Image image, Rectangle bounds, DrawImageCenteredDirection direction, ImageScaleMode scaleMode)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            return DrawImageCenteredCore(graphics, image, bounds, direction, scaleMode, null);
        }

        /// <summary>
        /// Draws the specified image by sizing it to fit into rectangle specified.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="bounds">A Rectangle structure that specifies the bounds of the drawn image.</param>
        /// <param name="direction">The direction to use in the centering process.</param>
        /// <param name="imageAttributes">The image attributes to use in the drawing.</param>
        /// <returns>A Rectangle indicating where the image was drawn.</returns>
        public static Rectangle DrawImageCentered(this Graphics graphics, Image image, Rectangle bounds, DrawImageCenteredDirection direction, ImageAttributes imageAttributes)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            if (imageAttributes == null)
            {
                throw new ArgumentNullException("imageAttributes");
            }

            return DrawImageCenteredCore(graphics, image, bounds, direction, ImageScaleMode.Larger, imageAttributes);
        }

        /// <summary>
        /// Draws the specified image by sizing it to fit into rectangle specified and sizing it w/the ratio, zoom or stretch specified.
        /// </summary>
        /// <param name="graphics">The graphics surface where the image will be drawn.</param>
        /// <param name="image">The image to be drawn.</param>
        /// <param name="bounds">A Rectangle structure that specifies the bounds of the drawn image.</param>
        /// <param name="direction">The direction to use in the centering process.</param>
        /// <param name="scaleMode">A <see cref="ImageScaleMode"/> indicating if the image should be centered using the larger, smaller or specified dimensions as a base.</param>
        /// <param name="imageAttributes">The image attributes to use in the drawing.</param>
        /// <returns>A Rectangle indicating where the image was drawn.</returns>
        public static Rectangle DrawImageCentered(this Graphics graphics, Image image, Rectangle bounds, DrawImageCenteredDirection direction, ImageScaleMode scaleMode, ImageAttributes imageAttributes)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            if (imageAttributes == null)
            {
                throw new ArgumentNullException("imageAttributes");
            }

            return DrawImageCenteredCore(graphics, image, bounds, direction, scaleMode, imageAttributes);
        }

        /// <summary>
        /// Centres the image within bounds, scaling it down only when it is larger than bounds, and
        /// returns the rectangle drawn into.
        /// </summary>
        private static Rectangle DrawImageCenteredCore(Graphics graphics, Image image, Rectangle bounds, DrawImageCenteredDirection direction, ImageScaleMode scaleMode, ImageAttributes imageAttributes)
        {
            // Empty or non-positive bounds draw nothing and return Rectangle.Empty.
            if (bounds == Rectangle.Empty || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return Rectangle.Empty;
            }

            Size originalSize = image.Size;
            Size size;

            // Images that fit are never enlarged; only an image wider or taller than bounds is
            // rescaled.
            if (originalSize.Width > bounds.Width || originalSize.Height > bounds.Height)
            {
                size = ImageTools.GetScaledSize(image, bounds.Size, scaleMode);
            }

            else
            {
                size = originalSize;
            }

            // Offsets are halved with integer division, so an odd leftover pixel goes to the right
            // or bottom; for example, width 100 with image 33 gives an offset of 33. Along an axis
            // that is not centred the offset is 0.
            Rectangle imageBounds = new Rectangle(
                  bounds.X + ((direction != DrawImageCenteredDirection.Vertical) ? ((bounds.Width - size.Width) / 2) : 0),
                  bounds.Y + ((direction != DrawImageCenteredDirection.Horizontal) ? ((bounds.Height - size.Height) / 2) : 0),
                  ((size.Width < bounds.Width) ? size.Width : bounds.Width),
                  ((size.Height < bounds.Height) ? size.Height : bounds.Height));

            // When the scaled size still exceeds bounds, the image is cropped from its centre
            // rather than squeezed.
            if (size.Width > imageBounds.Width || size.Height > imageBounds.Height)
            {
                Size cutSize = ImageTools.GetScaledSize(
                            new Size(((size.Width < bounds.Width) ? size.Width : bounds.Width), ((size.Height < bounds.Height) ? size.Height : bounds.Height)),
                            originalSize,
                            ImageScaleMode.Zoom);

                // The crop is centred in the source image. For example, width 200 cut to 150
                // starts at x = 25.
                int imageX = (originalSize.Width - cutSize.Width) / 2;
                int imageY = (originalSize.Height - cutSize.Height) / 2;

                graphics.DrawImage(image, imageBounds, imageX, imageY, cutSize.Width, cutSize.Height, GraphicsUnit.Pixel, imageAttributes);
            }

            else
            {
                graphics.DrawImage(image, imageBounds, 0, 0, originalSize.Width, originalSize.Height, GraphicsUnit.Pixel, imageAttributes);
            }

            return imageBounds;
        }

        /// <summary>
        /// Indicates the direction to use in the drawing of an image using the <see cref="O:System.Drawing.GraphicsExtensions.DrawImageCentered"/>.
        /// </summary>
        public enum DrawImageCenteredDirection
        {
            /// <summary>
            /// The default direction, i.e. both <see cref="DrawImageCenteredDirection.Horizontal"/> and <see cref="DrawImageCenteredDirection.Vertical"/>.
            /// </summary>
            Default,

            /// <summary>
            /// Horizontal direction, i.e. image will be drawn from the center of across the width of the specified graphics.
            /// </summary>
            Horizontal,

            /// <summary>
            /// Vertical direction, i.e. image will be drawn from the center up and down the width of the specified graphics.
            /// </summary>
            Vertical
        }
    }
}
