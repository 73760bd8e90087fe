using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms {
    /// <summary>
    /// Default implementation of the drop down button renderer.
    /// </summary>
    public class DropDownButtonRenderer : IDropDownButtonRenderer {

        #region Fields

        /// <summary>Parent <see cref="DropDownButton"/>.</summary>
        private DropDownButton pButton;

        /// <summary>ShowFocusCues <see cref="PropertyInfo"/>.</summary>
        static PropertyInfo pShowFocusCuesInfo = null;

        /// <summary>ShowKeyboardCues <see cref="PropertyInfo"/>.</summary>
        static PropertyInfo pShowKeyboardCuesInfo = null;

        #endregion

        #region Constructors


        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownButtonRenderer"/> class.
        /// </summary>
        public DropDownButtonRenderer() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownButtonRenderer"/> class.
        /// </summary>
        /// <param name="button">The button.</param>
        public DropDownButtonRenderer(DropDownButton button) {
            this.Button = button;
        }

        #endregion

        #region Properties


        /// <summary>
        /// Gets the parent <see cref="DropDownButton"/>.
        /// </summary>
        protected internal virtual DropDownButton Button {
            get { return this.pButton; } 
            set { this.pButton = value; }
        }

        static PropertyInfo ShowFocusCuesInfo {
            get {
                // The lookup result is cached in a static field shared by all renderers; a null
                // result is retried on every access.
                if (pShowFocusCuesInfo == null) {
                    // ShowFocusCues is not public on Control, so it is read by reflection; if the
                    // lookup returns null, no focus rectangle is ever drawn rather than an
                    // exception being thrown.
                    pShowFocusCuesInfo = typeof(Control).GetProperty("ShowFocusCues", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                }
                return pShowFocusCuesInfo;
            }
        }
        
        static PropertyInfo ShowKeyboardCuesInfo {
            get {
                if (pShowKeyboardCuesInfo == null) {
                    // ShowKeyboardCues is not public on Control; if the lookup returns null, the
                    // mnemonic prefix is always shown.
                    pShowKeyboardCuesInfo = typeof(Control).GetProperty("ShowKeyboardCues", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                }
                return pShowKeyboardCuesInfo;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Draws the parent's background on the button.
        /// </summary>
        /// <param name="g">The graphics.</param>
        public virtual void DrawParentBackground(Graphics g) {
            ButtonRenderer.DrawParentBackground(g, this.Button.ClientRectangle, this.Button);
        }

        /// <summary>
        /// Draws the button.
        /// </summary>
        /// <param name="g">The graphics.</param>
        public virtual void DrawButton(Graphics g) {
            this.DrawButton(g, this.GetState());
        }

        /// <summary>
        /// Draws the button.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="state">The button state.</param>
        public virtual void DrawButton(Graphics g, PushButtonState state) {
            var focusRect = ShouldDrawFocusRect(this.Button);

            #region Background.

            if (Button.BackColor == Color.Transparent) {
                // Transparent background.
                DrawParentBackground(g);
            }
            else {
                // Opaque background.
                var isSystemColor = Button.BackColor.IsSystemColor;
                // System brushes are owned by the framework and must not be disposed; only the
                // brush created here is released after the fill.
                var brush = isSystemColor ? SystemBrushes.FromSystemColor(Button.BackColor) : new SolidBrush(Button.BackColor);
                g.FillRectangle(brush, Button.ClientRectangle);
                if (!isSystemColor) brush.Dispose();
            }
            #endregion

            #region DrawButtonWithImage

            if (this.Button.Image != null) {
                var imageRect = new Rectangle(Point.Empty, this.Button.Image.Size);

                // The image sits 3 pixels from the left edge and is centred vertically; with an
                // odd leftover the integer division puts the extra pixel below. Example: height
                // 23, image 16 gives an offset of 3.
                imageRect.Offset(3, (this.Button.Height - this.Button.Image.Height) / 2);
                if (this.Button.FlatStyle == FlatStyle.Flat) {
                    this.DrawFlatButton(g, state);
                }
                else {
                    ButtonRenderer.DrawButton(g, this.Button.ClientRectangle, this.Button.Image, imageRect, focusRect, state);
                }

                this.DrawText(g);
            }
            #endregion 


            else //Normal Button
            {
                if (this.Button.FlatStyle == FlatStyle.Flat) {
                    this.DrawFlatButton(g, state);
                }
                else {
                    ButtonRenderer.DrawButton(g, this.Button.ClientRectangle, focusRect, state);
                }
                this.DrawText(g);
            }
            // The arrow is drawn last so that it lies on top of the face and the caption in every
            // style.
            DrawDropDown(g);
        }

        /// <summary>
        /// Draws the flat button.
        /// </summary>
        /// <param name="g">The graphics.</param>
        public virtual void DrawFlatButton(Graphics g) {
            this.DrawFlatButton(g, this.GetState());
        }

        /// <summary>
        /// Draws the flat button.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="state">The state.</param>
        public virtual void DrawFlatButton(Graphics g, PushButtonState state) {
            // The full control size is used for the fill; the border is drawn one pixel smaller,
            // since a DrawRectangle of the full size reaches one pixel past the right and bottom.
            var rect = new Rectangle(0, 0, this.Button.Width, this.Button.Height);
            var colorBack = state == PushButtonState.Hot
                ? this.Button.FlatAppearance.MouseOverBackColor
                : state == PushButtonState.Pressed
                    ? this.Button.FlatAppearance.MouseDownBackColor
                    : this.Button.BackColor;

            using (var brush = new SolidBrush(colorBack))
                g.FillRectangle(brush, rect);
            // A border is only drawn for a positive size, so a size of zero leaves just the fill.
            if (this.Button.FlatAppearance.BorderSize > 0) {
                using (var pen = new Pen(this.Button.FlatAppearance.BorderColor, this.Button.FlatAppearance.BorderSize))
                    g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
            }
        }

        /// <summary>
        /// Draws the content background.
        /// </summary>
        /// <param name="g">The graphics.</param>
        public virtual void DrawBackground(Graphics g) {
            this.DrawBackground(g, this.GetState());
        }

        /// <summary>
        /// Draws the content background.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="state">The state.</param>
        public virtual void DrawBackground(Graphics g, PushButtonState state) {
            ButtonRenderer.DrawButton(g, this.Button.ClientRectangle, this.ShouldDrawFocusRect(this.Button), state);
        }

        /// <summary>
        /// Draws the image.
        /// </summary>
        /// <param name="g">The graphics.</param>
        public virtual void DrawImage(Graphics g) {
        }

        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="g">The graphics.</param>
        public virtual void DrawText(Graphics g) {
            // An empty or null caption draws nothing; a disabled button uses the shadow colour in
            // place of ForeColor.
            if (!string.IsNullOrEmpty(this.Button.Text))
                TextRenderer.DrawText(g, this.Button.Text, this.Button.Font, this.GetTextBounds(), this.Button.Enabled ? this.Button.ForeColor : SystemColors.ButtonShadow, this.GetTextFormat());
        }

        /// <summary>
        /// Draws the text with the given color.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="foreColor">The fore color.</param>
        public virtual void DrawText(Graphics g, Color foreColor) {
            if (!string.IsNullOrEmpty(this.Button.Text))
                TextRenderer.DrawText(g, this.Button.Text, this.Button.Font, this.GetTextBounds(), foreColor, this.GetTextFormat());
        }

        /// <summary>
        /// Draws the text with the given font and color.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="font">The font.</param>
        /// <param name="foreColor">The fore color.</param>
        public virtual void DrawText(Graphics g, Font font, Color foreColor) {
            if (!string.IsNullOrEmpty(this.Button.Text))
                TextRenderer.DrawText(g, this.Button.Text, font, this.GetTextBounds(), foreColor, this.GetTextFormat());
        }

        /// <summary>
        /// Draws the given text with the given font and color.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="text">The text.</param>
        /// <param name="font">The font.</param>
        /// <param name="foreColor">The fore color.</param>
        public virtual void DrawText(Graphics g, string text, Font font, Color foreColor) {
            if (!string.IsNullOrEmpty(text))
                TextRenderer.DrawText(g, text, font, this.GetTextBounds(), foreColor, this.GetTextFormat());
        }

        /// <summary>
        /// Draws the drop-down.
        /// </summary>
        /// <param name="g">The g.</param>
        public virtual void DrawDropDown(Graphics g) {
            this.DrawDropDown(g, this.Button.Enabled ? this.Button.ForeColor : SystemColors.ButtonShadow);
        }

        /// <summary>
        /// Draws the drop-down.
        /// </summary>
        /// <param name="g">The graphics.</param>
        /// <param name="color">The color.</param>
        public virtual void DrawDropDown(Graphics g, Color color) {
            // A drop-down width of zero or less hides the arrow entirely, while the bounds methods
            // still reserve space for it.
            if (this.Button.DropDownWidth > 0) {
                using (GraphicsPath path = new GraphicsPath()) {
                    // Adds the polygon.
                    path.AddPolygon(new PointF[] { PointF.Empty, new PointF(7F, 0), new PointF(3F, 3.5F), PointF.Empty });

                    // Captures the translation.
                    using (Matrix matrix = new Matrix()) {
                        var bounds = this.GetDropDownBounds();
                        // The path is 3.5 units tall, so 4 is its rounded height; centring on that
                        // and adding 1 when the bounds height is odd keeps the arrow on a whole
                        // pixel row. Example: height 21 gives Top + 8 + 1.
                        matrix.Translate(bounds.Left, bounds.Top + (bounds.Height - 4) / 2 + (bounds.Height & 1));

                        // Transforms the path.
                        path.Transform(matrix);
                    }

                    // Draws the arrow.
                    var isSystemColor = color.IsSystemColor;
                    // As with the background, a system brush is shared and is only disposed when
                    // this method created it.
                    var brush = isSystemColor ? SystemBrushes.FromSystemColor(color) : new SolidBrush(color);
                    g.FillPath(brush, path);
                    if (!isSystemColor) brush.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the drop down bounds.
        /// </summary>
        /// <returns>The button drop down bounds.</returns>
        public virtual Rectangle GetDropDownBounds() {
            var buttonBounds = Button.ClientRectangle;
            var spacing = 3;

            switch (this.Button.DropDownAlign) {
                case DropDownButtonAlignement.Top:
                    // Every arrow area is the drop-down width plus 2 pixels across the whole
                    // opposite side. Example: width 8 gives a 10 pixel band.
                    return new Rectangle(buttonBounds.Left, buttonBounds.Top, buttonBounds.Width, this.Button.DropDownWidth + (spacing - 1));
                case DropDownButtonAlignement.Bottom:
                    return new Rectangle(buttonBounds.Left, buttonBounds.Bottom - (this.Button.DropDownWidth + (spacing - 1)), buttonBounds.Width, this.Button.DropDownWidth + (spacing - 1));
                case DropDownButtonAlignement.Left:
                    return new Rectangle(buttonBounds.Left, buttonBounds.Top, this.Button.DropDownWidth + (spacing - 1), buttonBounds.Height);
                // Any value other than Top, Bottom or Left puts the arrow at the right edge.
                default:
                    return new Rectangle(buttonBounds.Right - (this.Button.DropDownWidth + (spacing - 1)), buttonBounds.Top, this.Button.DropDownWidth + (spacing - 1), buttonBounds.Height);
            }
        }

        /// <summary>
        /// Gets the image bounds.
        /// </summary>
        /// <returns>The button image bounds.</returns>
        public virtual Rectangle GetImageBounds() {
            return Rectangle.Empty;
        }

        /// <summary>
        /// Gets the text bound.
        /// </summary>
        /// <returns>The button text bounds.</returns>
        public virtual Rectangle GetTextBounds() {
            Rectangle buttonBounds = Button.ClientRectangle;
            var spacing = 3;
            var spacingCum = spacing * 2;

            switch (this.Button.DropDownAlign) {
                case DropDownButtonAlignement.Top:
                    // When there is a drop-down, the 3 pixel margin on the arrow side is replaced
                    // by the drop-down width; when the width is zero, both margins are kept.
                    // Example: height 30, width 8 gives Top + 8 and height 30 - 3 - 8 = 19.
                    return new Rectangle(buttonBounds.Left + spacing, buttonBounds.Top + (this.Button.DropDownWidth != 0 ? 0 : spacing) + this.Button.DropDownWidth, buttonBounds.Width - spacingCum, buttonBounds.Height - (this.Button.DropDownWidth != 0 ? spacing : spacingCum) - this.Button.DropDownWidth);
                case DropDownButtonAlignement.Bottom:
                    return new Rectangle(buttonBounds.Left + spacing, buttonBounds.Top + spacing, buttonBounds.Width - spacingCum, buttonBounds.Height - (this.Button.DropDownWidth != 0 ? spacing : spacingCum) - this.Button.DropDownWidth);
                case DropDownButtonAlignement.Left:
                    return new Rectangle(buttonBounds.Left + (this.Button.DropDownWidth != 0 ? 0 : spacing) + this.Button.DropDownWidth, buttonBounds.Top + spacing, buttonBounds.Width - (this.Button.DropDownWidth != 0 ? spacing : spacingCum) - this.Button.DropDownWidth, buttonBounds.Height - spacingCum);
            }

            // Right alignment and any unlisted value fall through to here, reserving the drop-down
            // width on the right. Example: width 100, drop-down 8 gives 100 - 3 - 8 = 89.
            return new Rectangle(buttonBounds.Left + spacing, buttonBounds.Top + spacing, buttonBounds.Width - (this.Button.DropDownWidth != 0 ? spacing : spacingCum) - this.Button.DropDownWidth, buttonBounds.Height - spacingCum);
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <returns>The state of the button.</returns>
        public virtual PushButtonState GetState() {
            PushButtonState state;

            if (Button.Enabled) {
                // An enabled button that holds or contains focus starts as Default; the mouse and
                // key checks below can replace that.
                state = this.Button.Focused || this.Button.ContainsFocus ? PushButtonState.Default : PushButtonState.Normal;
                bool capture = this.Button.Capture;

                // A held Space key takes priority over the mouse, so the button looks pressed
                // whatever the pointer does.
                if ((this.Button.PressedKeys & Keys.Space) != 0) {
                    state = PushButtonState.Pressed;
                }
                else if (this.Button.ClientRectangle.Contains(this.Button.PointToClient(Control.MousePosition)) || this.Button.IsDropDownVisible) {
                    // Pressed needs both mouse capture and a held left button; capture alone over
                    // the button only shows hot.
                    if (capture && (this.Button.PressedMouseButtons & MouseButtons.Left) != 0) {
                        state = PushButtonState.Pressed;
                    }
                    else {
                        state = PushButtonState.Hot;
                    }
                }
                else if (capture) {
                    state = PushButtonState.Hot;
                }

            }
            else {
                state = PushButtonState.Disabled;
            }
            return state;
        }

        /// <summary>
        /// Gets the text format.
        /// </summary>
        /// <returns>The text format of the button's text.</returns>
        public virtual TextFormatFlags GetTextFormat() {
            TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

            // Adds the ellipses.
            if (this.Button.AutoEllipsis)
                flags |= TextFormatFlags.EndEllipsis;

            // Adds the hide prefix.
            if (ShowKeyboardCuesInfo != null)
                if (!(bool)ShowKeyboardCuesInfo.GetValue(this.Button, null))
                    flags |= TextFormatFlags.HidePrefix;

            // Defines the flags.
            return flags;
        }

        /// <summary>
        /// Determines whether button should draw its focus rectangle.
        /// </summary>
        /// <param name="button">The button.</param>
        public virtual bool ShouldDrawFocusRect(DropDownButton button) {
            // The check uses the renderer's own Button, not the button that is passed in.
            return this.Button.Focused && ShowFocusCuesInfo != null && ((bool)ShowFocusCuesInfo.GetValue(Button, null));
        }

        #endregion

    }
}
