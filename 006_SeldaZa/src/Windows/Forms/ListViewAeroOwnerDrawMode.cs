/*
 * Chooses what a list view owner-draws: nothing, text, image, both, or whole items.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using SeldaZa.Drawing;

namespace SeldaZa.Windows.Forms
{
    public enum ListViewAeroOwnerDrawMode
    {
        Disabled,
        Text,
        Image,
        TextImage,
        Items
    }
}
