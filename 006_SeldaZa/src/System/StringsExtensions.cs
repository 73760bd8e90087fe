/*
 * Adds single-character StartsWith and EndsWith checks and multi-text Trim, TrimStart and TrimEnd
 * methods for strings. The three public trims reject a null string, then pass flags to
 * TrimInternal saying which ends to strip.
 */
using System;
using System.Runtime.CompilerServices;

namespace System
{
    public static class StringsExtensions
    {
        #region Public Methods and Operators

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool StartsWith(this string s, char value)
        {
            // An empty string yields false before any index is read.
            return s.Length > 0 && s[0] == value;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool EndsWith(this string s, char value)
        {
            return s.Length > 0 && s[s.Length - 1] == value;
        }

        public static string Trim(this string s, params string[] trimTexts)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            return TrimInternal(s, true, true, trimTexts);
        }

        public static string TrimStart(this string s, params string[] trimTexts)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            return TrimInternal(s, true, false, trimTexts);
        }

        public static string TrimEnd(this string s, params string[] trimTexts)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            return TrimInternal(s, false, true, trimTexts);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns s unchanged when it is empty or when trimTexts is null or empty.
        /// </summary>
        private static string TrimInternal(string s, bool trimStart, bool trimEnd, params string[] trimTexts)
        {
            if (s.Length > 0 && trimTexts != null && trimTexts.Length > 0)
            {
                bool done;
                if (trimStart)
                {
                    // Passes repeat until one whole pass removes nothing. For example, "--=x" with
                    // {"-", "="}: the first pass cuts one "-", the second cuts "-" then "=", and
                    // the third finds no match, leaving "x".
                    do
                    {
                        done = false;
                        foreach (string trimText in trimTexts)
                        {
                            // Null and empty entries are skipped, because an empty text would
                            // match on every pass and the loop would never end.
                            if (trimText != null && trimText.Length > 0 && s.StartsWith(trimText))
                            {
                                s = s.Substring(trimText.Length);
                                done = true;
                            }
                        }
                    } while (done);
                }

                if (trimEnd)
                {
                    // End trimming works on the string already shortened by start trimming.
                    do
                    {
                        done = false;
                        foreach (string trimText in trimTexts)
                        {
                            if (trimText != null && trimText.Length > 0 && s.EndsWith(trimText))
                            {
                                s = s.Substring(0, s.Length - trimText.Length);
                                done = true;
                            }
                        }
                    } while (done);
                }
            }

            return s;
        }

        #endregion
    }
}
