/*
 * Paints a dialog-style footer: a solid background with a one-pixel dark separator line,
 * optionally followed by a lighter line just below it. The drawing happens either through the
 * Paint event of an attached ScrollableControl or through DrawFooterBackground calls from other
 * code. The back color is kept in mBackColor, where Color.Empty means the system Control color.
 * The brush and two pens derived from it are created lazily and released whenever the color
 * changes. A container can be attached by constructor, by the ContainerControl property or by
 * designer siting, and event hookup waits until the control has a window handle.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms
{
    public class VistaDialogFooterPanelRenderer : Component
    {
        #region Fields
        /// <summary>
        /// Shared by every instance; the per-instance getters fall back to these whenever
        /// mBackColor is empty.
        /// </summary>
        static private readonly Color sDefaultBackColor = SystemColors.Control;
        static private readonly Brush sDefaultBackBrush = SystemBrushes.Control;
        /// <summary>
        /// Created on first use by the static properties below and shared across instances, so
        /// instance Dispose and the pen setters deliberately skip them.
        /// </summary>
        static private Pen sDefaultBorderDarkColorPen;
        static private Pen sDefaultBorderLightColorPen;
        #endregion

        #region Properties
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color BackColor
        {
            get
            {
                // Color.Empty is the stored meaning of "use the default", so callers never see an
                // empty color from this getter.
                if (mBackColor.IsEmpty)
                    return DefaultBackColor;
                else
                    return mBackColor;
            }
            set
            {
                if (mBackColor != value)
                {
                    mBackColor = value;

                    // Assigning null through the private setters disposes the old brush and pens
                    // unless they are shared. The getters then rebuild them from the new color on
                    // the next paint.
                    BackColorBrush = null;
                    BorderDarkColorPen = null;
                    BorderLightColorPen = null;

                    if (mContainerControl != null)
                    {
                        // BackColorChanged is only subscribed once the handle exists (see
                        // InitContainerControl). Unhooking it while pushing the color avoids
                        // re-entering ControlBackColorHandler for this renderer's own change.
                        if (mContainerControl.IsHandleCreated)
                            mContainerControl.BackColorChanged -= ControlBackColorHandler;

                        if (value.IsEmpty)
                            mContainerControl.BackColor = DefaultBackColor;
                        else
                            mContainerControl.BackColor = value;

                        Refresh();

                        if (mContainerControl.IsHandleCreated)
                            mContainerControl.BackColorChanged += ControlBackColorHandler;
                    }
                }
            }
        }

        [Browsable(true)]
        [Category("Behavior")]
        public ScrollableControl ContainerControl
        {
            get { return mContainerControl; }
            set
            {
                // Detach runs against the old control before the field is replaced, so that
                // control's handlers are removed. The new control is then hooked through the
                // normal init path, which may be deferred until its handle is created.
                if (mContainerControl != value)
                {
                    UninitContainerControl();

                    mContainerControl = value;

                    InitContainerControl();
                }
            }
        }
        #endregion

        #region Public static Properties
        static public Color DefaultBackColor
        {
            get { return sDefaultBackColor; }
        }

        static protected Pen DefaultBorderDarkColorPen
        {
            get
            {
                // Lazy creation; a 7% mix toward black turns a channel value of 200 into (int)(200
                // × 0.93) = 186.
                if (sDefaultBorderDarkColorPen == null)
                    sDefaultBorderDarkColorPen = new Pen(DarkColor(DefaultBackColor, 0.0700f));
                
                return sDefaultBorderDarkColorPen;
            }
        }

        static protected Pen DefaultBorderLightColorPen
        {
            get
            {
                // A 75% mix toward white turns a channel value of 200 into (int)(200 × 0.25 + 255
                // × 0.75) = (int)241.25 = 241.
                if (sDefaultBorderLightColorPen == null)
                    sDefaultBorderLightColorPen = new Pen(LightColor(DefaultBackColor, 0.7500f));

                return sDefaultBorderLightColorPen;
            }
        }
        #endregion
        #region Private Properties
        private Brush BackColorBrush
        {
            get
            {
                // While mBackColor is empty, the shared default brush is returned without being
                // cached. This keeps the field null, so the setter never has to tell owned brushes
                // from shared ones in that state.
                if (mBackColorBrush == null)
                {
                    if (mBackColor.IsEmpty)
                        return sDefaultBackBrush;
                    else
                        mBackColorBrush = new SolidBrush(mBackColor);
                }

                return mBackColorBrush;
            }
            set
            {
                if (mBackColorBrush != value)
                {
                    // Disposal is skipped for the shared default brush. A SolidBrush is also left
                    // alone when it is the very instance SystemBrushes hands out for its system
                    // color. Any other brush, including non-solid ones, is disposed before being
                    // replaced.
                    if ((mBackColorBrush != null) && (mBackColorBrush != sDefaultBackBrush))
                    {
                        SolidBrush scb = mBackColorBrush as SolidBrush;

                        if ((scb == null) || ((!scb.Color.IsSystemColor) || (scb != SystemBrushes.FromSystemColor(scb.Color))))
                            mBackColorBrush.Dispose();
                    }

                    mBackColorBrush = value;
                }
            }
        }

        private Pen BorderDarkColorPen
        {
            get
            {
                if (mBorderDarkColorPen == null)
                {
                    // Same lazy pattern as BackColorBrush: an empty color maps to the shared
                    // static pen, and a custom color gets its own pen derived from BackColor
                    // (equal to mBackColor here).
                    if (mBackColor.IsEmpty)
                        return DefaultBorderDarkColorPen;
                    else
                        mBorderDarkColorPen = new Pen(DarkColor(BackColor, 0.0700f));
                }

                return mBorderDarkColorPen;
            }
            set
            {
                if (mBorderDarkColorPen != value)
                {
                    if ((mBorderDarkColorPen != null) && (mBorderDarkColorPen != sDefaultBorderDarkColorPen))
                    {
                        // Dispose border pens unless they are system pens.
                        if (!mBorderDarkColorPen.Color.IsSystemColor ||
                            mBorderDarkColorPen != SystemPens.FromSystemColor(mBorderDarkColorPen.Color))
                            mBorderDarkColorPen.Dispose();
                    }

                    mBorderDarkColorPen = value;
                }
            }
        }

        private Pen BorderLightColorPen
        {
            get
            {
                if (mBorderLightColorPen == null)
                {
                    // The light pen mixes 75% toward white, matching the second line drawn by
                    // DrawFooterBackground.
                    if (mBackColor.IsEmpty)
                        return DefaultBorderLightColorPen;
                    else
                        mBorderLightColorPen = new Pen(LightColor(BackColor, 0.7500f));
                }

                return mBorderLightColorPen;
            }
            set
            {
                if (mBorderLightColorPen != value)
                {
                    if ((mBorderLightColorPen != null) && (mBorderLightColorPen != sDefaultBorderLightColorPen))
                    {
                        // Dispose border pens unless they are system pens.
                        if (!mBorderLightColorPen.Color.IsSystemColor ||
                            mBorderLightColorPen != SystemPens.FromSystemColor(mBorderLightColorPen.Color))
                            mBorderLightColorPen.Dispose();
                    }

                    mBorderLightColorPen = value;
                }
            }
        }
        #endregion

        #region Methods
        protected override void Dispose(bool disposing)
        {
            // The isDisposed flag makes repeated Dispose calls do nothing beyond calling the base
            // class again.
            if (!isDisposed)
            {
                if (disposing)
                {
                    // Only instance-owned objects are disposed here; the shared default brush and
                    // pens are left intact for other instances. Exceptions from each disposal are
                    // swallowed so the remaining cleanup still runs.
                    if ((mBackColorBrush != null) && (mBackColorBrush != sDefaultBackBrush))
                    {
                        try
                        {
                            mBackColorBrush.Dispose();
                        }
                        catch
                        {
                        }
                    }

                    if ((mBorderDarkColorPen != null) && (mBorderDarkColorPen != sDefaultBorderDarkColorPen))
                    {
                        try
                        {
                            mBorderDarkColorPen.Dispose();
                        }
                        catch
                        {
                        }
                    }

                    if ((mBorderLightColorPen != null) && (mBorderLightColorPen != sDefaultBorderLightColorPen))
                    {
                        try
                        {
                            mBorderLightColorPen.Dispose();
                        }
                        catch
                        {
                        }
                    }

                    // Handlers are removed only from a live control; a control that is already
                    // disposed is just dropped.
                    if (mContainerControl != null && !mContainerControl.IsDisposed)
                        UninitContainerControl();
                }

                // References are cleared even on the finalizer path (disposing false), where
                // managed objects are not touched.
                mContainerControl = null;

                mBackColorBrush = null;

                mBorderDarkColorPen = null;
                mBorderLightColorPen = null;

                isDisposed = true;
            }

            base.Dispose(disposing);
        }
        #region Paint
        public void DrawBackground(Graphics g, Rectangle bounds)
        {
            // The whole rectangle is filled first, so the separator line drawn next sits on top of
            // the background.
            g.FillRectangle(BackColorBrush, bounds);

            // In the designer, a 1-pixel-high rectangle 11.5% darker than the back color is filled
            // at y 0. At run time the cached dark pen draws a line along bounds.Y across the full
            // width.
            if (DesignMode)
            {
                using (Brush brush = new SolidBrush(DarkColor(BackColor, 0.115f)))
                    g.FillRectangle(brush, 0, 0, bounds.Width, 1);
            }
            else
            {
                g.DrawLine(BorderDarkColorPen, 0, bounds.Y, bounds.Width, bounds.Y);
            }
        }

        /// <summary>
        /// Renders a footer background at the specified top position and width into the given graphics object.  
        /// Using this method affords a greater degree of flexibility by decoupling the renderer from its container control.
        /// </summary>
        public void DrawFooterBackground(Graphics g, int top, int width)
        {
            // Draws the two-line variant (dark line plus light line below) starting at x 0.
            DrawFooterBackground(g, new Point(0, top), new Point(width, top), false);
        }

        /// <summary>
        /// Renders a footer background at between the given points into the given graphics object.  
        /// Using this method affords a greater degree of flexibility by decoupling the renderer from its container control.
        /// </summary>
        public void DrawFooterBackground(Graphics g, Point point1, Point point2)
        {
            // Defaults to two lines; pass singleline true to get only the dark line.
            DrawFooterBackground(g, point1, point2, false);
        }

        /// <summary>
        /// Renders a footer background at between the given points into the given graphics object.  
        /// Using this method affords a greater degree of flexibility by decoupling the renderer from its container control.
        /// </summary>
        public void DrawFooterBackground(Graphics g, Point point1, Point point2, bool singleline)
        {
            if (DesignMode)
            {
                using (Brush brush = new SolidBrush(DarkColor(BackColor, 0.115f)))
                    g.FillRectangle(brush, point1.X, point1.Y, point1.X + point2.X, 1);

                if (!singleline)
                {
                    // Point is a value type, so these offsets move only the local copies one pixel
                    // down; the caller's points are unchanged.
                    point1.Offset(0, 1);
                    point2.Offset(0, 1);

                    using (Brush brush = new SolidBrush(LightColor(BackColor, 0.7500f)))
                        g.FillRectangle(brush, point1.X, point1.Y, point1.X + point2.X, 1);
                }
            }
            else
            {
                // At run time the cached pens are used instead of per-call brushes, so no
                // allocation happens on each paint.
                g.DrawLine(BorderDarkColorPen, point1, point2);

                if (!singleline)
                {
                    point1.Offset(0, 1);
                    point2.Offset(0, 1);

                    g.DrawLine(BorderLightColorPen, point1, point2);
                }
            }
        }
        #endregion
        #region Attach Container Control
        private void InitContainerControl()
        {
            if (mContainerControl == null)
                return;

            // Before a handle exists, setup is postponed. ControlHandleCreatedHandler unsubscribes
            // itself and calls back into this method once the handle is created.
            if (!mContainerControl.IsHandleCreated)
            {
                mContainerControl.HandleCreated += ControlHandleCreatedHandler;
                return;
            }

            if (!DesignMode)
            {
                // The style flags are applied only outside the designer.
                StyleHelper.SetStyle(
                    ControlStyles.OptimizedDoubleBuffer
                    | ControlStyles.ResizeRedraw
                    | ControlStyles.AllPaintingInWmPaint
                    | ControlStyles.UserPaint,
                    true,
                    mContainerControl);
            }

            // The getter maps an empty color to the default, so the control always receives a
            // concrete color.
            mContainerControl.BackColor = BackColor;
            // Each handler is removed before being added, so calling this method again on the same
            // control (for example after a deferred handle creation) never subscribes a handler
            // twice.
            mContainerControl.Disposed -= ControlDisposedHandler;

            mContainerControl.Disposed += ControlDisposedHandler;
            mContainerControl.Paint -= ControlPaintHandler;
            mContainerControl.Paint += ControlPaintHandler;
            mContainerControl.FontChanged -= ControlFontHandler;
            mContainerControl.FontChanged += ControlFontHandler;
            mContainerControl.BackColorChanged -= ControlBackColorHandler;
            mContainerControl.BackColorChanged += ControlBackColorHandler;
            mContainerControl.ControlAdded -= ControlChildAddedHandler;
            mContainerControl.ControlAdded += ControlChildAddedHandler;
            mContainerControl.ControlRemoved -= ControlChildRemovedHandler;
            mContainerControl.ControlRemoved += ControlChildRemovedHandler;

            // Children present at attach time get the location handler. UninitContainerControl
            // removes it from whatever children exist at detach time.
            foreach (Control control in mContainerControl.Controls)
            {
                control.LocationChanged -= ChildLocationChangedHandler;
                control.LocationChanged += ChildLocationChangedHandler;
            }

            UpdateChildrenBackColor();

            // Invalidates the control so it repaints with the renderer's background straight away.
            Refresh();
        }

        private void UninitContainerControl()
        {
            // The field itself is left set; callers that switch or drop the container assign
            // mContainerControl afterwards. HandleCreated is unhooked too, in case init was still
            // waiting for a handle.
            if (mContainerControl != null && !mContainerControl.IsDisposed)
            {
                mContainerControl.Disposed -= ControlDisposedHandler;
                mContainerControl.HandleCreated -= ControlHandleCreatedHandler;

                // Only a control showing SystemColors.Window is switched back to
                // Control.DefaultBackColor; any other color is left as it is.
                if (mContainerControl.BackColor == SystemColors.Window)
                    mContainerControl.BackColor = Control.DefaultBackColor;

                mContainerControl.Paint -= ControlPaintHandler;
                mContainerControl.FontChanged -= ControlFontHandler;
                mContainerControl.BackColorChanged -= ControlBackColorHandler;
                mContainerControl.ControlAdded -= ControlChildAddedHandler;
                mContainerControl.ControlRemoved -= ControlChildRemovedHandler;

                foreach (Control control in mContainerControl.Controls)
                    control.LocationChanged -= ChildLocationChangedHandler;

                ResetChildrenBackColor();
            }
        }

        private void ControlHandleCreatedHandler(object sender, EventArgs e)
        {
            // The handler is one-shot: it unsubscribes before initializing, so later handle
            // recreations do not repeat the deferred setup through this path.
            mContainerControl.HandleCreated -= ControlHandleCreatedHandler;

            InitContainerControl();
        }

        private void ControlDisposedHandler(object sender, EventArgs e)
        {
            // After unhooking, the reference is dropped so later Refresh calls and Dispose no
            // longer touch the destroyed control.
            UninitContainerControl();

            mContainerControl = null;
        }

        private void ControlBackColorHandler(object sender, EventArgs e)
        {
            // The field is written directly rather than through BackColor, so the control's new
            // color is adopted without being pushed back to the control. The cached brush and pens
            // are then released.
            mBackColor = ((Control)sender).BackColor;

            BackColorBrush = null;
            BorderDarkColorPen = null;
            BorderLightColorPen = null;
        }

        private void ControlPaintHandler(object sender, PaintEventArgs e)
        {
            // The full client rectangle is repainted on every Paint, with the separator along its
            // top edge.
            DrawBackground(e.Graphics, mContainerControl.ClientRectangle);
        }
        private void ControlFontHandler(object sender, EventArgs e)
        {
        }

        private void ControlChildAddedHandler(object sender, ControlEventArgs e)
        {
        }
        private void ControlChildRemovedHandler(object sender, ControlEventArgs e)
        {
        }
        private void ChildLocationChangedHandler(object sender, EventArgs e)
        {
        }
        #endregion
        #endregion

        #region Fields
        /// <summary>
        /// Color.Empty here means "use DefaultBackColor". The constructor starts it at the system
        /// Control color rather than empty.
        /// </summary>
        private Color mBackColor;

        private Brush mBackColorBrush;
        private Pen mBorderDarkColorPen;
        private Pen mBorderLightColorPen;

        private bool isDisposed;
        #endregion

        #region Color Helper Functions
        static Color MixColor(Color color1, Color color2, float percent)
        {
            // Linear blend per channel, alpha included: percent 0 keeps color1 and 1 gives color2.
            // Each channel is truncated, never rounded, by the int cast.
            float p = 1f - percent;
            return Color.FromArgb((int)((color1.A * p) + (color2.A * percent)),
                (int)((color1.R * p) + (color2.R * percent)),
                (int)((color1.G * p) + (color2.G * percent)),
                (int)((color1.B * p) + (color2.B * percent)));
        }

        static Color DarkColor(Color color1, float percent)
        {
            return MixColor(color1, Color.Black, percent);
        }

        static Color LightColor(Color color1, float percent)
        {
            return MixColor(color1, Color.White, percent);
        }
        #endregion

        #region Public Constructor
        public VistaDialogFooterPanelRenderer()
        {
            // The brush field starts as the shared default brush, so the first paint needs no
            // allocation and the setters will not dispose it.
            mBackColor = sDefaultBackColor;
            mBackColorBrush = sDefaultBackBrush;
        }
        #endregion
        #region Public Constructor
        public VistaDialogFooterPanelRenderer(ScrollableControl parentControl)
            : this()
        {
            // The field is set directly and then initialized; a null control is accepted and
            // InitContainerControl simply returns.
            mContainerControl = parentControl;

            InitContainerControl();
        }
        #endregion

        #region Public Constructor
        public VistaDialogFooterPanelRenderer(IContainer container)
            : this()
        {
            if (container == null)
                throw new ArgumentNullException("container");

            // Adding itself to the container means disposing the container also disposes this
            // renderer.
            container.Add(this);
        }
        #endregion
        #region Inherited Component Overrides
        [Browsable(false)]
        public override ISite Site
        {
            get
            {
                return base.Site;
            }
            set
            {
                // The base site is stored first so that DesignMode reflects the new site when
                // InitContainerControl checks it.
                base.Site = value;

                // Removing the site detaches the event handlers but keeps the control reference.
                if (value == null)
                    UninitContainerControl();
                else
                {
                    IDesignerHost dh = value.GetService(typeof(IDesignerHost)) as IDesignerHost;

                    if (dh != null)
                    {
                        IComponent rootComponent = dh.RootComponent;

                        // Re-siting on the same root changes nothing. A root that is a
                        // ContainerControl (a ScrollableControl subclass) becomes the attached
                        // container.
                        if (mContainerControl == rootComponent)
                            return;

                        if (rootComponent is ContainerControl)
                        {
                            UninitContainerControl();

                            mContainerControl = rootComponent as ContainerControl;

                            InitContainerControl();

                            return;
                        }
                    }

                    // A site with no designer host, or whose root is not a ContainerControl,
                    // leaves the renderer detached with no container.
                    UninitContainerControl();
                    mContainerControl = null;
                }
            }
        }
        #endregion

        private ScrollableControl mContainerControl;

        #region Private Methods
        protected void ResetBackColor()
        {
            // Color.Empty goes through the BackColor setter, so caches are cleared and the
            // attached control receives DefaultBackColor.
            BackColor = Color.Empty;
        }

        private bool ShouldSerializeBackColor()
        {
            // Used by the designer naming convention for BackColor: nothing is written for an
            // empty color or one equal to the default.
            return (!mBackColor.IsEmpty && mBackColor != DefaultBackColor);
        }
        #endregion

        #region Private Helper Methods
        protected void ResetChildrenBackColor()
        {
        }

        protected void UpdateChildrenBackColor()
        {
        }

        protected void Refresh()
        {
            // Without an attached control, this does nothing; otherwise it invalidates the
            // control, which repaints through ControlPaintHandler.
            if (mContainerControl != null)
                mContainerControl.Invalidate();
        }

        #endregion

    }
}
