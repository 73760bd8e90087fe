using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// How the image is stretched into the box.
    /// </summary>
    public enum ImageBoxStretchMode
    {
        Fill,
        None,
        Uniform,
        UniformToFill,
        Tile,
        /// <summary>Same as <see cref="None"/>: pixel size, centred.</summary>
        Center = None,
        /// <summary>Same as <see cref="Uniform"/>: fitted inside, keeping the aspect ratio.</summary>
        Zoom = Uniform
    }

    /// <summary>
    /// Limits which way stretching may change the image size.
    /// </summary>
    public enum ImageBoxStretchDirection
    {
        Both,
        DownOnly, // fit only smaller pictures to containter
        UpOnly    // fit only larger image to container
    }

    /// <summary>
    /// Rendering quality. Custom leaves the settings to the caller.
    /// </summary>
    public enum ImageBoxRenderOptionsQuality
    {
        Default,
        Low,
        Medium,
        High,
        Custom
    }
}
