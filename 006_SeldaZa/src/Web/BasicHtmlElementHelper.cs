/*
 * Decodes a fixed set of HTML character references and tests whether an element carries a set of
 * classes. UnEscapeText walks the text from left to right, finds each '&' and passes its position
 * to ReplaceEscape, which rewrites the reference in place inside a StringBuilder. References
 * outside the set stay as they are. The SBIndexOf overloads search a StringBuilder within an
 * optional window and support this rewriting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SeldaZa.Web
{
    public static class BasicHtmlElementHelper
    {

































        #region UnEscapeText
        public static string UnEscapeText(string text)
        {
            var sb = new StringBuilder(text);

            int i = 0;
            while (i < sb.Length)
            {
                var x = SBIndexOf(sb, '&', i);
                if (x == -1)
                    break;

                ReplaceEscape(sb, x);
                // Scanning resumes one past the replaced character. This is why "&amp;lt;" becomes
                // "&lt;" and not "<": the '&' just produced is not looked at again.
                i = x + 1;
            }
            return sb.ToString();
        }


        /// <summary>
        /// Rewrites the given builder in place and returns that same instance, so the caller's
        /// builder is changed as well.
        /// </summary>
        public static StringBuilder UnEscapeText(StringBuilder sb)
        {
            int i = 0;
            while (i < sb.Length)
            {
                var x = SBIndexOf(sb, '&', i);
                if (x == -1)
                    break;
                ReplaceEscape(sb, x);
                i = x + 1;
            }
            return sb;
        }





        /// <summary>
        /// Each test limits the search window to the reference's own length from pos, so a match
        /// can only begin exactly at pos. The first match is replaced by inserting its character
        /// before it and removing the reference. With "a&amp;lt;b" and pos 1, the insert gives
        /// "a&lt;&amp;lt;b", and removing four characters from index 2 leaves "a&lt;b".
        /// </summary>
        private static StringBuilder ReplaceEscape(StringBuilder sb, int pos)
        {
            if (SBIndexOf(sb, "&amp;", pos, 5) != -1)
            {
                return sb.Insert(pos, "&").Remove(pos + 1, 5);
            }

            if (SBIndexOf(sb, "&eacute;", pos, 8) != -1)
            {
                return sb.Insert(pos, "é").Remove(pos + 1, 8);
            }
            if (SBIndexOf(sb, "&ecirc;", pos, 7) != -1)
            {
                return sb.Insert(pos, "ê").Remove(pos + 1, 7);
            }
            if (SBIndexOf(sb, "&nbsp;", pos, 6) != -1)
            {
                // &nbsp; becomes a plain space, not U+00A0.
                return sb.Insert(pos, ' ').Remove(pos + 1, 6);
            }

            if (SBIndexOf(sb, "&lt;", pos, 4) != -1)
            {
                return sb.Insert(pos, '<').Remove(pos + 1, 4);
            }
            if (SBIndexOf(sb, "&#60;", pos, 5) != -1)
            {
                return sb.Insert(pos, '<').Remove(pos + 1, 5);
            }
            if (SBIndexOf(sb, "&gt;", pos, 4) != -1)
            {
                return sb.Insert(pos, '>').Remove(pos + 1, 4);
            }
            if (SBIndexOf(sb, "&#62;", pos, 5) != -1)
            {
                return sb.Insert(pos, '>').Remove(pos + 1, 5);
            }

            if (SBIndexOf(sb, "&#39;", pos, 5) != -1)
            {
                return sb.Insert(pos, '\'').Remove(pos + 1, 5);
            }

            // An '&' that starts none of the listed references is left untouched, and the caller
            // moves past it.
            return sb;
        }

        private static int SBIndexOf(StringBuilder sb, char value)
        {
            return SBIndexOf(sb, value, 0, 0);
        }
        private static int SBIndexOf(StringBuilder sb, char value, int startIndex)
        {
            return SBIndexOf(sb, value, startIndex, 0);
        }
        private static int SBIndexOf(StringBuilder sb, char value, int startIndex, int count)
        {
            // A count of zero searches to the end of the builder; any other count cuts the window
            // to count characters from startIndex, clipped to the builder's length.
            var end = count == 0 ? sb.Length : Math.Min(sb.Length, startIndex + count);
            var len = 1;
            if (startIndex + len <= end)
                for (int i = startIndex; i < end; i++)
                {
                    if (sb[i] == value)
                        return i;
                }
            return -1;
        }
        private static int SBIndexOf(StringBuilder sb, string value, int startIndex, int count)
        {
            var end = count == 0 ? sb.Length : Math.Min(sb.Length, startIndex + count);
            var len = value.Length;
            // Returns -1 at once when the window is shorter than the value being sought.
            if (startIndex + len <= end)
                for (int i = startIndex; i < end; i++)
                {
                    if (sb[i] == value[0])
                    {
                        int j = 1;
                        // Further characters are compared only while they stay inside the window,
                        // so a value that would run past end is not matched.
                        while (i + j < end && sb[i + j] == value[j])
                        {
                            j++;
                            if (j == len)
                                return i;
                        }
                    }
                }
            return -1;
        }
        #endregion


        public static bool HasClass(BasicHtmlElement element, string className)
        {
            // Both the element's classes and the requested names are split on whitespace,
            // including no-break space, and compared ignoring case. The result is true only when
            // every requested name is present: class "btn Primary" matches "primary btn" but not
            // "btn large", and an empty request or an element without classes gives false.
            var classNames = (element.ClassName ?? "").Split(new[] { ' ', '\t', '\r', '\n', '\u00A0' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
            var names = (className ?? "").Split(new[] { ' ', '\t', '\r', '\n', '\u00A0' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];

            if (classNames.Length > 0 && names.Length > 0)
            {
                int count = 0;
                foreach (var item in names)
                {
                    if (classNames.Contains(item, StringComparer.OrdinalIgnoreCase))
                    {
                        count++;
                    }
                }
                if (count > 0 && count == names.Length)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
