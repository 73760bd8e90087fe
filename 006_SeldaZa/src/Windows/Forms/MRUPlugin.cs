/*
 * Manages a most-recently-used list shown as a submenu: an item collection backs a lazily built
 * drop-down of menu entries, capped at Maximum stored entries and MaximumDisplayedItems shown
 * ones. Additions and removals arrive at OnItemAdded and OnItemRemoved, which keep cachedItems
 * (collection item to menu entry) and the drop-down in step and then re-append the separator and
 * the Edit and Clear footer entries. Clicking an entry raises ItemClicked and, with AutoSort,
 * moves the entry to the top. Between BeginInit and EndInit most menu work is deferred; EndInit
 * clamps the limits, attaches the submenu to MenuItem at MergeIndex and rebuilds the displayed
 * entries. Internal bulk changes switch enableEvents off and restore it afterwards, so they raise
 * no per-item events.
 */
#region Using
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
#endregion

namespace SeldaZa.Windows.Forms
{
    [DefaultProperty("MenuItem")]
    [DefaultEvent("ItemClicked")]
    public class MRUPlugin : Component, ISupportInitialize
    {
        #region Private Fields

        /// <summary>
        /// Shared separator placed above the Edit and Clear footer entries; whichever of
        /// CreateClearMenuItems or CreateEditMenuItems runs first creates it.
        /// </summary>
        private ToolStripSeparator cachedSeparator;
        private ToolStripItem cachedClearMenuItem;
        private ToolStripItem cachedEditMenuItem;
        /// <summary>
        /// Maps each collection item that currently has a menu entry to that entry; finding an item
        /// from its entry means scanning the pairs.
        /// </summary>
        private Dictionary<MRUPluginItem, ToolStripItem> cachedItems;
        private string clearText;
        /// <summary>
        /// Drop-down holding the recent entries followed by the footer; the DropDown property
        /// builds it, and it stays null until then.
        /// </summary>
        private ToolStripDropDown dropDown;
        /// <summary>
        /// Submenu item that is inserted into MenuItem at run time; its DropDown is the drop-down
        /// above.
        /// </summary>
        private ToolStripDropDownItem dropDownItem;
        /// <summary>
        /// Disabled placeholder that goes into MenuItem instead of dropDownItem while in design
        /// mode.
        /// </summary>
        private ToolStripDropDownItem designerDropDownItem;
        private string editText;
        private Image image;
        private bool isDisposed;
        private MRUPluginItemCollection items;
        /// <summary>
        /// Host menu item set through MenuItem; UpdateMenuItem reads it as the old parent before
        /// the setter replaces it.
        /// </summary>
        private ToolStripDropDownItem mergeItem;
        private bool showEditMenuItem;
        private string text;
        private object userData;

        #region Boolean

        private bool autoEllips = true;
        private bool autoSort = true;
        /// <summary>
        /// True between BeginInit and EndInit; while it is set, the property setters store values
        /// and skip menu updates, and the change handlers return at once.
        /// </summary>
        private bool beginInit;
        private bool enabled = true;
        /// <summary>
        /// When false, ItemAdded, ItemRemoved and ItemsCollectionChanged are not raised; bulk
        /// changes such as Clear save the old value, clear it and restore it afterwards.
        /// </summary>
        private bool enableEvents = true;

        /// <summary>
        /// Neither limit can drop below 3 through the setters, and outside initialization the
        /// setters keep the displayed count at or below Maximum.
        /// </summary>
        private int maximum = 20;
        private int maximumDisplayedItems = 10;
        /// <summary>
        /// -1 appends the submenu after all existing children of MenuItem.
        /// </summary>
        private int mergeIndex = -1;

        private bool showClearMenuItem = true;
        private bool showRecentItemToolTips = true;
        /// <summary>
        /// Set while a clicked entry is moved to the top, so the add, remove and collection-changed
        /// handlers skip their work during the Remove and Insert.
        /// </summary>
        private bool state_changingOrder;
        private bool visible = true;

        #endregion


        #endregion

        #region Public Constructors

        public MRUPlugin()
        {
            // Capacity comes from the default displayed count of 10, because no property can have
            // been set yet.
            this.cachedItems = new Dictionary<MRUPluginItem, ToolStripItem>(maximumDisplayedItems);
        }
        #endregion

        #region Protected Properties

        /// <summary>
        /// Fallback captions used whenever the matching text property is null or empty.
        /// </summary>
        protected string DefaultClearText
        {
            get { return "Clear List"; }
        }

        protected string DefaultEditText
        {
            get { return "Edit List"; }
        }

        protected string DefaultText
        {
            get { return "Recent Files"; }
        }

        #endregion

        #region Public Properties

        [Category("Behavior")]
        [DefaultValue(true)]
        public bool AutoEllips
        {
            get { return autoEllips; }
            set
            {
                if (autoEllips != value)
                {
                    autoEllips = value;
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public bool AutoSort
        {
            get { return autoSort; }
            set { autoSort = value; }
        }

        [Category("Appearance")]
        [Localizable(true)]
        public string ClearText
        {
            // Empty or null stored text falls back to the default, so this getter never returns an
            // empty string.
            get { return (string.IsNullOrEmpty(clearText) ? DefaultClearText : clearText); }
            set
            {
                if (clearText != value)
                {
                    clearText = value;
                    // The field keeps the null or empty value for serialization, while the menu
                    // entry is given the default caption.
                    if (string.IsNullOrEmpty(value))
                        value = DefaultClearText;
                    if (cachedClearMenuItem != null)
                        cachedClearMenuItem.Text = value;
                }
            }
        }

        [Category("Appearance")]
        [Localizable(true)]
        public string EditText
        {
            get { return (string.IsNullOrEmpty(editText) ? DefaultEditText : editText); }
            set
            {
                if (editText != value)
                {
                    editText = value;
                    if (string.IsNullOrEmpty(value))
                        value = DefaultEditText;
                    if (cachedEditMenuItem != null)
                        cachedEditMenuItem.Text = value;
                }
            }
        }

        protected ToolStripDropDown DropDown
        {
            get
            {
                if (dropDown == null)
                {
                    dropDown = new ToolStripDropDownMenu
                                   {
                                       ShowItemToolTips = showRecentItemToolTips
                                   };

                    // Handles clicks on recent entries and on the Edit and Clear entries.
                    dropDown.ItemClicked += DropDown_ItemClicked;

                    if (HasItems)
                    {
                        // Creates entries for the first min(Count, MaximumDisplayedItems) items,
                        // for example 10 of 15. CreateRecentItem returns the cached instance, so
                        // the Contains test sees the same object that is then added.
                        for (var i = 0; i < Math.Min(Items.Count, maximumDisplayedItems); i++)
                            if (!dropDown.Items.Contains(CreateRecentItem(Items[i], true)))
                                dropDown.Items.Add(CreateRecentItem(Items[i], true));
                        // Footer entries go after the recent entries.
                        ToggleClearMenutem();
                        ToggleEditMenutem();
                    }
                }
                return dropDown;
            }
        }

        protected ToolStripDropDownItem DropDownItem
        {
            get
            {
                // Building the submenu item also builds the drop-down through DropDown.
                if (dropDownItem == null)
                    dropDownItem = CreateDropDownItem();
                return dropDownItem;
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    // The submenu stays disabled while the list is empty, whatever Enabled says.
                    if (dropDownItem != null)
                        dropDownItem.Enabled = enabled && HasItems;
                }
            }
        }

        [Browsable(false)]
        public bool HasItems
        {
            // Tests the field directly, so asking HasItems never creates the collection.
            get { return items != null && items.Count > 0; }
        }

        [Category("Appearance")]
        [DefaultValue(null)]
        [Localizable(true)]
        public Image Image
        {
            get { return image; }
            set
            {
                if (image != value)
                {
                    image = value;
                    if (dropDownItem != null)
                        dropDownItem.Image = value;
                }
            }
        }

        [Browsable(false)]
        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MRUPluginItemCollection Items
        {
            get
            {
                // Created on first read, with this component passed in as owner.
                if (items == null)
                    items = new MRUPluginItemCollection(this, true);
                return items;
            }
        }

        [Category("Behavior")]
        [DefaultValue(20)]
        public int Maximum
        {
            get { return maximum; }
            set
            {
                // Negative values throw; values 0 to 2 are raised to 3.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Maximum");

                if (value < 3)
                    value = 3;
                if (maximum != value)
                {
                    maximum = value;
                    // Lowering Maximum below the displayed count pulls MaximumDisplayedItems down
                    // through its setter, which then passes its check against the new maximum.
                    if (maximumDisplayedItems > value)
                        MaximumDisplayedItems = value;

                    // Surplus items are dropped from the end: with 8 items and a new Maximum of 5,
                    // RemoveAt(5) runs three times. During initialization the trim is left to
                    // EndInit.
                    if (!beginInit && HasItems && items.Count > value)
                        while (items.Count > value)
                            items.RemoveAt(value);
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(10)]
        public int MaximumDisplayedItems
        {
            get { return maximumDisplayedItems; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("MaximumDisplayedItems");

                if (value < 3)
                    value = 3;
                // While initializing, the value is stored but not checked against Maximum
                // here. EndInit later clamps the stored value to Maximum.
                if (beginInit)
                    maximumDisplayedItems = value;
                if (!beginInit)
                {
                    // Outside initialization a value above Maximum throws instead of being
                    // clamped.
                    if (value > maximum)
                        throw new ArgumentOutOfRangeException("MaximumDisplayedItems");
                    if (maximumDisplayedItems != value)
                    {
                        maximumDisplayedItems = value;
                        // Menu entries are adjusted only once the drop-down exists; otherwise the
                        // new limit takes effect when DropDown is first built.
                        if (HasItems && dropDown != null)
                        {
                            if (items.Count > value)
                            {
                                var oldEnableEvents = enableEvents;
                                enableEvents = false;

                                // Walks back from the last item to index value, taking each entry
                                // out of the drop-down and the cache; items without an entry are
                                // skipped by TryGetValue.
                                for (var i = items.Count - 1; i > value - 1; i--)
                                {
                                    var oldMenuItem = items[i];
                                    ToolStripItem item;
                                    if (cachedItems.TryGetValue(oldMenuItem, out item))
                                        dropDown.Items.Remove(item);
                                    cachedItems.Remove(oldMenuItem);
                                }

                                enableEvents = oldEnableEvents;
                            }

                            // Growing adds entries for the items just past the cached ones: with 8
                            // items, 3 cached and a new value of 5, the array holds 5 - 3 = 2
                            // entries for items[3] and items[4], appended with AddRange. Math.Max
                            // keeps the length at zero when there are too few items.
                            if (cachedItems.Count < value)
                            {
                                var oldEnableEvents = enableEvents;
                                enableEvents = false;

                                var index = cachedItems.Count;
                                var newitems = new ToolStripItem[Math.Max(0, Math.Min(items.Count, value) - index)];

                                for (var i = 0; i < newitems.Length; i++)
                                    newitems[i] = CreateRecentItem(items[index + i], true);

                                dropDown.Items.AddRange(newitems);

                                enableEvents = oldEnableEvents;
                            }
                        }
                    }
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(-1)]
        public int MergeIndex
        {
            get { return mergeIndex; }
            set
            {
                // Anything below -1 is treated as -1.
                if (value < -1)
                    value = -1;
                if (mergeIndex != value)
                {
                    // UpdateMenuItem runs before the field changes, so it uses the current parent
                    // and the new index.
                    if (!beginInit)
                        UpdateMenuItem(mergeItem, value);
                    mergeIndex = value;
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(null)]
        public ToolStripDropDownItem MenuItem
        {
            get { return mergeItem; }
            set
            {
                if (mergeItem != value)
                {
                    // UpdateMenuItem runs before mergeItem is replaced, so it can still take the
                    // submenu out of the old parent while inserting it into the new one.
                    if (!beginInit)
                        UpdateMenuItem(value, mergeIndex);
                    mergeItem = value;
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public bool ShowClearMenuItem
        {
            get { return showClearMenuItem; }
            set
            {
                if (showClearMenuItem != value)
                {
                    showClearMenuItem = value;
                    // During initialization the footer is rebuilt by EndInit instead.
                    if (!beginInit)
                        ToggleClearMenutem();
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        public bool ShowEditMenuItem
        {
            get { return showEditMenuItem; }
            set
            {
                if (showEditMenuItem != value)
                {
                    showEditMenuItem = value;
                    if (!beginInit)
                        ToggleEditMenutem();
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(true)]
        public bool ShowRecentItemToolTips
        {
            get { return showRecentItemToolTips; }
            set
            {
                if (showRecentItemToolTips != value)
                {
                    showRecentItemToolTips = value;
                    // An existing drop-down picks up the setting at once; a drop-down built later
                    // reads the field.
                    if (dropDown != null)
                        dropDown.ShowItemToolTips = value;
                }
            }
        }

        [Category("Data")]
        [Bindable(true)]
        [DefaultValue(null)]
        [Localizable(false)]
        [TypeConverter(typeof (StringConverter))]
        public object Tag
        {
            get { return userData; }
            set { userData = value; }
        }

        [Category("Appearance")]
        [Localizable(true)]
        public string Text
        {
            // Never returns null; an unset value shows the default caption.
            get { return (string.IsNullOrEmpty(text) ? DefaultText : text) ?? string.Empty; }
            set
            {
                if (text != value)
                {
                    text = value;
                    if (dropDownItem != null)
                    {
                        // Clearing Text restores the default caption on the submenu, while the
                        // field keeps the empty value.
                        if (string.IsNullOrEmpty(text))
                            dropDownItem.Text = DefaultText;
                        else
                            dropDownItem.Text = value;
                    }
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    if (dropDownItem != null)
                        dropDownItem.Visible = value;
                }
            }
        }

        #endregion

        #region Events Declarations

        [Category("Appearance")]
        public event MRUPluginItemEventHandler ItemAdded;

        [Category("Action")]
        public event EventHandler ItemsClear;

        [Category("Action")]
        public event MRUPluginItemEventHandler ItemClicked;

        [Category("Appearance")]
        public event MRUPluginItemEventHandler ItemRemoved;

        [Category("Appearance")]
        public event EventHandler ItemsCollectionChanged;

        #endregion

        #region EventHandling Methods

        protected virtual void OnItemClicked(MRUPluginItemEventArgs e)
        {
            // PerformItemClick comes through here; unlike DropDown_ItemClicked, this path does no
            // reordering.
            if (ItemClicked != null)
                ItemClicked(this, e);
        }

        /// <summary>
        ///     Called when an item is added to the Items collection.
        /// </summary>
        /// <param name="e">
        ///     <see cref="MRUPluginItemEventArgs">MRUPluginItemEventArgs</see> containing the data
        ///     associated with the event.
        /// </param>
        protected internal void OnItemAdded(MRUPluginItemEventArgs e)
        {
            // Additions made while initializing, or while a clicked entry is being moved, are left
            // to EndInit or to DropDown_ItemClicked.
            if (beginInit || state_changingOrder)
                return;

            var index = items.IndexOf(e.Item);

            // An item added at or past Maximum is removed again at once with events suppressed,
            // and the method returns without raising ItemAdded.
            if (index >= maximum)
            {
                var oldEnableEvents = enableEvents;
                enableEvents = false;

                RemoveRecentItem(items[index], true);

                enableEvents = oldEnableEvents;

                return;
            }

            // An item that lands beyond the displayed range gets no menu entry, and ItemAdded is
            // not raised for it.
            if (index >= maximumDisplayedItems)
                return;

            if (cachedItems != null)
            {
                var oldEnableEvents = enableEvents;
                enableEvents = false;

                // First drops items over Maximum from the end of the collection, then strips the
                // menu entries of items past the displayed range while keeping them stored: with
                // 11 items and a displayed count of 10, i goes from 11 to 10 and only items[10]
                // loses its entry.
                while (items.Count > maximum)
                    RemoveRecentItem(items[items.Count - 1], true);

                var i = items.Count;
                while (i > maximumDisplayedItems)
                    RemoveRecentItem(items[i -= 1], false);

                enableEvents = oldEnableEvents;
                // The new entry is cached even when no drop-down exists yet, and it is inserted at
                // the item's collection position.
                ToolStripItem newItem = CreateRecentItem(e.Item, true);
                if (index > -1 && dropDown != null)
                    dropDown.Items.Insert(index, newItem);
            }
            // Honours enableEvents, so a caller that switched events off gets no notification.
            if (enableEvents && ItemAdded != null)
                ItemAdded(this, e);

            // Re-appends the separator and the Edit and Clear entries after the new recent entry.
            ToggleClearMenutem();
            ToggleEditMenutem();

            // Adding any item makes the submenu usable, unless the Enabled property is false.
            if (dropDownItem != null)
                dropDownItem.Enabled = enabled;
        }

        /// <summary>
        ///     Called when an item is removed from the Items collection.
        /// </summary>
        /// <param name="e">
        ///     <see cref="MRUPluginItemEventArgs">MRUPluginItemEventArgs</see> containing the data
        ///     associated with the event.
        /// </param>
        protected internal void OnItemRemoved(MRUPluginItemEventArgs e)
        {
            if (beginInit || state_changingOrder)
                return;

            // Drops only the menu entry and the cache slot; the collection itself is not touched
            // here.
            RemoveRecentItem(e.Item, false);

            if (enableEvents && ItemRemoved != null)
                ItemRemoved(this, e);

            // Pulls the next stored item into the freed display slot and renumbers the merge
            // indexes.
            UpdateDisplayedItems();

            ToggleClearMenutem();
            ToggleEditMenutem();

            // An emptied list disables the submenu.
            if (dropDownItem != null && !HasItems)
                dropDownItem.Enabled = false;
        }

        /// <summary>
        ///     Called when the Items collection has changed.
        /// </summary>
        /// <param name="e">
        ///     An <see cref="EventArgs">EventArgs</see> that contains the event data.
        /// </param>
        protected internal virtual void OnItemsCollectionChanged(EventArgs e)
        {
            if (beginInit || state_changingOrder)
                return;

            if (enableEvents && ItemsCollectionChanged != null)
                ItemsCollectionChanged(this, e);
        }

        /// <summary>
        ///     Called when the Items collection has been cleared.
        /// </summary>
        /// <param name="e">
        ///     An <see cref="EventArgs">EventArgs</see> that contains the event data.
        /// </param>
        protected virtual void OnItemsClear(EventArgs e)
        {
            // Not gated by enableEvents, so Clear still raises ItemsClear after its bulk change.
            if (beginInit)
                return;

            if (ItemsClear != null)
                ItemsClear(this, e);
        }

        #endregion

        #region Private Event Handling Methods

        private void DropDown_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Clicks on separators are ignored.
            if (e.ClickedItem is ToolStripSeparator)
                return;

            // Closes the whole menu chain above the submenu before the action runs.
            CloseParentMenuOnClick(dropDownItem);

            // The footer entries are matched by reference against the cached instances.
            if (e.ClickedItem == cachedClearMenuItem)
            {
                Clear();
                return;
            }

            if (e.ClickedItem == cachedEditMenuItem)
            {
                Edit();
                return;
            }

            // Recent-entry clicks always raise ItemClicked. The entry is moved to the top only
            // when AutoSort is on.
            if (cachedItems.Values.Contains(e.ClickedItem))
            {
                // Reverse lookup of the collection item by its menu entry, linear in the number of
                // cached entries.
                MRUPluginItem item = cachedItems.First(k => k.Value == e.ClickedItem).Key;

                if (item != null)
                {
                    // With AutoSort, an item that is not already first moves to index 0 in both
                    // the collection and the drop-down; the flag makes the change handlers return
                    // at once, so the menu is not rebuilt halfway through the move.
                    if (autoSort && items[0] != item)
                    {
                        bool oldEnableEvents = enableEvents;
                        enableEvents = false;

                        state_changingOrder = true;
                        items.Remove(item);
                        items.Insert(0, item);

                        // MatchOnly with MergeIndex 0 keeps the moved entry first when the
                        // drop-down is merged into another menu.
                        e.ClickedItem.MergeAction = MergeAction.MatchOnly;
                        e.ClickedItem.MergeIndex = 0;
                        if (dropDown.Items[0] != e.ClickedItem)
                        {
                            dropDown.Items.Remove(e.ClickedItem);
                            dropDown.Items.Insert(0, e.ClickedItem);
                        }

                        state_changingOrder = false;
                        enableEvents = oldEnableEvents;

                        // A single ItemsCollectionChanged is raised for the whole move, after
                        // enableEvents and the flag are restored.
                        OnItemsCollectionChanged(EventArgs.Empty);
                    }
                    // ItemClicked is raised whether or not the entry moved.
                    if (ItemClicked != null)
                        ItemClicked(this, new MRUPluginItemEventArgs(item));
                }
            }
        }

        #endregion

        #region Public Methods

        public void CloseParentMenuOnClick(ToolStripItem menuitem)
        {
            // Climbs the OwnerItem links to the topmost menu item; a null argument leaves nothing
            // to close.
            ToolStripItem parentmenuitem = menuitem;
            while (parentmenuitem != null)
            {
                if (parentmenuitem.OwnerItem == null)
                    break;
                parentmenuitem = parentmenuitem.OwnerItem;
            }
            if (parentmenuitem != null && parentmenuitem is ToolStripDropDownItem)
                (parentmenuitem as ToolStripDropDownItem).DropDown.Close();
        }

        public void Clear()
        {
            // An empty or never-created list is left alone and raises no events.
            if (items != null && items.Count > 0)
            {
                var oldEnableEvents = enableEvents;
                enableEvents = false;
                var tmpCount = items.Count;
                // Clearing the drop-down also removes the footer entries; the toggles add them
                // back on the next addition.
                if (dropDown != null)
                    dropDown.Items.Clear();
                // Events are off while the collection empties, so no per-item events are raised;
                // the collection-changed and ItemsClear events follow once enableEvents is
                // restored.
                items.Clear();
                cachedItems.Clear();

                enableEvents = oldEnableEvents;

                if (tmpCount > 0)
                    OnItemsCollectionChanged(EventArgs.Empty);
                OnItemsClear(EventArgs.Empty);
            }
        }

        public void Edit()
        {
            // Without MenuItem, the editor is shown with no owner window.
            if (MenuItem == null)
            {
                Edit(null);
                return;
            }
            // The owner is the control that hosts the strip containing MenuItem, or null when
            // MenuItem is not on a strip.
            Control owner = (MenuItem.Owner == null ? null : MenuItem.Owner.Parent);
            Edit(owner);
        }

        public void Edit(IWin32Window owner)
        {
            // Show opens the editor modelessly, so this call returns before editing finishes.
            var dlg = new MRUPluginEditorDialog(this);
            dlg.Show(owner);
        }

        protected virtual ToolStripDropDownItem CreateDropDownItem()
        {
            // Reading DropDown here builds the drop-down and fills it from Items before the
            // submenu is attached.
            ToolStripDropDownItem newMenuItem = new ToolStripMenuItem(Text)
                                                    {
                                                        AutoToolTip = false,
                                                        Enabled = enabled && HasItems,
                                                        Visible = visible,
                                                        DropDown = DropDown
                                                    };
            if (image != null)
                newMenuItem.Image = image;

            return newMenuItem;
        }

        protected void CreateClearMenuItems()
        {
            if (cachedClearMenuItem == null)
            {
                if (cachedSeparator == null)
                    cachedSeparator = new ToolStripSeparator();

                // The separator is created alongside, so either footer method can be called first.
                cachedClearMenuItem = new ToolStripMenuItem(ClearText) {AutoToolTip = false};
            }
        }

        protected void CreateEditMenuItems()
        {
            if (cachedEditMenuItem == null)
            {
                if (cachedSeparator == null)
                    cachedSeparator = new ToolStripSeparator();

                cachedEditMenuItem = new ToolStripMenuItem(EditText) {AutoToolTip = false};
            }
        }

        protected ToolStripItem CreateRecentItem(MRUPluginItem item, bool cache)
        {
            // An existing entry is returned even when cache is false; new entries are remembered
            // only when cache is true, otherwise each call makes a fresh one.
            if (cachedItems.ContainsKey(item))
                return cachedItems[item];

            // The caption comes from the item's Text and the tooltip from its Value.
            var menuItem = new ToolStripMenuItem(item.Text)
                               {
                                   AutoToolTip = false,
                                   ShowShortcutKeys = false,
                                   ToolTipText = item.Value
                               };
            if (cache)
                cachedItems[item] = menuItem;
            return menuItem;
        }

        /// <summary>
        /// removeAll false only drops the menu entry and the cache slot and keeps the item stored;
        /// true also removes the item from the collection.
        /// </summary>
        protected void RemoveRecentItem(MRUPluginItem item, bool removeAll)
        {
            ToolStripItem tmpItem;
            if (cachedItems.TryGetValue(item, out tmpItem))
            {
                cachedItems.Remove(item);
                if (dropDown != null)
                    dropDown.Items.Remove(tmpItem);
            }

            if (removeAll)
                items.Remove(item);
        }

        protected void UpdateDisplayedItems()
        {
            // With no drop-down, the cache is simply emptied, and DropDown rebuilds the entries on
            // first use.
            if (dropDown != null)
            {
                var oldEnableEvents = enableEvents;
                enableEvents = false;

                foreach (MRUPluginItem rmp in items)
                {
                    // Walks the collection in order, fetching or creating each entry. Entries
                    // already in the drop-down are uncached if they sit at or past the displayed
                    // count; otherwise they get MatchOnly with their collection index for merging.
                    ToolStripItem tsi = CreateRecentItem(rmp, true);
                    int index = dropDown.Items.IndexOf(tsi);
                    if (index != -1)
                    {
                        if (index >= maximumDisplayedItems)
                            RemoveRecentItem(rmp, false);
                        else
                        {
                            tsi.MergeAction = MergeAction.MatchOnly;
                            tsi.MergeIndex = items.IndexOf(rmp);
                        }
                    }
                    else
                    {
                        // Missing entries go in at their collection index when in range: with a
                        // displayed count of 3, an item at index 2 is inserted at position 2, and
                        // one at index 3 is uncached.
                        index = items.IndexOf(rmp);
                        if (index >= maximumDisplayedItems)
                            RemoveRecentItem(rmp, false);
                        else
                            dropDown.Items.Insert(index, tsi);
                    }
                }

                enableEvents = oldEnableEvents;
            }
            else
                cachedItems.Clear();
        }

        public void SetItemState(MRUPluginItem item, bool selected)
        {
            ToolStripItem tmpItem;
            // Only items with a displayed entry can show a check mark; any other item is ignored.
            if (cachedItems.TryGetValue(item, out tmpItem))
            {
                var menuItem = tmpItem as ToolStripMenuItem;
                if (menuItem != null)
                    menuItem.Checked = selected;
            }
        }

        public void SetItemState(int index, bool selected)
        {
            MRUPluginItem item = items[index];
            if (item != null)
                SetItemState(item, selected);
        }

        public void SetItemState(string key, bool selected)
        {
            // Looks the item up by key through the collection's string indexer; a null result is
            // ignored.
            MRUPluginItem item = items[key];
            if (item != null)
                SetItemState(item, selected);
        }

        public void PerformItemClick(MRUPluginItem item)
        {
            // Items that are not in this list raise nothing, and no reordering takes place, unlike
            // a real click.
            if (items.Contains(item))
                OnItemClicked(new MRUPluginItemEventArgs(item));
        }

        #endregion

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (dropDown != null && dropDown.IsDisposed)
                    dropDown.ItemClicked -= DropDown_ItemClicked;
                
                // The submenu and the design-time placeholder are taken out of the host menu, and
                // out of any other strip that owns them, before the references are dropped.
                if (mergeItem != null && !mergeItem.IsDisposed)
                {
                    if (dropDownItem != null && !dropDownItem.IsDisposed)
                    {
                        mergeItem.DropDownItems.Remove(dropDownItem);
                        if (dropDownItem.Owner != null)
                            dropDownItem.Owner.Items.Remove(dropDownItem);
                    }
                    if (designerDropDownItem != null && !designerDropDownItem.IsDisposed)
                    {
                        mergeItem.DropDownItems.Remove(designerDropDownItem);
                        if (designerDropDownItem.Owner != null)
                            designerDropDownItem.Owner.Items.Remove(designerDropDownItem);
                    }
                }
                // All references are released; isDisposed is set only after base.Dispose.
                dropDown = null;
                dropDownItem = null;
                designerDropDownItem = null;
                mergeItem = null;
                if (items != null)
                    items = null;
                cachedItems = null;
                cachedClearMenuItem = null;
                cachedSeparator = null;
                userData = null;
            }
            base.Dispose(disposing);
            isDisposed = true;
        }


        #endregion


        public string[] GetRecentValues()
        {
            // Returns an empty array rather than null when nothing is stored.
            if (!HasItems)return new string[0];
            var values = new string[items.Count];
            // Values come out in collection order, which AutoSort changes when entries are
            // clicked.
            for (var i = 0; i < items.Count; i++)
                values[i] = items[i].Value;
            return values;
        }


        #region Private Methods

        private void ToggleClearMenutem()
        {
            // Does nothing before the drop-down is built or during initialization; DropDown and
            // EndInit call it later.
            if (beginInit || dropDown == null)
                return;

            if (showClearMenuItem)
            {
                if (HasItems)
                {
                    if (cachedClearMenuItem == null)
                        CreateClearMenuItems();

                    // The separator and both footer entries are removed and then re-appended, so
                    // they end up last in the order separator, Edit, Clear, with no duplicates.
                    if (cachedSeparator != null)
                        dropDown.Items.Remove(cachedSeparator);
                    if (cachedClearMenuItem != null)
                        dropDown.Items.Remove(cachedClearMenuItem);
                    if (cachedEditMenuItem != null)
                        dropDown.Items.Remove(cachedEditMenuItem);

                    if (showEditMenuItem)
                    {
                        CreateEditMenuItems();
                        dropDown.Items.AddRange(new[] {cachedSeparator, cachedEditMenuItem, cachedClearMenuItem});
                    }
                    else
                        dropDown.Items.AddRange(new[] {cachedSeparator, cachedClearMenuItem});
                }
                else if (dropDown.Items.Count > 0)
                {
                    // With no items, the drop-down is emptied entirely, footer included.
                    dropDown.Items.Clear();
                }
            }
            else
            {
                // The separator stays while the Edit entry still needs it.
                if (!showEditMenuItem)
                    dropDown.Items.Remove(cachedSeparator);
                if (cachedClearMenuItem != null)
                    dropDown.Items.Remove(cachedClearMenuItem);
            }
        }

        private void ToggleEditMenutem()
        {
            if (beginInit || dropDown == null)
                return;

            // Mirrors ToggleClearMenutem with the roles of the two footer entries swapped; both
            // produce the same order of separator, Edit, Clear.
            if (showEditMenuItem)
            {
                if (HasItems)
                {
                    if (cachedEditMenuItem == null)
                        CreateEditMenuItems();

                    if (cachedSeparator != null)
                        dropDown.Items.Remove(cachedSeparator);
                    if (cachedClearMenuItem != null)
                        dropDown.Items.Remove(cachedClearMenuItem);
                    if (cachedEditMenuItem != null)
                        dropDown.Items.Remove(cachedEditMenuItem);

                    if (showClearMenuItem)
                    {
                        CreateClearMenuItems();
                        dropDown.Items.AddRange(new[] {cachedSeparator, cachedEditMenuItem, cachedClearMenuItem});
                    }
                    else
                        dropDown.Items.AddRange(new[] {cachedSeparator, cachedEditMenuItem});
                }
                else if (dropDown.Items.Count > 0)
                {
                    dropDown.Items.Clear();
                }
            }
            else
            {
                if (!showClearMenuItem)
                    dropDown.Items.Remove(cachedSeparator);

                if (cachedEditMenuItem != null)
                    dropDown.Items.Remove(cachedEditMenuItem);
            }
        }

        private void UpdateMenuItem(ToolStripDropDownItem parentItem, int index)
        {
            // In design mode a disabled placeholder with the same caption stands in for the live
            // submenu.
            if (DesignMode)
            {
                if (parentItem != null)
                {
                    // The placeholder cannot be its own parent.
                    if (parentItem == designerDropDownItem)
                        throw new ArgumentException("Invalid parent MenuItem !", "parentItem");

                    // mergeItem still holds the old parent here, because the MenuItem setter calls
                    // this before assigning.
                    if (mergeItem != null && designerDropDownItem != null)
                        mergeItem.DropDownItems.Remove(designerDropDownItem);
                    if (designerDropDownItem == null)
                        designerDropDownItem = new ToolStripMenuItem(Text)
                                                   {
                                                       AutoToolTip = false,
                                                       Enabled = false
                                                   };

                    if (!beginInit)
                    {
                        // Out-of-range indexes append: with 4 existing children, -1 or 7 becomes
                        // 4.
                        if (index < 0 || index > parentItem.DropDownItems.Count)
                            index = parentItem.DropDownItems.Count;
                        parentItem.DropDownItems.Insert(index, designerDropDownItem);
                    }
                }
                else if (designerDropDownItem != null && designerDropDownItem.Owner != null)
                    designerDropDownItem.Owner.Items.Remove(designerDropDownItem);
            }
            else
            {
                if (parentItem != null)
                {
                    // The submenu cannot be its own parent.
                    if (parentItem == dropDownItem)
                        throw new ArgumentException("Invalid parent MenuItem !", "parentItem");

                    if (mergeItem != null && dropDownItem != null)
                        mergeItem.DropDownItems.Remove(dropDownItem);

                    if (!beginInit)
                    {
                        if (index < 0 || index > parentItem.DropDownItems.Count)
                            index = parentItem.DropDownItems.Count;
                        // Reading DropDownItem creates the submenu on first use.
                        parentItem.DropDownItems.Insert(index, (DropDownItem));
                    }
                }
                else if (dropDownItem != null && dropDownItem.Owner != null)
                    dropDownItem.Owner.Items.Remove(dropDownItem);
            }
        }

        private void ResetClearText()
        {
            // Null makes the getter fall back to the default and ShouldSerializeClearText return
            // false; the designer finds these Reset and ShouldSerialize methods by their names.
            ClearText = null;
        }

        private void ResetEditText()
        {
            EditText = null;
        }

        private void ResetText()
        {
            Text = null;
        }

        /// <summary>
        /// The designer writes out only custom captions.
        /// </summary>
        private bool ShouldSerializeClearText()
        {
            return !string.IsNullOrEmpty(clearText);
        }

        private bool ShouldSerializeText()
        {
            return !string.IsNullOrEmpty(text);
        }

        private bool ShouldSerializeEditText()
        {
            return !string.IsNullOrEmpty(editText);
        }

        #endregion

        #region ISupportInitialize Members

        public void BeginInit()
        {
            // Defers menu updates until EndInit; meanwhile the setters only store values.
            beginInit = true;
        }

        public void EndInit()
        {
            beginInit = false;

            // Clamps the displayed count that MaximumDisplayedItems stored unchecked during
            // initialization.
            if (maximumDisplayedItems > maximum)
                maximumDisplayedItems = maximum;

            // Attaches the submenu to its host now that MenuItem and MergeIndex are both known.
            if (mergeItem != null)
                UpdateMenuItem(mergeItem, mergeIndex);

            if (cachedItems != null)
            {
                // Every cached entry is taken out of the drop-down, and the cache keys for items
                // no longer in the collection are gathered in a list and removed after the loop,
                // because the dictionary can't change while it is being enumerated.
                var tmpToRemove = new List<MRUPluginItem>(cachedItems.Count);
                foreach (var t in cachedItems)
                {
                    if (items != null)
                    {
                        if (!items.Contains(t.Key))
                            tmpToRemove.Add(t.Key);
                    }
                    else
                        tmpToRemove.Add(t.Key);

                    if (dropDown != null)
                        dropDown.Items.Remove(t.Value);
                }
                for (var i = 0; i < tmpToRemove.Count; i++)
                    cachedItems.Remove(tmpToRemove[i]);
            }

            if (items != null)
            {
                // The trim runs only when entries are cached; otherwise the surplus stays stored.
                if (items.Count > maximum)
                {
                    var oldEnableEvents = enableEvents;
                    enableEvents = false;

                    if (cachedItems != null && cachedItems.Count > 0)
                    {
                        while (items.Count > maximum)
                            RemoveRecentItem(items[items.Count - 1], true);

                        // RemoveRecentItem with false leaves Count unchanged, so diff limits the
                        // loop to Count - MaximumDisplayedItems passes.
                        var diff = items.Count - maximumDisplayedItems;

                        while (items.Count > maximumDisplayedItems)
                        {
                            RemoveRecentItem(items[items.Count - 1], false);
                            diff--;
                            if (diff <= 0)
                                break;
                        }
                    }

                    enableEvents = oldEnableEvents;
                }

                // Rebuilds the displayed entries from the collection in order.
                UpdateDisplayedItems();
            }

            // The footer is rebuilt here, because the toggles returned early during
            // initialization.
            ToggleClearMenutem();
            ToggleEditMenutem();

            // Here the submenu state is set from HasItems alone.
            if (dropDownItem != null)
                dropDownItem.Enabled = HasItems;
        }

        #endregion

        #region Overridden Methodes

        public override string ToString()
        {
            // For the base type holding three items this gives "MRUPlugin, Count: 3"; a collection
            // that was never created reports 0.
            return items == null ? GetType().Name + ", Count: 0" : GetType().Name + ", Count: " + items.Count;
        }

        #endregion
    }
}
