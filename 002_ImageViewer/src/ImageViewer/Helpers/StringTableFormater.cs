/*
 * Expands the brace tokens in localized strings into text. GetRanges finds each token's span.
 * Format then splits every token into a selector, an object name and '|' modifiers, and uses the
 * selector's index to pick an argument. Selector flags can drop the token when the argument's
 * gender, number or vowel flag does not fit. Otherwise a value is produced and reshaped by the
 * modifiers that match the game's language. GenericInfo, SimInfo and ObjInfo supply names and
 * grammatical features through IObjInfo. Sentence-start capitalization looks back over the output
 * built so far.
 */
using Sims4.GameSetup;
using Sims4.GameData.Enums;
using Sims4.Localization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;

namespace ImageViewer.Helpers
{
    public static class StringTableFormater
    {
        /// <summary>
        /// Values are ordered NotSet &lt; Set &lt; Exclude, and Format tests "&gt; NotSet" to tell
        /// whether a flag was given at all.
        /// </summary>
        private enum SelectorFlags
        {
            NotSet,
            Set,
            Exclude
        }

        /// <summary>
        /// Marks one token: start is the index of its '{' and end is one past its '}', so Length
        /// counts both braces.
        /// </summary>
        private struct TextRange
        {
            public int start;
            public int end;

            public TextRange(int start, int end)
            {
                this.start = start;
                this.end = end;
            }

            public int Length => this.end - this.start;

            public string GetText(string s)
            {
                // Strips the braces: a token "{0.Number}" at 0..10 gives Substring(1, 8) =
                // "0.Number", and "{}" gives "".
                if (this.end - this.start - 2 <= 0) return "";
                return s.Substring(this.start + 1, this.end - this.start - 2);
            }

            public string GetOuterText(string s)
            {
                return s.Substring(this.start, this.end - this.start);
            }
        }

        private struct Selector
        {
            public string Original { get; private set; }
            public SelectorFlags Male { get; private set; }
            public SelectorFlags Female { get; private set; }
            public SelectorFlags Singular { get; private set; }
            public SelectorFlags Plural { get; private set; }
            public SelectorFlags Vowel { get; private set; }
            public bool HasSelector { get; private set; }
            public int Index { get; private set; }

            /// <summary>
            /// Each letter M, F, S, P or V sets its flag, and a '!' makes only the next letter
            /// Exclude. The first digit starts the index, which is parsed from the rest of the
            /// string with NumberStyles.None, so any trailing non-digit throws a FormatException.
            /// For example, "!M0" gives Male = Exclude, Index 0 and HasSelector true. Other
            /// characters set no flag but still set HasSelector.
            /// </summary>
            public static Selector Parse(string selector)
            {
                Selector s = default(Selector);
                s.Original = selector;
                s.Index = 0;
                s.Male = SelectorFlags.NotSet;
                s.Female = SelectorFlags.NotSet;
                s.Singular = SelectorFlags.NotSet;
                s.Plural = SelectorFlags.NotSet;
                s.Vowel = SelectorFlags.NotSet;
                s.HasSelector = false;

                var count = selector.Length;
                bool exclude = false;
                bool breakOut = false;
                for (int i = 0; i < count; i++)
                {
                    char c = selector[i];
                    var flags = exclude ? SelectorFlags.Exclude : SelectorFlags.Set;
                    switch (c)
                    {
                        case '!':
                            exclude = true;
                            // The continue skips the reset below, so the exclusion carries over to
                            // the following letter.
                            continue;
                        case 'M':
                            s.Male = flags;
                            break;
                        case 'F':
                            s.Female = flags;
                            break;
                        case 'S':
                            s.Singular = flags;
                            break;
                        case 'P':
                            s.Plural = flags;
                            break;
                        case 'V':
                            s.Vowel = flags;
                            break;

                        default:
                            if (c >= '0' && c <= '9')
                            {
                                breakOut = true;
                                s.Index = Int32.Parse(selector.Substring(i), NumberStyles.None);
                            }
                            break;
                    }

                    // Breaking here comes before HasSelector is set, so a bare index such as "0"
                    // leaves HasSelector false and Format treats the object name as a value kind
                    // rather than literal text.
                    if (breakOut) break;

                    exclude = false;
                    if (!s.HasSelector) s.HasSelector = true;
                }

                return s;
            }
        }

        /// <summary>
        /// Stands in for the argument when Format gets no arguments. The name tables hold 22 slots
        /// indexed by locale code, and only some slots are filled; an empty slot yields the
        /// "&lt;KEY&gt;" placeholder.
        /// </summary>
        public class GenericInfo : IObjInfo
        {
            private static readonly string[] empty_names = new string[22];
            private static readonly string[] obj_names = new string[] { "Object", null, null, null, null, null, null, "Objet", null, null, null, null, null, null, null, null, null, null, null, null, null, null };
            private static readonly string[] sim_names = new string[] { "this household", null, null, null, null, null, null, "ce foyez", null, null, null, null, null, null, null, null, null, null, null, null, null, null };
            private static readonly string[] sim_firstnames = new string[] { "this Sim", null, null, null, null, null, null, "ce Sim", null, null, null, null, null, null, null, null, null, null, null, null, null, null };

            private string locale;
            private int locale_index;

            public GenericInfo(string locale = null)
            {
                this.locale = locale;
                // The index comes from LocaleCodes for at most the first two letters of the
                // locale; a null locale passes null on.
                this.locale_index = (int)LocaleCodes.GetLocaleCode(locale?.Substring(0, Math.Min(locale.Length, 2)));
            }

            /// <summary>
            /// Name reads the object table, SimName and SimLastName share the household table, and
            /// SimFirstName reads the first-name table. Any other key, such as "OccultPoints",
            /// gives "&lt;OCCULTPOINTS&gt;".
            /// </summary>
            public string this[string key]
            {
                get
                {
                    string text;
                    switch (key)
                    {
                        case "Name":
                            text = obj_names[locale_index];
                            break;

                        case "SimName":
                        case "SimLastName":
                            text = sim_names[locale_index];
                            break;

                        case "SimFirstName":
                            text = sim_firstnames[locale_index];
                            break;

                        default:
                            return "<" + key.ToUpper() + ">";
                    }

                    if (text == null) return "<" + key.ToUpper() + ">";
                    return text;
                }
            }

            /// <summary>
            /// Format reads names only through the indexer, so Name is never called for generic
            /// text.
            /// </summary>
            string IObjInfo.Name => throw new NotSupportedException();
            /// <summary>
            /// Fixed features, so selectors always see a male, singular argument that does not
            /// start with a vowel.
            /// </summary>
            public SimGender Gender => SimGender.Male;
            public bool IsSingular => true;
            public bool IsPlural => false;
            public bool StartWithVowel => false;
        }

        /// <summary>
        /// Describes a Sim whose names start out as bracketed placeholders until they are set; the
        /// indexer maps SimName to the household Name.
        /// </summary>
        public class SimInfo : IObjInfo
        {
            public string Name { get; set; }
            public string LastName { get; set; }
            public string FirstName { get; set; }
            public SimGender Gender { get; set; }
            public SimAge Age { get; set; }

            public SimInfo() : this(SimGender.Male, SimAge.YoungAdult)
            { }

            public SimInfo(SimGender gender, SimAge age)
            {
                this.Name = "<HOUSEHOLD NAME>";
                this.FirstName = "<FIRST NAME>";
                this.LastName = "<LAST NAME>";
                this.Gender = gender;
                this.Age = age;
            }

            /// <summary>
            /// A Sim always counts as singular, not plural, and not starting with a vowel.
            /// </summary>
            bool IObjInfo.IsSingular => true;
            bool IObjInfo.IsPlural => false;
            bool IObjInfo.StartWithVowel => false;

            public string this[string key]
            {
                get
                {
                    switch (key)
                    {
                        case "SimName":
                            return this.Name;
                        case "SimLastName":
                            return this.LastName;
                        case "SimFirstName":
                            return this.FirstName;
                    }
                    return "<" + key.ToUpper() + ">";
                }
            }
        }

        /// <summary>
        /// Reads an optional trailing grammar code after the last '|', which may be one or two
        /// characters. "pomme|FV" gives Name "pomme", Female, StartWithVowel. "table|M" gives Name
        /// "table", Male. A code that sets nothing, such as "lit|" or "x|Q", or one longer than two
        /// characters, leaves the whole string as Name. IsPlural is never assigned, so it stays
        /// false and IsSingular is true.
        /// </summary>
        public class ObjInfo : IObjInfo
        {
            public ObjInfo(string objName)
            {
                if (objName != null)
                {
                    var code = objName.LastIndexOf('|');
                    var length = objName.Length - code;
                    if (code != -1 && length <= 3)
                    {
                        var parsed = false;
                        if (length > 1)
                        {
                            switch (objName[code + 1])
                            {
                                case 'F':
                                    this.Gender = SimGender.Female;
                                    parsed = true;
                                    break;

                                case 'M':
                                    this.Gender = SimGender.Male;
                                    parsed = true;
                                    break;

                                default:
                                    // An unknown first letter still sets Male, but it does not
                                    // mark the code as parsed on its own.
                                    this.Gender = SimGender.Male;
                                    break;
                            }
                        }

                        // The 'V' counts whatever the first letter is, so "x|QV" also strips the
                        // suffix.
                        if (length == 3 && objName[code + 2] == 'V')
                        {
                            parsed = true;
                            this.StartWithVowel = true;
                        }

                        if (parsed)
                        {
                            this.Name = objName.Substring(0, code);
                            return;
                        }
                    }
                }

                this.Name = objName;
            }

            public string Name { get; }
            public SimGender Gender { get; }
            public bool IsSingular => !this.IsPlural;
            public bool IsPlural { get; }
            public bool StartWithVowel { get; }
            /// <summary>
            /// Only "ObjectName" maps to a value; any other key comes back unchanged, without
            /// brackets.
            /// </summary>
            public string this[string key]
            {
                get
                {
                    if (key == "ObjectName")
                    {
                        return this.Name;
                    }
                    return key;
                }
            }
        }

        /// <summary>
        /// Everything Format reads from an argument: the gender, number and vowel features checked
        /// by selectors, and names looked up by key.
        /// </summary>
        public interface IObjInfo
        {
            string Name { get; }
            SimGender Gender { get; }
            bool IsSingular { get; }
            bool IsPlural { get; }
            bool StartWithVowel { get; }
            string this[string key] { get; }
        }

        /// <summary>
        /// Scans from the first '{'. For each '{' it looks ahead for a closing '}' that is not
        /// followed by a second '}', so a doubled "}}" is passed over. A '{' directly after another
        /// is an escaped pair, which is consumed and produces no range; a later '{' inside a token
        /// is ignored. A '{' with no closing brace yields nothing. For example, "Hi {0.SimName}!"
        /// gives the single range 3..14.
        /// </summary>
        private static TextRange[] GetRanges(string s)
        {
            int num = s.IndexOf('{');

            if (num != -1)
            {
                List<TextRange> ranges = new List<TextRange>(2);

                int accolade = 0;
                var slen = s.Length;
                for (int i = num; i < slen; i++)
                {
                    var c = s[i];

                    if (c == '{')
                    {
                        accolade++;

                        for (var j = i + 1; j < slen; j++)
                        {
                            var r = s[j];

                            if (r == '{')
                            {
                                if (j != i + 1) continue;

                                accolade--;
                                // Jumping to j makes the loop continue after the scanned part, so
                                // one brace is never counted by two ranges.
                                i = j;
                                break;
                            }
                            else if (r == '}')
                            {
                                if (j + 1 >= slen || s[j + 1] != '}')
                                {
                                    accolade--;
                                    ranges.Add(new TextRange(i, j + 1));
                                    i = j;
                                    break;
                                }
                            }
                        }
                    }
                }

                return ranges.ToArray();
            }

            return new TextRange[0];
        }

        private static TextRange GetNextRange(string s)
        {
            return new TextRange();
        }

        /// <summary>
        /// Uses non-generic mode, where Sim and object names become "&lt;KEY&gt;" placeholders.
        /// </summary>
        public static string Format(string format, params object[] args)
        {
            return Format(format, args, false);
        }

        /// <summary>
        /// With no ranges the format comes back unchanged. Otherwise the literal text between
        /// ranges is copied as it is, including escaped "{{" pairs, which are not unescaped. Each
        /// range is either replaced by its value or dropped.
        /// </summary>
        public static string Format(string format, object[] args, bool genericFormat)
        {
            var ranges = GetRanges(format);

            if (ranges.Length != 0)
            {
                var sb = new StringBuilder();
                int last = 0;
                // The two-letter game language is compared with the prefixes of modifiers.
                string language = GameInfoBasic.Default.Locale.Substring(0, 2);
                GenericInfo genericInfo = null;

                foreach (var range in ranges)
                {
                    if (range.Length == 0) continue;

                    string text = range.GetText(format);
                    // Token layout is "selector.objectName|mod|mod". "{M0.il}" gives selector
                    // "M0", object name "il" and no modifiers. A token without a '.' makes
                    // Substring(0, -1) throw, and that happens outside the try below.
                    int dot = text.IndexOf('.');
                    int pipe = text.IndexOf('|', dot + 1);
                    var selector = Selector.Parse(text.Substring(0, dot));
                    dot++;
                    string objectName = text.Substring(dot, (pipe == -1) ? (text.Length - dot) : (pipe - dot));
                    string[] modifiers = (pipe != -1) ? text.Substring(pipe + 1).Split('|') : null;
                    int index = selector.Index;

                    if (last != range.start)
                    {
                        sb.Append(format, last, range.start - last);
                    }
                    // last moves past the range before the selector checks, so a range that is
                    // skipped later leaves no text behind.
                    last = range.end;

                    IObjInfo info;
                    // With no arguments, every range shares one GenericInfo, built on first use
                    // from the game locale.
                    if (args == null || args.Length == 0)
                    {
                        if (genericInfo == null)
                        {
                            genericInfo = new GenericInfo(GameInfoBasic.Default.Locale);
                        }
                        info = genericInfo;
                    }
                    else
                    {
                        // Casting through 'as' gives null for values such as numbers or an index past
                        // the arguments, and a null info skips the selector checks.
                        info = index < args.Length ? args[index] as IObjInfo : null;
                    }

                    string value = null;
                    if (!selector.HasSelector)
                    {
                        // Any failure inside, such as missing arguments, a wrong boxed type in a
                        // cast, or a null info for "OccultPoints", turns into the "<OBJECTNAME>"
                        // placeholder.
                        try
                        {
                            bool generic = false;
                            switch (objectName)
                            {
                                case "Number":
                                    value = args[index].ToString();
                                    break;
                                case "Money":
                                    // The cast needs a boxed int exactly; any other numeric type
                                    // throws and falls to the placeholder.
                                    value = CurrencyUtility.ToSimoleon((int)args[index], null, false);
                                    break;
                                case "String":
                                    // A non-string argument gives null, which appends nothing to
                                    // the output.
                                    value = args[index] as string;
                                    break;
                                case "DayOfWeekLong":
                                    value = ((DateTime)args[index]).ToString("dddd");
                                    break;
                                case "DayOfWeekShort":
                                    value = ((DateTime)args[index]).ToString("ddd");
                                    break;
                                case "DateLong":
                                    value = ((DateTime)args[index]).ToLongDateString();
                                    break;
                                case "DateShort":
                                    value = ((DateTime)args[index]).ToShortDateString();
                                    break;
                                case "TimeLong":
                                    value = ((DateTime)args[index]).ToLongTimeString();
                                    break;
                                case "TimeShort":
                                    value = ((DateTime)args[index]).ToShortTimeString();
                                    break;
                                case "Timespan":
                                    value = ((TimeSpan)args[index]).ToString();
                                    break;
                                case "SimName":
                                case "SimFirstName":
                                case "SimLastName":
                                    // Name kinds are resolved only in generic mode, from the
                                    // chosen info; a null info there throws and is caught.
                                    generic = true;
                                    break;
                                case "OccultPoints":
                                    value = info[objectName];
                                    break;
                                case "ObjectName":
                                    generic = true;
                                    break;
                                default:
                                    value = "<" + objectName.ToUpper() + ">";
                                    break;
                            }

                            if (generic)
                            {
                                if (genericFormat)
                                {
                                    value = info[objectName];
                                    if (info is GenericInfo)
                                    {
                                        // Phrases from GenericInfo are capitalized when they start
                                        // a sentence in the output built so far.
                                        value = Capitalize(value, ShouldCapitalize(sb, sb.Length));
                                    }
                                }
                                else
                                {
                                    value = "<" + objectName.ToUpper() + ">";
                                }
                            }
                        }
                        catch
                        {
                            value = "<" + objectName.ToUpper() + ">";
                        }
                    }
                    else
                    {
                        value = objectName;
                    }

                    if (info != null)
                    {
                        // M, F, S and P keep the range only when the argument matches them, and
                        // after '!' only when it does not.
                        if ((selector.Male > SelectorFlags.NotSet && (info.Gender == SimGender.Male) == (selector.Male == SelectorFlags.Exclude))
                            || (selector.Female > SelectorFlags.NotSet && (info.Gender == SimGender.Female) == (selector.Female == SelectorFlags.Exclude))
                            || (selector.Singular > SelectorFlags.NotSet && info.IsSingular == (selector.Singular == SelectorFlags.Exclude))
                            || (selector.Plural > SelectorFlags.NotSet && info.IsPlural == (selector.Plural == SelectorFlags.Exclude)))
                        {
                            // Skipping here drops the token, and its text, from the output
                            // entirely. For example, with a female argument, "{M0.il}{F0.elle}"
                            // outputs just "elle".
                            continue;
                        }

                        // V keeps the token only for an argument flagged as starting with a vowel,
                        // and !V only for one that is not.
                        if (selector.Vowel > SelectorFlags.NotSet)
                        {
                            // Tests the argument's vowel flag, such as the "V" of "pomme|FV".
                            if (info.StartWithVowel)
                            {
                                if (selector.Vowel == SelectorFlags.Exclude) continue;
                            }
                            else if (selector.Vowel == SelectorFlags.Set)
                            {
                                continue;
                            }
                        }
                    }

                    // Each modifier is "llName" or "llName/a/b". The first two letters must equal
                    // the game language, or "xx" for any language, and the rest picks the action.
                    // Modifiers run in order, each on the result of the one before.
                    if (modifiers != null && modifiers.Length != 0)
                    {
                        foreach (var modifier in modifiers)
                        {
                            var parts = modifier.Split('/');
                            var lang = parts[0].Substring(0, 2);
                            if (lang == "xx" || lang == language)
                            {
                                switch (parts[0].Substring(2))
                                {
                                    case "An":
                                        // With "enAn", the value "apple" becomes "an apple", or
                                        // "An apple" at a sentence start.
                                        if (lang != "en") break;
                                        if (CheckIfVowel(value))
                                        {
                                            value = Capitalize("an ", ShouldCapitalize(sb, sb.Length)) + value;
                                        }
                                        else
                                        {
                                            value = Capitalize("a ", ShouldCapitalize(sb, sb.Length)) + value;
                                        }
                                        break;

                                    case "HouseholdNamePlural":
                                        // Appends "s" in any language that passes the prefix test.
                                        value += "s";
                                        break;

                                    case "Possessive":
                                        // Prefixes "de " only under a French language code.
                                        if (lang != "fr") break;
                                        value = Capitalize("de ", ShouldCapitalize(sb, sb.Length)) + value;
                                        break;

                                    case "Upper":
                                        // Uppercases only the first character, not the whole
                                        // value.
                                        value = Capitalize(value, true);
                                        break;

                                    case "Vowel":
                                        // Picks a prefix by the value's first letter:
                                        // "xxVowel/l'/le " turns "arbre" into "l'arbre" and "chat"
                                        // into "le chat". A missing part leaves the value as it
                                        // is.
                                        if (CheckIfVowel(value))
                                        {
                                            if (parts.Length > 1) value = parts[1] + value;
                                        }
                                        else if (parts.Length > 2)
                                        {
                                            value = parts[2] + value;
                                        }
                                        break;
                                }
                            }
                        }
                    }

                    sb.Append(value);
                }

                // Copies the text after the last range.
                sb.Append(format, last, format.Length - last);
                return sb.ToString();
            }

            return format;
        }

        /// <summary>
        /// Treats A, E, I, O, U and Y as vowels, in either case; accented letters do not count, and
        /// an empty string throws.
        /// </summary>
        private static bool CheckIfVowel(string s)
        {
            char c = char.ToUpperInvariant(s[0]);
            if (c <= 'E')
            {
                if (c == 'A' || c == 'E')
                {
                    return true;
                }
            }
            else if (c == 'I' || c == 'O' || c == 'U' || c == 'Y')
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uppercases only the first character with the current culture; an empty string throws
        /// when condition is true.
        /// </summary>
        private static string Capitalize(string s, bool condition = true)
        {
            if (condition)
            {
                return s.Substring(0, 1).ToUpper() + s.Substring(1);
            }
            return s;
        }

        /// <summary>
        /// Walks back from start - 1 over whitespace. It returns true when nothing precedes or when
        /// the previous non-space character is '.', '!', '?' or ';'. Index 0 is never examined:
        /// reaching it counts as the start of the text. So "Hi. " at 4 gives true, and "Hi " at 3
        /// gives false.
        /// </summary>
        private static bool ShouldCapitalize(string s, int start)
        {
            if (start == 0)
            {
                return true;
            }
            start--;
            while (start > 0)
            {
                if (char.IsWhiteSpace(s[start]))
                {
                    start--;
                }
                else
                {
                    break;
                }
            }
            if (start <= 0)
            {
                return true;
            }
            char c = s[start];
            if (c <= '.')
            {
                if (c == '!' || c == '.')
                {
                    return true;
                }
            }
            else if (c == ';' || c == '?')
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test run on the output built so far; Format passes sb.Length to check the text just
        /// before the current token.
        /// </summary>
        private static bool ShouldCapitalize(StringBuilder s, int start)
        {
            if (start == 0)
            {
                return true;
            }
            start--;
            while (start > 0)
            {
                if (char.IsWhiteSpace(s[start]))
                {
                    start--;
                }
                else
                {
                    break;
                }
            }
            if (start <= 0)
            {
                return true;
            }
            char c = s[start];
            if (c <= '.')
            {
                if (c == '!' || c == '.')
                {
                    return true;
                }
            }
            else if (c == ';' || c == '?')
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces each literal two-character backslash-n sequence with Environment.NewLine; null,
        /// empty or whitespace-only input is returned unchanged.
        /// </summary>
        public static string ExpandLines(string s)
        {
            if (!string.IsNullOrWhiteSpace(s))
            {
                return s.Replace("\\n", Environment.NewLine);
            }

            return s;
        }

        /// <summary>
        /// Changes the builder in place and returns that same builder.
        /// </summary>
        public static StringBuilder ExpandLines(StringBuilder sb)
        {
            return sb.Replace("\\n", Environment.NewLine);
        }
    }
}
