/*
 * Implements a Windows Forms search box: a UserControl that hosts a borderless TextBox and paints
 * its own border, background, a magnifier or clear button in the right 20 pixels, and a gray
 * placeholder while the text box is hidden and empty. Mouse and focus handlers keep the inner
 * TextBox hidden until the user clicks into or focuses the control, and hide it again when focus
 * leaves with no text. Pressing Enter raises LaunchSearch; with AutoLaunchSearch on, text edits
 * raise it at once or through a WinForms timer gated by the skip flag. Clicking the clear button
 * empties the text and raises ClearClick. The fields previousHitTestZone, btnPressed and selected
 * are written by the mouse and focus handlers and read by the painting code on the next repaint.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using SeldaZa.Drawing;

namespace SeldaZa.Windows.Forms {
    /// <summary>
    /// Contrôle zone de texte de recherche
    /// </summary>
    [DefaultProperty("PlaceholderText")]
    [DefaultEvent("LaunchSearch")]
    public class SearchTextBox : UserControl {
        #region Variables

        /// <summary>
        /// Built lazily by the PlaceholderFont getter and kept until ResetGrayedFont sets it back
        /// to null, so a later change of the text box font is not picked up on its own.
        /// </summary>
        private Font kPlaceholderFont; // Police utilisé pour le texte indicatif

        private StringFormat kPlaceholderFormat; // Format utilisé pour le texte indicatif
        private Rectangle kButtonBounds = Rectangle.Empty;

        private BorderStyle borderStyle = BorderStyle.Fixed3D;

        /// <summary>
        /// Shared backing field of both PlaceholderText and the obsolete GrayedText, so setting
        /// either one changes what the other returns.
        /// </summary>
        private string kPlaceholderText = "Rechercher ..."; // Texte indicatif
        /// <summary>
        /// Text length seen at the last TextChanged; comparing against it lets TextChanged repaint
        /// only when the length changes, which is when the button switches between magnifier and
        /// clear cross.
        /// </summary>
        private int previousTextLength;

        /// <summary>
        /// Zone under the pointer at the last mouse move; OnMouseMove compares against it to
        /// repaint the button only on entry or exit, and DrawButton reads it to draw the hover
        /// background behind the clear cross.
        /// </summary>
        private HitTestZone previousHitTestZone = HitTestZone.NonClient;
        /// <summary>
        /// True while the control itself is being resized or changing font, so the inner text box
        /// SizeChanged and FontChanged handlers return at once instead of reacting to the layout
        /// change.
        /// </summary>
        private bool userResizing;

        private bool textBoxResizing;
        /// <summary>
        /// Mouse-over or focus flag; set on enter events, cleared on leave events only when focus
        /// is no longer inside the control.
        /// </summary>
        private bool selected;
        private bool autoLaunchSearch;
        /// <summary>
        /// Debounce flag read by timerDelayedSearch_Tick: while true, the next tick only clears it,
        /// so LaunchSearch waits for one more full interval.
        /// </summary>
        private bool skip = true;
        /// <summary>
        /// Cleared for the duration of a clear-button click so the text change it causes does not
        /// restart the delayed-search timer.
        /// </summary>
        private bool canSendEvents = true;
        /// <summary>
        /// Milliseconds between timer ticks; AutoSearchDelay keeps it in 0..2000, and 0 means
        /// LaunchSearch is raised synchronously from TextChanged.
        /// </summary>
        private int autoSearchDelay = 200;

        private System.Windows.Forms.Timer timerDelayedSearch;
        /// <summary>
        /// Computed once in the constructor: true only when visual styles are in use and enabled
        /// for the client area; it selects themed versus 3D border drawing and the background
        /// inset.
        /// </summary>
        private bool isVSEnabled;
        /// <summary>
        /// Set when a mouse button goes down over the button zone; a click counts as a clear only
        /// if this is still set, meaning the press started on the button.
        /// </summary>
        private bool btnPressed;

        private System.ComponentModel.IContainer components;
        private TextBox textBox;

        /// <summary>
        /// Result of HitTest: TextBox for the inner text box bounds, Button for the right 20-pixel
        /// strip, NonClient for anything else, including the border.
        /// </summary>
        public enum HitTestZone { TextBox = 0, Button = 1, NonClient = 2 }

        #endregion

        /// <summary>
        /// InitializeComponent must run first because every later step reads the textBox field; the
        /// text box is then vertically centered for the default height.
        /// </summary>
        public SearchTextBox() : base() {
            InitializeComponent();
            // Double buffering avoids flicker, since the handlers call Refresh or Invalidate plus
            // Update on many mouse moves.
            DoubleBuffered = true;
            isVSEnabled = Application.RenderWithVisualStyles && (Application.VisualStyleState & VisualStyleState.ClientAreaEnabled) == VisualStyleState.ClientAreaEnabled;
            SetTextBoxMargin();
            CenterTextBox();
        }

        #region TextBox

        /// <summary>
        /// Collection de chaine utilisé pour la saisie automatique quand AutoCompleteSource est CustomSource
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Localizable(true)]
        [Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public AutoCompleteStringCollection AutoCompleteCustomSource {
            // Every autocomplete property passes straight through to the inner TextBox, which
            // holds the actual state.
            get { return textBox.AutoCompleteCustomSource; }
            set { textBox.AutoCompleteCustomSource = value; }
        }

        /// <summary>
        /// Indique si la fonction d'autocompletion est activé
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DefaultValue(AutoCompleteMode.None)]
        public AutoCompleteMode AutoCompleteMode {
            get { return textBox.AutoCompleteMode; }
            set { textBox.AutoCompleteMode = value; }
        }

        /// <summary>
        /// Source des données de saisie automatique pendant l'autocompletion
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DefaultValue(AutoCompleteSource.None)]
        [TypeConverter(typeof(SearchTextBoxAutoCompleteSourceConverter))]
        public AutoCompleteSource AutoCompleteSource {
            get { return textBox.AutoCompleteSource; }
            set { textBox.AutoCompleteSource = value; }
        }

        #endregion

        /// <summary>
        /// Taille par défaut du contrôle searchtextbox
        /// </summary>
        protected override Size DefaultSize {
            get {
                // Width 100 by the border-dependent PreferredHeight; with a 13-pixel font and
                // 1-pixel system borders this gives 100 by 20, matching the size set in
                // InitializeComponent.
                return new System.Drawing.Size(100, this.PreferredHeight);
            }
        }

        /// <summary>
        /// Hauteur préférentiel du contrôle
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false)]
        [Category("Layout")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PreferredHeight {
            get {
                // Font height plus four system border heights and 3 pixels when a border is drawn;
                // for example FontHeight 13 and BorderSize.Height 1 give 13 + 4 + 3 = 20. With
                // BorderStyle.None it is just the font height.
                int preferredHeight = this.FontHeight;
                if (this.borderStyle != BorderStyle.None) {
                    preferredHeight += ((SystemInformation.BorderSize.Height * 4) + 3);
                }
                return preferredHeight;
            }
        }

        /// <summary>
        /// Récupération des bounds de la textbox
        /// </summary>
        private Rectangle TextBoxBounds {
            get {
                return textBox.Bounds;
            }
        }

        /// <summary>
        /// Récupération des bounds du bouton
        /// </summary>
        private Rectangle ButtonBounds {
            get {
                // The rightmost 20 pixels over the full height; on a control 100 wide this covers
                // x from 80 to 99. HitTest, the mouse handlers and DrawButton all derive the
                // button position from this rectangle.
                return new Rectangle(this.Width - 20, 0, 20, this.Height);
            }
        }

        /// <summary>
        /// Style de bordure
        /// </summary>
        [DefaultValue(BorderStyle.Fixed3D)]
        public BorderStyle BorderStyle {
            get { return this.borderStyle; }
            // Only stores the value; nothing here repaints or resizes, so PreferredHeight and the
            // drawn border follow it on the next font change or paint.
            set { this.borderStyle = value; }
        }

        /// <summary>
        /// Texte indicatif
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Use PlaceholderText instead")]
        public String GrayedText {
            get { return this.kPlaceholderText; }
            set {
                // Refresh runs only when the value really changes and a window handle exists, so
                // setting it before the control is shown causes no painting.
                if (this.kPlaceholderText != value) {
                    this.kPlaceholderText = value;
                    if (this.IsHandleCreated)
                        this.Refresh();
                }
            }
        }

        /// <summary>
        /// Police du texte indicatif
        /// </summary>
        [Localizable(true)]
        private Font PlaceholderFont {
            get {
                // Starts from the text box font, then tries italic; on OS version numbers above
                // 6.1 the style becomes Regular instead. Traced: 5.1 and 6.1 keep Italic, 6.2 and
                // 10.0 switch to Regular. A new Font is built only when the chosen style differs
                // from the current one, and any exception leaves the plain text box font in place.
                if (this.kPlaceholderFont == null) {
                    kPlaceholderFont = textBox.Font;
                    try {
                        var fontStyle = FontStyle.Italic;
                        if (textBox.Font.FontFamily.IsStyleAvailable(fontStyle)) {
                            var os = Environment.OSVersion;
                            if (os.Version.Major >= 6) {
                                if (os.Version.Major > 6 || os.Version.Minor > 1) {
                                    fontStyle = FontStyle.Regular;
                                }
                            }

                            if (fontStyle != textBox.Font.Style) {
                                kPlaceholderFont = new Font(textBox.Font, fontStyle);
                            }
                        }
                    } catch { }
                }

                return this.kPlaceholderFont;
            }
            set { if (this.kPlaceholderFont != value) this.kPlaceholderFont = value; }
        }

        /// <summary>
        /// Format du texte indicatif
        /// </summary>
        private StringFormat PlaceholderFormat {
            get {
                if (this.kPlaceholderFormat == null) {
                    // Created once on first read and reused; LineAlignment Far places text at the
                    // bottom of its layout rectangle, and NoWrap with LineLimit keep it on one
                    // line.
                    this.kPlaceholderFormat = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.LineLimit) {
                        LineAlignment = StringAlignment.Far,
                    };

                }
                return this.kPlaceholderFormat;
            }
        }

        /// <summary>
        /// Texte indicatif
        /// </summary>
        [DefaultValue("Rechercher ...")]
        [Localizable(true)]
        public String PlaceholderText {
            get { return this.kPlaceholderText; }
            set {
                // Same behavior as GrayedText; both write kPlaceholderText and refresh only after
                // the handle exists.
                if (this.kPlaceholderText != value) {
                    this.kPlaceholderText = value;
                    if (this.IsHandleCreated)
                        this.Refresh();
                }
            }
        }

        /// <summary>
        /// Texte du contrôle
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Localizable(false)]
        public override String Text {
            get { return textBox.Text; }
            set {
                // Writing the inner TextBox raises its TextChanged, so assigning Text can trigger
                // LaunchSearch when AutoLaunchSearch is on; the visibility toggle then shows the
                // text box for non-empty text or hides it when emptied outside focus.
                if (textBox.Text != value) {
                    textBox.Text = value;
                    this.ToggleTextBoxVisibility();
                }
            }
        }

        /// <summary>
        /// Obtient ou définit une valeur indiquant si l'événement LaunchSearch est déclanchée automatiquement pendant la modification du texte
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Obtient ou définit une valeur indiquant si l'événement LaunchSearch est déclanchée automatiquement pendant la modification du texte.")]
        public Boolean AutoLaunchSearch {
            get { return this.autoLaunchSearch; }
            set {
                if (this.autoLaunchSearch != value) {
                    this.autoLaunchSearch = value;

                    // In design mode only the flag is stored and no timer exists. Turning the flag
                    // on replaces any old timer with a fresh one using the current delay, or
                    // leaves none when the delay is 0; turning it off stops and drops the timer
                    // after unhooking its Tick handler.
                    if (!DesignMode) {
                        if (value) {
                            if (this.timerDelayedSearch != null) {
                                this.timerDelayedSearch.Stop();
                                this.timerDelayedSearch.Tick -= timerDelayedSearch_Tick;
                                this.timerDelayedSearch = null;
                            }
                            if (autoSearchDelay > 0) {
                                this.timerDelayedSearch = new System.Windows.Forms.Timer() { Interval = autoSearchDelay };
                                this.timerDelayedSearch.Tick += timerDelayedSearch_Tick;
                            }
                        } else {
                            if (this.timerDelayedSearch != null) {
                                this.timerDelayedSearch.Stop();
                                this.timerDelayedSearch.Tick -= timerDelayedSearch_Tick;
                                this.timerDelayedSearch = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Obtient ou définit le délais en millisecondes avant que l'événément LaunchSearch soit automatiquement déclanché
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(200)]
        [Description("Obtient ou définit le délais en millisecondes avant que l'événément LaunchSearch soit automatiquement déclanché.")]
        public int AutoSearchDelay {
            get { return this.autoSearchDelay; }
            set {
                // Negative values fall back to 200 and values above 2000 are capped, so -5 becomes
                // 200 and 3000 becomes 2000, while 0 is kept.
                if (value < 0) { value = 200; }
                if (value > 2000) { value = 2000; }

                this.autoSearchDelay = value;
                // Outside design mode, a delay of 0 drops the timer so TextChanged raises
                // LaunchSearch directly; any other value creates the timer if missing, even while
                // AutoLaunchSearch is off, and updates its Interval.
                if (!this.DesignMode) {
                    if (value == 0) {
                        if (this.timerDelayedSearch != null) {
                            this.timerDelayedSearch.Stop();
                            this.timerDelayedSearch.Tick -= timerDelayedSearch_Tick;
                            this.timerDelayedSearch = null;
                        }
                    } else {
                        if (this.timerDelayedSearch == null) {
                            this.timerDelayedSearch = new System.Windows.Forms.Timer() { Interval = autoSearchDelay };
                            this.timerDelayedSearch.Tick += timerDelayedSearch_Tick;
                        }
                        if (this.timerDelayedSearch.Interval != value) { this.timerDelayedSearch.Interval = value; }
                    }
                }
            }
        }

        #region RouterEvent

        public event EventHandler ClearClick;
        public event EventHandler LaunchSearch;

        /// <summary>
        /// Raising both events goes through these virtual methods, so subclasses can override them
        /// to react before or instead of subscribers.
        /// </summary>
        protected virtual void OnLaunchSearch() {
            if (this.LaunchSearch != null)
                this.LaunchSearch(this, EventArgs.Empty);
        }

        protected virtual void OnClearClick() {
            if (this.ClearClick != null)
                this.ClearClick(this, EventArgs.Empty);
        }

        #endregion

        #region Events

        /// <summary>
        /// Paint order matters: the base background first, then the border, then the inner fill
        /// inset from the border, then the button with high-quality smoothing restored afterwards,
        /// and finally the placeholder on top.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {
            //draw the borders
            base.OnPaintBackground(e);
            DrawBorder(e);
            //draw the background
            DrawBackground(e);
            //draw the button
            SmoothingMode oldSmoothingMode = e.Graphics.SmoothingMode;
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            DrawButton(e);
            e.Graphics.SmoothingMode = oldSmoothingMode;
            //paint the placeholder text
            if(!textBox.Visible && string.IsNullOrEmpty(textBox.Text)) {
                // Drawn in the hidden text box bounds, so the gray hint sits exactly where typed
                // text will appear, truncated with an ellipsis on a single line.
                TextRenderer.DrawText(e.Graphics, PlaceholderText, PlaceholderFont, textBox.Bounds, SystemColors.GrayText, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
            }
        }

        protected override void OnMouseEnter(EventArgs e) {
            base.OnMouseEnter(e);
            // Refresh repaints at once so the border can switch to its hot look.
            selected = true;
            this.Refresh();
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            HitTestZone zone = this.HitTest();
            bool shouldInvalidateButton = false;
            // The cursor is an I-beam over the text area and the default arrow over the button and
            // border.
            if (zone == HitTestZone.TextBox) {
                if (this.Cursor != Cursors.IBeam) { this.Cursor = Cursors.IBeam; }
            } else {
                if (this.Cursor != Cursors.Default) { this.Cursor = Cursors.Default; }
            }

            // Only crossing into or out of the button zone invalidates the button rectangle, and
            // Update paints it immediately so the hover background follows the pointer.
            if ((zone == HitTestZone.Button && previousHitTestZone != HitTestZone.Button) ||
                (zone != HitTestZone.Button && previousHitTestZone == HitTestZone.Button)) {
                shouldInvalidateButton = true;
            }
            previousHitTestZone = zone;
            if (shouldInvalidateButton) {
                this.Invalidate(this.ButtonBounds);
                this.Update();
            }
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            bool shouldInvalidateButton = false;
            // Leaving the control resets the zone to NonClient; a full repaint happens when the
            // hover state drops, otherwise only the button is redrawn if the pointer left from
            // over it.
            if (previousHitTestZone == HitTestZone.Button) {
                shouldInvalidateButton = true;
            }
            previousHitTestZone = HitTestZone.NonClient;
            if (this.selected && !this.ContainsFocus) {
                this.selected = false;
                this.Refresh();
            } else {
                if (shouldInvalidateButton) {
                    this.Invalidate(this.ButtonBounds);
                    this.Update();
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            HitTestZone zone = this.HitTest();
            // A press on the text area or the border shows and focuses the text box and replays
            // the press inside it, translating the point through screen coordinates into text box
            // client coordinates, so the caret lands under the pointer; the early return skips
            // base.OnMouseDown for these presses.
            if (zone == HitTestZone.TextBox || zone == HitTestZone.NonClient) {
                ShowTextBox();
                InnerTextBoxSendMouseDown(e.Button, textBox.PointToClient(this.PointToScreen(e.Location)));
                return;
            } else if (zone == HitTestZone.Button) {
                // Marks the press as started on the button and repaints so DrawButton can show the
                // pressed background.
                btnPressed = true;
                this.Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            if (btnPressed) {
                btnPressed = false;
                this.Invalidate();
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseClick(MouseEventArgs e) {
            base.OnMouseClick(e);
            if (e.Button == MouseButtons.Left) {
                HitTestZone zone = this.HitTest();
                // The clear action needs a left click, a visible text box, the pointer still over
                // the button and a press that began there; a press started elsewhere and released
                // on the button only resets btnPressed.
                if (textBox.Visible && zone == HitTestZone.Button && btnPressed) {
                    // With canSendEvents false, the TextChanged caused by emptying Text does not
                    // restart the timer; it is set back to true once the events have been raised.
                    this.canSendEvents = false;
                    this.Text = string.Empty;
                    btnPressed = false;
                    if (this.autoLaunchSearch) {
                        this.OnLaunchSearch();
                    }
                    this.OnClearClick();
                    this.canSendEvents = true;
                    return;
                }
            }
            btnPressed = false;
        }

        protected override void OnClick(EventArgs e) {
            base.OnClick(e);
        }

        protected override void OnGotFocus(EventArgs e) {
            base.OnGotFocus(e);
            // Focus arriving from the keyboard shows the hidden text box and moves focus into it.
            if (!textBox.Visible) { ShowTextBox(); }
        }

        protected override void OnLostFocus(EventArgs e) {
            selected = false;
            base.OnLostFocus(e);
            // A focus move to the inner text box keeps it shown; once focus is outside the control
            // it is hidden when the text is empty.
            ToggleTextBoxVisibility(!this.ContainsFocus);
        }

        protected override void OnLeave(EventArgs e) {
            selected = false;
            base.OnLeave(e);
            // Leaving passes true so the text box hides whenever the text is empty, regardless of
            // where focus is reported.
            ToggleTextBoxVisibility(true);
        }

        protected override void OnResize(EventArgs e) {
            // Raised in the frame of OnResize and cleared in OnSizeChanged, so the text box
            // handlers ignore the size changes in between.
            userResizing = true;
            base.OnResize(e);
            this.Refresh();
        }

        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            // Re-centers the text box vertically now that the new height is known.
            this.CenterTextBox();
            userResizing = false;
        }

        protected override void OnFontChanged(EventArgs e) {
            userResizing = true;
            base.OnFontChanged(e);
            // Resizes to the text box width plus its horizontal margin and the new
            // PreferredHeight; with the default 69-pixel text box and margins 4 and 27 that gives
            // a width of 69 + 31 = 100.
            if (this.Height != this.PreferredHeight ||
                this.Width != this.textBox.Width + this.textBox.Margin.Horizontal) {
                this.Size =
                    new Size(this.textBox.Width + this.textBox.Margin.Horizontal, this.PreferredHeight);
                this.CenterTextBox();
            }
            userResizing = false;
        }

        private void textBox1_MouseEnter(object sender, EventArgs e) {
            // The four text box enter and leave handlers mirror the control's own, so moving
            // between the text box and the surrounding border keeps the hot or focused look
            // without flicker.
            if (!selected) {
                selected = true;
                this.Refresh();
            }
        }

        private void textBox1_MouseLeave(object sender, EventArgs e) {
            if (selected && !this.ContainsFocus) {
                selected = false;
                this.Refresh();
            }
        }

        private void textBox1_Enter(object sender, EventArgs e) {
            if (!selected) {
                selected = true;
                this.Refresh();
            }
        }

        private void textBox1_Leave(object sender, EventArgs e) {
            if (selected && !this.ContainsFocus) {
                selected = false;
                this.Refresh();
            }
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e) {
            // Enter in the text box always raises LaunchSearch, whatever AutoLaunchSearch is set
            // to.
            if (e.KeyCode == Keys.Return) {
                this.OnLaunchSearch();
            }
        }

        private void textBox1_FontChanged(object sender, EventArgs e) {
            if (userResizing || textBoxResizing) { return; }

            textBoxResizing = true;
            textBoxResizing = false;
        }

        private void textBox1_SizeChanged(object sender, EventArgs e) {
            if (userResizing) { return; }
            textBoxResizing = true;
            textBoxResizing = false;
        }

        private void textBox1_TextChanged(object sender, EventArgs e) {
            // In design mode typing into Text never raises events or touches the timer.
            if (this.DesignMode) { return; }

            if (this.autoLaunchSearch && this.canSendEvents) {
                // With a zero delay the search is raised synchronously; otherwise skip is set and
                // the timer restarted, so each keystroke pushes the search back by the full
                // debounce.
                if (autoSearchDelay == 0) {
                    skip = false;
                    this.OnLaunchSearch();
                } else {
                    skip = true;
                    this.timerDelayedSearch.Stop();
                    this.timerDelayedSearch.Start();

                }
            }

            // Repaints only when the length changes, which flips the button between magnifier and
            // clear cross; reaching an empty text with AutoLaunchSearch on raises LaunchSearch at
            // once, without waiting for the timer.
            if (textBox.TextLength != previousTextLength) {
                previousTextLength = textBox.TextLength;
                this.Refresh();
                if (this.autoLaunchSearch && previousTextLength == 0) {
                    this.OnLaunchSearch();
                }
            }
        }
        #endregion

        #region Custom Event

        private void timerDelayedSearch_Tick(object sender, EventArgs e) {
            // With skip true the first tick only clears it and returns, leaving the timer running;
            // the second tick stops the timer, raises LaunchSearch, then sets skip back to true.
            // With a 200 ms delay the search therefore fires about 400 ms after the last
            // keystroke. When canSendEvents is false the tick just resets skip and stops the
            // timer.
            if (canSendEvents) {
                if (!skip) {
                    timerDelayedSearch.Stop();
                    this.OnLaunchSearch();
                }
                if (skip) {
                    skip = false;
                    return;
                }
            }
            skip = true;
            timerDelayedSearch.Stop();
        }

        #endregion

        #region Method

        /// <summary>
        /// Libère les ressources utilisées par le SearchTextBox
        /// </summary>
        protected void DisposeOthers(bool disposing) {
            // The timer is released only on an explicit dispose of a control not yet disposed,
            // unhooking Tick so it can no longer call back into this instance.
            if (!this.IsDisposed) {
                if (disposing) {
                    if (this.timerDelayedSearch != null) {
                        this.timerDelayedSearch.Stop();
                        this.timerDelayedSearch.Tick -= timerDelayedSearch_Tick;
                        this.timerDelayedSearch = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        public override String ToString() {
            // For example a control holding abc yields SearchTextBox, Text:"abc".
            return String.Format("SearchTextBox, Text:\"{0}\"", this.Text);
        }

        /// <summary>
        /// Envoie un message mousedown à la textbox
        /// </summary>
        private void InnerTextBoxSendMouseDown(MouseButtons button, System.Drawing.Point location) {
            this.InnerTextBoxSendMouseDown(button, location.X, location.Y);
        }

        private void InnerTextBoxSendMouseDown(MouseButtons button, int x, int y) {
            // TextBox.WndProc is not public, so it is found by reflection and invoked directly
            // with a built Message; if the lookup fails nothing is sent.
            MethodInfo info = typeof(TextBox).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (info != null) {
                int windowMessage;
                switch (button) {
                    case MouseButtons.Left:
                        // 513 equals WM_LBUTTONDOWN (0x201) and 516 equals WM_RBUTTONDOWN (0x204)
                        // from NativeMethods below; a button value outside the listed cases throws
                        // ArgumentOutOfRangeException.
                        windowMessage = 513;
                        break;

                    case MouseButtons.Right:
                        windowMessage = 516;
                        break;

                    case MouseButtons.Middle:
                        windowMessage = 513;
                        break;

                    case MouseButtons.XButton1:
                        windowMessage = 513;
                        break;

                    case MouseButtons.XButton2:
                        windowMessage = 513;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("button");
                }
                // Reading textBox.Handle creates the text box window if it does not exist yet; the
                // point is packed into LParam with x in the low word and y in the high word.
                Message message = new Message {
                    HWnd = textBox.Handle,
                    Msg = windowMessage,
                    LParam = NativeMethods.MAKELPARAM(x, y)
                };
                info.Invoke(textBox, new object[] { message });
            }
        }

        /// <summary>
        /// Dessin de l'arrière plan
        /// </summary>
        private void DrawBackground(PaintEventArgs e) {
            // When both colors match, the base background already has the right color and nothing
            // more is drawn.
            if (this.BackColor == textBox.BackColor) { return; }

            Color backColor = textBox.BackColor;
            Rectangle bound = this.ClientRectangle;

            // Si il y a un bord
            if (this.BorderStyle != System.Windows.Forms.BorderStyle.None) {
                // Inflate pour éviter de dessiner sur le bord
                if (bound.Height <= 1 || bound.Width <= 1) { return; }

                // The fill is inset by 2 pixels for the classic 3D border and by 1 pixel for the
                // themed border, so it never covers the border just drawn; a rectangle of 1 pixel
                // or less in either direction is skipped.
                if (!isVSEnabled)
                    bound.Inflate(-2, -2);
                else
                    bound.Inflate(-1, -1);
            }

            if (bound.Height <= 1 || bound.Width <= 1) { return; }

            // System-color brushes are shared and must not be disposed, which is why only a brush
            // built here is disposed at the end.
            Brush brush = backColor.IsSystemColor ? SystemBrushes.FromSystemColor(backColor) : new SolidBrush(backColor);
            // Versions below 6, and those that Version.CompareTo ranks above new Version(6, 1),
            // get a plain rectangle; the rest get a path with 1-pixel rounded corners drawn with
            // high-quality smoothing, which is then restored.
            if (Environment.OSVersion.Version.Major < 6 || Environment.OSVersion.Version.CompareTo(new Version(6, 1)) == 1 ) {
                e.Graphics.FillRectangle(brush, bound);
            } else {
                var oldSmoothingMode = e.Graphics.SmoothingMode;
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                using (GraphicsPath path = GraphicsPathUtils.RoundedRectangle.Create(bound, 1, true)) {
                    e.Graphics.FillPath(brush, path);
                }
                e.Graphics.SmoothingMode = oldSmoothingMode;
            }

            if (!backColor.IsSystemColor) {
                brush.Dispose();
            }
        }

        /// <summary>
        /// Dessin de la bordure
        /// </summary>
        private void DrawBorder(PaintEventArgs e) {
            Rectangle bounds = this.ClientRectangle;

            if (bounds.Width == 0 || bounds.Height == 0) { return; }

            // With visual styles the state is chosen in order: disabled or read-only draws
            // Readonly, focus draws Selected, the pointer test draws Hot, otherwise Normal.
            // Without visual styles a sunken 3D border is drawn.
            if (isVSEnabled) {
                var borderState = TextBoxState.Normal;
                if (Enabled) {
                    if (textBox.ReadOnly) {
                        borderState = TextBoxState.Readonly;
                    } else {
                        if (Focused) {
                            borderState = TextBoxState.Selected;
                        } else if (textBox.Bounds.Contains(textBox.PointToClient(Control.MousePosition))) {
                            borderState = TextBoxState.Hot;
                        }
                    }
                } else {
                    borderState = TextBoxState.Readonly;
                }
                TextBoxRenderer.DrawTextBox(e.Graphics, bounds, borderState);
            } else {
                ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.Sunken);
            }
        }

        private void DrawButton(PaintEventArgs e) {
            // The clear cross is drawn only when the text box is shown and has text; otherwise the
            // magnifier is drawn, and the cross is shifted 1 pixel right and up.
            bool isClearButton = this.textBox.Visible && this.textBox.TextLength != 0;
            var offsetX = isClearButton ? 1 : 0;
            var offsetY = isClearButton ? 1 : 0;
            // The glyph starts where ButtonBounds begins and is centered on the text box middle
            // line; center, 7 pixels right of that start, is the pivot of the -45 degree rotation.
            float lineX = this.Width - ButtonBounds.Width + offsetX;
            float lineY = textBox.Top + textBox.Height / 2f - offsetY;
            Matrix rotateMatrix = new Matrix(1, 0, 0, 1, 0, 0);
            Matrix translateMatrix = new Matrix(1, 0, 0, 1, 0, 0);
            PointF center = new PointF(lineX + 7, lineY);
            Brush brush;
            bool isWin8OrHigher = SeldaZaEnvironment.OSVersion.IsRunningOnWindows && SeldaZaEnvironment.OSVersion.CompareVersion(SeldaZaEnvironment.OSVersion.Windows8Version) >= 0;
            // Before Windows 8 the strokes use a vertical sky-blue-to-black gradient over a
            // 14.5-pixel square; from Windows 8 on they use the system gray text color.
            if (!isWin8OrHigher) {
                brush = new LinearGradientBrush(new RectangleF(lineX, lineY - 14.5f / 2f, 14.5f, 14.5f), Color.DeepSkyBlue, Color.Black, LinearGradientMode.Vertical);
            } else {
                brush = new SolidBrush(SystemColors.GrayText);
            }
            using (brush) {
                using (Pen pen = new Pen(brush, 2)) {
                    pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    // Each path is stroked twice: first with a 4-pixel half-transparent white pen
                    // as a halo, then with the 2-pixel colored pen on top.
                    using (Pen outline = new Pen(Color.FromArgb(128, Color.White), 4)) {
                        outline.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                        outline.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                        if (!isClearButton) {
                            using (GraphicsPath path = new GraphicsPath()) {
                                path.StartFigure();
                                // The magnifier is a circle, 8 pixels wide or 6.5 from Windows 8
                                // on, plus a 6-pixel handle line to its left; rotating by -45
                                // degrees about center puts the handle at the lower left.
                                float circleSize = isWin8OrHigher ? 6.5f : 8;
                                path.AddEllipse(new RectangleF(lineX + 6 + (isWin8OrHigher ? 1 : 0), lineY - 4 + (isWin8OrHigher ? 0.75f : 0), circleSize, circleSize));
                                path.AddLine(lineX, lineY, lineX + 6, lineY);
                                path.CloseFigure();
                                //transform
                                translateMatrix.Translate(0 - 0, 0 - 0);
                                path.Transform(translateMatrix);
                                rotateMatrix.RotateAt(-45, center);
                                path.Transform(rotateMatrix);
                                //End transform

                                e.Graphics.DrawPath(outline, path);
                                e.Graphics.DrawPath(pen, path);
                                rotateMatrix.Dispose();
                                translateMatrix.Dispose();
                                return;
                            }
                        } else {
                            // Bg
                            if (this.previousHitTestZone == HitTestZone.Button || btnPressed) {
                                if (isWin8OrHigher) {
                                    Rectangle clearButtonBounds = new Rectangle((int)lineX - 1, (int)lineY - this.textBox.Height / 2 - 1, this.textBox.Height + 4, this.textBox.Height + 4);
                                    int clearButtonBgState = 2;
                                    // The Explorer ListView visual style is drawn with state 2 by
                                    // default and state 3 when the pointer is over the button
                                    // during a press; before Windows 8 a white-to-light-blue
                                    // rounded rectangle is used instead.
                                    if (this.previousHitTestZone == HitTestZone.Button && btnPressed) { clearButtonBgState = 3; }
                                    VisualStyleRenderer renderer = new VisualStyleRenderer("Explorer::ListView", 1, clearButtonBgState);
                                    renderer.DrawBackground(e.Graphics, clearButtonBounds, e.ClipRectangle);
                                } else {
                                    using (LinearGradientBrush clearButtonBgBrush = new LinearGradientBrush(new RectangleF(lineX - 1, lineY - this.textBox.Height / 2f - 1, this.textBox.Height + 4, this.textBox.Height + 4
                                        ), Color.White, Color.LightBlue, LinearGradientMode.Vertical)) {
                                        using (GraphicsPath clearButtonBgPath = GraphicsPathUtils.RoundedRectangle.Create(lineX - 1f, lineY - this.textBox.Height / 2f - 1, this.textBox.Height + 4, this.textBox.Height + 4, 1.0f)) {
                                            e.Graphics.FillPath(clearButtonBgBrush, clearButtonBgPath);
                                        }
                                    }
                                }
                            }

                            using (GraphicsPath path = new GraphicsPath()) {
                                // Four segments meet at center to form a plus sign, which the -45
                                // degree rotation turns into an X.
                                path.AddLine(center.X - 4.5f, center.Y, center.X, center.Y);
                                path.AddLine(center.X + 5f, center.Y, center.X, center.Y);
                                path.AddLine(center.X, center.Y - 5f, center.X, center.Y);
                                path.AddLine(center.X, center.Y + 5, center.X, center.Y);

                                //transform
                                translateMatrix.Translate(0 - 0, 0 - 0);
                                path.Transform(translateMatrix);
                                rotateMatrix.RotateAt(-45, center);
                                path.Transform(rotateMatrix);
                                //End transform

                                e.Graphics.DrawPath(outline, path);
                                e.Graphics.DrawPath(pen, path);
                                rotateMatrix.Dispose();
                                translateMatrix.Dispose();
                            }


                            rotateMatrix.Dispose();
                            translateMatrix.Dispose();
                            return;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Détermine la zone du contrôle sous la souris
        /// </summary>
        public HitTestZone HitTest() {
            // The text box is tested first, so a point inside both rectangles counts as TextBox;
            // the pointer position is read from Control.MousePosition, not from an event argument.
            if (this.TextBoxBounds.Contains(this.PointToClient(Control.MousePosition))) {
                return HitTestZone.TextBox;
            }
            if (this.ButtonBounds.Contains(this.PointToClient(Control.MousePosition))) {
                return HitTestZone.Button;
            }
            return HitTestZone.NonClient;
        }

        /// <summary>
        /// Cache la textbox
        /// </summary>
        private void HideTextBox() {
            // Releasing capture together with the visibility change keeps this control from
            // holding the mouse.
            textBox.Visible = false;
            Capture = false;
        }

        /// <summary>
        /// Montre la textbox
        /// </summary>
        private void ShowTextBox() {
            // Select and Focus move input into the text box, and releasing capture lets it receive
            // the following mouse messages.
            textBox.Visible = true;
            textBox.Select();
            textBox.Focus();
            Capture = false;
        }

        /// <summary>
        /// Si la textbox est vide on la cache, sinon on l'affiche
        /// </summary>
        private void ToggleTextBoxVisibility() {
            this.ToggleTextBoxVisibility(false);
        }

        /// <summary>
        /// Si le texte est vide, on la cache
        /// </summary>
        /// <param name="leaving">Est ce qu'on quitte la textbox?</param>
        private void ToggleTextBoxVisibility(bool leaving) {
            // Shown when there is text, or when focus is inside and not leaving; for example empty
            // text with focus inside gives shown with leaving false and hidden with leaving true.
            // Work and a repaint happen only when visibility actually changes.
            bool show = (!String.IsNullOrEmpty(this.Text) || (this.ContainsFocus && (!leaving)));
            if (textBox.Visible != show) {
                textBox.Visible = show;
                // Becoming visible also moves focus into the text box unless it already has it.
                if (show && !textBox.Focused) {
                    this.Capture = false;
                    textBox.Select();
                    textBox.Focus();
                }
                this.Refresh();
            }
        }

        /// <summary>Invoque un événement ClearClick</summary>
        public void InvokeClearClick() {
            this.OnClearClick();
        }

        /// <summary>Invoque un événement LaunchSearch</summary>
        public void InvokeLaunchSearch() {
            this.OnLaunchSearch();
        }

        /// <summary>
        /// Modifie la marge du texte
        /// </summary>
        public void SetTextBoxMargin() {
        }

        /// <summary>
        /// Epaisseur de la bordure
        /// </summary>
        public int GetBorderWidth() {
            // The BorderStyle enum value serves as the width: None 0, FixedSingle 1, Fixed3D 2,
            // forced to 1 with visual styles on versions that Version.CompareTo ranks above 6.1.
            int borderWidth = (int)this.borderStyle;
            if (this.isVSEnabled && Environment.OSVersion.Version.CompareTo(new Version(6, 1)) == 1) {
                borderWidth = 1;
            }
            return borderWidth;
        }

        /// <summary>
        /// Positionne la textbox pour être au milieu du restant du contrôle
        /// </summary>
        public void CenterTextBox() {
            int borderWidth = this.GetBorderWidth();
            // Centered in the full height but never above the border; a 13-pixel text box in a
            // 20-pixel control with Fixed3D gets Top = max(2, 3) = 3.
            textBox.Top = Math.Max(borderWidth, (this.Height - textBox.Height) / 2);
        }

        /// <summary>
        /// Réinitialise la police du texte indicatif
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void ResetGrayedFont() {
            // Clearing the cache makes the next PlaceholderFont read rebuild it from the current
            // text box font.
            this.kPlaceholderFont = null;
            if (this.IsHandleCreated)
                this.Invalidate();
        }

        /// <summary>
        /// Indique si la police du texte indicatif a été modifié
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual Boolean ShouldSerializeGrayedFont() {
            // True whenever the placeholder font has been built or set, since the getter caches
            // its result in the same field.
            return this.kPlaceholderFont != null;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Libère les ressources utilisées
        /// </summary>
        protected override void Dispose(bool disposing) {
            // DisposeOthers releases the timer before the designer components are disposed.
            DisposeOthers(disposing);
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The text box starts hidden and borderless, anchored on all sides so it stretches with
        /// the control, with 4 and 27 pixels of horizontal margin that OnFontChanged adds back to
        /// compute the control width.
        /// </summary>
        private void InitializeComponent() {
            this.textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox.Location = new System.Drawing.Point(4, 3);
            this.textBox.Margin = new System.Windows.Forms.Padding(4, 0, 27, 0);
            this.textBox.Name = "textBox1";
            this.textBox.Size = new System.Drawing.Size(69, 13);
            this.textBox.TabIndex = 0;
            this.textBox.Visible = false;
            this.textBox.FontChanged += new System.EventHandler(this.textBox1_FontChanged);
            this.textBox.SizeChanged += new System.EventHandler(this.textBox1_SizeChanged);
            this.textBox.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox.Enter += new System.EventHandler(this.textBox1_Enter);
            this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            this.textBox.Leave += new System.EventHandler(this.textBox1_Leave);
            this.textBox.MouseEnter += new System.EventHandler(this.textBox1_MouseEnter);
            this.textBox.MouseLeave += new System.EventHandler(this.textBox1_MouseLeave);
            // 
            // SearchTextBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.textBox);
            this.Name = "SearchTextBox";
            this.Size = new System.Drawing.Size(100, 20);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Win32 mouse message numbers and the LPARAM packing used when replaying a press into the
        /// inner text box.
        /// </summary>
        private static class NativeMethods {
            public const int WM_MOUSELEAVE = 0x2A3;
            public const int WM_MOUSEMOVE = 0x200;
            public const int WM_LBUTTONDOWN = 0x201;
            public const int WM_RBUTTONDOWN = 0x204;
            public const int WM_MBUTTONDOWN = 0x207;
            public const int WM_XBUTTONDOWN = 0x20b;

            public static IntPtr MAKELPARAM(int low, int high) {
                // The low 16 bits hold low and the next bits hold high; for (10, 5) this gives (5
                // << 16) | 10 = 327690, and a negative low such as -1 is masked to 0xFFFF.
                return new IntPtr((high << 16) | (low & 0xffff));
            }
        }
    }
}
