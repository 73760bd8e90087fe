/*
 * Represents one node in a tree of rectangular layout areas, each holding a bounds rectangle
 * relative to its parent, an anchor or dock rule, padding and margin, and a lazily created
 * collection of child items. Property setters store the new value and, when the item is visible
 * and has a positive size, call the overridable Update hook. UpdateLayout walks the tree from a
 * parent down, placing children by dock and anchor rules against the parent's new size and its
 * originalBounds baseline. GetBounds and GetClippedBounds turn parent-relative rectangles into
 * absolute ones by walking up the parent chain, and HitTest uses them to find the deepest
 * non-static or tooltip-bearing item under a point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
namespace SeldaZa.Windows.Forms {
    /// <summary>
    /// Constructors that take a location and size also copy it into originalBounds, while the
    /// others leave originalBounds empty, so centering in UpdateLayout then measures from an
    /// all-zero rectangle.
    /// </summary>
    public class ContentLayoutItem {
        #region instances
        // layout info
        private int id;
        /// <summary>
        /// Set only by constructors, since Name exposes no setter.
        /// </summary>
        private string name;
        private ContentLayoutItemType type;
        /// <summary>
        /// The Dock and Anchor setters reset each other, and UpdateLayout reads this field on each
        /// child.
        /// </summary>
        internal DockStyle dock;
        /// <summary>
        /// Passed to the child collection if set before Items is first read; a constructor that
        /// adds items always runs while it is still null.
        /// </summary>
        internal ContentLayout owner;
        /// <summary>
        /// Null for a root item; GetBounds, GetClippedBounds and the visibility checks walk up
        /// through this link.
        /// </summary>
        internal ContentLayoutItem parent;
        /// <summary>
        /// Created on first access to Items, so an item with no children may never allocate one.
        /// </summary>
        private ContentLayout.ContentLayoutItemCollection items;
        private bool autoSize;
        /// <summary>
        /// Kept at None while type is Static, as enforced by the State and Type setters.
        /// </summary>
        private ContentLayoutItemState state;
        private int tabOrder;
        /// <summary>
        /// HitTest treats an item with this flag as a hit even when its type is Static.
        /// </summary>
        private bool toolTip;
        private string toolTipText;
        #endregion
        #region constructors
        public ContentLayoutItem(string name) : this() {
            this.name = name;
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type) : this() {
            this.name = name;
            this.type = type;
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, Point location, Size size) : this() {
            this.name = name;
            this.type = type;
            this.bounds.Location = location;
            this.bounds.Size = size;
            // The construction-time rectangle becomes the baseline UpdateLayout uses to center
            // children that have no horizontal or vertical anchor.
            this.originalBounds = this.bounds;
        }
        /// <summary>
        /// Overloads taking an anchor or dock chain to the matching bounds constructor and then
        /// override the default Top|Left anchor or the default dock.
        /// </summary>
        public ContentLayoutItem(string name, ContentLayoutItemType type, AnchorStyles anchor, Point location, Size size) : this(name, type, location, size) {
            this.anchor = anchor;
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, DockStyle dock, Point location, Size size) : this(name, type, location, size) {
            this.dock = dock;
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, int x, int y, int width, int height) : this() {
            this.name = name;
            this.type = type;
            this.bounds.X = x;
            this.bounds.Y = y;
            this.bounds.Width = width;
            this.bounds.Height = height;
            this.originalBounds = this.bounds;
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, AnchorStyles anchor, int x, int y, int width, int height) : this(name, type, x, y, width, height) {
            this.anchor = anchor;
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, DockStyle dock, int x, int y, int width, int height) : this(name, type, x, y, width, height) {
            this.dock = dock;
        }
        /// <summary>
        /// With no name or bounds, name stays null and both bounds and originalBounds stay empty.
        /// </summary>
        public ContentLayoutItem(ContentLayoutItemType type) : this() {
            this.type = type;
        }
        /// <summary>
        /// These initializers run before every constructor body, including the ones declared above,
        /// so constructors that set bounds overwrite these empty defaults. In this class
        /// originalBounds is set only by constructors and by SetBounds with updateOrigin true.
        /// </summary>
        internal Rectangle originalBounds = Rectangle.Empty;
        internal Rectangle bounds = Rectangle.Empty;
        /// <summary>
        /// Top|Left is the neutral anchor: UpdateLayout leaves such a child's position and size
        /// unchanged.
        /// </summary>
        internal AnchorStyles anchor = AnchorStyles.Top | AnchorStyles.Left;
        Padding margin = Padding.Empty;
        Padding padding = Padding.Empty;
        Size maximumSize = Size.Empty;
        Size minimumSize = Size.Empty;
        bool visible = true;
        #endregion
        #region constructors
        /// <summary>
        /// Target of the this() chains; it adds nothing beyond the field initializers.
        /// </summary>
        public ContentLayoutItem() {
        }
        public ContentLayoutItem(string name, Point location, Size size) : this() {
            this.name = name;
            this.bounds.Location = location;
            this.bounds.Size = size;
            this.originalBounds = this.bounds;
        }
        public ContentLayoutItem(string name, AnchorStyles anchor, Point location, Size size) : this(name, location, size) {
            this.anchor = anchor;
        }
        public ContentLayoutItem(string name, DockStyle dock, Point location, Size size) : this(name, location, size) {
            this.dock = dock;
        }
        public ContentLayoutItem(string name, int x, int y, int width, int height) : this() {
            this.name = name;
            this.bounds.X = x;
            this.bounds.Y = y;
            this.bounds.Width = width;
            this.bounds.Height = height;
            this.originalBounds = this.bounds;
        }
        public ContentLayoutItem(string name, AnchorStyles anchor, int x, int y, int width, int height) : this(name, x, y, width, height) {
            this.anchor = anchor;
        }
        public ContentLayoutItem(string name, DockStyle dock, int x, int y, int width, int height) : this(name, x, y, width, height) {
            this.dock = dock;
        }
        /// <summary>
        /// AddRange goes through Items, which creates the collection here with only this item,
        /// because owner is still null during construction.
        /// </summary>
        public ContentLayoutItem(string name, params ContentLayoutItem[] items) : this(name) {
            this.Items.AddRange(items);
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, params ContentLayoutItem[] items) : this(name, type) {
            this.Items.AddRange(items);
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, Point location, Size size, params ContentLayoutItem[] items) : this() {
            this.name = name;
            this.type = type;
            this.bounds.Location = location;
            this.bounds.Size = size;
            this.originalBounds = this.bounds;
            this.Items.AddRange(items);
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, AnchorStyles anchor, Point location, Size size, params ContentLayoutItem[] items) : this(name, type, location, size, items) {
            this.anchor = anchor;
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, DockStyle dock, Point location, Size size, params ContentLayoutItem[] items) : this(name, type, location, size, items) {
            this.dock = dock;
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, int x, int y, int width, int height, params ContentLayoutItem[] items) : this() {
            this.name = name;
            this.type = type;
            this.bounds.X = x;
            this.bounds.Y = y;
            this.bounds.Width = width;
            this.bounds.Height = height;
            this.originalBounds = this.bounds;
            this.Items.AddRange(items);
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, AnchorStyles anchor, int x, int y, int width, int height, params ContentLayoutItem[] items) : this(name, type, x, y, width, height, items) {
            this.anchor = anchor;
        }
        public ContentLayoutItem(string name, ContentLayoutItemType type, DockStyle dock, int x, int y, int width, int height, params ContentLayoutItem[] items) : this(name, type, x, y, width, height, items) {
            this.dock = dock;
        }
        public ContentLayoutItem(ContentLayoutItemType type, params ContentLayoutItem[] items) : this(type) {
            this.Items.AddRange(items);
        }
        public ContentLayoutItem(string name, Point location, Size size, params ContentLayoutItem[] items) : this() {
            this.name = name;
            this.bounds.Location = location;
            this.bounds.Size = size;
            this.originalBounds = this.bounds;
            this.Items.AddRange(items);
        }
        public ContentLayoutItem(string name, AnchorStyles anchor, Point location, Size size, params ContentLayoutItem[] items) : this(name, location, size, items) {
            this.anchor = anchor;
        }
        public ContentLayoutItem(string name, DockStyle dock, Point location, Size size, params ContentLayoutItem[] items) : this(name, location, size, items) {
            this.dock = dock;
        }
        public ContentLayoutItem(string name, int x, int y, int width, int height, params ContentLayoutItem[] items) : this() {
            this.name = name;
            this.bounds.X = x;
            this.bounds.Y = y;
            this.bounds.Width = width;
            this.bounds.Height = height;
            this.originalBounds = this.bounds;
            this.Items.AddRange(items);
        }
        public ContentLayoutItem(string name, AnchorStyles anchor, int x, int y, int width, int height, params ContentLayoutItem[] items) : this(name, x, y, width, height, items) {
            this.anchor = anchor;
        }
        public ContentLayoutItem(string name, DockStyle dock, int x, int y, int width, int height, params ContentLayoutItem[] items) : this(name, x, y, width, height, items) {
            this.dock = dock;
        }
        /// <summary>
        /// Does not chain to this(), but field initializers still run, so bounds start empty and
        /// anchor starts at Top|Left.
        /// </summary>
        public ContentLayoutItem(params ContentLayoutItem[] items) {
            this.Items.AddRange(items);
        }
        #endregion
        #region properties
        [DefaultValue(AnchorStyles.Top | AnchorStyles.Left)]
        public AnchorStyles Anchor {
            get {
                return this.anchor;
            }
            set {
                // Setting an anchor clears any dock, so a docked item becomes anchored; Dock does
                // the reverse. Update runs only for a visible item with positive width and height,
                // because Rectangle.IsEmpty alone is true only when all four fields are zero.
                if(this.anchor!=value) {
                    this.anchor = value;
                    if(this.dock!=DockStyle.None) {
                        this.dock = DockStyle.None;
                    }
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(false)]
        public bool AutoSize {
            get {
                return this.autoSize;
            }
            set {
                if(this.autoSize!=value) {
                    this.autoSize = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(typeof(Rectangle),"0, 0, 0, 0")]
        public Rectangle Bounds {
            get {
                return this.bounds;
            }
            set {
                if(this.bounds!=value) {
                    this.bounds = value;
                    // Tests the new value, which now equals bounds, so this matches the guard in
                    // the other setters.
                    if(this.visible&&(!value.IsEmpty)&&(value.Height>0)&&(value.Width>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(DockStyle.None)]
        public DockStyle Dock {
            get {
                return this.dock;
            }
            set {
                if(this.dock!=value) {
                    this.dock = value;
                    // Any dock change, including back to None, resets the anchor to Top|Left, so
                    // an earlier anchor is lost.
                    this.anchor = AnchorStyles.Top | AnchorStyles.Left;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(0)]
        public int Height {
            get {
                return this.bounds.Height;
            }
            set {
                if(this.bounds.Height!=value) {
                    this.bounds.Height = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        public int Id {
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }
        public ContentLayout.ContentLayoutItemCollection Items {
            get {
                // The owner-aware collection is chosen only if owner is already set at the first
                // read; a later change to owner does not replace the collection.
                if(this.items==null) {
                    if(this.owner!=null) {
                        this.items = new ContentLayout.ContentLayoutItemCollection(this.owner,this);
                    } else {
                        this.items = new ContentLayout.ContentLayoutItemCollection(this);
                    }
                }
                return this.items;
            }
        }
        [DefaultValue(0)]
        public int Left {
            get {
                return this.bounds.X;
            }
            set {
                if(this.bounds.X!=value) {
                    this.bounds.X = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(typeof(Point),"0, 0")]
        public Point Location {
            get {
                return this.bounds.Location;
            }
            set {
                if(this.bounds.Location!=value) {
                    this.bounds.Location = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(typeof(Padding),"0, 0, 0, 0")]
        public Padding Margin {
            get {
                return this.margin;
            }
            set {
                if(this.margin!=value) {
                    this.margin = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(typeof(Size),"0, 0")]
        public Size MaximumSize {
            get {
                return this.maximumSize;
            }
            set {
                if(this.maximumSize!=value) {
                    this.maximumSize = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(typeof(Size),"0, 0")]
        public Size MinimumSize {
            get {
                return this.minimumSize;
            }
            set {
                if(this.minimumSize!=value) {
                    this.minimumSize = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [Browsable(false)]
        [DefaultValue(null)]
        public string Name {
            get {
                return this.name;
            }
        }
        [Browsable(false)]
        public ContentLayout Owner {
            get {
                return this.owner;
            }
        }
        [DefaultValue(typeof(Padding),"0, 0, 0, 0")]
        public Padding Padding {
            get {
                return this.padding;
            }
            set {
                if(this.padding!=value) {
                    this.padding = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [Browsable(false)]
        public ContentLayoutItem Parent {
            get {
                return this.parent;
            }
        }
        [DefaultValue(typeof(Size),"0, 0")]
        public Size Size {
            get {
                return this.bounds.Size;
            }
            set {
                if(this.bounds.Size!=value) {
                    this.bounds.Size = value;
                    // Unlike the other setters, this calls Update for any visible item, even when
                    // the new size is zero or negative.
                    if(this.visible) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(ContentLayoutItemState.None)]
        public ContentLayoutItemState State {
            get {
                return this.state;
            }
            set {
                // Changes are ignored while the type is Static, so Type must be set first when
                // building an item that carries state.
                if((this.state!=value)&&(this.type!=ContentLayoutItemType.Static)) {
                    this.state = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(0)]
        public int TabOrder {
            get {
                return this.tabOrder;
            }
            set {
                if(this.tabOrder!=value) {
                    this.tabOrder = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(false)]
        public bool ToolTip {
            get {
                return this.toolTip;
            }
            set {
                // Neither ToolTip nor ToolTipText calls Update.
                if(this.toolTip!=value) {
                    this.toolTip = value;
                }
            }
        }
        [DefaultValue(null)]
        public string ToolTipText {
            get {
                return this.toolTipText;
            }
            set {
                if(this.toolTipText!=value) {
                    this.toolTipText = value;
                }
            }
        }
        [DefaultValue(0)]
        public int Top {
            get {
                return this.bounds.Y;
            }
            set {
                if(this.bounds.Y!=value) {
                    this.bounds.Y = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(ContentLayoutItemType.Static)]
        public ContentLayoutItemType Type {
            get {
                return this.type;
            }
            set {
                if(this.type!=value) {
                    this.type = value;
                    // Making an item Static drops any state it held, which keeps state at None for
                    // static items.
                    if(value==ContentLayoutItemType.Static) {
                        this.state = ContentLayoutItemState.None;
                    }
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(true)]
        public bool Visible {
            get {
                return this.visible;
            }
            set {
                if(this.visible!=value) {
                    this.visible = value;
                    // There is no visibility test here, so both hiding and showing call Update
                    // when the bounds have positive size.
                    if((!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        [DefaultValue(0)]
        public int Width {
            get {
                return this.bounds.Width;
            }
            set {
                if(this.bounds.Width!=value) {
                    this.bounds.Width = value;
                    if(this.visible&&(!this.bounds.IsEmpty)&&(this.bounds.Width>0)&&(this.bounds.Height>0)) {
                        this.Update();
                    }
                }
            }
        }
        #endregion
        #region methods
        /// <summary>
        /// Adds each ancestor's position recursively, because bounds is relative to the parent.
        /// Example: a root at (5,5), its child at (10,20) and a grandchild at (3,4) give the
        /// grandchild an absolute location of (18,29); the size is unchanged.
        /// </summary>
        public Rectangle GetBounds() {
            if(this.parent!=null) {
                Rectangle bounds = this.bounds;
                bounds.Offset(this.parent.GetBounds().Location);
                return bounds;
            } else {
                return this.bounds;
            }
        }
        /// <summary>
        /// The offset is added after the parent-chain conversion, so a zero offset gives the same
        /// result as GetBounds().
        /// </summary>
        public Rectangle GetBounds(Point offset) {
            return this.GetBounds(offset.X,offset.Y);
        }
        public Rectangle GetBounds(int offsetX,int offsetY) {
            Rectangle bounds = this.bounds;
            if(this.parent!=null) {
                bounds.Offset(this.parent.GetBounds().Location);
            }
            if((offsetX!=0)||(offsetY!=0)) {
                bounds.Offset(offsetX,offsetY);
            }
            return bounds;
        }
        /// <summary>
        /// Clips only horizontally, against the parent's own clipped rectangle, so clipping
        /// accumulates up the chain and heights are never reduced. Example: with the parent clipped
        /// to (0,0,100,50), a child at relative (90,0,30,10) has a right edge of 120, which exceeds
        /// 100, so its width becomes 10. A child at x -5 with width 20 becomes x 0, width 15. A
        /// child wholly outside the parent ends with zero or negative width.
        /// </summary>
        public Rectangle GetClippedBounds() {
            if(this.parent!=null) {
                Rectangle bounds = this.bounds;
                Rectangle parentBounds = this.parent.GetClippedBounds();
                bounds.Offset(parentBounds.Location);
                if(bounds.Right>parentBounds.Right) {
                    bounds.Width-=bounds.Right-parentBounds.Right;
                }
                if(bounds.X<parentBounds.X) {
                    bounds.Width-=parentBounds.X-bounds.X;
                    bounds.X = parentBounds.X;
                }
                return bounds;
            } else {
                return this.bounds;
            }
        }
        public Rectangle GetClippedBounds(Point offset) {
            return this.GetClippedBounds(offset.X,offset.Y);
        }
        /// <summary>
        /// Applies the same clipping as the parameterless form, then moves the already clipped
        /// rectangle by the offset without clipping it again.
        /// </summary>
        public Rectangle GetClippedBounds(int offsetX,int offsetY) {
            Rectangle bounds = this.bounds;
            if(this.parent!=null) {
                Rectangle parentBounds = this.parent.GetClippedBounds();
                bounds.Offset(parentBounds.Location);
                if(bounds.Right>parentBounds.Right) {
                    bounds.Width-=bounds.Right-parentBounds.Right;
                }
                if(bounds.X<parentBounds.X) {
                    bounds.Width-=parentBounds.X-bounds.X;
                    bounds.X = parentBounds.X;
                }
            }
            if((offsetX!=0)||(offsetY!=0)) {
                bounds.Offset(offsetX,offsetY);
            }
            return bounds;
        }
        /// <summary>
        /// Returns false as soon as any ancestor has Visible false; the item's own flag is not
        /// checked.
        /// </summary>
        public bool IsParentVisible() {
            if(this.parent!=null) {
                if(!this.parent.Visible) {
                    return false;
                } else {
                    return this.parent.IsParentVisible();
                }
            } else {
                return true;
            }
        }
        /// <summary>
        /// Returns true when the item is shown but its clipped width differs from its full width,
        /// or when either rectangle has a zero or negative dimension, which includes items clipped
        /// away completely. A fully shown, unclipped item returns false. skipVisible bypasses the
        /// checks on the item's own visibility and its ancestors'.
        /// </summary>
        public bool IsPartiallyVisible(bool skipVisible=false) {
            if(skipVisible||(this.visible&&this.IsParentVisible())) {
                Rectangle bounds = this.GetBounds();
                Rectangle clippedBounds = this.GetClippedBounds();
                if((bounds.Width>0)&&(bounds.Height>0)&&(clippedBounds.Width>0)&&(clippedBounds.Height>0)) {
                    if(bounds.Size!=clippedBounds.Size) {
                        return true;
                    }
                } else {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks the item's own flag, then the parent's flag, then every higher ancestor through
        /// IsParentVisible, so any hidden ancestor makes the result false.
        /// </summary>
        public bool IsVisible() {
            if(!this.visible) {
                return false;
            }
            if(this.parent!=null) {
                if(!this.parent.Visible) {
                    return false;
                } else {
                    return this.parent.IsParentVisible();
                }
            } else {
                return true;
            }
        }
        /// <summary>
        /// Coordinates are in the same space as the root item's Bounds, because each candidate is
        /// tested with GetBounds, which adds the positions of all ancestors.
        /// </summary>
        internal ContentLayoutItem HitTest(Point location) {
            return this.HitTest(location.X,location.Y,0,0);
        }
        internal ContentLayoutItem HitTest(Point location,Point offset) {
            return this.HitTest(location.X,location.Y,offset.X,offset.Y);
        }
        internal ContentLayoutItem HitTest(int x,int y) {
            return this.HitTest(x,y,0,0);
        }
        /// <summary>
        /// Searches this item's children, not the item itself, and returns null when this item has
        /// no positive size. Children are tried in collection order. A child containing the point
        /// is searched first, and is taken itself only if no descendant matched and it is
        /// non-static or has ToolTip set. hit carries over between iterations: a later matching
        /// child without children keeps an earlier hit, while a later matching child with children
        /// replaces it with its recursive result.
        /// </summary>
        internal ContentLayoutItem HitTest(int x,int y,int offsetX,int offsetY) {
            ContentLayoutItem hit = null;
            if((!this.Size.IsEmpty)&&(this.Width>0)&&(this.Height>0)) {
                foreach(ContentLayoutItem item in this.Items) {
                    if(!item.Visible) {
                        continue;
                    }
                    if(item.Size.IsEmpty||(item.Width<=0)||(item.Height<=0)) {
                        continue;
                    }
                    // The offset shifts each child's absolute rectangle before the containment
                    // test, and the same offset is passed down to the recursive search.
                    if(offsetX!=0||offsetY!=0) {
                        Rectangle itemBounds = item.GetBounds();
                        itemBounds.Offset(offsetX,offsetY);
                        if(!itemBounds.Contains(x,y)) {
                            continue;
                        }
                    } else {
                        if(!item.GetBounds().Contains(x,y)) {
                            continue;
                        }
                    }
                    if(item.Items.Count>0) {
                        hit = item.HitTest(x,y,offsetX,offsetY);
                    }
                    if(hit==null) {
                        if((item.Type!=ContentLayoutItemType.Static)||item.ToolTip) {
                            hit = item;
                        }
                    }
                }
            }
            return hit;
        }
        /// <summary>
        /// Leaves originalBounds unchanged, so centering in UpdateLayout still measures from the
        /// earlier baseline.
        /// </summary>
        public void SetBounds(Rectangle bounds) {
            this.Bounds = bounds;
        }
        public void SetBounds(Rectangle bounds,bool updateOrigin) {
            // With updateOrigin true the new rectangle also becomes the baseline that UpdateLayout
            // centers unanchored children against.
            if(updateOrigin) {
                this.originalBounds = bounds;
            }
            this.Bounds = bounds;
        }
        /// <summary>
        /// Empty here. Every property setter that passes its visibility and size guard calls it,
        /// and UpdateLayout reaches it only through the Left and Top setters for centered children.
        /// </summary>
        protected virtual void Update() {
        }
        /// <summary>
        /// Lays out the children again at the current size, so widthDiff and heightDiff are zero
        /// and only docking, fill and centering rules can move anything.
        /// </summary>
        internal void UpdateLayout() {
            this.UpdateLayout(this.Size);
        }
        internal void UpdateLayout(Size newSize) {
            this.UpdateLayout(newSize.Width,newSize.Height);
        }
        /// <summary>
        /// Sizes and places each child for a parent size of newWidth by newHeight, recursing into
        /// each child before this item's own size is replaced at the end. widthDiff and heightDiff
        /// compare against the current size and drive anchored stretching or moving, while
        /// originalWidthDiff and originalHeightDiff compare against originalBounds and drive
        /// centering. left, right, top and bottom start at the padding and grow as docked children
        /// take space from each edge, so collection order decides which dock claims an edge first.
        /// </summary>
        internal void UpdateLayout(int newWidth,int newHeight) {
            Size currentSize = this.Size;
            int widthDiff = newWidth-currentSize.Width;
            int heightDiff = newHeight-currentSize.Height;
            int originalWidthDiff = newWidth-this.originalBounds.Size.Width;
            int originalHeightDiff = newHeight-this.originalBounds.Size.Height;
            int left = this.padding.Left;
            int right = this.padding.Right;
            int top = this.padding.Top;
            int bottom = this.padding.Bottom;
            int x,y,width,height;
            // Fill children are deferred until all edge docks have claimed their space.
            List<ContentLayoutItem> dockFill = new List<ContentLayoutItem>();
            foreach(ContentLayoutItem item in this.Items) {
                x = item.Left;
                y = item.Top;
                width = item.Width;
                height = item.Height;
                if(item.dock!=DockStyle.None) {
                    // Hidden docked children are skipped and take no space, but hidden non-docked
                    // children are still laid out.
                    if(!item.Visible) {
                        continue;
                    }
                    switch(item.Dock) {
                        // Example: for a size of 200 by 100 with padding 5 on every side, a Left
                        // dock 30 wide gets x 5, y 5 and height 90, and left becomes 35. A Top
                        // dock 20 high that follows gets x 35, y 5 and width 200-(35+5)=160, and
                        // top becomes 25.
                        case DockStyle.Left:
                            x = left;
                            y = top;
                            height = newHeight-(top+bottom);
                            left+=width;
                            break;
                        case DockStyle.Right:
                            // Right docks stack inward from the right edge, each placed to the
                            // left of the width already claimed.
                            x = newWidth-(width+right);
                            y = top;
                            height = newHeight-(top+bottom);
                            right+=width;
                            break;
                        case DockStyle.Top:
                            x = left;
                            y = top;
                            width = newWidth-(left+right);
                            top+=height;
                            break;
                        case DockStyle.Bottom:
                            x = left;
                            y = newHeight-(height+bottom);
                            width = newWidth-(left+right);
                            bottom+=height;
                            break;
                        case DockStyle.Fill:
                            // continue skips the layout call below, because fill items are placed
                            // in the second pass.
                            dockFill.Add(item);
                            continue;
                    }
                } else if(item.anchor==AnchorStyles.None) {
                    // With no anchor, the child keeps its original offset plus half of how much
                    // this item has grown since originalBounds, which centers it. Example: with an
                    // originalBounds width of 100, a newWidth of 160 and a child original Left of
                    // 40, x becomes 40+60/2=70. The child's size and its own children are not laid
                    // out again, and assigning through Left and Top can call Update.
                    x = item.originalBounds.Left+originalWidthDiff/2;
                    y = item.originalBounds.Top+originalHeightDiff/2;
                    item.Left = x;
                    item.Top = y;
                    continue;
                } else {
                    bool skipHeightDiff = false;
                    bool skipWidthDiff = false;
                    // Anchored only vertically: x is centered as above and horizontal growth is
                    // ignored. The else branch does the same for y when the item is anchored only
                    // horizontally. Both axes cannot be unanchored here, because AnchorStyles.None
                    // was handled above.
                    if((item.anchor&(AnchorStyles.Left|AnchorStyles.Right))==AnchorStyles.None) {
                        x = item.originalBounds.Left+originalWidthDiff/2;
                        skipWidthDiff = true;
                    } else if((item.anchor&(AnchorStyles.Top|AnchorStyles.Bottom))==AnchorStyles.None) {
                        y = item.originalBounds.Top+originalHeightDiff/2;
                        skipHeightDiff = true;
                    }
                    // Right without Left moves the child by the size change, while Right with Left
                    // stretches it. Example: a widthDiff of 60 moves a Top|Right child 60 to the
                    // right, or widens a Left|Right child by 60. Bottom is handled the same way
                    // below.
                    if(!skipWidthDiff&&((item.anchor&AnchorStyles.Right)!=AnchorStyles.None)) {
                        if((item.anchor&AnchorStyles.Left)==AnchorStyles.None) {
                            x+=widthDiff;
                        } else {
                            width+=widthDiff;
                        }
                    }
                    if(!skipHeightDiff&&((item.anchor&AnchorStyles.Bottom)!=AnchorStyles.None)) {
                        if((item.anchor&AnchorStyles.Top)==AnchorStyles.None) {
                            y+=heightDiff;
                        } else {
                            height+=heightDiff;
                        }
                    }
                }
                // The recursion reads the child's old size for its own diffs before replacing it;
                // the position is then written straight to the fields, so no Update is called.
                item.UpdateLayout(new Size(width,height));
                item.bounds.X = x;
                item.bounds.Y = y;
            }
            if(dockFill.Count>0) {
                // Fill children split the remaining width equally, side by side, and each takes
                // the full remaining height. Integer division drops the remainder, so 161 pixels
                // shared by two gives 80 each, with one pixel unused.
                int fillWidth = (newWidth-(left+right))/dockFill.Count;
                for(int i = 0;i<dockFill.Count;i++) {
                    ContentLayoutItem item = dockFill[i];
                    if(!item.Visible) {
                        continue;
                    }
                    x = item.Left;
                    y = item.Top;
                    width = item.Width;
                    height = item.Height;
                    if(item.Dock==DockStyle.Fill) {
                        x = left+fillWidth*i;
                        y = top;
                        width = fillWidth;
                        height = newHeight-(top+bottom);
                    }
                    item.UpdateLayout(new Size(width,height));
                    item.bounds.X = x;
                    item.bounds.Y = y;
                }
            }
            // Written last and straight to the field, so the diffs above used the old size and no
            // Update is called.
            this.bounds.Size = new Size(newWidth,newHeight);
        }
        public override string ToString() {
            // The parent's name is included only when a parent is set.
            if(this.parent!=null) {
                return string.Concat("ContentLayoutItem, Name: '",this.name,"', Parent: '",this.parent.Name,"', Bounds: ",this.bounds.ToString());
            } else {
                return string.Concat("ContentLayoutItem, Name: '",this.name,"', Bounds: ",this.bounds.ToString());
            }
        }
        #endregion
    }
}
