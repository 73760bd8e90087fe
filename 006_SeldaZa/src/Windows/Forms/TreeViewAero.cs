/*
 * Extends the WinForms tree view with the Explorer visual theme, double buffering, a hand cursor
 * over node images and labels, and indent and row-height defaults that follow the image list and
 * font until set explicitly. Nodes with empty text act as blank spacers: they are not drawn,
 * cannot be selected or checked, and raise no hover or click events. A rubber-band rectangle
 * selection is built from shared state (mouseCaptured, mouseSelection, the auto-scroll timer).
 * Mouse down on empty space starts it, mouse moves and timer ticks resize it and scroll the view,
 * and mouse up, leaving, focus loss, Escape or a capture loss end it. WndProc passes reflected
 * notifications to CustomDraw, which skips blank rows at item pre-paint and calls OnPaint after
 * the control paints, so the rectangle is drawn over the tree.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using SeldaZa.Utils;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Shows the stock TreeView icon for this control in the designer toolbox.
    /// </summary>
    [ToolboxBitmap(typeof(TreeView)), ]
    public class TreeViewAero : TreeView
    {
        #region Variables
        /// <summary>
        /// -1 means automatic: base.Indent is 16 without an ImageList and 10 with one. Any other
        /// value is an explicit indent, with 0 to 4 raised to 5 by the Indent setter.
        /// </summary>
        int indent = -1;
        /// <summary>
        /// -1 means automatic: base.ItemHeight tracks FontHeight + 8 and is refreshed by
        /// OnFontChanged. Any other value is an explicit height.
        /// </summary>
        int itemHeight = -1;
        /// <summary>
        /// When true, any node whose Text is null or empty is skipped in drawing and blocked from
        /// selection, checking, hover and click handling.
        /// </summary>
        bool hideEmptyNode = true;
        /// <summary>
        /// Read by CreateParams to add TVS_NOHSCROLL and by HScroll to stop horizontal auto-scroll
        /// during a drag.
        /// </summary>
        bool hideHScrollBar;
        bool multiselect;
        /// <summary>
        /// Gates the rectangle drag-selection paths: the WM_LBUTTONDOWN interception, rectangle
        /// painting, capture recovery, and cancelling on Escape, leave or focus loss.
        /// </summary>
        readonly bool multiselectFake;
        /// <summary>
        /// Node currently showing the hand cursor. ResetMouseEvents invalidates its bounds and
        /// restores previousCursor when it is replaced or the pointer leaves it.
        /// </summary>
        TreeNode prevHotTrackedNode;
        Rectangle displayRect = Rectangle.Empty;
        /// <summary>
        /// Cursor saved just before switching to Cursors.Hand, restored by ResetMouseEvents.
        /// </summary>
        Cursor previousCursor;
        /// <summary>
        /// Active rubber-band rectangle in content coordinates. It is null when no drag is in
        /// progress: created by MouseSelectionRectangleStart and cleared by MouseSelectionStop.
        /// </summary>
        MouseSelection mouseSelection;
        /// <summary>
        /// Backing field for the lazily created auto-scroll timer. Callers that only stop the timer
        /// test it for null so they do not create a timer just to stop it.
        /// </summary>
        Timer mouseSelectionScrollTimer;
        /// <summary>
        /// True from MouseSelectionRectangleStart until the drag ends. While set, OnMouseMove
        /// resizes the rectangle instead of hot-tracking nodes.
        /// </summary>
        bool mouseCaptured;
        /// <summary>
        /// Set just before OnMouseCaptureChanged takes capture back. The next capture-change
        /// notification is then ignored once instead of being treated as a new capture loss.
        /// </summary>
        bool mouseCaptureOverride;
        /// <summary>
        /// Node under the pointer at the last left mouse down (null on empty space). Capture is
        /// only reclaimed while this is non-null.
        /// </summary>
        TreeNode nodeMouseDown;
        /// <summary>
        /// System drag threshold. The rectangle is not drawn, and does not scroll the view, until
        /// it is wider or taller than this size.
        /// </summary>
        Size clickSize;
        #endregion

        #region Constructors
        /// <summary>
        /// Writes base.Indent and base.ItemHeight directly so the indent and itemHeight fields stay
        /// -1, which is automatic mode. For example, a 15-pixel font gives rows 23 pixels high. The
        /// other settings match the DefaultValue attributes on the redeclared properties, so the
        /// designer does not serialize them unless they are changed.
        /// </summary>
        public TreeViewAero()
        {
            base.Indent = 16;
            base.ItemHeight = this.FontHeight + 8;
            this.FullRowSelect = true;
            this.HideSelection = false;
            this.HotTracking = true;
            this.ShowLines = false;
            this.clickSize = SystemInformation.DragSize;

            if (!this.DesignMode)
            {
                GlobalCursorFixer.FixHandCursor();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Redeclared so that setting check boxes re-applies the automatic indent: 16 without an
        /// ImageList, 10 with one. This happens only while indent is -1; an explicit indent is
        /// untouched.
        /// </summary>
        public new bool CheckBoxes
        {
            get { return base.CheckBoxes; }
            set
            {
                base.CheckBoxes = value;
                if (this.indent == -1) base.Indent = (this.ImageList == null) ? 16 : 10;
            }
        }

        /// <summary>
        /// In automatic mode, assigning an image list narrows base.Indent to 10 and clearing it
        /// restores 16. An explicit indent is left alone.
        /// </summary>
        public new ImageList ImageList
        {
            get { return base.ImageList; }
            set
            {
                base.ImageList = value;
                if (this.indent == -1) base.Indent = (value == null) ? 16 : 10;
            }
        }

        /// <summary>
        /// The getter returns base.Indent only for an explicit indent. In automatic mode it
        /// recomputes 16 or 10 from ImageList, so it reports the automatic value even if
        /// base.Indent differs.
        /// </summary>
        public new int Indent
        {
            get
            {
                if (this.indent != -1) return base.Indent;
                return (this.ImageList == null) ? 16 : 10;
            }
            set
            {
                // The comparison uses the raw value before clamping. Setting 3 twice compares 3
                // with the stored 5 and applies 5 again.
                if (value != this.indent)
                {
                    // Very small indents are raised to 5. For example, Indent = 2 gives
                    // base.Indent 5 and a stored indent of 5. -1 is not in this range and passes
                    // through as the automatic marker.
                    if (value >= 0 && value < 5) value = 5;
                    if (this.ImageList == null)
                    {
                        base.Indent = (value == -1) ? 16 : value;
                    }
                    else
                    {
                        base.Indent = (value == -1) ? 10 : value;

                    }
                    // Stores the clamped value, or -1 for automatic, which ShouldSerializeIndent
                    // and the CheckBoxes and ImageList setters read.
                    this.indent = value;
                }
            }
        }

        /// <summary>
        /// The getter returns base.ItemHeight only for an explicit height. Otherwise it recomputes
        /// FontHeight + 8: a 13-pixel font reports 21.
        /// </summary>
        public new int ItemHeight
        {
            get
            {
                if (itemHeight != -1) return base.ItemHeight;
                return this.FontHeight + 8;
            }

            set
            {
                if (value != this.itemHeight)
                {
                    // -1 returns to automatic mode and immediately applies the font-based height.
                    // Any other value goes to the base property unchanged.
                    base.ItemHeight = (value == -1) ? this.FontHeight + 8 : value;
                    this.itemHeight = value;
                }
            }
        }

        /// <summary>
        /// Redeclared only to attach a DefaultValue that matches the constructor, so the designer
        /// omits it when unchanged. Reads and writes go straight to the base property.
        /// </summary>
        [DefaultValue(true)]
        public new bool FullRowSelect
        {
            get { return base.FullRowSelect; }
            set { base.FullRowSelect = value; }
        }

        /// <summary>
        /// UpdateStyles makes the control re-read CreateParams, where TVS_NOHSCROLL is added.
        /// Without a handle, the style is picked up when the handle is created.
        /// </summary>
        [DefaultValue(false)]
        public bool HideHorizontalScrollBar
        {
            get { return this.hideHScrollBar; }
            set
            {
                if (this.hideHScrollBar != value)
                {
                    this.hideHScrollBar = value;
                    if (this.Scrollable && this.IsHandleCreated) this.UpdateStyles();
                }
            }
        }

        [DefaultValue(false)]
        public new bool HideSelection
        {
            get { return base.HideSelection; }
            set { base.HideSelection = value; }
        }

        [DefaultValue(true)]
        public new bool HotTracking
        {
            get { return base.HotTracking; }
            set { base.HotTracking = value; }
        }

        /// <summary>
        /// An in-progress drag is closed first, so no rectangle stays open across the mode switch.
        /// The native TVS_EX_MULTISELECT bit is applied now if a handle exists, otherwise by
        /// OnHandleCreated.
        /// </summary>
        [DefaultValue(false)]
        public bool Multiselect
        {
            get { return this.multiselect; }
            set
            {
                if (this.multiselect != value)
                {
                    if (mouseCaptured)
                    {
                        this.mouseCaptured = false;
                        this.MouseSelectionRectangleEnd();
                    }
                    this.multiselect = value;
                    if (IsHandleCreated) this.ApplyTreeViewMultiselect(value);
                }
            }
        }

        [DefaultValue(false)]
        public new bool ShowLines
        {
            get { return base.ShowLines; }
            set { base.ShowLines = value; }
        }

        /// <summary>
        /// Horizontal auto-scroll during a drag is allowed only when the bar is not hidden and the
        /// control is Scrollable.
        /// </summary>
        bool HScroll => (!this.hideHScrollBar && this.Scrollable);

        bool VScroll => (this.Scrollable);

        /// <summary>
        /// Uses the ScrollableControl convention of negative offsets. The horizontal native
        /// position is taken as pixels; the vertical position counts rows and is multiplied by
        /// ItemHeight. For example, vertical position 3 with 24-pixel rows gives Y = -72.
        /// </summary>
        Point AutoScrollPosition
        {
            get
            {
                var x = this.GetScrollPosition(0);
                var y = this.GetScrollPosition(1) * this.ItemHeight;
                return new Point(-x, -y);
            }
            set
            {
                // The setter takes positive offsets and does nothing before the native window
                // exists. Negative values clamp to 0, and Y is converted back to rows by integer
                // division, so 80 with 24-pixel rows becomes row 3. Bar index 0 is horizontal and
                // 1 is vertical.
                if (this.Created)
                {
                    this.SetScrollPosition(0, (value.X < 0) ? 0 : value.X);
                    this.SetScrollPosition(1, (value.Y < 0) ? 0 : value.Y / this.ItemHeight);
                }
            }
        }

        /// <summary>
        /// Created on first access with a 40 ms interval. Each tick re-runs the resize with the
        /// current pointer position, so the view keeps scrolling while the pointer is held still
        /// outside the control.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ]
        Timer MouseSelectionAutoScrollTimer
        {
            get
            {
                if (mouseSelectionScrollTimer == null)
                {
                    mouseSelectionScrollTimer = new Timer()
                    {
                        Interval = 40
                    };
                    mouseSelectionScrollTimer.Tick += MouseSelectionAutoScrollTimerHandler;
                }
                return mouseSelectionScrollTimer;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// TVS_NONEVENHEIGHT lets the native control keep odd row heights such as FontHeight + 8
        /// with an odd font height. TVS_NOHSCROLL is added only when the horizontal bar is hidden.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var result = base.CreateParams;
                result.Style |= NativeMethods.TVS_NONEVENHEIGHT;
                if (this.hideHScrollBar) result.Style |= NativeMethods.TVS_NOHSCROLL;
                return result;
            }
        }

        /// <summary>
        /// Theme, extended styles and multiselect live on the native window, so they are applied
        /// again each time a handle is created. The base call comes first so that Handle is valid.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ApplyTreeViewThemeStyles();
            if (multiselect) this.ApplyTreeViewMultiselect(true);
        }

        /// <summary>
        /// In automatic mode the row height follows the new font; an explicit height is kept.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (this.itemHeight == -1) base.ItemHeight = this.FontHeight + 8;
        }

        /// <summary>
        /// Blank nodes are never selected, and BeforeSelect handlers never see them. With the
        /// keyboard, the search moves on in the direction of travel, judged by comparing row tops
        /// with the current selection, to the nearest visible node that has text. For example, with
        /// row 2 selected, Down targets blank row 3, so row 4 is selected. If no such node exists,
        /// the selection stays.
        /// </summary>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            if (hideEmptyNode && string.IsNullOrEmpty(e.Node.Text))
            {

                e.Cancel = true;
                if (e.Action == TreeViewAction.ByKeyboard)
                {

                    TreeNode node;

                    // With no current selection the search goes forward.
                    if (SelectedNode != null && e.Node.Bounds.Top < SelectedNode.Bounds.Top)
                    {
                        node = e.Node.PrevVisibleNode;
                        while (node != null)
                        {
                            if (!string.IsNullOrEmpty(node.Text))
                                break;
                            node = node.PrevVisibleNode;
                        }
                    }
                    else if (SelectedNode == null || e.Node.Bounds.Top > SelectedNode.Bounds.Top)
                    {
                        node = e.Node.NextVisibleNode;
                        while (node != null)
                        {
                            if (!string.IsNullOrEmpty(node.Text))
                                break;
                            node = node.NextVisibleNode;
                        }
                    }
                    else
                    {
                        return;
                    }
                    System.Console.WriteLine(node);
                    if (node != null)
                        SelectedNode = node;


                }
                return;

            }

            base.OnBeforeSelect(e);
        }

        /// <summary>
        /// Blank nodes cannot be checked, and BeforeCheck handlers are not called for them.
        /// </summary>
        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            if (hideEmptyNode && string.IsNullOrEmpty(e.Node.Text))
            {
                e.Cancel = true;
            }
            else
            {
                base.OnBeforeCheck(e);
            }
        }

        /// <summary>
        /// No hover events for blank nodes, or while a drag rectangle is open.
        /// </summary>
        protected override void OnNodeMouseHover(TreeNodeMouseHoverEventArgs e)
        {
            if (hideEmptyNode && string.IsNullOrEmpty(e.Node.Text))
                return;

            if (multiselectFake && mouseCaptured)
                return;

            base.OnNodeMouseHover(e);
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            if (hideEmptyNode && string.IsNullOrEmpty(e.Node.Text))
                return;
            base.OnNodeMouseClick(e);
        }

        protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e)
        {
            if (hideEmptyNode && string.IsNullOrEmpty(e.Node.Text))
                return;

            base.OnNodeMouseDoubleClick(e);
        }

        /// <summary>
        /// MouseEnter has no pointer location, so the screen cursor position is converted to client
        /// coordinates to set the hand cursor at once.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            var point = Cursor.Position;

            ShowClickableContent(this.PointToClient(point));
        }

        /// <summary>
        /// Restores the cursor and repaints the last hot node once the pointer leaves the control.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            ResetMouseEvents();
        }

        /// <summary>
        /// Without an active drag the pointer drives hot-tracking. During a drag it resizes the
        /// rectangle instead.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!mouseCaptured)
            {
                this.ShowClickableContent(e.Location);
            }
            else if (multiselect || multiselectFake)
            {
                this.MouseSelectionRectangleResize(e.Location);
            }

        }

        /// <summary>
        /// Called from CustomDraw at the post-paint stage with a Graphics built on the control's
        /// DC. base.OnPaint is not called, so this override raises no Paint event; it only draws
        /// the open rectangle.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (multiselectFake && mouseCaptured)
                this.MouseSelectionRectangleDraw(e);
        }

        /// <summary>
        /// Reached only in owner-draw modes. Blank nodes are left undrawn; every other node is
        /// drawn by the system through DrawDefault.
        /// </summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Node.Text))
                return;

            e.DrawDefault = true;
            base.OnDrawNode(e);
        }

        /// <summary>
        /// The base handler runs first, so MouseDown subscribers see the click before any drag
        /// starts.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (multiselect || multiselectFake)
                this.mouseDown_Selection(e);
        }

        /// <summary>
        /// The rectangle is ended before mouseCaptured is cleared. The flag is only cleared when a
        /// drag or capture was in progress.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (mouseCaptured)
            {
                if (multiselect || multiselectFake) this.MouseSelectionRectangleEnd();
                mouseCaptured = false;
            }
        }
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the test passes whenever the pointer is over a
        /// node's image or its label. Only a new node with text changes the cursor. The result is
        /// true over an image or label even for a blank or unchanged node, and false elsewhere
        /// after the hot node is reset.
        /// </summary>
        bool ShowClickableContent(Point location)
        {
            TreeViewHitTestInfo hitTestInfo = this.HitTest(location);
            if (hitTestInfo.Location != TreeViewHitTestLocations.None &&
                (hitTestInfo.Location & TreeViewHitTestLocations.Image) != 0 ||
                (hitTestInfo.Location & TreeViewHitTestLocations.Label) != 0)
            {
                if (hitTestInfo.Node != prevHotTrackedNode && !string.IsNullOrEmpty(hitTestInfo.Node.Text))
                {
                    ResetMouseEvents();
                    prevHotTrackedNode = hitTestInfo.Node;
                    // Skipping this when the cursor is already Hand keeps previousCursor from
                    // being overwritten with Hand, which would leave the hand showing after reset.
                    if (Cursor != Cursors.Hand)
                    {

                        previousCursor = this.Cursor;
                        this.Cursor = Cursors.Hand;
                    }
                }
                return true;

            }

            ResetMouseEvents();
            return false;


        }

        /// <summary>
        /// Invalidates the old hot node so its hot-track highlight is repainted, then restores the
        /// saved cursor. Does nothing, and leaves the cursor alone, when no node is hot.
        /// </summary>
        protected void ResetMouseEvents()
        {
            if (prevHotTrackedNode != null)
            {
                Invalidate(prevHotTrackedNode.Bounds);
                prevHotTrackedNode = null;
                if (this.Cursor != previousCursor)
                {

                    this.Cursor = previousCursor;
                }

            }
        }

        /// <summary>
        /// Cancels an open drag when focus moves to another control. mouseCaptured is cleared
        /// before Capture is released, so OnMouseCaptureChanged does not treat the release as a
        /// lost drag and synthesize a mouse up.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (multiselectFake && mouseCaptured)
            {
                mouseCaptured = false;
                MouseSelectionRectangleEnd();
                this.Capture = false;
                ResetMouseEvents();
            }

        }

        /// <summary>
        /// Same cancellation as OnLeave, for focus lost to another window or application.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (multiselectFake && mouseCaptured)
            {
                mouseCaptured = false;
                MouseSelectionRectangleEnd();
                this.Capture = false;
                ResetMouseEvents();
            }
        }

        /// <summary>
        /// Escape, Alt and Apps cancel an open drag. keyData must equal the key exactly, so
        /// combinations with other modifiers do not match. The key is always passed on to the base
        /// handler afterwards.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (multiselectFake && mouseCaptured)
            {
                switch (keyData)
                {
                    case Keys.Escape:
                    case Keys.Alt:
                    case Keys.Apps:
                        if (mouseCaptured)
                        {
                            mouseCaptured = false;
                            MouseSelectionRectangleEnd();
                            this.Capture = false;
                            ResetMouseEvents();
                        }
                        break;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// If capture is lost mid-drag while the left button is still down and the control has
        /// focus, capture is taken back. The flag makes the next notification be skipped once.
        /// Otherwise the base event is raised. If the drag is still marked open after that, a left
        /// MouseUp at the current pointer position is synthesized so OnMouseUp closes the
        /// rectangle.
        /// </summary>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            if (!mouseCaptureOverride)
            {
                if (nodeMouseDown != null && multiselectFake && mouseCaptured && !this.Capture && this.Focused && MouseButtons == MouseButtons.Left)
                {
                    mouseCaptureOverride = true;
                    this.Capture = true;
                    return;
                }

                else
                {
                    base.OnMouseCaptureChanged(e);
                    if (multiselectFake && mouseCaptured && !Capture)
                    {
                        var point = PointToClient(Cursor.Position);
                        OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
                    }
                }
            }

            // Reset on every path except the reclaim branch, so only one notification is skipped.
            mouseCaptureOverride = false;
        }

        /// <summary>
        /// Starts a drag only for the left button when the click hits nothing, or hits an
        /// unselected node outside its image, label, state image and plus/minus (for example, empty
        /// full-row space). Clicks on those parts, or on a selected node, are left to the tree
        /// view. Capture is taken so moves outside the client area still arrive.
        /// </summary>
        void mouseDown_Selection(MouseEventArgs e)
        {
            if (!multiselectFake)
                return;

            if (e.Button != MouseButtons.Left)
                return;

            var hitTest = HitTest(e.Location);
            nodeMouseDown = hitTest.Node;

            if (hitTest.Location == TreeViewHitTestLocations.None ||
                (!hitTest.Node.IsSelected && (hitTest.Location &
                (TreeViewHitTestLocations.Image |
                TreeViewHitTestLocations.Label |
                TreeViewHitTestLocations.StateImage |
                TreeViewHitTestLocations.PlusMinus)) == 0))
            {
                if (!this.Capture) this.Capture = true;

                MouseSelectionRectangleStart(e);
            }
        }

        /// <summary>
        /// MousePosition is in screen coordinates. After conversion it can lie outside the client
        /// area, which is what makes MouseSelectionScrollView keep scrolling.
        /// </summary>
        void MouseSelectionAutoScrollTimerHandler(object sender, EventArgs e)
        {
            this.MouseSelectionRectangleResize(this.PointToClient(Control.MousePosition));
        }

        /// <summary>
        /// Adding AutoScrollPosition, which is negative, turns the stored content coordinates into
        /// client coordinates. Nothing is drawn below the drag threshold. For rectangles larger
        /// than 2 by 2, the interior is filled with translucent HotTrack (alpha 88) and then
        /// outlined.
        /// </summary>
        void MouseSelectionRectangleDraw(PaintEventArgs e)
        {
            var bounds = mouseSelection.GetBounds(this.AutoScrollPosition);
            if (bounds != Rectangle.Empty && bounds.Size != Size.Empty)
            {
                if (bounds.Width > clickSize.Width || bounds.Height > clickSize.Height)
                {
                    var sm = e.Graphics.SmoothingMode;
                    e.Graphics.SmoothingMode = SmoothingMode.None;
                    if (bounds.Width > 2 && bounds.Height > 2)
                    {
                        bounds.Inflate(-1, -1);
                        using (Brush b = new SolidBrush(Color.FromArgb(88, SystemColors.HotTrack)))
                        {
                            e.Graphics.FillRectangle(b, bounds);
                        }
                        bounds.Inflate(1, 1);
                        // DrawRectangle covers width + 1 pixels, so shrinking by one keeps the
                        // outline inside the bounds. For a 10 by 10 rectangle at (5,5), the fill
                        // is (6,6,8,8) and the outline covers pixels 5 to 14.
                        if (bounds.Width > 1) bounds.Width -= 1;
                        if (bounds.Height > 2) bounds.Height -= 1;
                        e.Graphics.DrawRectangle(SystemPens.Highlight, bounds);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, bounds);
                    }
                    // Restores the caller's smoothing mode, changed only for the crisp one-pixel
                    // outline.
                    e.Graphics.SmoothingMode = sm;
                }
            }
        }

        /// <summary>
        /// The last drawn area is computed before mouseSelection is cleared, then invalidated so
        /// the rectangle is erased. Without a selection it only stops the timer.
        /// </summary>
        void MouseSelectionRectangleEnd()
        {
            if (mouseSelection != null && mouseSelection.Bounds != Rectangle.Empty)
            {
                var bounds = mouseSelection.GetBounds(this.AutoScrollPosition);
                MouseSelectionStop();
                this.Invalidate(bounds);
            }
            else
            {
                MouseSelectionStop();
            }
        }

        /// <summary>
        /// Stores the pointer in content coordinates: the client point plus the scroll offset. For
        /// example, a click at (10,30) with the view scrolled two 24-pixel rows starts at (10,78).
        /// The limit is the display area at the origin. The mode comes from modifiers: Ctrl
        /// inverts, Shift appends.
        /// </summary>
        void MouseSelectionRectangleStart(MouseEventArgs e)
        {
            mouseCaptured = true;
            var ap = AutoScrollPosition;
            mouseSelection = new MouseSelection(e.Location, new Point(ap.X * -1, ap.Y * -1), new Rectangle(Point.Empty, this.DisplayRectangle.Size), ModifierKeys);
        }

        /// <summary>
        /// The old bounds are taken before the end point moves, so invalidating the union repaints
        /// both the old and the new rectangle. Passing invertOffset negates the negative scroll
        /// position, which matches the conversion in MouseSelectionRectangleStart. Below the drag
        /// threshold, neither scrolling nor repainting happens.
        /// </summary>
        void MouseSelectionRectangleResize(Point location)
        {
            var ap = AutoScrollPosition;
            var bounds = mouseSelection.GetBounds(ap);
            mouseSelection.SetEndLocation(location, ap, true);

            if (bounds.Width > clickSize.Width || bounds.Height > clickSize.Height)
            {
                MouseSelectionScrollView(location);
                this.Invalidate(Rectangle.Union(bounds, mouseSelection.GetBounds(ap)));
            }
        }

        /// <summary>
        /// Works with positive scroll offsets. The client size is reduced by one so that ca.Width
        /// and ca.Height are the last visible pixel. A pointer left of the client area scrolls left
        /// by its distance past the edge, not below 0. For example, X = -15 at offset 40 gives 25.
        /// </summary>
        void MouseSelectionScrollView(Point location)
        {
            var ca = this.ClientSize;
            var area = DisplayRectangle.Size;
            var autoScrollPosition = AutoScrollPosition;
            autoScrollPosition.X *= -1;
            autoScrollPosition.Y *= -1;
            var newX = autoScrollPosition.X;
            var newY = autoScrollPosition.Y;
            ca.Width -= 1;
            ca.Height -= 1;

            if (HScroll)
            {
                if (location.X < 0)
                {
                    if (newX != 0)
                    {
                        newX = Math.Max(newX + location.X, 0);
                    }
                }
                else if (location.X > ca.Width)
                {

                        if (newX + ca.Width != area.Width)
                        {
                        // A pointer past the right edge scrolls right by its distance past the
                        // edge, capped at the display width.
                        newX = Math.Min(newX + (location.X - ca.Width), area.Width);
                    }
                }
            }

            if (VScroll)
            {
                if (location.Y < 0)
                {
                    if (newY != 0)
                    {
                        newY = Math.Max(newY + location.Y * -1, 0);
                    }
                }
                else if (location.Y > ca.Height)
                {
                    
                    if (newY + ca.Height != area.Height)
                    {
                        // Vertical offsets are pixels here, and the setter turns them into rows. A
                        // pointer 30 pixels below the bottom at offset 48 gives 78, which is row 3
                        // with 24-pixel rows.
                        newY = Math.Min(newY + (location.Y - ca.Height), area.Height);
                    }
                }
            }

            var change = false;
            var scrollH = false;
            var scrollV = false;
            if (newX != autoScrollPosition.X)
            {
                change = scrollH = true;
            }
            if (newY != autoScrollPosition.Y)
            {
                change = scrollV = true;
            }

            // The scroll position is written only when it changed, avoiding native scroll updates
            // on every mouse move.
            if (change)
            {
                AutoScrollPosition = new Point(newX, newY);
            }

            // While the pointer is outside the client area the timer runs, so scrolling continues
            // without mouse movement. It stops once the pointer is back inside.
            if (location.X < 0 || location.X > ca.Width || location.Y < 0 || location.Y > ca.Height)
            {
                if (!MouseSelectionAutoScrollTimer.Enabled) mouseSelectionScrollTimer.Start();
            }
            else
            {
                if (mouseSelectionScrollTimer != null) this.MouseSelectionAutoScrollTimer.Stop();
            }
            MouseSelectionGetItems();
        }

        /// <summary>
        /// The timer is stopped before mouseSelection is dropped, so no later tick calls the
        /// resize, which reads mouseSelection.
        /// </summary>
        void MouseSelectionStop()
        {
            if (mouseSelectionScrollTimer != null) mouseSelectionScrollTimer.Stop();
            mouseSelection = null;
        }

        void MouseSelectionGetItems()
        {

        }

        /// <summary>
        /// In drag mode, a left button down on empty space, or on an unselected node's row outside
        /// its parts, raises OnMouseDown with signed coordinates from LParam. The message then goes
        /// to DefWndProc, so base.WndProc is skipped for it.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == (int)Msgs.WM_LBUTTONDOWN)
            {
                if (multiselectFake)
                {
                    var point = this.PointToClient(Cursor.Position);
                    var hitTest = this.HitTest(point);
                    if (hitTest.Location == TreeViewHitTestLocations.None ||
                        (!hitTest.Node.IsSelected && (hitTest.Location &
                        (TreeViewHitTestLocations.Image |
                        TreeViewHitTestLocations.Label |
                        TreeViewHitTestLocations.StateImage |
                        TreeViewHitTestLocations.PlusMinus)) == 0))
                    {
                        this.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, NativeMethods.Util.SignedLOWORD(m.LParam), NativeMethods.Util.SignedHIWORD(m.LParam), 0));
                        this.DefWndProc(ref m);
                        return;
                    }
                }

            }
            else if (m.Msg == (int)Msgs.OCM_NOTIFY)
            {
                // Reflected notifications go through the base handler first, so WmNotify can
                // adjust the result it set, for custom drawing.
                base.WndProc(ref m);

                this.WmNotify(ref m);
                return;
            }
            else if (m.Msg == (int)Msgs.WM_HSCROLL)
            {
                this.WmHScroll(ref m);
                return;
            }
            else if (m.Msg == (int)Msgs.WM_VSCROLL)
            {
                this.WmVScroll(ref m);
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Passes the scroll message to the base handler.
        /// </summary>
        void WmHScroll(ref System.Windows.Forms.Message m)
        {
            var sbar = (m.LParam != IntPtr.Zero);

            base.WndProc(ref m);

        }

        void WmVScroll(ref System.Windows.Forms.Message m)
        {
            var sbar = (m.LParam != IntPtr.Zero);

            base.WndProc(ref m);
        }

        /// <summary>
        /// Casts the low word of WParam to ScrollEventType, whose values line up with the native
        /// scroll request codes. EndScroll raises no event.
        /// </summary>
        void WmOnScroll(ref System.Windows.Forms.Message m, int oldValue, int value, ScrollOrientation scrollOrientation)
        {
            var scrollCode = (ScrollEventType)(NativeMethods.Util.LOWORD(m.WParam));
            if (scrollCode != ScrollEventType.EndScroll)
            {
                var e = new ScrollEventArgs(scrollCode, oldValue, value, scrollOrientation);

                this.OnScroll(e);
            }
        }

        /// <summary>
        /// Empty hook for derived classes to override.
        /// </summary>
        protected virtual void OnScroll(ScrollEventArgs se)
        {
        }

        /// <summary>
        /// Reads the thumb position while it is being dragged. If the native call fails, the fields
        /// stay zero and 0 is returned.
        /// </summary>
        int GetScrollThumbPosition(int fnBar)
        {
            NativeMethods.SCROLLINFO si = new NativeMethods.SCROLLINFO();
            si.fMask = NativeMethods.ScrollInfoFlags.ThumbPosition;
            NativeMethods.GetScrollInfo(new HandleRef(this, this.Handle), fnBar, si);
            return si.nTrackPos;
        }

        /// <summary>
        /// Bar 0 is horizontal and 1 is vertical. Returns 0 if the native call fills nothing.
        /// </summary>
        int GetScrollPosition(int fnBar)
        {
            NativeMethods.SCROLLINFO si = new NativeMethods.SCROLLINFO();
            si.fMask = NativeMethods.ScrollInfoFlags.Position;
            NativeMethods.GetScrollInfo(new HandleRef(this, this.Handle), fnBar, si);
            return si.nPos;
        }

        void SetScrollThumbPosition(int fnBar, int position)
        {
            NativeMethods.SCROLLINFO si = new NativeMethods.SCROLLINFO();
            si.fMask = NativeMethods.ScrollInfoFlags.ThumbPosition;
            si.nTrackPos = position;
            NativeMethods.SetScrollInfo(new HandleRef(this, this.Handle), fnBar, si, true);
        }

        /// <summary>
        /// Writes the bar position and asks for the bar to be redrawn.
        /// </summary>
        void SetScrollPosition(int fnBar, int position)
        {
            NativeMethods.SCROLLINFO si = new NativeMethods.SCROLLINFO();
            si.fMask = NativeMethods.ScrollInfoFlags.Position;
            si.nPos = position;
            NativeMethods.SetScrollInfo(new HandleRef(this, this.Handle), fnBar, si, true);
        }

        /// <summary>
        /// Only NM_CUSTOMDRAW is handled. Other notification codes keep the result the base handler
        /// produced.
        /// </summary>
        void WmNotify(ref Message m)
        {
            var NMHDR = (NativeMethods.NMHDR)m.GetLParam(typeof(NativeMethods.NMHDR));
            if (NMHDR.code == -12) //NM_CUSTOMDRAW
            {
                this.CustomDraw(ref m);
                return;

            }
        }

        /// <summary>
        /// Reads the custom-draw block in place through a pointer, so the struct layouts must match
        /// the native order. At pre-paint it asks for a post-paint call. At post-paint it wraps the
        /// DC in a Graphics and calls OnPaint over the whole client area. At item pre-paint in
        /// normal draw mode, it skips default drawing for blank nodes.
        /// </summary>
        unsafe void CustomDraw(ref Message m)
        {
            var structNMTVCUSTOMDRAW = (NativeMethods.NMTVCUSTOMDRAW*)m.LParam;
            var drawStage = (NativeMethods.CustomDrawDrawStages)structNMTVCUSTOMDRAW->nmcd.dwDrawStage;
            if (drawStage == NativeMethods.CustomDrawDrawStages.PostPaint) // CDDS_POSTPAINT
            {
                using (var g = Graphics.FromHdc(structNMTVCUSTOMDRAW->nmcd.hdc))
                {

                    this.OnPaint(new PaintEventArgs(g, this.ClientRectangle));
                }

                m.Result = (IntPtr)((int)NativeMethods.CustomDrawReturnFlags.SkipPostPaint); // CDRF_SKIPPOSTPAINT
                return;

            }
            else if (drawStage == NativeMethods.CustomDrawDrawStages.PrePaint) // CDDS_PREPAINT
            {

                // The OR keeps flags already returned by the base handler, such as a request for
                // per-item notifications, on which the item stage below depends.
                m.Result = (IntPtr)((int)m.Result | (int)NativeMethods.CustomDrawReturnFlags.NotifyPostPaint); // CDRF_NOTIFYPOSTPAINT
                return;

            }
            else if (drawStage == NativeMethods.CustomDrawDrawStages.ItemPrePaint) // CDDS_ITEMPREPAINT
            {
                if (hideEmptyNode && this.DrawMode == TreeViewDrawMode.Normal)
                {
                    var node = TreeNode.FromHandle(this, structNMTVCUSTOMDRAW->nmcd.dwItemSpec);
                    // A handle with no matching node keeps the base result.
                    if (node == null)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(node.Text))
                    {
                        m.Result = (IntPtr)((int)NativeMethods.CustomDrawReturnFlags.SkipDefault); //CDRF_SKIPDEFAULT
                        return;
                    }

                }

            }
        }

        /// <summary>
        /// The Explorer theme gives the Explorer-style tree look. Double buffering and fading
        /// expand buttons are ORed onto the existing extended style so other bits are kept.
        /// </summary>
        void ApplyTreeViewThemeStyles()
        {
            var handle = this.Handle;
            NativeMethods.SetWindowTheme(handle, "Explorer", null);
            var dwExStyle = NativeMethods.TreeView_GetExtendedStyle(handle);
            dwExStyle |= NativeMethods.TVS_EX_DOUBLEBUFFER | NativeMethods.TVS_EX_FADEINOUTEXPANDOS;
            NativeMethods.TreeView_SetExtendedStyle(handle, dwExStyle, 0);
        }

        /// <summary>
        /// Reads the current extended style so the bits set by ApplyTreeViewThemeStyles survive,
        /// then changes only the TVS_EX_MULTISELECT bit.
        /// </summary>
        void ApplyTreeViewMultiselect(bool value)
        {
            var handle = this.Handle;
            var dwExStyle = NativeMethods.TreeView_GetExtendedStyle(handle);
            if (value)
            {
                dwExStyle |= NativeMethods.TVS_EX_MULTISELECT;
            }
            else
            {
                dwExStyle ^= NativeMethods.TVS_EX_MULTISELECT;
            }
            NativeMethods.TreeView_SetExtendedStyle(handle, dwExStyle, 0);
        }

        /// <summary>
        /// Found by the designer through the Reset naming pattern. It returns Indent to automatic
        /// mode.
        /// </summary>
        void ResetIndent()
        {
            this.Indent = -1;
        }

        /// <summary>
        /// The indent is written to designer code only when explicitly set.
        /// </summary>
        bool ShouldSerializeIndent()
        {
            return this.indent != -1;
        }

        /// <summary>
        /// Returns ItemHeight to the font-based automatic value.
        /// </summary>
        void ResetItemHeight()
        {
            this.ItemHeight = -1;
        }

        /// <summary>
        /// The row height is written to designer code only when explicitly set.
        /// </summary>
        bool ShouldSerializeItemHeight()
        {
            return this.itemHeight != -1;
        }

        #endregion

        /// <summary>
        /// Win32 interop: tree-view messages and styles, scroll info calls, the theme call, and the
        /// custom-draw and notification structures read in WndProc.
        /// </summary>
        static class NativeMethods
        {
            public const int TV_FIRST = 0x1100;
            public const int TVM_GETEXTENDEDSTYLE = (TV_FIRST + 45);
            public const int TVM_SETEXTENDEDSTYLE = (TV_FIRST + 44);
            public const int TVS_EX_DOUBLEBUFFER = 0x4;
            public const int TVS_EX_FADEINOUTEXPANDOS = 0x40;
            public const int TVS_EX_MULTISELECT = 2;
            public const int TVS_EX_NOINDENTSTATE = 0x8;
            public const int TVS_NONEVENHEIGHT = 0x4000;
            public const int TVS_NOHSCROLL = 0x8000;

            [DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
            public static extern bool GetScrollInfo(HandleRef hWnd, int fnBar, [In, Out] SCROLLINFO si);

            [DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
            public static extern int SetScrollInfo(HandleRef hWnd, int fnBar, SCROLLINFO si, bool redraw);

            [DllImport("uxtheme.dll", CharSet=CharSet.Auto)]
            public static extern int SetWindowTheme(IntPtr hWnd, string subAppName, string subIdList);
            [DllImport("user32", CharSet=CharSet.Auto)]
            static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

            /// <summary>
            /// Sends the message with both parameters zero and returns the style bits.
            /// </summary>
            public static int TreeView_GetExtendedStyle(IntPtr handle)
            {
                return SendMessage(handle, TVM_GETEXTENDEDSTYLE, IntPtr.Zero, IntPtr.Zero).ToInt32();
            }

            /// <summary>
            /// Puts the mask in wParam and the styles in lParam, the order this message takes.
            /// </summary>
            public static void TreeView_SetExtendedStyle(IntPtr handle, int extendedStyle, int mask)
            {
                SendMessage(handle, TVM_SETEXTENDEDSTYLE, new IntPtr(mask), new IntPtr(extendedStyle));
            }

            /// <summary>
            /// Item stages combine the Item flag with a basic stage: ItemPrePaint is 65536 + 1.
            /// </summary>
            [Flags]
            public enum CustomDrawDrawStages
            {
                ItemPostErase = 65540,
                ItemPostPaint = 65538,
                ItemPrePaint = 65537,
                ItemPreErase = 65539,
                Item = 65536,
                PostErase = 4,
                PostPaint = 2,
                SubItem = 131072,
                SubItemPostErase = 196612,
                SubItemPostPaint = 196610,
                SubItemPrePaint = 196609,
                SubItemPreErase = 196611,
                PreErase = 3,
                PrePaint = 1
            }
            /// <summary>
            /// NotifyItemDraw and NotifySubItemDraw share the value 32.
            /// </summary>
            [Flags]
            public enum CustomDrawReturnFlags
            {
                DoDefault = 0,
                DoErase = 8,
                NewFont = 2,
                NotifyItemDraw = 32,
                NotifyPostErase = 64,
                NotifyPostPaint = 16,
                NotifySubItemDraw = 32,
                SkipDefault = 4,
                SkipPostPaint = 256
            }
            /// <summary>
            /// The field order must match the native structure, because CustomDraw casts the
            /// message pointer directly to this type.
            /// </summary>
            public struct NMTVCUSTOMDRAW
            {
                public NativeMethods.NMCUSTOMDRAW nmcd;
                public int clrText;
                public int clrTextBk;
                public int iLevel;
            }
            /// <summary>
            /// A class, so the [In, Out] marshalling copies native results back into it. Both
            /// constructors fill cbSize with the marshalled size, which the native scroll calls
            /// need.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class SCROLLINFO
            {
                public int cbSize;
                public ScrollInfoFlags fMask;
                public int nMin;
                public int nMax;
                public int nPage;
                public int nPos;
                public int nTrackPos;

                public SCROLLINFO()
                {
                    this.cbSize = Marshal.SizeOf(typeof(NativeMethods.SCROLLINFO));
                }

                public SCROLLINFO(ScrollInfoFlags mask, int min, int max, int page, int pos)
                {
                    this.cbSize = Marshal.SizeOf(typeof(NativeMethods.SCROLLINFO));
                    this.fMask = mask;
                    this.nMin = min;
                    this.nMax = max;
                    this.nPage = page;
                    this.nPos = pos;
                }
            }
            public struct NMHDR
            {
                public IntPtr hwndFrom;
                public IntPtr idFrom;
                public int code;

                public NMHDR(IntPtr hwndFrom, IntPtr idFrom, int code)
                {
                    this.hwndFrom = hwndFrom;
                    this.idFrom = idFrom;
                    this.code = code;
                }
            }
            /// <summary>
            /// The header field is named nmcd even though its type is NMHDR.
            /// </summary>
            public struct NMCUSTOMDRAW
            {
                public NativeMethods.NMHDR nmcd;
                public NativeMethods.CustomDrawDrawStages dwDrawStage;
                public IntPtr hdc;
                public NativeMethods.RECT rc;
                public IntPtr dwItemSpec;
                public int uItemState;
                public IntPtr lItemlParam;

                public NMCUSTOMDRAW(NativeMethods.NMHDR nmcd, NativeMethods.CustomDrawDrawStages dwDrawStage, IntPtr hdc, NativeMethods.RECT rc, IntPtr dwItemSpec, int uItemState, IntPtr lItemlParam)
                {
                    this.nmcd = nmcd;
                    this.dwDrawStage = dwDrawStage;
                    this.hdc = hdc;
                    this.rc = rc;
                    this.dwItemSpec = dwItemSpec;
                    this.uItemState = uItemState;
                    this.lItemlParam = lItemlParam;
                }
            }
            /// <summary>
            /// Edges rather than a size. For example, FromXYWH(2, 3, 10, 5) gives right 12 and
            /// bottom 8.
            /// </summary>
            public struct RECT
            {
                public int left;
                public int top;
                public int right;
                public int bottom;
                public Size Size => new Size(this.right - this.left, this.bottom - this.top);
                public RECT(int left, int top, int right, int bottom)
                {
                    this.left = left;
                    this.top = top;
                    this.right = right;
                    this.bottom = bottom;
                }

                public RECT(Rectangle r)
                {
                    this.left = r.Left;
                    this.top = r.Top;
                    this.right = r.Right;
                    this.bottom = r.Bottom;
                }

                public static NativeMethods.RECT FromXYWH(int x, int y, int width, int height)
                {
                    return new NativeMethods.RECT(x, y, x + width, y + height);
                }
            }
            /// <summary>
            /// Splits a packed 32-bit value into 16-bit halves. The IntPtr overloads keep the low
            /// 32 bits. The signed versions sign-extend through short, so 0xFFF6 becomes -10, as
            /// with mouse coordinates left of or above the client area.
            /// </summary>
            public static class Util
            {
                public static int HIWORD(int n)
                {
                    return ((n >> 0x10) & 0xffff);
                }

                public static int HIWORD(IntPtr n)
                {
                    return HIWORD((int)((long)n));
                }

                public static int LOWORD(int n)
                {
                    return (n & 0xffff);
                }

                public static int LOWORD(IntPtr n)
                {
                    return LOWORD((int)((long)n));
                }

                public static int SignedHIWORD(int n)
                {
                    return (short)((n >> 0x10) & 0xffff);
                }

                public static int SignedHIWORD(IntPtr n)
                {
                    return SignedHIWORD((int)((long)n));
                }

                public static int SignedLOWORD(int n)
                {
                    return (short)(n & 0xffff);
                }

                public static int SignedLOWORD(IntPtr n)
                {
                    return SignedLOWORD((int)((long)n));
                }
            }
            /// <summary>
            /// All is Range, Page, Position and ThumbPosition together: 1 + 2 + 4 + 16 = 0x17.
            /// </summary>
            [Flags]
            public enum ScrollInfoFlags : uint
            {
                All = 0x17u,
                DisableNoScroll = 8,
                Page = 2,
                Position = 4,
                Range = 1,
                ThumbPosition = 0x10
            }
        }

        #region Drag-select mouse rectangle

        /// <summary>
        /// Chosen from modifier keys: Ctrl gives Invert, Shift gives Append, neither gives Default.
        /// </summary>
        internal enum MouseSelectionMode
        {
            Default,
            Invert,
            Append
        }

        internal enum MouseSelectionState
        {
            Undefined,
            MouseSelected,
            MouseUnselected,
            MouseInverted
        }

        /// <summary>
        /// Holds a start and end point, a limit rectangle, and a mode derived from modifier keys.
        /// It turns these into a normalized rectangle that can be offset and clipped. The tree view
        /// stores points in content coordinates and passes the scroll position as the offset.
        /// </summary>
        internal class MouseSelection
        {
            Rectangle boundsLimit;
            Point end;
            Keys modifiers;
            /// <summary>
            /// Created by the full constructors and SetStartLocation. It is null after Reset or the
            /// parameterless constructor.
            /// </summary>
            internal Hashtable selected;
            MouseSelectionMode selectionMode;
            Point start;

            /// <summary>
            /// The overloads without an offset pass 0, 0 and reach the full constructor.
            /// </summary>
            public MouseSelection(Point location, Rectangle boundLimit, Keys modifierKeys) : this(location.X, location.Y, 0, 0, boundLimit, modifierKeys)
            { }

            public MouseSelection(int x, int y, Rectangle boundLimit, Keys modifierKeys) : this(x, y, 0, 0, boundLimit, modifierKeys)
            { }

            public MouseSelection(Point location, Point offset, Rectangle boundLimit, Keys modifierKeys) : this(location.X, location.Y, offset.X, offset.Y, boundLimit, modifierKeys)
            { }

            /// <summary>
            /// The offset is added to the point, so passing the current scroll amount yields
            /// content coordinates. Ctrl beats Shift, so Ctrl+Shift gives Invert. With neither key,
            /// the mode stays at Default.
            /// </summary>
            public MouseSelection(int x, int y, int offsetX, int offsetY, Rectangle boundLimit, Keys modifierKeys)
            {
                if (offsetX != 0) x += offsetX;
                if (offsetY != 0) y += offsetY;
                this.boundsLimit = boundLimit;
                this.end = this.start = new Point(x, y);
                if (this.selected == null)
                {
                    this.selected = new Hashtable();
                }
                this.modifiers = modifierKeys;
                if ((modifierKeys & Keys.Control) != 0)
                {
                    this.selectionMode = MouseSelectionMode.Invert;
                }
                else
                {
                    if ((modifierKeys & Keys.Shift) != 0)
                    {
                        this.selectionMode = MouseSelectionMode.Append;
                    }
                }
            }

            public MouseSelection(Point location, Rectangle boundLimit, MouseSelectionMode selectionMode) : this(location.X, location.Y, 0, 0, boundLimit, selectionMode)
            { }

            public MouseSelection(int x, int y, Rectangle boundLimit, MouseSelectionMode selectionMode) : this(x, y, 0, 0, boundLimit, selectionMode)
            { }

            public MouseSelection(Point location, Point offset, Rectangle boundLimit, MouseSelectionMode selectionMode) : this(location.X, location.Y, offset.X, offset.Y, boundLimit, selectionMode)
            { }

            /// <summary>
            /// Derives modifiers from the mode so the two stay consistent: Invert gives Control and
            /// Append gives Shift. Default leaves modifiers as None.
            /// </summary>
            public MouseSelection(int x, int y, int offsetX, int offsetY, Rectangle boundLimit, MouseSelectionMode selectionMode)
            {
                EnumHelper.IsEnumValid(selectionMode, 0, 2, true);
                if (offsetX != 0) x += offsetX;
                if (offsetY != 0) y += offsetY;
                this.boundsLimit = boundLimit;
                this.end = this.start = new Point(x, y);
                if (this.selected == null)
                {
                    this.selected = new Hashtable();
                }
                if (selectionMode == MouseSelectionMode.Invert)
                {
                    this.modifiers = Keys.Control;
                }
                else
                {
                    if (selectionMode == MouseSelectionMode.Append)
                    {
                        this.modifiers = Keys.Shift;
                    }
                }
                this.selectionMode = selectionMode;
            }

            /// <summary>
            /// Leaves every field at its default and creates no Hashtable.
            /// </summary>
            public MouseSelection() { }

            ~MouseSelection()
            {
                if (this.selected != null)
                {
                    this.selected.Clear();
                    this.selected = null;
                }
            }

            /// <summary>
            /// Normalized and inclusive of both corner pixels, hence the +1. Start (10,10) and end
            /// (4,20) give X 4, Y 10, width 7, height 11. Unlike GetBounds, it applies no offset or
            /// limit.
            /// </summary>
            public Rectangle Bounds
            {
                get
                {
                    var selectionRect = Rectangle.FromLTRB(Math.Min(end.X, start.X), Math.Min(end.Y, start.Y), Math.Max(end.X, start.X), Math.Max(end.Y, start.Y));
                    selectionRect.Width += 1;
                    selectionRect.Height += 1;
                    return selectionRect;
                }
            }

            public Rectangle BoundsLimit
            {
                get { return boundsLimit; }
                set { boundsLimit = value; }
            }

            public Point End
            {
                get { return end; }
                set
                {
                    if (end != value) end = value;
                }
            }

            /// <summary>
            /// Recomputes the mode on every change. Unlike the constructor, clearing Ctrl and Shift
            /// resets the mode to Default. Ctrl still wins over Shift.
            /// </summary>
            public Keys Modifiers
            {
                get { return modifiers; }
                set
                {
                    if (modifiers != value)
                    {
                        modifiers = value;
                        if ((value & Keys.Control) != 0)
                        {
                            selectionMode = MouseSelectionMode.Invert;
                        }
                        else
                        {
                            if ((value & Keys.Shift) != 0)
                            {
                                selectionMode = MouseSelectionMode.Append;
                            }
                            else
                            {
                                selectionMode = MouseSelectionMode.Default;
                            }
                        }
                    }
                }
            }

            public MouseSelectionMode SelectionMode => selectionMode;

            /// <summary>
            /// Signed end minus start, negative when dragging left or up, and without the +1 that
            /// Bounds adds.
            /// </summary>
            public Size Size => new Size(end.X - start.X, end.Y - start.Y);

            /// <summary>
            /// Moving the start also moves the end onto it, collapsing the rectangle.
            /// </summary>
            public Point Start
            {
                get { return start; }
                set
                {
                    if (start != value)
                    {
                        start = value;
                        this.end = value;
                    }
                }
            }

            public Rectangle GetBounds() { return GetBounds(Point.Empty); }

            /// <summary>
            /// Builds normalized inclusive corners, shifts them by the offset, then clips them to
            /// the limit shifted by the same offset. For example, start (10,78), end (50,100),
            /// offset (0,-48) and limit (0,0,200,300) give corners (10,30) and (51,53). The result
            /// is (10,30,41,23), with no clipping needed.
            /// </summary>
            public Rectangle GetBounds(Point offset)
            {
                Rectangle selectionRect;
                var p1 = new Point(Math.Min(this.end.X, this.start.X), Math.Min(this.end.Y, this.start.Y));
                var p2 = new Point(Math.Max(this.end.X, this.start.X) + 1, Math.Max(this.end.Y, this.start.Y) + 1);
                if (offset != Point.Empty)
                {
                    p1.Offset(offset);
                    p2.Offset(offset);
                }
                if (boundsLimit != Rectangle.Empty)
                {

                    selectionRect = boundsLimit;
                    selectionRect.Offset(offset);

                    p1.X = Math.Max(p1.X, selectionRect.X);
                    p1.Y = Math.Max(p1.Y, selectionRect.Y);
                    p2.X = Math.Min(p2.X, selectionRect.Right);
                    p2.Y = Math.Min(p2.Y, selectionRect.Bottom);

                }
                selectionRect = Rectangle.FromLTRB(p1.X, p1.Y, p2.X, p2.Y);
                return selectionRect;
            }

            /// <summary>
            /// With invertOffset the offset is negated before being added. The end collapses onto
            /// the new start, and the Hashtable is recreated if missing.
            /// </summary>
            public Point SetStartLocation(Point location, Point offset, bool invertOffset = false)
            {
                if (offset != Point.Empty)
                {
                    if (invertOffset)
                    {
                        offset.X *= -1;
                        offset.Y *= -1;
                    }
                    location.Offset(offset);
                }
                start = location;
                end = location;

                if (this.selected == null)
                {
                    this.selected = new Hashtable();
                }

                return start;
            }

            /// <summary>
            /// The tree view passes its negative scroll position with invertOffset, so the scroll
            /// amount is added. Client (40,10) with scroll position (0,-48) stores (40,58).
            /// </summary>
            public Point SetEndLocation(Point location, Point offset, bool invertOffset = false)
            {
                if (offset != Point.Empty)
                {
                    if (invertOffset)
                    {
                        offset.X *= -1;
                        offset.Y *= -1;
                    }
                    location.Offset(offset);
                }
                end = location;
                return end;
            }

            /// <summary>
            /// With invertOffset, only the limit's X and Y are negated; its size is kept.
            /// </summary>
            public Rectangle SetBoundsLimit(Rectangle limit, bool invertOffset = false)
            {
                if (limit != Rectangle.Empty & invertOffset)
                {
                    limit.X *= -1;
                    limit.Y *= -1;
                }
                this.boundsLimit = limit;
                return limit;
            }

            /// <summary>
            /// Clears every field back to its default and drops the Hashtable; SetStartLocation
            /// recreates it.
            /// </summary>
            public void Reset()
            {
                boundsLimit = Rectangle.Empty;
                end = Point.Empty;
                modifiers = Keys.None;
                selected.Clear();
                selected = null;
                selectionMode = MouseSelectionMode.Default;
                start = Point.Empty;
            }
        }
        #endregion
    }
}
