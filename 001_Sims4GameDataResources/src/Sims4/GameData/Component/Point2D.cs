/*
 * A mutable pair of float coordinates with constructors, factory helpers and a readable ToString.
 */
using System;
using System.Diagnostics;

namespace Sims4.GameData.Component
{
    [DebuggerDisplay("X:{x}, Y:{y}")]
    public struct Point2D
    {
        internal float x;
        internal float y;

        public Point2D(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float X
        {
            get { return x; }
            set { x = value; }
        }
        public float Y
        {
            get { return y; }
            set { y = value; }
        }

        public static Point2D Create(float x, float y)
        {
            return new Point2D(x, y);
        }
        /// <summary>
        /// Takes the first two values and ignores any others; fewer than two throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static Point2D Create(params float[] pts)
        {
            return new Point2D(pts[0], pts[1]);
        }
        public override string ToString()
        {
            // Doubled braces print literally, so (1, 2) gives "Point2D { x:1, y:2 }".
            return String.Format("Point2D {{ x:{0}, y:{1} }}", x, y);
        }
    }
}
