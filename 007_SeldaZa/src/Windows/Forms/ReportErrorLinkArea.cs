/*
 * Holds one clickable span of a text: a character offset and length, the text shown for that span,
 * a target URI, an optional description and a free tag object. ReportErrorMessageBox creates one
 * for each anchor tag it strips from a footer. It fills Start, Length and Text through the
 * internal constructor, then sets Uri from the tag's href attribute.
 */
namespace SeldaZa.Windows.Forms
{
    public class ReportErrorLinkArea
    {
        /// <summary>
        /// Character offset of the first linked character; nothing here checks it against Length or
        /// against any text.
        /// </summary>
        private int start;
        private int length;
        private string description;
        private string text;
        private string uri;
        private object tag;

        /// <summary>
        /// Leaves Text null; Text and Description can only be set from inside this assembly.
        /// </summary>
        public ReportErrorLinkArea(int start, int length, string uri)
            : this(start, length, null, uri)
        {
        }

        internal ReportErrorLinkArea(int start, int length, string text, string uri)
        {
            this.start = start;
            this.length = length;
            this.text = text;
            this.uri = uri;
        }

        public int Start
        {
            get
            {
                return this.start;
            }
            set
            {
                this.start = value;
            }
        }
        public int Length
        {
            get
            {
                return this.length;
            }
            set
            {
                this.length = value;
            }
        }

        public string Description
        {
            get 
            {
                return this.description;
            }
            internal set 
            {
                this.description = value;
            }
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            internal set
            {
                this.text = value;
            }
        }

        public string Uri
        {
            get
            {
                return this.uri;
            }
            set
            {
                this.uri = value;
            }
        }

        public object Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }
    }
}
