/*
 * Tells icon from cursor using the 16-bit values 1 and 2.
 */
using System.Drawing;

namespace SeldaZa.Drawing
{
    public enum IconType : ushort
    {
        Icon = 1,
        Cursor = 2
    }
}
