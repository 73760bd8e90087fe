/*
 * Locates a Sims 4 product installation through values under HKLM\SOFTWARE\Maxis\<product name>
 * and derives game paths from them. Registry values are read lazily into a per-instance,
 * case-insensitive cache that PropertyCollection, ReadValue and ReadValues share, and
 * SetValueOverride, Update and Reset change that cache. The install directory and locale together
 * give the strings-package path. Install validation checks for known package files. The locale
 * also selects the localized user folder under Documents\Electronic Arts. Registry base keys are
 * opened once and kept in a static array that every instance shares until Dispose closes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Sims4.Localization;

namespace Sims4.GameSetup
{
	public sealed class GameInfoBasic : IDisposable
	{
		/// <summary>
		/// Throws for property names outside the supported set: the enum overload raises
		/// ArgumentException and the string overload raises a plain Exception.
		/// </summary>
		private static class ThrowHelper
		{
			public static void ThrowInvalidKey(string paramName, CommonPropertyName key)
			{
				throw new ArgumentException($"Unknown Property Name. '{key}' is not supported!");
			}

			public static void ThrowInvalidKey(string paramName, string key)
			{
				throw new Exception($"Unknown Property Name. '{key ?? ""}' is not supported!");
			}
		}

		/// <summary>
		/// Read-only view over the owner's property cache that fetches a name from the registry on
		/// first lookup; both indexers give null when the value is absent or was not stored as a
		/// string.
		/// </summary>
		public sealed class PropertyCollection : IEnumerable<KeyValuePair<string, string>>, IEnumerable
		{
			private GameInfoBasic owner;

			public string this[CommonPropertyName key]
			{
				get
				{
					TryGetValue(key, out var value);
					return value;
				}
			}

			public string this[string key]
			{
				get
				{
					TryGetValue(key, out var value);
					return value;
				}
			}

			internal PropertyCollection(GameInfoBasic owner)
			{
				this.owner = owner ?? throw new ArgumentNullException("owner");
			}

			/// <summary>
			/// The range check rejects Invalid and any undefined value before the name lookup,
			/// while aliases pass because they share values with InstallDir and Locale. The string
			/// overload already tries one read, so the ReadValue here only reaches the registry
			/// again if the name is still absent from the cache.
			/// </summary>
			public bool ContainsKey(CommonPropertyName key)
			{
				if (key < CommonPropertyName.DisplayName || key > CommonPropertyName.ProductGUID)
				{
					return false;
				}
				if (ContainsKey(CommonPropertyNames.GetName(key)))
				{
					return true;
				}
				owner.ReadValue(key);
				return ContainsKey(CommonPropertyNames.GetName(key));
			}

			/// <summary>
			/// A name cached with a null value counts as absent, but ReadValue does not reread a
			/// name that is already cached, so it stays absent until Update or Reset.
			/// </summary>
			public bool ContainsKey(string key)
			{
				owner.EnsurePropertyCache();
				if (owner._propertyCache.ContainsKey(key) && owner._propertyCache[key] != null)
				{
					return true;
				}
				owner.ReadValue(key);
				return owner._propertyCache.ContainsKey(key) && owner._propertyCache[key] != null;
			}

			/// <summary>
			/// Uses the same range check and double lookup as ContainsKey; value is null whenever
			/// false is returned.
			/// </summary>
			public bool TryGetValue(CommonPropertyName key, out string value)
			{
				if (key < CommonPropertyName.DisplayName || key > CommonPropertyName.ProductGUID)
				{
					value = null;
					return false;
				}
				if (TryGetValue(CommonPropertyNames.GetName(key), out value))
				{
					return true;
				}
				owner.ReadValue(key);
				return TryGetValue(CommonPropertyNames.GetName(key), out value);
			}

			/// <summary>
			/// Returns true only for a non-null cached value, reading the registry once when the
			/// name is not cached yet.
			/// </summary>
			public bool TryGetValue(string key, out string value)
			{
				owner.EnsurePropertyCache();
				if (owner._propertyCache.TryGetValue(key, out value) && value != null)
				{
					return true;
				}
				owner.ReadValue(key);
				return owner._propertyCache.TryGetValue(key, out value) && value != null;
			}

			/// <summary>
			/// Loads whichever of the five common names are not yet cached, then enumerates the
			/// whole cache, so entries read earlier under other names and entries with null values
			/// appear too.
			/// </summary>
			public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
			{
				owner.ReadValues(CommonPropertyName.DisplayName, CommonPropertyName.InstallDir, CommonPropertyName.Locale, CommonPropertyName.ProductGUID, CommonPropertyName.GDFBinary);
				return owner._propertyCache.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		/// <summary>
		/// Registry value names for the common properties; the stored names for InstallDir and
		/// ProductGUID contain spaces.
		/// </summary>
		public static class CommonPropertyNames
		{
			public static string DisplayName => "DisplayName";

			public static string GDFBinary => "GDFBinary";

			public static string InstallDir => "Install Dir";

			public static string Locale => "Locale";

			public static string ProductGUID => "Product GUID";

			/// <summary>
			/// Maps enum values, aliases included, to registry names; Invalid or any undefined
			/// value gives null.
			/// </summary>
			public static string GetName(CommonPropertyName commonName)
			{
				switch (commonName)
				{
				case CommonPropertyName.DisplayName:
					return DisplayName;
				case CommonPropertyName.GDFBinary:
					return GDFBinary;
				case CommonPropertyName.InstallDir:
					return InstallDir;
				case CommonPropertyName.Locale:
					return Locale;
				case CommonPropertyName.ProductGUID:
					return ProductGUID;
				default:
					return null;
				}
			}
		}

		public enum CommonPropertyName
		{
			Invalid,
			DisplayName,
			GDFBinary,
			InstallDir,
			Locale,
			ProductGUID,
			/// <summary>
			/// Other names of InstallDir and Locale; the values are the same, so the range check
			/// and CommonPropertyNames.GetName treat them alike.
			/// </summary>
			GameInstallLocation = InstallDir,
			rootDir = InstallDir,
			LocaleCode = Locale,
			localPath = Locale
		}

		public const string ProductBaseName = "The Sims 4";

		public const string ProductBaseShortName = "Base";

		public const string ProductDemoName = "The Sims 4 Create A Sims Demo";

		public const string ProductDemoShortName = "Demo";

		/// <summary>
		/// Full product name, always one of the two product constants because both constructors
		/// enforce it; it is the subkey name under SOFTWARE\Maxis.
		/// </summary>
		private readonly string _productName;

		/// <summary>
		/// Created lazily by EnsurePropertyCache and dropped by Reset; keys compare
		/// case-insensitively, and a null value marks a name that was read while the product subkey
		/// existed but was missing or not a string.
		/// </summary>
		private Dictionary<string, string> _propertyCache;

		/// <summary>
		/// Static cache of HKLM base keys indexed by registry view, shared by all instances and
		/// closed by Dispose.
		/// </summary>
		private static RegistryKey[] rootKeys = null;

		/// <summary>
		/// Relative strings-package paths keyed by upper-case locale codes with an underscore;
		/// GetLocaleStringsName looks locales up here and falls back to EN_US.
		/// </summary>
		private static Dictionary<string, string> localeStringsPaths = new Dictionary<string, string>
		{
			{
				"EN_US",
				Path.Combine("Data", "Client", "Strings_ENG_US.package")
			},
			{
				"CS_CZ",
				Path.Combine("Data", "Client", "Strings_CZE_CZ.package")
			},
			{
				"DA_DK",
				Path.Combine("Data", "Client", "Strings_DAN_DK.package")
			},
			{
				"DE_DE",
				Path.Combine("Data", "Client", "Strings_GER_DE.package")
			},
			{
				"ES_ES",
				Path.Combine("Data", "Client", "Strings_SPA_ES.package")
			},
			{
				"FI_FI",
				Path.Combine("Data", "Client", "Strings_FIN_FI.package")
			},
			{
				"FR_FR",
				Path.Combine("Data", "Client", "Strings_FRE_FR.package")
			},
			{
				"IT_IT",
				Path.Combine("Data", "Client", "Strings_ITA_IT.package")
			},
			{
				"JA_JP",
				Path.Combine("Data", "Client", "Strings_JPN_JP.package")
			},
			{
				"KO_KR",
				Path.Combine("Data", "Client", "Strings_KOR_KR.package")
			},
			{
				"NL_NL",
				Path.Combine("Data", "Client", "Strings_DUT_NL.package")
			},
			{
				"NO_NO",
				Path.Combine("Data", "Client", "Strings_NOR_NO.package")
			},
			{
				"PL_PL",
				Path.Combine("Data", "Client", "Strings_POL_PL.package")
			},
			{
				"PT_BR",
				Path.Combine("Data", "Client", "Strings_POR_BR.package")
			},
			{
				"RU_RU",
				Path.Combine("Data", "Client", "Strings_RUS_RU.package")
			},
			{
				"SV_SE",
				Path.Combine("Data", "Client", "Strings_SWE_SE.package")
			},
			{
				"ZH_TW",
				Path.Combine("Data", "Client", "Strings_CHT_CN.package")
			}
		};

		/// <summary>
		/// Package files that IsValidInstallDir requires for the base game; the demo needs the two
		/// CASDemo packages instead.
		/// </summary>
		private static string clientDeltaBuild0 = Path.Combine("Data", "Client", "ClientDeltaBuild0.package");

		private static string clientFullBuild0 = Path.Combine("Data", "Client", "ClientFullBuild0.package");

		private static string demoDeltaBuild = Path.Combine("Data", "Client", "CASDemoDeltaBuild.package");

		private static string demoFullBuild = Path.Combine("Data", "Client", "CASDemoFullBuild.package");

		public static GameInfoBasic Default { get; private set; }

		public PropertyCollection Properties { get; }

		public string InstallDir => Properties[CommonPropertyName.InstallDir];

		public string Locale => Properties[CommonPropertyName.Locale];

		/// <summary>
		/// Creates the shared base-game instance that the static overloads use to resolve
		/// LocaleName.Auto.
		/// </summary>
		static GameInfoBasic()
		{
			Default = new GameInfoBasic();
		}

		public GameInfoBasic(GameInfoProduct product)
		{
			switch (product)
			{
			case GameInfoProduct.Base:
				_productName = "The Sims 4";
				break;
			case GameInfoProduct.Demo:
				_productName = "The Sims 4 Create A Sims Demo";
				break;
			default:
				throw new ArgumentOutOfRangeException("product");
			}
			Properties = new PropertyCollection(this);
		}

		/// <summary>
		/// Short names match case-insensitively, but full names must match exactly; null or any
		/// other text throws ArgumentException. Example: "demo" becomes the demo product name,
		/// while "the sims 4" is rejected.
		/// </summary>
		public GameInfoBasic(string product)
		{
			if ("Base".Equals(product, StringComparison.OrdinalIgnoreCase))
			{
				product = "The Sims 4";
			}
			else if ("Demo".Equals(product, StringComparison.OrdinalIgnoreCase))
			{
				product = "The Sims 4 Create A Sims Demo";
			}
			if (product != "The Sims 4" && product != "The Sims 4 Create A Sims Demo")
			{
				throw new ArgumentException("Unsupported product name. Expected 'Base' or 'Demo'.", "product");
			}
			_productName = product;
			Properties = new PropertyCollection(this);
		}

		public GameInfoBasic()
			: this("The Sims 4")
		{
		}

		/// <summary>
		/// Picks the 64-bit view on a 64-bit OS, so even a 32-bit process reads the 64-bit
		/// registry.
		/// </summary>
		private static RegistryKey GetRootKey()
		{
			return GetRootKey(Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
		}

		private static RegistryKey GetRootKey(RegistryView registryView)
		{
			// RegistryView values step by 256, so shifting by 8 gives 0 for Default, 1 for
			// Registry64 and 2 for Registry32, which fits the three-slot array.
			int index = (int)registryView >> 8;
			if (rootKeys == null)
			{
				rootKeys = new RegistryKey[3];
			}
			if (rootKeys[index] == null)
			{
				rootKeys[index] = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);
			}
			return rootKeys[index];
		}

		public void EnsurePropertyCache()
		{
			if (_propertyCache == null)
			{
				_propertyCache = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			}
		}

		public string ReadValue(CommonPropertyName name, bool reRead = false)
		{
			return ReadValue(CommonPropertyNames.GetName(name), reRead);
		}

		/// <summary>
		/// Goes to the registry only on reRead, when there is no cache, or when the name is not
		/// cached. A missing product subkey returns null without caching, so the next call tries
		/// again. A missing or non-string value is cached as null and then served from the cache.
		/// </summary>
		public string ReadValue(string name, bool reRead = false)
		{
			if (reRead || _propertyCache == null || !_propertyCache.TryGetValue(name, out var value))
			{
				// Only the product subkey is disposed here; the root key stays open in rootKeys.
				using (RegistryKey registryKey = GetRootKey()?.OpenSubKey("SOFTWARE\\Maxis\\" + _productName))
				{
					if (registryKey == null)
					{
						return null;
					}
					value = (registryKey.GetValue(name) as string);
					EnsurePropertyCache();
					_propertyCache[name] = value;
					return value;
				}
			}
			return value;
		}

		public string[] ReadValues(params CommonPropertyName[] names)
		{
			return ReadValues(names.Select(CommonPropertyNames.GetName).ToArray());
		}

		public string[] ReadValues(CommonPropertyName[] names, bool reRead)
		{
			return ReadValues(names.Select(CommonPropertyNames.GetName).ToArray(), reRead);
		}

		public string[] ReadValues(params string[] names)
		{
			return ReadValues(names, reRead: false);
		}

		/// <summary>
		/// Fills values from the cache, flags uncached names and counts them, then opens the
		/// product subkey once to read just the flagged names, or all names on reRead. Example:
		/// names [A, B, C] with A cached give missing [false, true, true] and remaining 2; B and C
		/// are read and cached, and the loop stops after C. Without the subkey, uncached entries
		/// stay null and nothing is cached.
		/// </summary>
		public string[] ReadValues(string[] names, bool reRead)
		{
			if (names == null || names.Length == 0)
			{
				return new string[0];
			}
			EnsurePropertyCache();
			int count = names.Length;
			string[] values = new string[count];
			bool[] missing = new bool[count];
			int remaining = 0;
			if (!reRead)
			{
				for (int i = 0; i < count; i++)
				{
					if (!_propertyCache.TryGetValue(names[i], out var value))
					{
						missing[i] = true;
						remaining++;
					}
					values[i] = value;
				}
			}
			else
			{
				remaining = count;
			}
			if (reRead || remaining > 0)
			{
				using (RegistryKey registryKey = GetRootKey()?.OpenSubKey("SOFTWARE\\Maxis\\" + _productName))
				{
					if (registryKey != null)
					{
						for (int j = 0; j < count; j++)
						{
							if (!reRead && !missing[j])
							{
								continue;
							}
							_propertyCache[names[j]] = (values[j] = (registryKey.GetValue(names[j]) as string));
							// Stops once every flagged name has been read; on reRead, remaining
							// equals count, so every name is visited.
							if (--remaining <= 0)
							{
								break;
							}
						}
					}
				}
			}
			return values;
		}

		/// <summary>
		/// Uses this instance's registry locale; a null locale yields the English folder name.
		/// </summary>
		public string GetUserFolderName()
		{
			return GetUserFolderName(Locale);
		}

		/// <summary>
		/// Auto resolves through the Default instance, not through any calling instance.
		/// </summary>
		public static string GetUserFolderName(LocaleName locale)
		{
			if (locale == LocaleName.Auto)
			{
				return GetUserFolderName(Default.Locale);
			}
			return GetUserFolderName(LocaleCodes.GetName(locale));
		}

		public static string GetUserFolderName(LocaleCode locale)
		{
			return GetUserFolderName(LocaleCodes.GetName(locale));
		}

		/// <summary>
		/// Only the language part before the first '_' or '-' counts, compared case-insensitively.
		/// Example: "de_DE" splits to "de", is upper-cased to "DE" and gives "Die Sims 4"; null,
		/// "EN_US" or an unlisted language give "The Sims 4".
		/// </summary>
		public static string GetUserFolderName(string locale)
		{
			if (locale != null && locale.Length > 2)
			{
				locale = locale.Split(new char[2]
				{
					'_',
					'-'
				}, 2)[0];
			}
			switch (locale?.ToUpperInvariant())
			{
			case "DE":
				return "Die Sims 4";
			case "ES":
				return "Los Sims 4";
			case "FR":
				// The French name uses non-breaking spaces (U+00A0) rather than ordinary spaces.
				return "Les\u00a0Sims\u00a04";
			case "NL":
				return "De Sims 4";
			default:
				return "The Sims 4";
			}
		}

		private static string GetDocumentsPath()
		{
			return GameEnvironment.GetDocumentsFolder();
		}

		/// <summary>
		/// Builds Documents\Electronic Arts\&lt;localized game folder&gt;\&lt;folderName&gt;; with
		/// Auto, the localized name comes from Default's locale even when called on another
		/// instance.
		/// </summary>
		public string GetUserFolder(string folderName, LocaleName locale = LocaleName.Auto)
		{
			return Path.Combine(GetDocumentsPath(), "Electronic Arts", GetUserFolderName(locale), folderName);
		}

		public string GetUserFolder(string folderName, string locale)
		{
			return Path.Combine(GetDocumentsPath(), "Electronic Arts", GetUserFolderName(locale), folderName);
		}

		/// <summary>
		/// None adds no final segment, so the result is the game's user folder itself; any other
		/// value uses the enum member name as the folder name.
		/// </summary>
		public string GetUserFolder(GameUserFolderName folderName = GameUserFolderName.None, LocaleName locale = LocaleName.Auto)
		{
			return Path.Combine(GetDocumentsPath(), "Electronic Arts", GetUserFolderName(locale), (folderName == GameUserFolderName.None) ? "" : folderName.ToString());
		}

		public string GetUserFolder(GameUserFolderName folderName, string locale)
		{
			return Path.Combine(GetDocumentsPath(), "Electronic Arts", GetUserFolderName(locale), (folderName == GameUserFolderName.None) ? "" : folderName.ToString());
		}

		private static bool IsProductBase(string productName)
		{
			if (productName != "The Sims 4")
			{
				return productName == "Base";
			}
			return true;
		}

		private static bool IsProductDemo(string productName)
		{
			if (productName != "The Sims 4 Create A Sims Demo")
			{
				return productName == "Demo";
			}
			return true;
		}

		/// <summary>
		/// Accepts full or short product names, compared case-sensitively; anything else, including
		/// null, is Unknown.
		/// </summary>
		private static GameInfoProduct GetProductId(string productName)
		{
			if (productName == "The Sims 4" || productName == "Base")
			{
				return GameInfoProduct.Base;
			}
			if (productName == "The Sims 4 Create A Sims Demo" || productName == "Demo")
			{
				return GameInfoProduct.Demo;
			}
			return GameInfoProduct.Unknown;
		}

		/// <summary>
		/// This static overload resolves Auto through Default's locale, whereas the instance
		/// overloads below use this instance's locale.
		/// </summary>
		private static string GetLocaleStringsName(string productName, LocaleName locale = LocaleName.Auto, bool noFallback = false)
		{
			return GetLocaleStringsName(productName, (locale == LocaleName.Auto) ? Default.Locale : LocaleCodes.GetName(locale), noFallback);
		}

		private static string GetLocaleStringsName(string productName, LocaleCode locale = LocaleCode.English, bool noFallback = false)
		{
			return GetLocaleStringsName(productName, LocaleCodes.GetName(locale), noFallback);
		}

		/// <summary>
		/// Locale keys must be in the underscore form used in localeStringsPaths and are matched
		/// after upper-casing, and a null product counts as the base game. For the demo, JA_JP,
		/// KO_KR and ZH_TW are redirected to EN_US. Example: demo with "ko_kr" becomes "KO_KR",
		/// then "EN_US", which gives Strings_ENG_US.package. An unlisted key such as "DE-DE" falls
		/// back to EN_US unless noFallback is set. An unknown product, or a miss under noFallback,
		/// gives an empty string.
		/// </summary>
		private static string GetLocaleStringsName(string productName, string locale, bool noFallback = false)
		{
			string localeKey = locale?.ToUpperInvariant();
			GameInfoProduct productId = GetProductId(productName ?? "The Sims 4");
			if (productId != GameInfoProduct.Unknown)
			{
				if (productId == GameInfoProduct.Demo && (localeKey == "JA_JP" || localeKey == "KO_KR" || localeKey == "ZH_TW"))
				{
					localeKey = "EN_US";
				}
				if (localeKey != null && localeStringsPaths.TryGetValue(localeKey, out var value))
				{
					return value;
				}
				if (!noFallback)
				{
					return localeStringsPaths["EN_US"];
				}
			}
			return "";
		}

		public static string GetLocaleStringsFile(string productName, string path, LocaleName locale = LocaleName.Auto, bool noFallback = false)
		{
			return Path.Combine(path, GetLocaleStringsName(productName, locale, noFallback));
		}

		public static string GetLocaleStringsFile(string productName, string path, LocaleCode locale = LocaleCode.English, bool noFallback = false)
		{
			return Path.Combine(path, GetLocaleStringsName(productName, locale, noFallback));
		}

		public static string GetLocaleStringsFile(string productName, string path, string locale, bool noFallback = false)
		{
			return Path.Combine(path, GetLocaleStringsName(productName, locale, noFallback));
		}

		private string GetLocaleStringsName(LocaleName locale = LocaleName.Auto, bool noFallback = false)
		{
			return GetLocaleStringsName(_productName, (locale == LocaleName.Auto) ? Locale : LocaleCodes.GetName(locale), noFallback);
		}

		private string GetLocaleStringsName(string locale, bool noFallback = false)
		{
			return GetLocaleStringsName(_productName, locale, noFallback);
		}

		/// <summary>
		/// Combines the name with this instance's InstallDir, so the install directory must be
		/// readable: a null InstallDir makes Path.Combine throw ArgumentNullException.
		/// </summary>
		public string GetLocaleStringsFile(LocaleName locale = LocaleName.Auto, bool noFallback = false)
		{
			return Path.Combine(InstallDir, GetLocaleStringsName(locale, noFallback));
		}

		public string GetLocaleStringsFile(string locale, bool noFallback = false)
		{
			return Path.Combine(InstallDir, GetLocaleStringsName(locale, noFallback));
		}

		/// <summary>
		/// Validates the registry install directory and additionally requires the game executable
		/// at Game/Bin/TS4.exe under it.
		/// </summary>
		public bool IsValidInstallation()
		{
			return IsValidInstallDir(ReadValue(CommonPropertyNames.InstallDir), "Game/Bin/TS4.exe");
		}

		/// <summary>
		/// True only when the path is non-blank, names an existing directory, holds the product's
		/// delta and full build packages, and holds every additional file, each resolved relative
		/// to path. An UnauthorizedAccessException during these checks counts as an invalid
		/// directory.
		/// </summary>
		public bool IsValidInstallDir(string path, params string[] additionalFiles)
		{
			if (!string.IsNullOrWhiteSpace(path))
			{
				try
				{
					if (Directory.Exists(path) && ((_productName == "The Sims 4 Create A Sims Demo") ? (File.Exists(Path.Combine(path, demoDeltaBuild)) && File.Exists(Path.Combine(path, demoFullBuild))) : (File.Exists(Path.Combine(path, clientDeltaBuild0)) && File.Exists(Path.Combine(path, clientFullBuild0)))))
					{
						if (additionalFiles != null)
						{
							for (int i = 0; i < additionalFiles.Length; i++)
							{
								if (!File.Exists(Path.Combine(path, additionalFiles[i])))
								{
									return false;
								}
							}
						}
						return true;
					}
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
			return false;
		}

		public bool LocaleStringsFileExists(LocaleName locale = LocaleName.Auto, bool noFallback = false)
		{
			return File.Exists(GetLocaleStringsFile(locale, noFallback));
		}

		public bool LocaleStringsFileExists(string locale, bool noFallback = false)
		{
			return File.Exists(GetLocaleStringsFile(locale, noFallback));
		}

		/// <summary>
		/// Uses the static name lookup, so LocaleName.Auto resolves through Default's locale while
		/// the product name is this instance's.
		/// </summary>
		public bool LocaleStringsFileExists(string path, LocaleName locale = LocaleName.Auto, bool noFallback = false)
		{
			return File.Exists(Path.Combine(path, GetLocaleStringsName(_productName, locale, noFallback)));
		}

		public bool LocaleStringsFileExists(string path, string locale, bool noFallback = false)
		{
			return File.Exists(Path.Combine(path, GetLocaleStringsName(_productName, locale, noFallback)));
		}

		public bool UserFolderExists(LocaleName locale)
		{
			return Directory.Exists(GetUserFolder(GameUserFolderName.None, locale));
		}

		public bool UserFolderExists(string locale)
		{
			return Directory.Exists(GetUserFolder(GameUserFolderName.None, locale));
		}

		/// <summary>
		/// A non-null value replaces the cached entry, so reads return it without touching the
		/// registry until Update, Reset or a reRead. Null removes the entry, so the next read goes
		/// back to the registry. Invalid or any undefined value throws ArgumentException.
		/// </summary>
		public void SetValueOverride(CommonPropertyName name, string value)
		{
			EnsurePropertyCache();
			if (name >= CommonPropertyName.DisplayName && name <= CommonPropertyName.ProductGUID)
			{
				if (value == null)
				{
					_propertyCache.Remove(CommonPropertyNames.GetName(name));
				}
				else
				{
					_propertyCache[CommonPropertyNames.GetName(name)] = value;
				}
			}
			else
			{
				ThrowHelper.ThrowInvalidKey("name", name);
			}
		}

		/// <summary>
		/// Forces a registry read of every given name, and a null or empty array does nothing;
		/// cache entries change only if the product subkey exists.
		/// </summary>
		public void Update(params CommonPropertyName[] names)
		{
			if (names != null && names.Length != 0)
			{
				ReadValues(names, reRead: true);
			}
		}

		public void Update(string name)
		{
			ReadValue(name, reRead: true);
		}

		/// <summary>
		/// Drops every cached value and override; the next access recreates the cache and rereads
		/// from the registry.
		/// </summary>
		public void Reset()
		{
			_propertyCache = null;
		}

		/// <summary>
		/// Closes the static root keys, which affects every instance; later reads reopen them
		/// through GetRootKey. Default is cleared only when it is this instance and the keys were
		/// open.
		/// </summary>
		public void Dispose()
		{
			if (rootKeys != null)
			{
				RegistryKey[] keys = rootKeys;
				foreach (RegistryKey registryKey in keys)
				{
					registryKey?.Dispose();
				}
				rootKeys = null;
				if (Default == this)
				{
					Default = null;
				}
			}
		}
	}
}
