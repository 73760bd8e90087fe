using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Drawing.Design;
using SeldaZa;
using SeldaZa.Windows.Forms;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace System.Windows.Forms
{
    /// <summary>
    /// Implements an Windows Vista style link label control.
    /// </summary>
    [SuppressMessage( "Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int" )]
    public class LinkLabelv3 : LinkLabel
    {
        /// <summary>
        /// Colour that was in effect before the hover colour was applied; it stays empty until the
        /// first hover and is restored on leave.
        /// </summary>
        private Color mPrevLinkColor;
        private Color mNormalLinkColor;
        private Color mHoverLinkColor;
        /// <summary>
        /// Minimum size as set by the caller, kept apart from base.MinimumSize, which SetBoundsCore
        /// overwrites with the computed image-plus-text size.
        /// </summary>
        private Size mMinimumSize;

        private void InitializeComponent()
        {
            Color color = SystemColors.HotTrack;

            this.HoverLinkColor = color;
            this.LinkColor = color;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinkLabelv3"/> class.
        /// </summary>
        public LinkLabelv3()
        {
            // Sets both colours before anything else reads them, so the default hover colour
            // matches the DefaultValue attribute of "HotTrack".
            this.InitializeComponent();

            // The cursor change is made only at run time, outside a designer where Site is set.
            if (!this.DesignMode && this.Site == null)
            {
                GlobalCursorFixer.FixHandCursor();
            }
        }

        /// <summary>
        /// Gets or sets the color of the hover link color color.
        /// </summary>
        /// <value>
        /// The color of the hover link color.
        /// </value>
        [DefaultValue(typeof(Color), "HotTrack")]
        public Color HoverLinkColor
        {
            get
            {
                return this.mHoverLinkColor;
            }

            set
            {
                // Refreshes only when the value really changes and a handle exists; before the
                // handle is created there is nothing to repaint.
                if (this.mHoverLinkColor != value)
                {
                    this.mHoverLinkColor = value;

                    if (this.IsHandleCreated)
                    {
                        this.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the link color.
        /// </summary>
        /// <value>
        /// The color of the link color.
        /// </value>
        [DefaultValue(typeof(Color), "HotTrack")]
        public Color LinkColor
        {
            get
            {
                // If an empty colour was assigned, the back colour is reported instead.
                return this.mNormalLinkColor == Color.Empty ? this.BackColor : this.mNormalLinkColor;
            }

            set
            {
                this.mNormalLinkColor = value;
                // Passing the value on to the base keeps the painted colour in step with the
                // stored one.
                base.LinkColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the link area.
        /// </summary>
        /// <value>The link area.</value>
        [Localizable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new LinkArea LinkArea
        {
            get
            {
                return base.LinkArea;
            }

            set
            {
                base.LinkArea = value;
            }
        }

        /// <summary>
        /// Gets the links of <see cref="LinkLabel"/> control.
        /// </summary>
        /// <value>
        /// A <see cref="Links"/> collection that contains the links associated with this control.
        /// </value>
        [Localizable(true)]
        [Category("Behavior")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public new LinkLabel.LinkCollection Links
        {
            get
            {
                return base.Links;
            }
        }

        /// <summary>
        /// Gets or sets the minimum size of the <see cref="LinkLabelv3"/> control.
        /// </summary>
        /// <value>
        /// The minimum size required by the <see cref="LinkLabelv3"/> control.
        /// </value>
        [DefaultValue( typeof( Size ), "0,0" )]
        public new Size MinimumSize
        {
            get
            {
                return this.mMinimumSize;
            }
            set
            {
                this.mMinimumSize = value;
                // Passed on to the base right away, though SetBoundsCore can later replace the
                // base value while the image is shown.
                base.MinimumSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the image that is displayed on a label control.
        /// </summary>
        /// <value>The <see cref="Image"/> to display on the control.</value>
        [DefaultValue( null )]
        public new Image Image
        {
            get
            {
                return base.Image;
            }
            set
            {
                // Resizing only when the image really changes avoids a text measure, which needs a
                // handle, on every assignment.
                if (base.Image != value)
                {
                    base.Image = value;

                    // Re-runs the sizing below with the current bounds so the auto-sized control
                    // grows or shrinks around the new image.
                    this.SetBoundsCore( this.Left, this.Top, this.Width, this.Height, BoundsSpecified.All );
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Text"/> changed event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            // Before the base resizes for new text, the caller's minimum size is put back so the
            // stale computed minimum from the last text does not keep the control too large.
            if (!base.MinimumSize.Equals(this.mMinimumSize))
            {
                base.MinimumSize = this.mMinimumSize;
            }

            base.OnTextChanged(e);
        }

        /// <summary>
        /// Performs the work of setting the specified bounds of this control.
        /// </summary>
        /// <param name="x">The new <see cref="P:System.Windows.Forms.Control.Left"/> property value of the control.</param>
        /// <param name="y">The new <see cref="P:System.Windows.Forms.Control.Top"/> property value of the control.</param>
        /// <param name="width">The new <see cref="P:System.Windows.Forms.Control.Width"/> property value of the control.</param>
        /// <param name="height">The new <see cref="P:System.Windows.Forms.Control.Height"/> property value of the control.</param>
        /// <param name="specified">A bitwise combination of the <see cref="T:System.Windows.Forms.BoundsSpecified"/> values.</param>
        /// <PermissionSet>
        ///   <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode" />
        ///   <IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" PathDiscovery="*AllFiles*" />
        /// </PermissionSet>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Only an auto-sized control with an image is measured here; otherwise the requested
            // bounds go straight to the base.
            if (this.AutoSize)
            {
                switch (specified)
                {
                    case BoundsSpecified.Width:
                    case BoundsSpecified.Height:
                    case BoundsSpecified.Size:
                    case BoundsSpecified.All:
                        if (this.Image != null)
                        {
                            switch (specified)
                            {
                                case BoundsSpecified.Width:
                                case BoundsSpecified.Size:
                                case BoundsSpecified.All:
                                    Size s;

                                    // Reading Handle forces the window to be created, so this path
                                    // creates the control's window if it has none yet.
                                    using (Graphics g = Graphics.FromHwnd(this.Handle))
                                    {
                                        TextFormatFlags f;

                                        // The text alignment is mapped to TextRenderer flags so
                                        // the measured size uses the same layout as drawing.
                                        switch (this.TextAlign)
                                        {
                                            case ContentAlignment.BottomCenter: f = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter; break;
                                            case ContentAlignment.BottomRight: f = TextFormatFlags.Bottom | TextFormatFlags.Right; break;
                                            case ContentAlignment.BottomLeft: f = TextFormatFlags.Bottom; break;
                                            case ContentAlignment.MiddleCenter: f = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter; break;
                                            case ContentAlignment.MiddleRight: f = TextFormatFlags.Right | TextFormatFlags.VerticalCenter; break;
                                            case ContentAlignment.MiddleLeft: f = TextFormatFlags.VerticalCenter; break;
                                            case ContentAlignment.TopCenter: f = TextFormatFlags.HorizontalCenter; break;
                                            case ContentAlignment.TopRight: f = TextFormatFlags.Right; break;
                                            case ContentAlignment.TopLeft: f = TextFormatFlags.Default; break;
                                            default: f = TextFormatFlags.Default; break;
                                        }

                                        // An empty MaximumSize means no limit; otherwise the
                                        // measure is done within the maximum size.
                                        if (this.MaximumSize.Equals(Size.Empty))
                                        {
                                            s = TextRenderer.MeasureText(g, this.Text, this.Font, Size.Empty, f);
                                        }
                                        else
                                        {
                                            s = TextRenderer.MeasureText(g, this.Text, this.Font, this.MaximumSize, f);
                                        }
                                    }

                                    // Width is text plus padding plus image plus 4 pixels of
                                    // spacing. For example, text 60 wide, padding 2 on each side
                                    // and a 16 image give 60 + 4 + 16 + 4 = 84.
                                    width = s.Width + this.Padding.Horizontal + this.Image.Width + 4;
                                    // Height is the taller of text and image, plus vertical
                                    // padding. For example, text 13, image 16 and padding 2+2 give
                                    // 20.
                                    height = (s.Height > this.Image.Height ? s.Height : this.Image.Height) + this.Padding.Vertical;
                                    break;
                                case BoundsSpecified.Height:
                                    // A request for height alone is only raised to fit the image;
                                    // it is never computed from the text.
                                    if (height < this.Image.Height)
                                    {
                                        height = this.Image.Height + this.Padding.Vertical;
                                    }

                                    break;
                            }

                            // Minimum clamps are applied before maximum ones, so when both
                            // conflict the maximum wins.
                            if (!this.mMinimumSize.Equals(Size.Empty))
                            {
                                switch (specified)
                                {
                                    case BoundsSpecified.Width:
                                    case BoundsSpecified.Size:
                                    case BoundsSpecified.All:
                                        if (width < this.mMinimumSize.Width)
                                        {
                                            width = this.mMinimumSize.Width;
                                        }

                                        break;
                                }

                                switch (specified)
                                {
                                    case BoundsSpecified.Height:
                                    case BoundsSpecified.Size:
                                    case BoundsSpecified.All:
                                        if (height < this.mMinimumSize.Height)
                                        {
                                            height = this.mMinimumSize.Height;
                                        }

                                        break;
                                }
                            }

                            if (!this.MaximumSize.Equals(Size.Empty))
                            {
                                switch (specified)
                                {
                                    case BoundsSpecified.Width:
                                    case BoundsSpecified.Size:
                                    case BoundsSpecified.All:
                                        if (width > this.MaximumSize.Width)
                                        {
                                            width = this.MaximumSize.Width;
                                        }

                                        break;
                                }

                                switch (specified)
                                {
                                    case BoundsSpecified.Height:
                                    case BoundsSpecified.Size:
                                    case BoundsSpecified.All:
                                        if (height > this.MaximumSize.Height)
                                        {
                                            height = this.MaximumSize.Height;
                                        }

                                        break;
                                }
                            }

                            // The computed size is made the base minimum so later layout cannot
                            // shrink the control below the image and text. OnTextChanged restores
                            // the caller's minimum before the next measure.
                            if (!base.MinimumSize.Equals(new Size(width, height)))
                            {
                                base.MinimumSize = new Size(width, height);
                            }
                        }

                        break;
                }
            }

            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseMove"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Hover colouring is applied only when there is a single link; with several links the
            // whole label colour would change for one of them.
            if (this.Links.Count == 1)
            {
                Point p = this.PointToClient(Control.MousePosition);

                if (this.PointInLink(p.X, p.Y) != null)
                {
                    if (base.LinkColor != this.mHoverLinkColor)
                    {
                        // The colour seen before hovering is remembered so it can be put back once
                        // the pointer leaves the link.
                        this.mPrevLinkColor = base.LinkColor;
                        base.LinkColor = this.mHoverLinkColor;
                    }
                }

                else if (!this.mPrevLinkColor.IsEmpty)
                {
                    if (base.LinkColor != this.mPrevLinkColor)
                    {
                        base.LinkColor = this.mPrevLinkColor;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseLeave"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Leaving the control restores the colour as well, since no move event follows once
            // the pointer is outside.
            if (this.Links.Count == 1 && !this.mPrevLinkColor.IsEmpty)
            {
                if (base.LinkColor != this.mPrevLinkColor)
                {
                    base.LinkColor = this.mPrevLinkColor;
                }
            }
        }

        private void ResetLinkArea()
        {
            // The base method is not public, so it is reached by reflection through the designer
            // reset hook below.
            ReflectionHelper.CallMethod(typeof(LinkLabel), "ResetLinkArea", this, new object[0]);
        }

        /// <summary>
        /// Provides designer support for the <see cref="P:LinkArea.Location"/> property
        /// This is not designed for public consumption and might be removed in future.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the <see cref="P:LinkArea.Location"/> property should be serialized; otherwise, <c>false</c>.
        /// </returns>
        private bool ShouldSerializeLinkArea()
        {
            // True only for a link area covering the whole text, either from start 0 with length
            // -1 or with length equal to the text.
            return this.LinkArea.Start == 0 &&
                  (this.LinkArea.Length == -1 ||
                  this.LinkArea.Length == this.Text.Length);
        }

        /// <summary>
        /// Provides designer support for the <see cref="P:Links"/> property
        /// This is not designed for public consumption and might be removed in future.
        /// </summary>
        private void ResetLinks()
        {
            this.Links.Clear();
            this.ResetLinkArea();
        }

        /// <summary>
        /// Provides designer support for the <see cref="P:Links"/> property
        /// This is not designed for public consumption and might be removed in future.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the <see cref="P:Links"/> property should be serialized; otherwise, <c>false</c>.
        /// </returns>
        private bool ShouldSerializeLinks()
        {
            // if there isn't exactly one link or the first isn't 
            // (0, Text.Length), links must be serialized...
            return this.Links.Count != 1 ||
                  this.Links[0].Start != 0 ||
                  this.Links[0].Length != -1 &&
                  this.Links[0].Length != this.Text.Length;
        }

    }
}
