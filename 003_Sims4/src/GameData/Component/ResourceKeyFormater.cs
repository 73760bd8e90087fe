namespace Sims4.GameData.Component
{
    using System;

    /// <summary>
    /// Text form of a type, group, instance key.
    /// </summary>
    public static class ResourceKeyFormater
    {
        /// <summary>
        /// Gives "0xTTTTTTTT:0xGGGGGGGG:0xIIIIIIIIIIIIIIII" like a package index entry, or with
        /// gitFormat the dash-separated "TTTTTTTT-GGGGGGGG-IIIIIIIIIIIIIIII" that tuning files use.
        /// </summary>
        public static string ToString(UInt32 type, UInt32 group, UInt64 instance, bool gitFormat)
        {
            if (gitFormat)
                return String.Format("{0:X8}-{1:X8}-{2:X16}", type, group, instance);
            return String.Format("0x{0:x8}:0x{1:x8}:0x{2:x16}", type, group, instance);
        }
    }
}
