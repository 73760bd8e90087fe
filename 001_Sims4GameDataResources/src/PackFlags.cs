using System;

namespace Sims4.GameData.Resources
{
    /// <summary>
    /// Bitmask byte stored after the pack id in catalog products (v10+), CAS parts (v34+) and
    /// featured looks (v12+).
    /// </summary>
    [Flags]
    public enum PackFlags : byte
    {
    }
}
