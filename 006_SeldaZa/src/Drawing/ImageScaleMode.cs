using System.Drawing.Imaging;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Ways of fitting an image into a target area.
    /// </summary>
    public enum ImageScaleMode
    {
        Larger,
        Wider,
        Taller,
        Zoom,
        Fill,
    }
}
