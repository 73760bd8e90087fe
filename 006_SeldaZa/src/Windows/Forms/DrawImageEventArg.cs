/*
 * Pairs an image's bounds with the PaintEventArgs it is drawn under, and exposes both through
 * read-only properties. Nothing in the type changes either value after construction.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public class DrawImageEventArg
    {
        private Rectangle imageBounds;
        private PaintEventArgs baseEvent;

        public DrawImageEventArg(Rectangle imageBounds, PaintEventArgs e)
        {
            this.imageBounds = imageBounds;
            baseEvent = e;
        }

        /// <summary>
        /// The finalizer only drops the stored PaintEventArgs reference.
        /// </summary>
        ~DrawImageEventArg()
        {
            baseEvent = null;
        }

        public Rectangle ImageBounds
        {
            get
            {
                return imageBounds;
            }
        }

        public PaintEventArgs PaintEvent
        {
            get
            {
                return baseEvent;
            }
        }
    }
}
