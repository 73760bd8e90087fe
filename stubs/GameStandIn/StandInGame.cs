// Stand-in for the game's installation folder, its user folder in Documents and its registry
// entry: writes the folders, packages and files the program reads, with pictures and texts made
// here, through the project's PackageWriter and the stand-in's encoders and SimData/STBL writers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Sims4.Common.Enums;
using Sims4.Common.Hash;
using Sims4.GameData;
using Sims4.GameData.Component;
using Sims4.GameData.IO;
using Sims4.GameData.Resources;
using Sims4.GameSetup;

namespace GameStandIn
{
	/// <summary>
	/// Writes a stand-in installation (<see cref="WriteInstallation"/>), a stand-in user folder
	/// (<see cref="WriteUserFolder"/>) and registers the installation (<see cref="Register"/>).
	/// </summary>
	public static class StandInGame
	{
		#region Resource types, groups and instances the program reads

		public const uint DDS = 0x00B2D882, DDS_SKINTONE = 0xB6C8B6A0, PNG = 0x2F7D0004, TGA = 0x2F7D0006, RLE2 = 0x3453CF95, RLES = 0xBA856C78;
		public const uint BPI = 0xD33C281E, HHI = 0x3BD45407, RMI = 0x00DE5AC5, SGI = 0x56278554;
		public const uint SimData = 0x545AC67A, StringTable = 0x220557DA, RegionDescription = 0xD65DAFF9;
		public const uint BuffGroup = 0x0017E8F6, TraitGroup = 0x005FDD0C, AspirationGroup = 0x0020FC6D, StringTableGroup = 0x80000000;
		public const ulong PackTuningInstance = 0x78E209CFD4410E5E;
		public const uint PackTuningGroup = 0x006CA304;
		/// <summary>The base game's region descriptions, read when its tuning lists no region.</summary>
		public static readonly ulong[] BaseRegionInstances = { 0x1F96, 0x16D4D, 0x3D7C };

		/// <summary>The thumbnail types, each a JPEG with its alpha mask in an ALFA segment.</summary>
		public static readonly uint[] ThumbnailTypes = { 0xE254AE6E, 0x16CCF748, 0xE18CAEE2, 0xC1ED6D35, 0x0D338A3A, 0x3C1AF1F2, 0x3C2A8647, 0x5B282D45, 0x9C925813, 0xA1FF2FC4, 0xCD9DE247 };

		private const string Client = "Data/Client/";

		#endregion

		#region Content

		/// <summary>
		/// Images of the Common files packages: one entry per format the program reads, in a few
		/// sizes. Format is a DDS FourCC (RGBA: uncompressed), PNG, JPEG (with ALFA mask), TRAY,
		/// RLE2, RLES or TGA; ATI2 also writes its mask, at half size, in group 1.
		/// </summary>
		private static readonly (string Package, uint Type, string Format, int Width, int Height, int Mips, uint Color)[] Gallery =
		{
			(Client + "ClientFullBuild0.package", DDS, "DXT1", 256, 256, 1, 0xFF2E6FC0),
			(Client + "ClientFullBuild0.package", DDS, "DXT5", 1024, 1024, 4, 0xFFC03A2E),
			(Client + "ClientFullBuild0.package", DDS, "DXT5", 270, 380, 1, 0xFF7B3FB0),
			(Client + "ClientFullBuild0.package", DDS, "ATI2", 256, 256, 1, 0xFFE08A1E),
			(Client + "ClientFullBuild0.package", DDS, "RGBA", 64, 64, 1, 0xFF1E9E5A),
			(Client + "ClientFullBuild0.package", DDS_SKINTONE, "DXT1", 128, 128, 1, 0xFFD2A27C),
			(Client + "ClientFullBuild0.package", PNG, "PNG", 32, 32, 1, 0xFF1E90FF),
			(Client + "ClientFullBuild0.package", PNG, "PNG", 64, 64, 1, 0xFF20B2AA),
			(Client + "ClientFullBuild0.package", PNG, "PNG", 128, 128, 1, 0xFFFF8C00),
			(Client + "ClientFullBuild0.package", RLE2, "RLE2", 128, 128, 3, 0xFFDC143C),
			(Client + "ClientFullBuild0.package", RLES, "RLES", 256, 256, 3, 0xFF8A2BE2),
			(Client + "ClientFullBuild0.package", 0x3C2A8647, "JPEG", 256, 256, 1, 0xFF6B8E23),
			(Client + "ClientDeltaBuild0.package", DDS, "DXT5", 640, 640, 3, 0xFF008B8B),
			(Client + "ClientDeltaBuild0.package", DDS, "DXT5", 270, 380, 1, 0xFFB8860B),
			(Client + "ClientDeltaBuild0.package", PNG, "PNG", 300, 200, 1, 0xFF4682B4),
			(Client + "ClientDeltaBuild0.package", RLE2, "RLE2", 64, 64, 1, 0xFF2F4F4F),
			(Client + "ClientDeltaBuild6.package", DDS, "DXT1", 64, 64, 1, 0xFF556B2F),
			(Client + "ClientDeltaBuild6.package", PNG, "PNG", 128, 128, 1, 0xFFCD5C5C),
			(Client + "ClientDeltaBuild7.package", DDS, "DXT5", 128, 128, 2, 0xFF483D8B),
			(Client + "ClientDeltaBuild7.package", RLES, "RLES", 128, 128, 1, 0xFF9932CC),
			(Client + "ClientDeltaBuild8.package", DDS, "ATI2", 128, 128, 1, 0xFF3CB371),
			(Client + "ClientDeltaBuild8.package", PNG, "PNG", 64, 64, 1, 0xFFDAA520),
			(Client + "ClientFullBuild6.package", DDS, "DXT1", 512, 512, 1, 0xFF4169E1),
			(Client + "ClientFullBuild6.package", RLE2, "RLE2", 256, 256, 2, 0xFFFF6347),
			(Client + "ClientFullBuild7.package", DDS, "DXT5", 32, 32, 1, 0xFF00CED1),
			(Client + "ClientFullBuild7.package", PNG, "PNG", 256, 128, 1, 0xFFC71585),
			(Client + "ClientFullBuild8.package", DDS, "RGBA", 128, 128, 1, 0xFF808000),
			(Client + "ClientFullBuild8.package", RLES, "RLES", 64, 64, 1, 0xFF800000),
			(Client + "UI.package", PNG, "PNG", 32, 32, 1, 0xFF228B22),
			(Client + "UI.package", PNG, "PNG", 64, 64, 1, 0xFF9400D3),
			(Client + "UI.package", PNG, "PNG", 128, 128, 1, 0xFFFF4500),
			(Client + "UI.package", DDS, "DXT5", 128, 128, 1, 0xFF2E8B57),
			(Client + "UI.package", TGA, "TGA", 64, 64, 1, 0xFF1E90FF),
		};

		/// <summary>
		/// The packs of the pack tuning, in release order. Regions are (name, description,
		/// destination); the base game lists none and has its region descriptions instead.
		/// </summary>
		private static readonly (GamePackID Id, GamePackType Type, string Package, string Store, uint Color, string Name, string NameFr, string Description, string DescriptionFr, (string Name, string Description, bool Destination)[] Regions)[] Packs =
		{
			(GamePackID.Base, GamePackType.BASE, "ClientDeltaBuild0", "the-sims-4", 0xFF2E8B57, "Stand-in Base Game", "Jeu de base de remplacement",
				"The stand-in base game.\\nWritten by GameStandIn.", "Le jeu de base de remplacement.\\nÉcrit par GameStandIn.", new (string, string, bool)[0]),
			(GamePackID.EP01, GamePackType.EXPANSION, "ClientDeltaBuild6", "stand-in-expansion", 0xFF1E6FD0, "Stand-in Expansion", "Extension de remplacement",
				"An expansion with two worlds.", "Une extension avec deux mondes.", new[] { ("Harbour Town", "A town by the sea.", false), ("Island Camp", "A camp to visit.", true) }),
			(GamePackID.SP01, GamePackType.STUFF, "ClientDeltaBuild0", "stand-in-stuff", 0xFFD04E1E, "Stand-in Stuff", "Kit de remplacement",
				"A stuff pack with no world.", "Un kit sans monde.", new (string, string, bool)[0]),
			(GamePackID.GP01, GamePackType.GAME, "ClientDeltaBuild7", "stand-in-game-pack", 0xFF8E44AD, "Stand-in Game Pack", "Pack de jeu de remplacement",
				"A game pack with one destination.", "Un pack de jeu avec une destination.", new[] { ("Forest Retreat", "A retreat in the woods.", true) }),
		};

		/// <summary>The base game's three worlds, from region descriptions.</summary>
		private static readonly (string Name, string Description, bool Destination)[] BaseRegions =
		{
			("Willow Row", "The first stand-in world.", false),
			("Oasis Flats", "The second stand-in world.", false),
			("Market Square", "A stand-in world to visit.", true),
		};

		/// <summary>
		/// Buffs, traits and aspirations, with the folder of their package (the pack is the folder
		/// name; Data/Client is the base game). Kind: B, T or A. Extra is the mood (buffs) or the
		/// trait type (traits).
		/// </summary>
		private static readonly (string Folder, char Kind, string Name, string Title, string TitleFr, string Description, string DescriptionFr, ulong Extra, uint Color)[] Items =
		{
			("Data/Client", 'B', "Buff_StandIn_Happy", "Feeling Good", "Bonne humeur", "{0.SimFirstName} feels {M0.his}{F0.her} best.", "{0.SimFirstName} se sent au mieux.", 1, 0xFFF1C40F),
			("Data/Client", 'B', "Buff_StandIn_Tense", "Deadline", "Échéance", "Work is due soon.", "Le travail est à rendre bientôt.", 2, 0xFFE74C3C),
			("Data/Client", 'T', "trait_StandIn_Cheerful", "Cheerful", "Enjoué", "Cheerful Sims are happier.", "Les Sims enjoués sont plus heureux.", 0, 0xFFF39C12),
			("Data/Client", 'T', "trait_StandIn_Walker", "Brisk Walker", "Marcheur rapide", "Walks faster.", "Marche plus vite.", 2, 0xFF16A085),
			("Data/Client", 'A', "Aspiration_StandIn_Painter", "Painter", "Peintre", "Paint a masterpiece.", "Peindre un chef-d'œuvre.", 0, 0xFF9B59B6),
			("EP01", 'B', "Buff_EP01_Inspired", "Sea Breeze", "Brise marine", "The sea air inspires.", "L'air marin inspire.", 1, 0xFF3498DB),
			("EP01", 'T', "trait_EP01_Explorer", "Explorer", "Explorateur", "Loves new places.", "Aime les nouveaux lieux.", 1, 0xFF2980B9),
			("EP01", 'A', "Aspiration_EP01_Traveller", "Traveller", "Voyageur", "Visit every world.", "Visiter tous les mondes.", 0, 0xFF1ABC9C),
			("Delta/EP01", 'B', "Buff_EP01_Focused", "Focused", "Concentré", "Mind on the task.", "L'esprit à la tâche.", 3, 0xFF34495E),
			("GP01", 'T', "trait_GP01_Camper", "Camper", "Campeur", "Happy in a tent.", "Heureux sous la tente.", 1, 0xFF27AE60),
		};

		#endregion

		private static readonly Dictionary<string, List<(uint Type, uint Group, ulong Instance, byte[] Data)>> packages = new Dictionary<string, List<(uint, uint, ulong, byte[])>>();
		private static readonly Dictionary<string, Dictionary<uint, (string En, string Fr)>> strings = new Dictionary<string, Dictionary<uint, (string, string)>>();

		/// <summary>
		/// Writes the installation: Game/Bin/TS4.exe, Data/Client (client packages, UI, string
		/// tables, pack tuning), Delta/EP01, EP01 and GP01.
		/// </summary>
		public static void WriteInstallation(string installDir)
		{
			packages.Clear();
			strings.Clear();
			foreach (var image in Gallery)
			{
				string label = image.Format + " " + image.Width + "x" + image.Height + "\n" + Path.GetFileNameWithoutExtension(image.Package);
				ulong instance = Id(image.Package + label + image.Type);
				Color color = Color.FromArgb((int)image.Color);
				if (image.Format == "ATI2")
				{
					using (Bitmap picture = Picture(image.Width, image.Height, color, label))
					{
						foreach (bool mask in new[] { false, true })
							using (Bitmap part = Ati2(picture, mask))
								Add(image.Package, image.Type, mask ? 1u : 0u, instance, Encode(s => ImageEncoders.WriteDds(s, part, "ATI2")));
					}
				}
				else
				{
					Add(image.Package, image.Type, 0, instance, ImageBytes(image.Format, image.Width, image.Height, color, label, image.Mips));
				}
			}
			AddPackTuning();
			AddItems();
			foreach (var table in strings)
			{
				Add(table.Key + "/Strings_ENG_US.package", StringTable, StringTableGroup, Id(table.Key) & 0x00FFFFFFFFFFFFFF, StblWriter.Write(table.Value.ToDictionary(k => k.Key, k => k.Value.En)));
				Add(table.Key + "/Strings_FRE_FR.package", StringTable, StringTableGroup, Id(table.Key) & 0x00FFFFFFFFFFFFFF | 0x0700000000000000, StblWriter.Write(table.Value.ToDictionary(k => k.Key, k => k.Value.Fr)));
			}
			foreach (var package in packages)
				WritePackage(Path.Combine(installDir, package.Key), package.Value, Path.GetFileName(package.Key).StartsWith("Client"));
			Directory.CreateDirectory(Path.Combine(installDir, "Game", "Bin"));
			File.WriteAllBytes(Path.Combine(installDir, "Game", "Bin", "TS4.exe"), new byte[0]);
		}

		/// <summary>
		/// Writes the user folder (Documents/Electronic Arts/The Sims 4 or its localised name):
		/// localthumbcache.package with a thumbnail of each thumbnail type and the tray images, and
		/// the empty Mods, Tray and saves folders that the resource search walks.
		/// </summary>
		public static void WriteUserFolder(string userDir)
		{
			var entries = new List<(uint, uint, ulong, byte[])>();
			for (int i = 0; i < ThumbnailTypes.Length; i++)
			{
				int size = i % 3 == 0 ? 256 : i % 3 == 1 ? 128 : 116;
				string label = "JPEG " + size + "\n" + "0x" + ThumbnailTypes[i].ToString("X8");
				entries.Add((ThumbnailTypes[i], 0, Id(label), ImageBytes("JPEG", size, size, Hue(i * 33), label, 1)));
			}
			uint[] trayTypes = { BPI, HHI, RMI, SGI };
			for (int i = 0; i < trayTypes.Length; i++)
			{
				string label = "Tray\n" + "0x" + trayTypes[i].ToString("X8");
				entries.Add((trayTypes[i], 0, Id(label), ImageBytes("TRAY", 256, 192, Hue(i * 90 + 45), label, 1)));
			}
			WritePackage(Path.Combine(userDir, "localthumbcache.package"), entries, false);
			foreach (var folder in new[] { GameUserFolderName.Mods, GameUserFolderName.Tray, GameUserFolderName.saves })
				Directory.CreateDirectory(Path.Combine(userDir, folder.ToString()));
		}

		/// <summary>
		/// The user folder the game uses for the locale: Documents/Electronic Arts/&lt;name&gt;.
		/// Documents is the folder GameEnvironment gives, else the user's personal folder.
		/// </summary>
		public static string GetUserFolder(string locale)
		{
			string documents = Sims4.GameEnvironment.GetDocumentsFolder();
			if (string.IsNullOrEmpty(documents))
				documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			return Path.Combine(documents, "Electronic Arts", GameInfoBasic.GetUserFolderName(locale));
		}

		/// <summary>
		/// Registers the installation as the game's installer does: the values Install Dir and
		/// Locale under HKLM\SOFTWARE\Maxis\The Sims 4, in the registry view GameInfoBasic reads
		/// (Mono keeps this registry in /etc/mono/registry).
		/// </summary>
		public static void Register(string installDir, string locale)
		{
			using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
			using (RegistryKey key = root.CreateSubKey("SOFTWARE\\Maxis\\" + GameInfoBasic.ProductBaseName))
			{
				key.SetValue(GameInfoBasic.CommonPropertyNames.InstallDir, installDir);
				key.SetValue(GameInfoBasic.CommonPropertyNames.Locale, locale);
			}
		}

		#region Tuning

		/// <summary>
		/// The pack tuning (SimData 0x78E209CFD4410E5E in group 0x006CA304 of ClientDeltaBuild0), the
		/// packs' icons in their client package, their worlds' layers, and the base game's region
		/// descriptions.
		/// </summary>
		private static void AddPackTuning()
		{
			var regionSchema = new SimSchema("TunablePackRegionTuple", ("region_name", DataType.LocalizationKey), ("region_description", DataType.LocalizationKey),
				("overlay_layer", DataType.ResourceKey), ("parallax_layers", DataType.Vector), ("is_destination_region", DataType.Boolean));
			var dataSchema = new SimSchema("TunablePackDataTuple", ("icon_32", DataType.ResourceKey), ("icon_64", DataType.ResourceKey), ("icon_128", DataType.ResourceKey),
				("icon_unowned", DataType.ResourceKey), ("filter_name", DataType.LocalizationKey), ("credits_title", DataType.LocalizationKey),
				("short_description", DataType.LocalizationKey), ("webstore_id", DataType.String8), ("pack_type", DataType.UInt32), ("region_list", DataType.Vector));
			var tupleSchema = new SimSchema("PackSpecificDataTuple", ("packId", DataType.Int32), ("packData", DataType.Object));
			var rootSchema = new SimSchema("PackTuning", ("PACK_SPECIFIC_DATA", DataType.Vector), ("PACK_RELEASE_ORDER", DataType.Vector));

			var sky = AddLayer(Client + "ClientDeltaBuild0.package", "Sky", g => Sky(g, 512, 256));
			var overlay = AddLayer(Client + "ClientDeltaBuild0.package", "Overlay", Overlay);
			var tuples = new List<SimObject>();
			foreach (var pack in Packs)
			{
				string code = pack.Id == GamePackID.Base ? "Base" : pack.Id.ToString();
				string package = Client + pack.Package + ".package";
				var icons = new[] { 32, 64, 128, 64 }.Select((size, i) => Add(package, DDS, 0, Id(code + " icon " + i),
					ImageBytes("DXT5", size, size, i == 3 ? Color.Gray : Color.FromArgb((int)pack.Color), size < 64 ? code : code + "\n" + (i == 3 ? "unowned" : size.ToString()), 1))).ToArray();
				var regions = new List<object>();
				foreach (var region in pack.Regions)
				{
					var layers = WorldLayers(package, region.Name, pack.Color);
					regions.Add(new SimObject(regionSchema, Text(code + "_" + region.Name, region.Name, region.Name), Text(code + "_" + region.Name + "_Desc", region.Description, region.Description),
						overlay, new SimVector(DataType.ResourceKey, sky, layers[0], layers[1]), region.Destination));
				}
				tuples.Add(new SimObject(tupleSchema, (int)pack.Id, new SimObject(dataSchema, icons[0], icons[1], icons[2], icons[3],
					Text(code + "_Name", pack.Name, pack.NameFr), Text(code + "_Title", "The Stand-in Game: " + pack.Name, "Le jeu de remplacement : " + pack.NameFr),
					Text(code + "_Description", pack.Description, pack.DescriptionFr), pack.Store, (uint)pack.Type, new SimVector(DataType.Object, regions.ToArray()))));
			}
			for (int i = 0; i < BaseRegions.Length; i++)
			{
				var region = BaseRegions[i];
				var layers = WorldLayers(Client + "ClientDeltaBuild0.package", region.Name, 0xFF2E8B57);
				Add(Client + "ClientDeltaBuild0.package", RegionDescription, 0, BaseRegionInstances[i], RegionDescriptionBytes(
					Text("Base_" + region.Name, region.Name, region.Name), Text("Base_" + region.Name + "_Desc", region.Description, region.Description),
					region.Destination, new[] { sky.Instance, layers[0].Instance, layers[1].Instance, 0UL, 0UL }, overlay.Instance));
			}
			var writer = new SimDataWriter();
			writer.AddTable("pack_tuning", new SimObject(rootSchema, new SimVector(DataType.Object, tuples.ToArray()),
				new SimVector(DataType.Int64, Packs.Select(k => (object)(long)k.Id).ToArray())));
			Add(Client + "ClientDeltaBuild0.package", SimData, PackTuningGroup, PackTuningInstance, writer.ToArray());
		}

		/// <summary>
		/// Buff, trait and aspiration tuning (SimData in their groups, one table each) with their
		/// icons in the same package, in the formats the icon extractor reads.
		/// </summary>
		private static void AddItems()
		{
			var buff = new SimSchema("Buff", ("icon", DataType.ResourceKey), ("icon_highlight", DataType.ResourceKey), ("buff_name", DataType.LocalizationKey),
				("buff_description", DataType.LocalizationKey), ("timeout_string", DataType.LocalizationKey), ("mood_type", DataType.TableSetReference),
				("mood_weight", DataType.UInt32), ("ui_sort_order", DataType.Int32));
			var trait = new SimSchema("Trait", ("icon", DataType.ResourceKey), ("cas_selected_icon", DataType.ResourceKey), ("display_name", DataType.LocalizationKey),
				("trait_description", DataType.LocalizationKey), ("trait_type", DataType.UInt64));
			var aspiration = new SimSchema("Aspiration", ("icon", DataType.ResourceKey), ("icon_high_res", DataType.ResourceKey), ("display_text", DataType.LocalizationKey),
				("description_text", DataType.LocalizationKey), ("is_hidden_unlockable", DataType.Boolean));
			string[] moods = { "Fine", "Happy", "Tense", "Focused" };
			foreach (var item in Items)
			{
				string package = item.Folder + (item.Folder.StartsWith("Delta") ? "/ClientDeltaBuild0.package" : "/ClientFullBuild0.package");
				Color color = Color.FromArgb((int)item.Color);
				var title = Text(item.Name, item.Title, item.TitleFr, item.Folder);
				var description = Text(item.Name + "_Desc", item.Description, item.DescriptionFr, item.Folder);
				SimObject row;
				uint group;
				switch (item.Kind)
				{
					case 'B':
						group = BuffGroup;
						row = new SimObject(buff, Add(package, PNG, 0, Id(item.Name + " icon"), ImageBytes("PNG", 64, 64, color, item.Title, 1)),
							Add(package, DDS, 0, Id(item.Name + " highlight"), ImageBytes("DXT5", 64, 64, Color.DimGray, item.Title, 1)), title, description,
							Text(item.Name + "_Timeout", "Lasts 4 hours", "Dure 4 heures", item.Folder), Id("Mood_" + moods[item.Extra]), 2u + (uint)item.Extra, 0);
						break;
					case 'T':
						group = TraitGroup;
						row = new SimObject(trait, Add(package, DDS, 0, Id(item.Name + " icon"), ImageBytes("DXT5", 128, 128, color, item.Title, 1)),
							Add(package, PNG, 0, Id(item.Name + " selected"), ImageBytes("PNG", 128, 128, Color.DimGray, item.Title, 1)), title, description, item.Extra);
						break;
					default:
						group = AspirationGroup;
						row = new SimObject(aspiration, Add(package, RLE2, 0, Id(item.Name + " icon"), ImageBytes("RLE2", 64, 64, color, item.Title, 1)),
							Add(package, PNG, 0, Id(item.Name + " large"), ImageBytes("PNG", 128, 128, color, item.Title, 1)), title, description, false);
						break;
				}
				var writer = new SimDataWriter();
				writer.AddTable(item.Name, row);
				Add(package, SimData, group, Id(item.Name), writer.ToArray());
			}
		}

		/// <summary>
		/// A region description of version 11, as RegionDescription.Load reads it.
		/// </summary>
		private static byte[] RegionDescriptionBytes(LocalizationKey name, LocalizationKey description, bool destination, ulong[] parallaxLayers, ulong overlay)
		{
			return Encode(s =>
			{
				var w = new BinaryWriter(s);
				w.Write(11u);
				w.Write(name.Key);
				w.Write(description.Key);
				w.Write(destination ? 0u : 20000u); // price
				w.Write(0u); // category
				w.Write(0UL); // region image
				w.Write(0UL); // ambience
				w.Write(-30f); // camera pitch, yaw, width
				w.Write(45f);
				w.Write(100f);
				w.Write((byte)12); // time of day
				w.Write((byte)0);
				w.Write(0UL); // thumbnail
				w.Write(0UL); // map background
				w.Write(0f); // light rotation
				w.Write(destination);
				w.Write(true); // player facing
				foreach (ulong layer in parallaxLayers)
					w.Write(layer);
				w.Write(overlay);
				w.Write(0UL); // scalable UI
				w.Write((byte)0);
				w.Flush();
			});
		}

		#endregion

		#region Pictures

		/// <summary>
		/// A picture: a disc in the colour on a transparent ground (or the colour filling an opaque
		/// square, for opaque formats), with the text written over it.
		/// </summary>
		public static Bitmap Picture(int width, int height, Color color, string text, bool opaque = false)
		{
			return Draw(width, height, g =>
			{
				using (var brush = new LinearGradientBrush(new Rectangle(0, 0, width, height), Mix(color, Color.White, 0.35), Mix(color, Color.Black, 0.35), 45f))
				{
					if (opaque)
						g.FillRectangle(brush, 0, 0, width, height);
					else
						g.FillEllipse(brush, 1, 1, width - 2, height - 2);
				}
				using (var pen = new Pen(Color.White, Math.Max(1, Math.Min(width, height) / 32)))
					g.DrawEllipse(pen, width / 6f, height / 6f, width * 2 / 3f, height * 2 / 3f);
				WriteText(g, text, new RectangleF(0, 0, width, height), Color.White);
			});
		}

		/// <summary>The encoded image of a picture, in a format named as in <see cref="Gallery"/>.</summary>
		public static byte[] ImageBytes(string format, int width, int height, Color color, string text, int mips)
		{
			bool opaque = format == "DXT1";
			using (Bitmap picture = Picture(width, height, color, text, opaque))
			{
				switch (format)
				{
					case "PNG": return Encode(s => picture.Save(s, ImageFormat.Png));
					case "JPEG": return Encode(s => ImageEncoders.WriteJpegWithAlpha(s, picture));
					case "TRAY": return Encode(s => ImageEncoders.WriteTrayImage(s, picture));
					case "RLE2": return Encode(s => ImageEncoders.WriteRle(s, picture, mips));
					case "RLES": return Encode(s => ImageEncoders.WriteRle(s, picture, mips, true));
					case "TGA": return Encode(s => WriteTga(s, picture));
					default: return Encode(s => ImageEncoders.WriteDds(s, picture, format == "RGBA" ? null : format, mips));
				}
			}
		}

		/// <summary>
		/// One half of an ATI2 texture: the image holds the luminance in red and the alpha in green;
		/// the mask, at half size, the two colour differences that the program adds back.
		/// </summary>
		private static Bitmap Ati2(Bitmap picture, bool mask)
		{
			var result = new Bitmap(mask ? picture.Width / 2 : picture.Width, mask ? picture.Height / 2 : picture.Height, PixelFormat.Format32bppArgb);
			for (int y = 0; y < result.Height; y++)
				for (int x = 0; x < result.Width; x++)
				{
					Color c = mask ? picture.GetPixel(x * 2, y * 2) : picture.GetPixel(x, y);
					int luminance = (c.R + 2 * c.G + c.B) / 4;
					result.SetPixel(x, y, mask ? Color.FromArgb(255, Clamp(c.G - luminance + 128), Clamp((c.R - c.B) / 2 + 128), 0) : Color.FromArgb(255, luminance, c.A, 0));
				}
			return result;
		}

		/// <summary>
		/// The two layers drawn for one world (hills and its town with the name), added once to
		/// the package as DXT5.
		/// </summary>
		private static ResourceKeyInstanceFirst[] WorldLayers(string package, string name, uint color)
		{
			return new[]
			{
				AddLayer(package, name + " hills", g =>
				{
					using (var brush = new SolidBrush(Color.FromArgb((int)color)))
						g.FillEllipse(brush, -128, 150, 768, 250);
				}),
				AddLayer(package, name + " town", g =>
				{
					for (int i = 0; i < 6; i++)
					{
						g.FillRectangle(Brushes.Beige, 60 + i * 70, 190 - i % 3 * 12, 40, 60 + i % 3 * 12);
						g.FillPolygon(Brushes.Firebrick, new[] { new PointF(55 + i * 70, 190 - i % 3 * 12), new PointF(80 + i * 70, 165 - i % 3 * 12), new PointF(105 + i * 70, 190 - i % 3 * 12) });
					}
					WriteText(g, name, new RectangleF(0, 10, 512, 80), Color.Black);
				}),
			};
		}

		private static ResourceKeyInstanceFirst AddLayer(string package, string name, Action<Graphics> paint)
		{
			var key = new ResourceKeyInstanceFirst(Id("layer " + name), DDS, 0);
			if (!packages.TryGetValue(package, out var entries) || !entries.Any(k => k.Instance == key.Instance))
			{
				bool sheet = name == "Overlay";
				using (Bitmap layer = Draw(512, sheet ? 512 : 256, paint))
					Add(package, DDS, 0, key.Instance, Encode(s => ImageEncoders.WriteDds(s, layer, name == "Sky" ? "DXT1" : "DXT5")));
			}
			return key;
		}

		private static void Sky(Graphics g, int width, int height)
		{
			using (var brush = new LinearGradientBrush(new Rectangle(0, 0, width, height), Color.SkyBlue, Color.LightYellow, 90f))
				g.FillRectangle(brush, 0, 0, width, height);
			g.FillEllipse(Brushes.Gold, width - 110, 20, 70, 70);
		}

		/// <summary>An 8x8 sheet of 64x64 frames: a bird that flies across and back.</summary>
		private static void Overlay(Graphics g)
		{
			for (int frame = 0; frame < 64; frame++)
			{
				float x = frame % 8 * 64 + 8 + (frame < 32 ? frame : 63 - frame) * 1.4f, y = frame / 8 * 64 + 20 + (frame % 4 == 0 ? 0 : 4);
				using (var pen = new Pen(Color.Black, 3))
					g.DrawLines(pen, new[] { new PointF(x, y), new PointF(x + 6, y + (frame % 2 == 0 ? 6 : -2)), new PointF(x + 12, y) });
			}
		}

		private static Bitmap Draw(int width, int height, Action<Graphics> paint)
		{
			var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.TextRenderingHint = TextRenderingHint.AntiAlias;
				paint(g);
			}
			return bitmap;
		}

		/// <summary>Writes the text centred in the box, in the largest size that fits, with a shadow.</summary>
		private static void WriteText(Graphics g, string text, RectangleF box, Color color)
		{
			using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
			{
				for (float size = box.Height / 3; ; size *= 0.85f)
				{
					using (var font = new Font(FontFamily.GenericSansSerif, size, FontStyle.Bold, GraphicsUnit.Pixel))
					{
						SizeF measured = g.MeasureString(text, font);
						if (size > 6 && (measured.Width > box.Width * 0.9f || measured.Height > box.Height * 0.8f))
							continue;
						using (var shadow = new SolidBrush(Color.FromArgb(160, color.GetBrightness() > 0.5f ? Color.Black : Color.White)))
							g.DrawString(text, font, shadow, new RectangleF(box.X + 1, box.Y + 1, box.Width, box.Height), format);
						using (var brush = new SolidBrush(color))
							g.DrawString(text, font, brush, box, format);
						return;
					}
				}
			}
		}

		/// <summary>An uncompressed 32-bit TGA, top-left origin.</summary>
		private static void WriteTga(Stream stream, Bitmap picture)
		{
			var w = new BinaryWriter(stream);
			w.Write(new byte[] { 0, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
			w.Write((ushort)picture.Width);
			w.Write((ushort)picture.Height);
			w.Write((byte)32);
			w.Write((byte)0x28);
			for (int y = 0; y < picture.Height; y++)
				for (int x = 0; x < picture.Width; x++)
					w.Write(picture.GetPixel(x, y).ToArgb());
			w.Flush();
		}

		#endregion

		#region Helpers

		private static ResourceKeyInstanceFirst Add(string package, uint type, uint group, ulong instance, byte[] data)
		{
			if (!packages.TryGetValue(package, out var entries))
				packages[package] = entries = new List<(uint, uint, ulong, byte[])>();
			entries.Add((type, group, instance, data));
			return new ResourceKeyInstanceFirst(instance, type, group);
		}

		/// <summary>Adds an English and a French text to the string tables of the folder.</summary>
		private static LocalizationKey Text(string id, string english, string french, string folder = "Data/Client")
		{
			uint key = FNV32.Create().ToUInt32(id);
			if (!strings.TryGetValue(folder, out var table))
				strings[folder] = table = new Dictionary<uint, (string, string)>();
			table[key] = (english, french);
			return new LocalizationKey(key);
		}

		private static void WritePackage(string path, List<(uint Type, uint Group, ulong Instance, byte[] Data)> entries, bool zlib)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (var file = File.Create(path))
			using (var writer = new PackageWriter(file, entries.Count, CompressionLib.None))
			{
				writer.BeginWrite();
				foreach (var entry in entries)
					WriteEntry(writer, entry.Type, entry.Group, entry.Instance, entry.Data, zlib);
				writer.EndWrite();
			}
		}

		/// <summary>
		/// Adds a resource from its uncompressed bytes, ZLIB-compressed when asked and when that is
		/// smaller, as the game's Client packages store theirs.
		/// </summary>
		public static void WriteEntry(PackageWriter writer, uint type, uint group, ulong instance, byte[] data, bool zlib)
		{
			var entry = new Package.IndexEntry
			{
				mType = type,
				mGroup = group,
				mInstanceEx = (uint)(instance >> 32),
				mInstance = (uint)instance,
				mnSizeDecompressed = (uint)data.Length,
				mnCompressionType = Package.CompressionType.Uncompressed,
				mnCommitted = 1,
				mbExtendedCompressionType = 1
			};
			if (zlib)
			{
				var compressed = ImageEncoders.Zlib(data);
				if (compressed.Length < data.Length)
				{
					data = compressed;
					entry.mnCompressionType = Package.CompressionType.ZLIB;
				}
			}
			writer.WriteEntryRaw(entry, new MemoryStream(data, false));
		}

		private static byte[] Encode(Action<Stream> write)
		{
			var stream = new MemoryStream();
			write(stream);
			return stream.ToArray();
		}

		private static ulong Id(string name)
		{
			return FNV64.Create().ToUInt64(name);
		}

		private static Color Hue(int degrees)
		{
			double h = degrees % 360 / 60.0, x = 1 - Math.Abs(h % 2 - 1);
			double[] rgb = h < 1 ? new[] { 1, x, 0 } : h < 2 ? new[] { x, 1, 0 } : h < 3 ? new[] { 0, 1, x } : h < 4 ? new[] { 0, x, 1 } : h < 5 ? new[] { x, 0, 1 } : new[] { 1, 0, x };
			return Color.FromArgb((int)(rgb[0] * 200) + 30, (int)(rgb[1] * 200) + 30, (int)(rgb[2] * 200) + 30);
		}

		private static Color Mix(Color color, Color with, double amount)
		{
			return Color.FromArgb(color.A, (int)(color.R + (with.R - color.R) * amount), (int)(color.G + (with.G - color.G) * amount), (int)(color.B + (with.B - color.B) * amount));
		}

		private static int Clamp(int value)
		{
			return Math.Max(0, Math.Min(255, value));
		}

		#endregion
	}
}
