namespace Sims4.GameData.Component
{
    using System;

    /// <summary>
    /// Resource type id of a key, shown by name where one is known; other ids show as digits.
    /// </summary>
    public enum ResourceTypeTagName : UInt32
    {
    }
}
