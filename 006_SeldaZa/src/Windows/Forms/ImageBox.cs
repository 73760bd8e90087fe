/*
 * A Windows Forms control that paints a foreground image and a background image, each sized by its
 * own stretch mode and centred in the client area. It can also cycle through an array of frame
 * images on a timer, drawing them over the foreground. Every draw path computes a size with
 * CalcDrawingSize, centres it with CalcDrawingOffset, copies any non-default settings from the
 * nested render options into the Graphics, and draws the whole source image into that rectangle.
 * BeginInit and EndInit share a nesting counter that holds back repaints and foreground painting
 * until the outermost EndInit. Animation is driven by StartAnimation, StopAnimation, a timer
 * raised on the control's thread and visibility changes, and frames can only be replaced while it
 * is stopped. Many inherited members are re-declared as obsolete and hidden, passing straight
 * through to the base control.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Timers;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Image display control that implements ISupportInitialize, so a designer's BeginInit/EndInit
    /// pair batches property changes into one repaint. DefaultProperty and DefaultBindingProperty
    /// point the designer and simple data binding at Image.
    /// </summary>
    [DefaultProperty("Image")]
    [DefaultBindingProperty("Image")]
    [Docking(DockingBehavior.Ask)]
    public class ImageBox : Control, ISupportInitialize
    {
        /// <summary>
        /// Depth of nested BeginInit calls, where zero means initialised. While it is above zero,
        /// setters skip Invalidate and OnPaint draws nothing.
        /// </summary>
        private int _initCount;
        private Image _image;
        /// <summary>
        /// Cached Size of _image, refreshed by the Image setter so paint code does not query the
        /// image each time. It is Size.Empty when there is no image.
        /// </summary>
        private Size _imageSize;
        /// <summary>
        /// Cached size of BackgroundImage, kept in step by the BackgroundImage override and read by
        /// OnPaintBackground.
        /// </summary>
        private Size _bgImageSize;
        private ImageBoxStretchMode _stretch;
        private ImageBoxStretchDirection _stretchDirection;
        private ImageBoxStretchMode _bgStretch;
        private ImageBoxStretchDirection _bgStretchDirection;
        private ImageBoxRenderOptions _renderQuality;
        private bool _animationEnabled;
        /// <summary>
        /// Set by OnVisibleChanged while the control is hidden; StartAnimation returns at once
        /// while it is true.
        /// </summary>
        private bool _animationPaused;
        /// <summary>
        /// Milliseconds between frame ticks; zero or less turns animation off.
        /// </summary>
        private int _animationInterval = 100; //Animation Speed.
        private Image[] _animatedImageFrames; //Array of bitmap frames.
        /// <summary>
        /// Created by the first StartAnimation that passes its checks, reused after that, and
        /// disposed in Dispose.
        /// </summary>
        private System.Timers.Timer _animationTimer;
        private readonly Size _defaultSize = new Size(80, 80);
        /// <summary>
        /// Size of the first frame, used both to size every frame and as the source rectangle for
        /// each one.
        /// </summary>
        private Size _animatedFrameSize;
        /// <summary>
        /// Index of the frame drawn on the next paint. The timer advances it, and ResetAnimation or
        /// the wrap after the last frame sets it back to 0.
        /// </summary>
        private int _currentFrame;

        public ImageBox()
        {
            // Double-buffered user painting means the control draws its own background and content
            // inside WM_PAINT, so frame changes repaint without flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint,
                    true);
        }

        #region Properties
        /// <summary>
        /// Foreground stretch mode. Like the other layout setters, an equal value does nothing, and
        /// a change only invalidates when no BeginInit is pending.
        /// </summary>
        [DefaultValue(ImageBoxStretchMode.None)]
        public ImageBoxStretchMode Stretch
        {
            get
            {
                return _stretch;
            }
            set
            {
                if (_stretch != value)
                {
                    _stretch = value;
                    if (_initCount == 0)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Limits how Uniform and UniformToFill may scale: only down, only up, or both.
        /// </summary>
        [DefaultValue(ImageBoxStretchDirection.Both)]
        public ImageBoxStretchDirection StretchDirection
        {
            get
            {
                return _stretchDirection;
            }
            set
            {
                if (_stretchDirection != value)
                {
                    _stretchDirection = value;
                    if (_initCount == 0)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Stretch mode for BackgroundImage, used by OnPaintBackground and by
        /// CalcDrawingSize(true).
        /// </summary>
        [DefaultValue(ImageBoxStretchMode.None)]
        public ImageBoxStretchMode BackgroundStretch
        {
            get
            {
                return _bgStretch;
            }
            set
            {
                if (_bgStretch != value)
                {
                    _bgStretch = value;
                    if (_initCount == 0)
                    {
                        Invalidate();
                    }
                }
            }
        }

        [DefaultValue(ImageBoxStretchDirection.Both)]
        public ImageBoxStretchDirection BackgroundStretchDirection
        {
            get
            {
                return _bgStretchDirection;
            }
            set
            {
                if (_bgStretchDirection != value)
                {
                    _bgStretchDirection = value;
                    if (_initCount == 0)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Expandable in the property grid, and Content serialization makes the designer write the
        /// inner settings instead of replacing the object.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ImageBoxRenderOptions RenderQuality
        {
            get
            {
                // Created on first access with this control as owner. Paint code reads the field
                // directly, so no quality settings are applied until this getter has run once.
                return _renderQuality ?? (_renderQuality = new ImageBoxRenderOptions(this));
            }
        }

        /// <summary>
        /// Caches the image size because paint code reads _bgImageSize, not the image. Assigning
        /// the same instance again is ignored.
        /// </summary>
        public override Image BackgroundImage
        {
            get
            {
                return base.BackgroundImage;
            }
            set
            {
                if (!ReferenceEquals(value, base.BackgroundImage))
                {
                    if (value != null)
                    {
                        _bgImageSize = value.Size;
                    }
                    else
                    {
                        _bgImageSize = Size.Empty;
                    }
                    base.BackgroundImage = value;
                }
            }
        }

        [Bindable(true)]
        [Localizable(true)]
        [DefaultValue(null)]
        public Image Image
        {
            get
            {
                return _image;
            }
            set
            {
                // Reference comparison means re-assigning the same Image object neither refreshes
                // its cached size nor repaints, so drawing into that bitmap needs an explicit
                // Invalidate.
                if (!ReferenceEquals(_image, value))
                {
                    _image = value;
                    if (_image != null)
                    {
                        _imageSize = _image.Size;
                    }
                    else
                    {
                        _imageSize = Size.Empty;
                    }
                    if (_initCount == 0)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// This and the following members hide inherited properties from the designer and
        /// IntelliSense and mark them obsolete. Each one forwards unchanged to the base
        /// implementation.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public override bool AllowDrop
        {
            get
            {
                return base.AllowDrop;
            }
            set
            {
                base.AllowDrop = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public override ImageLayout BackgroundImageLayout
        {
            get
            {
                return base.BackgroundImageLayout;
            }
            set
            {
                base.BackgroundImageLayout = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new bool CausesValidation
        {
            get
            {
                return base.CausesValidation;
            }
            set
            {
                base.CausesValidation = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        protected override ImeMode DefaultImeMode
        {
            // The input method editor defaults to Disable for this control.
            get
            {
                return ImeMode.Disable;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new ImeMode ImeMode
        {
            get
            {
                return base.ImeMode;
            }
            set
            {
                base.ImeMode = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public override RightToLeft RightToLeft
        {
            get
            {
                return base.RightToLeft;
            }
            set
            {
                base.RightToLeft = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete]
        public new int TabIndex
        {
            get
            {
                return base.TabIndex;
            }
            set
            {
                base.TabIndex = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new bool TabStop
        {
            get
            {
                return base.TabStop;
            }
            set
            {
                base.TabStop = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Focus, keyboard, text and font events are hidden the same way; add and remove forward to
        /// the base events, so handlers still attach.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event EventHandler CausesValidationChanged
        {
            add
            {
                base.CausesValidationChanged += value;
            }
            remove
            {
                base.CausesValidationChanged -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event EventHandler Enter
        {
            add
            {
                base.Enter += value;
            }
            remove
            {
                base.Enter -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event EventHandler FontChanged
        {
            add
            {
                base.FontChanged += value;
            }
            remove
            {
                base.FontChanged -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event EventHandler ForeColorChanged
        {
            add
            {
                base.ForeColorChanged += value;
            }
            remove
            {
                base.ForeColorChanged -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event EventHandler ImeModeChanged
        {
            add
            {
                base.ImeModeChanged += value;
            }
            remove
            {
                base.ImeModeChanged -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event KeyEventHandler KeyDown
        {
            add
            {
                base.KeyDown += value;
            }
            remove
            {
                base.KeyDown -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event KeyPressEventHandler KeyPress
        {
            add
            {
                base.KeyPress += value;
            }
            remove
            {
                base.KeyPress -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event KeyEventHandler KeyUp
        {
            add
            {
                base.KeyUp += value;
            }
            remove
            {
                base.KeyUp -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event EventHandler Leave
        {
            add
            {
                base.Leave += value;
            }
            remove
            {
                base.Leave -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event EventHandler RightToLeftChanged
        {
            add
            {
                base.RightToLeftChanged += value;
            }
            remove
            {
                base.RightToLeftChanged -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event EventHandler TabIndexChanged
        {
            add
            {
                base.TabIndexChanged += value;
            }
            remove
            {
                base.TabIndexChanged -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event EventHandler TabStopChanged
        {
            add
            {
                base.TabStopChanged += value;
            }
            remove
            {
                base.TabStopChanged -= value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete]
        public new event EventHandler TextChanged
        {
            add
            {
                base.TextChanged += value;
            }
            remove
            {
                base.TextChanged -= value;
            }
        }
        #endregion

        /// <summary>
        /// True when no BeginInit is outstanding; ImageBoxRenderOptions checks it before
        /// invalidating.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsInitialized
        {
            get
            {
                return _initCount == 0;
            }
        }

        /// <summary>
        /// Overrides the base default so a new control starts at 80 by 80 pixels.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return _defaultSize;
            }
        }

        /// <summary>
        /// Fills the client area with BackColor, then draws BackgroundImage at the size given by
        /// BackgroundStretch, centred. Unlike OnPaint, this path does not check the init counter.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Clearing first fills the areas the image leaves uncovered when it is smaller than
            // the client area.
            e.Graphics.Clear(BackColor);
            if (BackgroundImage != null)
            {
                var size = CalcDrawingSize(_bgStretch, _bgImageSize);
                Point offset = CalcDrawingOffset(size);
                // Only non-Default options are written to the Graphics, so Default keeps whatever
                // setting the Graphics already has.
                if (_renderQuality != null)
                {
                    if (_renderQuality.composingQuality != CompositingQuality.Default)
                    {
                        e.Graphics.CompositingQuality = _renderQuality.composingQuality;
                    }
                    if (_renderQuality.interpolationMode != InterpolationMode.Default)
                    {
                        e.Graphics.InterpolationMode = _renderQuality.interpolationMode;
                    }
                    if (_renderQuality.pixelOffsetMode != PixelOffsetMode.Default)
                    {
                        e.Graphics.PixelOffsetMode = _renderQuality.pixelOffsetMode;
                    }
                }

                using (ImageAttributes imageAttributes = new ImageAttributes())
                {
                    // Mirrored tiling lets interpolation at the image edges sample the image
                    // itself rather than blend toward transparency, which avoids faint borders
                    // when scaling.
                    imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                    // The source rectangle is the whole image in pixels, taken from the cached
                    // size, and the destination rectangle carries the scale. A 200 by 100 image
                    // with a 100 by 50 drawing size is drawn at half scale.
                    e.Graphics.DrawImage(
                        BackgroundImage,
                        new Rectangle(offset, size),
                        0, 0, _bgImageSize.Width, _bgImageSize.Height,
                        GraphicsUnit.Pixel,
                        imageAttributes
                    );
                }
            }
        }

        /// <summary>
        /// Painting order is PrePaint handlers, then the foreground Image, then the current
        /// animation frame on top, then the base Paint event, so Paint handlers draw over
        /// everything.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Nothing is drawn while BeginInit/EndInit is pending; EndInit invalidates when the
            // count reaches zero.
            if (_initCount != 0)
            {
                return;
            }

            OnPrePaint(e);

            if (_image != null)
            {
                var size = CalcDrawingSize(_stretch, _imageSize);
                Point offset = CalcDrawingOffset(size);
                if (_renderQuality != null)
                {
                    if (_renderQuality.composingQuality != CompositingQuality.Default)
                    {
                        e.Graphics.CompositingQuality = _renderQuality.composingQuality;
                    }
                    if (_renderQuality.interpolationMode != InterpolationMode.Default)
                    {
                        e.Graphics.InterpolationMode = _renderQuality.interpolationMode;
                    }
                    if (_renderQuality.pixelOffsetMode != PixelOffsetMode.Default)
                    {
                        e.Graphics.PixelOffsetMode = _renderQuality.pixelOffsetMode;
                    }
                }

                using (ImageAttributes imageAttributes = new ImageAttributes())
                {
                    imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                    e.Graphics.DrawImage(
                        Image,
                        new Rectangle(offset, size),
                        0, 0, _imageSize.Width, _imageSize.Height,
                        GraphicsUnit.Pixel,
                        imageAttributes
                    );
                }
            }

            // Frames are drawn over the static image whenever the array is non-empty, even with
            // the timer stopped, showing the frame at _currentFrame.
            if (HasAnimatedImageFrames)
            {
                DrawCurrentFrame(e);
            }

            base.OnPaint(e);
        }




        /// <summary>
        /// Raises PrePaint before the image is drawn, so handler output lies beneath the image.
        /// Render options are applied only when a handler is attached, so handler drawing uses the
        /// same quality as the image.
        /// </summary>
        protected virtual void OnPrePaint(PaintEventArgs e)
        {
            if (PrePaint != null)
            {
                if (_renderQuality != null)
                {
                    if (_renderQuality.composingQuality != CompositingQuality.Default)
                    {
                        e.Graphics.CompositingQuality = _renderQuality.composingQuality;
                    }
                    if (_renderQuality.interpolationMode != InterpolationMode.Default)
                    {
                        e.Graphics.InterpolationMode = _renderQuality.interpolationMode;
                    }
                    if (_renderQuality.pixelOffsetMode != PixelOffsetMode.Default)
                    {
                        e.Graphics.PixelOffsetMode = _renderQuality.pixelOffsetMode;
                    }
                }
                PrePaint(this, e);
            }
        }

        public event PaintEventHandler PrePaint;

        /// <summary>
        /// Drawing size and offset both depend on ClientSize, so any resize repaints the whole
        /// control.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Invalidate();
        }

        /// <summary>
        /// Public overloads let callers find the size the control will draw; passing true measures
        /// the background image instead.
        /// </summary>
        public Size CalcDrawingSize()
        {
            return CalcDrawingSize(_stretch, _imageSize);
        }

        public Size CalcDrawingSize(bool backgroundImage)
        {
            if (backgroundImage)
            {
                return CalcDrawingSize(_bgStretch, _bgImageSize);
            }
            else
            {
                return CalcDrawingSize(_stretch, _imageSize);
            }
        }

        /// <summary>
        /// Computes the drawn size of an image of imageSize in the current client area. None keeps
        /// the natural size, Uniform keeps the aspect ratio and fits inside, and UniformToFill
        /// keeps the aspect ratio and covers the area. Any other mode returns ClientSize,
        /// stretching both axes independently.
        /// </summary>
        private Size CalcDrawingSize(ImageBoxStretchMode stretchMode, Size imageSize)
        {
            switch (stretchMode)
            {
                case ImageBoxStretchMode.None:
                    return imageSize;
                case ImageBoxStretchMode.Uniform:
                    Size clientSize = ClientSize;
                    float scaleWidth;
                    float scaleHeight;
                    float scale;
                    // When the image fits on both axes, both ratios are at least 1 and the smaller
                    // one wins, enlarging until one side touches an edge. For a 50 by 25 image in
                    // 100 by 100, the ratios are 2 and 4, the scale is 2 and the result is 100 by
                    // 50.
                    if (imageSize.Width <= clientSize.Width && imageSize.Height <= clientSize.Height)
                    {
                        // A side already equal to the client side gets exactly 1.0 instead of the
                        // computed quotient.
                        if (imageSize.Width != clientSize.Width)
                        {
                            scaleWidth = ((float)clientSize.Width) / imageSize.Width;
                        }
                        else
                        {
                            scaleWidth = 1.0f;
                        }
                        if (imageSize.Height != clientSize.Height)
                        {
                            scaleHeight = ((float)clientSize.Height) / imageSize.Height;
                        }
                        else
                        {
                            scaleHeight = 1.0f;
                        }
                        if (scaleWidth <= scaleHeight)
                        {
                            scale = scaleWidth;
                        }
                        else
                        {
                            scale = scaleHeight;
                        }
                    }
                    else
                    {
                        // When the image overflows on at least one axis, the smaller ratio shrinks
                        // it to fit. For 200 by 100 in 100 by 100, ratios 0.5 and 1 give 100 by
                        // 50. For 40 by 200, ratios 2.5 and 0.5 take the second branch and give 20
                        // by 100.
                        if (imageSize.Width != clientSize.Width)
                        {
                            scaleWidth = ((float)clientSize.Width) / imageSize.Width;
                        }
                        else
                        {
                            scaleWidth = 1.0f;
                        }
                        if (imageSize.Height != clientSize.Height)
                        {
                            scaleHeight = ((float)clientSize.Height) / imageSize.Height;
                        }
                        else
                        {
                            scaleHeight = 1.0f;
                        }
                        if (scaleWidth <= scaleHeight)
                        {
                            scale = scaleWidth;
                        }
                        else if (scaleHeight <= 1.0f)
                        {
                            scale = scaleHeight;
                        }
                        else
                        {
                            scale = 1.0f;
                        }
                    }

                    // Direction clamps the scale afterwards: DownOnly never enlarges and UpOnly
                    // never shrinks. With UpOnly, the 200 by 100 image above stays 200 by 100 and
                    // overflows; any other direction leaves the scale as computed.
                    switch (_stretchDirection)
                    {
                        case ImageBoxStretchDirection.DownOnly:
                            if (scale > 1.0f)
                            {
                                scale = 1.0f;
                            }
                            break;
                        case ImageBoxStretchDirection.UpOnly:
                            if (scale < 1.0f)
                            {
                                scale = 1.0f;
                            }
                            break;
                    }
                    // ToSize truncates fractional pixels, so a scaled width of 33.9 becomes 33.
                    return new SizeF(imageSize.Width * scale, imageSize.Height * scale).ToSize();
                case ImageBoxStretchMode.UniformToFill:
                    Size clientSizeToFill = ClientSize;
                    float scaleWidthToFill;
                    if (imageSize.Width != clientSizeToFill.Width)
                    {
                        scaleWidthToFill = ((float)clientSizeToFill.Width) / imageSize.Width;
                    }
                    else
                    {
                        scaleWidthToFill = 1.0f;
                    }
                    float scaleHeightToFill;
                    if (imageSize.Height != clientSizeToFill.Height)
                    {
                        scaleHeightToFill = ((float)clientSizeToFill.Height) / imageSize.Height;
                    }
                    else
                    {
                        scaleHeightToFill = 1.0f;
                    }
                    float scaleToFill;
                    // The larger ratio is chosen so that both sides reach or pass the client
                    // edges. For 50 by 50 in 100 by 200, ratios 2 and 4 give 4, so 200 by 200,
                    // which overflows sideways and is cropped evenly by centring. For 200 by 100
                    // in 100 by 100, ratios 0.5 and 1 end at 1, leaving 200 by 100.
                    if (scaleWidthToFill >= scaleHeightToFill)
                    {
                        scaleToFill = scaleWidthToFill;
                    }
                    else if (scaleHeightToFill != 1.0f)
                    {
                        scaleToFill = scaleHeightToFill;
                    }
                    else
                    {
                        scaleToFill = 1.0f;
                    }
                    switch (_stretchDirection)
                    {
                        case ImageBoxStretchDirection.DownOnly:
                            if (scaleToFill > 1.0f)
                            {
                                scaleToFill = 1.0f;
                            }
                            break;
                        case ImageBoxStretchDirection.UpOnly:
                            if (scaleToFill < 1.0f)
                            {
                                scaleToFill = 1.0f;
                            }
                            break;
                    }
                    return new SizeF(imageSize.Width * scaleToFill, imageSize.Height * scaleToFill).ToSize();
                // Fills exactly the client area, ignoring both the aspect ratio and
                // StretchDirection.
                default:
                    return ClientSize;
            }
        }

        /// <summary>
        /// Centres a drawing of imSize in the client area. Offsets go negative when the drawing is
        /// larger, so a 200-wide drawing in a 100-wide client gets x = -50 and overflows evenly.
        /// Integer division drops the odd pixel, so widths 101 and 50 give 25.
        /// </summary>
        public Point CalcDrawingOffset(Size imSize)
        {
            Size clientSize = ClientSize;
            int offsetX = (clientSize.Width - imSize.Width) / 2;
            int offsetY = (clientSize.Height - imSize.Height) / 2;
            return new Point(offsetX, offsetY);
        }

        /// <summary>
        /// Calls may nest, and each one must be matched by EndInit before painting resumes.
        /// </summary>
        public void BeginInit()
        {
            _initCount++;
        }

        /// <summary>
        /// Decrements the nesting count and invalidates once it returns to zero. After two
        /// BeginInit calls, the first EndInit leaves 1 and draws nothing, and the second reaches 0
        /// and repaints. An EndInit with no pending BeginInit is ignored.
        /// </summary>
        public void EndInit()
        {
            if (_initCount > 0)
            {
                // Post-decrement keeps the value from before the decrement for the zero-crossing
                // test below.
                int lastInitCount = _initCount--;
                if (_initCount < 0)
                {
                    _initCount = 0;
                }
                if (lastInitCount > 0 && _initCount == 0)
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Holds the rendering settings that every draw path copies into the Graphics before
        /// drawing. GlobalQuality picks a preset for all three settings, and setting any one
        /// directly switches GlobalQuality to Custom. ImageBox paint code reads the internal fields
        /// directly.
        /// </summary>
        public class ImageBoxRenderOptions
        {
            /// <summary>
            /// Owning control, used to request repaints after a single setting changes.
            /// </summary>
            private ImageBox imageBox;
            private ImageBoxRenderOptionsQuality globalQuality;
            internal CompositingQuality composingQuality;
            internal InterpolationMode interpolationMode;
            internal PixelOffsetMode pixelOffsetMode;

            public ImageBoxRenderOptions(ImageBox owner)
            {
                this.imageBox = owner;
            }

            [DefaultValue(ImageBoxRenderOptionsQuality.Default)]
            [RefreshProperties(RefreshProperties.All)]
            public ImageBoxRenderOptionsQuality GlobalQuality
            {
                get
                {
                    return globalQuality;
                }
                // Only the three fields change here and the owner is not invalidated, so a new
                // preset shows on its next paint. Custom has no case, so choosing it keeps the
                // current values.
                set
                {
                    if (value != globalQuality)
                    {
                        globalQuality = value;
                        switch (value)
                        {
                            case ImageBoxRenderOptionsQuality.Default:
                                composingQuality = CompositingQuality.Default;
                                interpolationMode = InterpolationMode.Default;
                                pixelOffsetMode = PixelOffsetMode.Default;
                                break;
                            case ImageBoxRenderOptionsQuality.Low:
                                composingQuality = CompositingQuality.HighSpeed;
                                interpolationMode = InterpolationMode.Low;
                                pixelOffsetMode = PixelOffsetMode.HighSpeed;
                                break;
                            case ImageBoxRenderOptionsQuality.Medium:
                                composingQuality = CompositingQuality.AssumeLinear;
                                interpolationMode = InterpolationMode.HighQualityBilinear;
                                pixelOffsetMode = PixelOffsetMode.HighSpeed;
                                break;
                            case ImageBoxRenderOptionsQuality.High:
                                composingQuality = CompositingQuality.HighQuality;
                                interpolationMode = InterpolationMode.HighQualityBicubic;
                                pixelOffsetMode = PixelOffsetMode.HighQuality;
                                break;
                        }
                    }
                }
            }

            [RefreshProperties(RefreshProperties.All)]
            public CompositingQuality CompositingQuality
            {
                get
                {
                    return composingQuality;
                }
                set
                {
                    // Invalid is rejected with a plain Exception before any state changes. A new
                    // value marks the preset as Custom and repaints the owner unless a BeginInit
                    // is pending; the other two setters follow the same rule.
                    if (value == CompositingQuality.Invalid)
                    {
                        throw new Exception("Invalid is not allowed !");
                    }
                    if (composingQuality != value)
                    {
                        composingQuality = value;
                        globalQuality = ImageBoxRenderOptionsQuality.Custom;
                        if (imageBox.IsInitialized)
                        {
                            imageBox.Invalidate();
                        }
                    }
                }
            }

            [RefreshProperties(RefreshProperties.All)]
            public InterpolationMode InterpolationMode
            {
                get
                {
                    return interpolationMode;
                }
                set
                {
                    if (value == InterpolationMode.Invalid)
                    {
                        throw new Exception("Invalid is not allowed !");
                    }
                    if (interpolationMode != value)
                    {
                        interpolationMode = value;
                        globalQuality = ImageBoxRenderOptionsQuality.Custom;
                        if (imageBox.IsInitialized)
                        {
                            imageBox.Invalidate();
                        }
                    }
                }
            }

            [RefreshProperties(RefreshProperties.All)]
            public PixelOffsetMode PixelOffsetMode
            {
                get
                {
                    return pixelOffsetMode;
                }
                set
                {
                    if (value == PixelOffsetMode.Invalid)
                    {
                        throw new Exception("Invalid is not allowed !");
                    }
                    if (pixelOffsetMode != value)
                    {
                        pixelOffsetMode = value;
                        globalQuality = ImageBoxRenderOptionsQuality.Custom;
                        if (imageBox.IsInitialized)
                        {
                            imageBox.Invalidate();
                        }
                    }
                }
            }

            #region ShouldSerializeX() Methods

            /// <summary>
            /// Designer serialization hooks found by name. GlobalQuality is written only when it is
            /// not Default, and the three individual settings only when it is Custom, since a
            /// preset reproduces them otherwise.
            /// </summary>
            private bool ShouldSerializeGlobalQuality()
            {
                return globalQuality != ImageBoxRenderOptionsQuality.Default;
            }

            private bool ShouldSerializeCompositingQuality()
            {
                return globalQuality == ImageBoxRenderOptionsQuality.Custom;
            }

            private bool ShouldSerializeInterpolationMode()
            {
                return globalQuality == ImageBoxRenderOptionsQuality.Custom;
            }

            private bool ShouldSerializePixelOffsetMode()
            {
                return globalQuality == ImageBoxRenderOptionsQuality.Custom;
            }

            #endregion
        }

        /// <summary>
        /// Raised after each draw of a non-null frame. That happens on every paint while frames are
        /// set, not only when the index advances.
        /// </summary>
        public event EventHandler AnimationFrameChanged;

        /// <summary>
        /// Raised with the paint arguments just before the current frame is drawn, so handler
        /// drawing lies beneath the frame.
        /// </summary>
        public event PaintEventHandler RenderAnimationFrame;

        protected virtual void OnAnimationFrameChanged(EventArgs e)
        {
            AnimationFrameChanged?.Invoke(this, e);
        }

        protected void OnRenderAnimationFrame(PaintEventArgs e)
        {
            RenderAnimationFrame?.Invoke(this, e);
        }

        #region Animation Properties

        [DefaultValue(100)]
        public int AnimationInterval
        {
            // Values below zero are clamped to 0, and 0 stops the animation. A positive value only
            // updates an existing timer and does not start the animation. The inequality check
            // uses the value from before clamping.
            set
            {
                if (_animationInterval != value)
                {
                    if (value < 0)
                        value = 0;
                    _animationInterval = value;
                    if (value == 0)
                    {
                        StopAnimation();
                    }
                    else
                    {
                        UpdateTimer();
                    }
                }
            }
            get
            {
                return _animationInterval;
            }
        }


        [Browsable(false)]
        public bool AnimationEnabled
        {
            get
            {
                return _animationEnabled;
            }
        }

        [Browsable(false)]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image[] AnimatedImageFrames
        {
            get { return _animatedImageFrames; }
            set
            {
                // Replacing frames while the animation runs throws InvalidOperationException, so
                // StopAnimation must be called first.
                if (_animationEnabled)
                {
                    throw new InvalidOperationException();
                }
                _animatedImageFrames = value;
                // The cached frame size comes from the first element, or Size.Empty for a null,
                // empty or null-first array.
                _animatedFrameSize = (value != null && value.Length != 0 && value[0] != null) ? value[0].Size : Size.Empty;
            }
        }

        /// <summary>
        /// True for any non-empty array, including a single frame that StartAnimation will never
        /// animate.
        /// </summary>
        [Browsable(false)]
        public bool HasAnimatedImageFrames
        {
            get
            {
                Image[] animatedImageFrames = _animatedImageFrames;
                if (animatedImageFrames == null)
                {
                    return false;
                }
                return animatedImageFrames.Length != 0;
            }
        }

        [Browsable(false)]
        public int AnimationFrameIndex
        {
            get
            {
                return _currentFrame;
            }
        }
        #endregion

        #region Animation Methods

        /// <summary>
        /// Starts cycling frames only when visibility has not paused the control, the interval is
        /// positive and there are at least two frames. A hidden control does not start either.
        /// </summary>
        public void StartAnimation()
        {
            if (_animationPaused)
            {
                return;
            }
            if (_animationInterval <= 0)
            {
                return;
            }
            if (_animatedImageFrames == null)
            {
                return;
            }
            if (_animatedImageFrames.Length <= 1)
            {
                return;
            }

            // From another thread, the call is re-run on the control's thread through Invoke,
            // which waits until it finishes.
            if (InvokeRequired)
            {
                Invoke((Action)delegate
                {
                    StartAnimation();
                });

                return;
            }

            if (!Visible)
            {
                return;
            }

            // Re-reading the size here picks up a first element replaced inside the same array
            // after it was assigned.
            _animatedFrameSize = _animatedImageFrames[0].Size;

            _animationEnabled = true;
            if (_animationTimer == null)
            {
                // SynchronizingObject = this makes Elapsed run on the control's thread, so the
                // handler can touch fields and call Refresh. AutoReset keeps the timer firing
                // every interval.
                _animationTimer = new System.Timers.Timer
                {
                    AutoReset = true,
                    SynchronizingObject = this
                };
                _animationTimer.Elapsed += AnimationTimer_Elapsed;
            }
            _animationTimer.Interval = _animationInterval;
            _animationTimer.Start();
        }

        /// <summary>
        /// Marshals to the control's thread, clears the enabled flag and stops any existing timer.
        /// The timer and frame index are kept, so a later StartAnimation resumes from the same
        /// frame.
        /// </summary>
        public void StopAnimation()
        {
            if (InvokeRequired)
            {
                Invoke((Action)delegate
                {
                    StopAnimation();
                });

                return;
            }

            _animationEnabled = false;
            _animationTimer?.Stop();
        }

        /// <summary>
        /// Stops, rewinds to frame 0 and starts again. The restart still goes through
        /// StartAnimation's checks, so a hidden control or a single frame stays stopped at frame 0.
        /// </summary>
        public void ResetAnimation()
        {
            if (InvokeRequired)
            {
                Invoke((Action)delegate
                {
                    ResetAnimation();
                });

                return;
            }

            StopAnimation();
            _currentFrame = 0;
            StartAnimation();
        }

        /// <summary>
        /// Brings an existing timer's interval in line with _animationInterval. No timer is created
        /// here; StartAnimation applies the interval when it makes one.
        /// </summary>
        private void UpdateTimer()
        {
            // The timer's double Interval is compared with the int, and a missing timer counts as
            // 0, so any non-zero interval enters this branch even without a timer.
            if (_animationInterval != (_animationTimer?.Interval ?? 0))
            {
                if (_animationInterval == 0)
                {
                    StopAnimation();
                }
                else
                {
                    if (_animationTimer != null)
                    {
                        _animationTimer.Interval = _animationInterval;
                    }
                }
            }
        }

        /// <summary>
        /// Moves to the next frame on each tick and wraps to 0 after the last, so with three frames
        /// the index runs 0, 1, 2, 0. The wrap happens even when disabled, while the advance needs
        /// _animationEnabled.
        /// </summary>
        private void AnimationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (_animatedImageFrames == null || _currentFrame + 1 >= _animatedImageFrames.Length)
                {
                    _currentFrame = 0;
                }
                else
                {
                    if (_animationEnabled)
                    {
                        _currentFrame++;
                    }
                }
            }
            catch
            {
            }
            // Refresh repaints at once instead of waiting for the message queue, and OnPaint then
            // draws the new frame.
            Refresh();
        }

        /// <summary>
        /// Draws the frame at _currentFrame using the foreground Stretch mode and the first frame's
        /// size. RenderAnimationFrame runs first and a null element is skipped. Any exception while
        /// drawing is caught, so a failing frame leaves the rest of the paint intact.
        /// </summary>
        private void DrawCurrentFrame(PaintEventArgs e)
        {
            try
            {
                if (_animatedImageFrames == null)
                {
                    StopAnimation();
                }

                OnRenderAnimationFrame(e);

                Image img = _animatedImageFrames[_currentFrame];

                if (img != null)
                {
                    var size = CalcDrawingSize(_stretch, _animatedFrameSize);
                    Point offset = CalcDrawingOffset(size);
                    if (_renderQuality != null)
                    {
                        if (_renderQuality.composingQuality != CompositingQuality.Default)
                        {
                            e.Graphics.CompositingQuality = _renderQuality.composingQuality;
                        }
                        if (_renderQuality.interpolationMode != InterpolationMode.Default)
                        {
                            e.Graphics.InterpolationMode = _renderQuality.interpolationMode;
                        }
                        if (_renderQuality.pixelOffsetMode != PixelOffsetMode.Default)
                        {
                            e.Graphics.PixelOffsetMode = _renderQuality.pixelOffsetMode;
                        }
                    }

                    using (ImageAttributes imageAttributes = new ImageAttributes())
                    {
                        imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                        // The source rectangle uses the first frame's size for every frame. After
                        // a 32 by 32 first frame, a 64 by 64 frame has only its top-left 32 by 32
                        // drawn, scaled like the first.
                        e.Graphics.DrawImage(
                            img,
                            new Rectangle(offset, size),
                            0, 0, _animatedFrameSize.Width, _animatedFrameSize.Height,
                            GraphicsUnit.Pixel,
                            imageAttributes
                        );
                    }
                    OnAnimationFrameChanged(EventArgs.Empty);//called when the bitmap is drawn ("render")
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Visibility gates animation. Hiding sets the pause flag and stops; showing clears the
        /// flag before StartAnimation, which would otherwise return at once. The base handler runs
        /// afterwards, so VisibleChanged subscribers see the new animation state.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                _animationPaused = false;
                StartAnimation();
            }
            else
            {
                _animationPaused = true;
                StopAnimation();
            }
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Stops a running animation and disposes the timer, if one was created, before the base
        /// control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(_animationEnabled)
            {
                StopAnimation();
            }
            _animationTimer?.Dispose();
            base.Dispose(disposing);
        }
    }
}
