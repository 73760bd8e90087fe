/*
 * Strips any of several prefixes from the start of a string, repeatedly and without regard to
 * case.
 */
using System;

namespace SeldaZa.Text
{
    public static class TextTools
    {
        public static string TrimStart(this string text, params string[] value)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            if (value.Length > 0)
            {
                bool startmatches;
                var start = 0;
                var len = 0;
                var length = text.Length;
                // Each pass tries every prefix in order at the current start, and IndexOf with a
                // count equal to the prefix length can only match at start itself. Passes repeat
                // until one matches nothing. Example: "abABc" with "ab" gives "c".
                do
                {
                    startmatches = false;
                    for (int i = 0; i < value.Length; i++)
                    {
                        // Null or empty prefixes are skipped, so an empty prefix cannot match
                        // forever.
                        len = (value[i] ?? string.Empty).Length;
                        if (len > 0 && start + len <= length
                            && text.IndexOf(value[i], start, len, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            start += len;
                            // Consuming the whole string returns an empty string at once.
                            if (start < length)
                                startmatches = true;
                            else
                                return string.Empty;
                        }
                    }

                } while (startmatches);

                if (start > 0)
                {
                    return text.Substring(start);
                }
            }
            return text;
        }
    }
}
