/*
 * Parses a column product exactly like an object product: the override only defers to the object
 * parser, so the layout is the header followed by the object block.
 */
using System.IO;
using Sims4.GameData.Component;

namespace Sims4.GameData.Resources
{
    public class CTProductColumnResource : CTProductObjectResource
    {
        public CTProductColumnResource(string filename) : base(filename) { }
        public CTProductColumnResource(Stream stream, CTProductBaseResource common = null) : base(stream, common) { }

        protected override void Parse(BinaryReader r, CTProductBaseResource common)
        {
            base.Parse(r, common);
        }

    }
}
