/*
 * Keeps translated strings as one key-to-text table per culture name and looks them up, falling
 * back to the en-US table when a culture has none. Tables enter through the constructor, Add or
 * Append, which merge into any existing table for the same culture. GetLocalization and the
 * indexer read one key for the current thread's UI culture by default, while Replace substitutes
 * every known key found inside a text. Sort and SortSpecial rebuild each table in key order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SeldaZa.Utils
{
    public class Localizations
    {
        public const string DefaultUICultureName = "en-US";

        /// <summary>
        /// Maps a culture name to its key-to-text table. Dictionaries handed to the constructor or
        /// Add are stored as the same objects, so a later Append writes into the caller's
        /// dictionary until Sort or SortSpecial swaps in new ones.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> mLocalizations = new Dictionary<string, Dictionary<string, string>>();

        public Localizations(Dictionary<string, Dictionary<string, string>> locals)
        {
            foreach (var k in locals)
            {
                mLocalizations[k.Key] = k.Value;
            }
        }

        public Localizations()
        { }

        public static string CurrentThreadUICultureName => System.Threading.Thread.CurrentThread.CurrentUICulture.Name;

        public static System.Globalization.CultureInfo CurrentThreadUICulture => System.Threading.Thread.CurrentThread.CurrentUICulture;

        public string this[string key] => GetLocalization(CurrentThreadUICultureName, key);

        /// <summary>
        /// Null or empty tables are ignored. When the culture already has a table the new pairs are
        /// merged through Append; otherwise locals itself becomes the table. Add and Append hand
        /// off to each other only in the case the other handles, so the pair never loops.
        /// </summary>
        public void Add(string culture, Dictionary<string, string> locals)
        {
            if (locals == null || locals.Count == 0)
                return;
            mLocalizations.TryGetValue(culture, out var local);
            if (local != null)
            {
                Append(culture, locals);
                return;
            }
            mLocalizations[culture] = locals;
        }

        public void Append(string culture, Dictionary<string, string> locals)
        {
            if (locals == null || locals.Count == 0)
                return;
            mLocalizations.TryGetValue(culture, out var local);
            if (local == null)
            {
                Add(culture, locals);
                return;
            }
            // Pairs in locals overwrite existing keys of the same name; keys absent from locals
            // are kept.
            foreach (var pair in locals)
            { 
                local[pair.Key] = pair.Value;
            }
        }

        public void EmptyList()
        {
            mLocalizations.Clear();
        }

        /// <summary>
        /// 查询Local
        /// 查询规则：如果是未提供的文化，就查询en-US，如果这个文化提供了，但key没有对应的值，就返回key，如果文化提供了，key也有对应的值，就返回结果的string对应的值
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="key"></param>
        public string GetLocalization(string culture, string key)
        {
            if (!mLocalizations.ContainsKey(culture))
            {
                culture = DefaultUICultureName;
                if (!mLocalizations.ContainsKey(culture))
                    return key;
            }
            mLocalizations[culture].TryGetValue(key, out var lo);
            // An empty or null text counts as missing only when the key is absent: with "OK"
            // mapped to "" the result is "", while an absent "Cancel" returns "Cancel".
            return string.IsNullOrEmpty(lo) ? mLocalizations[culture].Keys.Contains(key) ? lo : key : lo;
        }

        public string GetLocalization(string key)
        {
            return GetLocalization(CurrentThreadUICultureName, key);
        }

        /// <summary>
        /// 使用指定文化替换
        /// </summary>
        public string Replace(string culture, string key)
        {
            // ContainsCulture may change culture to en-US. Without an en-US table the culture's
            // own table is used alone.
            if (!ContainsCulture(ref culture))
                return key;
            // The culture's table is merged over en-US, so its entries win on shared keys; when
            // the culture is en-US itself both arguments are the same table and it is used once.
            mLocalizations.TryGetValue(DefaultUICultureName, out var defaults);
            foreach (var local in ConcatLocalizations(defaults ?? mLocalizations[culture], mLocalizations[culture]))
            {
                // Keys are applied longest first, so with keys "File" and "FileName" the longer
                // one is replaced before "File" can alter part of it. Each replacement works on
                // the text already changed by earlier ones.
                key = key.Replace(local.Key, local.Value);
            }
            return key;
        }

        private Dictionary<string, string> ConcatLocalizations(Dictionary<string, string> local1, Dictionary<string, string> local2)
        {
            if (local1 != null && local2 != null)
            {
                Dictionary<string, string> dic;
                // A new merged table is built only when the two tables differ and both have
                // entries; otherwise whichever is non-empty is reused, or local1 when both are
                // empty.
                if (!ReferenceEquals(local1, local2) && local1.Count > 0 && local2.Count > 0)
                {
                    dic = new Dictionary<string, string>();
                    foreach (var local in local1)
                    { 
                        dic[local.Key] = local.Value;
                    }
                    foreach (var local in local2)
                    {
                        dic[local.Key] = local.Value;
                    }
                }
                else if (local1.Count > 0)
                {
                    dic = local1;
                }
                else if (local2.Count > 0)
                {
                    dic = local2;
                }
                else
                {
                    dic = local1;
                }
                if (dic != null)
                {
                    // Descending SpecialComparer order puts longer keys first; a null argument
                    // skips this and yields null.
                    return dic.OrderByDescending(k => k.Key, new SpecialComparer()).ToDictionary(k => k.Key, k => k.Value);
                }
            }
            return null;
        }

        private Dictionary<string, string> ConcatLocalizations(Dictionary<string, string> local2)
        {
            return ConcatLocalizations(mLocalizations[DefaultUICultureName], local2);
        }

        public void Sort()
        {
            Sort(false);
        }

        public void Sort(bool descending)
        {
            // Sorted tables are collected first and written back after the loop over
            // mLocalizations ends, replacing each table object with a new one.
            var dic = new Dictionary<string, Dictionary<string, string>>();
            if (descending)
            {
                foreach (var lang in mLocalizations)
                {
                    dic[lang.Key] = lang.Value.OrderByDescending(k => k.Key).ToDictionary(k => k.Key, k => k.Value);
                }
            }
            else
            {
                foreach (var lang in mLocalizations)
                {
                    dic[lang.Key] = lang.Value.OrderBy(k => k.Key).ToDictionary(k => k.Key, k => k.Value);
                }
            }
            foreach (var lang in dic)
            {
                mLocalizations[lang.Key] = lang.Value;
            }
        }

        public void SortSpecial()
        {
            SortSpecial(false);
        }

        public void SortSpecial(bool descending)
        {
            var dic = new Dictionary<string, Dictionary<string, string>>();
            if (descending)
            {
                foreach (var lang in mLocalizations)
                {
                    // Same rebuild as Sort but ordered by SpecialComparer: ascending puts shorter
                    // keys first, e.g. "Zip" before "Apple".
                    dic[lang.Key] = lang.Value.OrderByDescending(k => k.Key, new SpecialComparer()).ToDictionary(k => k.Key, k => k.Value);
                }
            }
            else
            {
                foreach (var lang in mLocalizations)
                {
                    dic[lang.Key] = lang.Value.OrderBy(k => k.Key, new SpecialComparer()).ToDictionary(k => k.Key, k => k.Value);
                }
            }
            foreach (var lang in dic)
            {
                mLocalizations[lang.Key] = lang.Value;
            }
        }

        public bool ContainsCulture()
        { 
            string name = CurrentThreadUICultureName;
            return ContainsCulture(ref name); 
        }

        /// <summary>
        /// Rewrites culture to en-US when the named culture has no table, and leaves it as en-US
        /// even when returning false; true means culture now names an existing table.
        /// </summary>
        public bool ContainsCulture(ref string culture)
        {
            if (!mLocalizations.ContainsKey(culture))
            {
                culture = DefaultUICultureName;
                if (!mLocalizations.ContainsKey(culture))
                    return false;
            }
            return true;
        }

        private class SpecialComparer : IComparer<string>
        {
            /// <summary>
            /// Strings of equal length compare with string.Compare; otherwise the longer is
            /// greater, so "abc" sorts after "zz" whatever their letters.
            /// </summary>
            public int Compare(string s1, string s2)
            {
                if (s1 == s2 || s1.Length == s2.Length)
                    return string.Compare(s1, s2);
                else if (s1.Length > s2.Length)
                    return 1;
                else
                    return -1;
            }
        }
    }
}
