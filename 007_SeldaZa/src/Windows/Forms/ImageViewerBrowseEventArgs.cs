/*
 * Event data for an image viewer browse step: a state that handlers may change and a Cancel flag.
 * The parameterless constructor leaves State at its default value.
 */
namespace SeldaZa.Windows.Forms
{
    public class ImageViewerBrowseEventArgs
    {
        ImageViewerBrowseState browseState;

        public ImageViewerBrowseEventArgs( ImageViewerBrowseState state )
        {
            browseState = state;
        }

        public ImageViewerBrowseEventArgs()
        { }


        public ImageViewerBrowseState State
        {
            get { return browseState; }
            set { browseState = value; }
        }
        public bool Cancel
        {
            set;
            get;
        }

    }
}
