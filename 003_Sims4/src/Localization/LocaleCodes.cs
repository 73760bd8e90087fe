using Sims4.GameSetup;
using System;

namespace Sims4.Localization
{
	/// <summary>
	/// This class defines the names of all known locales which Sims 4 may use.
	/// </summary>
	public static class LocaleCodes
	{
		#region OLOC Locales
		/// <summary>
		/// Gets the chinese (traditional) locale name.
		/// </summary>
		public static string Chinese
		{
			get { return "zh_TW"; }
		}

		/// <summary>
		/// Gets the czech locale name.
		/// </summary>
		public static string Czech
		{
			get { return "cs_CZ"; }
		}

		/// <summary>
		/// Gets the danish locale name.
		/// </summary>
		public static string Danish
		{
			get { return "da_DK"; }
		}

		/// <summary>
		/// Gets the dutch locale name.
		/// </summary>
		public static string Dutch
		{
			get { return "nl_NL"; }
		}

		/// <summary>
		/// Gets the english locale name.
		/// </summary>
		public static string English
		{
			get { return "en_US"; }
		}

		/// <summary>
		/// Gets the finnish locale name.
		/// </summary>
		public static string Finnish
		{
			get { return "fi_FI"; }
		}

		/// <summary>
		/// Gets the french locale name.
		/// </summary>
		public static string French
		{
			get { return "fr_FR"; }
		}

		/// <summary>
		/// Gets the german locale name.
		/// </summary>
		public static string German
		{
			get { return "de_DE"; }
		}

		/// <summary>
		/// Gets the italian locale name.
		/// </summary>
		public static string Italian
		{
			get { return "it_IT"; }
		}

		/// <summary>
		/// Gets the japanese locale name.
		/// </summary>
		public static string Japanese
		{
			get { return "ja_JP"; }
		}

		/// <summary>
		/// Gets the korean locale name.
		/// </summary>
		public static string Korean
		{
			get { return "ko_KR"; }
		}

		/// <summary>
		/// Gets the norwegian locale name.
		/// </summary>
		public static string Norwegian
		{
			get { return "no_NO"; }
		}

		/// <summary>
		/// Gets the polish locale name.
		/// </summary>
		public static string Polish
		{
			get { return "pl_PL"; }
		}

		/// <summary>
		/// Gets the portuguese locale name.
		/// </summary>
		public static string Portuguese
		{
			get { return "pt_BR"; }
		}

		/// <summary>
		/// Gets the russian locale name.
		/// </summary>
		public static string Russian
		{
			get { return "ru_RU"; }
		}

		/// <summary>
		/// Gets the spanish locale name.
		/// </summary>
		public static string Spanish
		{
			get { return "es_ES"; }
		}

		/// <summary>
		/// Gets the swedish locale name.
		/// </summary>
		public static string Swedish
		{
			get { return "sv_SE"; }
		}
		#endregion

		#region Deprecated OLOC
		/// <summary>
		/// Gets the chinese (simplified) locale name.
		/// </summary>
		public static string ChineseSimplified_NotUsed
		{
			get { return "zh_CN"; }
		}

		/// <summary>
		/// Gets the greek locale name.
		/// </summary>
		public static string Greek_NotUsed
		{
			get { return "el_GR"; }
		}

		/// <summary>
		/// Gets the hugarian locale name.
		/// </summary>
		public static string Hugarian_NotUsed
		{
			get { return "hu_HU"; }
		}

		/// <summary>
		/// Gets the portuguese (portugal) locale name.
		/// </summary>
		public static string Portuguese_Portugal_NotUsed
		{
			get { return "pt_PT"; }
		}

		/// <summary>
		/// Gets the spanish (mexico) locale name.
		/// </summary>
		public static string Spanish_Mexico_NotUsed
		{
			get { return "es_MX"; }
		}

		/// <summary>
		/// Gets the thai locale name.
		/// </summary>
		public static string Thai_NotUsed
		{
			get { return "th_TH"; }
		}
		#endregion

		public static string GetName(LocaleName localeName, bool allowUnused = false)
		{
			return GetName(ToLocaleCode(localeName), allowUnused);
		}

		/// <summary>
		/// Anything unmatched, including unused locales when allowUnused is false and unknown
		/// codes, falls back to English.
		/// </summary>
		public static string GetName(LocaleCode localeCode, bool allowUnused = false)
		{
			switch (localeCode)
			{
				#region OLOC Locales
				case LocaleCode.English:
					return English;
				case LocaleCode.Chinese:
					return Chinese;
				case LocaleCode.Czech:
					return Czech;
				case LocaleCode.Danish:
					return Danish;
				case LocaleCode.Dutch:
					return Dutch;
				case LocaleCode.Finnish:
					return Finnish;
				case LocaleCode.French:
					return French;
				case LocaleCode.German:
					return German;
				case LocaleCode.Italian:
					return Italian;
				case LocaleCode.Japanese:
					return Japanese;
				case LocaleCode.Korean:
					return Korean;
				case LocaleCode.Norwegian:
					return Norwegian;
				case LocaleCode.Polish:
					return Polish;
				case LocaleCode.Portuguese:
					return Portuguese;
				case LocaleCode.Russian:
					return Russian;
				case LocaleCode.Spanish:
					return Spanish;
				case LocaleCode.Swedish:
					return Swedish;
				#endregion
				default:
					if (allowUnused)
					{
						switch (localeCode)
						{
							#region Unused OLOC
							case LocaleCode.ChineseSimplified_NotUsed:
								return ChineseSimplified_NotUsed;
							case LocaleCode.Greek_NotUsed:
								return Greek_NotUsed;
							case LocaleCode.Hugarian_NotUsed:
								return Hugarian_NotUsed;
							case LocaleCode.Portuguese_Portugal_NotUsed:
								return Portuguese_Portugal_NotUsed;
							case LocaleCode.Spanish_Mexico_NotUsed:
								return Spanish_Mexico_NotUsed;
							case LocaleCode.Thai_NotUsed:
								return Thai_NotUsed;
								#endregion
						}
					}

					return English;
			}
		}

		public static LocaleCode GetLocaleCode(string name)
		{
			// Only the language part before the first '_' or '-' is matched, case-insensitively;
			// null, empty and unrecognised input all map to English instead of throwing.
			switch ((name ?? String.Empty).Split('_', '-')[0].ToLowerInvariant())
			{
				#region OLOC Locales
				case "en":
					return LocaleCode.English;
				case "zh":
					return LocaleCode.Chinese;
				case "cs":
					return LocaleCode.Czech;
				case "da":
					return LocaleCode.Danish;
				case "nl":
					return LocaleCode.Dutch;
				case "fi":
					return LocaleCode.Finnish;
				case "fr":
					return LocaleCode.French;
				case "de":
					return LocaleCode.German;
				case "it":
					return LocaleCode.Italian;
				case "ja":
					return LocaleCode.Japanese;
				case "ko":
					return LocaleCode.Korean;
				case "no":
					return LocaleCode.Norwegian;
				case "pl":
					return LocaleCode.Polish;
				case "pt":
					return LocaleCode.Portuguese;
				case "ru":
					return LocaleCode.Russian;
				case "es":
					return LocaleCode.Spanish;
				case "sv":
					return LocaleCode.Swedish;
				#endregion
				default:
					return LocaleCode.English;
			}
		}

		public static LocaleCode GetLocaleCodeFromISO(string isoname)
		{
			// Matches three-letter abbreviations such as "GER" or "ger-DE"; both "CHS" and "CHT"
			// map to the single Chinese code, and anything unrecognised gives English.
			switch ((isoname ?? String.Empty).Split('_', '-')[0].ToUpperInvariant())
			{
				#region OLOC Locales
				case "ENG":
					return LocaleCode.English;
				case "CHS":
				case "CHT":
					return LocaleCode.Chinese;
				case "CZE":
					return LocaleCode.Czech;
				case "DAN":
					return LocaleCode.Danish;
				case "DUT":
					return LocaleCode.Dutch;
				case "FIN":
					return LocaleCode.Finnish;
				case "FRE":
					return LocaleCode.French;
				case "GER":
					return LocaleCode.German;
				case "ITA":
					return LocaleCode.Italian;
				case "JPN":
					return LocaleCode.Japanese;
				case "KOR":
					return LocaleCode.Korean;
				case "NOR":
					return LocaleCode.Norwegian;
				case "POL":
					return LocaleCode.Polish;
				case "POR":
					return LocaleCode.Portuguese;
				case "RUS":
					return LocaleCode.Russian;
				case "SPA":
					return LocaleCode.Spanish;
				case "SWE":
					return LocaleCode.Swedish;
				#endregion
				default:
					return LocaleCode.English;
			}
		}

		public static LocaleCode ToLocaleCode(LocaleName localeName)
		{
			// Value 0 means "use the default game's locale", read from GameInfoBasic.Default; a
			// null default or null locale ends up as English.
			if ((int)localeName == 0)
				return GetLocaleCode(GameInfoBasic.Default?.Locale);
			else if (localeName == LocaleName.Unknown || (int)localeName < 0)
				return LocaleCode.Unknown;

			// LocaleName is offset by one from LocaleCode, so LocaleName 3 becomes LocaleCode 2;
			// ToLocaleName applies the reverse shift.
			return (LocaleCode)((int)localeName - 1);
		}

		public static LocaleName ToLocaleName(LocaleCode localeCode)
		{
			if (localeCode == LocaleCode.Unknown || (int)localeCode < 0)
				return LocaleName.Unknown;

			return (LocaleName)((int)localeCode + 1);
		}
	}
}
