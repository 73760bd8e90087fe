namespace ImageViewer.Enums
{
    /// <summary>
    /// Icon filter: All keeps every size, the others keep square icons of 32, 64 or 128 pixels.
    /// </summary>
    internal enum IconSize
    {
        All = 0x0,
        Small = 0x1,
        Medium = 0x2,
        Large = 0x3
    }
}
