/*
 * A context menu that puts the image or check margin on the side matching the reading direction
 * and builds its default items as ToolStripMenuItemAero entries, or separators. When the system
 * aligns popup menus to the left, it moves itself left by its own width if it opened exactly at
 * the mouse X position. ImageMargin is read through ReflectionHelper from the base
 * ToolStripDropDownMenu type.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using SeldaZa;

namespace SeldaZa.Windows.Forms
{
    public class ContextMenuStripAero : ContextMenuStrip
    {
        /// <summary>
        /// Guards against re-entry. Setting Location inside OnLocationChanged raises the event
        /// again, and while this flag is true the nested call goes straight to the base handler.
        /// </summary>
        private bool skipLocation;
        private static Padding TextPadding = new Padding(8, 1, 9, 1);

        //Constructor
        public ContextMenuStripAero()
        {

        }

        //Constructor
        public ContextMenuStripAero(IContainer container) : base(container)
        {
        }

        //Padding
        protected override Padding DefaultPadding
        {
            get
            {
                var rightToLeft = RightToLeft;
                int textPaddingLeft = rightToLeft == RightToLeft.Yes ? TextPadding.Right : TextPadding.Left;
                // Example: left-to-right with a 24-pixel image margin shown gives 8 + 24 = 32
                // pixels of leading padding, or 8 with no margin. Right-to-left starts from
                // TextPadding.Right (9) instead.
                int textPadding = ShowCheckMargin || ShowImageMargin ? textPaddingLeft + ImageMargin.Width : textPaddingLeft;
                if (rightToLeft == RightToLeft.Yes)
                {
                    return new Padding(2, 3, textPadding, 3);
                }
                else
                {
                    return new Padding(textPadding, 3, 2, 3);
                }
            }
        }

        //ImageMargin
        internal Rectangle ImageMargin
        {
            get
            {
                return ReflectionHelper.GetPropertyValue<Rectangle>(typeof(ToolStripDropDownMenu), "ImageMargin", this, new object[0]);
            }
        }


        protected override ToolStripItem CreateDefaultItem(string text, Image image, EventHandler onClick)
        {
            // The text "-" becomes a separator, so callers can add dividers by text alone.
            if (text == "-")
                return new ToolStripSeparator();
            else
                return new ToolStripMenuItemAero(text, image, onClick);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            if (!skipLocation)
            {
                if (SystemInformation.PopupMenuAlignment == LeftRightAlignment.Left)
                {
                    skipLocation = true;
                    Point loc = Location;
                    Point p = MousePosition;
                    // The move happens only when the menu's left edge sits exactly at the cursor
                    // X. Example: X = 500 and Width = 180 moves it to 320. X = 100 is below the
                    // width, so it clamps to 0 rather than going negative.
                    if (loc.X == p.X)
                    {
                        int w = Width;
                        if (loc.X < Width)
                            loc.X = 0;
                        else
                            loc.X -= w;
                        Location = loc;
                    }
                    skipLocation = false;
                    return;
                }
            }

            base.OnLocationChanged(e);
        }
    }

}
