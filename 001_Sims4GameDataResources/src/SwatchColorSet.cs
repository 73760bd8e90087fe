namespace Sims4.GameData.Resources
{
    /// <summary>
    /// Swatch colours of a resource: a count byte followed by that many 32-bit ARGB colours.
    /// A struct, so that a field of this type can be filled without being created first.
    /// </summary>
    public struct SwatchColorSet
    {
        public byte usedColorCount;
        public uint[] rawData;
    }
}
