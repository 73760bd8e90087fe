/*
 * Decides whether clicking a menu item should close its drop-down and, when asked, closes the
 * whole menu starting from the top-level drop-down.
 */
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public static class ToolStripHelper
    {
        /// <summary>
        /// Determine to auto close the drop-down of the current ToolStripItem.
        /// </summary>
        /// <param name="toolStripItem">The ToolStripItem</param>
        /// <param name="autoClose">Close the top-level drop-down when true.</param>
        /// <returns>Return true to close, otherwise returns false.</returns>
        public static bool ShouldCloseDropDown(ToolStripItem toolStripItem, bool autoClose = true)
        {
            // Only items hosted in a drop-down qualify; null and top-level items return false.
            if(!(toolStripItem == null || !toolStripItem.IsOnDropDown))
            {
                // Disabled items, separators and items that own sub-items never close the menu.
                if(!toolStripItem.Enabled || toolStripItem is ToolStripSeparator || toolStripItem is ToolStripDropDownItem && (toolStripItem as ToolStripDropDownItem).HasDropDownItems)
                {
                    return false;
                }

                if(autoClose)
                {
                    ToolStripItem parentDropDownItem = toolStripItem.OwnerItem;
                    // With no owner item, the item sits in a standalone drop-down such as a
                    // context menu, so its Owner is closed directly.
                    if(parentDropDownItem == null)
                    {
                        (toolStripItem.Owner as ToolStripDropDown)?.Close();
                        return true;
                    }
                    // Walks up to the root item, e.g. Recent file, then Recent, then File, and
                    // closes File's drop-down, which takes the nested ones with it.
                    while(parentDropDownItem.OwnerItem != null)
                    {
                        parentDropDownItem = parentDropDownItem.OwnerItem;
                    }
                    (parentDropDownItem as ToolStripDropDownItem).DropDown.Close();
                }
                // Returns true even when autoClose is false, which leaves the closing to the
                // caller.
                return true;
            }
            return false;
        }
    }
}
