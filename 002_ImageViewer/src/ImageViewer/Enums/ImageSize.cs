/*
 * Image size choices numbered zero to five, All being zero.
 */
namespace ImageViewer.Enums
{
    internal enum ImageSize
    {
        All = 0x0,
        Icon = 0x1,
        Small = 0x2,
        Medium = 0x3,
        Large = 0x4,
        Custom = 0x5
    }
}
