/*
 * A scrollable Windows Forms control that shows one picture with a drop shadow and a thin frame.
 * The picture sits over a checkerboard when it has transparency or when there is no picture.
 * Setting Image stores a 32bpp premultiplied copy, and CalcPictureBounds lays out four nested
 * rectangles (image, border, shadow, box) that OnPaint draws from. Mouse-wheel zoom (GetScaleSize,
 * then ScalePictureAt) and left-button dragging change those same rectangles in place. SizeMode is
 * the mode the caller chose, while _internalSizeMode is the one layout and painting follow, and it
 * switches to Zoom once the wheel zooms. Two update counters suppress painting until both are back
 * to zero.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using SeldaZa.Drawing;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// The rectangles nest: _imageBounds sits inside _borderBounds (1 pixel more on each side when
    /// the frame is shown), which sits inside _shadowBounds (3 more on each side when the shadow is
    /// shown). _boxBounds equals the outermost of them and drives the drag limits and the cursor
    /// choice.
    /// </summary>
    public class PictureViewer : ScrollableControl
    {
        /// <summary>
        /// The internal update counter is raised first, so paints triggered while styles and layout
        /// are set up are skipped. EndUpdateInternal brings it back to zero and invalidates once.
        /// With no image yet, CalcPictureBounds centres the empty board: with the default 100x100
        /// size and 80x80 board, the board starts at (10,10).
        /// </summary>
        public PictureViewer()
        {
            BeginUpdateInternal();
            CalcPictureBounds();
            // SupportsTransparentBackColor lets BackColor carry alpha. OnPaintBackground then
            // paints the inherited background only for translucent colours, and OnPaint clears
            // with opaque ones.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Writes the base property directly, because the TabStop declared below hides the
            // inherited one.
            base.TabStop = false;
            EndUpdateInternal();
        }

        /// <summary>
        /// Returned by BoardColor while no colour has been set (the field is Color.Empty).
        /// </summary>
        public static Color DefaultBoardColor
        {
            get { return Color.White; }
        }

        public static Color DefaultCheckerColor
        {
            get { return Color.LightGray; }
        }

        /// <summary>
        /// Used by NoImageSize while its field is empty; subclasses may override the 80x80 board.
        /// </summary>
        protected virtual Size DefaultImageSize
        {
            get { return new Size(80, 80); }
        }

        protected override Size DefaultSize
        {
            get { return new Size(100, 100); }
        }

        /// <summary>
        /// When false, OnMouseWheel hands the event straight to the base class and never zooms.
        /// </summary>
        private bool _allowMouseWheel = true;
        [Category("Behaviour")]
        [DefaultValue(true)]
        public bool AllowMouseWheel
        {
            get { return _allowMouseWheel; }
            set
            {
                _allowMouseWheel = value;
            }
        }

        /// <summary>
        /// When true, OnPaint still clears, shadows, frames and paints the checkerboard, but skips
        /// drawing the picture. The DrawImage event still fires with the picture bounds, so a
        /// handler can draw it.
        /// </summary>
        private bool _isOwnerDraw;
        [Category("Behaviour")]
        [DefaultValue(false)]
        public bool IsOwnerDraw
        {
            get { return _isOwnerDraw; }
            set
            {
                _isOwnerDraw = value;
            }
        }

        /// <summary>
        /// True only after BackColor has been given a non-empty colour. Until then the getter
        /// reports SystemColors.AppWorkspace, and ShouldSerializeBackColor uses the flag so the
        /// designer writes out only explicit colours.
        /// </summary>
        private bool _backColorSet;
        public override Color BackColor
        {
            get
            {
                if (!_backColorSet)
                    return SystemColors.AppWorkspace;

                return base.BackColor;
            }

            set
            {
                // Assigning Color.Empty (as ResetBackColor does) clears the flag, so the getter
                // falls back to AppWorkspace.
                _backColorSet = !value.IsEmpty;
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Color.Empty means "use DefaultBoardColor"; ResetBoardColor and ShouldSerializeBoardColor
        /// rely on that.
        /// </summary>
        private Color _boardColor;
        [Category("Appearance")]
        public Color BoardColor
        {
            get
            {
                if (_boardColor == Color.Empty)
                    return DefaultBoardColor;

                return _boardColor;
            }
            set
            {
                if (_boardColor != value)
                {
                    _boardColor = value;

                    // The cached checker brush has both colours baked into its texture, so it is
                    // discarded here and OnPaint rebuilds it lazily from the new colours.
                    if (_checkerBoardBrush != null)
                    {
                        _checkerBoardBrush.Dispose();
                        _checkerBoardBrush = null;
                    }

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Read only by OnMouseDown; false stops a drag from starting. A drag already under way is
        /// unaffected.
        /// </summary>
        private bool _dragable = true;
        [Category("Behaviour")]
        [DefaultValue(true)]
        public bool Dragable
        {
            get { return _dragable; }
            set
            {
                if (value == _dragable)
                    return;
                _dragable = value;
            }
        }

        private Color _checkerColor;
        [Category("Appearance")]
        public Color CheckerColor
        {
            get
            {
                if (_checkerColor == Color.Empty)
                    return DefaultCheckerColor;

                return _checkerColor;
            }
            set
            {
                if (_checkerColor != value)
                {
                    _checkerColor = value;

                    // Same reason as in BoardColor: the cached brush holds the old colour and is
                    // rebuilt on the next paint.
                    if (_checkerBoardBrush != null)
                    {
                        _checkerBoardBrush.Dispose();
                        _checkerBoardBrush = null;
                    }

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Builds a new 20x20 bitmap on every read. The top-left and bottom-right 10x10 squares are
        /// in CheckerColor and the other two are in BoardColor, so tiling it gives alternating
        /// 10-pixel checks. The caller owns the bitmap; it is read only when OnPaint creates
        /// _checkerBoardBrush.
        /// </summary>
        private Image CheckerBoardImage
        {
            get
            {
                var bm = new Bitmap(20, 20, PixelFormat.Format32bppPArgb);
                using (var g = Graphics.FromImage(bm))
                {
                    g.Clear(BoardColor);

                    using (Brush b = new SolidBrush(CheckerColor))
                    {
                        g.FillRectangle(b, 0, 0, 10, 10);
                        g.FillRectangle(b, 10, 10, 10, 10);
                    }
                }

                return bm;
            }
        }

        /// <summary>
        /// Created lazily in OnPaint, dropped when either checker colour changes, disposed in
        /// Dispose.
        /// </summary>
        private TextureBrush _checkerBoardBrush;

        /// <summary>
        /// Index 0 is the 6x6 corner tile and index 1 is the 3x3 edge tile, both from
        /// CreateShadowBrushes. Their colours mix black with BackColor, so OnBackColorChanged
        /// discards them and OnPaint recreates them when null.
        /// </summary>
        private TextureBrush[] _brShadows;

        /// <summary>
        /// The caller's Image reference is kept as given; the control draws from its own copy in
        /// _oimage and never disposes _image.
        /// </summary>
        private Image _image;
        [Category("Appearance")]
        [DefaultValue(null)]
        public Image Image
        {
            get
            {
                return _image;
            }
            // There is no equality check, so assigning the same image again rebuilds the copy.
            // Every assignment also resets _internalSizeMode to _sizeMode, undoing a wheel zoom's
            // switch to Zoom, while _imageScale keeps its last value.
            set
            {
                _image = value;

                if (_oimage != null)
                {
                    _oimage.Dispose();
                    _oimage = null;
                }

                if (_oimage2 != null)
                {
                    _oimage2.Dispose();
                    _oimage2 = null;
                }

                _internalSizeMode = _sizeMode;

                if (value != null)
                {
                    _cachedImageSize = value.Size;

                    // The copy has the image's pixel size and a 32bpp premultiplied format.
                    // Passing explicit width and height makes DrawImage fill it pixel for pixel
                    // instead of sizing by the image's resolution.
                    var bm = new Bitmap(_cachedImageSize.Width, _cachedImageSize.Height, PixelFormat.Format32bppPArgb);
                    using (var g = Graphics.FromImage(bm))
                    {
                        g.DrawImage(value, 0, 0, _cachedImageSize.Width, _cachedImageSize.Height);
                    }
                    _oimage = bm;

                    // This flag chooses whether OnPaint lays down the checkerboard and whether it
                    // blends (SourceOver) or copies (SourceCopy) the picture.
                    _imageContainsTransparency = ImageTools.IsAlphaImage(value);

                    CalcPictureBounds();

                    Invalidate();
                }
                else
                {
                    // An empty cached size marks "no picture" for the scale arithmetic;
                    // CalcPictureBounds then uses NoImageSize.
                    _cachedImageSize = Size.Empty;
                    _imageContainsTransparency = false;

                    // With a null picture the empty board is painted in place of the old one.
                    CalcPictureBounds();

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The control-owned copy drawn by OnPaint; disposed whenever Image is reassigned and in
        /// Dispose.
        /// </summary>
        private Image _oimage;
        private Image _oimage2;
        /// <summary>
        /// Pixel size of the current image; every scale calculation divides by it or multiplies it.
        /// </summary>
        private Size _cachedImageSize;
        private bool _imageContainsTransparency;

        /// <summary>
        /// 1 means 100%. The setter clamps the value to scaleMin..scaleMax (0.025..32), but
        /// ScalePictureAt writes the field directly.
        /// </summary>
        private double _imageScale = 1;
        [Category("Appearance")]
        [DefaultValue(1D)]
        public double ImageScale
        {
            get
            {
                return _imageScale;
            }
            // Out-of-range values are clamped, for example 50 becomes 32 and 0.01 becomes 0.025.
            // Layout is redone only while the chosen SizeMode is Zoom; in other modes the value is
            // only stored. ImageScaleChanged fires whenever the clamped value differs from the old
            // one, whatever the mode.
            set
            {
                if (value > scaleMax)
                    value = scaleMax;
                else if (value < scaleMin)
                    value = scaleMin;

                if (_imageScale != value)
                {
                    _imageScale = value;

                    if (_sizeMode == PictureViewerSizeMode.Zoom)
                    {
                        CalcPictureBounds();

                        if (_image != null)
                            Invalidate();
                    }

                    OnImageScaleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Size of the empty board shown when Image is null. An empty field means DefaultImageSize.
        /// </summary>
        private Size _noImageSize;
        [Category("Appearance")]
        public Size NoImageSize
        {
            get
            {
                if (_noImageSize.IsEmpty)
                    return DefaultImageSize;

                return _noImageSize;
            }
            set
            {
                if (value != _noImageSize)
                {
                    _noImageSize = value;
                    CalcPictureBounds();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// With None the mouse wheel never zooms. The ZoomIn options raise the lowest wheel scale
        /// in GetMinimunScale to the fit-to-window scale, and ZoomInImageSize caps that bound at 1.
        /// </summary>
        private PictureViewerSizeModeOption _sizeModeOption = PictureViewerSizeModeOption.None;
        [Category("Behaviour")]
        [DefaultValue(PictureViewerSizeModeOption.None)]
        public PictureViewerSizeModeOption SizeModeOption
        {
            get { return _sizeModeOption; }
            set
            {
                if (_sizeModeOption == value) return;
                _sizeModeOption = value;
            }
        }

        /// <summary>
        /// Both fields start at the enum's zero value. The internal mode equals the chosen one
        /// until a wheel zoom moves it to Zoom. Assigning Image or SizeMode, or wheeling out to the
        /// minimum scale, sets it back.
        /// </summary>
        private PictureViewerSizeMode _sizeMode = 0;
        private PictureViewerSizeMode _internalSizeMode = 0;
        [Category("Behaviour")]
        [DefaultValue(PictureViewerSizeMode.AutoSize)]
        public PictureViewerSizeMode SizeMode
        {
            get
            {
                return _sizeMode;
            }
            // Setting both fields discards any wheel-zoom override. Layout runs without the offset
            // flag, so the picture is centred again.
            set
            {
                if (_sizeMode != value)
                {
                    _sizeMode = value;
                    _internalSizeMode = value;
                    CalcPictureBounds();
                    Invalidate();

                    OnSizeModeChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The on-screen size of the laid-out picture after scaling, not the pixel size of Image.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size ImageSize
        {
            get
            {
                return _imageBounds.Size;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Rectangle ImageBounds
        {
            get
            {
                return _imageBounds;
            }
        }

        /// <summary>
        /// Can report Zoom after a wheel zoom even though SizeMode still holds another mode.
        /// </summary>
        [Browsable(false)]
        public PictureViewerSizeMode CurrentSizeMode
        {
            get
            {
                return _internalSizeMode;
            }
        }

        /// <summary>
        /// Returns 1 without an image and in AutoSize, even though AutoSize fits the picture to the
        /// window. For any other mode it returns _imageScale.
        /// </summary>
        [Browsable(false)]
        public double CurrentImageScale
        {
            get
            {
                if (Image != null)
                {
                    switch (_internalSizeMode)
                    {
                        case PictureViewerSizeMode.AutoSize:
                            return 1D;
                        default:
                            return _imageScale;
                    }
                }

                return 1D;
            }
        }

        /// <summary>
        /// The setter only repaints. The 1-pixel margin reserved around the picture changes only
        /// when CalcPictureBounds or ScalePictureAt next runs.
        /// </summary>
        private bool _showImageBorder = true;
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool ShowImageBorder
        {
            get { return _showImageBorder; }
            set
            {
                if (value == _showImageBorder)
                    return;
                _showImageBorder = value;
                Invalidate();
            }
        }

        /// <summary>
        /// As with the border, the 3-pixel shadow margin in the rectangles is recomputed only by
        /// the next layout pass; this setter just repaints.
        /// </summary>
        private bool _showImageShadow = true;
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool ShowImageShadow
        {
            get { return _showImageShadow; }
            set
            {
                if (value == _showImageShadow)
                    return;
                _showImageShadow = value;
                Invalidate();
            }
        }

        /// <summary>
        /// This and the following overrides forward unchanged to the base control and only hide the
        /// properties from the property grid and designer serialization.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

        /// <summary>
        /// The setter discards every value, so Text keeps whatever the base control holds.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
            }
        }

        /// <summary>
        /// Raised from OnPaint after the picture is drawn, only when the image bounds are
        /// non-empty. The Graphics clip is still limited to the picture area while handlers run.
        /// </summary>
        public event DrawImageEventHandler DrawImage;
        public event EventHandler ImageScaleChanged;
        public event EventHandler SizeModeChanged;

        protected virtual void OnImageScaleChanged(EventArgs e)
        {
            if (ImageScaleChanged != null)
                ImageScaleChanged(this, e);
        }

        protected virtual void OnSizeModeChanged(EventArgs e)
        {
            if (SizeModeChanged != null)
                SizeModeChanged(this, e);
        }

        /// <summary>
        /// Nothing is painted while either update counter is above zero. An opaque BackColor is
        /// filled by OnPaint around the picture, so the inherited background is painted here only
        /// for translucent colours.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (_beginupdateCount > 0 || _beginupdateCountInternal > 0)
                return;

            if (GetStyle(ControlStyles.SupportsTransparentBackColor))
            {
                if (this.BackColor.A < 255)
                    base.OnPaintBackground(e);
            }
        }

        /// <summary>
        /// Paint order: background outside the frame, shadow, frame, checkerboard and picture
        /// clipped to the image rectangle, DrawImage handlers, base Paint handlers with the full
        /// clip, and last the zoom overlay so it sits on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (_beginupdateCount > 0 || _beginupdateCountInternal > 0)
                return;

            Graphics g = e.Graphics;
            SmoothingMode oldSmoothingMode = g.SmoothingMode;
            CompositingMode oldCompositingMode = g.CompositingMode;
            // Starts from the frame rectangle; the same variable is reused below for the shadow
            // box and then the image rectangle.
            Rectangle bounds = _borderBounds;

            // Fill area outside image..
            //

            Region oldClip = g.Clip;
            // Excluding the framed area keeps the clear from wiping the picture region, which is
            // painted below.
            g.ExcludeClip(bounds);

            // A translucent BackColor is not cleared here; the parent background drawn in
            // OnPaintBackground shows through instead.
            if (!GetStyle(ControlStyles.SupportsTransparentBackColor) || BackColor.A >= 255)
                g.Clear(BackColor);

            g.Clip = oldClip;

            // Draw image..
            //

            bounds.Inflate(3, 3);

            // After the unnumbered Inflate(3,3) and the Inflate(-1,-1) below, the shadow box is
            // the frame grown by 2 pixels on each side. For example, a frame at (10,10) sized
            // 100x80 becomes (8,8) sized 104x84.
            if (_showImageShadow)
            {
                g.SmoothingMode = SmoothingMode.None;

                if (_brShadows == null)
                    CreateShadowBrushes();

                bounds.Inflate(-1, -1);

                // Corner pieces are at most 6 pixels and at most half the box, so the corners
                // never overlap on a tiny picture. A box 8 pixels wide gives 4-pixel corners.
                int sw0 = Math.Min(6, bounds.Width / 2), sh0 = Math.Min(6, bounds.Height / 2);

                // One tile serves all four corners: each fill resets the brush transform, rotates
                // it by 0, 90, 180 or 270 degrees and translates it so the tile's shaded side
                // faces outward at that corner.
                _brShadows[0].ResetTransform();

                _brShadows[0].TranslateTransform(bounds.X, bounds.Y);
                g.FillRectangle(_brShadows[0], bounds.X, bounds.Y, sw0, sh0);

                _brShadows[0].ResetTransform();
                _brShadows[0].RotateTransform(90, MatrixOrder.Append);
                _brShadows[0].TranslateTransform(bounds.Right - 6 - 1, bounds.Y, MatrixOrder.Append);
                g.FillRectangle(_brShadows[0], bounds.Right - sw0, bounds.Y, sw0, sh0);

                _brShadows[0].ResetTransform();
                _brShadows[0].RotateTransform(180, MatrixOrder.Append);
                _brShadows[0].TranslateTransform(bounds.Right - 6 - 1, bounds.Bottom - 6 - 1, MatrixOrder.Append);
                g.FillRectangle(_brShadows[0], bounds.Right - sw0, bounds.Bottom - sw0, sw0, sw0);

                _brShadows[0].ResetTransform();
                _brShadows[0].RotateTransform(270, MatrixOrder.Append);
                _brShadows[0].TranslateTransform(bounds.X, bounds.Bottom - 6 - 1, MatrixOrder.Append);
                g.FillRectangle(_brShadows[0], bounds.X, bounds.Bottom - sw0, sw0, sw0);

                // The edge brushes are offset by the full 6-pixel corner tile. The edge lengths
                // are the box minus two corner pieces: a 104-wide box gives a 92-pixel top and
                // bottom strip, each 3 pixels thick.
                int ix0 = 6, iy0 = 6;
                int sw2 = bounds.Width - sw0 * 2, sh2 = bounds.Height - sh0 * 2;

                _brShadows[1].ResetTransform();
                _brShadows[1].TranslateTransform(bounds.X + ix0, bounds.Y);
                g.FillRectangle(_brShadows[1], bounds.X + sw0, bounds.Y, sw2, 3);

                _brShadows[1].ResetTransform();
                _brShadows[1].RotateTransform(90, MatrixOrder.Append);
                _brShadows[1].TranslateTransform(bounds.Right - 3 - 1, bounds.Y + iy0, MatrixOrder.Append);
                g.FillRectangle(_brShadows[1], bounds.Right - 3, bounds.Y + sh0, 3, sh2);

                _brShadows[1].ResetTransform();
                _brShadows[1].RotateTransform(180, MatrixOrder.Append);
                _brShadows[1].TranslateTransform(bounds.X + ix0, bounds.Bottom - 3 - 1, MatrixOrder.Append);
                g.FillRectangle(_brShadows[1], bounds.X + sw0, bounds.Bottom - 3, sw2, 3);

                _brShadows[1].ResetTransform();
                _brShadows[1].RotateTransform(270, MatrixOrder.Append);
                _brShadows[1].TranslateTransform(bounds.X, bounds.Y + iy0, MatrixOrder.Append);
                g.FillRectangle(_brShadows[1], bounds.X, bounds.Y + sh0, 3, sh2);

                // Only smoothing was changed in the shadow block, so only smoothing is restored
                // here.
                g.SmoothingMode = oldSmoothingMode;
            }

            // Draw thin frame..
            if (_showImageBorder)
            {
                // DrawRectangle's pen covers one extra pixel on the right and bottom, so reducing
                // the width and height by 1 keeps the 1-pixel frame inside _borderBounds, just
                // around the image. SourceCopy writes the frame colour without blending.
                bounds = new Rectangle(_borderBounds.X, _borderBounds.Y, _borderBounds.Width - 1, _borderBounds.Height - 1);
                g.CompositingMode = CompositingMode.SourceCopy;
                g.DrawRectangle(SystemPens.WindowFrame, bounds);
            }

            // In AutoSize with no room left, CalcPictureBounds sets an empty size, so the else
            // branch below only restores the modes.
            bounds = _imageBounds;

            if (bounds.Width > 0 && bounds.Height > 0)
            {
                // Clipping to the picture keeps the checkerboard, the picture and any DrawImage
                // handler off the frame and the shadow.
                g.IntersectClip(bounds);

                // Draw checker board..
                //

                if (_image == null || _imageContainsTransparency)
                {
                    // The brush is translated to the picture's corner so the checks start at its
                    // top-left wherever the picture is panned. The transform is reset afterwards
                    // because the same brush is reused on the next paint.
                    if (_checkerBoardBrush == null)
                        _checkerBoardBrush = new TextureBrush(CheckerBoardImage, WrapMode.Tile);

                    _checkerBoardBrush.TranslateTransform(bounds.X, bounds.Y);
                    g.CompositingMode = CompositingMode.SourceCopy;
                    g.FillRectangle(_checkerBoardBrush, bounds);
                    _checkerBoardBrush.ResetTransform();
                }

                if (!_isOwnerDraw)
                {
                    if (_image != null)
                    {
                        // SourceOver blends transparent pixels over the checkerboard; an opaque
                        // picture is copied with SourceCopy, which skips blending.
                        if (_imageContainsTransparency)
                            g.CompositingMode = CompositingMode.SourceOver;
                        else
                            g.CompositingMode = CompositingMode.SourceCopy;

                        Size imageSize = _cachedImageSize;
                        // Pictures above 196608 pixels (512x384 is exactly that many, so it does
                        // not count) get explicit quality settings, which are saved and restored
                        // around the draw. An unscaled draw uses the fastest settings; a scaled
                        // one keeps high interpolation for quality. Smaller pictures are drawn
                        // with whatever settings the Graphics already has.
                        if (imageSize.Width * imageSize.Height > 196608)
                        {
                            CompositingQuality oldq = g.CompositingQuality;
                            PixelOffsetMode oldo = g.PixelOffsetMode;
                            SmoothingMode oldm = g.SmoothingMode;
                            InterpolationMode oldc = g.InterpolationMode;

                            if (imageSize == bounds.Size)
                            {
                                g.CompositingQuality = CompositingQuality.HighSpeed;
                                g.PixelOffsetMode = PixelOffsetMode.None;
                                g.SmoothingMode = SmoothingMode.None;
                                g.InterpolationMode = InterpolationMode.Default;
                            }
                            else
                            {
                                g.CompositingQuality = CompositingQuality.HighSpeed;
                                g.PixelOffsetMode = PixelOffsetMode.HighSpeed;
                                g.SmoothingMode = SmoothingMode.HighSpeed;
                                g.InterpolationMode = InterpolationMode.High;
                            }

                            using (var ia = new ImageAttributes())
                            {
                                // With TileFlipXY, interpolation at the picture's edges samples
                                // mirrored pixels instead of the empty area beyond them.
                                ia.SetWrapMode(WrapMode.TileFlipXY);
                                // The control's own copy is preferred; the caller's image is drawn
                                // only if no copy exists.
                                g.DrawImage((_oimage != null) ? _oimage : _image, bounds, ia);
                            }

                            g.CompositingQuality = oldq;
                            g.PixelOffsetMode = oldo;
                            g.SmoothingMode = oldm;
                            g.InterpolationMode = oldc;
                        }
                        else
                        {
                            using (var ia = new ImageAttributes())
                            {
                                ia.SetWrapMode(WrapMode.TileFlipXY);
                                g.DrawImage((_oimage != null) ? _oimage : _image, bounds, ia);
                            }
                        }
                    }
                }

                // Undoes the SourceCopy set by the frame or checkerboard and any smoothing change
                // before handlers run.
                g.SmoothingMode = oldSmoothingMode;
                g.CompositingMode = oldCompositingMode;

                // Runs even in owner-draw mode; this is where an owner-draw handler paints the
                // picture.
                OnDrawImage(bounds, e);
            }
            else
            {
                g.SmoothingMode = oldSmoothingMode;
                g.CompositingMode = oldCompositingMode;
            }

            // The full clip is restored before the base Paint event and the overlay, so both can
            // draw anywhere in the client area.
            g.Clip = oldClip;

            base.OnPaint(e);

            // The overlay stays visible for one second after the last wheel zoom; see
            // InitODSTimer.
            if (_stateOsdScaleVisible)
            {
                DrawOSDScale(e.Graphics, _imageScale);
            }
        }

        /// <summary>
        /// For subclasses that build the event arguments themselves; OnPaint uses the overload
        /// below.
        /// </summary>
        protected virtual void OnDrawImage(DrawImageEventArg e)
        {

            if (DrawImage != null)
            {
                DrawImage(this, e);
            }

        }

        /// <summary>
        /// Builds the event arguments only when a handler is attached.
        /// </summary>
        protected virtual void OnDrawImage(Rectangle bounds, PaintEventArgs e)
        {
            if (DrawImage != null)
            {
                DrawImage(this, new DrawImageEventArg(bounds, e));
            }
        }

        /// <summary>
        /// Draws a 75% opaque white box (alpha (int)(255*0.75) = 191) 4 pixels from the left and
        /// bottom edges of the control. Its size follows the font height: with a height of 13,
        /// integer division gives width (13/2)*8 = 48 and height 22. The text is the scale as a
        /// truncated percentage, so 0.333 shows "33 %".
        /// </summary>
        private void DrawOSDScale(Graphics graphics, double scale)
        {
            using (var solidBrush = new SolidBrush(Color.FromArgb((int)((double)byte.MaxValue * 0.75), Color.White)))
            {
                var h = Font.Height;
                var w = (h / 2) * 8;
                int py = h + 9;
                var r0 = new Rectangle(4, this.Height - py - 4, w, py);
                graphics.FillRectangle(solidBrush, r0);

                // The using block disposes the StringFormat once the text is drawn.
                var flags = new StringFormat();
                flags.Alignment = StringAlignment.Center;
                flags.LineAlignment = StringAlignment.Center;
                flags.FormatFlags = StringFormatFlags.NoWrap;
                using (var stringFormat = flags)
                    graphics.DrawString((int)(scale * 100D) + " %", Font, Brushes.Black, r0, stringFormat);
            }
        }

        /// <summary>
        /// The 1-second timer is created on first use. Later calls stop and restart it, so a run of
        /// wheel steps keeps the overlay up until one second after the last step.
        /// </summary>
        private void InitODSTimer()
        {
            if (osdTimer == null)
            {
                osdTimer = new Timer
                {
                    Interval = 1000,
                };
                osdTimer.Tick += OsdTimer_Tick;
            }
            else
            {
                osdTimer.Stop();
            }

            _stateOsdScaleVisible = true;
            Invalidate();

            osdTimer.Start();
        }

        /// <summary>
        /// Stopping the timer makes it fire once per zoom burst; clearing the flag and invalidating
        /// removes the overlay.
        /// </summary>
        private void OsdTimer_Tick(object sender, EventArgs e)
        {
            osdTimer.Stop();
            _stateOsdScaleVisible = false;
            Invalidate();
        }

        /// <summary>
        /// Created by InitODSTimer and stopped and released in Dispose.
        /// </summary>
        private Timer osdTimer;
        private bool _stateOsdScaleVisible;
        /// <summary>
        /// Layout uses offset mode, so a panned or zoomed picture keeps its position where it can
        /// instead of jumping to the centre. The change event compares the scale reported before
        /// layout with _imageScale. For example, in AutoSize with an image and _imageScale at 2,
        /// the reported scale is 1, so every resize raises ImageScaleChanged.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            double oldScale = this.CurrentImageScale;

            CalcPictureBounds(true);
            Invalidate();

            if (oldScale != _imageScale)
                OnImageScaleChanged(EventArgs.Empty);

            base.OnSizeChanged(e);
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);

            // The shadow tiles mix black with BackColor, so they are thrown away and OnPaint
            // builds new ones from the new colour. The checker brush does not depend on BackColor
            // and is kept.
            if (_brShadows != null)
            {
                _brShadows[0].Dispose();
                _brShadows[1].Dispose();
                _brShadows = null;
            }
        }

        /// <summary>
        /// Refreshes the pan cursor on entry, because zooming or resizing may have changed whether
        /// the picture overflows.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            SetDragCursor();

            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            SetDragCursor();

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// A drag starts only when dragging is allowed, the picture is not in AutoSize, there is an
        /// image and the left button is pressed. The start point is kept for the drag-size
        /// threshold, and the origin is moved on each step to measure incremental motion.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (_dragable && _internalSizeMode != PictureViewerSizeMode.AutoSize
                && e.Button == MouseButtons.Left
                && _image != null)
            {
                dragBegin = true;

                dragOrigin = e.Location;
                dragStartLocation = e.Location;
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Becomes true once the pointer has moved past the system drag size, and stays true until
        /// the button is released. OnClick reads it to swallow the click that ends a drag.
        /// </summary>
        private bool _stateDragged;
        private bool dragBegin = false;
        private Point dragStartLocation;
        private Point dragOrigin;

        /// <summary>
        /// Nothing moves until the pointer leaves the drag rectangle around the press point. If
        /// DragSize were 4x4, a move from (100,100) to (102,101) would not pan.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (dragBegin)
            {
                var p0 = dragStartLocation;
                var p1 = e.Location;
                Size dSize = SystemInformation.DragSize;

                // Absolute distances from the press point, computed by hand so the test below
                // works in every direction.
                int xx = p0.X - p1.X;
                int yy = p0.Y - p1.Y;
                if (xx < 0)
                    xx *= -1;

                if (yy < 0)
                    yy *= -1;

                if (xx >= dSize.Width || yy >= dSize.Height)
                {
                    _stateDragged = true;
                    // Drag
                    var dSize1 = this.ClientSize;
                    // The two axes are handled separately, and an axis pans only when the box is
                    // larger than the client area in that direction.
                    int min = 0, mcx, tmin, tmcx;

                    // The new left edge is clamped to the range from client width minus box width
                    // up to 0, so no gap appears at either side. With client 300 and box 500 the
                    // range is -200..0. A box at -50 dragged 80 pixels right gives 30, which is
                    // clamped to 0, so all four rectangles shift by 50.
                    if (dSize1.Width < _boxBounds.Width)
                    {
                        tmin = min = 0;
                        tmcx = mcx = _boxBounds.Width;
                        int dx = dragOrigin.X - e.X;
                        int nleft = _boxBounds.X - dx;

                        if (nleft > tmin)
                            nleft = tmin;
                        if (nleft + tmcx < dSize1.Width)
                            nleft = dSize1.Width - tmcx;

                        int dnleft = nleft - _boxBounds.X;
                        _boxBounds.X = nleft;
                        _shadowBounds.X += dnleft;
                        _borderBounds.X += dnleft;
                        _imageBounds.X += dnleft;
                    }

                    // Same clamping vertically; the variable names dx and nleft are reused for the
                    // Y axis.
                    if (dSize1.Height < _boxBounds.Height)
                    {
                        tmin = min = 0;
                        tmcx = mcx = _boxBounds.Height;
                        int dx = dragOrigin.Y - e.Y;
                        int nleft = _boxBounds.Y - dx;

                        if (nleft > tmin)
                            nleft = tmin;
                        if (nleft + tmcx < dSize1.Height)
                            nleft = dSize1.Height - tmcx;

                        int dnleft = nleft - _boxBounds.Y;
                        _boxBounds.Y = nleft;
                        _shadowBounds.Y += dnleft;
                        _borderBounds.Y += dnleft;
                        _imageBounds.Y += dnleft;
                    }

                    // The next move is measured from here, so each step pans by its own delta.
                    dragOrigin = e.Location;

                    Invalidate();
                }
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Clears all drag state. Windows Forms raises Click before MouseUp, so OnClick still sees
        /// the drag flags that are cleared here.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (dragBegin)
            {
                dragBegin = false;
                dragOrigin = Point.Empty;
                dragStartLocation = Point.Empty;
                _stateDragged = false;
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// A click that ends a drag is swallowed. So is a click released outside the drag rectangle
        /// around the press point. When the arguments carry no location, the current cursor
        /// position in client coordinates is used.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (dragBegin)
            {
                if (_stateDragged)
                    return;

                var p0 = dragStartLocation;
                var p1 = e is MouseEventArgs ? ((MouseEventArgs)e).Location : this.PointToClient(MousePosition);
                Size dSize = SystemInformation.DragSize;

                int xx = p0.X - p1.X;
                int yy = p0.Y - p1.Y;
                if (xx < 0)
                    xx *= -1;

                if (yy < 0)
                    yy *= -1;

                if (xx >= dSize.Width || yy >= dSize.Height)
                {
                    return;
                }
            }

            base.OnClick(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (_allowMouseWheel)
            {
                // Wheel messages from Windows Forms carry HandledMouseEventArgs; Mono passes a
                // plain MouseEventArgs, which is never handled yet.
                HandledMouseEventArgs he = e as HandledMouseEventArgs;
                // An event already marked handled does nothing further, not even the base handler.
                if (he == null || !he.Handled)
                {
                    if (_image != null)
                    {
                        if (e.Delta != 0)
                        {
                            // The next wheel step is raised to at least the minimum scale and then
                            // applied around the cursor, so the point under the pointer stays put.
                            // The pan cursor and the scale overlay are refreshed afterwards.
                            if (SizeModeOption != PictureViewerSizeModeOption.None)
                            {
                                double zoomSize = GetScaleSize(e.Delta > 0);
                                double minScale = GetMinimunScale();

                                // For example, with ZoomInAutoSize and a fit scale of 0.4,
                                // wheeling out from 0.5 yields 0.33, which is raised to 0.4.
                                if (minScale > zoomSize)
                                    zoomSize = minScale;

                                ScalePictureAt(zoomSize, e.Location);

                                // Wheeling out to the minimum returns the internal mode to the
                                // chosen SizeMode. The change event fires even though the scale
                                // value itself may not have changed.
                                if (e.Delta < 0
                                      && minScale == zoomSize
                                      && _internalSizeMode != _sizeMode)
                                {
                                    _internalSizeMode = _sizeMode;
                                    OnImageScaleChanged(EventArgs.Empty);
                                }

                                SetDragCursor();
                                InitODSTimer();
                            }
                        }
                    }

                    // The base handler runs and the event is marked handled whenever wheel use is
                    // allowed and the event was not handled before, even if no zoom happened, so
                    // parent containers do not scroll as well.
                    base.OnMouseWheel(e);
                    if (he != null)
                        he.Handled = true;
                }
                return;
            }
            else
            {
                base.OnMouseWheel(e);
            }
        }

        /// <summary>
        /// Lets other code feed a wheel event to this control, with a location already in this
        /// control's client coordinates.
        /// </summary>
        public void PerformMouseWheel(MouseEventArgs e)
        {
            OnMouseWheel(e);
        }

        /// <summary>
        /// With a source control, the location is converted from that control's client coordinates
        /// to this control's through screen coordinates and wrapped in HandledMouseEventArgs.
        /// Afterwards the Handled result is copied back onto the caller's arguments when they carry
        /// that flag. Without a source control, the arguments pass through unchanged.
        /// </summary>
        public void PerformMouseWheel(Control sourceControl, MouseEventArgs e)
        {
            HandledMouseEventArgs he = e as HandledMouseEventArgs;
            if (he == null || !he.Handled)
            {
                MouseEventArgs e2;
                if (sourceControl != null)
                {
                    var p = this.PointToClient(sourceControl.PointToScreen(e.Location));
                    e2 = new HandledMouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta, he != null ? he.Handled : false);
                }
                else
                {
                    e2 = e;
                }

                if (he == null || !he.Handled)
                {
                    OnMouseWheel(e2);

                    if (he != null)
                        he.Handled = ((HandledMouseEventArgs)e2).Handled;
                }
            }
        }

        /// <summary>
        /// Lowest scale the wheel may reach. In AutoSize and Zoom, ZoomInAutoSize gives the
        /// fit-to-window scale: fitted width divided by pixel width, so 400 of 1600 pixels gives
        /// 0.25. ZoomInImageSize caps that value at 1, ImageSize is fixed at 1, and every other
        /// case allows scaleMin (0.025).
        /// </summary>
        private double GetMinimunScale()
        {
            double minScale;

            switch (_internalSizeMode)
            {
                case PictureViewerSizeMode.AutoSize:
                case PictureViewerSizeMode.Zoom:
                    if (_sizeModeOption == PictureViewerSizeModeOption.ZoomInAutoSize)
                    {
                        var imgSize0 = CalcAutoSize();
                        minScale = (double)imgSize0.Width / (double)_cachedImageSize.Width;
                    }
                    else if (_sizeModeOption == PictureViewerSizeModeOption.ZoomInImageSize)
                    {
                        var imgSize0 = CalcAutoSize();
                        minScale = Math.Min(1D, (double)imgSize0.Width / (double)_cachedImageSize.Width);
                    }
                    else
                    {
                        minScale = scaleMin;
                    }
                    break;
                case PictureViewerSizeMode.ImageSize:
                    minScale = 1D;
                    break;

                default:
                    minScale = scaleMin;
                    break;
            }

            return minScale;
        }

        /// <summary>
        /// Highest scale by mode: in AutoSize, ZoomOutAutoSize gives 1, ZoomOutImageSize gives the
        /// fit scale capped at 1, and other options give scaleMax. ImageSize is fixed at 1, and
        /// Zoom and any other mode allow scaleMax.
        /// </summary>
        private double GetMaximunScale()
        {
            double maxScale;

            switch (_internalSizeMode)
            {
                case PictureViewerSizeMode.AutoSize:
                    if (_sizeModeOption == PictureViewerSizeModeOption.ZoomOutAutoSize)
                    {
                        maxScale = 1D;
                    }
                    else if (_sizeModeOption == PictureViewerSizeModeOption.ZoomOutImageSize)
                    {
                        var imgSize0 = CalcAutoSize();
                        maxScale = Math.Min(1D, (double)imgSize0.Width / (double)_cachedImageSize.Width);

                        if (maxScale > 1D)
                            maxScale = 1D;
                    }
                    else
                    {
                        maxScale = scaleMax;
                    }
                    break;
                case PictureViewerSizeMode.ImageSize:
                    maxScale = 1D;
                    break;
                case PictureViewerSizeMode.Zoom:
                default:
                    maxScale = scaleMax;
                    break;
            }

            return maxScale;
        }

        /// <summary>
        /// Works out the next wheel step from the scale currently on screen. In AutoSize that is
        /// the on-screen width divided by the pixel width; ImageSize counts as 1; Zoom uses
        /// _imageScale. Below 100% the fixed stops are 0.05, 0.1, 0.25, 0.33, 0.5, 0.66, 0.75 and
        /// 1.
        /// </summary>
        private double GetScaleSize(bool zoomIn = true)
        {
            double zoomSize;
            double curScale;

            switch (_internalSizeMode)
            {
                case PictureViewerSizeMode.AutoSize:
                    curScale = (double)_imageBounds.Width / (double)_cachedImageSize.Width;
                    break;
                case PictureViewerSizeMode.ImageSize:
                    curScale = 1D;
                    break;
                case PictureViewerSizeMode.Zoom:
                default:
                    curScale = _imageScale;
                    break;
            }

            if (zoomIn)
            {
                // Zooming in below 1 picks the first stop strictly above the current scale: 0.4
                // gives 0.5, and 0.75 gives 1.
                if (curScale < 1D)
                {
                    if (curScale < 0.05D)
                    {
                        zoomSize = 0.05D;
                    }
                    else if (curScale < 0.1D)
                    {
                        zoomSize = 0.1D;
                    }
                    else if (curScale < 0.25D)
                    {
                        zoomSize = 0.25D;
                    }
                    else if (curScale < 0.33D)
                    {
                        zoomSize = 0.33D;
                    }
                    else if (curScale < 0.5D)
                    {
                        zoomSize = 0.5D;
                    }
                    else if (curScale < 0.66D)
                    {
                        zoomSize = 0.66D;
                    }
                    else if (curScale < 0.75D)
                    {
                        zoomSize = 0.75D;
                    }
                    else
                    {
                        zoomSize = 1D;
                    }
                }
                else
                {
                    // intCurScale is the whole part times 100, and cur is the fraction in
                    // hundredths. For 1.3: intCurScale is 100, and Math.Round(1300, 2) % 1000 / 10
                    // gives 30. Below 2 the step is 25%, so 1.3 gives 1.5. From 2 upward the step
                    // is 50%, so 2.3 gives 2.5 and 2.5 gives 3. Results are capped at scaleMax.
                    if (curScale < scaleMax)
                    {
                        int intCurScale = ((int)(curScale) * 100);
                        int cur = (int)(Math.Round(curScale * 1000D, 2) % 1000 / 10);

                        if (curScale < 2D)
                        {
                            if (cur < 25)
                            {
                                zoomSize = (intCurScale + 25) / (100.0F);
                            }
                            else if (cur < 50)
                            {
                                zoomSize = (intCurScale + 50) / (100.0F);
                            }
                            else if (cur < 75)
                            {
                                zoomSize = (intCurScale + 75) / (100.0F);
                            }
                            else
                            {
                                zoomSize = (intCurScale + 100) / (100.0F);
                            }
                        }
                        else
                        {
                            if (cur < 50)
                            {
                                zoomSize = (intCurScale + 50) / (100.0F);
                            }
                            else
                            {
                                zoomSize = (intCurScale + 100) / (100.0F);
                            }
                        }

                        if (zoomSize > scaleMax)
                            zoomSize = scaleMax;
                    }
                    else
                    {
                        zoomSize = scaleMax;
                    }
                }
            }
            else
            {
                // Zooming out below 1 picks the stop below. The inner test sends a scale sitting
                // exactly on a stop one stop further down: 0.5 falls in the 0.5..0.66 band and
                // gives 0.33, while 0.6 gives 0.5. Anything below 0.05 goes straight to scaleMin,
                // and exactly 1 gives 0.75.
                if (curScale < 0.05D)
                {
                    zoomSize = scaleMin;
                }
                else if (curScale < 0.1D)
                {
                    if (0.05D >= curScale)
                    {
                        zoomSize = 0.025D;
                    }
                    else
                    {
                        zoomSize = 0.05D;
                    }
                }
                else if (curScale < 0.25D)
                {
                    if (0.1D >= curScale)
                    {
                        zoomSize = 0.05D;
                    }
                    else
                    {
                        zoomSize = 0.1D;
                    }
                }
                else if (curScale < 0.33D)
                {
                    if (0.25D >= curScale)
                    {
                        zoomSize = 0.1D;
                    }
                    else
                    {
                        zoomSize = 0.25D;
                    }
                }
                else if (curScale < 0.5D)
                {
                    if (0.33D >= curScale)
                    {
                        zoomSize = 0.25D;
                    }
                    else
                    {
                        zoomSize = 0.33D;
                    }
                }
                else if (curScale < 0.66D)
                {
                    if (0.5D >= curScale)
                    {
                        zoomSize = 0.33D;
                    }
                    else
                    {
                        zoomSize = 0.5D;
                    }
                }
                else if (curScale < 0.75D)
                {
                    if (0.66D >= curScale)
                    {
                        zoomSize = 0.5D;
                    }
                    else
                    {
                        zoomSize = 0.66D;
                    }
                }
                else if (curScale < 1D)
                {
                    if (0.75D >= curScale)
                    {
                        zoomSize = 0.66D;
                    }
                    else
                    {
                        zoomSize = 0.75D;
                    }
                }
                else if (curScale == 1D)
                {
                    zoomSize = 0.75D;
                }
                else
                {
                    // Above 1 the steps mirror zooming in. Below 2, 1.5 (cur 50) gives 1.25 and
                    // 1.25 (cur 25) gives 1. A fraction that rounds to cur 0, such as 1.0001,
                    // gives 0.75. From 2 up, 3.0 gives 2.5, 2.5 gives 2 and 2.7 gives 2.5.
                    if (curScale <= scaleMax)
                    {
                        int intCurScale = ((int)(curScale) * 100);
                        int cur = (int)(Math.Round(curScale * 1000D, 2) % 1000 / 10);
                        if (curScale < 2D)
                        {
                            if (cur == 0)
                            {
                                zoomSize = (intCurScale - 100 + 75) / (100.0F);
                            }
                            else if (cur <= 25)
                            {
                                zoomSize = intCurScale / (100.0F);
                            }
                            else if (cur <= 50)
                            {
                                zoomSize = (intCurScale + 25) / (100.0F);
                            }
                            else if (cur <= 75)
                            {
                                zoomSize = (intCurScale + 50) / (100.0F);
                            }
                            else
                            {
                                zoomSize = (intCurScale + 75) / (100.0F);
                            }
                        }
                        else
                        {
                            if (cur == 0)
                            {
                                zoomSize = (intCurScale - 100 + 50) / (100.0F);
                            }
                            else if (cur <= 50)
                            {
                                zoomSize = intCurScale / (100.0F);
                            }
                            else
                            {
                                zoomSize = (intCurScale + 50) / (100.0F);
                            }
                        }
                    }
                    else
                    {
                        zoomSize = scaleMax;
                    }
                }
            }

            return zoomSize;
        }

        /// <summary>
        /// The range used by the ImageScale setter and by the wheel steps.
        /// </summary>
        private double scaleMax = 32;
        private double scaleMin = 0.025;
        /// <summary>
        /// Zooms about a point. It forces Zoom mode and stores the scale (raising the change
        /// event), and returns early if neither changed. Otherwise it relayouts (which centres the
        /// picture), then on each axis where the picture plus its margin overflows the client area
        /// it moves the picture so the point under the cursor stays fixed.
        /// </summary>
        private void ScalePictureAt(double scale, Point location)
        {
            var image = Image;
            if (image != null)
            {
                Size dSize = this.ClientSize;
                Rectangle oldBounds = _imageBounds;

                bool modify = false;
                if (_internalSizeMode != PictureViewerSizeMode.Zoom)
                {
                    _internalSizeMode = PictureViewerSizeMode.Zoom;
                    modify = true;
                }

                if (_imageScale != scale)
                {
                    _imageScale = scale;
                    OnImageScaleChanged(EventArgs.Empty);
                    modify = true;
                }

                if (!modify)
                    return;

                CalcPictureBounds();

                int nleft, ntop, iWidth, iHeight;

                var cRange = _imageBounds;

                iWidth = cRange.Width;
                iHeight = cRange.Height;

                // The matrix starts by mapping the unit square onto the old picture rectangle, so
                // its offset is the old corner. Scaling about the cursor first back to 100% and
                // then to the new scale gives offset = cursor + (oldX - cursor) * (pixelWidth /
                // oldWidth) * scale. Example: old X 0, width 400 of 800 pixels, cursor 200, new
                // scale 1 gives 200 + (-200) * 2 = -200, so image pixel 400 stays under the
                // cursor.
                var m = new Matrix(oldBounds.Width, 0, 0, oldBounds.Height, oldBounds.X, oldBounds.Y);

                m.Translate(-location.X, -location.Y, MatrixOrder.Append);
                m.Scale((float)_cachedImageSize.Width / (float)oldBounds.Width, (float)_cachedImageSize.Height / (float)oldBounds.Height, MatrixOrder.Append);
                m.Translate(location.X, location.Y, MatrixOrder.Append);

                m.Translate(-location.X, -location.Y, MatrixOrder.Append);
                m.Scale((float)scale, (float)scale, MatrixOrder.Append);
                m.Translate(location.X, location.Y, MatrixOrder.Append);

                // Margin outside the picture: 1 pixel for the frame plus 3 for the shadow.
                // Clamping the new left and top to it keeps the frame and shadow visible when the
                // picture's left or top edge is in view.
                int moreSpaceOut = (_showImageBorder ? 1 : 0) + (_showImageShadow ? (6 / 2) : 0);

                // A picture that fits on this axis keeps the centred position just computed by
                // CalcPictureBounds.
                if (iWidth + moreSpaceOut > dSize.Width)
                {
                    nleft = (int)m.OffsetX;

                    if (nleft > moreSpaceOut)
                        nleft = moreSpaceOut;

                    cRange.X = nleft;
                }
                else
                {
                    nleft = cRange.X;
                }

                if (iHeight + moreSpaceOut > dSize.Height)
                {
                    ntop = (int)m.OffsetY;

                    if (ntop > moreSpaceOut)
                        ntop = moreSpaceOut;

                    cRange.Y = ntop;
                }
                else
                {
                    ntop = cRange.Y;
                }

                _imageBounds = cRange;

                // The frame and shadow rectangles are rebuilt around the new picture position with
                // the same 1- and 3-pixel margins CalcPictureBounds uses. The compound assignments
                // carry each margin outward into the next rectangle.
                if (_showImageBorder)
                    _borderBounds = new Rectangle(nleft -= 1, ntop -= 1, iWidth += 2, iHeight += 2);
                else
                    _borderBounds = cRange;

                if (_showImageShadow)
                    _shadowBounds = new Rectangle(nleft -= 3, ntop -= 3, iWidth += 6, iHeight += 6);
                else
                    _shadowBounds = cRange;

                _boxBounds = _shadowBounds;

                Invalidate();
            }
        }

        /// <summary>
        /// Layout shared by painting, dragging, zooming and the cursor logic, and rewritten by
        /// CalcPictureBounds, ScalePictureAt and OnMouseMove.
        /// </summary>
        private Rectangle _boxBounds;
        private Rectangle _shadowBounds;
        private Rectangle _borderBounds;
        private Rectangle _imageBounds;

        /// <summary>
        /// Chooses the picture size by mode and then a position, and derives the frame, shadow and
        /// box from them. AutoSize fits the image into the client area minus the shadow (6) and
        /// frame (2) on each axis, so a 100x100 client leaves 92x92; with no room left the size
        /// becomes empty. Zoom truncates pixel size times scale, so 1000x750 at 0.33 gives 330x247.
        /// Other modes use the pixel size, and no image uses NoImageSize.
        /// </summary>
        private void CalcPictureBounds(bool offset = false)
        {
            Size dSize = this.ClientSize;

            Size imgSize = dSize;

            if (_image != null)
            {
                switch (_internalSizeMode)
                {
                    case PictureViewerSizeMode.AutoSize:
                        {
                            if (_showImageShadow)
                            {
                                imgSize.Width -= 6;
                                imgSize.Height -= 6;
                            }

                            if (_showImageBorder)
                            {
                                imgSize.Width -= 2;
                                imgSize.Height -= 2;
                            }

                            if (imgSize.Width > 0 && imgSize.Height > 0)
                                imgSize = ImageTools.GetScaledSize(_cachedImageSize, imgSize, ImageScaleMode.Larger);
                            else
                                imgSize = Size.Empty;
                        }
                        break;
                    case PictureViewerSizeMode.Zoom:
                        if (_imageScale != 1D)
                        {
                            imgSize = new Size((int)(_cachedImageSize.Width * _imageScale), (int)(_cachedImageSize.Height * _imageScale));
                        }
                        else
                        {
                            imgSize = new Size(_cachedImageSize.Width, _cachedImageSize.Height);
                        }
                        break;

                    default:
                        imgSize = new Size(_cachedImageSize.Width, _cachedImageSize.Height);
                        break;
                }
            }
            else
            {
                imgSize = NoImageSize;
            }

            int x, y;

            // Offset mode (used on resize, with an image, outside AutoSize) tries to keep the
            // panned position. On each axis, a box smaller than the client is centred. A box whose
            // far edge falls short of the client's edge is aligned to that edge. A box starting
            // past 0 is pulled back to 0. Otherwise the current picture position is kept.
            if (offset && _image != null && _internalSizeMode != PictureViewerSizeMode.AutoSize)
            {
                if (_boxBounds.Width < dSize.Width)
                {
                    x = (dSize.Width - imgSize.Width) / 2;
                }
                else if (_boxBounds.Right < dSize.Width)
                {
                    // The shadow-and-frame margin on one side is (box - image) / 2. With client
                    // 500, box 608 and image 600, x = 500 - (608 - 4) = -104, so the box ends
                    // exactly at 500.
                    x = dSize.Width - (_boxBounds.Width - (_boxBounds.Width - _imageBounds.Width) / 2);
                }
                else if (_boxBounds.X > 0)
                {
                    x = (_boxBounds.Width - _imageBounds.Width) / 2;
                }
                else
                {
                    x = _imageBounds.X;
                }

                if (_boxBounds.Height < dSize.Height)
                {
                    y = (dSize.Height - imgSize.Height) / 2;
                }
                else if (_boxBounds.Bottom < dSize.Height)
                {
                    y = dSize.Height - (_boxBounds.Height - (_boxBounds.Height - _imageBounds.Height) / 2);
                }
                else if (_boxBounds.Y > 0)
                {
                    y = (_boxBounds.Height - _imageBounds.Height) / 2;
                }
                else
                {
                    y = _imageBounds.Y;
                }
            }
            else
            {
                // A picture larger than the client area gets a negative position: client 300 and
                // picture 500 give -100.
                x = (dSize.Width - imgSize.Width) / 2;
                y = (dSize.Height - imgSize.Height) / 2;
            }

            _imageBounds = new Rectangle(x, y, imgSize.Width, imgSize.Height);

            // The compound assignments move x, y and the size outward, so the shadow builds on the
            // frame rectangle and the box ends up equal to the outermost rectangle shown.
            if (_showImageBorder)
                _borderBounds = new Rectangle(x -= 1, y -= 1, imgSize.Width += 2, imgSize.Height += 2);
            else
                _borderBounds = _imageBounds;

            if (_showImageShadow)
                _shadowBounds = new Rectangle(x -= 3, y -= 3, imgSize.Width += 6, imgSize.Height += 6);
            else
                _shadowBounds = _borderBounds;

            _boxBounds = new Rectangle(x, y, imgSize.Width, imgSize.Height);
        }

        /// <summary>
        /// Repeats the AutoSize size calculation without touching any layout field; the wheel zoom
        /// limits use it to find the fit-to-window scale.
        /// </summary>
        private Size CalcAutoSize()
        {
            Size dSize = this.ClientSize;

            Size imgSize = dSize;

            if (_image != null)
            {
                if (_showImageShadow)
                {
                    imgSize.Width -= 6;
                    imgSize.Height -= 6;
                }

                if (_showImageBorder)
                {
                    imgSize.Width -= 2;
                    imgSize.Height -= 2;
                }

                if (imgSize.Width > 0 && imgSize.Height > 0)
                    imgSize = ImageTools.GetScaledSize(_cachedImageSize, imgSize, ImageScaleMode.Larger);
                else
                    imgSize = Size.Empty;
            }
            else
            {
                imgSize = NoImageSize;
            }

            return imgSize;
        }

        /// <summary>
        /// Builds the two shadow tiles from three tones made by ColorMixer.Merge of black and
        /// BackColor (sc1 and sc2 come from identical calls). Both bitmaps are first cleared to
        /// BackColor, so pixels not written below match the background. The brushes are created
        /// before the using blocks dispose the bitmaps.
        /// </summary>
        private void CreateShadowBrushes()
        {
            Color bkc = BackColor;
            Color sc = ColorMixer.Merge(Color.Black, bkc, 30);
            Color sc1 = ColorMixer.Merge(Color.Black, bkc, 60);
            Color sc2 = ColorMixer.Merge(Color.Black, bkc, 60);

            using (Bitmap bsC = new Bitmap(6, 6, PixelFormat.Format32bppPArgb))
            {
                using (Graphics g = Graphics.FromImage(bsC))
                    g.Clear(bkc);

                using (Bitmap bmC = new Bitmap(6, 6, PixelFormat.Format32bppPArgb))
                {
                    using (Graphics g = Graphics.FromImage(bmC))
                        g.Clear(bkc);

                    unsafe
                    {
                        // Each int is written as B | G<<8 | R<<16 | A<<24, the in-memory order of
                        // a 32bpp ARGB pixel. Indexing by row*6 matches the 24-byte rows of a
                        // 6-pixel-wide 32bpp bitmap. Alpha drops in fixed steps across the tile so
                        // the shadow fades; in the default unchecked context a (byte) result below
                        // zero wraps modulo 256.
                        var bmdsC = bsC.LockBits(new Rectangle(0, 0, 6, 6), System.Drawing.Imaging.ImageLockMode.WriteOnly, bsC.PixelFormat);

                        int* a0C = (int*)bmdsC.Scan0.ToPointer();

                        a0C[0 * 6 + 5] = sc.B | sc.G << 8 | sc.R << 16 | sc.A << 24;
                        a0C[0 * 6 + 4] = sc.B | sc.G << 8 | sc.R << 16 | (byte)(sc.A - 7) << 24;
                        a0C[0 * 6 + 3] = sc.B | sc.G << 8 | sc.R << 16 | (byte)(sc.A - 14) << 24;
                        a0C[0 * 6 + 2] = sc.B | sc.G << 8 | sc.R << 16 | (byte)(sc.A - 20) << 24;
                        a0C[0 * 6 + 1] = sc.B | sc.G << 8 | sc.R << 16 | (byte)(sc.A - 27) << 24;

                        a0C[1 * 6 + 5] = sc1.B | sc1.G << 8 | sc1.R << 16 | sc1.A << 24;
                        a0C[1 * 6 + 4] = sc1.B | sc1.G << 8 | sc1.R << 16 | (byte)(sc1.A - 7) << 24;
                        a0C[1 * 6 + 3] = sc1.B | sc1.G << 8 | sc1.R << 16 | (byte)(sc1.A - 18) << 24;
                        a0C[1 * 6 + 2] = sc1.B | sc1.G << 8 | sc1.R << 16 | (byte)(sc1.A - 29) << 24;
                        a0C[1 * 6 + 1] = sc1.B | sc1.G << 8 | sc1.R << 16 | (byte)(sc1.A - 45) << 24;
                        a0C[1 * 6 + 0] = sc.B | sc.G << 8 | sc.R << 16 | (byte)(sc.A - 27) << 24;

                        a0C[2 * 6 + 5] = sc2.B | sc2.G << 8 | sc2.R << 16 | sc2.A << 24;
                        a0C[2 * 6 + 4] = sc2.B | sc2.G << 8 | sc2.R << 16 | (byte)(sc2.A - 15) << 24;
                        a0C[2 * 6 + 3] = sc2.B | sc2.G << 8 | sc2.R << 16 | (byte)(sc2.A - 25) << 24;
                        a0C[2 * 6 + 2] = sc2.B | sc2.G << 8 | sc2.R << 16 | (byte)(sc2.A - 55) << 24;
                        a0C[2 * 6 + 1] = sc1.B | sc1.G << 8 | sc1.R << 16 | (byte)(sc1.A - 29) << 24;
                        a0C[2 * 6 + 0] = sc.B | sc.G << 8 | sc.R << 16 | (byte)(sc.A - 20) << 24;

                        a0C[3 * 6 + 2] = sc2.B | sc2.G << 8 | sc2.R << 16 | (byte)(sc2.A - 25) << 24;
                        a0C[3 * 6 + 1] = sc1.B | sc1.G << 8 | sc1.R << 16 | (byte)(sc1.A - 18) << 24;
                        a0C[3 * 6 + 0] = sc.B | sc.G << 8 | sc.R << 16 | (byte)(sc.A - 14) << 24;

                        a0C[4 * 6 + 2] = sc2.B | sc2.G << 8 | sc2.R << 16 | (byte)(sc2.A - 15) << 24;
                        a0C[4 * 6 + 1] = sc1.B | sc1.G << 8 | sc1.R << 16 | (byte)(sc1.A - 7) << 24;
                        a0C[4 * 6 + 0] = sc.B | sc.G << 8 | sc.R << 16 | (byte)(sc.A - 7) << 24;

                        a0C[5 * 6 + 2] = sc2.B | sc2.G << 8 | sc2.R << 16 | sc2.A << 24;
                        a0C[5 * 6 + 1] = sc1.B | sc1.G << 8 | sc1.R << 16 | sc1.A << 24;
                        a0C[5 * 6 + 0] = sc.B | sc.G << 8 | sc.R << 16 | sc.A << 24;

                        bsC.UnlockBits(bmdsC);

                        // Only the 3x3 area used by the edge brush is locked; it is addressed as
                        // rows of three and filled with sc, sc1 and sc2, one tone per row.
                        bmdsC = bmC.LockBits(new Rectangle(0, 0, 3, 3), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmC.PixelFormat);

                        int* a0Cs = (int*)bmdsC.Scan0.ToPointer();

                        a0Cs[0 * 3 + 2] = sc.B | sc.G << 8 | sc.R << 16 | sc.A << 24;
                        a0Cs[0 * 3 + 1] = sc.B | sc.G << 8 | sc.R << 16 | sc.A << 24;
                        a0Cs[0 * 3 + 0] = sc.B | sc.G << 8 | sc.R << 16 | sc.A << 24;

                        a0Cs[1 * 3 + 2] = sc1.B | sc1.G << 8 | sc1.R << 16 | sc1.A << 24;
                        a0Cs[1 * 3 + 1] = sc1.B | sc1.G << 8 | sc1.R << 16 | sc1.A << 24;
                        a0Cs[1 * 3 + 0] = sc1.B | sc1.G << 8 | sc1.R << 16 | sc1.A << 24;

                        a0Cs[2 * 3 + 2] = sc2.B | sc2.G << 8 | sc2.R << 16 | sc2.A << 24;
                        a0Cs[2 * 3 + 1] = sc2.B | sc2.G << 8 | sc2.R << 16 | sc2.A << 24;
                        a0Cs[2 * 3 + 0] = sc2.B | sc2.G << 8 | sc2.R << 16 | sc2.A << 24;

                        bmC.UnlockBits(bmdsC);

                        // Old brushes are disposed before the array is replaced, so repeated calls
                        // do not leave undisposed brushes behind.
                        if (_brShadows != null)
                            if (_brShadows[0] != null)
                                _brShadows[0].Dispose();
                        if (_brShadows != null)
                            if (_brShadows[1] != null)
                                _brShadows[1].Dispose();

                        _brShadows = new TextureBrush[2];
                        _brShadows[0] = new TextureBrush(bsC, new Rectangle(0, 0, 6, 6));
                        _brShadows[1] = new TextureBrush(bmC, new Rectangle(0, 0, 3, 3));
                    }
                }
            }
        }

        /// <summary>
        /// Outside AutoSize, a box that overflows the client area shows a pan cursor matching the
        /// directions that can scroll. Otherwise only those three pan cursors are reset to Default,
        /// so any other cursor a caller set is left alone. Each check before assigning avoids
        /// re-setting the same cursor.
        /// </summary>
        private void SetDragCursor()
        {
            if (_internalSizeMode != PictureViewerSizeMode.AutoSize)
            {
                Size imgSize = _boxBounds.Size;
                Size dSize = this.ClientSize;

                if (imgSize.Width > dSize.Width || imgSize.Height > dSize.Height)
                {
                    if (imgSize.Width > dSize.Width)
                    {
                        if (imgSize.Height > dSize.Height)
                        {
                            if (Cursor != Cursors.NoMove2D)
                                Cursor = Cursors.NoMove2D;
                        }
                        else
                        {
                            if (Cursor != Cursors.NoMoveHoriz)
                                Cursor = Cursors.NoMoveHoriz;
                        }
                    }
                    else if (imgSize.Height > dSize.Height)
                    {
                        if (Cursor != Cursors.NoMoveVert)
                            Cursor = Cursors.NoMoveVert;
                    }
                    return;
                }
                else
                {
                    if (Cursor == Cursors.NoMove2D
                        || Cursor == Cursors.NoMoveHoriz
                        || Cursor == Cursors.NoMoveVert)
                    {
                        Cursor = Cursors.Default;
                    }
                }
            }
            else
            {
                if (Cursor == Cursors.NoMove2D
                    || Cursor == Cursors.NoMoveHoriz
                    || Cursor == Cursors.NoMoveVert)
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// True when the option's underlying value is 3 or less, so the result depends on the
        /// declaration order of PictureViewerSizeModeOption.
        /// </summary>
        private bool GetAllowZoomIn()
        {
            return (int)_sizeModeOption <= 3;
        }

        /// <summary>
        /// True only for the two ZoomOut options.
        /// </summary>
        private bool GetAllowZoomOut()
        {
            return _sizeModeOption == PictureViewerSizeModeOption.ZoomOutAutoSize
                || _sizeModeOption == PictureViewerSizeModeOption.ZoomOutImageSize;
        }

        /// <summary>
        /// The caller's counter and the control's own counter are separate, so internal bracketing
        /// never disturbs a caller's nesting. Painting is skipped while either counter is above
        /// zero.
        /// </summary>
        private int _beginupdateCount;
        private int _beginupdateCountInternal;
        public void BeginUpdate()
        {
            _beginupdateCount++;
        }

        /// <summary>
        /// An extra EndUpdate at zero is ignored, with no negative count and no repaint. Only the
        /// call that brings both counters to zero invalidates: two BeginUpdate calls need two
        /// EndUpdate calls before the control repaints.
        /// </summary>
        public void EndUpdate()
        {
            if (_beginupdateCount > 0)
            {
                _beginupdateCount--;
                if (_beginupdateCount < 0)
                    _beginupdateCount = 0;

                if (_beginupdateCount == 0 && _beginupdateCountInternal == 0)
                    Invalidate();
            }
        }

        protected void BeginUpdateInternal()
        {
            _beginupdateCountInternal++;
        }

        protected void EndUpdateInternal()
        {
            if (_beginupdateCountInternal > 0)
            {
                _beginupdateCountInternal--;
                if (_beginupdateCountInternal < 0)
                    _beginupdateCountInternal = 0;

                if (_beginupdateCount == 0 && _beginupdateCountInternal == 0)
                    Invalidate();
            }
        }

        /// <summary>
        /// The IsDisposed guard makes the cleanup run once. Brushes are disposed only on the
        /// disposing path, while the control's picture copies are disposed on both. The caller's
        /// Image is only dropped, never disposed. The timer is stopped so no later Tick touches the
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (_checkerBoardBrush != null)
                        _checkerBoardBrush.Dispose();

                    if (_brShadows != null)
                    {
                        if (_brShadows[0] != null)
                            _brShadows[0].Dispose();
                        if (_brShadows[1] != null)
                            _brShadows[1].Dispose();
                    }
                }

                _image = null;

                if (_oimage != null)
                {
                    _oimage.Dispose();
                    _oimage = null;
                }

                if (_oimage2 != null)
                {
                    _oimage2.Dispose();
                    _oimage2 = null;
                }

                _checkerBoardBrush = null;
                _brShadows = null;

                if (osdTimer != null)
                {
                    osdTimer.Stop();
                    osdTimer = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Goes through the property so _backColorSet is cleared and the getter falls back to
        /// AppWorkspace.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ResetBackColor()
        {
            BackColor = Color.Empty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void ResetBoardColor()
        {
            BoardColor = Color.Empty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void ResetCheckerColor()
        {
            CheckerColor = Color.Empty;
        }

        /// <summary>
        /// Writes the field directly, so no relayout or repaint happens until something else
        /// triggers one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void ResetNoImageSize()
        {
            _noImageSize = Size.Empty;
        }

        /// <summary>
        /// The designer finds ShouldSerialize and Reset methods by name. Each of these returns true
        /// only for a value explicitly set, so defaults are not written into generated code.
        /// </summary>
        protected virtual bool ShouldSerializeBackColor()
        {
            return _backColorSet;
        }

        protected virtual bool ShouldSerializeBoardColor()
        {
            return !_boardColor.IsEmpty;
        }

        protected virtual bool ShouldSerializeCheckerColor()
        {
            return !_checkerColor.IsEmpty;
        }

        protected virtual bool ShouldSerializeNoImageSize()
        {
            return _noImageSize != Size.Empty;
        }
    }
}
