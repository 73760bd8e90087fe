using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Étend l'apparence d'un TextBox standard avec un texte de remplacement pour indiquer à l'utilisateur sa fonction et un bouton d'image sur le côté droit.
    /// </summary>
    [DesignTimeVisible(false)]
    public class GrayedTextBoxBase : TextBox
    {
        /// <summary>
        /// Set only when an explicitly assigned font differs from Font; OnFontChanged still
        /// replaces the stored font, so this flag alone does not keep a custom choice.
        /// </summary>
        private bool mGrayedMessageFontCustomized;

        private Font mGrayedMessageFont;

        private int mTextMargin;
        private TextMarginPosition mTextMarginPosition;

        // Image
        private Image mImage;
        private GrayedTextBoxImageAction mImageAction;
        private GrayedTextBoxImageAlign mImageAlign;
        private bool mShowImageButton;

        #region Constantes ...
        private const int WM_PAINT = 0x0F;
        private const int WM_SETFONT = 0x0030;
        #endregion

        /// <summary>
        /// Initialise une nouvelle instance de SeldaZa.Windows.Forms.GrayedTextBoxBase.
        /// </summary>
        public GrayedTextBoxBase()
        {
            // The hint font starts as an italic copy of the control font; OnFontChanged rebuilds
            // it the same way, so any earlier custom value is lost when Font changes.
            mGrayedMessageFont = new Font(Font, Font.Style | FontStyle.Italic);
        }

        /// <summary>
        /// Définit le texte affiché comme texte de remplacement lorsque la propriété Control.Text est vide ou nul.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("Saisir votre texte ici ...")]
        [Description("Définit le texte affiché comme texte de remplacement lorsque la propriété Control.Text est vide ou nul.")]
        [Localizable(true)]
        public virtual string GrayedMessage
        {
            get
            {
                return mGrayedMessage;
            }

            set
            {
                // Unchanged values are ignored, so GrayedMessageChanged fires only on a real
                // change.
                if(mGrayedMessage != value)
                {
                    mGrayedMessage = value;

                    OnGrayedMessageChanged();

                    // An empty or null hint forces a refresh too, because ShouldRefresh is false
                    // then and the hint painted before would otherwise stay on screen.
                    if(string.IsNullOrEmpty(value) || ShouldRefresh())
                    {
                        Refresh();
                    }
                }
            }
        }
        private string mGrayedMessage = "Saisir votre texte ici ...";

        /// <summary>
        /// Définit la police utilisée par le message de remplacement lorsque la propriété Control.Text est vide ou nul.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Control), "DefaultFont")]
        [Description("Définit la police utilisée par le message de remplacement lorsque la propriété Control.Text est vide ou nul.")]
        [Localizable(true)]
        public virtual Font GrayedMessageFont
        {
            get
            {
                // Fallback order is stored hint font, then control font, then parent font, then
                // DefaultFont, so the getter returns a font whenever one of these is set.
                if(mGrayedMessageFont != null)
                {
                    return mGrayedMessageFont;
                }
                else if(Font != null)
                {
                    return Font;
                }
                else if(Parent != null)
                {
                    return Parent.Font;
                }

                return DefaultFont;
            }

            set
            {
                if(mGrayedMessageFont != value)
                {
                    mGrayedMessageFont = value;

                    if(value != null)
                    {
                        // Assigning a font equal to Font counts as not customized; the comparison
                        // is Font equality, not reference identity.
                        mGrayedMessageFontCustomized = (value != Font);
                    }
                    else
                    {
                        mGrayedMessageFontCustomized = false;
                    }

                    if(ShouldRefresh())
                    {
                        Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Définit si un message de remplacement est affiché lorsque la propriété Control.Text est vide ou nul.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Définit si un message de remplacement est affiché lorsque la propriété Control.Text est vide ou nul.")]
        public virtual bool ShowGrayedMessage
        {
            get
            {
                return mShowGrayedMessage;
            }
            set
            {
                if(mShowGrayedMessage != value)
                {
                    mShowGrayedMessage = value;
                    // Refreshes on either change: turning the hint off must erase it and turning
                    // it on must draw it.
                    Refresh();
                }
            }
        }
        private bool mShowGrayedMessage = true;

        /// <summary>
        /// Définit l'info-bulle à afficher lorsque la souris pointe sur le contrôle.
        /// </summary>
        [Browsable(true)]
        [DefaultValue("Saisir votre texte ici ...")]
        [Description("Définit l'info-bulle à afficher lorsque la souris pointe sur le contrôle.")]
        [Localizable(true)]
        public virtual string ToolTip
        {
            get
            {
                return mToolTip;
            }

            set
            {
                mToolTip = value;
            }
        }
        private string mToolTip = "Saisir votre texte ici ...";

        /// <summary>
        /// Définit l'espacement entre le bord du contrôle et la zone réservée au texte. (-1 pour utiliser la marge par défaut)
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(0)]
        [Description("Définit l'espacement entre le bord du contrôle et la zone réservée au texte. (-1 pour utiliser la marge par défaut)")]
        public virtual int TextMargin
        {
            get
            {
                return mTextMargin;
            }
            set
            {
                // Values below -1 become 0; -1 is kept because it asks for the default margin.
                if(value < -1)
                {
                    value = 0;
                }

                // Always reapplied even when unchanged, so setting the same value again pushes it
                // to the native control.
                mTextMargin = value;

                SetTextMargin(value, mTextMarginPosition);
            }
        }

        /// <summary>
        /// Définit la position de la marge.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(TextMarginPosition.Auto)]
        [Description("Définit la position de la marge.")]
        public virtual TextMarginPosition TextMarginPosition
        {
            get
            {
                return mTextMarginPosition;
            }
            set
            {
                // Values outside Auto..Left fall back to Auto, so casts from unchecked integers
                // cannot reach SetTextMargin.
                if(value < TextMarginPosition.Auto || value > TextMarginPosition.Left)
                {
                    value = TextMarginPosition.Auto;
                }

                if(mTextMarginPosition != value)
                {
                    mTextMarginPosition = value;

                    SetTextMargin(mTextMargin, value);
                }
            }
        }

        /// <summary>
        /// Définit l'image du bouton de contrôle.
        /// <para>NOTE: ImageAction doit être différent de None.</para>
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(null)]
        public virtual Image Image
        {
            get
            {
                return mImage;
            }
            set
            {
                mImage = value;
            }
        }

        /// <summary>
        /// Définit l'action à effectuer lorsque l'utilisateur clique sur l'image.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(GrayedTextBoxImageAction.None)]
        public virtual GrayedTextBoxImageAction ImageAction
        {
            get
            {
                return mImageAction;
            }
            set
            {
                mImageAction = value;
            }
        }

        /// <summary>
        /// Définit l'emplacement d'affichage de l'image.
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [DefaultValue(GrayedTextBoxImageAlign.Left)]
        public virtual GrayedTextBoxImageAlign ImageAlign
        {
            get
            {
                return mImageAlign;
            }
            set
            {
                mImageAlign = value;
            }
        }

        /// <summary>
        /// Définit si un bouton d'image est affiché à l'intérieur du champ ou pas.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        public virtual bool ShowImageButton
        {
            get
            {
                return mShowImageButton;
            }
            set
            {
                if(mShowImageButton != value)
                {
                    mShowImageButton = value;
                }
            }
        }

        /// <summary>
        /// Se produit lorsque le message de remplacement est modifié.
        /// </summary>
        public event EventHandler GrayedMessageChanged;

        /// <summary>
        /// Se produit quand l'utilisateur a cliqué sur le bouton d'image.
        /// </summary>
        public event EventHandler ImageButtonClicked;

        /// <summary>
        /// Déclenche l'événement GrayedMessageChanged.
        /// </summary>
        protected virtual void OnGrayedMessageChanged()
        {
            if(GrayedMessageChanged != null)
            {
                GrayedMessageChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Déclenche l'événement ImageButtonClicked.
        /// </summary>
        protected virtual void OnImageButtonClicked()
        {
            // None, or any action other than Clear or Click, does nothing, so the image has no
            // effect until ImageAction is set.
            switch(ImageAction)
            {
                case GrayedTextBoxImageAction.Clear:

                    // After clearing, the undo buffer is emptied so Undo cannot bring back the
                    // cleared text, then focus moves back to the box for typing.
                    Clear();

                    ClearUndo();
                    Select();
                    Focus();

                    break;

                case GrayedTextBoxImageAction.Click:

                    if(ImageButtonClicked != null)
                    {
                        ImageButtonClicked(this, EventArgs.Empty);
                    }

                    break;
            }
        }

        /// <summary>
        /// Fonction de traitement des messages Windows.
        /// </summary>
        /// <param name="m">Message.</param>
        protected override void WndProc(ref Message m)
        {
            // The base runs first so the hint is drawn over the native text box painting and the
            // margin is applied after the native control has taken the new font.
            base.WndProc(ref m);

            switch(m.Msg)
            {
                case WM_PAINT:

                    // WM_PAINT is handled here because a standard TextBox does not raise OnPaint
                    // unless UserPaint is set; the hint is drawn straight onto the window after
                    // each native paint.
                    Repaint();

                    break;

                case WM_SETFONT:

                    // Setting a font resets the native margins, so the margin is applied again
                    // after each WM_SETFONT, using the one-argument overload without the position.
                    SetTextMargin(TextMargin);

                    break;
            }
        }

        /// <summary>
        /// Déclenche l'événement Paint.
        /// </summary>
        /// <param name="e">Données suplémentaires pour l'événement.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // A disabled box is filled with the system control color instead of BackColor,
            // matching the color Repaint uses for the hint background.
            if(Enabled)
            {
                using(var solidBrush = new SolidBrush(BackColor))
                {
                    e.Graphics.FillRegion(solidBrush, e.Graphics.Clip);
                }
            }
            else
            {
                e.Graphics.FillRegion(SystemBrushes.Control, e.Graphics.Clip);
            }
        }

        /// <summary>
        /// Déclenche l'événement KeyPress.
        /// </summary>
        /// <param name="e">Donnée suplémentaire pour l'événement.</param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // In single-line mode Enter is swallowed so the box does not beep or insert a
            // character.
            if(!Multiline && e.KeyChar == '\r')
            {
                e.Handled = true;
            }

            base.OnKeyPress(e);
        }

        /// <summary>
        /// Déclenche l'événement PreviewKeyDown.
        /// </summary>
        /// <param name="e">Donnée suplémentaire pour l'événement.</param>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            // In single-line mode Enter is not treated as an input key, so the form can still use
            // it, for example for an AcceptButton.
            if(!Multiline && e.KeyData == Keys.Return && e.IsInputKey)
            {
                e.IsInputKey = false;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Déclenche l'événement FontChanged du contrôle.
        /// </summary>
        /// <param name="e">Donnée suplémentaire pour l'événement.</param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            // Any Font change rebuilds the hint font as italic, which replaces a font set through
            // GrayedMessageFont.
            mGrayedMessageFont = new Font(Font, Font.Style | FontStyle.Italic);
        }

        /// <summary>
        /// Définit l'espacement entre le bord du contrôle et la zone réservée au texte.
        /// </summary>
        /// <param name="margin">Espacement.</param>
        [Description("Définit l'espacement entre le bord du contrôle et la zone réservée au texte.")]
        protected virtual void SetTextMargin(int margin)
        {
            UnsafeNativeMethods.TextBoxMargins.SetTextMargin(this, margin);
        }

        /// <summary>
        /// Définit l'espacement entre le bord du contrôle et la zone réservée au texte.
        /// </summary>
        /// <param name="margin">Espacement.</param>
        /// <param name="position">Position de la marge</param>
        [Description("Définit l'espacement entre le bord du contrôle et la zone réservée au texte.")]
        protected virtual void SetTextMargin(int margin, TextMarginPosition position)
        {
            UnsafeNativeMethods.TextBoxMargins.SetTextMargin(this, margin, position);
        }

        /// <summary>
        /// Définit l'espacement entre le bord du contrôle et la zone réservée au texte.
        /// </summary>
        /// <param name="control">Objet recevant l'espacement.</param>
        /// <param name="margin">Espacement.</param>
        [Description("Définit l'espacement entre le bord du contrôle et la zone réservée au texte.")]
        public static void SetTextMargin(Control control, int margin)
        {
            UnsafeNativeMethods.TextBoxMargins.SetTextMargin(control, margin);
        }

        /// <summary>
        /// Définit l'espacement entre le bord du contrôle et la zone réservée au texte.
        /// </summary>
        /// <param name="control">Objet recevant l'espacement.</param>
        /// <param name="margin">Espacement.</param>
        /// <param name="position">Position de la marge.</param>
        [Description("Définit l'espacement entre le bord du contrôle et la zone réservée au texte.")]
        public static void SetTextMargin(Control control, int margin, TextMarginPosition position)
        {
            UnsafeNativeMethods.TextBoxMargins.SetTextMargin(control, margin, position);
        }

        private void Repaint()
        {
            if(ShouldRefresh())
            {
                using(Graphics graphics = Graphics.FromHwnd(Handle))
                {
                    // The hint is measured within ClientSize, so a hint longer than the box is cut
                    // with an ellipsis instead of overflowing.
                    Size TextSize = TextRenderer.MeasureText(graphics, mGrayedMessage, GrayedMessageFont, ClientSize, TextFormatFlags.TextBoxControl | TextFormatFlags.WordEllipsis);

                    // The clip covers only the measured hint area at the margin, so the rest of
                    // the native painting, such as the border, stays as drawn.
                    graphics.SetClip(new Rectangle(new Point(mTextMargin, 0), TextSize), CombineMode.Replace);

                    if(Enabled)
                    {
                        using(var solidBrush = new SolidBrush(BackColor))
                        {
                            graphics.FillRegion(solidBrush, graphics.Clip);
                        }
                    }
                    else
                    {
                        graphics.FillRegion(SystemBrushes.Control, graphics.Clip);
                    }

                    // With margin -1 the hint is drawn at x = 0, and it is shifted down 1 pixel
                    // when there is a border. The hint is drawn in ControlDarkDark when it would
                    // otherwise vanish: a disabled box with the default back color, or a back
                    // color equal to GrayText.
                    TextRenderer.DrawText(graphics, mGrayedMessage, GrayedMessageFont, new Rectangle(new Point(mTextMargin == -1 ? 0 : mTextMargin, BorderStyle == BorderStyle.None ? 0 : 1), TextSize), ((!Enabled && BackColor == DefaultBackColor) || BackColor == SystemColors.GrayText) ? SystemColors.ControlDarkDark : SystemColors.GrayText, TextFormatFlags.TextBoxControl | TextFormatFlags.WordEllipsis);
                }
            }
        }

        private bool ShouldRefresh()
        {
            // The hint shows only when enabled, not empty, the box is unfocused and Text is empty;
            // focusing the box hides it so typing starts on a clear field.
            return (ShowGrayedMessage && !string.IsNullOrEmpty(GrayedMessage) && !Focused && string.IsNullOrEmpty(Text));
        }
    }
}
