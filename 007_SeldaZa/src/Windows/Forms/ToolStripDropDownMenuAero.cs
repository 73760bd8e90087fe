/*
 * Drop-down menu that turns text added as items into ToolStripMenuItemAero entries, with the text
 * "-" producing a separator.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public class ToolStripDropDownMenuAero : ToolStripDropDownMenu
    {
        protected override ToolStripItem CreateDefaultItem(string text, Image image, EventHandler onClick)
        {
            if (text == "-")
		        return new ToolStripSeparator();
            return new ToolStripMenuItemAero(text, image, onClick);
        }
    }
}
