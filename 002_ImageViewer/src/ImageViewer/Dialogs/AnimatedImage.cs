/*
 * Splits one sprite-sheet image into equal tiles, read row by row from left to right, and copies
 * each tile into its own 32-bit premultiplied-alpha bitmap. The two public overloads take either a
 * frame size, from which the column and row counts are derived, or the counts themselves. Both
 * pass to the private overload, which does the slicing. A null or empty image gives an empty array
 * through the frame-size overload, and an array holding that one image through the other.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageViewer.Dialogs
{
    class AnimatedImage
    {
        public Image[] CreateFromImage(Image image, Size frameSize)
        {
            var size = image?.Size ?? Size.Empty;
            if (!size.IsEmpty)
            {
                // Counts come from integer division, so a 512x256 sheet with 64x64 frames gives 8
                // columns and 4 rows; a zero frame width or height throws a division by zero.
                return this.CreateFromImage(image, size, size.Width / frameSize.Width, size.Height / frameSize.Height);
            }
            return new Image[] { };
        }

        public Image[] CreateFromImage(Image image, int columns = 8, int rows = 8)
        {
            var size = image?.Size ?? Size.Empty;
            return this.CreateFromImage(image, size, columns, rows);
        }

        private Image[] CreateFromImage(Image image, Size imSize, int columns = 8, int rows = 8)
        {
            if (imSize.IsEmpty)
            {
                imSize = image?.Size ?? Size.Empty;
            }

            if (!imSize.IsEmpty)
            {
                var images = new Image[columns * rows];
                // Tile size also uses integer division, so leftover pixels are dropped: 100 pixels
                // across 8 columns gives 12-pixel tiles and leaves the last 4 pixels unused.
                var w = imSize.Width / columns;
                var h = imSize.Height / rows;

                var n = 0;
                for (var i = 0; i < rows; i++)
                {
                    for (var j = 0; j < columns; j++)
                    {
                        var im = new Bitmap(w, h, PixelFormat.Format32bppPArgb);
                        using (var gr = Graphics.FromImage(im))
                        {
                            // Copies the source rectangle at column j, row i into the full new
                            // bitmap.
                            gr.DrawImage(image, new Rectangle(0, 0, w, h), new Rectangle(j * w, i * h, w, h), GraphicsUnit.Pixel);
                        }

                        images[n++] = im;
                    }
                }

                return images;
            }

            // Reached only when neither the passed size nor the image gives a size, so the input
            // (possibly null) comes back as a single frame.
            return new Image[] { image };
        }
    }
}
