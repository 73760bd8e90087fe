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
        /// <summary>Same as <see cref="Larger"/> (the default mode): only a larger image is scaled down.</summary>
        Normal = Larger,
        /// <summary>Same as <see cref="Larger"/>: only a larger image is shrunk to fit.</summary>
        Shrink = Larger,
    }
}
