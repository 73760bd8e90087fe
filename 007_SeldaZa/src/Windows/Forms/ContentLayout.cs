/*
 * Keeps a tree of rectangular layout items inside an area and moves or resizes them when the area
 * changes size, following dock and anchor rules in the manner of Windows Forms controls.
 * UpdateLayout compares the requested size with the stored Size and applies the difference to each
 * top-level item. It then asks each item to lay itself out for its new size and finally stores the
 * new size, so the next call measures its change from it. Find, HitTest, VisibleItems and
 * SampleDrawItems walk the same item tree depth first. The nested collection links inserted items
 * to their parent item and raises CollectionChanged, batching range operations into one event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Dt = System.Drawing.Size;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// The item tree starts at Items, and each item carries its own Items, so every walk below
    /// recurses through ContentLayoutItem.Items.
    /// </summary>
    public class ContentLayout
    {
        public ContentLayout()
            : this(defaultSize)
        {
        }

        /// <summary>
        /// Both the current size and OriginalSize start from the given size. startSize is assigned
        /// only here, so OriginalSize keeps the construction size while size follows UpdateLayout.
        /// </summary>
        public ContentLayout(Dt size)
        {
            this.size = startSize = size;
        }

        public ContentLayout(int width, int height)   
            : this(new Dt(width, height))
        {
        }

        /// <summary>
        /// Created on first read of Items. Find checks this field directly, so a search never
        /// creates an empty collection.
        /// </summary>
        ContentLayoutItemCollection items;

        [Browsable(false)]
        public static Dt DefaultSize
        {
            get { return defaultSize; }
        }

        
        /// <summary>
        /// Lazily builds the top-level collection with this layout as owner and no parent item, so
        /// top-level items keep a null parent after insertion unless they already had one.
        /// </summary>
        public ContentLayoutItemCollection Items
        {
            get { return items == null ? items = new ContentLayoutItemCollection(this) : items; }
        }

        /// <summary>
        /// Zuweisung des äußeren Rändern
        /// </summary>
        [DefaultValue(typeof(Padding), "0, 0, 0, 0")]
        public Padding Padding
        {
            get { return padding; }
            // Only stores the value. The padding takes effect as the starting margins of the next
            // UpdateLayout, and nothing is moved now.
            set
            {
                if (padding != value)
                {
                    padding = value;
                }
            }
        }
        Padding padding = Padding.Empty;

        /// <summary>
        /// Zuweisung oder Rückgabe einer neuen Größe ungleich (0, 0)
        /// </summary>
        [DefaultValue(typeof(Dt), "200, 100")]
        public Dt Size
        {
            // An empty stored size, meaning both dimensions are zero, reads as the 200 x 100
            // default. A size such as (0, 50) is not empty and is returned unchanged.
            get { return size.IsEmpty ? defaultSize : size; }
            // Storing a size does not move any item. Because UpdateLayout takes the old size from
            // this property, setting Size to 300 x 100 and then calling UpdateLayout(300, 100)
            // gives a zero change. Anchored items then stay where they are, while docked items are
            // still recomputed.
            set
            {
                if (size != value)
                {
                    size = value;
                }
            }
        }
        Dt startSize = Dt.Empty;
        Dt size = Dt.Empty;

        [DefaultValue(typeof(Dt), "200, 100")]
        public Dt OriginalSize
        {
            get { return startSize; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<ContentLayoutItem> VisibleItems
        {
            // The list is built once and cached until UpdateLayout clears it, so items added,
            // hidden or moved after the first read are not reflected before the next UpdateLayout.
            // Callers get a read-only wrapper over the cached list.
            get { return (visibleItems == null ? visibleItems = GetAllChildItems(Items).ToList() : visibleItems).AsReadOnly(); }
        }
        List<ContentLayoutItem>  visibleItems;

        /// <summary>
        /// Yields items depth first, each parent before its children. An invisible item, or one
        /// with zero or negative width or height, is skipped together with its whole subtree. The
        /// same happens to an item whose bounds do not intersect its parent's bounds.
        /// </summary>
        static IEnumerable<ContentLayoutItem> GetAllChildItems(ContentLayoutItemCollection items)
        {
            foreach (ContentLayoutItem item in items)
            {
                if (item.Visible && item.Width > 0 && item.Height > 0)
                {
                    if (item.Parent != null)
                    {
                        if (!item.GetBounds().IntersectsWith(item.Parent.GetBounds())) continue;
                    }

                    yield return item;

                    if (item.Items.Count > 0)
                    {
                        foreach (ContentLayoutItem child in GetAllChildItems(item.Items))
                        {
                            yield return child;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gibt alle passenden Items mit dem entsprechenden Namen zurück
        /// </summary>
        /// <param name="key">Item-Name</param>
        /// <returns>array, null wenn keine gefunden wurden</returns>
        public ContentLayoutItem[] Find(string key)
        {
            // Reading the field rather than Items means a layout whose collection was never
            // created returns null without allocating one.
            if (items != null)
            {
                List<ContentLayoutItem> list = new List<ContentLayoutItem>();
                Find(list, key, items);

                // An empty result is reported as null, not as an empty array, so callers must
                // check for null. Matches come in depth-first order and include invisible items.
                if (list.Count > 0) return list.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Gibt alle passenden Items mit der entsprechenden Id zurück
        /// </summary>
        /// <param name="key">Item-Id</param>
        /// <returns>array, null wenn keine gefunden wurden</returns>
        public ContentLayoutItem[] Find(int key)
        {
            if (items != null)
            {
                List<ContentLayoutItem> list = new List<ContentLayoutItem>();
                Find(list, key, items);

                if (list.Count > 0) return list.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Recursive helper for Find(string). It compares Name with ordinal string equality at
        /// every level and appends matches to the caller's list, so the caller receives parents
        /// before their children.
        /// </summary>
        private void Find(List<ContentLayoutItem> list, string key, ContentLayoutItemCollection items)
        {
            if (items != null)
            {
                foreach (ContentLayoutItem item in items)
                {
                    if (item.Name == key) list.Add(item);

                    if (item.Items.Count > 0) Find(list, key, item.Items);
                }
            }
        }

        /// <summary>
        /// Same walk as the name search, but matching on Id.
        /// </summary>
        private void Find(List<ContentLayoutItem> list, int key, ContentLayoutItemCollection items)
        {
            if (items != null)
            {
                foreach (ContentLayoutItem item in items)
                {
                    if (item.Id == key) list.Add(item);

                    if (item.Items.Count > 0) Find(list, key, item.Items);
                }
            }
        }

        /// <summary>
        /// Gibt das Item an gegeben Stelle zurück
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public ContentLayoutItem HitTest(Point location)
        {
            return HitTest(location.X, location.Y, 0, 0);
        }

        /// <summary>
        /// Gibt das Item an gegeben Stelle zurück
        /// </summary>
        /// <param name="location"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public ContentLayoutItem HitTest(Point location, Point offset)
        {
            return HitTest(location.X, location.Y, offset.X, offset.Y);
        }

        /// <summary>
        /// Gibt das Item an gegeben Stelle zurück
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public ContentLayoutItem HitTest(int x, int y)
        {
            return HitTest(x, y, 0, 0);
        }

        /// <summary>
        /// Gibt das Item an gegeben Stelle zurück
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <returns></returns>
        public ContentLayoutItem HitTest(int x, int y, int offsetX, int offsetY)
        {
            // Only top-level items are tested here; deeper levels are reached through each item's
            // own HitTest with the same point and offsets. The offset shifts item bounds instead
            // of the point, so offset (10, 0) makes an item spanning X 0..49 answer for x 10..59.
            ContentLayoutItem item = null;

            // The check reads the stored field, not the Size property. A layout whose stored size
            // is empty or not positive returns null here, even though Size would report the
            // default.
            if (!Size.IsEmpty && size.Width > 0 && size.Height > 0)
            {
                foreach(ContentLayoutItem layoutItem in Items)
                {
                    if (layoutItem.Visible)
                    {
                        if (!layoutItem.Size.IsEmpty && layoutItem.Width > 0 && layoutItem.Height > 0)
                        {
                            if (offsetX != 0 || offsetY != 0)
                            {
                                Rectangle rect = layoutItem.GetBounds();
                                rect.Offset(offsetX, offsetY);

                                if (!rect.Contains(x, y)) continue;
                            }
                            else
                            {
                                if (!layoutItem.GetBounds().Contains(x, y)) continue;
                            }

                            // A point inside an item with children is passed down first, so a
                            // child hit returned by the item's own HitTest is preferred over the
                            // container.
                            if (layoutItem.Items.Count > 0)
                            {
                                item = layoutItem.HitTest(x, y, offsetX, offsetY);
                            }

                            if (item == null)
                            {
                                // When no child claims the point, a Static item counts as a hit
                                // only if its ToolTip flag is set, while an item of any other type
                                // is returned itself.
                                if (layoutItem.Type != ContentLayoutItemType.Static || layoutItem.ToolTip)
                                {
                                    item = layoutItem;
                                }
                            }
                        }
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Draws a plain preview of the item tree: each visible item's name centred in its bounds
        /// plus an outline, shifted by the optional offset.
        /// </summary>
        public void SampleDrawItems(PaintEventArgs e)
        {
            SampleDrawItems(e, 0, 0, 0, Items);
        }

        public void SampleDrawItems(PaintEventArgs e, Point offset)
        {
            SampleDrawItems(e, offset.X, offset.Y, 0, Items);
        }

        public void SampleDrawItems(PaintEventArgs e, int x, int y)
        {
            SampleDrawItems(e, x, y, 0, Items);
        }

        private void SampleDrawItems(PaintEventArgs e, int x, int y, int level, ContentLayoutItemCollection items)
        {
            // Filled from the first item that has a parent and then reused for its siblings, on
            // the basis that items of one collection share one parent. Each recursive call starts
            // again with its own empty value.
            Rectangle parentRect = Rectangle.Empty;

            foreach (ContentLayoutItem item in items)
            {
                if (item.Visible)
                {
                    if (item.Bounds.Width > 0 && item.Bounds.Height > 0)
                    {
                        Pen pen;
                        Brush brush;
                        bool userPen = false;
                        Rectangle rect = item.GetBounds();

                        if (item.Parent != null)
                        {
                            if (parentRect.IsEmpty) parentRect = item.Parent.GetBounds();

                            // An empty parent rectangle, or no overlap with it, skips the item and
                            // its children. The test runs before the offset is applied, so it
                            // compares unshifted bounds.
                            if (parentRect.IsEmpty || !rect.IntersectsWith(parentRect))
                            {
                                continue;
                            }
                        }

                        // The same offset is passed unchanged to the recursive call, so children
                        // are shifted exactly like their parents.
                        if (x != 0 || y != 0)
                        {
                            rect.Offset(x, y);
                        }

                        // Static items get a dashed outline from a new Pen and grey text, while
                        // other types use a shared system pen with HotTrack text. Top-level items
                        // (level 0) use lighter colours than nested ones.
                        if (item.Type == ContentLayoutItemType.Static)
                        {
                            userPen = true;
                            pen = new Pen(level <= 0 ? SystemBrushes.ControlDark : SystemBrushes.ControlDarkDark);
                            pen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
                            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                            brush = level <= 0 ? SystemBrushes.ControlLight : SystemBrushes.ControlDark;
                        }
                        else
                        {
                            // System pens are shared objects, so userPen stays false here and only
                            // the Pen built for Static items is disposed below.
                            pen = level <= 0 ? SystemPens.ControlDark : SystemPens.ControlDarkDark;
                            brush = SystemBrushes.HotTrack;
                        }

                        e.Graphics.DrawString(item.Name, Control.DefaultFont, brush, rect,
                            new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.LineLimit)
                            {
                                Alignment = StringAlignment.Center,
                                LineAlignment = StringAlignment.Center,
                                Trimming = StringTrimming.EllipsisCharacter
                            }
                        );

                        // Graphics.DrawRectangle covers Width + 1 by Height + 1 pixels. Shrinking
                        // by one keeps a 50 x 20 item's outline on pixels 0..49 and 0..19 instead
                        // of spilling one pixel past its bounds.
                        rect.Width -= 1; rect.Height -= 1;
                        e.Graphics.DrawRectangle(pen, rect);
                        
                        if (userPen) pen.Dispose();
                        
                        if (item.Items.Count > 0)
                        {
                            SampleDrawItems(e, x, y, level + 1, item.Items);
                        }
                    }
                }
            }
        }

        public void UpdateLayout()
        {
            UpdateLayout(Size);
        }

        public void UpdateLayout(Size newSize)
        {
            UpdateLayout(newSize.Width, newSize.Height);
        }

        /// <summary>
        /// Lays out only the direct items, passing each non-Fill item that is docked or anchored
        /// its new size through its own UpdateLayout. Docked items are placed in collection order
        /// and Fill items last, and the method finishes by storing the new size.
        /// </summary>
        public void UpdateLayout(int newWidth, int newHeight)
        {
            // The change is measured from the size stored by the previous call, or the default
            // when that is empty. Calling UpdateLayout() with no arguments therefore gives zero
            // change and only re-applies docking.
            Size oldSize = Size;
            int left = padding.Left;
            int right = padding.Right;
            int top = padding.Top;
            int bottom = padding.Bottom;
            int l, t, w, h;

            // Collects Fill items so that they can share whatever space the other docked items
            // leave.
            List<ContentLayoutItem> docks = new List<ContentLayoutItem>();
            // Drops the VisibleItems cache so that its next read reflects the new positions.
            visibleItems = null;

            foreach (ContentLayoutItem item in Items)
            {
                l = item.Left;
                t = item.Top;
                w = item.Width;
                h = item.Height;

                // left, right, top and bottom start at the padding and grow with every docked
                // item, so each docked item takes its place inside the space earlier ones left.
                // With no padding and an area of 300 x 100, a Left item 50 wide lands at (0, 0)
                // sized 50 x 100 and moves left to 50. A following Top item 20 high then lands at
                // (50, 0) sized 250 x 20 and moves top to 20.
                if (item.dock != DockStyle.None)
                {
                    // A hidden docked item is skipped entirely, keeping its old bounds and taking
                    // no space from the others.
                    if (!item.Visible) continue;

                    switch (item.Dock)
                    {
                        // Left and Right items keep their width and stretch between the current
                        // top and bottom margins. Top and Bottom items keep their height and
                        // stretch between the current left and right margins.
                        case DockStyle.Left:
                            l = left;
                            t = top;
                            h = newHeight - (top + bottom);
                            left += w;
                            break;

                        case DockStyle.Right:
                            // A Right item 40 wide in a 300-wide area with no right margin lands
                            // at X 260, after which right becomes 40 for the next Right item.
                            l = newWidth - (w + right);
                            t = top;
                            h = newHeight - (top + bottom);
                            right += w;
                            break;

                        case DockStyle.Top:
                            l = left;
                            t = top;
                            w = newWidth - (left + right);
                            top += h;
                            break;

                        case DockStyle.Bottom:
                            l = left;
                            t = newHeight - (h + bottom);
                            w = newWidth - (left + right);
                            bottom += h;
                            break;

                        // Fill items skip the size and position update at the end of this loop.
                        case DockStyle.Fill:
                            docks.Add(item); // Should layout after all other DockStyles
                            continue;
                    }
                }
                else if (item.anchor == AnchorStyles.None)
                {
                    // Unanchored items are shifted by half of (new size minus old size). Going
                    // from width 200 to 300 adds 50 to l. The size stays unchanged, and the item
                    // is not laid out again.
                    l += (newWidth - oldSize.Width) / 2;
                    t += (newHeight - oldSize.Height) / 2;

                    item.Left = l;
                    item.Top = t;
                    continue;
                }
                else
                {
                    // Each axis is handled once. An axis with neither of its two anchors is
                    // centred by shifting half the size change, and these flags stop the edge
                    // rules below from moving it again.
                    bool changeT = false, doneL = false;

                    // With no Left or Right anchor, the item moves horizontally by half the width
                    // change, so shrinking from 300 to 200 subtracts 50 from l while the width
                    // stays the same.
                    if ((item.anchor & (AnchorStyles.Left | AnchorStyles.Right)) == AnchorStyles.None)
                    {
                        l += (newWidth - oldSize.Width) / 2;
                        doneL = true;
                    }
                    else if ((item.anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) == AnchorStyles.None)
                    {
                        // Reached only when a Left or Right anchor exists, so an item anchored to
                        // Top alone is centred horizontally and never vertically. With Left or
                        // Right but neither Top nor Bottom, the item moves vertically by half the
                        // height change.
                        t += (newHeight - oldSize.Height) / 2;
                        changeT = true;
                    }

                    // Right-only anchoring moves the item by the full width change, keeping its
                    // gap to the right edge: l 150 in a 200-wide area becomes 250 at width 300.
                    // Left plus Right keeps both gaps by widening instead, so a width of 100
                    // becomes 200.
                    if (!doneL && (item.anchor & AnchorStyles.Right) == AnchorStyles.Right)
                    {
                        if ((item.anchor & AnchorStyles.Left) == AnchorStyles.None)
                        {
                            // anchored only to the right
                            l = l + (newWidth - oldSize.Width);
                        }
                        else
                        {
                            // Resize
                            w = w + (newWidth - oldSize.Width);
                        }
                    }

                    // The vertical rules mirror the horizontal ones. Bottom alone moves t by the
                    // full height change, Top plus Bottom grows h by it, and Top alone leaves the
                    // item in place.
                    if (!changeT && (item.anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom)
                    {
                        if ((item.anchor & AnchorStyles.Top) == AnchorStyles.None)
                        {
                            // anchored only to the bottom
                            t = t + (newHeight - oldSize.Height);
                        }
                        else
                        {
                            // Resize
                            h = h + (newHeight - oldSize.Height);
                        }
                    }
                }

                // Sizes the item through its own UpdateLayout, then writes X and Y directly into
                // its bounds field.
                item.UpdateLayout(new Size(w, h));
                item.bounds.X = l;
                item.bounds.Y = t;
            }

            // Fill items share the width left between the left and right margins as equal columns,
            // in the order they were met, each spanning the full height between top and bottom.
            // With an area of 300 x 100, left 50, right 0 and two Fill items, newW is 125, so they
            // land at X 50 and 175. Integer division drops any remainder pixel.
            if (docks.Count > 0)
            {
                int newW = (newWidth - (left + right)) / docks.Count;
                int index = 0;      

                foreach (ContentLayoutItem item in docks)
                {
                    if (item.Visible)
                    {
                        l = item.Left;
                        t = item.Top;
                        w = item.Width;
                        h = item.Height;

                        if (item.Dock == DockStyle.Fill)
                        {
                            l = left + newW * index;
                            t = top;
                            w = newW;
			                h = newHeight-(top + bottom);
                        }
                        
                        item.UpdateLayout(new Size(w, h));
                        item.bounds.X = l;
                        item.bounds.Y = t;
                    }

                    index += 1;
                }
            }

            // Storing the new size last makes it the base from which the next call measures its
            // change.
            size = new Dt(newWidth, newHeight);
        }

        public override string ToString()
        {
            return "ContentLayoutItemCollection, Count: " + Items.Count.ToString();
        }

        /// <summary>
        /// Shared fallback for an empty Size, exposed read-only through DefaultSize.
        /// </summary>
        static Dt defaultSize = new Dt(200, 100);

        /// <summary>
        /// Collection&lt;T&gt; routes Add, Insert, Remove, Clear and indexer assignment through the
        /// overrides below, so every change passes through the parent-link and event handling
        /// there.
        /// </summary>
        public class ContentLayoutItemCollection : System.Collections.ObjectModel.Collection<ContentLayoutItem>
        {
            protected ContentLayout owner;
            protected ContentLayoutItem parentItem;
            /// <summary>
            /// Starts false and, within this class, is set true only at the end of AddRange or
            /// RemoveRange. Until then, single Add, Insert, Remove and indexer assignments raise no
            /// CollectionChanged. The range methods clear it while they work so that they can raise
            /// one event at the end.
            /// </summary>
            internal bool canSendEvents;

            /// <summary>
            /// Wraps the given list as its backing store, with no owner or parent item. Items
            /// inserted through it keep a null parent unless they already had one.
            /// </summary>
            internal ContentLayoutItemCollection(IList<ContentLayoutItem> list)
                : base(list)
            {
            }


            /// <summary>
            /// Top-level form used by ContentLayout.Items: the owner is set and the parent item
            /// stays null.
            /// </summary>
            internal ContentLayoutItemCollection(ContentLayout owner)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException("owner");
                }
                this.owner = owner;
            }

            /// <summary>
            /// Nested form: items inserted here that have no parent get this parent item.
            /// </summary>
            internal ContentLayoutItemCollection(ContentLayout owner, ContentLayoutItem parent)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException("owner");
                }
                if (parent == null)
                {
                    throw new ArgumentNullException("parent");
                }
                this.owner = owner;
                this.parentItem = parent;
            }

            internal ContentLayoutItemCollection(ContentLayoutItem parent)
            {
                if (parent == null)
                {
                    throw new ArgumentNullException("parent");
                }
                this.parentItem = parent;
            }

            internal ContentLayoutItemCollection()
            {
            }

            #region Variables with Getter/Setter

            /// <summary>
            /// Returns the first item whose Name matches, or null when none does. Later items with
            /// the same name are reachable only through Find.
            /// </summary>
            public virtual ContentLayoutItem this[string key]
            {
                get
                {
                    return this.FirstOrDefault(k => k.Name == key);
                }
            }

            [Browsable(false)]
            public virtual ContentLayout ContentLayout
            {
                get { return this.owner; }
            }

            [Browsable(false)]
            public virtual ContentLayoutItem Parent
            {
                get { return this.parentItem; }
            }

            [Browsable(false)]
            protected bool IsReadOnly
            {
                get { return this.Items.IsReadOnly; }
            }

            /// <summary>
            /// Make sure only the Item names are exposed.
            /// </summary>
            public System.Collections.Specialized.StringCollection Keys
            {
                // Produces one entry per item in order, using an empty string for a null or
                // unnamed item, so entry i always belongs to the item at index i.
                get
                {
                    System.Collections.Specialized.StringCollection temp = new System.Collections.Specialized.StringCollection();
                    for (int i = 0; i < this.Items.Count; i++)
                    {
                        ContentLayoutItem curkey = this.Items[i];
                        if (curkey != null && !string.IsNullOrEmpty(curkey.Name))
                        {
                            temp.Add(curkey.Name);
                        }
                        else
                        {
                            temp.Add(string.Empty);
                        }
                        
                    }
                    return temp;
                }
            }

            #endregion

            protected internal event EventHandler CollectionChanged;

            /// <summary>
            /// Raised by ClearItems, once per batch by the range methods, and by single changes
            /// only while canSendEvents is true.
            /// </summary>
            protected virtual void OnCollectionChanged(EventArgs e)
            {
                if (this.CollectionChanged != null)
                {
                    this.CollectionChanged(this, e);
                }
            }

            /// <summary>
            /// Rejects null before the base call. The item then goes through InsertItem, which also
            /// rejects duplicates.
            /// </summary>
            public virtual ContentLayoutItem Add(ContentLayoutItem item)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item", "Adding a null Item.");
                }
                
                base.Add(item);

                return item;
            }

            /// <summary>
            /// Follows the same path as Add through InsertItem, returning the item so that calls
            /// can be chained. A null item is rejected there.
            /// </summary>
            public ContentLayoutItem Insert(int index, ContentLayoutItem item)
            {
                base.Insert(index, item);
                return item;
            }

            #region - Overrided -

            /// <summary>
            /// Clears every item's parent link before emptying the list, then raises
            /// CollectionChanged whenever something was removed, regardless of canSendEvents.
            /// Clearing an empty collection does nothing.
            /// </summary>
            protected override void ClearItems()
            {
                if (this.Count > 0)
                {
                    foreach (ContentLayoutItem item in this.Items)
                    {
                        item.parent = null;
                    }
                    base.ClearItems();
                    this.OnCollectionChanged(EventArgs.Empty);
                }
            }

            /// <summary>
            /// Inserting an item already present, as judged by Contains, throws
            /// InvalidOperationException. The parent link is set only when the item has none, so an
            /// item that already has a parent keeps it.
            /// </summary>
            protected override void InsertItem(int index, ContentLayoutItem item)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                if (!this.Contains(item))
                {
                    base.InsertItem(index, item);
                    if (item.parent == null)
                    {
                        item.parent = this.parentItem;
                    }
                    if (this.canSendEvents)
                    {
                        this.OnCollectionChanged(EventArgs.Empty);
                    }
                }
                else
                {
                    throw new InvalidOperationException("An item with the same key has already been added.");
                }
            }

            /// <summary>
            /// The indexer read throws for an index outside the collection before anything changes.
            /// A removed item always loses its parent link.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                ContentLayoutItem item = this[index];
                if (item != null)
                {
                    item.parent = null;
                }
                base.RemoveItem(index);
                if (this.canSendEvents)
                {
                    this.OnCollectionChanged(EventArgs.Empty);
                }
            }

            /// <summary>
            /// Replacing a slot with an item not yet in the collection stores it and links its
            /// parent if unset. Assigning an item to the slot it already occupies throws, and
            /// assigning one held at another index changes nothing.
            /// </summary>
            protected override void SetItem(int index, ContentLayoutItem item)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                if (!this.Contains(item))
                {
                    base.SetItem(index, item);
                    if (item.parent == null)
                    {
                        item.parent = this.parentItem;
                    }
                    if (this.canSendEvents)
                    {
                        this.OnCollectionChanged(EventArgs.Empty);
                    }
                }
                else if (this.Items[index] == item)
                {
                    throw new InvalidOperationException("An item with the same key has already been added.");
                }
            }

            #endregion


            /// <summary>
            /// Adds each item through InsertItem with per-item events switched off, then raises one
            /// CollectionChanged if the count grew, so adding three items gives one event, not
            /// three. A null or duplicate item throws from InsertItem.
            /// </summary>
            public virtual void AddRange(params ContentLayoutItem[] items)
            {
                if (items.Length > 0)
                {
                    int oldCount = this.Count;
                    canSendEvents = false;
                    foreach (ContentLayoutItem item in items)
                    {
                        base.Add(item);
                    }
                    canSendEvents = true;
                    if (oldCount < this.Count)
                    {
                        this.OnCollectionChanged(EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// Uses the same batching as the array overload, adding the other collection's items in
            /// its order.
            /// </summary>
            public virtual void AddRange(ContentLayoutItemCollection items)
            {
                if (items.Count > 0)
                {
                    int oldCount = this.Count;
                    canSendEvents = false;
                    foreach (ContentLayoutItem item in items)
                    {
                        base.Add(item);
                    }
                    canSendEvents = true;
                    if (oldCount < this.Count)
                    {
                        this.OnCollectionChanged(EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// Removes each listed item with per-item events off, and Remove skips items that are
            /// not present. One event follows only if at least one item was removed.
            /// </summary>
            public virtual void RemoveRange(params ContentLayoutItem[] items)
            {
                if (items.Length > 0)
                {
                    int oldCount = this.Count;
                    canSendEvents = false;
                    foreach (ContentLayoutItem item in items)
                    {
                        this.Remove(item);
                    }
                    canSendEvents = true;
                    if (oldCount > this.Count)
                    {
                        this.OnCollectionChanged(EventArgs.Empty);
                    }
                }
            }

            public virtual void RemoveRange(ContentLayoutItemCollection items)
            {
                if (items.Count > 0)
                {
                    int oldCount = this.Count;
                    canSendEvents = false;
                    foreach (ContentLayoutItem item in items)
                    {
                        this.Remove(item);
                    }
                    canSendEvents = true;
                    if (oldCount > this.Count)
                    {
                        this.OnCollectionChanged(EventArgs.Empty);
                    }
                }
            }            

            /// <summary>
            /// Name lookups here compare with ordinal string equality at this level only, unlike
            /// ContentLayout.Find, which also searches child items.
            /// </summary>
            public virtual bool ContainsKey(string key)
            {
                return this.FirstOrDefault(k => k.Name == key) != null;
            }

            /// <summary>
            /// Returns every direct item with the name, or an empty array when there is none.
            /// </summary>
            public virtual ContentLayoutItem[] Find(string key)
            {
                return this.Where(k => k.Name == key).ToArray();
            }

            /// <summary>
            /// Gives the index of the first item with the name, or -1.
            /// </summary>
            public virtual int IndexOfKey(string key)
            {
                ContentLayoutItem item = this.FirstOrDefault(k => k.Name == key);
                if (item == null) return -1;
                return IndexOf(item);
            }

            /// <summary>
            /// True for 0 through Count - 1.
            /// </summary>
            protected virtual bool IsValidIndex(int index)
            {
                return index >= 0 && index < this.Count;
            }

            /// <summary>
            /// Removes all direct items with the name as one batch, raising at most one
            /// CollectionChanged.
            /// </summary>
            public virtual void RemoveByKey(string key)
            {
                ContentLayoutItem[] item = Find(key);
                if (item != null && item.Length > 0)
                {
                    RemoveRange(item);
                }
            }

            #region - Sort -

            /// <summary>
            /// The parameterless constructor backs Collection&lt;T&gt; with a List&lt;T&gt;, so
            /// sorting works there, while a collection wrapping another kind of list keeps its
            /// order. Sorting raises no CollectionChanged. This overload needs ContentLayoutItem to
            /// be comparable, or List.Sort throws InvalidOperationException.
            /// </summary>
            public virtual void Sort()
            {
                if (this.Items is List<ContentLayoutItem>)
                {
                    (this.Items as List<ContentLayoutItem>).Sort();
                }
            }

            public virtual void Sort(IComparer<ContentLayoutItem> comparer)
            {
                if (this.Items is List<ContentLayoutItem>)
                {
                    (this.Items as List<ContentLayoutItem>).Sort(comparer);
                }
            }

            public virtual void Sort(Comparison<ContentLayoutItem> comparison)
            {
                if (this.Items is List<ContentLayoutItem>)
                {
                    (this.Items as List<ContentLayoutItem>).Sort(comparison);
                }                
            }

            public virtual void Sort(int index, int count, IComparer<ContentLayoutItem> comparer)
            {
                if (this.Items is List<ContentLayoutItem>)
                {
                    (this.Items as List<ContentLayoutItem>).Sort(index, count, comparer);
                }
            }

            #endregion
        }
    }
}
