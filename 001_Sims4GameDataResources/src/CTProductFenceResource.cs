/*
 * Reads a fence product. After the shared header come four labeled model lists, an optional block,
 * seven fixed references, material and slot data, three 32-bit lists, swatch colors and a trailing
 * value. Version is the resource version set by the base parser, and the checks above 9, 10 and 11
 * decide which optional fields are present.
 */
using System.IO;
using Sims4.GameData.Component;

namespace Sims4.GameData.Resources
{
    public class CTProductFenceResource : CTProductBaseResource
    {
        public LabeledResourceKey[] mModels1;
        public LabeledResourceKey[] mModels2;
        public LabeledResourceKey[] mModels3;
        public LabeledResourceKey[] mModels4;
        public float unkA;
        public uint unkB;
        public byte unkC;
        public ResourceKeyInstanceFirst[] mReferences;
        public byte unk1;
        public uint unk2;
        public uint mMaterialVariant;
        public ulong mCatalogGroup;
        public ResourceKeyInstanceFirst mSlotKey;
        public uint[] unkList1;
        public uint[] unkList2;
        public uint[] unkList3;

        public SwatchColorSet mSwatchColors;

        public uint unk3;
        public byte unk4;
        /// <summary>
        /// Pairs a 16-bit label with a key and cannot be changed after construction; on disk each
        /// pair is 18 bytes.
        /// </summary>
        public struct LabeledResourceKey
        {
            public ushort Label { get; }
            public ResourceKeyInstanceFirst Key { get; }

            public LabeledResourceKey(ushort label, ResourceKeyInstanceFirst key) { Label = label; Key = key; }

        }
        public CTProductFenceResource(string filename) : base(filename) { }
        public CTProductFenceResource(Stream stream, CTProductBaseResource common = null) : base(stream, common) { }

        protected override void Parse(BinaryReader r, CTProductBaseResource common = null)
        {
            base.Parse(r, common);

            // Each model list is a one-byte count (0 to 255) followed by that many label and key
            // pairs; a byte loop index is enough because Length never exceeds 255.
            this.mModels1 = new LabeledResourceKey[r.ReadByte()];
            for (byte i = 0; i < mModels1.Length; i++)
            {
                this.mModels1[i] = new LabeledResourceKey(r.ReadUInt16(), ReadKey(r));
            }
            this.mModels2 = new LabeledResourceKey[r.ReadByte()];
            for (byte i = 0; i < mModels2.Length; i++)
            {
                this.mModels2[i] = new LabeledResourceKey(r.ReadUInt16(), ReadKey(r));
            }
            this.mModels3 = new LabeledResourceKey[r.ReadByte()];
            for (byte i = 0; i < mModels3.Length; i++)
            {
                this.mModels3[i] = new LabeledResourceKey(r.ReadUInt16(), ReadKey(r));
            }
            this.mModels4 = new LabeledResourceKey[r.ReadByte()];
            for (byte i = 0; i < mModels4.Length; i++)
            {
                this.mModels4[i] = new LabeledResourceKey(r.ReadUInt16(), ReadKey(r));
            }

            // For example, at version 10 this 9-byte block is skipped, the byte and 32-bit pair
            // after the references is read, and the final unk4 byte is not.
            if (this.Version > 11)
            {
                unkA = r.ReadSingle();
                unkB = r.ReadUInt32();
                unkC = r.ReadByte();
            }

            // The reference count is fixed at seven, so 112 bytes follow with no count prefix.
            this.mReferences = new ResourceKeyInstanceFirst[7];
            for (int i = 0; i < 7; i++) 
            {
                this.mReferences[i] = ReadKey(r);
            }
            
            if (this.Version > 9) 
            {
                this.unk1 = r.ReadByte();
                this.unk2 = r.ReadUInt32();
            }
            
            this.mMaterialVariant = r.ReadUInt32();
            this.mCatalogGroup = r.ReadUInt64();
            this.mSlotKey = ReadKey(r);

            uint[][] tmp = new uint[3][];
            for (int k = 0; k < 3; k++)
            {
                // Each of the three lists has a signed 16-bit count; a stored value above 32767
                // reads as negative and makes the array allocation throw OverflowException.
                int size = r.ReadInt16();
                tmp[k] = new uint[size];
                for (int j = 0; j < size; j++)
                {
                    tmp[k][j] = r.ReadUInt32();
                }
            }
            this.unkList1 = tmp[0];
            this.unkList2 = tmp[1];
            this.unkList3 = tmp[2];

            // The swatch color count is one byte, followed by that many raw 32-bit colors.
            this.mSwatchColors.usedColorCount = r.ReadByte();
            this.mSwatchColors.rawData = new uint[this.mSwatchColors.usedColorCount];
            for (byte j = 0; j < this.mSwatchColors.usedColorCount; j++)
                this.mSwatchColors.rawData[j] = r.ReadUInt32();

            this.unk3 = r.ReadUInt32();
            if (this.Version > 10)
                this.unk4 = r.ReadByte();

        }

    }
}
