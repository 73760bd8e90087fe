using System.Windows.Forms;
using SeldaZa.Drawing;
using SeldaZa.IO;
using SeldaZa.Text;
using SeldaZa.Utils;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// How the picture viewer sizes its image.
    /// </summary>
    public enum PictureViewerSizeMode
    {
        AutoSize,
        ImageSize,
        Zoom,
        /// <summary>Same as <see cref="AutoSize"/>: the picture is fitted, at the scale shown as 1.</summary>
        NoZoom = AutoSize,
        /// <summary>Same as <see cref="AutoSize"/>: the picture is fitted to the viewer.</summary>
        Fit = AutoSize,
        /// <summary>Same as <see cref="ImageSize"/>: the picture is centred at its own size.</summary>
        Center = ImageSize
    }

    public enum PictureViewerSizeModeOption
    {
        Default,
        ZoomInOut,
        ZoomInAutoSize,
        ZoomInImageSize,
        ZoomOutAutoSize,
        ZoomOutImageSize,
        /// <summary>
        /// Leaves the size mode as it is.
        /// </summary>
        None, // ne change pas a getsizemode
        /// <summary>Same as <see cref="Default"/>: the centred picture zooms in and out freely.</summary>
        CenterImage = Default,
        /// <summary>Same as <see cref="ZoomInAutoSize"/>: zooming out stops at the fitted size.</summary>
        IsFit = ZoomInAutoSize
    }
}
