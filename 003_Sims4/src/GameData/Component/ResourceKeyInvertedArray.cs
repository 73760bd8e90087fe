namespace Sims4.GameData.Component
{
    using System;

    /// <summary>
    /// Counted list of keys stored instance, group, type (a CAS part's key table).
    /// </summary>
    public class ResourceKeyInvertedArray
    {
        public Byte count;
        public ResourceKeyInverted[] key;

        public ResourceKeyInvertedArray()
        {
        }

        /// <summary>
        /// Allocates room for count keys.
        /// </summary>
        public ResourceKeyInvertedArray(Byte count)
        {
            this.count = count;
            this.key = new ResourceKeyInverted[count];
        }
    }
}
