/*
 * Decodes a featured-look record from a binary stream in one forward pass inside the constructor,
 * filling the properties in the exact order their bytes are laid out. Version is read first and
 * decides whether a pack-flags byte is present and how wide each tag value is. The animation
 * lengths and the tag count are checked against the bytes left in seekable streams before reading
 * or allocating. The two LoadFrom helpers only wrap the constructor, and the file form opens and
 * closes the file itself.
 */
using System;
using System.IO;
using System.Text;
using Sims4.GameData.Component;
using Sims4.GameData.Enums;

namespace Sims4.GameData.Resources
{
    public class CASFeaturedLook
    {
        public CASFeaturedLook(Stream stream)
        {
            // leaveOpen is true, so disposing the reader leaves the caller's stream open and
            // positioned just after the record; the reader's encoding does not matter here because
            // only numeric and raw byte reads are made.
            using (BinaryReader reader = new BinaryReader(stream, Encoding.ASCII, true))
            {
                this.Version = reader.ReadInt32();
                this.AgeGender = (SimAgeGender)reader.ReadInt32();
                this.PrototypeId = reader.ReadUInt64();
                this.IsPrimary = reader.ReadBoolean();
                // Only versions 12 and up carry this byte; for older versions PackFlags stays at
                // its default zero and StyleId follows IsPrimary directly.
                if (this.Version > 11)
                    this.PackFlags = (PackFlags)reader.ReadByte();
                this.StyleId = reader.ReadUInt64();
                this.BgImageId = reader.ReadUInt64();
                this.SimDataId = reader.ReadUInt64();
                this.NameKey = reader.ReadUInt32();
                this.DescriptionKey = reader.ReadUInt32();
                this.unk11 = reader.ReadUInt32();
                this.unk12 = reader.ReadUInt32();
                this.unk13 = reader.ReadUInt32();
                this.DisplayIndex = reader.ReadSingle();
                this.SecondaryDisplayIndex = reader.ReadUInt16();
                this.Anim1Id = reader.ReadUInt64();
                // Each animation key is a 32-bit byte length followed by that many ASCII bytes
                // with no terminator; a zero length yields an empty string and skips the
                // availability check.
                int anim1Length = reader.ReadInt32();
                EnsureAvailable(reader, anim1Length, 1);
                this.Anim1Key = Encoding.ASCII.GetString(reader.ReadBytes(anim1Length));
                this.Anim2Id = reader.ReadUInt64();
                int anim2Length = reader.ReadInt32();
                EnsureAvailable(reader, anim2Length, 1);
                this.Anim2Key = Encoding.ASCII.GetString(reader.ReadBytes(anim2Length));

                // The color count is one byte, so there are at most 255 colors, each stored as a
                // raw 32-bit value.
                var swatch = new SwatchColorSet { usedColorCount = reader.ReadByte() };
                swatch.rawData = new uint[swatch.usedColorCount];
                for (int i = 0; i < swatch.usedColorCount; i++)
                    swatch.rawData[i] = reader.ReadUInt32();
                this.SwatchColors = swatch;

                var tags = new PartDataResource.TagMultimap32 { tagCount = reader.ReadUInt32() };
                // Tags take 6 bytes each from version 11 (16-bit category plus 32-bit value) and 4
                // bytes before that (both 16-bit); for example 10 tags at version 11 need 60 bytes
                // remaining.
                EnsureAvailable(reader, tags.tagCount, this.Version > 10 ? 6 : 4);
                tags.tags = new PartDataResource.Tag32[tags.tagCount];
                if (this.Version > 10)
                {
                    for (int i = 0; i < tags.tagCount; i++)
                    {
                        tags.tags[i] = new PartDataResource.Tag32
                        {
                            category = (TagCategory)reader.ReadUInt16(),
                            tagValue = (Tag)reader.ReadUInt32(),
                        };
                    }
                }
                else
                {
                    for (int i = 0; i < tags.tagCount; i++)
                    {
                        tags.tags[i] = new PartDataResource.Tag32
                        {
                            category = (TagCategory)reader.ReadUInt16(),
                            tagValue = (Tag)reader.ReadUInt16(),
                        };
                    }
                }
                this.Tags = tags;
                // The final byte becomes a flag, and any nonzero value reads as true.
                byte unk = reader.ReadByte();
                this.unk22 = unk > 0;
            }
        }

        public int Version { get; set; }
        public SimAgeGender AgeGender { get; set; }
        public ulong PrototypeId { get; set; }
        public bool IsPrimary { get; set; }
        public PackFlags PackFlags { get; set; }   // bitmask
        public ulong StyleId { get; set; }
        public ulong BgImageId { get; set; }    // Image of the Sim in the look
        public ulong SimDataId { get; set; }
        public uint NameKey { get; set; }    // Name of this look
        public uint DescriptionKey { get; set; }
        public uint unk11 { get; set; }
        public uint unk12 { get; set; }
        public uint unk13 { get; set; }
        public float DisplayIndex { get; set; }
        public ushort SecondaryDisplayIndex { get; set; }
        public ulong Anim1Id { get; set; }
        public string Anim1Key { get; set; }
        public ulong Anim2Id { get; set; }
        public string Anim2Key { get; set; }
        public SwatchColorSet SwatchColors { get; set; }
        public PartDataResource.TagMultimap32 Tags { get; set; }
        public bool unk22 { get; set; }
        public static CASFeaturedLook LoadFrom(string filename)
        {
            using (FileStream fs = File.OpenRead(filename))
                return new CASFeaturedLook(fs);
        }
        public static CASFeaturedLook LoadFrom(Stream stream)
        {
            return new CASFeaturedLook(stream);
        }
        /// <summary>
        /// Throws EndOfStreamException when a seekable stream has fewer than count times
        /// elementSize bytes left; the product is computed as long, so a large 32-bit count cannot
        /// overflow it. Non-seekable streams and counts of zero or less pass unchecked.
        /// </summary>
        private static void EnsureAvailable(BinaryReader reader, long count, int elementSize)
        {
            Stream stream = reader.BaseStream;
            if (stream.CanSeek && count > 0 && count * elementSize > stream.Length - stream.Position)
                throw new EndOfStreamException();
        }
    }
}
