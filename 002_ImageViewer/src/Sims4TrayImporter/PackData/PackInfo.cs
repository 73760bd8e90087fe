/*
 * Describes one game pack (id, type, localization keys and the strings resolved from them, store
 * id, icons, regions, release order) and keeps a static list of all packs. The first GetPackInfo
 * or GetPackInfos call builds that list through PackReader and registers the packs' short names
 * with Pack.Update. Later calls reuse the list and first have UpdateLocale fill titles, filter
 * names, descriptions and region texts for the requested locale. Locale -1 means the current UI
 * culture, with the game's configured locale as the fallback. PackInfoComparer orders packs by
 * ReleaseOrder for CompareTo and List.Sort, and SortPacks gives a LINQ ordering.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Sims4.Common;
using Sims4.Common.Enums;
using Sims4.GameData;
using Sims4.GameData.Component;
using Sims4.GameData.Resources;
using Sims4.GameSetup;
using Sims4.Localization;

namespace Sims4TrayImporter.PackData
{
	[DebuggerDisplay("PackId = {PackId} ({PackName}), PackType = {PackType}, WebStoreId = {WebStoreId}")]
	public class PackInfo : IComparable<PackInfo>
	{
		/// <summary>
		/// Built once by GetPackInfosInternal and shared by every caller; a failed load leaves an
		/// empty list rather than null, so the load is not retried.
		/// </summary>
		private static List<PackInfo> _packInfos;

		/// <summary>
		/// -1 is the sentinel for no explicit locale; UpdateLocale resolves it to a real code.
		/// </summary>
		private LocaleCode _locale = unchecked((LocaleCode)(-1));
		private GamePackID packId;
		internal string packName;

		private LocaleCode Locale { get => _locale; set { _locale = value; } }

		public bool IsExtra { get; set; }

		public GamePackID PackId
		{
			get
			{
				return packId;
			}
			set
			{
				// Assigning the current id again does nothing, except for Base. The name falls
				// back to the enum text only while no name is set, so a name read from data is
				// kept.
				if (value != this.packId || value == GamePackID.Base)
				{
					packId = value;
					if (packName == null)
						packName = value.ToString();
				}
			}
		}

		public string PackName
		{
			get
			{
				return packName;
			}
			set
			{
				if (value != packName)
				{
					// A null or empty name is replaced by the id's enum text, so PackName stays
					// non-empty.
					if (value == null || value == String.Empty)
						packName = PackId.ToString();
					else
						packName = value;
				}
			}
		}

		public uint FilterNameLocKey { get; set; }

		public string FilterName { get; set; }

		public uint CreditTitleLocKey { get; set; }

		public string CreditTitle { get; set; }

		public uint ShortDescriptionLocKey { get; set; }

		public string ShortDescription { get; set; }

		public GamePackType PackType { get; set; }

		public string WebStoreId { get; set; }

		public string FullWebStoreId
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(WebStoreId))
					return "https://thesims.com/store/" + WebStoreId;
				return null;
			}
		}

		public PackInfoIcon[] Icons { get; set; }

		public int ReleaseOrder { get; set; }

		public List<RegionInfo> RegionList { get; set; }

		public override string ToString()
		{
			// A blank CreditTitle falls back to FilterName; if that is null too, the result is
			// just the id followed by a space.
			return PackId + " " + (string.IsNullOrWhiteSpace(CreditTitle) ? FilterName : (CreditTitle ?? FilterName ?? ""));
		}

		public override bool Equals(object obj)
		{
			// Only identifying fields are compared; localized strings, icons, regions and release
			// order are ignored.
			if(obj is PackInfo other)
				return packId == other.packId
					&& PackType == other.PackType
					&& PackName == other.PackName
					&& CreditTitleLocKey == other.CreditTitleLocKey
					&& FilterNameLocKey == other.FilterNameLocKey
					&& WebStoreId == other.WebStoreId;
			return false;
		}

		public override int GetHashCode()
		{
			// Uses only fields that Equals also compares, so equal packs hash alike.
			return unchecked((int)(CreditTitleLocKey ^ FilterNameLocKey ^ (uint)packId ^ (uint)PackType) ^ (PackName ?? "").GetHashCode());
		}

		public int CompareTo(PackInfo other)
		{
			return PackInfoComparer.Default.Compare(this, other);
		}

		public static PackInfo GetPackInfo(GamePackID packId)
		{
			return GetPackInfo(unchecked((LocaleCode)(-1)), packId);
		}

		public static PackInfo[] GetPackInfos()
		{
			return GetPackInfos(unchecked((LocaleCode)(-1)));
		}

		public static PackInfo GetPackInfo(LocaleCode locale, GamePackID packId)
		{
			// Lazily loads on the first call; after that the cached list is reused, and every
			// pack's strings are localized before the search.
			if (_packInfos == null)
				GetPackInfosInternal();

			if (_packInfos != null)
			{
				UpdateLocale(locale, _packInfos);
				// Linear search that returns the first match; several extra entries share id -1,
				// so a lookup of -1 returns whichever of them comes first in the list.
				for (int i = 0, count = _packInfos.Count; i < count; i++)
				{
					if (_packInfos[i].packId == packId)
						return _packInfos[i];
				}
			}

			return null;
		}

		public static PackInfo[] GetPackInfos(LocaleCode locale)
		{
			if (_packInfos == null)
				GetPackInfosInternal();

			if (_packInfos != null)
			{
				UpdateLocale(locale, _packInfos);
				// The array is new, but its elements are the shared cached objects, so changes
				// made through it are seen by all callers.
				return _packInfos.ToArray();
			}

			return new PackInfo[0];
		}

		private static void UpdateLocale(LocaleCode locale, IEnumerable<PackInfo> packInfos)
		{
			if (packInfos == null)
				return;

			LocaleCode code = default(LocaleCode);
			// The UI culture name is tried first, and the game's configured locale is the fallback
			// when no code matches that name.
			if ((int)locale == (-1))
			{
				if (!LocaleInfo.TryGetCode(System.Globalization.CultureInfo.CurrentUICulture.Name, out code))
					code = LocaleInfo.GetCode(GameInfoBasic.Default.Locale);
				locale = code;
			}

			foreach (PackInfo packInfo in packInfos)
			{
				// A failure on one pack is swallowed so the remaining packs still get their
				// strings.
				try
				{
					if (locale != packInfo.Locale)
					{
						packInfo.CreditTitle = GetLocalizedString(locale, packInfo.CreditTitleLocKey);
						packInfo.FilterName = GetLocalizedString(locale, packInfo.FilterNameLocKey);
						packInfo.ShortDescription = GetLocalizedString(locale, packInfo.ShortDescriptionLocKey);

						if (packInfo.RegionList != null)
						{
							foreach (var region in packInfo.RegionList)
							{
								region.Name = GetLocalizedString(locale, region.NameLocKey);
								region.Description = GetLocalizedString(locale, region.DescriptionLocKey);
							}
						}
					}
				}
				catch { }
			}
		}

		private static string GetLocalizedString(LocaleCode locale, uint key, string defaulValue = null)
		{
			// Key 0 means no string, so the default (null unless given) is returned without a
			// lookup.
			if (key == 0)
				return defaulValue;

			string returnValue = Sims4.GameData.PackageHelper.LocaleStringFinder3.GetString(locale, key, false);
			// Escaped \n sequences in the stored text become real line breaks.
			returnValue = returnValue?.Replace("\\n", "\n");

			return returnValue;
		}

		private static string[] ppFiles;
		private static string[] GetCommonStringPPFiles()
		{
			// Computed once and cached. Names match Strings_ followed by three and then two
			// characters, searched in Data\Client, Delta and every top-level folder with a
			// four-character name whose second character is P.
			if (ppFiles == null)
			{
				string baseDirectory = GameInfoBasic.Default.InstallDir;

				IEnumerable<string> clientFiles = Directory.EnumerateFiles(Path.Combine(baseDirectory, @"Data\Client"), @"Strings_???_??.package");
				IEnumerable<string> deltaFiles = Directory.EnumerateFiles(Path.Combine(baseDirectory, @"Delta"), @"Strings_???_??.package");
				IEnumerable<string> expPackFiles = Directory.EnumerateDirectories(baseDirectory, "?P??").SelectMany(dir => Directory.EnumerateFiles(dir, @"Strings_???_??.package"));

				ppFiles = clientFiles.Concat(deltaFiles).Concat(expPackFiles).ToArray();
			}
			return ppFiles;
		}

		private static void GetPackInfosInternal()
		{
			try
			{
				_packInfos = new PackReader().PackInfos;

				if (_packInfos != null && _packInfos.Count > 0)
				{
					// Only packs with an id above zero and a four-character short name, as
					// SetPackIdNames produces (e.g. EP01), are registered; a name such as EP100
					// has five characters and is skipped.
					Sims4.Common.Pack.Update(_packInfos.Where(k => (int)k.PackId > 0 && k.packName != null && k.packName.Length == 0x04).Select(k => new GamePackIDEx()
					{
						Name = k.packName,
						Value = k.PackId,
						Order = k.ReleaseOrder
					}));
				}
			}
			catch { }

			if (_packInfos == null)
				_packInfos = new List<PackInfo>();
		}

		public static IEnumerable<PackInfo> SortPacks(IEnumerable<PackInfo> packList, bool groupByType = true)
		{
			// The second OrderBy becomes the primary key, and because it is stable, release order
			// is kept inside each type group.
			IOrderedEnumerable<PackInfo> orderedList = packList.OrderBy(k => k.ReleaseOrder);
			if (groupByType)
				orderedList = orderedList.OrderBy(k =>
				{
					int type = (int)k.PackType;
					// Types 1–4 move to 11–14 so they follow 0 and 5–10; -1 becomes uint.MaxValue
					// and sorts last. E.g. types 0, 2, 5, -1 get keys 0, 12, 5, 4294967295, giving
					// the order 0, 5, 2, -1.
					if (type > 0 && type < 5)
						return (uint)(type + 10);
					if (type == -1)
						return (uint)(type);
					return (uint)type;
				});
			return orderedList;
		}
	}

	/// <summary>
	/// The name and key come from tuning data; Size and Image can be set later, as ExtractImages
	/// does for Image.
	/// </summary>
	public sealed class PackInfoIcon
	{
		public PackInfoIcon(string name, ResourceKey imageKey)
		{
			Name = name;
			ImageKey = imageKey;
		}

		public PackInfoIcon(string name, ResourceKey imageKey, System.Drawing.Size size)
		{
			Name = name;
			ImageKey = imageKey;
			Size = size;
		}

		public PackInfoIcon(string name, ResourceKey imageKey, System.Drawing.Size size, Image image)
		{
			Name = name;
			ImageKey = imageKey;
			Size = size;
			Image = image;
		}

		public string Name { get; }
		public ResourceKey ImageKey { get; }
		public System.Drawing.Size Size { get; set; }
		public Image Image { get; set; }
	}

	/// <summary>
	/// PackReader reads the *LocKey values, and PackInfo.UpdateLocale fills Name and Description
	/// from them.
	/// </summary>
	public sealed class RegionInfo
	{
		public uint NameLocKey { get; set; }

		public string Name { get; set; }

		public ResourceKey OverlayLayerKey { get; set; }

		public Image OverlayLayer { get; set; }

		public uint DescriptionLocKey { get; set; }

		public string Description { get; set; }

		public bool IsDestination { get; set; }

		public ResourceKey[] ParallaxLayerKeys { get; set; }

		public Image[] ParallaxLayers { get; set; }
	}

	public sealed class PackInfoComparer : IComparer<PackInfo>
	{
		static PackInfoComparer()
		{
			Default = new PackInfoComparer();
		}

		public static PackInfoComparer Default { get; }

		public int Compare(PackInfo x, PackInfo y)
		{
			// A null pack counts as -1, the same as a pack missing from the release order.
			int xa = x == null ? -1 : x.ReleaseOrder, ya = y == null ? -1 : y.ReleaseOrder;

			// Handle negative values
			if (xa < 0 && xa != -1)
				xa -= xa * 2;
			if (ya < 0 && ya != -1)
				ya -= ya * 2;

			// Negatives other than -1 were negated above, positives move up by 0x1000, -1 becomes
			// 0x4000 and 0 stays first. E.g. release 5 → 4101, extra -100 → 100 → 4196, NOTDEFINED
			// 4096 → 8192, unplaced -1 → 16384.
			if (xa > 0)
				xa += 0x1000;
			else if (xa < 0)
				xa = 0x4000;

			if (ya > 0)
				ya += 0x1000;
			else if (ya < 0)
				ya = 0x4000;

			return xa.CompareTo(ya);
		}
	}
}
