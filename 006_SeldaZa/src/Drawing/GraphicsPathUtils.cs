using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Helpers that build and paint rounded rectangle paths.
    /// </summary>
    public static class GraphicsPathUtils
    {
        /// <summary>
        /// The corners of a rectangle that are rounded.
        /// </summary>
        [Flags]
        public enum RectangleCorners
        {
            None = 0,
            TopLeftRectangleCorner = 1,
            TopRightRectangleCorner = 2,
            BottomLeftRectangleCorner = 4,
            BottomRightRectangleCorner = 8,
            Top = TopLeftRectangleCorner | TopRightRectangleCorner,
            Bottom = BottomLeftRectangleCorner | BottomRightRectangleCorner,
            Left = TopLeftRectangleCorner | BottomLeftRectangleCorner,
            Right = TopRightRectangleCorner | BottomRightRectangleCorner,
            All = Top | Bottom,
        }

        /// <summary>
        /// Rounded rectangles made of arcs (for painting).
        /// </summary>
        public static class RoundedRectangle
        {
            /// <summary>
            /// Creates a rectangle path with all four corners rounded.
            /// </summary>
            /// <param name="bounds">The rectangle.</param>
            /// <param name="radius">The corner radius.</param>
            /// <param name="correction">True to take one pixel off the width and height, so that a line drawn along the path stays inside <paramref name="bounds"/>.</param>
            public static GraphicsPath Create(Rectangle bounds, int radius, bool correction)
            {
                return Create(bounds, radius, RectangleCorners.All, correction);
            }

            /// <summary>
            /// Creates a rectangle path with the given corners rounded.
            /// </summary>
            public static GraphicsPath Create(Rectangle bounds, int radius, RectangleCorners corners, bool correction)
            {
                int shrink = correction ? 1 : 0;
                var path = new GraphicsPath();
                AddRounded(path, bounds.X, bounds.Y, bounds.Width - shrink, bounds.Height - shrink, radius, corners);
                return path;
            }

            /// <summary>
            /// Creates a rectangle path with all four corners rounded.
            /// </summary>
            public static GraphicsPath Create(float x, float y, float width, float height, float radius)
            {
                var path = new GraphicsPath();
                AddRounded(path, x, y, width, height, radius, RectangleCorners.All);
                return path;
            }

            /// <summary>
            /// Adds a rectangle with all four corners rounded to <paramref name="path"/>.
            /// </summary>
            public static void Create(GraphicsPath path, Rectangle bounds, int radius)
            {
                AddRounded(path, bounds.X, bounds.Y, bounds.Width, bounds.Height, radius, RectangleCorners.All);
            }

            /// <summary>
            /// Adds a rectangle with all four corners rounded to <paramref name="path"/>.
            /// </summary>
            public static void Create(GraphicsPath path, RectangleF bounds, int radius)
            {
                AddRounded(path, bounds.X, bounds.Y, bounds.Width, bounds.Height, radius, RectangleCorners.All);
            }

            private static void AddRounded(GraphicsPath path, float x, float y, float width, float height, float radius, RectangleCorners corners)
            {
                float d = Math.Min(radius * 2, Math.Min(width, height));
                if (d <= 0)
                {
                    path.AddRectangle(new RectangleF(x, y, width, height));
                    return;
                }
                path.StartFigure();
                if ((corners & RectangleCorners.TopLeftRectangleCorner) != 0) path.AddArc(x, y, d, d, 180, 90);
                else path.AddLine(x, y, x, y);
                if ((corners & RectangleCorners.TopRightRectangleCorner) != 0) path.AddArc(x + width - d, y, d, d, 270, 90);
                else path.AddLine(x + width, y, x + width, y);
                if ((corners & RectangleCorners.BottomRightRectangleCorner) != 0) path.AddArc(x + width - d, y + height - d, d, d, 0, 90);
                else path.AddLine(x + width, y + height, x + width, y + height);
                if ((corners & RectangleCorners.BottomLeftRectangleCorner) != 0) path.AddArc(x, y + height - d, d, d, 90, 90);
                else path.AddLine(x, y + height, x, y + height);
                path.CloseFigure();
            }
        }

        /// <summary>
        /// Rounded rectangles whose corners are cut by straight lines, which gives clean pixels for a window <see cref="Region"/>.
        /// </summary>
        public static class TrickyRoundedRectangle
        {
            /// <summary>
            /// Creates a rectangle path whose four corners are cut by <paramref name="radius"/> pixels.
            /// </summary>
            /// <param name="correction">True to take one pixel off the width and height.</param>
            public static GraphicsPath Create(Rectangle bounds, int radius, bool correction)
            {
                int shrink = correction ? 1 : 0;
                int l = bounds.Left, t = bounds.Top, r = bounds.Right - shrink, b = bounds.Bottom - shrink;
                var path = new GraphicsPath();
                path.AddPolygon(new[]
                {
                    new Point(l + radius, t), new Point(r - radius, t), new Point(r, t + radius), new Point(r, b - radius),
                    new Point(r - radius, b), new Point(l + radius, b), new Point(l, b - radius), new Point(l, t + radius),
                });
                return path;
            }
        }

        /// <summary>
        /// Fills a rectangle with rounded corners.
        /// </summary>
        public static void FillRoundedRectangle(Graphics g, Brush brush, Rectangle bounds, int radius, bool correction)
        {
            using (GraphicsPath path = RoundedRectangle.Create(bounds, radius, correction))
                g.FillPath(brush, path);
        }

        /// <summary>
        /// Draws the outline of a rectangle with rounded corners.
        /// </summary>
        public static void DrawRoundedRectangle(Graphics g, Pen pen, Rectangle bounds, int radius, bool correction)
        {
            using (GraphicsPath path = RoundedRectangle.Create(bounds, radius, correction))
                g.DrawPath(pen, path);
        }
    }
}
