using System.Drawing;
using System.Drawing.Imaging;

namespace SeldaZa.MethodExtensions
{
    /// <summary>
    ///     Defines extensions methods to the <see cref="Image" /> class.
    /// </summary>
    public static class ImageExtensions
    {
        /// <summary>
        ///     Returns an instance of the <see cref="Image" /> class that is a blend of the current instance
        ///     with the specified opacity.
        /// </summary>
        /// <param name="image">The current instance of <see cref="Image" />.</param>
        /// <param name="opacity">The opacity that are applied to the specified image.</param>
        /// <returns></returns>
        public static Image BlendClone(
          this Image image, float opacity)
        {
            // A blank bitmap is made at the source's own size, so the blend below draws pixel for
            // pixel onto it and nothing is rescaled.
            var smallImage = new Bitmap(image.Width, image.Height);
            using (var g = Graphics.FromImage(smallImage))
            {
                // The image is drawn onto the blank bitmap with the given opacity; an opacity of 0
                // leaves it fully transparent. The caller owns the returned bitmap and must dispose it.
                g.BlendImageUnscaled(image, opacity, Point.Empty);
            }
            return smallImage;
        }

        /// <summary>
        ///     Draws the specified <see cref="Image" /> with a transparency opacity mask by specifying a Point.
        /// </summary>
        /// <param name="graphics">The current <see cref="Graphics" />.</param>
        /// <param name="image">The specified <see cref="Image" />.</param>
        /// <param name="opacity">The specified opacity used for the mask.</param>
        /// <param name="point">The specified <see cref="Point" />.</param>
        public static void BlendImageUnscaled(
          this Graphics graphics, Image image, float opacity, Point point)
        {
            // The destination takes the image's full size at the given point, and the source
            // covers the whole image, so the draw is one to one.
            graphics.BlendImageUnscaled(
              image, opacity, new Rectangle(point, image.Size),
              new Rectangle(Point.Empty, image.Size));
        }

        /// <summary>
        ///     Draws the specified <see cref="Image" /> with a transparency opacity mask by specifying a Point.
        /// </summary>
        /// <param name="graphics">The current <see cref="Graphics" />.</param>
        /// <param name="image">The specified <see cref="Image" />.</param>
        /// <param name="opacity">The specified opacity used for the mask.</param>
        /// <param name="x">The specified x value used for the <see cref="Point" />.</param>
        /// <param name="y">The specified y value used for the <see cref="Point" />.</param>
        public static void BlendImageUnscaled(
          this Graphics graphics, Image image, float opacity,
          int x, int y)
        {
            // Same as the Point overload, with the point given as separate coordinates.
            graphics.BlendImageUnscaled(
              image, opacity, new Rectangle(x, y, image.Width, image.Height),
              new Rectangle(Point.Empty, image.Size));
        }

        /// <summary>
        ///     Draws the specified <see cref="Image" /> with a transparency opacity mask by specifying a Rectangle.
        /// </summary>
        /// <param name="graphics">The current <see cref="Graphics" />.</param>
        /// <param name="image">The specified <see cref="Image" />.</param>
        /// <param name="opacity">The specified opacity used for the mask.</param>
        /// <param name="rect">The specified <see cref="Rectangle" />.</param>
        public static void BlendImageUnscaled(
          this Graphics graphics, Image image, float opacity,
          Rectangle rect)
        {
            // The whole image is stretched or shrunk into rect; the result is only unscaled when
            // rect has the image's size.
            graphics.BlendImageUnscaled(
              image, opacity, rect, new Rectangle(Point.Empty, image.Size));
        }

        /// <summary>
        ///     Draws the specified <see cref="Image" /> with a transparency opacity mask by specifying a Rectangle.
        /// </summary>
        /// <param name="graphics">The current <see cref="Graphics" />.</param>
        /// <param name="image">The specified <see cref="Image" />.</param>
        /// <param name="opacity">The specified opacity used for the mask.</param>
        /// <param name="destRect">The specified <see cref="Rectangle" />.</param>
        /// <param name="srcRect"></param>
        public static void BlendImageUnscaled(
          this Graphics graphics, Image image, float opacity,
          Rectangle destRect, Rectangle srcRect)
        {
            // Matrix33 scales the alpha channel only, while the rest of the matrix stays identity.
            // An opacity of 0.5 turns a pixel with alpha 200 into one with alpha 100, and 0 makes
            // it invisible.
            var cm = new ColorMatrix {
                Matrix33 = opacity
            };

            // The ImageAttributes instance is not disposed here, so each call leaves it to the
            // finalizer.
            var ia = new ImageAttributes();
            // ColorAdjustType.Bitmap limits the matrix to bitmap drawing, which is what DrawImage
            // uses here.
            ia.SetColorMatrix(
              cm, ColorMatrixFlag.Default,
              ColorAdjustType.Bitmap);
            // srcRect is given in pixels; if destRect has a different size from srcRect, GDI+
            // scales the part being drawn.
            graphics.DrawImage(
              image, destRect, srcRect.X, srcRect.Y,
              srcRect.Width, srcRect.Height, GraphicsUnit.Pixel, ia);
        }

        /// <summary>
        ///     Draws the specified <see cref="Image" /> with a transparency opacity mask by specifying a Point.
        /// </summary>
        /// <param name="graphics">The current <see cref="Graphics" />.</param>
        /// <param name="image">The specified <see cref="Image" />.</param>
        /// <param name="opacity">The specified opacity used for the mask.</param>
        /// <param name="point">The specified <see cref="Point" />.</param>
        /// <param name="srcX"></param>
        /// <param name="srcY"></param>
        /// <param name="srcWidth"></param>
        /// <param name="srcHeight"></param>
        public static void BlendImageUnscaled(
          this Graphics graphics, Image image, float opacity,
          Point point, int srcX, int srcY, int srcWidth, int srcHeight)
        {
            // The destination takes the source rectangle's size, so the source part is drawn
            // one to one.
            graphics.BlendImageUnscaled(
              image, opacity, new Rectangle(point.X, point.Y, srcWidth, srcHeight),
              new Rectangle(srcX, srcY, srcWidth, srcHeight));
        }
    }
}
