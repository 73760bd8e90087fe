using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GameStandIn;
using Sims4.GameData.Component;
using Sims4.GameData.IO;
using Sims4.GameData.PackageHelper;
using Sims4.GameData.Resources;
using Sims4.GameSetup;
using Sims4.Localization;
using Xunit;

namespace ImageViewer.Tests.SimData
{
    public class SimDataTests
    {
        [Fact]
        public void BuffTableIsReadBackWithTheCellTypesTheExtractorCasts()
        {
            var mood = new SimSchema("Mood", ("mood_id", DataType.Int32));
            var buff = new SimSchema("Buff",
                ("icon", DataType.ResourceKey), ("mood_weight", DataType.UInt32), ("buff_name", DataType.LocalizationKey),
                ("mood_type", DataType.TableSetReference), ("trait_type", DataType.UInt64), ("timeout_string", DataType.String8),
                ("moods", DataType.Vector), ("mood", DataType.Object));
            var writer = new SimDataWriter();
            writer.AddTable("Buff_Happy", new SimObject(buff, new ResourceKeyInstanceFirst(0x1234567890ABCDEF, 0x00B2D882, 0),
                5u, new LocalizationKey(0xCAFE), 0x9876543210UL, 2UL, "soon",
                new SimVector(DataType.Object, new SimObject(mood, 7), new SimObject(mood, 8)), new SimObject(mood, 9)));

            var parser = DataParser.Open(new MemoryStream(writer.ToArray()));

            Assert.Equal("Buff_Happy", parser.Tables[0].Name);
            var schema = parser.Tables[0].Schema;
            Assert.Equal(buff.Columns.Select(k => k.Name), schema.Columns.Take((int)schema.NumColumns).Select(k => k.Name));
            var cells = (object[])parser.TableData[0].Row[0].Value;
            Assert.Equal(0x1234567890ABCDEFUL, ((ResourceKeyInstanceFirst)cells[0]).Instance);
            Assert.Equal(0x00B2D882u, ((ResourceKeyInstanceFirst)cells[0]).Type);
            Assert.Equal(5u, (uint)cells[1]);
            Assert.Equal(0xCAFEu, ((LocalizationKey)cells[2]).Key);
            Assert.Equal(0x9876543210UL, ((DataParser.TableSetReference)cells[3]).Value);
            Assert.Equal(2UL, (ulong)cells[4]);
            Assert.Equal("soon", cells[5]);
            Assert.Equal(2, ((DataParser.VectorReference)cells[6]).Count);
            Assert.Equal(9, ((object[])((TableRow)cells[7]).Value)[0]);
        }

        [Fact]
        public void PackTuningXmlHasTheElementsThePackListReads()
        {
            var region = new SimSchema("TunablePackRegionTuple", ("region_name", DataType.LocalizationKey), ("parallax_layers", DataType.Vector), ("is_destination_region", DataType.Boolean));
            var data = new SimSchema("TunablePackDataTuple", ("icon_32", DataType.ResourceKey), ("webstore_id", DataType.String8), ("pack_type", DataType.UInt32), ("region_list", DataType.Vector));
            var tuple = new SimSchema("PackSpecificDataTuple", ("packId", DataType.Int32), ("packData", DataType.Object));
            var root = new SimSchema("PackTuning", ("PACK_SPECIFIC_DATA", DataType.Vector), ("PACK_RELEASE_ORDER", DataType.Vector), ("OTHER", DataType.UInt32));
            var layers = new SimVector(DataType.ResourceKey, new ResourceKeyInstanceFirst(0xAB, 0x00B2D882, 0), new ResourceKeyInstanceFirst(0xCD, 0x00B2D882, 0));
            var pack = new SimObject(tuple, 2, new SimObject(data, new ResourceKeyInstanceFirst(0x1122334455667788, 0x00B2D882, 0), "ep-store", 2u,
                new SimVector(DataType.Object, new SimObject(region, new LocalizationKey(0xBEEF), layers, true))));
            var writer = new SimDataWriter();
            writer.AddTable("pack_tuning", new SimObject(root, new SimVector(DataType.Object, pack), new SimVector(DataType.Int64, 0L, 2L), 1u));

            var xml = new DataParserXMLConverter().ToXml(DataParser.Open(new MemoryStream(writer.ToArray())), false, new[] { "PACK_SPECIFIC_DATA", "PACK_RELEASE_ORDER" });

            var gameData = XElement.Parse(xml);
            Assert.Null(gameData.Element("OTHER"));
            Assert.EndsWith("--- 0, 2", ((XCData)gameData.Element("PACK_RELEASE_ORDER").FirstNode).Value);
            var packs = gameData.Element("PACK_SPECIFIC_DATA").Elements("PackSpecificDataTuple").ToList();
            Assert.Single(packs);
            Assert.Equal("2", packs[0].Element("packId").Attribute("data_value").Value);
            var inner = packs[0].Element("packData").Element("TunablePackDataTuple");
            Assert.Equal("0x00B2D882-0x00000000-0x1122334455667788", inner.Element("icon_32").Attribute("data_value").Value);
            Assert.Equal("ep-store", inner.Element("webstore_id").Attribute("data_value").Value);
            Assert.Equal("2", inner.Element("pack_type").Attribute("data_value").Value);
            var regionElement = inner.Element("region_list").Element("TunablePackRegionTuple");
            Assert.Equal("0x0000BEEF", regionElement.Element("region_name").Attribute("data_value").Value);
            Assert.Equal(bool.TrueString, regionElement.Element("is_destination_region").Attribute("data_value").Value);
            Assert.EndsWith("--- 0x00B2D882-0x00000000-0x00000000000000AB, 0x00B2D882-0x00000000-0x00000000000000CD",
                ((XCData)regionElement.Element("parallax_layers").FirstNode).Value);
        }

        [Fact]
        public void TextKeysAreFoundInTheGameLocaleWithEnglishFallback()
        {
            string installDir = Path.Combine(Path.GetTempPath(), "simdata-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(installDir, "Delta"));
            string client = Path.Combine(installDir, "Data", "Client");
            Directory.CreateDirectory(client);
            WriteStrings(Path.Combine(client, "Strings_ENG_US.package"), 0x0000000000001234UL, new Dictionary<uint, string> { [0xABCD] = "Hello", [0x1111] = "Only English" });
            WriteStrings(Path.Combine(client, "Strings_FRE_FR.package"), 0x0700000000001234UL, new Dictionary<uint, string> { [0xABCD] = "Bonjour" });
            GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.InstallDir, installDir);
            GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.Locale, "fr_FR");
            try
            {
                Assert.Equal("Bonjour", LocaleStringFinder3.GetString(0xABCD));
                Assert.Equal("Hello", LocaleStringFinder3.GetString(LocaleCode.English, 0xABCD, false));
                Assert.Equal("Only English", LocaleStringFinder3.GetString(LocaleCode.French, 0x1111, false));
                Assert.Null(LocaleStringFinder3.GetString(LocaleCode.French, 0x1111, true));
                Assert.Null(LocaleStringFinder3.GetString(0xDEAD));
            }
            finally
            {
                GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.InstallDir, null);
                GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.Locale, null);
                Directory.Delete(installDir, true);
            }
        }

        private static void WriteStrings(string path, ulong instance, Dictionary<uint, string> strings)
        {
            using (var file = File.Create(path))
            using (var writer = new PackageWriter(file, 1, CompressionLib.None))
            {
                writer.BeginWrite();
                writer.WriteEntry(0x220557DA, 0, instance, StblWriter.Write(strings));
                writer.EndWrite();
            }
        }
    }
}
