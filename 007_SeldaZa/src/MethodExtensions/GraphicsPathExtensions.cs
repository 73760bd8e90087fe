using System.Drawing;
using System.Drawing.Drawing2D;
using static SeldaZa.Drawing.GraphicsPathUtils;

namespace SeldaZa.MethodExtensions
{
    /// <summary>
    ///     Defines extensions methods to the <see cref="System.Drawing.Drawing2D.GraphicsPath" /> class.
    /// </summary>
    public static class GraphicsPathExtensions
    {
        /// <summary>
        ///     Adds a rounded rectangle into this <see cref="GraphicsPath" /> instance with an optional radius.
        /// </summary>
        /// <param name="graphicsPath">The <see cref="GraphicsPath" /> instance.</param>
        /// <param name="bounds">The bounds of the new rounded rectangle.</param>
        /// <param name="radius"></param>
        public static void AddRoundedRectangle(this GraphicsPath graphicsPath, Rectangle bounds, int radius = 5)
        {
            // The radius defaults to 5 when it is not given.
            RoundedRectangle.Create(graphicsPath, bounds, radius);
        }

        /// <summary>
        ///     Adds a rounded rectangle into this <see cref="GraphicsPath" /> instance with an optional radius.
        /// </summary>
        /// <param name="graphicsPath">The <see cref="GraphicsPath" /> instance.</param>
        /// <param name="bounds">The bounds of the new rounded rectangle.</param>
        /// <param name="radius"></param>
        public static void AddRoundedRectangle(this GraphicsPath graphicsPath, RectangleF bounds, int radius = 5)
        {
            // This is the RectangleF version of the overload above.
            RoundedRectangle.Create(graphicsPath, bounds, radius);
        }
    }
}
