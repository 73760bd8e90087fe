using System;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// EventArgs für den LinkClicked-Handler.
    /// </summary>
    public class CustomMessageBoxLinkClickedEventArgs : EventArgs
    {
        private CustomMessageBox.MessagePart linkSource;
        private string text;
        private string url;

        public CustomMessageBoxLinkClickedEventArgs(CustomMessageBox.MessagePart source, string text, string url)
        {
            // The values are set only here and exposed read-only, so handlers cannot change them.
            linkSource = source;
            this.text = text;
            this.url = url;
        }

        /// <summary>
        /// Teil der CustomMessageBox in der der Link angezeigt wird.
        /// </summary>
        public CustomMessageBox.MessagePart LinkSource
        {
            get { return linkSource; }
        }

        /// <summary>
        /// Text and Url are stored as passed, and null is not checked, so handlers should expect
        /// it.
        /// </summary>
        public string Text
        {
            get { return text; }
        }

        public string Url
        {
            get { return url; }
        }
    }
}
