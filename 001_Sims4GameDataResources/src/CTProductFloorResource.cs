/*
 * Reads a floor product: the shared header, then an optional three-value block, a counted list of
 * material keys, swatch colors, a 32-bit value and the catalog group, all in stream order.
 */
using System.IO;
using Sims4.GameData.Component;

namespace Sims4.GameData.Resources
{
    public class CTProductFloorResource : CTProductBaseResource
    {
        public uint unk1;
        public uint[] unk2;
        public uint matdcount;
        public CTProductWallResource.Material[] matds;
        public SwatchColorSet mSwatchColors;
        public uint unk6;
        public ulong mCatalogGroup;

        public CTProductFloorResource(string filename) : base(filename) { }
        public CTProductFloorResource(Stream stream, CTProductBaseResource common = null) : base(stream, common) { }

        protected override void Parse(BinaryReader r, CTProductBaseResource common = null)
        {
            base.Parse(r, common);
            this.unk1 = r.ReadUInt32();
            // Three more 32-bit values follow only when unk1 equals 1; any other value leaves unk2
            // null and moves straight to the material count.
            if (this.unk1 == 1)
            {
                this.unk2 = new uint[] { r.ReadUInt32(), r.ReadUInt32(), r.ReadUInt32() };
            }

            this.matdcount = r.ReadUInt32();
            // Each material entry is a 16-byte key, so 4 entries need 64 bytes remaining in a
            // seekable stream; only the resource member of each element is filled.
            EnsureAvailable(r, this.matdcount, 16);
            this.matds = new CTProductWallResource.Material[this.matdcount];
            for (int i = 0; i < this.matdcount; i++)
            {
                this.matds[i] = new CTProductWallResource.Material();
                this.matds[i].resource = ReadKey(r);
            }
            // The color count is a single byte.
            this.mSwatchColors.usedColorCount = r.ReadByte();
            this.mSwatchColors.rawData = new uint[this.mSwatchColors.usedColorCount];
            for (int i = 0; i < this.mSwatchColors.usedColorCount; i++)
            {
                this.mSwatchColors.rawData[i] = r.ReadUInt32();
            }
            this.unk6 = r.ReadUInt32();

            this.mCatalogGroup = r.ReadUInt64();
        }
        private static void EnsureAvailable(BinaryReader reader, long count, int elementSize)
        {
            Stream stream = reader.BaseStream;
            if (stream.CanSeek && count > 0 && count * elementSize > stream.Length - stream.Position)
                throw new EndOfStreamException();
        }
    }
}
