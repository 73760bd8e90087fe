/*
 * Where the drop-down sits relative to the button, and which of its two areas a hit test found, or
 * None.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms
{
    public enum DropDownButtonAlignement
    {
        Left,
        Right,
        Top,
        Bottom
    }
   
    public enum DropDownButtonHitTest
    {
        None,
        Button,
        DropDown
    }
}
