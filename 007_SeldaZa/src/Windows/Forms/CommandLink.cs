/*
 * A radio button that paints itself as a command link: a bordered panel with an arrow glyph at its
 * top-left and its text beside it. Mouse, focus, check and enable events each map to a
 * CommandLinkState, and the State setter picks a border pen from that state and invalidates.
 * OnPaint then hands the cached pens, colors and state to the static CommandLinkRendered methods,
 * which draw the background, the arrow image for the state and the aligned text. The gradient and
 * light colors come from BackColor, in the constructor and again whenever it changes. The arrow
 * images load once into a static ImageList shared by every instance.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SeldaZa.Drawing;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Represents a Windows command with custom styles.
    /// </summary>
    public class CommandLink : RadioButton
    {
        /// <summary>
        /// Radio-button glyph size, replaced in the constructor; only the difference between it and
        /// NewGlyphSize is used, to widen auto-sized bounds and to size the text area.
        /// </summary>
        private Size GlyphSize = new Size(13, 13);
        private Size NewGlyphSize = new Size(20, 20);


        /// <summary>
        /// These start as system placeholders, and the constructor replaces them with objects built
        /// from BackColor.
        /// </summary>
        private Pen BorderColorPen = SystemPens.Control;
        private Color GradienColor1 = SystemColors.Control;
        private Color GradienColor2 = SystemColors.Control;
        private Brush GradienDarkBrush = SystemBrushes.Control;
        private Pen InnerLightPen = SystemPens.Control;

        /// <summary>
        /// Create a new instance of the <see cref="CommandLink"/> class.
        /// </summary>
        public CommandLink()
        {
            // UserPaint with AllPaintingInWmPaint means OnPaint draws the whole control, including
            // the back color fill, and the separate background erase is skipped.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            ClientSize = new Size(75, 25);
            base.AutoSize = false;
            base.ForeColor = SystemColors.HotTrack;

            // A temporary Graphics is needed here because both glyph size queries take one before
            // the control has ever painted.
            using (Graphics g = CreateGraphics())
            {
                GlyphSize = RadioButtonRenderer.GetGlyphSize(g, System.Windows.Forms.VisualStyles.RadioButtonState.CheckedNormal);
                // Once the images are loaded this is the ArrowNormal bitmap's size, so text is
                // offset by the arrow's width rather than the radio glyph's.
                NewGlyphSize = CommandLinkRendered.GetGlyphSize(g);
            }

            BorderColorPen = new Pen(base.BackColor);
            GradienColor1 = base.BackColor;
            GradienColor2 = ColorMixer.Dark(base.BackColor, 0.05f);
            GradienDarkBrush = new SolidBrush(Color.FromArgb(100, ColorMixer.Dark(base.BackColor, 0.05f)));
            InnerLightPen = new Pen(ControlPaint.Light(base.BackColor, 0.0f));
        }

        #region Properties

        /// <summary>
        /// Setting the state chooses the border pen and then forces a repaint, so every handler
        /// below changes appearance only through this setter.
        /// </summary>
        internal CommandLinkState State
        {
            get => mState;
            set
            {
                mState = value;
                switch (value)
                {
                    // Only the checked normal state gets the Highlight system pen, which
                    // DrawCommandLinkBackground then wraps in two lighter inner borders.
                    case CommandLinkState.CheckedNormal:
                        BorderColorPen = SystemPens.Highlight;
                        break;
                    case CommandLinkState.CheckedDisabled:
                    case CommandLinkState.CheckedHot:
                    case CommandLinkState.CheckedPressed:
                    case CommandLinkState.UncheckedHot:
                    case CommandLinkState.UncheckedPressed:
                        BorderColorPen = new Pen(ColorMixer.Dark(base.BackColor, 0.25f));
                        break;
                    // UncheckedDisabled has no case of its own and also lands here, giving a
                    // border the same color as the background.
                    case CommandLinkState.UncheckedNormal:
                    default:
                        BorderColorPen = new Pen(base.BackColor);
                        break;
                }
                Invalidate();
            }
        }
        private CommandLinkState mState = CommandLinkState.UncheckedNormal;

        #endregion

        #region Protected Methods

        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;

            // The fill covers the whole client area first, so rounded corners and the unfilled
            // interior of non-hot states show BackColor.
            using (SolidBrush b = new SolidBrush(base.BackColor))
                g.FillRectangle(b, ClientRectangle);

            CommandLinkRendered.DrawCommandLinkBackground(
                g, ClientRectangle, true, BorderColorPen, GradienColor1,
                GradienColor2, InnerLightPen, GradienDarkBrush, mState);

            Rectangle textbounds = ClientRectangle;
            // Text starts right of the glyph and loses the glyph width plus the glyph difference
            // from its width; with a 200x40 client, a 20x20 arrow and a 13x13 radio glyph this is
            // left 20, width 200-(0+20+7)=173, height 40.
            textbounds = new Rectangle(textbounds.Left + NewGlyphSize.Width, textbounds.Top,
                textbounds.Right - (textbounds.Left + (NewGlyphSize.Width + (NewGlyphSize.Width - GlyphSize.Width))), textbounds.Bottom);

            // No command array is passed, so only Text is drawn.
            CommandLinkRendered.DrawString(g, textbounds, Text, null, Font, ForeColor, TextAlign);

            // The focus rectangle wraps the text area, not the whole control.
            if (Focused && ShowFocusCues)
                ControlPaint.DrawFocusRectangle(g, textbounds);
        }
        protected override void OnMouseEnter(EventArgs eventargs)
        {
            // Hover gives the Hot look, keeping the checked or unchecked half of the state.
            if (Checked)
                State = CommandLinkState.CheckedHot;
            else
                State = CommandLinkState.UncheckedHot;

            base.OnMouseEnter(eventargs);
        }
        protected override void OnEnter(EventArgs e)
        {
            // Gaining focus, by keyboard or click, shows the same Hot look as hovering.
            if (Checked)
                State = CommandLinkState.CheckedHot;
            else
                State = CommandLinkState.UncheckedHot;

            base.OnEnter(e);
        }
        protected override void OnMouseLeave(EventArgs eventargs)
        {
            // The first and last branches give the same Normal state, so the control stays Hot
            // only when the cursor is still inside its client area.
            if (!Capture && !ContainsCursor)
                State = Checked ? CommandLinkState.CheckedNormal : CommandLinkState.UncheckedNormal;
            else if (ContainsCursor)
                State = Checked ? CommandLinkState.CheckedHot : CommandLinkState.UncheckedHot;
            else
                State = Checked ? CommandLinkState.CheckedNormal : CommandLinkState.UncheckedNormal;


            base.OnMouseLeave(eventargs);
        }
        protected override void OnLeave(EventArgs e)
        {
            // Losing focus uses the same rule as mouse leave: Hot only if the cursor is still over
            // the control, otherwise Normal.
            if (!Capture && !ContainsCursor)
                State = Checked ? CommandLinkState.CheckedNormal : CommandLinkState.UncheckedNormal;
            else if (ContainsCursor)
                State = Checked ? CommandLinkState.CheckedHot : CommandLinkState.UncheckedHot;
            else
                State = Checked ? CommandLinkState.CheckedNormal : CommandLinkState.UncheckedNormal;

            base.OnLeave(e);
        }
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            // The pressed state draws a filled panel and the pressed arrow until OnMouseUp
            // replaces it.
            if (Checked)
                State = CommandLinkState.CheckedPressed;
            else
                State = CommandLinkState.UncheckedPressed;


            base.OnMouseDown(mevent);
        }
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            // Releasing inside the control returns to Hot, releasing outside returns to Normal; if
            // the base call then changes Checked, OnCheckedChanged resets the state to a Normal
            // one.
            bool containsCursor = ContainsCursor;
            if (Checked)
                State = containsCursor ? CommandLinkState.CheckedHot : CommandLinkState.CheckedNormal;
            else
                State = containsCursor ? CommandLinkState.UncheckedHot : CommandLinkState.UncheckedNormal;

            base.OnMouseUp(mevent);
        }
        protected override void OnCheckedChanged(EventArgs e)
        {
            // Any change of checking drops hover or press and shows the plain checked or unchecked
            // look.
            State = Checked ? CommandLinkState.CheckedNormal : CommandLinkState.UncheckedNormal;

            base.OnCheckedChanged(e);
        }
        protected override void OnEnabledChanged(EventArgs e)
        {
            // Re-enabling always lands on a Normal state even if the cursor is over the control,
            // because no containment check is made here.
            if (Enabled)
                State = Checked ? CommandLinkState.CheckedNormal : CommandLinkState.UncheckedNormal;
            else
                State = Checked ? CommandLinkState.CheckedDisabled : CommandLinkState.UncheckedDisabled;

            base.OnEnabledChanged(e);
        }
        protected override void OnBackColorChanged(EventArgs e)
        {
            // A changed back color keeps a flat border in the unchecked normal state, the Highlight
            // border in the checked normal state and a darker one in the others.
            // The darkening here is 0.075, while the State setter uses 0.25.
            if (mState == CommandLinkState.UncheckedNormal)
                BorderColorPen = new Pen(BackColor);
            else if (mState == CommandLinkState.CheckedNormal)
                BorderColorPen = SystemPens.Highlight;
            else
                BorderColorPen = new Pen(ColorMixer.Dark(BackColor, 0.075f));

            // These four repeat the constructor's derivation, so later paints use colors from the
            // new BackColor.
            GradienColor1 = BackColor;
            GradienColor2 = ColorMixer.Dark(BackColor, 0.05f);
            GradienDarkBrush = new SolidBrush(Color.FromArgb(100, ColorMixer.Dark(BackColor, 0.05f)));
            InnerLightPen = new Pen(ControlPaint.Light(BackColor, 0.0f));
            base.OnBackColorChanged(e);
        }

        /// <summary>
        /// Matches the ClientSize set in the constructor.
        /// </summary>
        protected override Size DefaultSize => new Size(75, 25);

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // The adjustment applies only with AutoSize on, which the constructor turns off, and
            // only when exactly Width or Height is specified alone; for example width 100 and
            // height 10 become 107 and 20 with 20x20 and 13x13 glyphs, then clamp to MinimumSize
            // and MaximumSize where those are not empty.
            if (AutoSize)
            {
                if (specified == BoundsSpecified.Width || specified == BoundsSpecified.Height)
                {
                    if (width >= GlyphSize.Width)
                        width += NewGlyphSize.Width - GlyphSize.Width;
                    if (height < NewGlyphSize.Height)
                        height = NewGlyphSize.Height;
                    if (!MinimumSize.Equals(Size.Empty))
                    {
                        if (width < MinimumSize.Width)
                            width = MinimumSize.Width;
                        if (height < MinimumSize.Height)
                            height = MinimumSize.Height;
                    }
                    if (!MaximumSize.Equals(Size.Empty))
                    {
                        if (width > MaximumSize.Width)
                            width = MaximumSize.Width;
                        if (height > MaximumSize.Height)
                            height = MaximumSize.Height;
                    }
                }
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Cursor.Position is in screen coordinates, so it is converted to client coordinates
        /// before the hit test.
        /// </summary>
        private bool ContainsCursor => ClientRectangle.Contains(PointToClient(Cursor.Position));

        #endregion
    }

    /// <summary>
    /// Provides methods that render a <see cref="CommandLink"/>.
    /// </summary>
    public class CommandLinkRendered
    {
        #region Methods and Static Methods

        /// <summary>
        /// Gets the size of the arrow glyph.
        /// </summary>
        /// <param name="graphic">The current graphics.</param>
        /// <returns>A <see cref="Size"/> that specifies GlyphSize.</returns>
        public static Size GetGlyphSize(Graphics graphic)
        {
            // Loading first guarantees the list is filled, so after loading the ArrowNormal size
            // is returned and the radio glyph fallback applies only to an empty list.
            LoadGlyphImages();
            if (GlyphImageList != null && GlyphImageList.Images.Count > 0)
            {
                return GlyphImageList.ImageSize;
            }
            return RadioButtonRenderer.GetGlyphSize(graphic, System.Windows.Forms.VisualStyles.RadioButtonState.CheckedNormal);
        }

        /// <summary>
        /// Draws the background and glyph for the specified <see cref="CommandLinkState"/>.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="glyphVisible">true, if the glyph visible; false otherwise.</param>
        /// <param name="borderpen">The pen object that specifies border color.</param>
        /// <param name="gradienColor1">The gradien color1.</param>
        /// <param name="gradienColor2">The gradien color2.</param>
        /// <param name="innerLightPen">The pen object that specifies light color.</param>
        /// <param name="gradienDarkBrush">The gradien dark brush.</param>
        /// <param name="state">The current <see cref="CommandLinkState"/>.</param>
        public static void DrawCommandLinkBackground(
        Graphics g, Rectangle bounds, bool glyphVisible, Pen borderpen, Color gradienColor1,
        Color gradienColor2, Pen innerLightPen, Brush gradienDarkBrush, CommandLinkState state)
        {
            // Loading here also covers DrawGlyphState, which indexes the shared list without
            // loading it.
            LoadGlyphImages();
            // Pressed states get a SystemBrushes.Control fill under the border, whatever the
            // control's BackColor.
            if (state == CommandLinkState.CheckedPressed || state == CommandLinkState.UncheckedPressed)
                GraphicsPathUtils.FillRoundedRectangle(g, SystemBrushes.Control, bounds, 3, true);

            // Checked normal draws three nested borders, each one pixel further in: two lighter
            // tints of the border color, then the border pen itself; Inflate(2, 2) afterwards
            // returns bounds to their original size.
            if (state == CommandLinkState.CheckedNormal)
            {
                using (Pen InnerBorderPen = new Pen(ColorMixer.Light(borderpen.Color, 0.9f)))
                    GraphicsPathUtils.DrawRoundedRectangle(g, InnerBorderPen, bounds, 3, true);
                bounds.Inflate(-1, -1);
                using (Pen InnerBorderPen = new Pen(ColorMixer.Light(borderpen.Color, 0.65f)))
                    GraphicsPathUtils.DrawRoundedRectangle(g, InnerBorderPen, bounds, 3, true);
                bounds.Inflate(-1, -1);
                GraphicsPathUtils.DrawRoundedRectangle(g, borderpen, bounds, 3, true);
                bounds.Inflate(2, 2);
            }
            else
                GraphicsPathUtils.DrawRoundedRectangle(g, borderpen, bounds, 3, true);

            // The interior is one pixel inside the outer border, so hot fills leave the border
            // line visible.
            bounds.Inflate(-1, -1);

            if (state == CommandLinkState.UncheckedHot || state == CommandLinkState.CheckedHot)
            {
                // The gradient runs vertically from gradienColor1 at y=0 to gradienColor2 at the
                // bottom; with a 200x40 client, bounds are (1,1,198,38), so both points sit at
                // x=99 and the end is y=39. The using covers only the fill call that follows.
                using (LinearGradientBrush br = new LinearGradientBrush(
                    new Point(bounds.Right / 2, 0), new Point(bounds.Right / 2, bounds.Bottom), gradienColor1, gradienColor2))

                    GraphicsPathUtils.FillRoundedRectangle(g, br, bounds, 3, true);
                // A translucent band over the lower half darkens it; for those bounds it is the
                // rectangle (0,19,199,19), measured from the client origin rather than from the
                // inner bounds.
                GraphicsPathUtils.FillRoundedRectangle(g, gradienDarkBrush,
                    new Rectangle(0, bounds.Bottom / 2, bounds.Right, bounds.Bottom / 2), 3, true);
                GraphicsPathUtils.DrawRoundedRectangle(g, innerLightPen, bounds, 3, true);
            }

            // The arrow is drawn last, at a fixed (4,4) from the client origin and at its own
            // pixel size, so it sits on top of any fill.
            DrawGlyphState(g, new Point(4, 4), state);
        }

        /// <summary>
        /// Looks images up by the keys LoadGlyphImages adds, so the list must be loaded first;
        /// checked and unchecked variants share one image per state.
        /// </summary>
        private static void DrawGlyphState(Graphics g, Point location, CommandLinkState state)
        {
            Image glyphStateImage;
            switch (state)
            {

                case CommandLinkState.UncheckedDisabled:
                case CommandLinkState.CheckedDisabled:
                    glyphStateImage = GlyphImageList.Images["ArrowDisabled"];
                    break;
                case CommandLinkState.UncheckedHot:
                case CommandLinkState.CheckedHot:
                    glyphStateImage = GlyphImageList.Images["ArrowHot"];
                    break;
                case CommandLinkState.UncheckedPressed:
                case CommandLinkState.CheckedPressed:
                    glyphStateImage = GlyphImageList.Images["ArrowPressed"];
                    break;
                case CommandLinkState.UncheckedNormal:
                default:
                    glyphStateImage = GlyphImageList.Images["ArrowNormal"];
                    break;
            }

            g.DrawImageUnscaled(glyphStateImage, location);
        }

        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="textBounds">The text bounds.</param>
        /// <param name="text">The text.</param>
        /// <param name="commands">Array of text that specifies the command links.</param>
        ///  <param name="font">The font used to draw the text.</param>
        ///   <param name="foreColor">The color used to draw the text.</param>
        /// <param name="textAlign">The text align.</param>
        public static void DrawString(Graphics g, Rectangle textBounds, string text, string[] commands,
        Font font, Color foreColor, ContentAlignment textAlign)
        {
            // Despite the name this holds both horizontal and vertical flags; TopLeft, and any
            // value not listed, uses Default, which draws top-left.
            var verticalalignment = TextFormatFlags.Default;
            switch (textAlign)
            {
                case ContentAlignment.TopLeft:
                    verticalalignment = TextFormatFlags.Default;
                    break;
                case ContentAlignment.TopCenter:
                    verticalalignment = TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.TopRight:
                    verticalalignment = TextFormatFlags.Right;
                    break;
                case ContentAlignment.MiddleLeft:
                    verticalalignment = TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.MiddleCenter:
                    verticalalignment = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.MiddleRight:
                    verticalalignment = TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
                    break;
                case ContentAlignment.BottomLeft:
                    verticalalignment = TextFormatFlags.Bottom;
                    break;
                case ContentAlignment.BottomCenter:
                    verticalalignment = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                    break;
                case ContentAlignment.BottomRight:
                    verticalalignment = TextFormatFlags.Bottom | TextFormatFlags.Right;
                    break;
            }
            // HidePrefix keeps an ampersand in Text from drawing a mnemonic underline.
            TextRenderer.DrawText(g, text, font, textBounds, foreColor, verticalalignment
                | TextFormatFlags.Default | TextFormatFlags.HidePrefix);
        }
        /// <summary>
        /// Runs its body only once per process; the glyphloaded flag and the ImageList are static,
        /// so every CommandLink and every renderer call share one set of images.
        /// </summary>
        private static void LoadGlyphImages()
        {
            if (glyphloaded == false)
            {

                GlyphImageList = new ImageList();
                // The list size comes from the ArrowNormal resource, so the other images are
                // scaled to that size when added; 32-bit depth keeps their alpha channel.
                GlyphImageList.ImageSize = Properties.Resources.ArrowNormal.Size;
                GlyphImageList.ColorDepth = ColorDepth.Depth32Bit;

                GlyphImageList.Images.Add("ArrowNormal", Properties.Resources.ArrowNormal);
                // The pressed key holds the same resource as the normal key, so pressing shows the
                // normal arrow.
                GlyphImageList.Images.Add("ArrowPressed", Properties.Resources.ArrowNormal);
                GlyphImageList.Images.Add("ArrowHot", Properties.Resources.ArrowHovered);
                GlyphImageList.Images.Add("ArrowDisabled", Properties.Resources.ArrowDisabled);

                glyphloaded = true;
            }
        }


        /// <summary>
        /// Becomes true only after all four images are added.
        /// </summary>
        private static bool glyphloaded;

        private static ImageList GlyphImageList;

        #endregion
    }
}
