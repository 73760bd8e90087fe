using System.Windows.Forms;
using SeldaZa.Collections.Generic;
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
        Zoom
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
        None // ne change pas a getsizemode
    }
}
