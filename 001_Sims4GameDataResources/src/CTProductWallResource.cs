using Sims4.GameData.Component;

namespace Sims4.GameData.Resources
{
    /// <summary>
    /// Wall catalog resource. Floors share its material list.
    /// </summary>
    public class CTProductWallResource
    {
        /// <summary>
        /// One material of a wall or floor: the key of its material definition.
        /// </summary>
        public class Material
        {
            public ResourceKeyInstanceFirst resource;
        }
    }
}
