/*
 * Builds the pack list from one tuning resource in ClientDeltaBuild0.package under the install
 * folder. The constructor converts that resource to XML limited to two sections, reads one
 * PackInfo per PackSpecificDataTuple (id, icons, localization keys, store id, type, regions), and
 * assigns release order from the PACK_RELEASE_ORDER list. It then sorts with PackInfoComparer,
 * inserts extra pseudo entries and rewrites short names per pack type. Any exception leaves
 * PackInfos null, and PackInfo turns that into an empty list. ExtractImages loads DDS icons from
 * ClientDeltaBuild?.package files into the icon objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sims4.Common.Enums;
using Sims4.GameData;
using Sims4.GameData.Component;
using Sims4.GameData.Resources;
using Sims4.GameSetup;

namespace Sims4TrayImporter.PackData
{
	internal sealed class PackReader
	{
		/// <summary>
		/// Instance id of the tuning resource that Load opens; it also decides the two-section root
		/// list.
		/// </summary>
		private const ulong resource_id = 0x78E209CFD4410E5EUL;

		/// <summary>
		/// All reading happens here, so PackInfos is final (or null after a failure) as soon as the
		/// object exists.
		/// </summary>
		public PackReader()
		{
			Load();
		}

		public List<PackInfo> PackInfos { get; set; }

		private void Load()
		{
			ulong resourceId = resource_id;
			try
			{
				string baseDirectory = GameInfoBasic.Default.InstallDir;

				DataParser dataParser = null;
				using (var package = Package.Open(Path.Combine(baseDirectory, "Data", "Client", "ClientDeltaBuild0.package")))
				{
					// If the resource is absent, dataParser stays null and nodeText stays empty,
					// so PackInfos is never set.
					Package.IndexEntry? entry = package.Find(0x545AC67A, 7119620, resourceId);
					if (entry.HasValue)
					{
						using (Stream stream = package.OpenResource(entry.Value))
							if (stream != null)
								dataParser = DataParser.Open(stream);
					}
				}

				// Limits the XML conversion to the two sections read below.
				string[] rootList = (resourceId == resource_id ? (new[] { "PACK_SPECIFIC_DATA", "PACK_RELEASE_ORDER" }) : null);
				string nodeText = (dataParser == null ? "" : new DataParserXMLConverter().ToXml(dataParser, false, rootList));

				if (!string.IsNullOrWhiteSpace(nodeText))
				{
					List<PackInfo> packList = new List<PackInfo>(40);

					var root = XElement.Parse(nodeText);
					var packSpecificData = root.GetElement("PACK_SPECIFIC_DATA");
					if (packSpecificData != null)
					{
						PreloadStringTables();

						foreach (var packItem in packSpecificData.GetElements("PackSpecificDataTuple"))
						{
							PackInfo packInfo = new PackInfo();

							var packId = packItem.GetElement("packId");
							// The parsed value is narrowed to short before the enum cast; a
							// missing or non-numeric packId gives -1.
							if (int.TryParse(packId?.GetAttributeValue("data_value"), out var packIdValue))
								packInfo.PackId = (GamePackID)(short)packIdValue;
							else
								packInfo.PackId = unchecked((GamePackID)(-1));

							var packData = packItem.Element("packData")?.Element("TunablePackDataTuple");
							if (packData != null)
							{
								// Slots follow the sizes array: icon_32 → 0, icon_64 → 1, icon_128
								// → 2, and a suffix that does not parse as a number gives size 0 →
								// slot 3. Other sizes such as icon_256 are skipped, and unfilled
								// slots stay null.
								packInfo.Icons = new PackInfoIcon[4];
								int[] sizes = new[] { 32, 64, 128, 0 };

								foreach (XElement node in packData.Elements())
								{
									string name = node.Name.ToString();
									string[] partList = name.Split('_');
									if (partList[0] == "icon")
									{
										int.TryParse(partList[1], out int size);
										int index = Array.IndexOf(sizes, size);
										if (index != -1)
										{
											PackInfoIcon icon = new PackInfoIcon(name, ParseResourceKey(node.GetAttributeValue("data_value")), new System.Drawing.Size(size, size));
											packInfo.Icons[index] = icon;
										}
									}
								}

								packInfo.FilterNameLocKey = ParseUint(packData.Element("filter_name")?.GetAttributeValue("data_value"));
								packInfo.CreditTitleLocKey = ParseUint(packData.Element("credits_title")?.GetAttributeValue("data_value"));
								packInfo.ShortDescriptionLocKey = ParseUint(packData.Element("short_description")?.GetAttributeValue("data_value"));
								packInfo.WebStoreId = packData.Element("webstore_id")?.GetAttributeValue("data_value");
								// The base game's store id is replaced with the standard-edition
								// id.
								if (packInfo.WebStoreId == "the-sims-4")
									packInfo.WebStoreId = "mac-pc-download-base-game-standard-edition";
								// Parsed as uint and then cast to int, so a missing pack_type
								// becomes type 0.
								packInfo.PackType = (GamePackType)(int)ParseUint(packData.Element("pack_type")?.GetAttributeValue("data_value"));

								// RegionList is non-null for every pack that has packData, even
								// when there is no region_list element.
								packInfo.RegionList = new List<RegionInfo>();
								IEnumerable<XElement> elements = packData.GetElement("region_list")?.GetElements("TunablePackRegionTuple");
								if (elements != null)
								{
									foreach (XElement node in elements)
									{
										RegionInfo region = new RegionInfo();
										packInfo.RegionList.Add(region);

										region.NameLocKey = ParseUint(node.GetElement("region_name").GetAttributeValue("data_value"));
										region.DescriptionLocKey = ParseUint(node.GetElement("region_description").GetAttributeValue("data_value"));
										region.OverlayLayerKey = ParseResourceKey(node.GetElement("overlay_layer").GetAttributeValue("data_value"));

										// Layer keys are a comma list in a CDATA node; when it is
										// missing, the list is empty and both arrays stay null.
										// The image array is only sized here.
										string[] parallaxLayerList = ExtractCDATA((node.GetElement("parallax_layers").FirstNode as XCData)?.Value ?? "");
										if (parallaxLayerList != null && parallaxLayerList.Length > 0)
										{
											region.ParallaxLayerKeys = new ResourceKey[parallaxLayerList.Length];
											region.ParallaxLayers = new System.Drawing.Image[parallaxLayerList.Length];

											for (int i = 0; i < parallaxLayerList.Length; i++)
												region.ParallaxLayerKeys[i] = ParseResourceKey(parallaxLayerList[i].Trim());
										}

										// bool.Parse accepts only true/false text; anything else
										// throws, and the outer catch ends the whole load with
										// PackInfos null.
										region.IsDestination = bool.Parse(node.GetElement("is_destination_region").GetAttributeValue("data_value"));
									}
								}
							}

							packList.Add(packInfo);
						}
					}

					var packReleaseOrder = root.GetElement("PACK_RELEASE_ORDER");
					if (packReleaseOrder != null)
					{
						// Each pack's ReleaseOrder is the index of its id in this comma list, or
						// -1 when absent.
						string[] packData = ExtractCDATA(((packReleaseOrder.FirstNode) as XCData)?.Value ?? "");
						if (packData != null && packData.Length > 0)
						{
							List<int> unknownList = new List<int>();
							List<GamePackID> packIdList = packData.Select(k => (GamePackID)(short)ParseInt(k)).ToList();
							for (int i = 0; i < packList.Count; i++)
							{
								int index = packIdList.IndexOf(packList[i].PackId);
								if (index == -1)
									unknownList.Add(i);
								packList[i].ReleaseOrder = index;
							}

							// A single absent pack is placed after all listed ones (with 40 listed
							// ids it gets 40); when two or more are absent, they all keep -1 and
							// PackInfoComparer puts them last.
							if (unknownList.Count == 1)
								packList[unknownList[0]].ReleaseOrder = packIdList.Count;
						}
					}

					// Sorts through CompareTo and PackInfoComparer, so release 0 comes first; the
					// extras are then inserted at index 1, right after it.
					packList.Sort();
					AddExtraPackInfos(packList);
					// Runs after the extras are added, because it walks every pack in
					// ReleaseOrder.
					SetPackIdNames(packList);

					PackInfos = packList;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Keeps the text after the last ---, splits it on commas and trims each part. E.g. x ---
		/// 1, 2,,3 gives 1, 2, 3, while in 1, ,2 the space-only entry survives as an empty string,
		/// because empty entries are removed before trimming.
		/// </summary>
		private string[] ExtractCDATA(string value)
		{
			if (value == null)
				return new string[0];

			int index = value.LastIndexOf("---");
			if (index != -1)
			{
				index += 3;
				value = value.Substring(index);
			}

			return (value ?? "").Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(k => k.Trim()).ToArray();
		}

		private void SetPackIdNames(IEnumerable<PackInfo> packs)
		{
			int baseCount = 0;
			int fpCount = 0;
			int epCount = 0;
			int gpCount = 0;
			int spCount = 0;
			// Plain integer order: the extras at -300 to -100 and unplaced packs at -1 come before
			// release 0 here, unlike in PackInfoComparer.
			foreach (PackInfo pack in packs.OrderBy(k => k.ReleaseOrder))
			{
				string packName = pack.packName;
				switch (pack.PackType)
				{
					case GamePackType.Base:
						// Only the first Base pack is renamed Base; later ones keep their names.
						if (baseCount == 0 && packName != "Base")
							packName = "Base";
						baseCount++;
						break;
					case GamePackType.FP:
						// Numbers count per type in this order with at least two digits: the third
						// EP becomes EP03, and the hundredth becomes EP100.
						packName = $"FP{(++fpCount).ToString("00")}";
						break;
					case GamePackType.EP:
						packName = $"EP{(++epCount).ToString("00")}";
						break;
					case GamePackType.GP:
						packName = $"GP{(++gpCount).ToString("00")}";
						break;
					case GamePackType.SP:
						packName = $"SP{(++spCount).ToString("00")}";
						break;
					default:
						// Any other type, such as the Deluxe, Pseudo and PackTypeNotSet extras,
						// keeps its name.
						packName = null;
						continue;
				}

				// A name that starts with a digit, such as the enum text of an undefined id value,
				// is never written.
				if (!string.IsNullOrEmpty(packName) && !char.IsDigit(packName[0]) && packName != pack.packName)
					pack.packName = packName;
			}
		}

		private uint ParseUint(string value)
		{
			uint returnValue;
			// A 0x prefix selects hex, otherwise decimal is used; null or unparsable text returns
			// 0. E.g. 0x1A → 26, 12 → 12, 0xZZ → 0.
			if (value != null && value.StartsWith("0x"))
			{
				if (uint.TryParse(value?.Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier, null, out returnValue))
					return returnValue;
			}

			if (uint.TryParse(value, out returnValue))
				return returnValue;

			return 0;
		}

		private int ParseInt(string value)
		{
			int returnValue;
			// Same rules as ParseUint but signed; here a null value throws, and the only caller
			// passes split list entries.
			if (value.StartsWith("0x"))
			{
				if (int.TryParse(value?.Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier, null, out returnValue))
					return returnValue;
			}

			if (int.TryParse(value, out returnValue))
				return returnValue;

			return 0;
		}

		/// <summary>
		/// Expects three dash-separated hex parts. When the first part is longer than 10
		/// characters, it is the instance, followed by type and group. Any parse
		/// failure returns the default key.
		/// </summary>
		private ResourceKey ParseResourceKey(string value)
		{
			try
			{
				string[] partList = value.Split('-');
				if (partList.Length > 0)
				{
					// More than ten characters marks an instance: 0x plus eight hex digits is
					// exactly ten, so that part is read as a type.
					bool isInstanceFirst = (partList[0].Length > 10);
					if (isInstanceFirst)
						return new ResourceKey(uint.Parse(partList[1].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier), uint.Parse(partList[2].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier), ulong.Parse(partList[0].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier));
					else
						return new ResourceKey(uint.Parse(partList[0].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier), uint.Parse(partList[1].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier), ulong.Parse(partList[2].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier));
				}
			}
			catch(Exception) { }

			return (ResourceKey)default(ResourceKeyInstanceFirst);
		}

		private void PreloadStringTables()
		{
		}

		private string GetLocalizedString(uint key)
		{
			return string.Empty;
		}

		/// <summary>
		/// Fills each icon's Image by searching every ClientDeltaBuild?.package file for the icon
		/// keys and decoding each hit as DDS, keeping its first image.
		/// </summary>
		private void ExtractImages(List<PackInfo> packList)
		{
			if (packList != null && packList.Count > 0)
			{
				string baseDirectory = GameInfoBasic.Default.InstallDir;
				var packageFileList = Directory.EnumerateFiles(Path.Combine(baseDirectory, @"Data\Client"), "ClientDeltaBuild?.package");

				// Cache found images for current pack.
				Dictionary<PackInfo, List<int>> image32List = new Dictionary<PackInfo, List<int>>();

				// Total icon slots across all packs; it counts down as icons are found or skipped,
				// so the pack loop for a package can stop early.
				int missingCount = 0;
				foreach (PackInfo pack in packList)
				{
					int imageCount = (pack.Icons != null ? pack.Icons.Length : 0);
					missingCount += imageCount;
				}
				if (missingCount > 0)
				{
					foreach (string packageFile in packageFileList)
					{
						using (var package = Package.Open(packageFile))
						{
							foreach (PackInfo pack in packList)
							{
								PackInfoIcon[] images = pack.Icons;
								if (images != null && images.Length > 0)
								{
									int imageCount = images.Length;

									// Get image list
									List<int> image32Existing;
									// Found indices persist across package files, so an icon
									// loaded from one package is not looked up again in the next.
									if (!image32List.TryGetValue(pack, out image32Existing))
										image32List[pack] = image32Existing = new List<int>();

									int imageFound = image32Existing.Count;

									if (imageFound != (imageCount))
									{
										for (int iImage = 0; iImage < imageCount; iImage++)
										{
											try
											{
												var key = images[iImage].ImageKey;
												// An empty key counts as found without a lookup.
												if (key.IsEmpty)
												{
													imageFound++;
													missingCount--;
													continue;
												}

												if (image32Existing.IndexOf(iImage) == -1)
												{
													var packageEntry = package.Find(key.Type, key.Group, key.Instance);
													if (packageEntry.HasValue)
													{
														using (var ddsStream = package.OpenResource(packageEntry.Value))
														{
															DDSFile file = DDSFile.LoadFrom(ddsStream);
															images[iImage].Image = file.GetImage(0);
															image32Existing.Add(iImage);

															imageFound++;
															missingCount--;
														}
													}

													// End of package checks.
													if (imageFound >= imageCount)
														break;
												}
											}
											catch(Exception) { }
										}

										// Leaves the pack loop for this package once no slots
										// remain missing; the outer loop still opens the next
										// file.
										if (missingCount <= 0)
											break;
									}
								}
							}
						}
					}
				}
			}
		}

		private void AddExtraPackInfos(List<PackInfo> packList)
		{
			// A Base pack must exist; otherwise reading basePack.Icons throws, and the catch in
			// Load leaves PackInfos null. All extras share its icon array.
			PackInfo basePack = packList.FirstOrDefault(k => k.PackId == GamePackID.Base);

			// Inserted at index 1, after the first sorted pack. The first entry sets no PackId, so
			// it keeps the enum's default value.
			packList.InsertRange(1, new PackInfo[] {
				new PackInfo()
				{
					PackName = "BASE_DELUXE",
					CreditTitleLocKey = 0x02E5130A,
					CreditTitle = GetLocalizedString(0x02E5130A),
					FilterNameLocKey = 0x02E5130A,
					FilterName = GetLocalizedString(0x02E5130A),
					Icons = basePack.Icons,
					PackType = GamePackType.Deluxe,
					WebStoreId = "mac-pc-download-base-game-digital-deluxe-edition",
					ReleaseOrder = -100,
					IsExtra = true,
				},

				new PackInfo()
				{
					PackId = unchecked((GamePackID)(-1)),
					PackName = "BASE_REWARDS_TS3",
					CreditTitleLocKey = 0xE1C1B99A,
					CreditTitle = GetLocalizedString(0xE1C1B99A),
					FilterNameLocKey = 0xE1C1B99A,
					FilterName = GetLocalizedString(0xE1C1B99A),
					Icons = basePack.Icons,
					PackType = GamePackType.Pseudo,
					WebStoreId = "rewards",
					ReleaseOrder = -200,
					IsExtra = true,
				},

				new PackInfo()
				{
					PackId = unchecked((GamePackID)(-1)),
					PackName = "BASE_PRIMA",
					CreditTitleLocKey = 0x7AC44153,
					CreditTitle = GetLocalizedString(0x7AC44153),
					FilterNameLocKey = 0x7AC44153,
					FilterName = GetLocalizedString(0x7AC44153),
					ShortDescriptionLocKey = 0x6B4275FC,
					ShortDescription = GetLocalizedString(0x6B4275FC),
					Icons = basePack.Icons,
					PackType = GamePackType.Pseudo,
					WebStoreId = "",
					ReleaseOrder = -300,
					IsExtra = true,
				}
			});

			// Appended last; ReleaseOrder 4096 maps to 8192 in PackInfoComparer, which is still
			// before packs at -1.
			packList.Add(new PackInfo()
			{
				PackId = unchecked((GamePackID)(-1)),
				PackName = "NOTDEFINED",
				Icons = basePack.Icons,
				PackType = GamePackType.PackTypeNotSet,
				WebStoreId = "",
				ReleaseOrder = 4096,
				IsExtra = true
			});
		}
	}
}
