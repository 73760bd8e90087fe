/*
 * Round-trips a catalog through the binary form and checks the hexadecimal ids in the JSON form.
 * Describe reduces each item to one string so items can be compared section by section.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sims4.Common.Enums;
using Sims4.GameData.Component;
using Sims4TrayImporter.Helpers;
using Xunit;

namespace ImageViewer.Tests
{
	public class MtxCatalogTests
	{
		/// <summary>
		/// A catalog saved in the binary form, over a longer file, and loaded back has the same
		/// items in each section and nothing of the old file; the JSON form writes the ids in hex.
		/// </summary>
		[Fact]
		public void BinaryCatalogLoadsBackItsItems()
		{
			var item = new MtxItem((GamePackID)1, 2, 0x123456789AUL) { RemapId = 65076, NameKey = new LocalizationKey(7), DescriptionKey = new LocalizationKey(8),
				ObjectKeys = new List<ResourceKeyInstanceFirst> { new ResourceKeyInstanceFirst(0xABCDEF0123UL, 0x319E4F1D, 5) } };
			var catalog = new MtxCatalog(3, 0, 0) { CreateASim = new MtxItemCollection(3, 0, "1.0.0.0"),
				BuyMode = new MtxItemCollection(3, new List<MtxItem> { item, new MtxItem((GamePackID)0, 0, 9) }, "1.0.0.0"), BuildMode = new MtxItemCollection(3, 0, "1.0.0.0") };
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mtxBinCatalog");
			try
			{
				// 4096 zero bytes are written first, and the saved file must then shrink to at
				// most 1000 bytes.
				File.WriteAllBytes(path, new byte[4096]);
				catalog.Save(path, false);
				Assert.InRange(new FileInfo(path).Length, 1, 1000);
				var loaded = new MtxCatalogLoader().Load(path);
				Assert.Empty(loaded.CreateASim.Items);
				Assert.Empty(loaded.BuildMode.Items);
				Assert.Equal(catalog.BuyMode.Items.Select(Describe), loaded.BuyMode.Items.Select(Describe));
				var json = new MemoryStream();
				new MtxCatalogWriter().Save(json, catalog, MtxCatalogFormat.Json);
				// RemapId 65076 appears as 0xfe34, and the group id and name key also appear in
				// lower-case hex.
				Assert.Contains("\"RemapId\": 0xfe34, \"GroupId\": 0x123456789a, \"Name\": 0x7, ", System.Text.Encoding.ASCII.GetString(json.ToArray()));
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Null ObjectKeys is described as an empty list.
		/// </summary>
		private static string Describe(MtxItem k) => $"{(int)k.PackId} {k.Reserved} {k.CatalogGroupId:X} {k.RemapId} {k.NameKey.Key} {k.DescriptionKey.Key} "
			+ string.Join(";", k.ObjectKeys?.Select(o => $"{o.Instance:X}-{o.Type:X}-{o.Group}") ?? new string[0]);
	}
}
