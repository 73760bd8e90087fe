/*
 * Parses a skin tone resource from a stream in the constructor and exposes each field through a
 * read-only property. Parse reads a texture id, then a map from age-and-gender flags to 64-bit
 * material ids, then composition values, tags, swatch colors and sort values. The version field
 * decides the tag width and whether a trailing catalog id is present. It reuses the flag and tag
 * types of PartDataResource, and it rejects no version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;

using Sims4.GameData.Enums;

namespace Sims4.GameData.Resources
{
    public class Skintone
    {
        public Skintone(Stream stream)
        {
            Parse(stream);
        }

        public uint Version { get; private set; }

        public ulong TextureId { get; private set; }

        /// <summary>
        /// A flag key repeated in the file overwrites its earlier value, so the map can hold fewer
        /// entries than the stored count.
        /// </summary>
        public Dictionary<PartDataResource.AgeGenderFlags, ulong> AgeGenderMaterials { get; private set; }

        public ushort CompositionSaturation { get; private set; }

        public ushort CompositionColorHue { get; private set; }

        public uint SortLayer { get; private set; }

        public PartDataResource.TagMultimap32 Tags { get; private set; }

        public float MakeupOpacity1 { get; private set; }

        public SwatchColorSet SwatchColors { get; private set; }

        public float SortOrder { get; private set; }

        public float MakeupOpacity2 { get; private set; }

        public ulong CatalogGroupId { get; private set; }

        /// <summary>
        /// Same rule as in PartDataResource: a negative count always fails. On a seekable stream,
        /// the count times the minimum entry size must also fit in the remaining bytes.
        /// </summary>
        private static void CheckCount(Stream stream, long count, int entrySize)
        {
            if (count < 0 || (stream.CanSeek && count * entrySize > stream.Length - stream.Position))
                throw new InvalidDataException("Entry count (" + count + ") exceeds the remaining data of Skintone.");
        }

        private void Parse(Stream stream)
        {
            // The reader is created without leaveOpen, so disposing it also closes the caller's
            // stream.
            using (BinaryReader reader = new BinaryReader(stream))
            {
                Version = reader.ReadUInt32();
                TextureId = reader.ReadUInt64();
                var mapSize = reader.ReadInt32();
                // 12 bytes per entry: a 32-bit flag key and a 64-bit material id.
                CheckCount(stream, mapSize, 12);
                AgeGenderMaterials = new Dictionary<PartDataResource.AgeGenderFlags, ulong>(mapSize);

                for (int i = 0; i < mapSize; i++)
                {
                    AgeGenderMaterials[(PartDataResource.AgeGenderFlags)reader.ReadUInt32()] = reader.ReadUInt64();
                }

                CompositionSaturation = reader.ReadUInt16();

                CompositionColorHue = reader.ReadUInt16();

                SortLayer = reader.ReadUInt32();

                // Tags is a struct property whose getter returns a copy, so its fields cannot be
                // set through it. The value is built in a local and assigned once.
                PartDataResource.TagMultimap32 tags = new PartDataResource.TagMultimap32();
                // Versions above 6 store 32-bit tag values, 6 bytes each; older versions store
                // 16-bit values, 4 bytes each.
                if (Version > 6)
                {
                    tags.tagCount = reader.ReadUInt32();
                    CheckCount(stream, tags.tagCount, 6);
                    tags.tags = new PartDataResource.Tag32[tags.tagCount];
                    for (int i = 0; i < (long)tags.tagCount; i++)
                    {
                        tags.tags[i].category = (TagCategory)reader.ReadUInt16();
                        tags.tags[i].tagValue = (Tag)reader.ReadUInt32();
                    }
                }
                else
                {
                    tags.tagCount = reader.ReadUInt32();
                    CheckCount(stream, tags.tagCount, 4);
                    tags.tags = new PartDataResource.Tag32[tags.tagCount];
                    for (int i = 0; i < (long)tags.tagCount; i++)
                    {
                        tags.tags[i].category = (TagCategory)reader.ReadUInt16();
                        tags.tags[i].tagValue = (Tag)reader.ReadUInt16();
                    }
                }
                Tags = tags;

                MakeupOpacity1 = reader.ReadSingle();

                var swatches = new SwatchColorSet();
                // One count byte, then a 32-bit value per color.
                swatches.usedColorCount = reader.ReadByte();
                swatches.rawData = new uint[swatches.usedColorCount];
                for (int i = 0; i < swatches.usedColorCount; i++)
                {
                    swatches.rawData[i] = reader.ReadUInt32();
                }
                SwatchColors = swatches;


                SortOrder = reader.ReadSingle();

                MakeupOpacity2 = reader.ReadSingle();

                // Only version 8 and later carry the catalog group id; otherwise it stays zero.
                if (Version >= 8)
                {
                    CatalogGroupId = reader.ReadUInt64();
                }
            }
        }
    }
}
