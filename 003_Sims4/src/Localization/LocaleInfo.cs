/*
 * Wraps a game locale code together with the .NET cultures that describe it, and provides static
 * tables that convert between locale codes, two-letter language prefixes, three-letter prefixes
 * and hyphenated locale names. Each instance is built from either a code or a name: the code is
 * resolved to a name through TryGetName, and the name to a code through TryGetCode. Initialize
 * then derives three cultures (the exact culture, a language-only root and a neutral base) and
 * classifies the locale. GetLocaleInfo keeps one cached instance per code in a static dictionary,
 * and GetLocales fills that cache for every code that passes IsEnumValid.
 */
using Sims4.Localization.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Sims4.Localization
{
    public class LocaleInfo
    {
        /// <summary>
        /// Inclusive upper bound for valid code values; with CODES_excludes it decides which
        /// integer codes the constructor and GetLocaleCodes accept.
        /// </summary>
        private static int CODES_max = 0x15;
        private static int[] CODES_excludes = new int[] { 1, 9, 10, 0x10, 20, 0x16 };
        private LocaleCode _code;
        private string _name;
        private string _altName;
        private CultureInfo _rootCulture;
        private CultureInfo _baseCulture;
        private CultureInfo _culture;
        private LocaleTypes _localeTypes;
        private static Dictionary<LocaleCode, LocaleInfo> _localeStore;
        private static LocaleCode[] _localeCodes;

        /// <summary>
        /// Any integer outside 0..CODES_max, or listed in CODES_excludes, is rejected before a name
        /// lookup is tried; a code that passes but has no name makes GetName throw
        /// LocaleNotFoundException.
        /// </summary>
        public LocaleInfo(LocaleCode code)
        {
            if (!IsEnumValid(0, CODES_max, (int)code, CODES_excludes))
            {
                throw new ArgumentException($"LocaleCode '{code}' is not valid! (value: {(int)code})", "code");
            }
            Initialize(code, GetName(code)?.Replace('_', '-'));
        }

        /// <summary>
        /// Unlike GetLocaleInfo(string), an unrecognized language prefix does not throw here: the
        /// code falls back to English while the culture is still built from the given name, so that
        /// name must be one CultureInfo accepts.
        /// </summary>
        public LocaleInfo(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            string localeName = name?.Replace('_', '-');
            LocaleCode code = GetCodeInternal(localeName);
            Initialize(code, localeName);
        }

        /// <summary>
        /// Must run after code and name are known, and sets _localeTypes last because
        /// GetLocaleTypes reads _culture and _baseCulture. Example: "pt-BR" gives culture pt-BR,
        /// Name "pt-BR", AltName "pt_BR", and root culture "pt".
        /// </summary>
        private void Initialize(LocaleCode code, string localeName)
        {
            // The case-insensitive "no-no" check builds the culture from the neutral "no" and
            // keeps the reported Name as "no-NO".
            bool isNorway = localeName.ToUpperInvariant() == "NO-NO";
            if (isNorway)
            {
                localeName = "no";
            }
            _culture = CultureInfo.GetCultureInfo(localeName);
            _code = code;
            _name = isNorway ? "no-NO" : _culture.Name;
            _altName = _name.Replace('-', '_');
            // A two-letter name is already language-only, so root and base are the same object as
            // the culture; GetLocaleTypes relies on this reference equality to leave such locales
            // without the Neutral flag.
            if (localeName.Length == 2)
            {
                _rootCulture = _culture;
                _baseCulture = _culture;
            }
            else
            {
                _rootCulture = CultureInfo.GetCultureInfo(localeName.Split(new char[] { '-', '_' }, 2)[0]);
                _baseCulture = this.GetBaseCulture(_culture);
            }
            _localeTypes = GetLocaleTypes();
        }

        public LocaleCode Code =>
            _code;

        public string Name =>
            _name;

        public string AltName =>
            _altName;

        public string DisplayName =>
            _baseCulture.DisplayName;

        public string NativeName =>
            ToTitleCase(_baseCulture.NativeName, _baseCulture);

        public string EnglishName =>
            _baseCulture.EnglishName;

        public string DisplayShortName =>
            _rootCulture.DisplayName;

        public string NativeShortName =>
            ToTitleCase(_rootCulture.NativeName, _rootCulture);

        public string EnglishShortName =>
            _rootCulture.EnglishName;

        public CultureInfo RootCulture =>
            _rootCulture;

        public CultureInfo BaseCulture =>
            _baseCulture;

        public CultureInfo Culture =>
            _culture;

        /// <summary>
        /// The System flag is computed on every read rather than stored, so it follows the
        /// installed UI culture at the time of the call.
        /// </summary>
        public LocaleTypes LocaleTypes
        {
            get
            {
                if (this.IsSystemLocale())
                {
                    return _localeTypes | LocaleTypes.System;
                }
                return _localeTypes;
            }
        }

        /// <summary>
        /// True only when every bit of localeType is set; passing LocaleTypes.None always returns
        /// true.
        /// </summary>
        public bool IsLocaleType(LocaleTypes localeType) =>
            ((this.LocaleTypes & localeType) == localeType);

        /// <summary>
        /// Walks up the parent chain to the first neutral culture whose parent is null, whose
        /// parent is the invariant culture (empty name), whose parent's name equals the starting
        /// culture's two-letter ISO name, or which is itself also flagged specific; other neutral
        /// cultures are skipped. If no ancestor qualifies, the starting culture is returned.
        /// Example: de-DE has parent "de", whose parent is invariant, so "de" is returned.
        /// </summary>
        protected CultureInfo GetBaseCulture(CultureInfo culture)
        {
            CultureInfo parent = culture;
            while (parent != null)
            {
                if ((parent.CultureTypes & CultureTypes.NeutralCultures) == CultureTypes.NeutralCultures)
                {
                    if (!((parent.Parent == null) || (((parent.CultureTypes & CultureTypes.SpecificCultures) == CultureTypes.SpecificCultures) || ((parent.Parent.Name == "") || (parent.Parent.Name == culture.TwoLetterISOLanguageName)))))
                    {
                        parent = parent.Parent;
                        continue;
                    }
                    return parent;
                }
                parent = parent.Parent;
            }
            return culture;
        }

        /// <summary>
        /// Neutral is set only when the base culture is a different object from the culture and is
        /// neutral; KnownLocale and Custom are exclusive, chosen by whether the culture name's
        /// prefix is one TryGetCode recognizes.
        /// </summary>
        protected LocaleTypes GetLocaleTypes()
        {
            LocaleTypes none = LocaleTypes.None;
            if (((_baseCulture != null) && (!object.ReferenceEquals(_baseCulture, _culture) && ((_baseCulture.CultureTypes & CultureTypes.NeutralCultures) == CultureTypes.NeutralCultures))))
            {
                none |= LocaleTypes.Neutral;
            }
            if (IsKnownLocale(_culture.Name))
            {
                none |= LocaleTypes.KnownLocale;
            }
            else
            {
                none |= LocaleTypes.Custom;
            }
            return none;
        }

        /// <summary>
        /// Matches either the exact installed UI culture name or, for known locales, its first two
        /// characters. Example: installed "en-GB" and this locale "en-US" gives true. A UI culture
        /// name shorter than two characters makes Substring throw, which the catch turns into
        /// false.
        /// </summary>
        private bool IsSystemLocale()
        {
            try
            {
                string installedUICulture = CultureInfo.InstalledUICulture.Name;
                if (_culture.Name == installedUICulture)
                {
                    return true;
                }
                if (((_localeTypes & LocaleTypes.KnownLocale) == LocaleTypes.KnownLocale) && _name.StartsWith(installedUICulture.Substring(0, 2)))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Title-cases with the given culture's casing rules; with no culture the value is returned
        /// unchanged.
        /// </summary>
        private static string ToTitleCase(string value, CultureInfo cultureInfo = null) =>
            (cultureInfo?.TextInfo?.ToTitleCase(value) ?? value);

        /// <summary>
        /// The cache is created on first use; a failed construction throws before anything is
        /// stored, so a bad code is retried on each call.
        /// </summary>
        public static LocaleInfo GetLocaleInfo(LocaleCode code)
        {
            if (_localeStore == null)
            {
                _localeStore = new Dictionary<LocaleCode, LocaleInfo>();
            }
            LocaleInfo info;
            if (!_localeStore.TryGetValue(code, out info))
            {
                info = new LocaleInfo(code);
                _localeStore[code] = info;
            }
            return (info ?? throw new LocaleNotFoundException(code));
        }

        /// <summary>
        /// Only the language prefix matters, so "pt-PT" resolves to Portuguese and returns the
        /// cached locale named "pt-BR"; an unrecognized prefix throws ArgumentException from
        /// GetCode.
        /// </summary>
        public static LocaleInfo GetLocaleInfo(string name) =>
            GetLocaleInfo(GetCode(name));

        /// <summary>
        /// Plain casts with no range check; pass the result to IsEnumValid-guarded code such as the
        /// constructor to validate it.
        /// </summary>
        public static LocaleCode GetCode(int value) =>
            ((LocaleCode)value);

        public static LocaleCode GetCode(uint value) =>
            ((LocaleCode)value);

        /// <summary>
        /// Splits at the first '_' or '-' and compares the prefix case-insensitively; null becomes
        /// empty and, like any unlisted prefix, throws. Codes marked _NotUsed are never returned.
        /// </summary>
        public static LocaleCode GetCode(string name)
        {
            switch ((name ?? string.Empty).Split(new char[] { '_', '-' }, 2)[0].ToLowerInvariant())
            {
                case "en":
                    return LocaleCode.English;

                case "cs":
                    return LocaleCode.Czech;

                case "da":
                    return LocaleCode.Danish;

                case "de":
                    return LocaleCode.German;

                case "es":
                    return LocaleCode.Spanish;

                case "fi":
                    return LocaleCode.Finnish;

                case "fr":
                    return LocaleCode.French;

                case "it":
                    return LocaleCode.Italian;

                case "ja":
                    return LocaleCode.Japanese;

                case "ko":
                    return LocaleCode.Korean;

                case "nl":
                    return LocaleCode.Dutch;

                case "no":
                    return LocaleCode.Norwegian;

                case "pl":
                    return LocaleCode.Polish;

                case "pt":
                    return LocaleCode.Portuguese;

                case "ru":
                    return LocaleCode.Russian;

                case "sv":
                    return LocaleCode.Swedish;

                case "zh":
                    return LocaleCode.Chinese;
            }
            throw new ArgumentException("Invalid locale", "name");
        }

        /// <summary>
        /// Compares a three-letter prefix case-insensitively; CHS and CHT both map to Chinese, and
        /// any other prefix, including null, throws ArgumentException.
        /// </summary>
        public static LocaleCode GetCodeFromISO(string isoname)
        {
            switch ((isoname ?? string.Empty).Split(new char[] { '_', '-' }, 2)[0].ToUpperInvariant())
            {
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

                default:
                    break;
            }
            throw new ArgumentException("Invalid locale", "isoname");
        }

        /// <summary>
        /// Same lookup as TryGetCode, returning English for unrecognized prefixes instead of
        /// failing.
        /// </summary>
        protected static LocaleCode GetCodeInternal(string name)
        {
            LocaleCode code;
            if (!TryGetCode(name, out code))
            {
                code = LocaleCode.English;
            }
            return code;
        }

        public static string GetName(LocaleCode code)
        {
            string localeName;
            if (TryGetName(code, out localeName))
            {
                return localeName;
            }
            throw new LocaleNotFoundException(code);
        }

        /// <summary>
        /// Returns hyphenated names, which the instance constructor expects. Unlike the parsing
        /// methods, this table also covers the _NotUsed codes; any other code yields null and
        /// false.
        /// </summary>
        public static bool TryGetName(LocaleCode code, out string localeName)
        {
            switch (code)
            {
                case LocaleCode.English:
                    localeName = "en-US";
                    break;

                case LocaleCode.Czech:
                    localeName = "cs-CZ";
                    break;

                case LocaleCode.Danish:
                    localeName = "da-DK";
                    break;

                case LocaleCode.German:
                    localeName = "de-DE";
                    break;

                case LocaleCode.Spanish:
                    localeName = "es-ES";
                    break;

                case LocaleCode.Finnish:
                    localeName = "fi-FI";
                    break;

                case LocaleCode.French:
                    localeName = "fr-FR";
                    break;

                case LocaleCode.Italian:
                    localeName = "it-IT";
                    break;

                case LocaleCode.Japanese:
                    localeName = "ja-JP";
                    break;

                case LocaleCode.Korean:
                    localeName = "ko-KR";
                    break;

                case LocaleCode.Dutch:
                    localeName = "nl-NL";
                    break;

                case LocaleCode.Norwegian:
                    localeName = "no-NO";
                    break;
                case LocaleCode.Polish:
                    localeName = "pl-PL";
                    break;

                case LocaleCode.Portuguese:
                    localeName = "pt-BR";
                    break;

                case LocaleCode.Russian:
                    localeName = "ru-RU";
                    break;

                case LocaleCode.Swedish:
                    localeName = "sv-SE";
                    break;

                case LocaleCode.Chinese:
                    localeName = "zh-TW";
                    break;

                case LocaleCode.ChineseSimplified_NotUsed:
                    localeName = "zh-CN";
                    break;

                case LocaleCode.Greek_NotUsed:
                    localeName = "el-GR";
                    break;

                case LocaleCode.Hugarian_NotUsed:
                    localeName = "hu-HU";
                    break;

                case LocaleCode.Portuguese_Portugal_NotUsed:
                    localeName = "pt-PT";
                    break;

                case LocaleCode.Spanish_Mexico_NotUsed:
                    localeName = "es-MX";
                    break;

                case LocaleCode.Thai_NotUsed:
                    localeName = "th-TH";
                    break;

                default:
                    localeName = null;
                    return false;
            }
            return true;
        }

        public static bool IsKnownLocale(string name)
        {
            LocaleCode code;
            return TryGetCode(name, out code);
        }

        /// <summary>
        /// Unlike GetCode, there is no null guard, so name must not be null. On failure code is set
        /// to English and false is returned, which lets GetCodeInternal use the out value directly.
        /// </summary>
        public static bool TryGetCode(string name, out LocaleCode code)
        {
            switch (name.Split(new char[] { '-', '_' })[0].ToLowerInvariant())
            {
                case "en":
                    code = LocaleCode.English;
                    break;

                case "cs":
                    code = LocaleCode.Czech;
                    break;

                case "da":
                    code = LocaleCode.Danish;
                    break;

                case "de":
                    code = LocaleCode.German;
                    break;

                case "es":
                    code = LocaleCode.Spanish;
                    break;

                case "fi":
                    code = LocaleCode.Finnish;
                    break;

                case "fr":
                    code = LocaleCode.French;
                    break;

                case "it":
                    code = LocaleCode.Italian;
                    break;

                case "ja":
                    code = LocaleCode.Japanese;
                    break;

                case "ko":
                    code = LocaleCode.Korean;
                    break;

                case "nl":
                    code = LocaleCode.Dutch;
                    break;

                case "no":
                    code = LocaleCode.Norwegian;
                    break;

                case "pl":
                    code = LocaleCode.Polish;
                    break;

                case "pt":
                    code = LocaleCode.Portuguese;
                    break;

                case "ru":
                    code = LocaleCode.Russian;
                    break;

                case "sv":
                    code = LocaleCode.Swedish;
                    break;

                case "zh":
                    code = LocaleCode.Chinese;
                    break;

                default:
                    code = LocaleCode.English;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Computes the valid code list once and caches it; Distinct keeps one entry when several
        /// enum names share a value.
        /// </summary>
        private static LocaleCode[] GetLocaleCodes()
        {
            LocaleCode[] localeCodes = _localeCodes;
            if (localeCodes == null)
            {
                localeCodes = Enum.GetValues(typeof(LocaleCode)).OfType<LocaleCode>().Where(k => IsEnumValid(0, CODES_max, (int)k, CODES_excludes)).Distinct().ToArray();
                _localeCodes = localeCodes;
            }
            return localeCodes;
        }

        /// <summary>
        /// Builds or reuses one cached instance per valid code; if any code fails construction, the
        /// exception propagates and no array is returned.
        /// </summary>
        public static LocaleInfo[] GetLocales()
        {
            LocaleCode[] codes = GetLocaleCodes();
            int length = codes.Length;
            LocaleInfo[] list = new LocaleInfo[length];
            for (int index = 0; index < length; index++)
            {
                list[index] = GetLocaleInfo(codes[index]);
            }
            return list;
        }

        /// <summary>
        /// Combines the same two fields that Equals compares, so equal instances hash alike;
        /// unchecked lets the multiplication wrap instead of throwing.
        /// </summary>
        public override int GetHashCode() =>
            unchecked((-168117446 * -1521134295 + _code.GetHashCode()) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_name));

        /// <summary>
        /// Both code and name must match, so a locale built from "pt-PT" (Portuguese, "pt-PT") is
        /// not equal to the one built from the Portuguese code ("pt-BR").
        /// </summary>
        public override bool Equals(object obj)
        {
            LocaleInfo info = obj as LocaleInfo;
            return info != null && _code == info._code && _name == info._name;
        }

        public override string ToString() =>
            _name;

        /// <summary>
        /// Bounds are inclusive, and a null or empty exclude list excludes nothing. Example: with
        /// min 0 and max CODES_max, the value 9 fails because it is listed in CODES_excludes.
        /// </summary>
        private static bool IsEnumValid(int min, int max, int value, params int[] excludes) =>
            ((value >= min) && ((value <= max) && ((excludes == null) || ((excludes.Length == 0) || (Array.IndexOf(excludes, value) == -1)))));
    }
}
