/*
 * Event data for one image browse step: a direction fixed at construction, a state and image that
 * handlers can set, and a Cancel flag. Image starts null until a handler assigns it.
 */
using System.Drawing;

namespace SeldaZa.Windows.Forms
{
    public class ImageViewerBrowseImageEventArgs
    {
        Image image;
        ImageViewerBrowseDirection browseDirection;
        ImageViewerBrowseState browseState;

        public ImageViewerBrowseImageEventArgs(ImageViewerBrowseDirection direction,
            ImageViewerBrowseState state )
        {
            browseDirection = direction;
            browseState = state;
        }

        public Image Image
        {
            get { return image; }
            set { image = value; }
        }
        public ImageViewerBrowseDirection Direction
        {
            get { return browseDirection; }
        }

        public ImageViewerBrowseState State
        {
            get { return browseState; }
            set { browseState = value; }
        }

        public bool Cancel
        {
            get;
            set;
        }

    }
}
