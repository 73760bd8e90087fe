namespace Sims4.GameData.Component
{
    using System;

    /// <summary>
    /// Counted list of keys stored instance, type, group (a catalog product's style keys).
    /// </summary>
    public class ResourceKeyInstanceFirstArray
    {
        public Byte count;
        public ResourceKeyInstanceFirst[] key;
    }
}
