/*
 * Searches a StringBuilder in place for a character or string, without first copying it to a
 * string, and finds the last occurrence of a character. The forward searches take a start index
 * and a count, where count 0 means up to the end. Matching is limited to the window ending at
 * min(Length, startIndex + count), and every search returns -1 when nothing matches.
 */
using System;
using System.Text;

namespace SeldaZa.Text
{
    public static class StringBuilderHelper
    {
        public static int IndexOf(this StringBuilder sb, char value)
        {
            return IndexOf(sb, value, 0, 0);
        }
        public static int IndexOf(this StringBuilder sb, char value, int startIndex)
        {
            return IndexOf(sb, value, startIndex, 0);
        }
        /// <summary>
        /// Example: with Length 10, startIndex 2 and count 3 the window ends at 5, so positions 2
        /// to 4 are checked. A startIndex at or past the window end returns -1 without scanning.
        /// </summary>
        public static int IndexOf(this StringBuilder sb, char value, int startIndex, int count)
        {
            int Length = count == 0 ? sb.Length : Math.Min(sb.Length, startIndex + count);
            int valueLen = 1;
            if (startIndex + valueLen <= Length)
            {
                for (int i = startIndex; i < Length; ++i)
                {
                    if (sb[i] == value)
                        return i;
                }
            }

            return -1;
        }
        public static int IndexOf(this StringBuilder sb, string value)
        {
            return IndexOf(sb, value, 0, 0, false);
        }
        public static int IndexOf(this StringBuilder sb, string value, int startIndex)
        {
            return IndexOf(sb, value, startIndex, 0, false);
        }
        public static int IndexOf(this StringBuilder sb, string value, int startIndex, int count)
        {
            return IndexOf(sb, value, startIndex, count, false);
        }

        /// <summary>
        /// A match must fit entirely inside the window: the inner loop stops at the window end, and
        /// only a full run of value.Length characters counts. Example: searching "abcabc" for "ca"
        /// from 0, position 2 matches 'c' and position 3 matches 'a', so 2 is returned.
        /// </summary>
        public static int IndexOf(this StringBuilder sb, string value, int startIndex, int count, bool ignoreCase)
        {
            if (sb == null)
                throw new ArgumentNullException("sb");
            if (value == null)
                throw new ArgumentNullException("value");
            if (startIndex < 0)
                throw new ArgumentOutOfRangeException("startIndex");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            int Length = count == 0 ? sb.Length : Math.Min(sb.Length, startIndex + count);
            int valueLen = value.Length;
            if (ignoreCase)
            {
                if (startIndex + valueLen <= Length)
                {
                    for (int i = startIndex; i < Length; ++i)
                    {
                        // The case-insensitive comparison uses char.ToLower with the current
                        // culture, one character at a time.
                        if (sb[i] == value[0] || char.ToLower(sb[i]) == char.ToLower(value[0]))
                        {
                            int index = 1;
                            while (index < valueLen && i + index < Length && (sb[i + index] == value[index] || char.ToLower(sb[i + index]) == char.ToLower(value[index])))
                            {
                                ++index;
                            }
                            if (index == valueLen)
                                return i;
                        }
                    }
                }
            }
            else
            {
                if (startIndex + valueLen <= Length)
                {
                    for (int i = startIndex; i < Length; ++i)
                    {
                        if (sb[i] == value[0])
                        {
                            int index = 1;
                            while (index < valueLen && i + index < Length && sb[i + index] == value[index])
                            {
                                ++index;
                            }
                            if (index == valueLen)
                                return i;
                        }
                    }
                }
            }

            return -1;
        }
        /// <summary>
        /// Scans backward from the last character, so it returns the highest index of value, or -1
        /// for an empty builder.
        /// </summary>
        public static int LastIndexOf(this StringBuilder sb, char value)
        {
            for (int i = sb.Length - 1; i >= 0; --i)
            {
                if (sb[i] == value)
                    return i;
            }

            return -1;
        }
    }
}
