/*
 * Checks that the resource parsers read fields from little-endian binary data at the widths and in
 * the order that Bytes writes them. Each test builds one stream, parses it, and asserts fields
 * spread from the start of the stream to its end. Most catalog tests share one product header
 * through Header and AssertHeader, with resource-specific fields after it. ObjectDef instead
 * locates its properties through an offset table, and PartData uses a length-prefixed body
 * followed by a key table.
 */
using System.Text;
using Sims4.Common.Enums;
using Sims4.GameData.Enums;
using Sims4.GameData.Resources;
using Xunit;
using static ImageViewer.Tests.Resources.Bytes;

namespace ImageViewer.Tests.Resources
{
    /// <summary>
    /// Each catalog parser reads data written in its own field order; the last fields checked fail
    /// when any read before them has the wrong width or order.
    /// </summary>
    public class ResourceParserTests
    {
        /// <summary>
        /// Casts to byte so that a one-byte field is written as one byte and not as a four-byte
        /// int.
        /// </summary>
        static byte B(int v) => (byte)v;

        /// <summary>Outer version, then a version 11 CTProduct block.</summary>
        static object[] Header(uint version) => new object[]
        {
            version, 11u, 0x111u, 0x222u, 50u, 0x3333ul, 0u,
            B(1), Key(0x77),
            (short)GamePackID.EP01, B(1), new byte[9],
            1u, 0xABCDEu,
            1u, (ushort)7, 8u,
            0u, 0u, (ushort)0, 0x4444ul,
        };

        /// <summary>
        /// Spot-checks fields from the start to the end of the header block, so a misread anywhere
        /// in between also moves the last value and fails its assertion.
        /// </summary>
        static void AssertHeader(CTProductBaseResource r, uint version)
        {
            Assert.Equal(version, r.Version);
            var p = r.Product;
            Assert.Equal(0x222u, p.mDescriptionKey);
            // The style key set holds the Key(0x77) written after the byte B(1).
            Assert.Equal(0x77ul, p.mStyleKeySet.key[0].Instance);
            // Written as a short, so the parser must read the pack ID as two bytes.
            Assert.Equal(GamePackID.EP01, p.mPackID);
            Assert.Equal(0xABCDEu, p.tagsIndex.value[0]);
            Assert.Equal(8u, p.mObjectTooltipTags.items[0].mValue);
            // The final header field: it only matches if every width before it was read correctly.
            Assert.Equal(0x4444ul, p.mVariantThumbImageHash);
        }

        [Fact]
        public void CTProductBase_AndStyle_ReadTheCommonHeader()
        {
            // The base resource is filled by LoadFromStream after construction, while the style
            // resource uses the static Load factory.
            var r = new CTProductBaseResource();
            r.LoadFromStream(Of(Header(7)));
            AssertHeader(r, 7);
            AssertHeader(CTProductStyleResource.Load(Of(Header(7))), 7);
        }

        [Fact]
        public void CTProductObject_AndColumn_ReadTheObjectBlock()
        {
            // Object data is the version 26 header followed by aural data, catalog fields, swatch
            // colours, flags and two fallback keys.
            var data = new object[]
            {
                Header(26),
                1u, 1u, 2u, 3u,                         // aural materials
                5u, 9u, 0u, B(1), 0x55u, B(1),          // aural properties v5
                0u, 0u, 0u, 0u, 0u, 0x66ul, B(0), 0x88ul, B(2),
                B(1), 0xFF00FF00u, 0u, B(1), B(0),
                Key(0x99), Key(0xAA),
            };
            // A CTProductColumnResource fits in this array, so it derives from
            // CTProductObjectResource and must parse the same bytes the same way.
            foreach (var r in new CTProductObjectResource[] { new CTProductObjectResource(Of(data)), new CTProductColumnResource(Of(data)) })
            {
                AssertHeader(r, 26);
                var o = r.Object;
                // The third of the three values after the leading 1u.
                Assert.Equal(3u, o.auralProperties.materials.mAuralMaterials[2]);
                Assert.Equal(0x55u, o.auralProperties.secondaryAuralAmbientObject[0]);
                Assert.Equal(0x88ul, o.mCatalogGroup);
                Assert.Equal(0xFF00FF00u, o.mSwatchColors.rawData[0]);
                Assert.True(o.mIsStackable);
                Assert.Equal(0x99ul, o.mFallBackObjectKey.Instance);
                // The last key in the stream, so it checks that the whole object block was
                // consumed in order.
                Assert.Equal(0xAAul, o.mFallBackObjectKey2.Instance);
            }
        }

        [Fact]
        public void CTProductFence_ReadsModelsReferencesAndLists()
        {
            // Fence data is the version 12 header followed by models, seven references, material
            // and slot fields, a short-sized list, and swatch colours.
            var r = new CTProductFenceResource(Of(
                Header(12),
                B(1), (ushort)3, Key(0x10), B(0), B(0), B(0),
                1.5f, 0u, B(0),
                Key(1), Key(2), Key(3), Key(4), Key(5), Key(6), Key(7),
                B(0), 0u, 0x20u, 0x30ul, Key(0x40),
                (short)1, 0x50u, (short)0, (short)0,
                B(1), 0xFF0000FFu, 0u, B(9)));
            AssertHeader(r, 12);
            Assert.Equal(3, r.mModels1[0].Label);
            Assert.Equal(0x10ul, r.mModels1[0].Key.Instance);
            // Index 6 is Key(7), the last of the seven reference keys.
            Assert.Equal(7ul, r.mReferences[6].Instance);
            Assert.Equal(0x20u, r.mMaterialVariant);
            Assert.Equal(0x40ul, r.mSlotKey.Instance);
            Assert.Equal(0x50u, r.unkList1[0]);
            Assert.Equal(0xFF0000FFu, r.mSwatchColors.rawData[0]);
            // The trailing byte B(9) that ends the stream.
            Assert.Equal(9, r.unk4);
        }

        [Fact]
        public void CTProductFloor_ReadsMaterialsAndCatalogGroup()
        {
            // Floor data is the version 3 header, a list of three uints, one material key, swatch
            // colours, and a catalog group.
            var r = new CTProductFloorResource(Of(
                Header(3),
                1u, 4u, 5u, 6u,
                1u, Key(0x21),
                B(1), 0xFF00FF00u, 0u, 0x31ul));
            AssertHeader(r, 3);
            Assert.Equal(6u, r.unk2[2]);
            Assert.Equal(0x21ul, r.matds[0].resource.Instance);
            Assert.Equal(0xFF00FF00u, r.mSwatchColors.rawData[0]);
            Assert.Equal(0x31ul, r.mCatalogGroup);
        }

        [Fact]
        public void ObjectDef_ReadsPropertiesAtTheirOffsets()
        {
            // A type code with no named member, used to check that unrecognised properties are
            // kept as raw bytes.
            const ObjectDef.PropertyType unknown = (ObjectDef.PropertyType)0x12345678;
            // The offsets count from the start of the stream: ushort 2 + uint 4 puts "Obj" at 6;
            // int 4 + 3 bytes reaches 13; ulong 8 reaches 21; int plus four uints (20) reaches 41;
            // then 45, 46, and int 4 + two ushorts (8) reaches 54. Three bytes then bring it to
            // 57, the table position given by the 57u.
            var def = new ObjectDef(Of(
                (ushort)3, 57u,
                3, Encoding.ASCII.GetBytes("Obj"),      // 6
                0x1234ul,                               // 13
                4, 1u, 2u, 0x01661233u, 0u,             // 21: key words, instance high first
                75u,                                    // 41
                B(5),                                   // 45
                2, (ushort)10, (ushort)20,              // 46
                new byte[] { 1, 2, 3 },                 // 54, sized up to the table at 57
                (ushort)7,
                (uint)ObjectDef.PropertyType.ObjectName, 6u,
                (uint)ObjectDef.PropertyType.TuningIID, 13u,
                (uint)ObjectDef.PropertyType.ModelReference, 21u,
                (uint)ObjectDef.PropertyType.SimoleonPrice32, 41u,
                (uint)ObjectDef.PropertyType.Byte_0x1f1c4f7b, 45u,
                (uint)ObjectDef.PropertyType.TAGArray16, 46u,
                (uint)unknown, 54u));
            var p = def.Properties;
            Assert.Equal(3, def.Version);
            // One entry for each of the seven type and offset pairs after the (ushort)7.
            Assert.Equal(7, p.Count);
            Assert.Equal("Obj", p.GetString(ObjectDef.PropertyType.ObjectName));
            Assert.Equal(0x1234ul, def.GetProperty<ulong>(ObjectDef.PropertyType.TuningIID));
            var model = p.GetResourceKeys(ObjectDef.PropertyType.ModelReference)[0];
            // The high word 1 and the low word 2 combine as (1 << 32) | 2 = 0x100000002.
            Assert.Equal(0x100000002ul, model.Instance);
            Assert.Equal(0x01661233u, model.Type);
            Assert.Equal(75u, def.GetProperty<uint>(ObjectDef.PropertyType.SimoleonPrice32));
            Assert.Equal(5, def.GetProperty<byte>(ObjectDef.PropertyType.Byte_0x1f1c4f7b));
            Assert.Equal(new ushort[] { 10, 20 }, p.GetUInt16s(ObjectDef.PropertyType.TAGArray16));
            // Without a known type, the value is the bytes from its offset 54 up to the table at
            // 57.
            Assert.Equal(new byte[] { 1, 2, 3 }, p.GetUnknown(unknown));
        }

        [Fact]
        public void PartData_ReadsBodyAndKeyTable()
        {
            // The body is built first so that its length can be written as the prefix that
            // PartDataResource reads before it.
            var body = Of(
                1u, 0x42u, B(1), 0x43u, B(2), 1.5f,     // one preset, one float parameter
                B(4), new byte[] { 0, (byte)'H', 0, (byte)'i' },
                2f, (ushort)0, 0x44u, 0u, B(0), B(0),
                0ul, 0ul, 0ul,
                1u, (ushort)TagCategory.Color, 0x12345u,
                0u, 0x51u, 0x52u, B(0), 6, 0, 0x2020u, 1u,
                (short)GamePackID.EP01, B(0), new byte[9],
                B(1), 0xFF112233u, B(0), B(0),
                0ul, B(3), 1u, 2u, 3u, 0u, 0ul, 0x61ul,
                B(0), B(0), 7,
                B(1), B(0), 0u, B(1), 1, 2, 3, B(1), B(1),
                B(0),
                B(1), B(0), B(0), B(0), B(0),
                B(0), B(0), 9, B(0),
                B(1), B(0)).ToArray();
            // After the body comes a table count B(2) and two keys in Key layout: instance 0x70
            // and then 0x71.
            var r = new PartDataResource(Of(42u, (uint)body.Length, body, B(2), 0x70ul, 0u, 0u, 0x71ul, 0u, 0u));
            Assert.Equal(1.5f, r.Presets[0].mParams[0].val);
            // The four name bytes decode to "Hi" as UTF-16 with the high byte first.
            Assert.Equal("Hi", r.Name);
            Assert.Equal(0x44u, r.PrototypeId);
            Assert.Equal((Tag)0x12345, r.Tags.tags[0].tagValue);
            Assert.Equal(0x51u, r.Title);
            // The uint 0x2020 is read directly as the flags value.
            Assert.Equal((PartDataResource.AgeGenderFlags)0x2020, r.AgeAndGender);
            Assert.Equal(GamePackID.EP01, r.PackID);
            Assert.Equal(0xFF112233u, r.SwatchColors.rawData[0]);
            Assert.Equal(3u, r.AuralMaterialSet.shoesHash);
            Assert.Equal(0x61ul, r.FallbackPart);
            Assert.Equal(7, r.SortLayer);
            Assert.Equal(3, r.LODs[0].assets[0].castShadow);
            // Diffuse and base-position-deformer both resolve to the second table entry, whose
            // instance is 0x71.
            Assert.Equal(0x71ul, r.DiffuseKey.Instance);
            Assert.Equal(9, r.NormalUVBodyType);
            Assert.Equal(0x71ul, r.BasePositionDeformerKey.Instance);
            // Only the zero count is checked, because the stream ends after the two-key table.
            Assert.Equal(0, r.KeyTable2_v42.count);
        }

        [Fact]
        public void CASFeaturedLook_ReadsNamesAnimationsAndTags()
        {
            // Each animation name is written as a ulong, an int length, and then that many ASCII
            // bytes.
            var look = CASFeaturedLook.LoadFrom(Of(
                12, 0x2020, 0x11ul, true, B(4), 0x12ul, 0x13ul, 0x14ul,
                0x15u, 0x16u, 0u, 0u, 0u, 1f, (ushort)2,
                0x17ul, 2, Encoding.ASCII.GetBytes("a1"),
                0x18ul, 3, Encoding.ASCII.GetBytes("an2"),
                B(1), 0xFF445566u,
                1u, (ushort)TagCategory.Color, 0x12345u,
                B(1)));
            Assert.Equal(0x11ul, look.PrototypeId);
            // The byte B(4) is read directly as the pack flags.
            Assert.Equal((PackFlags)4, look.PackFlags);
            Assert.Equal(0x15u, look.NameKey);
            Assert.Equal("a1", look.Anim1Key);
            Assert.Equal("an2", look.Anim2Key);
            Assert.Equal(0xFF445566u, look.SwatchColors.rawData[0]);
            Assert.Equal((Tag)0x12345, look.Tags.tags[0].tagValue);
            // The closing byte, so it confirms that the tags list before it had the right width.
            Assert.True(look.unk22);
        }

        [Fact]
        public void Skintone_ReadsMaterialsTagsAndCatalogGroup()
        {
            // Skintone data is a uint version, the texture ID, an int-counted map from age-gender
            // flags to material IDs, colour fields, tags, swatch colours, and trailing floats with
            // a catalog group ID.
            var s = new Skintone(Of(
                8u, 0x10ul, 1, 0x2020u, 0x11ul,
                (ushort)1, (ushort)2, 3u,
                1u, (ushort)TagCategory.Color, 0x12345u,
                0.5f, B(1), 0xFF778899u, 4f, 0.25f, 0x12ul));
            Assert.Equal(0x10ul, s.TextureId);
            // The map is keyed by the flags 0x2020, which are written just before material 0x11.
            Assert.Equal(0x11ul, s.AgeGenderMaterials[(PartDataResource.AgeGenderFlags)0x2020]);
            // The second ushort after the material map.
            Assert.Equal(2, s.CompositionColorHue);
            Assert.Equal((Tag)0x12345, s.Tags.tags[0].tagValue);
            Assert.Equal(0xFF778899u, s.SwatchColors.rawData[0]);
            Assert.Equal(0.25f, s.MakeupOpacity2);
            // The last ulong in the stream.
            Assert.Equal(0x12ul, s.CatalogGroupId);
        }
    }
}
