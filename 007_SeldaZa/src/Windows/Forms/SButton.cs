/*
 * A push button that can pop up a ContextMenuStrip and paints itself through a replaceable
 * SButtonRenderer. SButton records the held mouse button and key in PressedMouseButtons and
 * PressedKeys, and SButtonRenderer.GetState reads them on every paint to choose a PushButtonState.
 * OnPaint fills the background, then passes an SButtonRendererEventArgs to the renderer, which
 * draws background, image, text, arrow and focus rectangle in that order. The drop-down logic in
 * OnClick, OnKeyDown, OnKeyUp and GetPreferredSize runs only when IsDropDownButton is true, which
 * SButton itself always answers false, so it applies to overriding types. Menu events are
 * re-raised as the button's DropDown* events, and the Closed and Closing handlers share
 * dropDownClosedByUser with OnClick so a click on the button that dismisses the menu does not
 * reopen it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;


namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Button subclass that owns its painting: OnPaintBackground does nothing and OnPaint delegates
    /// to the Renderer property.
    /// </summary>
    [ToolboxBitmap(typeof(Button))]
    public class SButton : Button
    {
        /// <summary>
        /// Created lazily by the DropDownMenu getter; the handlers it needs are attached whenever
        /// the getter creates it or the setter assigns it.
        /// </summary>
        private ContextMenuStrip pDropDownMenu = null;
        private DropDownButtonAlignement pDropDownAlign = DropDownButtonAlignement.Right;
        private ToolStripDropDownDirection pDropDownDirection = ToolStripDropDownDirection.BelowRight;
        /// <summary>
        /// Thickness in pixels of the drop-down strip; the setter clamps it to zero or more.
        /// </summary>
        private int pDropDownWidth = 13;
        private SButtonRenderer pRenderer = null;
        /// <summary>
        /// Set by pDropDownMenu_Closed when the menu was dismissed by a left click inside this
        /// button, and consumed by OnClick to skip reopening the menu for that same click.
        /// </summary>
        private bool dropDownClosedByUser = false;

        /// <summary>
        /// Each instance gets its own renderer, so Renderer is not null unless a caller assigns
        /// null.
        /// </summary>
        public SButton()
        {
            pRenderer = new SButtonRenderer();
        }

        /// <summary>
        /// Fixed at 16 and separate from DropDownWidth, whose default is 13.
        /// </summary>
        static public int DefaultDropDownSize
        {
            get
            {
                return 16;
            }
        }


        /// <summary>
        /// Content serialization lets the designer persist the items of the menu this getter
        /// supplies.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content),DefaultValue(null)]
        public ContextMenuStrip DropDownMenu
        {
            // Reading the property creates an empty menu when none is set, so the getter returns
            // null only if the setter stored null and no read has followed since.
            get
            {
                if (pDropDownMenu == null)
                {
                    pDropDownMenu = new ContextMenuStrip();
                    pDropDownMenu.ItemClicked += new ToolStripItemClickedEventHandler(pDropDownMenu_ItemClicked);
                    pDropDownMenu.Opened += new EventHandler(pDropDownMenu_Opened);
                    pDropDownMenu.Opening += new System.ComponentModel.CancelEventHandler(pDropDownMenu_Opening);
                    pDropDownMenu.Closed += new ToolStripDropDownClosedEventHandler(pDropDownMenu_Closed);
                    pDropDownMenu.Closing += new ToolStripDropDownClosingEventHandler(pDropDownMenu_Closing);
                    pDropDownMenu.Renderer = DropDownContextMenuRenderer.Renderer;
                }
                // A menu assigned through the setter may have no renderer, so the shared drop-down
                // renderer is applied here on read as well.
                if (pDropDownMenu != null)
                {
                    if (pDropDownMenu.Renderer == null)
                    {
                        pDropDownMenu.Renderer = DropDownContextMenuRenderer.Renderer;
                    }
                }

                return pDropDownMenu;
            }
            // Handlers move from the old menu to the new one, so only the current menu raises
            // events into this button.
            set
            {
                if (pDropDownMenu != value)
                {
                    if (pDropDownMenu != null)
                    {
                        pDropDownMenu.ItemClicked -= new ToolStripItemClickedEventHandler(pDropDownMenu_ItemClicked);
                        pDropDownMenu.Opened -= new EventHandler(pDropDownMenu_Opened);
                        pDropDownMenu.Opening -= new System.ComponentModel.CancelEventHandler(pDropDownMenu_Opening);
                        pDropDownMenu.Closed -= new ToolStripDropDownClosedEventHandler(pDropDownMenu_Closed);
                        pDropDownMenu.Closing -= new ToolStripDropDownClosingEventHandler(pDropDownMenu_Closing);
                    }

                    pDropDownMenu = value;

                    // Removing before adding keeps exactly one copy of each handler even if the
                    // same menu was wired earlier; removing a delegate that is not attached is
                    // harmless.
                    if (value != null)
                    {
                        pDropDownMenu.ItemClicked -= new ToolStripItemClickedEventHandler(pDropDownMenu_ItemClicked);
                        pDropDownMenu.Opened -= new EventHandler(pDropDownMenu_Opened);
                        pDropDownMenu.Opening -= new System.ComponentModel.CancelEventHandler(pDropDownMenu_Opening);
                        pDropDownMenu.Closed -= new ToolStripDropDownClosedEventHandler(pDropDownMenu_Closed);
                        pDropDownMenu.Closing -= new ToolStripDropDownClosingEventHandler(pDropDownMenu_Closing);

                        pDropDownMenu.ItemClicked += new ToolStripItemClickedEventHandler(pDropDownMenu_ItemClicked);
                        pDropDownMenu.Opened += new EventHandler(pDropDownMenu_Opened);
                        pDropDownMenu.Opening += new System.ComponentModel.CancelEventHandler(pDropDownMenu_Opening);
                        pDropDownMenu.Closed += new ToolStripDropDownClosedEventHandler(pDropDownMenu_Closed);
                        pDropDownMenu.Closing += new ToolStripDropDownClosingEventHandler(pDropDownMenu_Closing);
                    }
                }
            }
        }

        /// <summary>
        /// Changing the side repaints at once, since GetTextBounds and GetDropDownBounds read it
        /// during painting.
        /// </summary>
        [DefaultValue(typeof(DropDownButtonAlignement), "Right")]
        public DropDownButtonAlignement DropDownAlign
        {
            get
            {
                return pDropDownAlign;
            }
            set
            {
                if (pDropDownAlign != value)
                {
                    pDropDownAlign = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// No repaint here: the direction is only read when OnClick shows the menu.
        /// </summary>
        [DefaultValue(typeof(ToolStripDropDownDirection), "BelowRight")]
        public ToolStripDropDownDirection DropDownDirection
        {
            get
            {
                return pDropDownDirection;
            }
            set
            {
                if (pDropDownDirection != value)
                {
                    pDropDownDirection = value;
                }
            }
        }

        [DefaultValue(13)]
        public int DropDownWidth
        {
            get
            {
                return pDropDownWidth;
            }
            // A negative width becomes 0; in GetTextBounds a width of 0 restores the full 3-pixel
            // text margin on the drop-down side.
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (pDropDownWidth != value)
                {
                    pDropDownWidth = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// SButton itself never behaves as a drop-down button; types that override this to true
        /// enable the menu, arrow and Down-key handling.
        /// </summary>
        [DefaultValue(false), Browsable(false)]
        public virtual bool IsDropDownButton
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Set true by the menu's Opened event and false by its Closed event; DrawArrow, DrawButton
        /// and GetPreferredSize check it.
        /// </summary>
        [DefaultValue(false), Browsable(false)]
        public bool IsDropDownVisible
        {
            get;
            private set;
        }

        /// <summary>
        /// Declaring Down an input key keeps the form from using it for focus navigation, so
        /// OnKeyDown and OnKeyUp receive it.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Down)
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Records the left button so GetState can show Pressed while the mouse is captured.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if ((mevent.Button & MouseButtons.Left) != MouseButtons.None)
            {
                this.PressedMouseButtons = MouseButtons.Left;
            }
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            if ((mevent.Button & MouseButtons.Left) != MouseButtons.None)
            {
                this.PressedMouseButtons = MouseButtons.None;
            }
            base.OnMouseUp(mevent);
        }

        /// <summary>
        /// Read by SButtonRenderer.GetState; cleared on left mouse up, on key down and in OnLeave.
        /// </summary>
        internal MouseButtons PressedMouseButtons
        {
            get;
            set;
        }

        /// <summary>
        /// Holds Keys.Space while Space, or Down on a drop-down button, is held; GetState returns
        /// Pressed whenever it is set.
        /// </summary>
        internal Keys PressedKeys
        {
            get;
            set;
        }

        /// <summary>
        /// The DropDownClosed event is raised before the flag is computed, and the flag is set only
        /// when the close came from an app click inside the button's client area with the left
        /// button still down.
        /// </summary>
        private void pDropDownMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            IsDropDownVisible = false;
            OnDropDownClosed(e);
            // Closing with AppClicked while the left button is down over the button means that
            // press will end in a Click; the flag makes OnClick swallow it.
            if (e.CloseReason == ToolStripDropDownCloseReason.AppClicked &&
                this.ClientRectangle.Contains(this.PointToClient(Control.MousePosition)) &&
                (Control.MouseButtons & MouseButtons.Left) != 0)
            {
                dropDownClosedByUser = true;
            }
            else
            {
                dropDownClosedByUser = false;
            }
            this.Refresh();
        }
        private void pDropDownMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // A close caused by an app click inside the button with the left button already up is
            // cancelled, so the menu stays open; subscribers to DropDownClosing still see the
            // event and can change e.Cancel.
            if (e.CloseReason == ToolStripDropDownCloseReason.AppClicked &&
                this.ClientRectangle.Contains(this.PointToClient(Control.MousePosition)) &&
                (Control.MouseButtons & MouseButtons.Left) == 0)
            {
                e.Cancel = true;
            }
            OnDropDownClosing(e);
        }
        private void pDropDownMenu_Opened(object sender, EventArgs e)
        {
            IsDropDownVisible = true;
            OnDropDownOpened(e);
        }
        private void pDropDownMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OnDropDownOpening(e);
        }
        private void pDropDownMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            OnDropDownItemClicked(e);
        }

        /// <summary>
        /// SButton reports Button for every point; an override can report other regions.
        /// </summary>
        public virtual DropDownButtonHitTest HitTest()
        {
            return DropDownButtonHitTest.Button;
        }


        /// <summary>
        /// Menu events are re-raised with this button as sender rather than the menu.
        /// </summary>
        public event EventHandler DropDownClick;
        public event ToolStripItemClickedEventHandler DropDownItemClicked;
        public event ToolStripDropDownClosedEventHandler DropDownClosed;
        public event ToolStripDropDownClosingEventHandler DropDownClosing;
        public event EventHandler DropDownOpened;
        public event CancelEventHandler DropDownOpening;

        /// <summary>
        /// Raised from OnClick on every click before any menu handling, even when IsDropDownButton
        /// is false.
        /// </summary>
        protected virtual void OnDropDownClick(EventArgs e)
        {
            if (DropDownClick != null)
            {
                DropDownClick(this, e);
            }
        }

        protected virtual void OnDropDownItemClicked(ToolStripItemClickedEventArgs e)
        {
            if (DropDownItemClicked != null)
            {
                DropDownItemClicked(this, e);
            }
        }
        protected virtual void OnDropDownClosed(ToolStripDropDownClosedEventArgs e)
        {
            if (DropDownClosed != null)
            {
                DropDownClosed(this, e);
            }
        }
        protected virtual void OnDropDownClosing(ToolStripDropDownClosingEventArgs e)
        {
            if (DropDownClosing != null)
            {
                DropDownClosing(this, e);
            }
        }
        protected virtual void OnDropDownOpened(EventArgs e)
        {
            if (DropDownOpened != null)
            {
                DropDownOpened(this, e);
            }
        }
        protected virtual void OnDropDownOpening(CancelEventArgs e)
        {
            if (DropDownOpening != null)
            {
                DropDownOpening(this, e);
            }
        }

        /// <summary>
        /// Clearing the pressed state stops GetState from reporting Pressed after focus leaves, for
        /// example when the key or mouse is released elsewhere.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            this.PressedMouseButtons = MouseButtons.None;
            this.PressedKeys = Keys.None;
            base.OnLeave(e);
        }

        /// <summary>
        /// Order matters: DropDownClick fires first, and the swallowed-click path returns before
        /// base.OnClick, so the Click event is not raised for a click that only closed the menu.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            OnDropDownClick(e);
            if (IsDropDownButton)
            {
                if (dropDownClosedByUser)
                {
                    dropDownClosedByUser = false;
                    return;
                }
                // A menu that is null or has no items is not shown, but the normal Click still
                // fires.
                if (pDropDownMenu != null && pDropDownMenu.Items.Count > 0)
                {
                    // Example: a 100x30 client area with visual styles becomes (1,1,98,28) after
                    // Inflate, and the default BelowRight direction gives the location (1,28), the
                    // lower-left corner in the button's own coordinates.
                    Rectangle bounds = this.ClientRectangle;
                    bounds.X = 0;
                    bounds.Y = 0;
                    if (this.UseVisualStyleBackColor || (Application.VisualStyleState & System.Windows.Forms.VisualStyles.VisualStyleState.ClientAreaEnabled) == System.Windows.Forms.VisualStyles.VisualStyleState.ClientAreaEnabled)
                    {
                        bounds.Inflate(-1, -1);
                    }
                    Point location;
                    // The anchor corner is chosen per direction, for example AboveLeft and Right
                    // use the top-right corner and BelowLeft the bottom-right corner.
                    switch (this.DropDownDirection)
                    {
                        case ToolStripDropDownDirection.AboveLeft:
                        case ToolStripDropDownDirection.Right:
                            {
                                location = new Point(bounds.Width, bounds.Y);
                                break;
                            }
                        case ToolStripDropDownDirection.AboveRight:
                        case ToolStripDropDownDirection.Left:
                            {
                                location = new Point(bounds.X, bounds.Y);
                                break;
                            }
                        case ToolStripDropDownDirection.BelowLeft:
                            {
                                location = new Point(bounds.Width, bounds.Height);
                                break;
                            }
                        default:
                            {
                                location = new Point(bounds.X, bounds.Height);
                                break;
                            }
                    }
                    pDropDownMenu.Show(this, location, this.DropDownDirection);
                }
            }
            base.OnClick(e);
        }

        /// <summary>
        /// Left empty so the background is painted once, in OnPaint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // Brushes from SystemBrushes are shared and must not be disposed, so only a SolidBrush
            // made here is disposed.
            if (this.BackColor != Color.Transparent && !this.UseVisualStyleBackColor)
            {
                bool IsSystemColor = this.BackColor.IsSystemColor;
                Brush brush = IsSystemColor ? SystemBrushes.FromSystemColor(this.BackColor) : new SolidBrush(this.BackColor);
                pevent.Graphics.FillRectangle(brush, this.ClientRectangle);
                if (!IsSystemColor)
                {
                    brush.Dispose();
                }
            }
            else
            {
                // A transparent or visual-style back color shows the parent's background instead
                // of a fill.
                this.Renderer.DrawParentBackground(pevent.Graphics, this);
            }
            SButtonRendererEventArgs arg = new SButtonRendererEventArgs(this, pevent.Graphics, this.ClientRectangle, SButtonRenderer.GetState(this), this.ShowFocusCues, this.ShowKeyboardCues);
            this.Renderer.DrawButton(arg);
        }

        /// <summary>
        /// Down on a drop-down button is recorded as Space, so both keys paint the button as
        /// pressed.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs kevent)
        {
            if (kevent.KeyCode == Keys.Space || (this.IsDropDownButton && kevent.KeyCode == Keys.Down))
            {
                this.PressedKeys = Keys.Space;
                this.PressedMouseButtons = MouseButtons.None;
            }
            base.OnKeyDown(kevent);
        }

        /// <summary>
        /// PressedKeys is cleared before anything else so the repaint below shows the button
        /// released.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs kevent)
        {
            this.PressedKeys = Keys.None;
            // Marking an unmodified Down as handled stops base processing from treating it
            // further.
            if (IsDropDownButton && kevent.Modifiers == Keys.None && kevent.KeyCode == Keys.Down)
            {
                kevent.SuppressKeyPress = true;
                kevent.Handled = true;
            }
            base.OnKeyUp(kevent);
            // Unlike the check above this one ignores modifiers, so any release of Down on a
            // drop-down button repaints and calls OnClick, which opens the menu.
            if (IsDropDownButton && kevent.KeyCode == Keys.Down)
            {
                this.Refresh();
                this.OnClick(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Example: with DropDownWidth 13 and the menu showing, the base preferred width grows by
        /// 11 pixels.
        /// </summary>
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
        {
            if (this.IsDropDownButton && this.IsDropDownVisible && this.DropDownWidth > 0)
            {
                Size s = base.GetPreferredSize(proposedSize);

                s.Width += this.DropDownWidth - 2;
                return s;
            }
            return base.GetPreferredSize(proposedSize);
        }

        /// <summary>
        /// Hidden from the designer and not serialized; OnPaint calls it on every paint without a
        /// null check.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(null)]
        public SButtonRenderer Renderer
        {
            get
            {
                return pRenderer;
            }
            set
            {
                if (this.pRenderer != value)
                {
                    pRenderer = value;
                }
            }
        }
    }

    /// <summary>
    /// Paints an SButton with the system ButtonRenderer; each public Draw method calls a protected
    /// virtual OnRender method, so a subclass can change one part without rewriting DrawButton.
    /// </summary>
    public class SButtonRenderer
    {
        /// <summary>
        /// Reflection handles to Control's non-public ShowFocusCues and ShowKeyboardCues, looked up
        /// once and reused by all instances.
        /// </summary>
        private static PropertyInfo pShowFocusCuesInfo;
        private static PropertyInfo pShowKeyboardCuesInfo;

        public SButtonRenderer()
        {
        }

        public static void DrawParentBackground(Graphics g, Rectangle bounds, Control childControl)
        {
            ButtonRenderer.DrawParentBackground(g, bounds, childControl);
        }

        /// <summary>
        /// The control is passed on as SButton, so a control of any other type arrives as null in
        /// the event arguments; the state is always Normal here.
        /// </summary>
        public void DrawParentBackground(Graphics g, Control childControl)
        {
            this.OnRenderParentBackground(new SButtonRendererEventArgs(childControl as SButton, g, childControl.ClientRectangle, System.Windows.Forms.VisualStyles.PushButtonState.Normal));
        }

        public void DrawParentBackground(SButtonRendererEventArgs e)
        {
            this.OnRenderParentBackground(e);
        }

        /// <summary>
        /// Text bounds shrink away from the drop-down strip only while IsDropDownButton and
        /// IsDropDownVisible are both true; otherwise the text is centered in the full bounds.
        /// </summary>
        public void DrawButton(SButtonRendererEventArgs e)
        {
            this.OnRenderBackground(e);
            this.OnRenderImage(e);
            if (!string.IsNullOrEmpty(e.Button.Text))
            {
                SButtonTextRendererEventArgs arg = new SButtonTextRendererEventArgs(e.Button, e.Graphics, e.Bounds, e.Button.Text, (e.Button.IsDropDownButton && e.Button.IsDropDownVisible) ? GetTextBounds(e.Button) : e.Bounds, e.Button.Font, e.Button.ForeColor, GetTextFormat(e.Button, e.KeyboardCues), e.State);
                this.OnRenderText(arg);
            }
            this.DrawArrow(new SButtonArrowRendererEventArgs(e));
            this.DrawFocusRect(e);
        }

        /// <summary>
        /// The arrow is drawn only while the button is a drop-down button and its menu is showing.
        /// </summary>
        public void DrawArrow(SButtonArrowRendererEventArgs e)
        {
            if (e.Button.IsDropDownButton && e.Button.IsDropDownVisible)
            {
                this.OnRenderArrow(e);
            }
        }

        public void DrawBackground(SButtonRendererEventArgs e)
        {
            this.OnRenderBackground(e);
        }

        public void DrawFocusRect(SButtonRendererEventArgs e)
        {
            if (e.FocusCues)
            {
                this.OnRenderFocusRect(e);
            }
        }

        /// <summary>
        /// Does nothing, and DrawButton calls OnRenderImage directly instead; the image is drawn by
        /// OnRenderBackground.
        /// </summary>
        public void DrawImage(SButtonRendererEventArgs e)
        {
        }

        public void DrawText(SButtonTextRendererEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                this.OnRenderText(e);
            }
        }

        /// <summary>
        /// Builds a 7-pixel-wide, 4-pixel-tall downward triangle at the origin, then moves it to
        /// the left edge of ArrowBounds, vertically centered.
        /// </summary>
        protected virtual void OnRenderArrow(SButtonArrowRendererEventArgs e)
        {
            using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
            {
                path.AddPolygon(new PointF[] { 
                    PointF.Empty, 
                    new PointF(7f, 0f), 
                    new PointF(3f, 4f), 
                    PointF.Empty
                 });
                using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix())
                {
                    Rectangle ab = e.ArrowBounds;
                    System.Drawing.Drawing2D.Matrix matrix = m;
                    float x = ab.Left;
                    int top = ab.Top;
                    int half = 2;
                    // Example: a height of 23 gives (23-4)/2 = 9 plus 1 for the odd height, so the
                    // tip sits 10 pixels below the top; a height of 22 gives 9.
                    int offset = (ab.Height - 4) / half;
                    int oddExtra = ((ab.Height & 1) == 0) ? 0 : 1;
                    matrix.Translate(x, (float) (top + (offset + oddExtra)));
                    // The path is transformed while the matrix is still alive; matrix and m are
                    // the same object, disposed when the using block ends.
                    path.Transform(m);
                }
                // As in OnPaint, only a SolidBrush made here is disposed, never a shared system
                // brush.
                Brush brush = e.ArrowColor.IsSystemColor ? SystemBrushes.FromSystemColor(e.ArrowColor) : new SolidBrush(e.ArrowColor);
                e.Graphics.FillPath(brush, path);
                if (!e.ArrowColor.IsSystemColor)
                {
                    brush.Dispose();
                }
            }
        }

        /// <summary>
        /// The focus flag asks ButtonRenderer to draw its own focus rectangle when the button is
        /// focused and focus cues are on.
        /// </summary>
        protected virtual void OnRenderBackground(SButtonRendererEventArgs e)
        {
            bool drawFocusRectangle = e.Button.Focused && e.FocusCues;
            if (e.Button.Image != null)
            {
                // The image is placed 3 pixels from the left and centered vertically: a 16-pixel
                // image in a 30-pixel button gets y = 7.
                Rectangle dest = new Rectangle(Point.Empty, e.Button.Image.Size);
                int imageX = 3;
                int imageY = (e.Button.Height - e.Button.Image.Height) / 2;
                dest.Offset(imageX, imageY);
                ButtonRenderer.DrawButton(e.Graphics, e.Button.ClientRectangle, e.Button.Image, dest, drawFocusRectangle, e.State);
            }
            else
            {
                ButtonRenderer.DrawButton(e.Graphics, e.Button.ClientRectangle, drawFocusRectangle, e.State);
            }
        }

        /// <summary>
        /// Draws a focus rectangle inset 3 pixels on every side, in addition to any focus drawing
        /// ButtonRenderer did in OnRenderBackground.
        /// </summary>
        protected virtual void OnRenderFocusRect(SButtonRendererEventArgs e)
        {
            if (e.Button.Focused && e.FocusCues)
            {
                Rectangle focusRect = e.Bounds;
                focusRect.Inflate(-3, -3);
                ControlPaint.DrawFocusRectangle(e.Graphics, focusRect);
            }
        }

        protected virtual void OnRenderImage(SButtonRendererEventArgs e)
        {
        }

        protected virtual void OnRenderParentBackground(SButtonRendererEventArgs e)
        {
            ButtonRenderer.DrawParentBackground(e.Graphics, e.Bounds, e.Button);
        }

        /// <summary>
        /// The emptiness check uses the button's Text while the drawn string is e.Text.
        /// </summary>
        protected virtual void OnRenderText(SButtonTextRendererEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Button.Text))
            {
                TextRenderer.DrawText(e.Graphics, e.Text, e.TextFont, e.TextBounds, e.TextColor, e.TextFormat);
            }
        }

        /// <summary>
        /// Returns a strip DropDownWidth + 2 pixels thick along the aligned edge; Right and any
        /// unmatched value use the right edge. Example: 100x30 with width 13 gives (85,0,15,30).
        /// </summary>
        public static Rectangle GetDropDownBounds(SButton button)
        {
            Rectangle bounds = button.ClientRectangle;
            switch (button.DropDownAlign)
            {
                case DropDownButtonAlignement.Left:
                    {
                        return new Rectangle(bounds.Left, bounds.Top, button.DropDownWidth + 2, bounds.Height);
                    }
                case DropDownButtonAlignement.Top:
                    {
                        return new Rectangle(bounds.Left, bounds.Top, bounds.Width, button.DropDownWidth + 2);
                    }
                case DropDownButtonAlignement.Bottom:
                    {
                        return new Rectangle(bounds.Left, bounds.Bottom - (button.DropDownWidth + 2), bounds.Width, button.DropDownWidth + 2);
                    }
            }
            return new Rectangle(bounds.Right - (button.DropDownWidth + 2), bounds.Top, button.DropDownWidth + 2, bounds.Height);
        }

        public static Rectangle GetImageBounds(SButton button)
        {
            return Rectangle.Empty;
        }

        /// <summary>
        /// Keeps a 3-pixel margin on every side, but on the drop-down side replaces it with
        /// DropDownWidth unless that width is 0.
        /// </summary>
        public static Rectangle GetTextBounds(SButton button)
        {
            Rectangle bounds = button.ClientRectangle;
            int edge = 3;
            int doubleEdge = edge * 2;
            switch (button.DropDownAlign)
            {
                case DropDownButtonAlignement.Left:
                    {
                        return new Rectangle(bounds.Left + (button.DropDownWidth == 0 ? edge : 0) + button.DropDownWidth, bounds.Top + edge, bounds.Width - (button.DropDownWidth == 0 ? doubleEdge : edge) - button.DropDownWidth, bounds.Height - doubleEdge);
                    }
                case DropDownButtonAlignement.Top:
                    {
                        return new Rectangle(bounds.Left + edge, bounds.Top + (button.DropDownWidth == 0 ? edge : 0) + button.DropDownWidth, bounds.Width - doubleEdge, bounds.Height - (button.DropDownWidth == 0 ? doubleEdge : edge) - button.DropDownWidth);
                    }
                case DropDownButtonAlignement.Bottom:
                    {
                        return new Rectangle(bounds.Left + edge, bounds.Top + edge, bounds.Width - doubleEdge, bounds.Height - (button.DropDownWidth == 0 ? doubleEdge : edge) - button.DropDownWidth);
                    }
            }
            // Example for Right: 100x30 with width 13 gives (3,3,84,24); with width 0 it gives
            // (3,3,94,24).
            return new Rectangle(bounds.Left + edge, bounds.Top + edge, bounds.Width - (button.DropDownWidth == 0 ? doubleEdge : edge) - button.DropDownWidth, bounds.Height - doubleEdge);
        }

        /// <summary>
        /// Priority: Disabled when not enabled, then Pressed while PressedKeys holds Space, then
        /// Pressed or Hot by mouse capture and left button, and otherwise Default when focused or
        /// Normal.
        /// </summary>
        public static System.Windows.Forms.VisualStyles.PushButtonState GetState(SButton button)
        {
            System.Windows.Forms.VisualStyles.PushButtonState state;
            if (button.Enabled)
            {
                state = button.Focused ? System.Windows.Forms.VisualStyles.PushButtonState.Default : System.Windows.Forms.VisualStyles.PushButtonState.Normal;
                bool buttonCaptured = button.Capture;
                if ((button.PressedKeys & Keys.Space) != Keys.None)
                {
                    return System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
                }
                else if (button.ClientRectangle.Contains(button.PointToClient(Control.MousePosition)) || button.IsDropDownButton)
                {
                    if (buttonCaptured && ((button.PressedMouseButtons & MouseButtons.Left) != MouseButtons.None))
                    {
                        state = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
                    }
                    else
                    {
                        state = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
                    }
                }
                else if (buttonCaptured)
                {
                    state = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
                }
            }
            else
            {
                state = System.Windows.Forms.VisualStyles.PushButtonState.Disabled;
            }
            return state;
        }

        /// <summary>
        /// If the ShowKeyboardCues property cannot be found, the mnemonic prefix is left visible.
        /// </summary>
        public static TextFormatFlags GetTextFormat(SButton button)
        {
            TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
            if (button.AutoEllipsis)
            {
                flags |= TextFormatFlags.EndEllipsis;
            }
            if ((ShowKeyboardCuesInfo != null) && !((bool) ShowKeyboardCuesInfo.GetValue(button, null)))
            {
                flags |= TextFormatFlags.HidePrefix;
            }
            return flags;
        }

        /// <summary>
        /// Same flags as the reflection overload, but the caller supplies the keyboard-cue setting;
        /// DrawButton uses this one.
        /// </summary>
        public static TextFormatFlags GetTextFormat(SButton button, bool keyboardCues)
        {
            TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
            if (button.AutoEllipsis)
            {
                flags |= TextFormatFlags.EndEllipsis;
            }
            if (!keyboardCues)
            {
                flags |= TextFormatFlags.HidePrefix;
            }
            return flags;
        }

        /// <summary>
        /// Returns false when the button is unfocused or the ShowFocusCues property cannot be
        /// found.
        /// </summary>
        public static bool ShouldDrawFocusRect(SButton button)
        {
            return (button.Focused && ((ShowFocusCuesInfo != null) && ((bool) ShowFocusCuesInfo.GetValue(button, null))));
        }

        private static PropertyInfo ShowFocusCuesInfo
        {
            get
            {
                if (pShowFocusCuesInfo == null)
                {
                    // DeclaredOnly restricts the lookup to Control itself, so an override in a
                    // derived type is not returned here.
                    pShowFocusCuesInfo = typeof(System.Windows.Forms.Control).GetProperty("ShowFocusCues", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                }
                return pShowFocusCuesInfo;
            }
        }

        private static PropertyInfo ShowKeyboardCuesInfo
        {
            get
            {
                if (pShowKeyboardCuesInfo == null)
                {
                    pShowKeyboardCuesInfo = typeof(System.Windows.Forms.Control).GetProperty("ShowKeyboardCues", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                }
                return pShowKeyboardCuesInfo;
            }
        }
    }
}
