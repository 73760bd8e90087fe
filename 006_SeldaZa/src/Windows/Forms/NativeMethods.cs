using System.Drawing;
using System.Runtime.InteropServices;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Win32 structures shared by the native calls of the controls.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// The Win32 RECT: left, top, right and bottom edges.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }

            public static explicit operator Rectangle(RECT r)
            {
                return Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
            }

            public static explicit operator RECT(Rectangle r)
            {
                return new RECT(r.Left, r.Top, r.Right, r.Bottom);
            }
        }
    }
}
