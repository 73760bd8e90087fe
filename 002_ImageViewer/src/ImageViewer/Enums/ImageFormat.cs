namespace ImageViewer.Enums
{
    /// <summary>
    /// JPGAlfa shares the value of JPG, so the two compare equal and ToString on either may give
    /// either name.
    /// </summary>
    internal enum ImageFormat
    {
        /// <summary>
        ///     Resource isn't a PNG, DDS, TGA, etc. Probably generic.
        /// </summary>
        Unknown,
        DDS,
        PNG,
        TGA,
        RLE,
        JPG,
        JPGAlfa = JPG,
        BMP
    }
}
