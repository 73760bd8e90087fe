/*
 * Shows a Windows Forms message dialog with an optional icon, a main instruction, a content
 * message, expandable details, a verification check box, a footer and up to three localized
 * buttons. A CustomMessageBox object is the data source. Assigning it copies its values into the
 * form's properties, and each setter updates its control at once. The form reports closing, link
 * clicks and verification changes back to that same object. On load the button set is chosen and
 * its captions localized, and on show the default button gets focus and the icon's sound plays. A
 * right-click menu copies the message text to the clipboard or saves a picture of the window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using SeldaZa.Utils;
using SeldaZa.Properties;

namespace SeldaZa.Windows.Forms
{
    public class CustomMessageBoxForm2 : Form
    {
        /// <summary>
        /// Backing value of CloseBox. ProcessDialogKey reads it to decide whether Escape ends the
        /// dialog.
        /// </summary>
        private bool mCloseBox = true;
        private CustomMessageBox mCustomMessageBox;
        /// <summary>
        /// Paints the footer rows of the bottom panel. Its ButtonsPanelColor is kept equal to that
        /// panel's back color: it is set once after InitializeComponent and again on every
        /// BackColorChanged.
        /// </summary>
        private VistaDialogRenderer dialogrender = new VistaDialogRenderer();
        /// <summary>
        /// Link texts are kept here so SetLinks can rebuild the content label's link ranges each
        /// time ContentMessage changes. mFooterLinks plays the same role for the footer label.
        /// </summary>
        private string[] mLinks = null;
        private string[] mFooterLinks = null;
        private MessageBoxIcon mDialogIcon = MessageBoxIcon.None;
        private Icon mCustomDialogIcon = null;
        private MessageBoxDefaultButton mDefaultButton = MessageBoxDefaultButton.Button1;
        private Icon mFooterIcon = null;

        /// <summary>
        /// Button and menu captions per UI culture name, keyed by the English caption. An ampersand
        /// marks the next letter as the keyboard access key, so "&amp;Oui" shows as Oui and answers
        /// to Alt+O. Both "OK" and "Ok" keys exist so either spelling resolves. SetButtonText maps
        /// a caption back to a DialogResult by text comparison, so the captions within one culture
        /// have to stay distinct from each other.
        /// </summary>
        private Localizations Localizations = new Localizations(
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>
            {
                {
                    "fr-FR",
                    new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"OK",                              "Ok"},
                        {"Ok",                              "Ok"},
                        {"Yes",                             "&Oui"},
                        {"No",                              "&Non"},
                        {"Cancel",                          "Annuler"},
                        {"Abort",                           "&Abandonner"},
                        {"Retry",                           "&Réessayer"},
                        {"Ignore",                          "&Ignorer"},
                        {"Show details",                    "&Détails"},
                        {"Copy message to Clipboard",       "Copier le message dans le presse-papier" },
                        {"Capture entire dialog",           "Capturer la fenêtre entière"},
                        {"Capture dialog",                  "Capturer la fenêtre"}
                    }
                },
                {
                    "en-US",
                    new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"OK",                              "OK"},
                        {"Ok",                              "OK"},
                        {"Yes",                             "&Yes"},
                        {"No",                              "&No"},
                        {"Cancel",                          "Cancel"},
                        {"Abort",                           "&Abort"},
                        {"Retry",                           "&Retry"},
                        {"Ignore",                          "&Ignore"},
                        {"Show details",                    "Show &details"},
                        {"Copy message to Clipboard",       "Copy message to Clipboard" },
                        {"Capture entire dialog",           "Capture entire dialog" },
                        {"Capture dialog",                  "Capture dialog" }
                    }
                }
            }
        );
        /// <summary>
        /// Chains to the parameterless constructor first. That way InitializeComponent has created
        /// every control before the CustomMessageBox setter pushes its values into them.
        /// </summary>
        public CustomMessageBoxForm2(CustomMessageBox custommessagebox) : this ()
        {
            CustomMessageBox = custommessagebox;
        }

        public CustomMessageBoxForm2()
        {
            PrepareMessageForm();
        }

        /// <summary>
        /// Builds the controls and then overrides their starting state. The instruction label
        /// starts empty and hidden, and the icon box collapses to zero size with no right margin,
        /// so a dialog without icon or instruction reserves no space for them. The three layout
        /// panels are double buffered to limit flicker while the bottom panel paints its own cell
        /// backgrounds.
        /// </summary>
        private void PrepareMessageForm()
        {
            this.InitializeComponent();
            

            this.dialogrender.ButtonsPanelColor = this.tlBottomLayout.BackColor;
            this.lbInstruction.Text = string.Empty;
            this.lbInstruction.Visible = false;
            this.piIcon.Size = Size.Empty;
            this.piIcon.Margin = new Padding(10, 10, 0, 0);
            StyleHelper.EnableDoubleBuffering(new Control[] { this.tlDialogLayout });
            StyleHelper.EnableDoubleBuffering(new Control[] { this.tlBottomLayout });
            StyleHelper.EnableDoubleBuffering(new Control[] { this.tlButtonsLayout });
        }

        #region Properties

        /// <summary>
        /// This is a public field rather than a property, and PrepareButtons reads it only during
        /// OnLoad. A value assigned after the form has loaded does not change the buttons. The
        /// DefaultValue attribute only informs the forms designer; the initializer sets the actual
        /// value.
        /// </summary>
        [DefaultValue(typeof(MessageBoxButtons), "OK")]
        public MessageBoxButtons DialogButtons = MessageBoxButtons.OK;

        /// <summary>
        /// Source object of the dialog. Assigning the same reference again does nothing. A new
        /// value replaces the window icon, falling back to the icon associated with the running
        /// executable when the value or its Icon is null, and then copies each field into the
        /// matching form property. A null value only resets the icon; every other property keeps
        /// what it held.
        /// </summary>
        public CustomMessageBox CustomMessageBox
        {
            get
            {
                return mCustomMessageBox;
            }
            set
            {
                if (mCustomMessageBox == value)
                {
                    return;
                }
                mCustomMessageBox = value;
                this.Icon = ((value == null) || (value.Icon == null)) ? System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath)
                : value.Icon;
                if (value != null)
                {
                    // The order of these assignments matters. Instruction comes before
                    // ContentMessage because the content setter reads it to pick the content
                    // label's minimum height. Verification writes the localized "Show details"
                    // caption to the expand button, and ExpandButtonText afterwards replaces that
                    // caption only when the source supplies non-empty text.
                    this.Name = value.Name;
                    this.Text = value.Caption;
                    this.Instruction = value.Instruction;
                    this.ContentMessage = value.ContentMessage;
                    this.ExpandedMessage = value.ExpandedMessage;
                    this.DialogButtons = value.DialogButtons;
                    this.DialogIcon = value.DialogIcon;
                    this.CustomDialogIcon = value.CustomDialogIcon;
                    this.DefaultButton = value.DefaultButton;
                    this.FooterIcon = value.FooterIcon;
                    this.Verification = value.Verification;
                    // The CheckedChanged handler is attached only in OnShown, so this assignment
                    // during setup does not echo back into the CustomMessageBox.
                    this.VerificationChecked = value.VerificationChecked;
                    this.FooterMessage = value.FooterMessage;
                    this.ExpandButtonText = value.ExpandButtonText;
                    this.ExpandButtonChecked = value.ExpandButtonChecked;
                }
            }
        }

        /// <summary>
        /// Each assignment stores the flag and calls the native helper with it, even when the value
        /// is unchanged. PrepareButtons clears it for the YesNo and AbortRetryIgnore sets, which
        /// are the two sets that leave CancelButton null.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        public bool CloseBox
        {
            get
            {
                return mCloseBox;
            }
            set
            {
                mCloseBox = value;
                UnsafeNativeMethods.MessageBoxes.EnableCloseButton(this, value);
            }
        }

        /// <summary>
        /// The label is shown only for non-empty text. When an icon is displayed (piIcon has
        /// non-zero size) and the instruction is empty, the content label gets a minimum height
        /// equal to the icon height. That is 32 pixels once SetDialogIcon has run, so the content
        /// row is at least as tall as the icon. A later non-empty value leaves that minimum in
        /// place.
        /// </summary>
        public string Instruction
        {
            get { return this.lbInstruction.Text; }
            set
            {
                this.lbInstruction.Text = value;
                this.lbInstruction.Visible = !string.IsNullOrEmpty(value);
                if (!this.piIcon.Size.Equals(Size.Empty) && string.IsNullOrEmpty(value))
                {
                    this.lkContent.MinimumSize = new Size(0, this.piIcon.Height);
                }
            }
        }

        /// <summary>
        /// Returns early when the text is unchanged. Otherwise the same icon and instruction
        /// minimum-height rule as in the Instruction setter is applied. The link ranges are then
        /// rebuilt from mLinks, because they are character offsets that only fit the old text.
        /// </summary>
        public string ContentMessage
        {
            get { return lkContent.Text; }
            set
            {
                if (this.lkContent.Text == value)
                {
                    return;
                }
                this.lkContent.Text = value;
                if (!this.piIcon.Size.Equals(Size.Empty) && string.IsNullOrEmpty(this.Instruction))
                {
                    this.lkContent.MinimumSize = new Size(0, this.piIcon.Height);
                }
                this.SetLinks(mLinks, this.lkContent);
            }
        }

        /// <summary>
        /// The expanded label is visible whenever it has text. This setter, not the expand button,
        /// decides that visibility.
        /// </summary>
        public string ExpandedMessage
        {
            get { return this.lkExpanded.Text; }
            set
            {
                this.lkExpanded.Text = value;
                this.lkExpanded.Visible = !string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// Non-empty text also reveals the expand button with the localized "Show details" caption
        /// and anchors the button panel to the right. The check box itself stays hidden until
        /// chDetails_CheckedChanged shows it, which happens when the expand button is checked. An
        /// empty value changes nothing but the check box text.
        /// </summary>
        public string Verification
        {
            get { return this.chVerification.Text; }
            set
            {
                this.chVerification.Text = value;
                if (!string.IsNullOrEmpty(value))
                {
                    this.chDetails.Text = this.Localizations.GetLocalization("Show details");
                    this.tlButtonsLayout.Anchor = AnchorStyles.Right;
                    this.chDetails.Visible = true;
                }
            }
        }

        /// <summary>
        /// Writes only on a real change, so CheckedChanged is not raised for an equal value. Once
        /// OnShown has attached the handler, each change is pushed on to the CustomMessageBox.
        /// </summary>
        public bool VerificationChecked
        {
            get { return this.chVerification.Checked; }
            set
            {
                if (this.chVerification.Checked != value)
                {
                    this.chVerification.Checked = value;
                }
            }
        }

        /// <summary>
        /// Returns early on unchanged text. Otherwise the footer label is shown only when the text
        /// is non-empty, and its link ranges are rebuilt from mFooterLinks. The button panel is
        /// anchored to the right in either case.
        /// </summary>
        public string FooterMessage
        {
            get { return this.lkFooter.Text; }
            set
            {
                if (this.lkFooter.Text == value)
                {
                    return;
                }
                this.lkFooter.Text = value;
                this.tlButtonsLayout.Anchor = AnchorStyles.Right;
                this.lkFooter.Visible = !string.IsNullOrEmpty(value);
                this.SetLinks(mFooterLinks, this.lkFooter);
            }
        }

        /// <summary>
        /// Null or empty input is ignored. The expand button then keeps its current caption, either
        /// the initial "Show details" or the localized one set by Verification.
        /// </summary>
        public string ExpandButtonText
        {
            get { return this.chDetails.Text; }
            set { if (!string.IsNullOrEmpty(value)) this.chDetails.Text = value; }
        }

        public bool ExpandButtonChecked
        {
            get { return this.chDetails.Checked; }
            set { this.chDetails.Checked = value; }
        }

        /// <summary>
        /// Raised by lkAny_LinkClicked with the part of the dialog that was clicked and the link's
        /// text. Subscribers run before the CustomMessageBox receives the raw link event.
        /// </summary>
        public event CustomMessageBoxLinkClickedEventHandler LinkClicked;
        protected virtual void OnLinkClicked(CustomMessageBoxLinkClickedEventArgs e)
        {
            if (LinkClicked != null)
            {
                LinkClicked(this, e);
            }
        }

        /// <summary>
        /// Both fields are shared by ref between AcceptButtonFixHelper.Reset in OnLoad and
        /// AcceptButtonFixHelper.Restore in OnShown. The form raises those two events in that
        /// order, so the calls always run as a pair.
        /// </summary>
        private bool acceptbuttonfixed;
        private IButtonControl acceptbutton;
        /// <summary>
        /// Restores the accept-button state and then processes pending window messages with
        /// Application.DoEvents. Only after that does it move focus to the chosen default button.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            AcceptButtonFixHelper.Restore(this, ref acceptbutton, ref acceptbuttonfixed);
            Application.DoEvents();
            switch (DefaultButton)
            {
                // Button1 needs no extra focus. btButton1 is the form's initial AcceptButton, so
                // Enter already returns its result through ProcessDialogKey.
                case MessageBoxDefaultButton.Button1:
                    break;
                // btButton2 is focused for every button set except OK, because OK hides btButton2.
                case MessageBoxDefaultButton.Button2:
                    //Two buttons or three buttons
                    if (DialogButtons != MessageBoxButtons.OK)
                    {
                        btButton2.Select();
                        btButton2.Focus();
                    }
                    break;
                // The mask test passes when DialogButtons has no bits outside YesNoCancel (3). OK
                // 0, OKCancel 1, AbortRetryIgnore 2 and YesNoCancel 3 all pass. YesNo 4 fails
                // because 4 & 3 = 0, and RetryCancel 5 fails because 5 & 3 = 1.
                case MessageBoxDefaultButton.Button3:
                    //Only three buttons
                    if ((DialogButtons & (MessageBoxButtons.YesNoCancel)) == DialogButtons)
                    {
                        btButton3.Select();
                        btButton3.Focus();
                    }
                    break;
            }
            base.OnShown(e);

            // Plays the sound matching DialogIcon after the base Shown event has run. The
            // verification handler is attached only at this point, so values set while the form
            // was being filled do not write back into the CustomMessageBox.
            UnsafeNativeMethods.MessageBoxes.PlayMessageBeep(true, DialogIcon);
            this.chVerification.CheckedChanged += new EventHandler(chVerification_CheckedChanged);
        }

        /// <summary>
        /// Base OnLoad runs first, then the accept-button state is reset and the buttons are set
        /// up. For the buttons to match, DialogButtons has to be set before the form loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AcceptButtonFixHelper.Reset(this, ref acceptbutton, ref acceptbuttonfixed);
            this.PrepareButtons();
        }

        /// <summary>
        /// Escape is honoured only while CloseBox is true. This matches PrepareButtons, which
        /// leaves CancelButton null for exactly the YesNo and AbortRetryIgnore sets, the same sets
        /// where it clears CloseBox. Assigning DialogResult closes a modal form with that result,
        /// and the method returns false without calling the base. For example, with OKCancel,
        /// Escape takes btButton2's Cancel result. Enter takes the result of whatever AcceptButton
        /// holds at that moment.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if ((this.CloseBox) && (keyData == Keys.Escape))
            {
                this.DialogResult = this.CancelButton.DialogResult;
                return false;
            }
            if (keyData == Keys.Return)
            {
                this.DialogResult = this.AcceptButton.DialogResult;
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// The icon box is redrawn only on a change. A non-None value shows the matching system
        /// image, unless a CustomDialogIcon of non-zero size is set, which takes precedence.
        /// </summary>
        [DefaultValue(typeof(MessageBoxIcon), "None")]
        public MessageBoxIcon DialogIcon
        {
            get { return this.mDialogIcon; }
            set
            {
                if (this.mDialogIcon != value)
                {
                    this.mDialogIcon = value;
                    this.SetDialogIcon();
                }
            }
        }

        /// <summary>
        /// Compared by reference. Setting any non-empty icon makes SetDialogIcon use it instead of
        /// the standard one, and clearing it falls back to DialogIcon.
        /// </summary>
        [DefaultValue(typeof(Icon), null)]
        public Icon CustomDialogIcon
        {
            get { return this.mCustomDialogIcon; }
            set
            {
                if (this.mCustomDialogIcon != value)
                {
                    this.mCustomDialogIcon = value;
                    this.SetDialogIcon();
                }
            }
        }

        /// <summary>
        /// Read only in OnShown, so it has an effect only when set before the form is shown.
        /// </summary>
        [DefaultValue(typeof(MessageBoxDefaultButton), "Button1")]
        public MessageBoxDefaultButton DefaultButton
        {
            get { return this.mDefaultButton; }
            set
            {
                if (this.mDefaultButton != value)
                {
                    this.mDefaultButton = value;
                }
            }
        }

        /// <summary>
        /// Compared by reference. Assigning a new array with equal contents still rebuilds the
        /// links. Editing items inside the stored array and assigning it again does not rebuild
        /// them.
        /// </summary>
        public string[] Links
        {
            get { return this.mLinks; }
            set
            {
                if (this.mLinks == value)
                {
                    return;
                }
                this.mLinks = value;
                this.SetLinks(value, this.lkContent);
            }
        }

        public string[] FooterLinks
        {
            get { return this.mFooterLinks; }
            set
            {
                if (this.mFooterLinks == value)
                {
                    return;
                }
                this.mFooterLinks = value;
                this.SetLinks(value, this.lkFooter);
            }
        }

        /// <summary>
        /// The icon is converted to a bitmap for the footer picture box. The box is visible only
        /// for a non-null icon of non-zero size, and assigning the same reference again does
        /// nothing.
        /// </summary>
        public Icon FooterIcon
        {
            get { return this.mFooterIcon; }
            set
            {
                if (this.mFooterIcon != value)
                {
                    this.mFooterIcon = value;
                    this.picFooterIcon.Image = (value == null) ? null : value.ToBitmap();
                    this.picFooterIcon.Visible = ((value != null) && (value.Size != System.Drawing.Size.Empty));
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// With the OK-only button set, a Cancel result is turned into OK, so callers only ever see
        /// OK. A modal form closed from its window button ends with Cancel, which is the case this
        /// covers. The CustomMessageBox is notified after the base Closing handlers have run, so it
        /// has to be non-null when the form closes.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.DialogResult == System.Windows.Forms.DialogResult.Cancel && this.DialogButtons == MessageBoxButtons.OK)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            base.OnFormClosing(e);
            CustomMessageBox.OnMessageBox_Closing(e);
        }

        private void tlBottomLayout_BackColorChanged(object sender, EventArgs e)
        {
            this.dialogrender.ButtonsPanelColor = this.tlBottomLayout.BackColor;
        }

        /// <summary>
        /// The condition holds for every row except row 1. Rows 0 (expand button and buttons) and 2
        /// (footer) get the footer background, while row 1, the verification check box, keeps the
        /// panel's own color. The painted span is widened by the panel's left and right padding of
        /// 10 pixels each, and the last argument is true only for row 0.
        /// </summary>
        private void tlBottomLayout_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            if ((e.Row != 1) || (e.Row > 1))
            {
                this.dialogrender.DrawFooterBackground(e.Graphics, new Point(e.CellBounds.Left - this.tlBottomLayout.Padding.Left, e.CellBounds.Top), new Point(e.CellBounds.Right + this.tlBottomLayout.Padding.Right, e.CellBounds.Top), e.Row == 0);
            }
        }

        /// <summary>
        /// The verification check box is visible only while the expand button is checked. The
        /// client area is then resized to the dialog layout's current size whenever the two differ,
        /// so the window follows the row that appeared or disappeared.
        /// </summary>
        private void chDetails_CheckedChanged(object sender, EventArgs e)
        {
            this.chVerification.Visible = this.chDetails.Checked;
            if (this.ClientSize != this.tlDialogLayout.Size)
            {
                this.ClientSize = tlDialogLayout.Size;
            }
        }

        /// <summary>
        /// Only left-button clicks are handled; other buttons return at once.
        /// </summary>
        private void lkAny_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }
            // The link text is cut from the label text and clamped to its end. With text "See
            // help" (8 characters), Start 4 and Length 10, Math.Min(10, 8 - 4) = 4 gives "help".
            string str = (sender as LinkLabelv3).Text;
            int start = e.Link.Start;
            int length = e.Link.Length;
            string link = str.Substring(start, Math.Min(length, str.Length - start));
            // The sender identifies which part of the dialog holds the link. Any label other than
            // the content, expanded and footer labels maps to Other.
            CustomMessageBox.MessagePart source;

            if (sender == this.lkContent)
            {
                source = CustomMessageBox.MessagePart.Content;
            } else if (sender == this.lkExpanded)
            {
                source = CustomMessageBox.MessagePart.Expanded;
            } else if (sender == this.lkFooter)
            {
                source = CustomMessageBox.MessagePart.Footer;
            } else
            {
                source = CustomMessageBox.MessagePart.Other;
            }


            // LinkClicked subscribers are notified first, with an empty string as the third
            // argument. The CustomMessageBox then gets the original sender and event arguments.
            OnLinkClicked(new CustomMessageBoxLinkClickedEventArgs(source, link, ""));
            CustomMessageBox.OnMessageBox_LinkLabelClicked(sender, e);
        }

        /// <summary>
        /// Mirrors the check box into the CustomMessageBox. The handler is attached in OnShown.
        /// </summary>
        private void chVerification_CheckedChanged(object sender, EventArgs e)
        {
            this.CustomMessageBox.VerificationChecked = this.chVerification.Checked;
        }
        #endregion

        #region Methodes Privees
        /// <summary>
        /// Captions are looked up for the current UI culture, and SetButtonText derives each
        /// button's DialogResult from its caption. CancelButton starts as null and is set only for
        /// sets that have a Cancel or OK button to fall back on. YesNo and AbortRetryIgnore clear
        /// CloseBox instead, so ProcessDialogKey ignores Escape for them.
        /// </summary>
        private void PrepareButtons()
        {
            string threadUICultureName = Localizations.CurrentThreadUICultureName;
            this.CancelButton = null;
            switch (this.DialogButtons)
            {
                case MessageBoxButtons.YesNoCancel:
                    this.CancelButton = btButton3;
                    this.SetButtonText(btButton1, this.Localizations.GetLocalization(threadUICultureName, "Yes"));
                    this.SetButtonText(btButton2, this.Localizations.GetLocalization(threadUICultureName, "No"));
                    this.SetButtonText(btButton3, this.Localizations.GetLocalization(threadUICultureName, "Cancel"));
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    this.CloseBox = false;
                    this.SetButtonText(btButton1, this.Localizations.GetLocalization(threadUICultureName, "Abort"));
                    this.SetButtonText(btButton2, this.Localizations.GetLocalization(threadUICultureName, "Retry"));
                    this.SetButtonText(btButton3, this.Localizations.GetLocalization(threadUICultureName, "Ignore")); break;
                case MessageBoxButtons.YesNo:
                    this.CloseBox = false;
                    this.SetButtonText(btButton1, this.Localizations.GetLocalization(threadUICultureName, "Yes"));
                    this.SetButtonText(btButton2, this.Localizations.GetLocalization(threadUICultureName, "No"));
                    this.SetButtonText(btButton3, string.Empty);
                    break;
                case MessageBoxButtons.OKCancel:
                    this.CancelButton = btButton2;
                    this.SetButtonText(btButton1, this.Localizations.GetLocalization(threadUICultureName, "OK"));
                    this.SetButtonText(btButton2, this.Localizations.GetLocalization(threadUICultureName, "Cancel"));
                    this.SetButtonText(btButton3, string.Empty);
                    break;
                case MessageBoxButtons.RetryCancel:
                    this.CancelButton = btButton2;
                    this.SetButtonText(btButton1, this.Localizations.GetLocalization(threadUICultureName, "Retry"));
                    this.SetButtonText(btButton2, this.Localizations.GetLocalization(threadUICultureName, "Cancel"));
                    this.SetButtonText(btButton3, string.Empty);
                    break;
                // OK and any other value end up here. btButton1 becomes the cancel button as well,
                // so Escape also returns OK.
                default:
                    //MessageBoxButtons.OK :
                    this.CancelButton = btButton1;
                    this.SetButtonText(btButton1, this.Localizations.GetLocalization(threadUICultureName, "OK"));
                    this.SetButtonText(btButton2, string.Empty);
                    this.SetButtonText(btButton3, string.Empty);
                    break;
            }
            // The context menu captions are replaced with the culture's text, which overrides the
            // French captions assigned in InitializeComponent.
            this.miCopyToClipboard.Text = this.Localizations.GetLocalization(threadUICultureName, "Copy message to Clipboard");
            this.miFullDialogShot.Text = this.Localizations.GetLocalization(threadUICultureName, "Capture entire dialog");
            this.miDialogShot.Text = this.Localizations.GetLocalization(threadUICultureName, "Capture dialog");
        }

        /// <summary>
        /// An empty caption hides the button and leaves its DialogResult untouched, for instance
        /// the OK result btButton1 starts with. Otherwise the caption is compared with the
        /// localized captions in the order OK, Yes, No, Cancel, Abort, Retry, Ignore, and the first
        /// match decides the result. Text that matches none of them gives None. For example, under
        /// fr-FR "&amp;Non" matches the No entry and gives DialogResult.No.
        /// </summary>
        private void SetButtonText(Button button, string text)
        {
            button.Visible = !string.IsNullOrEmpty(text);
            if (!button.Visible)
            {
                return;
            }
            button.Text = text;
            string threadUICultureName = Localizations.CurrentThreadUICultureName;

            string localizationOkText = Localizations.GetLocalization(threadUICultureName, "OK");
            string localizationYesText = Localizations.GetLocalization(threadUICultureName, "Yes");
            string locallizationNoText = Localizations.GetLocalization(threadUICultureName, "No");
            string localizationCancelText = Localizations.GetLocalization(threadUICultureName, "Cancel");
            string localizationAbortText = Localizations.GetLocalization(threadUICultureName, "Abort");
            string localizationRetryText = Localizations.GetLocalization(threadUICultureName, "Retry");
            string localizationIgnoreText = Localizations.GetLocalization(threadUICultureName, "Ignore");

            if (text.Equals(localizationOkText))
            {
                button.DialogResult = DialogResult.OK;
            }
            else if (text.Equals(localizationYesText))
            {
                button.DialogResult = DialogResult.Yes;
            }
            else if (text.Equals(locallizationNoText))
            {
                button.DialogResult = DialogResult.No;
            }
            else if (text.Equals(localizationCancelText))
            {
                button.DialogResult = DialogResult.Cancel;
            }
            else if (text.Equals(localizationAbortText))
            {
                button.DialogResult = DialogResult.Abort;
            }
            else if (text.Equals(localizationRetryText))
            {
                button.DialogResult = DialogResult.Retry;
            }
            else if (text.Equals(localizationIgnoreText))
            {
                button.DialogResult = DialogResult.Ignore;
            }
            else
            {
                button.DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// A custom icon of non-zero size wins over the standard one. Either icon makes the box 32
        /// by 32 pixels with a 10-pixel margin on the left, top and right. Only the standard-icon
        /// branch also refreshes the instruction label's visibility.
        /// </summary>
        private void SetDialogIcon()
        {
            if ((this.CustomDialogIcon != null) && (this.CustomDialogIcon.Size != System.Drawing.Size.Empty))
            {
                this.piIcon.Size = new Size(32, 32);
                this.piIcon.Margin = new Padding(10, 10, 10, 0);
                this.piIcon.Image = this.CustomDialogIcon.ToBitmap();
            }
            else if (this.DialogIcon != MessageBoxIcon.None)
            {
                this.piIcon.Size = new Size(32, 32);
                this.piIcon.Margin = new Padding(10, 10, 10, 0);
                this.lbInstruction.Visible = !string.IsNullOrEmpty(this.Instruction);
                // The MessageBoxIcon aliases share values: Error and Stop equal Hand, Warning
                // equals Exclamation and Information equals Asterisk. These four cases therefore
                // cover every named value other than None, and default returns with the image
                // unchanged.
                switch (DialogIcon)
                {
                    case MessageBoxIcon.Hand:
                        this.piIcon.Image = SystemIcons.Error.ToBitmap();
                        return;
                    case MessageBoxIcon.Question:
                        this.piIcon.Image = SystemIcons.Question.ToBitmap();
                        return;
                    case MessageBoxIcon.Exclamation:
                        this.piIcon.Image = SystemIcons.Exclamation.ToBitmap();
                        return;
                    case MessageBoxIcon.Asterisk:
                        this.piIcon.Image = SystemIcons.Asterisk.ToBitmap();
                        return;
                    default:
                        return;
                }
            }
            else
            {
                // With no icon, the box collapses and its right margin is dropped, so column 0
                // shrinks to the 10-pixel left margin. Any earlier image stays assigned but takes
                // no space.
                this.piIcon.Size = Size.Empty;
                this.piIcon.Margin = new Padding(10, 10, 0, 0);
            }
        }

        /// <summary>
        /// Clears the label's links first, so text that no longer contains a link drops it. Nothing
        /// is added when the array is null or empty, or when the label text is blank, and blank
        /// entries are skipped.
        /// </summary>
        private void SetLinks(string[] links, LinkLabelv3 linklabel)
        {
            if (linklabel.Links.Count > 0)
            {
                linklabel.Links.Clear();
            }
            if (((links != null) && (links.Length != 0)) && !string.IsNullOrWhiteSpace(linklabel.Text))
            {
                foreach (string str in links)
                {
                    if (!string.IsNullOrWhiteSpace(str))
                    {
                        // IndexOf with a string argument compares using the current culture and
                        // finds only the first occurrence. For text "help, then help" and link
                        // "help", one link covers characters 0 to 3. The link text itself is
                        // stored as the link's data.
                        int index = linklabel.Text.IndexOf(str);
                        if (index > -1)
                        {
                            linklabel.Links.Add(index, str.Length, str);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a MessageBoxIcon to the matching system icon for the footer and clears it for None.
        /// Assigning FooterIcon also updates the footer picture box.
        /// </summary>
        private void SetFooterIconFromMessageBoxIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Asterisk:
                    this.FooterIcon = SystemIcons.Asterisk;
                    break;
                case MessageBoxIcon.Hand:
                    this.FooterIcon = SystemIcons.Error;
                    break;
                case MessageBoxIcon.Exclamation:
                    this.FooterIcon = SystemIcons.Exclamation;
                    break;
                case MessageBoxIcon.Question:
                    this.FooterIcon = SystemIcons.Question;
                    break;
                default:
                    this.FooterIcon = null;
                    break;
            }
        }
        #endregion

        #region CreationCapture
        /// <summary>
        /// Asks for a file name starting on the desktop, with PNG preselected: FilterIndex is
        /// 1-based, so 3 selects the third filter, Png. The image format follows the chosen filter,
        /// not the typed extension. Picking the Jpeg filter and typing "a.png" still writes JPEG
        /// data.
        /// </summary>
        private void CaptureDialogToFile(bool full)
        {
            var sfd = new SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                DefaultExt = ".png",
                FileName = "dialogCapture",
                ValidateNames = true,
                Filter = @"Image Bitmap|*.bmp|Image Jpeg|*.jpg|Image Png|*.png|Image Gif|*.gif",
                FilterIndex = 3
            };
            if (sfd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                // The dialog's FilterIndex after closing is the filter the user left selected.
                // Index 3 and any unexpected value fall to Png.
                ImageFormat format = ImageFormat.Png;
                switch (sfd.FilterIndex)
                {       //Bitmap
                    case 1:
                        format = ImageFormat.Bmp;
                        break;
                    //Jpeg
                    case 2:
                        format = ImageFormat.Jpeg;
                        break;
                    //gIF
                    case 4:
                        format = ImageFormat.Gif;
                        break;
                    //Png
                    default:
                        format = ImageFormat.Png;
                        break;
                }

                // A single encoder parameter requests quality 93 on the 0 to 100 quality scale.
                var myEncoder = System.Drawing.Imaging.Encoder.Quality;
                var myEncoderParameters = new EncoderParameters(1) {
                    Param = {
                            [0] = new EncoderParameter(myEncoder, 93L)
                        }
                };

                // The whole window, border and caption included, is rendered into a bitmap of the
                // form's outer size.
                using (var img = new Bitmap(this.Width, this.Height))
                {
                    this.DrawToBitmap(img, new Rectangle(Point.Empty, this.Size));
                    if (!full)
                    {
                        // PointToClient on the window's screen position gives the negative offset
                        // of the client area. For example, a window at (100, 100) whose client
                        // area starts at screen (108, 131) gives (-8, -31). Drawing the full
                        // bitmap at that offset into a client-sized bitmap leaves out the border
                        // and caption.
                        var pos = PointToClient(Location);
                        using (var img2 = new Bitmap(ClientSize.Width, ClientSize.Height))
                        {
                            using (var g = Graphics.FromImage(img2))
                            {
                                g.DrawImageUnscaled(img, pos);
                            }
                            img2.Save(sfd.FileName, GetEncoder(format), myEncoderParameters);
                        }
                    }
                    else
                    {
                        img.Save(sfd.FileName, GetEncoder(format), myEncoderParameters);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the codec from the installed decoder list whose FormatID equals the format's
        /// Guid, or null when none matches.
        /// </summary>
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
                if (codec.FormatID == format.Guid)
                    return codec;
            return null;
        }
        #endregion

        #region ContextMenuSurImage
        /// <summary>
        /// Builds plain text with the fixed labels "Titre" and "Texte", whatever the culture. Each
        /// non-empty part is indented by four spaces and every newline becomes CRLF plus four
        /// spaces. For example, Instruction "A\nB" becomes "    A\r\n    B\r\n\r\n". Instruction
        /// and content are followed by a blank line; the expanded text is not. Empty parts add
        /// nothing.
        /// </summary>
        private void miCopyToClipboard_Click(object sender, EventArgs e)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendFormat("Titre : {0}\r\n", this.Text);
            sb.AppendFormat("Texte :\r\n{0}{1}{2}\r\n"
                , (!string.IsNullOrEmpty(this.Instruction)) ? ("    " + this.Instruction.Replace("\n", "\r\n    ") + "\r\n\r\n") : string.Empty
                , (!string.IsNullOrEmpty(this.ContentMessage)) ? ("    " + this.ContentMessage.Replace("\n", "\r\n    ") + "\r\n\r\n") : string.Empty
                , (!string.IsNullOrEmpty(this.ExpandedMessage)) ? ("    " + this.ExpandedMessage.Replace("\n", "\r\n    ") + "") : string.Empty
            );
            Clipboard.SetText(sb.ToString());
        }

        /// <summary>
        /// Saves only the client area. The full-window handler below includes the border and
        /// caption.
        /// </summary>
        private void miDialogShot_Click(object sender, EventArgs e)
        {
            this.CaptureDialogToFile(false);
        }

        private void miFullDialogShot_Click(object sender, EventArgs e)
        {
            this.CaptureDialogToFile(true);
        }

        private void picFooterIcon_VisibleChanged(object sender, EventArgs e)
        {
        }


        #endregion

        #region GeneratedCodeByDesigner

        private TableLayoutPanel tlDialogLayout;
        private PictureBox piIcon;
        private Label lbInstruction;
        private TableLayoutPanel tlButtonsLayout;
        private ExpandButton chDetails;
        private Button btButton1;
        private Button btButton4;
        private Button btButton2;
        private Button btButton3;
        private CheckBox chVerification;
        private TableLayoutPanel tlBottomLayout;
        private LinkLabelv3 lkFooter;
        private LinkLabelv3 lkContent;
        private LinkLabelv3 lkExpanded;
        private CommandLink commandLink1;
        private TableLayoutPanel tableLayoutPanel1;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private TableLayoutPanel tableLayoutPanel2;
        private CommandLink commandLink2;
        private IContainer components;
        private Button btnCopyToClipBoard;
        private PictureBox picFooterIcon;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem miCopyToClipboard;
        private ToolStripMenuItem miDialogShot;
        private ToolStripMenuItem miFullDialogShot;
    
        /// <summary>
        /// Disposes components, which owns the context menu created with it, before the base
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
	    }
	
	    /// <summary>
	    /// Creates the controls and places them in nested table layouts. Layout is suspended while
	    /// the properties are set and resumed at the end.
	    /// </summary>
	    private void InitializeComponent ()
	    {
            this.components = new System.ComponentModel.Container();
            this.tlDialogLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lbInstruction = new System.Windows.Forms.Label();
            this.lkContent = new System.Windows.Forms.LinkLabelv3();
            this.lkExpanded = new System.Windows.Forms.LinkLabelv3();
            this.tlBottomLayout = new System.Windows.Forms.TableLayoutPanel();
            this.tlButtonsLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btButton1 = new System.Windows.Forms.Button();
            this.btButton2 = new System.Windows.Forms.Button();
            this.btButton3 = new System.Windows.Forms.Button();
            this.btButton4 = new System.Windows.Forms.Button();
            this.lkFooter = new System.Windows.Forms.LinkLabelv3();
            this.picFooterIcon = new System.Windows.Forms.PictureBox();
            this.chDetails = new SeldaZa.Windows.Forms.ExpandButton();
            this.chVerification = new System.Windows.Forms.CheckBox();
            this.piIcon = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.commandLink2 = new SeldaZa.Windows.Forms.CommandLink();
            this.commandLink1 = new SeldaZa.Windows.Forms.CommandLink();
            this.btnCopyToClipBoard = new System.Windows.Forms.Button();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miCopyToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.miFullDialogShot = new System.Windows.Forms.ToolStripMenuItem();
            this.miDialogShot = new System.Windows.Forms.ToolStripMenuItem();
            this.tlDialogLayout.SuspendLayout();
            this.tlBottomLayout.SuspendLayout();
            this.tlButtonsLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFooterIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.piIcon)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlDialogLayout
            // 
            this.tlDialogLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            // The dialog grid has two columns and six rows. The icon sits in column 0 and spans
            // rows 0 to 2. Instruction, content and expanded text fill column 1, rows 0 to 2. A
            // radio-button panel in row 3 and a command-link panel in row 4 are both hidden, and
            // the bottom panel fills row 5 across both columns. FixedSize stops the grid from
            // adding rows or columns beyond these.
            this.tlDialogLayout.AutoSize = true;
            this.tlDialogLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlDialogLayout.ColumnCount = 2;
            this.tlDialogLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlDialogLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlDialogLayout.Controls.Add(this.lbInstruction, 1, 0);
            this.tlDialogLayout.Controls.Add(this.lkContent, 1, 1);
            this.tlDialogLayout.Controls.Add(this.lkExpanded, 1, 2);
            this.tlDialogLayout.Controls.Add(this.tlBottomLayout, 0, 5);
            this.tlDialogLayout.Controls.Add(this.piIcon, 0, 0);
            this.tlDialogLayout.Controls.Add(this.tableLayoutPanel1, 1, 3);
            this.tlDialogLayout.Controls.Add(this.tableLayoutPanel2, 1, 4);
            this.tlDialogLayout.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tlDialogLayout.Location = new System.Drawing.Point(0, 0);
            this.tlDialogLayout.Margin = new System.Windows.Forms.Padding(0);
            this.tlDialogLayout.Name = "tlDialogLayout";
            this.tlDialogLayout.RowCount = 6;
            this.tlDialogLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlDialogLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlDialogLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlDialogLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlDialogLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlDialogLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlDialogLayout.Size = new System.Drawing.Size(444, 424);
            this.tlDialogLayout.TabIndex = 0;
            // 
            // lbInstruction
            // 
            this.lbInstruction.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbInstruction.AutoSize = true;
            this.lbInstruction.Font = new System.Drawing.Font("Segoe UI", 12.25F);
            this.lbInstruction.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbInstruction.Location = new System.Drawing.Point(52, 10);
            this.lbInstruction.Margin = new System.Windows.Forms.Padding(0, 10, 10, 0);
            // The 32-pixel minimum height matches the 32-pixel icon set by SetDialogIcon, keeping
            // the instruction row at least as tall as the icon.
            this.lbInstruction.MinimumSize = new System.Drawing.Size(0, 32);
            this.lbInstruction.Name = "lbInstruction";
            this.lbInstruction.Size = new System.Drawing.Size(160, 32);
            this.lbInstruction.TabIndex = 1;
            this.lbInstruction.Text = "MainInstructionText";
            this.lbInstruction.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbInstruction.Visible = false;
            // 
            // lkContent
            // 
            this.lkContent.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lkContent.AutoSize = true;
            this.lkContent.Location = new System.Drawing.Point(52, 52);
            this.lkContent.Margin = new System.Windows.Forms.Padding(0, 10, 10, 10);
            this.lkContent.Name = "lkContent";
            this.lkContent.Size = new System.Drawing.Size(87, 13);
            this.lkContent.TabIndex = 0;
            this.lkContent.TabStop = true;
            this.lkContent.Text = "ContentMessage";
            this.lkContent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // UseMnemonic is off so an ampersand in the message shows literally instead of marking
            // an access key. The expanded and footer labels do the same.
            this.lkContent.UseMnemonic = false;
            this.lkContent.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkAny_LinkClicked);
            // 
            // lkExpanded
            // 
            this.lkExpanded.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lkExpanded.AutoSize = true;
            this.lkExpanded.Location = new System.Drawing.Point(52, 75);
            this.lkExpanded.Margin = new System.Windows.Forms.Padding(0, 0, 10, 10);
            this.lkExpanded.Name = "lkExpanded";
            this.lkExpanded.Size = new System.Drawing.Size(73, 13);
            this.lkExpanded.TabIndex = 0;
            this.lkExpanded.TabStop = true;
            this.lkExpanded.Text = "ExpandedInfo";
            this.lkExpanded.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lkExpanded.UseMnemonic = false;
            this.lkExpanded.Visible = false;
            this.lkExpanded.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkAny_LinkClicked);
            // 
            // tlBottomLayout
            // 
            this.tlBottomLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            // The bottom grid has three columns and three rows. Row 0 holds the expand button in
            // columns 0 to 1 and the button panel in column 2. Row 1 holds the verification check
            // box across all three columns. Row 2 holds the footer icon and the footer text.
            // tlBottomLayout_CellPaint paints rows 0 and 2 and adds back the 10-pixel side padding
            // when it does.
            this.tlBottomLayout.AutoSize = true;
            this.tlBottomLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlBottomLayout.BackColor = System.Drawing.SystemColors.Control;
            this.tlBottomLayout.ColumnCount = 3;
            this.tlDialogLayout.SetColumnSpan(this.tlBottomLayout, 2);
            this.tlBottomLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlBottomLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlBottomLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlBottomLayout.Controls.Add(this.tlButtonsLayout, 2, 0);
            this.tlBottomLayout.Controls.Add(this.lkFooter, 1, 2);
            this.tlBottomLayout.Controls.Add(this.picFooterIcon, 0, 2);
            this.tlBottomLayout.Controls.Add(this.chDetails, 0, 0);
            this.tlBottomLayout.Controls.Add(this.chVerification, 0, 1);
            this.tlBottomLayout.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tlBottomLayout.Location = new System.Drawing.Point(0, 318);
            this.tlBottomLayout.Margin = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.tlBottomLayout.Name = "tlBottomLayout";
            this.tlBottomLayout.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.tlBottomLayout.RowCount = 3;
            this.tlBottomLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlBottomLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlBottomLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlBottomLayout.Size = new System.Drawing.Size(444, 106);
            this.tlBottomLayout.TabIndex = 5;
            this.tlBottomLayout.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.tlBottomLayout_CellPaint);
            this.tlBottomLayout.BackColorChanged += new System.EventHandler(this.tlBottomLayout_BackColorChanged);
            // 
            // tlButtonsLayout
            // 
            this.tlButtonsLayout.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.tlButtonsLayout.AutoSize = true;
            this.tlButtonsLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlButtonsLayout.ColumnCount = 4;
            this.tlButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlButtonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlButtonsLayout.Controls.Add(this.btButton1, 0, 0);
            this.tlButtonsLayout.Controls.Add(this.btButton2, 1, 0);
            this.tlButtonsLayout.Controls.Add(this.btButton3, 2, 0);
            this.tlButtonsLayout.Controls.Add(this.btButton4, 3, 0);
            this.tlButtonsLayout.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tlButtonsLayout.Location = new System.Drawing.Point(116, 10);
            this.tlButtonsLayout.Margin = new System.Windows.Forms.Padding(10, 10, 0, 10);
            this.tlButtonsLayout.Name = "tlButtonsLayout";
            this.tlButtonsLayout.RowCount = 1;
            this.tlButtonsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlButtonsLayout.Size = new System.Drawing.Size(318, 23);
            this.tlButtonsLayout.TabIndex = 4;
            // 
            // btButton1
            // 
            this.btButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btButton1.Location = new System.Drawing.Point(0, 0);
            this.btButton1.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.btButton1.Name = "btButton1";
            this.btButton1.Size = new System.Drawing.Size(75, 23);
            this.btButton1.TabIndex = 2;
            this.btButton1.Text = "button1";
            this.btButton1.UseVisualStyleBackColor = true;
            // 
            // btButton2
            // 
            this.btButton2.Location = new System.Drawing.Point(81, 0);
            this.btButton2.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.btButton2.Name = "btButton2";
            this.btButton2.Size = new System.Drawing.Size(75, 23);
            this.btButton2.TabIndex = 3;
            this.btButton2.Text = "button2";
            this.btButton2.UseVisualStyleBackColor = true;
            // 
            // btButton3
            // 
            this.btButton3.Location = new System.Drawing.Point(162, 0);
            this.btButton3.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.btButton3.Name = "btButton3";
            this.btButton3.Size = new System.Drawing.Size(75, 23);
            this.btButton3.TabIndex = 4;
            this.btButton3.Text = "button3";
            this.btButton3.UseVisualStyleBackColor = true;
            // 
            // btButton4
            // 
            this.btButton4.Location = new System.Drawing.Point(243, 0);
            this.btButton4.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btButton4.Name = "btButton4";
            this.btButton4.Size = new System.Drawing.Size(75, 23);
            this.btButton4.TabIndex = 5;
            this.btButton4.Text = "button4";
            this.btButton4.UseVisualStyleBackColor = true;
            this.btButton4.Visible = false;
            // 
            // lkFooter
            // 
            this.lkFooter.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lkFooter.AutoSize = true;
            this.tlBottomLayout.SetColumnSpan(this.lkFooter, 2);
            this.lkFooter.Location = new System.Drawing.Point(29, 81);
            this.lkFooter.Margin = new System.Windows.Forms.Padding(3, 10, 0, 10);
            this.lkFooter.Name = "lkFooter";
            this.lkFooter.Size = new System.Drawing.Size(97, 13);
            this.lkFooter.TabIndex = 5;
            this.lkFooter.TabStop = true;
            this.lkFooter.Text = "{$AdditionalFooter}";
            this.lkFooter.UseMnemonic = false;
            this.lkFooter.Visible = false;
            this.lkFooter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkAny_LinkClicked);
            // 
            // picFooterIcon
            // 
            this.picFooterIcon.Location = new System.Drawing.Point(10, 80);
            this.picFooterIcon.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.picFooterIcon.Name = "picFooterIcon";
            this.picFooterIcon.Size = new System.Drawing.Size(16, 16);
            // Zoom scales the footer icon's bitmap to fit the 16 by 16 box while keeping its
            // proportions.
            this.picFooterIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picFooterIcon.TabIndex = 6;
            this.picFooterIcon.TabStop = false;
            this.picFooterIcon.Visible = false;
            this.picFooterIcon.VisibleChanged += new System.EventHandler(this.picFooterIcon_VisibleChanged);
            // 
            // chDetails
            // 
            this.chDetails.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chDetails.AutoSize = true;
            this.tlBottomLayout.SetColumnSpan(this.chDetails, 2);
            this.chDetails.Location = new System.Drawing.Point(10, 13);
            this.chDetails.Margin = new System.Windows.Forms.Padding(0, 10, 10, 10);
            this.chDetails.Name = "chDetails";
            this.chDetails.Size = new System.Drawing.Size(93, 20);
            this.chDetails.TabIndex = 0;
            this.chDetails.Text = "Show details";
            this.chDetails.UseVisualStyleBackColor = true;
            this.chDetails.Visible = false;
            this.chDetails.CheckedChanged += new System.EventHandler(this.chDetails_CheckedChanged);
            // 
            // chVerification
            // 
            this.chVerification.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chVerification.AutoSize = true;
            this.tlBottomLayout.SetColumnSpan(this.chVerification, 3);
            this.chVerification.Location = new System.Drawing.Point(14, 43);
            this.chVerification.Margin = new System.Windows.Forms.Padding(4, 0, 0, 10);
            this.chVerification.Name = "chVerification";
            this.chVerification.Size = new System.Drawing.Size(78, 17);
            this.chVerification.TabIndex = 1;
            this.chVerification.Text = "Verification";
            this.chVerification.UseVisualStyleBackColor = true;
            this.chVerification.Visible = false;
            // 
            // piIcon
            // 
            this.piIcon.Location = new System.Drawing.Point(10, 10);
            this.piIcon.Margin = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.piIcon.Name = "piIcon";
            // Spanning three rows keeps the icon beside the instruction, content and expanded
            // text.
            this.tlDialogLayout.SetRowSpan(this.piIcon, 3);
            this.piIcon.Size = new System.Drawing.Size(32, 32);
            this.piIcon.TabIndex = 100;
            this.piIcon.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.radioButton1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.radioButton2, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(52, 108);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 10, 10, 10);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            // Both radio rows have a fixed height of 20 pixels, which gives the hidden panel its
            // 40-pixel height.
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(91, 40);
            this.tableLayoutPanel1.TabIndex = 101;
            this.tableLayoutPanel1.Visible = false;
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(3, 3);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(85, 14);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "radioButton1";
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(3, 23);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(85, 14);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "radioButton2";
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.commandLink2, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.commandLink1, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(52, 158);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0, 0, 10, 10);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(260, 144);
            this.tableLayoutPanel2.TabIndex = 102;
            this.tableLayoutPanel2.Visible = false;
            // 
            // commandLink2
            // 
            this.commandLink2.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.commandLink2.Location = new System.Drawing.Point(0, 82);
            this.commandLink2.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.commandLink2.Name = "commandLink2";
            this.commandLink2.Size = new System.Drawing.Size(260, 52);
            this.commandLink2.TabIndex = 2;
            this.commandLink2.TabStop = true;
            this.commandLink2.Text = "commandLink2";
            this.commandLink2.UseVisualStyleBackColor = true;
            // 
            // commandLink1
            // 
            this.commandLink1.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.commandLink1.Location = new System.Drawing.Point(0, 10);
            this.commandLink1.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.commandLink1.Name = "commandLink1";
            this.commandLink1.Size = new System.Drawing.Size(260, 52);
            this.commandLink1.TabIndex = 1;
            this.commandLink1.TabStop = true;
            this.commandLink1.Text = "commandLink1";
            this.commandLink1.UseVisualStyleBackColor = true;
            // 
            // btnCopyToClipBoard
            // 
            this.btnCopyToClipBoard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCopyToClipBoard.FlatAppearance.BorderSize = 0;
            this.btnCopyToClipBoard.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCopyToClipBoard.Location = new System.Drawing.Point(419, 0);
            this.btnCopyToClipBoard.Name = "btnCopyToClipBoard";
            this.btnCopyToClipBoard.Size = new System.Drawing.Size(25, 25);
            this.btnCopyToClipBoard.TabIndex = 1;
            this.btnCopyToClipBoard.UseVisualStyleBackColor = true;
            this.btnCopyToClipBoard.Visible = false;
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miCopyToClipboard,
            this.miFullDialogShot,
            this.miDialogShot});
            // The menu holds the copy, full-window capture and client-area capture items, in that
            // order. It is opened by right-clicking the form.
            this.contextMenu.Name = "contextMenuStrip1";
            this.contextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenu.Size = new System.Drawing.Size(278, 70);
            // 
            // miCopyToClipboard
            // 
            this.miCopyToClipboard.Image = global::SeldaZa.Properties.Resources.Copy_16x16;
            this.miCopyToClipboard.Name = "miCopyToClipboard";
            this.miCopyToClipboard.ShowShortcutKeys = false;
            this.miCopyToClipboard.Size = new System.Drawing.Size(277, 22);
            this.miCopyToClipboard.Text = "Copier le message dans le presse-papier";
            this.miCopyToClipboard.Click += new System.EventHandler(this.miCopyToClipboard_Click);
            // 
            // miFullDialogShot
            // 
            this.miFullDialogShot.Name = "miFullDialogShot";
            this.miFullDialogShot.Size = new System.Drawing.Size(277, 22);
            this.miFullDialogShot.Text = "Capturer la fenêtre entière";
            this.miFullDialogShot.Click += new System.EventHandler(this.miFullDialogShot_Click);
            // 
            // miDialogShot
            // 
            this.miDialogShot.Name = "miDialogShot";
            this.miDialogShot.ShowShortcutKeys = false;
            this.miDialogShot.Size = new System.Drawing.Size(277, 22);
            this.miDialogShot.Text = "Capturer la fenêtre";
            this.miDialogShot.Click += new System.EventHandler(this.miDialogShot_Click);
            // 
            // CustomMessageBoxForm2
            // 
            this.AcceptButton = this.btButton1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(444, 424);
            this.ContextMenuStrip = this.contextMenu;
            this.Controls.Add(this.btnCopyToClipBoard);
            this.Controls.Add(this.tlDialogLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomMessageBoxForm2";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            // The window is centred on the screen and ShowIcon is false, so the Icon set by the
            // CustomMessageBox setter does not appear in the title bar.
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CustomMessageBoxForm2";
            this.tlDialogLayout.ResumeLayout(false);
            this.tlDialogLayout.PerformLayout();
            this.tlBottomLayout.ResumeLayout(false);
            this.tlBottomLayout.PerformLayout();
            this.tlButtonsLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picFooterIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.piIcon)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
	    }
	    #endregion
    }
}
