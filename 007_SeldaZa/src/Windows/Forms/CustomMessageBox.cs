using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Handles a link click in one part of a CustomMessageBox.
    /// </summary>
    public delegate void CustomMessageBoxLinkClickedEventHandler(object sender, CustomMessageBoxLinkClickedEventArgs e);

    /// <summary>
    /// The settings of a message box that CustomMessageBoxForm2 shows. The form copies them when
    /// it is given this object, writes the verification state back, and reports its closing and
    /// its link clicks here.
    /// </summary>
    public class CustomMessageBox : CostumMessageBoxBase
    {
        /// <summary>
        /// The part of the message box that shows a link.
        /// </summary>
        public enum MessagePart
        {
            Content,
            Expanded,
            Footer,
            Other
        }

        /// <summary>
        /// A link range inside a message text, with the data the link carries.
        /// </summary>
        public class Link
        {
            private int start;
            private int length;
            private object linkData;

            public Link(int start, int length, object linkData)
            {
                this.start = start;
                this.length = length;
                this.linkData = linkData;
            }

            public int Start
            {
                get { return start; }
            }

            public int Length
            {
                get { return length; }
            }

            public object LinkData
            {
                get { return linkData; }
            }
        }

        #region Properties

        public string Name { get; set; }

        public string Caption { get; set; }

        public string Instruction { get; set; }

        public string ContentMessage { get; set; }

        public string ExpandedMessage { get; set; }

        public string FooterMessage { get; set; }

        /// <summary>
        /// The label of the verification checkbox; an empty text shows no checkbox.
        /// </summary>
        public string Verification { get; set; }

        /// <summary>
        /// Set by the form each time the user toggles the verification checkbox.
        /// </summary>
        public bool VerificationChecked { get; set; }

        public string ExpandButtonText { get; set; }

        public bool ExpandButtonChecked { get; set; }

        [DefaultValue(typeof(MessageBoxButtons), "OK")]
        public MessageBoxButtons DialogButtons { get; set; } = MessageBoxButtons.OK;

        [DefaultValue(typeof(MessageBoxIcon), "None")]
        public MessageBoxIcon DialogIcon { get; set; } = MessageBoxIcon.None;

        [DefaultValue(typeof(MessageBoxDefaultButton), "Button1")]
        public MessageBoxDefaultButton DefaultButton { get; set; } = MessageBoxDefaultButton.Button1;

        /// <summary>
        /// The window icon; null takes the icon of the running executable.
        /// </summary>
        public Icon Icon { get; set; }

        /// <summary>
        /// Shown instead of the DialogIcon when it is set.
        /// </summary>
        public Icon CustomDialogIcon { get; set; }

        public Icon FooterIcon { get; set; }

        #endregion

        /// <summary>
        /// Raised while the form closes; setting Cancel keeps it open.
        /// </summary>
        public event FormClosingEventHandler Closing;

        /// <summary>
        /// Called by the form when it closes.
        /// </summary>
        protected internal virtual void OnMessageBox_Closing(FormClosingEventArgs e)
        {
            if (Closing != null)
            {
                Closing(this, e);
            }
        }

        /// <summary>
        /// Called by the form for a left click on a link. The part is found by comparing the
        /// label text with the message texts, and the link data is passed on as the url.
        /// </summary>
        protected internal virtual void OnMessageBox_LinkLabelClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string text = (sender as Control)?.Text ?? string.Empty;
            MessagePart part = text == ContentMessage ? MessagePart.Content
                : text == ExpandedMessage ? MessagePart.Expanded
                : text == FooterMessage ? MessagePart.Footer
                : MessagePart.Other;
            int start = Math.Min(e.Link.Start, text.Length);
            string link = text.Substring(start, Math.Min(e.Link.Length, text.Length - start));
            OnLinkClicked(sender, new CustomMessageBoxLinkClickedEventArgs(part, link, e.Link.LinkData as string));
        }
    }
}
