using System.Collections.Generic;
using System.Linq;
using Sims4.GameData.Resources;
using Sims4.GameSetup;
using Sims4.Localization;

namespace Sims4.GameData.PackageHelper
{
    /// <summary>
    /// Looks text keys up in the string tables (STBL) of the game's string packages
    /// (Strings_XXX_YY.package in Data/Client, Delta/?P?? and the pack folders). The high byte of
    /// a table's instance is its locale; a later package wins over an earlier one for the same
    /// key. The tables of each install folder and locale are read once.
    /// </summary>
    public static class LocaleStringFinder3
    {
        private static readonly Dictionary<string, Dictionary<uint, string>> cache = new Dictionary<string, Dictionary<uint, string>>();

        /// <summary>
        /// The text of the key in the game's locale, or null when no table holds it.
        /// </summary>
        public static string GetString(uint key)
        {
            if (!LocaleInfo.TryGetCode(GameInfoBasic.Default.Locale, out LocaleCode locale))
                locale = LocaleCode.English;
            return GetString(locale, key, false);
        }

        /// <summary>
        /// The text of the key in the locale, else in English unless <paramref name="noFallback"/>
        /// is set; null when not found.
        /// </summary>
        public static string GetString(LocaleCode locale, uint key, bool noFallback)
        {
            if (GetStrings(locale).TryGetValue(key, out string text))
                return text;
            if (!noFallback && locale != LocaleCode.English && GetStrings(LocaleCode.English).TryGetValue(key, out text))
                return text;
            return null;
        }

        private static Dictionary<uint, string> GetStrings(LocaleCode locale)
        {
            string cacheKey = GameInfoBasic.Default.InstallDir + "|" + (int)locale;
            if (!cache.TryGetValue(cacheKey, out var strings))
            {
                strings = new Dictionary<uint, string>();
                var files = ResourceFinder3.GetPackageFiles(GameDirectories.Main, searchPattern: "Strings_???_??.package");
                foreach (var reference in ResourceFinder3.Default.FindAll(files, (uint)CommonFileTypes.STBL, null, null).Where(k => k.Entry.mInstanceEx >> 24 == (uint)locale))
                {
                    using (var stream = reference.GetResource())
                    {
                        foreach (var entry in new StringTable(stream).Entries)
                            strings[entry.Key] = entry.Value;
                    }
                }
                cache[cacheKey] = strings;
            }
            return strings;
        }
    }
}
