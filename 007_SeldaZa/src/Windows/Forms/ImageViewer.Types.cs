namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Where the shown image stands in the browsed list; Infinit keeps both browse buttons on.
    /// </summary>
    public enum ImageViewerBrowseState
    {
        Undefinned,
        Infinit,
        First,
        Middle,
        Last
    }

    /// <summary>
    /// Which way the viewer browses.
    /// </summary>
    public enum ImageViewerBrowseDirection
    {
        Previous,
        Next
    }

    public delegate void ImageViewerBrowseImageEventHandler(object sender, ImageViewerBrowseImageEventArgs e);

    public delegate void ImageViewerBrowseEventHandler(object sender, ImageViewerBrowseEventArgs e);
}
