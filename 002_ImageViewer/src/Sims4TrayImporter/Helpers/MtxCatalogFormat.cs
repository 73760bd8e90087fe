using System;

namespace Sims4TrayImporter.Helpers
{
    /// <summary>
    ///     Possible Formats for Loaded MTX Catalogs
    /// </summary>
    public enum MtxCatalogFormat
    {
        /// <summary>
        /// Members take implicit values 0 to 3 in declaration order, so inserting a member before
        /// the end shifts the numbers of those after it.
        /// </summary>
        Binary,
        Text,
        Json,
        JsonMinimal,

        /// <summary>
        /// Another name for Text, which is written in ASCII.
        /// </summary>
        ASCII = Text
    }

    /// <summary>
    /// Backed by uint so codes above 0x7FFFFFFF, such as 0xFE33068E, fit without casts; each value
    /// is a resource type code that must match exactly, and two members sharing a code would become
    /// aliases of each other.
    /// </summary>
    public enum MtxCatalogResourceType : uint
    {
        /// <summary>
        ///     Character Asset (Clothing, Hair, etc.)
        /// </summary>
        CASPART = 0x034AEECB,

        /// <summary>
        /// FEATURED_LOOK has no summary; its code is kept as written.
        /// </summary>
        FEATURED_LOOK = 0x71BDB8A2,

        /// <summary>
        ///     Catalog Object Blueprint (OBJD)
        /// </summary>
        OBJECT = 0x319E4F1D,

        /// <summary>
        ///     Column Building Object
        /// </summary>
        COLUMN = 0x1D6DF1CF,

        /// <summary>
        ///     Frieze Building Object
        /// </summary>
        FRIEZE = 0xA057811C,

        /// <summary>
        ///     Block Building Object
        /// </summary>
        BLOCK = 0x07936CE0,

        /// <summary>
        ///     Ceiling Rail Building Object
        /// </summary>
        CEILING_RAIL = 0x3F0C529A,

        /// <summary>
        ///     Fence Building Object
        /// </summary>
        FENCE = 0x0418FE2A,

        /// <summary>
        ///     Floor Trim Building Object
        /// </summary>
        FLOOR_TRIM = 0x84C23219,

        /// <summary>
        ///     Floor Building Pattern
        /// </summary>
        FLOOR_PATTERN = 0xB4F762C9,

        /// <summary>
        ///     Fountain Trim Building Object
        /// </summary>
        FOUNTAIN_TRIM = 0xE7ADA79D,

        /// <summary>
        ///     Pool Trim Building Object
        /// </summary>
        POOL_TRIM = 0xA5DFFCF3,

        /// <summary>
        ///     Half Wall Trim Building Object
        /// </summary>
        HALFWALL_TRIM = 0xFE33068E,

        /// <summary>
        ///     Foundation Building Object
        /// </summary>
        FOUNDATION = 0x2FAE983E,

        /// <summary>
        ///     Modular Fountain Building Object
        /// </summary>
        MODULAR_PIECE = 0xA0451CBD,

        /// <summary>
        ///     Pattern Building Object
        /// </summary>
        PATTERN = 0x515CA4CD,

        /// <summary>
        ///     Roof Building Object
        /// </summary>
        ROOF = 0x91EDBD3E,

        /// <summary>
        ///     Roof Trim Building Object
        /// </summary>
        ROOF_TRIM = 0xB0311D0F,

        /// <summary>
        ///     Roof Building Pattern
        /// </summary>
        ROOF_PATTERN = 0xF1EDBD86,

        /// <summary>
        ///     Stair Building Object
        /// </summary>
        STAIR = 0x9A20CD1C,

        /// <summary>
        ///     Railing Building Object
        /// </summary>
        RAILING = 0x1C1CF1F7,

        /// <summary>
        ///     Building Style
        /// </summary>
        STYLE = 0x9F5CFF10,

        /// <summary>
        ///     Wall Building Object
        /// </summary>
        WALL = 0x9151E6BC,

        /// <summary>
        ///     Wall Building Pattern
        /// </summary>
        WALL_PATTERN = 0xD5F0F921,

        /// <summary>
        ///     Window Set Building Object
        /// </summary>
        WINDOW_SET = 0xA8F7B517,

        /// <summary>
        ///     Terrain Paint
        /// </summary>
        TERRAIN_PAINT = 0xEBCBB16C,

        /// <summary>
        ///     Locator
        /// </summary>
        LOCATOR = 0x48C28979,

        /// <summary>
        ///     Slot Type Set
        /// </summary>
        SLOT_TYPE_SET = 0x3F163505,

        /// <summary>
        ///     Magazine Collection
        /// </summary>
        MAGAZINE_COLLECTION = 0x74050B1F,

        /// <summary>
        /// MTX_BUNDLE has no summary; like the rest, its value is a type code, not an index, so
        /// members can be reordered but values must not change.
        /// </summary>
        MTX_BUNDLE = 0xAC03A936,

        /// <summary>
        ///     Exchange Blueprint
        /// </summary>
        EXCHANGE_BLUEPRINT = 0x92352EA3,

        /// <summary>
        ///     Shared Room
        /// </summary>
        SHARED_ROOM = 0xDEADBEEF
    }
}
