using System.Drawing;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Painting helpers that ControlPaint keeps internal.
    /// </summary>
    internal static class ControlPaintImport
    {
        /// <summary>
        /// Paints a background image in bounds the way controls do for BackgroundImageLayout, drawing
        /// only inside clipRect. Tile repeats the image from the top left of bounds; the other
        /// layouts place one image and fill the rest of bounds with backColor.
        /// </summary>
        public static void DrawBackgroundImage( Graphics g, Image backgroundImage, Color backColor, ImageLayout backgroundImageLayout, Rectangle bounds, Rectangle clipRect )
        {
            if ( backgroundImageLayout == ImageLayout.Tile )
            {
                using ( TextureBrush brush = new TextureBrush( backgroundImage, System.Drawing.Drawing2D.WrapMode.Tile ) )
                {
                    brush.TranslateTransform( bounds.X, bounds.Y );
                    g.FillRectangle( brush, Rectangle.Intersect( clipRect, bounds ) );
                }
                return;
            }

            Rectangle imageRect = new Rectangle( bounds.Location, backgroundImage.Size );
            switch ( backgroundImageLayout )
            {
                case ImageLayout.Center:
                    imageRect.Offset( ( bounds.Width - imageRect.Width ) / 2, ( bounds.Height - imageRect.Height ) / 2 );
                    break;
                case ImageLayout.Stretch:
                    imageRect = bounds;
                    break;
                case ImageLayout.Zoom:
                    // The smaller of the two ratios, so the whole image fits and keeps its aspect.
                    float scale = System.Math.Min( (float)bounds.Width / imageRect.Width, (float)bounds.Height / imageRect.Height );
                    imageRect.Size = new Size( (int)( imageRect.Width * scale ), (int)( imageRect.Height * scale ) );
                    imageRect.Offset( ( bounds.Width - imageRect.Width ) / 2, ( bounds.Height - imageRect.Height ) / 2 );
                    break;
            }

            Rectangle clip = Rectangle.Intersect( clipRect, bounds );
            if ( !imageRect.Contains( bounds ) )
            {
                using ( SolidBrush brush = new SolidBrush( backColor ) )
                {
                    g.FillRectangle( brush, clip );
                }
            }
            using ( Region oldClip = g.Clip )
            {
                g.SetClip( clip, System.Drawing.Drawing2D.CombineMode.Intersect );
                g.DrawImage( backgroundImage, imageRect );
                g.Clip = oldClip;
            }
        }
    }
}
