namespace ImageViewer.Enums
{
    /// <summary>
    ///     Includes not just File Names, but also possible internal Magic Number or GRP extended data.
    /// </summary>
    internal enum ImageType : uint
    {
        /// <summary>
        ///     Invalid Image Type
        /// </summary>
        None = 0,

        /// <summary>
        ///     Microsoft's proprietary Direct Draw Surface image format.
        /// </summary>
        DDS = 0xB2D882,

        /// <summary>
        ///     Portable Network Graphics.
        /// </summary>
        PNG = 0x2F7D0004,

        /// <summary>
        ///     Truevision TGA / TARGA image file format.
        /// </summary>
        TGA = 0x2F7D0006,

        /// <summary>
        ///     Run-Length Encoded image.
        /// </summary>
        RLE2 = 0x3453CF95,

        /// <summary>
        ///     Run-Length Encoded image.
        /// </summary>
        RLES = 0xBA856C78,

        /// <summary>
        ///     DirectDraw Surface image, specific for alpha channel modifications  / Skin Tones.
        /// </summary>
        DDS_SKINTONE = 0xB6C8B6A0,

        /// <summary>
        /// The remaining members carry no summary; their numbers are type codes matched against
        /// resource data, so they must be kept exactly as written.
        /// </summary>
        RMI = 0xDE5AC5,

        HHI = 0x3BD45407,

        SGI = 0x56278554,

        BPI = 0xD33C281E,

        THUM_SIM_MORPH = 0xE254AE6E,

        THUM_SIM_MOOD = 0x16CCF748,

        THUM_SIM_ICON = 0xE18CAEE2,

        THUM_SIM_UNKN = 0xC1ED6D35,

        /// <summary>
        /// Members are grouped by prefix, not ordered by value, so order carries no meaning.
        /// </summary>
        THUM_WORLD_LOTSQUARE = 0x0D338A3A,
        THUM_CAS_THUMB = 0x3C1AF1F2,
        THUM_OBJ_THUMB = 0x3C2A8647,

        THUM_CAS_MORPH = 0x5B282D45,
        THUM_CAS_FACE = 0x9C925813,
        THUM_WORLD_LOT = 0xA1FF2FC4,
        THUM_CAS_STYLE = 0xCD9DE247,


        /// <summary>
        ///     Unknown
        /// </summary>
        UNKNOWN = 0xFFFFFFFF
    }
}
