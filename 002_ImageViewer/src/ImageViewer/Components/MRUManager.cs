/*
 * Keeps a capped list of recent file paths and mirrors it as entries at the top of a
 * caller-supplied menu item, followed by an empty marker, a separator and an erase command. Paths
 * are held in two parallel lists, one as given and one lowercased, so AppendItems and RemoveItems
 * match duplicates case-insensitively while the menu shows file names and ItemClicked reports the
 * stored path. Each recent entry's menu item is named by its lowercased path, and that name is how
 * it is found again for removal, click handling and tooltips. Selecting an entry shows its full
 * path in a tooltip placed above the item, which is disposed when the owning menu collapses. After
 * every change UpdateCommandState syncs the commands with whether any paths remain.
 */
namespace ImageViewer.Components
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// The two lists always change together at the same index, and recent entries occupy menu
    /// positions 0 to Count-1 ahead of the three command items.
    /// </summary>
    internal class MRUManager
    {
        // A read only view for MRU list items
        public IReadOnlyList<string> Items => (mruItems ?? (mruItems = new List<string>()));

        // The actual MRU reference
        private List<string> mruItems;

        // The normalized (all lowercased) list
        private List<string> mruItemsNormalized = new List<string>();

        // The MRU drop down menu holder from the parent
        private MenuItem mruMenuItem;

        // The emmpty indicator
        private MenuItem mruEmptyItem;

        // The menu group seperator
        private MenuItem mruSeparator;

        // The erase command
        private MenuItem mruClearItem;

        // The Tool Tip indicator
        private ToolTip toolTip;

        // The source tool tip control
        private Control toolTipSourceControl;

        // Max items to store and display
        private int maxItems = 10;

        // Command count in menu
        private int commandCount = 3;

        // Constructor
        public MRUManager(MenuItem mruItem, params string[] locales)
        {
            // The placeholder must be empty because ClearItems treats everything beyond the last
            // three menu items as recent entries.
            if (mruItem == null)
            {
                throw new ArgumentNullException("mruItem");
            }
            else if (mruItem.MenuItems.Count > 0)
            {
                throw new ArgumentException("The menu must be empty to serve as a place holder for Recent Items list.", "mruItem");
            }
            mruMenuItem = mruItem;

            // An empty array becomes two nulls, so both lookups below fall back to their defaults,
            // and a null array falls back through the null-conditional index.
            locales = (locales != null && locales.Length == 0 ? new string[2] : locales);

            mruEmptyItem = new MenuItem("<" + (locales?[0] ?? "empty") + ">") { Enabled = false };
            mruSeparator = new MenuItem("-");
            mruClearItem = new MenuItem(locales?[1] ?? "Erase", MenuItemClear_Clicked) { Enabled = false };

            // The command items are added first, so later recent entries inserted by position land
            // ahead of them.
            mruItem.MenuItems.Add(mruEmptyItem);
            mruItem.MenuItems.Add(mruSeparator);
            mruItem.MenuItems.Add(mruClearItem);
        }

        // Locale update
        public void UpdateLocale(params string[] locales)
        {
            // A null array restores the default texts "<empty>" and "Erase".
            mruEmptyItem.Text = "<" + (locales?[0] ?? "empty") + ">";
            mruClearItem.Text = locales?[1] ?? "Erase";
        }

        // Recent item menu item clicked event
        private void MenuItem_Clicked(object sender, EventArgs e)
        {
            MenuItem menuitem = sender as MenuItem;
            // The menu item's Name is its lowercased path, so a normal click is found directly in
            // the normalized list.
            var itemIndex = mruItemsNormalized.IndexOf(menuitem.Name);
            if (itemIndex == -1 || itemIndex > mruItems?.Count)
            {
                // If the normalized lookup misses, the original paths are searched
                // case-insensitively and the matching normalized entry is rewritten in lowercase
                // before its index is used.
                var index = mruItems.FindIndex((k) => string.Equals(k, menuitem.Name, StringComparison.InvariantCultureIgnoreCase));
                if (index != -1 && !string.Equals(mruItems[index], mruItemsNormalized[index]))
                {
                    mruItemsNormalized[index] = mruItems[index].ToLowerInvariant();
                    itemIndex = index;
                }
            }
            // With no match the event carries the menu item's lowercased Name instead of the
            // stored path.
            if (itemIndex == -1)
            {
                OnItemClicked(new MRUItemClickedEventArgs(menuitem.Name));
            }
            else
            {
                OnItemClicked(new MRUItemClickedEventArgs(mruItems[itemIndex]));
            }
        }

        // Nuke recent item menu item clicked event
        private void MenuItemClear_Clicked(object sender, EventArgs e)
        {
            ClearItems();
        }

        // On Add Item Completed
        private void OnAddItem() { }

        // On Remove Item Completed
        private void OnRemoveItem() { }

        // MRU item clicked event
        public event MRUItemClickedEventHandler ItemClicked;

        // Raise MRU item clicked event
        private void OnItemClicked(MRUItemClickedEventArgs e)
        {
            // Raising with no subscribers does nothing.
            ItemClicked?.Invoke(this, e);
        }

        // Batch add list of MRU items
        public void LoadItems(params string[] items)
        {
            // Loading a batch behaves exactly like appending it.
            AppendItems(items);
        }

        // Append an MRU item
        public void AppendItems(params string[] items)
        {
            // A null or empty batch changes nothing, not even the command state.
            if (items != null && items.Length > 0)
            {
                if (mruItems == null)
                {
                    mruItems = new List<string>();
                    // Both lists are created together so their indexes stay aligned.
                    mruItemsNormalized = new List<string>();
                }
                // Only the first maxItems paths of a batch are used; a batch of 15 contributes its
                // first 10.
                var length = Math.Min(items.Length, maxItems);
                var position = 0;
                for (int i = 0; i < length; i++)
                {
                    // Duplicates are found case-insensitively. Any earlier copy is removed, so
                    // re-adding a path moves it into the current insert position.
                    string key = items[i].ToLowerInvariant();
                    var index = -1;
                    while ((index = mruItemsNormalized.IndexOf(key)) != -1)
                    {
                        mruItems.RemoveAt(index);
                        mruItemsNormalized.RemoveAt(index);
                        if (index < position)
                        {
                            // A removed copy above the insert point shifts later entries up one.
                            // For ["a","b","a"], the third "a" removes index 0, position drops
                            // from 2 to 1, and the list ends as ["b","a"].
                            position--;
                        }
                    }
                    // Inserting at the running position keeps the batch in its given order at the
                    // top. For ["a","b"], "a" ends up first and "b" second.
                    mruItems.Insert(position, items[i]);
                    mruItemsNormalized.Insert(position, key);
                    // Old menu entries with the same lowercased Name are removed so each path
                    // appears once in the menu.
                    MenuItem[] existingItems = mruMenuItem.MenuItems.Find(key, false);
                    if (existingItems != null && existingItems.Length > 0)
                    {
                        for (int j = 0; j < existingItems.Length; j++)
                        {
                            mruMenuItem.MenuItems.Remove(existingItems[j]);
                        }
                    }
                    MenuItem menuItem = new MenuItem(Path.GetFileNameWithoutExtension(items[i]), MenuItem_Clicked) { Name = key };
                    menuItem.Select += MenuItem_Select;
                    // The menu item goes to the same index as in the lists, which keeps menu order
                    // equal to list order.
                    mruMenuItem.MenuItems.Add(position, menuItem);
                    position++;
                }
                // Entries past maxItems are dropped from the end, oldest first: with 10 stored and
                // one new path added, the former last entry is removed along with its menu item.
                while (mruItems.Count > maxItems)
                {
                    MenuItem[] pItem = mruMenuItem.MenuItems.Find(mruItemsNormalized[mruItems.Count - 1], false);
                    if (pItem != null && pItem.Length > 0)
                    {
                        for (int j = 0; j < pItem.Length; j++)
                        {
                            mruMenuItem.MenuItems.Remove(pItem[j]);
                        }
                    }
                    mruItems.RemoveAt(mruItems.Count - 1);
                    mruItemsNormalized.RemoveAt(mruItemsNormalized.Count - 1);
                }
                UpdateCommandState();
            }
        }

        // Event to display the Tooltip
        private void MenuItem_Select(object sender, EventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            // Separators and the command items, which get no Name here, show no tooltip.
            if (mi.Text != "-" && !string.IsNullOrWhiteSpace(mi.Name))
            {
                // Any exception while locating or showing the tooltip is swallowed, so the menu
                // keeps working without it.
                try
                {
                    Standards.RECT rect = new Standards.RECT();
                    var parentMenu = mi.Parent;
                    if (Standards.GetMenuItemRect((IntPtr)0, parentMenu.Handle, mi.Index, ref rect))
                    {
                        // Destination control
                        Control toolTipDestinationControl = null;

                        // Collapse event (Context Menu)
                        ContextMenu contextMenu = mi.GetContextMenu();
                        // The handler is detached before being attached so repeated selections do
                        // not stack duplicate Collapse subscriptions.
                        if (contextMenu != null)
                        {
                            toolTipDestinationControl = contextMenu.SourceControl;
                            contextMenu.Collapse -= ContextMenu_Collapse;
                            contextMenu.Collapse += ContextMenu_Collapse;
                        }

                        // Collapse event (Main Menu)
                        MainMenu mainMenu = mi.GetMainMenu();
                        if (mainMenu != null)
                        {
                            // When the item belongs to a main menu, its form wins over any context
                            // menu's source control.
                            toolTipDestinationControl = mainMenu.GetForm();
                            mainMenu.Collapse -= MainMenu_Collapse;
                            mainMenu.Collapse += MainMenu_Collapse;
                        }
                        // Source control
                        toolTipSourceControl = (toolTipDestinationControl != null ? toolTipDestinationControl : Application.OpenForms[0]);
                        Standards.RECT sourceControlRect = new Standards.RECT();
                        // The window rectangle gives the origin used to convert the item's
                        // rectangle into coordinates relative to the source control.
                        Standards.GetWindowRect(toolTipSourceControl.Handle, ref sourceControlRect);

                        // Display tool tip text
                        string text = null;
                        var normalizeIndex = mruItemsNormalized.IndexOf(mi.Name);
                        if (normalizeIndex == -1)
                        {
                            // This fallback compares the lowercased Name to the original paths
                            // case-sensitively.
                            normalizeIndex = mruItems.FindIndex((k) => string.Equals(k, mi.Name));
                        }
                        if (normalizeIndex != -1)
                        {
                            text = mruItems[normalizeIndex];
                        }
                        else
                        {
                            text = mi.Name;
                        }
                        // Show tool tip
                        if (toolTip == null)
                        {
                            // The tooltip is created on demand and disposed when the menu
                            // collapses.
                            toolTip = new ToolTip();
                        }
                        // Shown 20 pixels above the item for 2.5 seconds. For example, an item at
                        // (300,150) in a window at (100,50) gives offsets (200,80).
                        toolTip.Show(text, toolTipSourceControl, rect.left - sourceControlRect.left, rect.top - sourceControlRect.top - 20, 2500);
                    }
                }
                catch { }
            }
        }

        // Context Menu Collapse event
        private void ContextMenu_Collapse(object sender, EventArgs e)
        {
            if (toolTip != null)
            {
                // Hiding, unsubscribing and disposing before clearing the field means the next
                // selection builds a fresh tooltip and re-attaches.
                toolTip.Hide(toolTipSourceControl);
                ((ContextMenu)sender).Collapse -= ContextMenu_Collapse;
                toolTip.Dispose();
                toolTip = null;
            }
        }

        // Main Menu Collapse event
        private void MainMenu_Collapse(object sender, EventArgs e)
        {
            if (toolTip != null)
            {
                // This mirrors the context menu case for a main menu.
                toolTip.Hide(toolTipSourceControl);
                ((MainMenu)sender).Collapse -= MainMenu_Collapse;
                toolTip.Dispose();
                toolTip = null;
            }
        }

        // Remove MRU item
        public void RemoveItems(params string[] items)
        {
            if (items != null && items.Length > 0)
            {
                // With nothing stored the call is a no-op.
                if (mruItems != null && mruItems.Count > 0)
                {
                    // Only the first maxItems paths passed in are removed.
                    var length = Math.Min(items.Length, maxItems);
                    for (int i = 0; i < length; i++)
                    {
                        string key = items[i].ToLowerInvariant();
                        var ndx = mruItemsNormalized.IndexOf(key);
                        // remove any case insensitive item
                        while (ndx != -1)
                        {
                            mruItems.RemoveAt(ndx);
                            mruItemsNormalized.RemoveAt(ndx);
                            // Every case-insensitive copy is removed, not only the first.
                            ndx = mruItemsNormalized.IndexOf(key);
                        }
                        MenuItem[] existingItems = mruMenuItem.MenuItems.Find(key, false);
                        if (existingItems != null && existingItems.Length > 0)
                        {
                            for (int j = 0; j < existingItems.Length; j++)
                            {
                                mruMenuItem.MenuItems.Remove(existingItems[j]);
                            }
                        }
                    }
                    UpdateCommandState();
                }
            }
        }

        // Clears all MRU items
        public void ClearItems()
        {
            // Items are removed from the front until only the three command items remain.
            while (mruMenuItem.MenuItems.Count > commandCount)
            {
                mruMenuItem.MenuItems.RemoveAt(0);
            }
            if (mruItems != null)
            {
                mruItems.Clear();
                mruItemsNormalized.Clear();
                UpdateCommandState();
            }
        }

        // Synchronize control state
        private void UpdateCommandState()
        {
            // When the list was never created, the null Count compares as false, so the menu reads
            // as empty.
            bool mruAvailable = mruItems?.Count > 0;
            // Disabling the parent makes the whole submenu unavailable while it holds no paths.
            mruMenuItem.Enabled = mruAvailable;
            mruEmptyItem.Visible = !mruAvailable;
            mruClearItem.Enabled = mruAvailable;
        }
    }

    // MRU Clicked Event Args
    internal class MRUItemClickedEventArgs : EventArgs
    {
        // Constructor
        public MRUItemClickedEventArgs(string item)
        {
            // Holds the stored path, or the lowercased menu name when no stored path matched.
            Item = item;
        }
        // Selected menu item
        public string Item { get; set; }
    }
}
