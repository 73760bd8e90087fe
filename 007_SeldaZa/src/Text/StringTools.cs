/*
 * Wraps text to a pixel width by measuring it with WinForms TextRenderer, gzip-compresses strings
 * to Base64 and back, normalizes newlines to CRLF, and filters characters for URL-style names and
 * diacritic removal. The wrapping overloads split the text into pieces that each end at a
 * separator character. They append pieces while the measured line still fits; when one does not,
 * they insert a newline after the last space and indent the new line to match the current one. The
 * Graphics overloads repeat the same loop but measure against a given device context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SeldaZa.Text
{
    public static class StringTools
    {
        /// <summary>
        /// Characters a wrap piece may end on; the array is built on first use.
        /// </summary>
        private static char[] separators;

        /// <summary>
        /// Runs IndexOf for every separator and returns the smallest position found, or -1 when
        /// none occurs from startIndex on. Example: in "ab, c" from 0, ',' is at 2 and ' ' at 3, so
        /// 2 is returned.
        /// </summary>
        private static int GetIndexOfNextSeparator(string s, int startIndex)
        {
            if (separators == null)
                separators = new[] { ' ', ',', ';', ':', '\r', '\n', '-', '.', '!', '?' };
            var possibles = new int[separators.Length];
            for (var i = 0; i < separators.Length; i++)
            {
                possibles[i] = s.IndexOf(separators[i], startIndex);
            }
            return (from v in possibles
                    where v != -1
                    orderby v
                    select v).DefaultIfEmpty(-1).FirstOrDefault();
        }

        /// <summary>
        /// Returns spaces as wide as the leading indent of the last line of s, including a number
        /// marker such as "1." or "2)", so a wrapped continuation lines up under a list item's
        /// text. Example: the last line "  1. item" matches "  1. " and gives five spaces.
        /// </summary>
        private static string PreviousLinePadding(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                var lastNewLine = s.LastIndexOf('\n') + 1;
                // No padding for a first line that does not start with a space, or when s ends
                // with a newline and the last line is empty.
                if ((lastNewLine == 0 && s[0] != ' ') || lastNewLine == s.Length)
                    return string.Empty;
                // The pattern needs at least two spaces, or spaces on both sides of a number
                // marker; Match starts at the beginning of the last line and takes the first such
                // run it finds.
                var rex = new Regex(@"(\x20+(\d+[.)])?\x20+)");
                var m = rex.Match(s, lastNewLine);
                if (m.Success)
                    return string.Empty.PadRight(m.Length);
            }
            return string.Empty;
        }

        /// <summary>
        /// Wraps using SystemFonts.DefaultFont.
        /// </summary>
        public static string AdjustString(string text, int maxWidth, bool noPadding = false)
        {
            return AdjustString(text, SystemFonts.DefaultFont, maxWidth, false);
        }

        public static string AdjustString(string text, Font font, int maxWidth, bool noPadding = false)
        {
            // Null or empty text, or a non-positive maxWidth, returns text unchanged; the font
            // check comes after, so a null font with empty text does not throw.
            if (string.IsNullOrEmpty(text) || maxWidth <= 0)
                return text;
            if (font == null)
                throw new ArgumentNullException("font");
            var maxSize = new Size(maxWidth, 0);
            var minSize = new Size(0, 0);

            int pos = 0;
            var noPaddingFormatFlag = noPadding ? TextFormatFlags.NoPadding : 0;

            //Split Text
            List<string> wordList = new List<string>();
            var wordIndex = -1;
            // Cuts text into pieces that each keep their trailing separator, so joining them
            // rebuilds the text exactly. Example: "Hello, big world" gives "Hello,", " ", "big "
            // and "world".
            while (pos < text.Length)
            {
                wordIndex = GetIndexOfNextSeparator(text, pos);
                if (wordIndex > -1)
                {
                    wordList.Add(text.Substring(pos, wordIndex + 1 - pos));
                    pos += wordIndex + 1 - pos;
                }

                else
                {
                    wordList.Add(text.Substring(pos, text.Length - pos));
                    pos = text.Length;
                }
            }

            string word;
            StringBuilder sb = new StringBuilder();
            string linePadding = string.Empty;

            // lineStart is the index in sb of the latest space character, where the next break
            // goes. pos stays equal to sb.Length, so pos + iword is the index a character of word
            // will have once it is appended.
            int lineStart = -1;
            pos = 0;
            // lastAddedSpaceIndex remembers which piece already caused a break attempt. If that
            // piece overflows again on the fresh line, previousSkippedDueFalseBreak makes the next
            // pass append it without measuring. This ends the retry loop and lets a piece too wide
            // for any line exceed maxWidth.
            bool previousSkippedDueFalseBreak = false;
            int lastAddedSpaceIndex = -1;
            // Text of the line being built, used only for measuring; after a break it holds
            // everything that follows the inserted newline.
            string currentText = string.Empty;
            for (int i = 0; i < wordList.Count; i++)
            {
                word = wordList[i];
                // Trailing spaces are trimmed before measuring, so a space that will end the line
                // does not count against the width; a piece is accepted only while the width stays
                // strictly below maxWidth.
                if (previousSkippedDueFalseBreak || TextRenderer.MeasureText(currentText + word.TrimEnd(' '), font, maxSize, noPaddingFormatFlag).Width < maxSize.Width)
                {
                    previousSkippedDueFalseBreak = false;
                    for (int iword = 0; iword < word.Length; iword++)
                    {
                        // Char.IsSeparator is true only for Unicode space, line and paragraph
                        // separators, so commas or dashes end pieces but never become break
                        // points.
                        if (Char.IsSeparator(word[iword]))
                            lineStart = pos + iword;
                    }

                    currentText += word;
                    sb.Append(word);
                    pos += word.Length;
                }

                else
                {

                    // The failed piece is retried: stepping i back makes the loop revisit it
                    // against the new line.
                    currentText = string.Empty;
                    // if Linebreak happens we start again
                    i = i - 1;
                    if (lastAddedSpaceIndex != i)
                    {
                        lastAddedSpaceIndex = i;
                        // A break needs a space at index 1 or later. Without one, no newline is
                        // inserted, but currentText is still cleared, so the retried piece is
                        // measured on its own.
                        if (lineStart > 0 && lineStart + 1 <= sb.Length)
                        {
                            //Insert Linebreak
                            if (!string.IsNullOrEmpty(linePadding = PreviousLinePadding(sb.ToString())))
                            {
                                sb.Insert(lineStart + 1, linePadding);
                                currentText = linePadding;
                                pos += linePadding.Length;
                                linePadding = null;
                            }
                            // The space at lineStart stays at the end of the upper line, and the
                            // newline goes right after it.
                            sb.Insert(lineStart + 1, '\n');
                            pos += 1;
                            // Rebuilds the measure line from the character after the newline to
                            // the end of sb, including the padding and any pieces appended after
                            // that space. Example: "one two three" with lineStart 7 gets a newline
                            // at index 8, and currentText becomes "three".
                            currentText = sb.ToString(lineStart + 2, sb.Length - lineStart - 2);

                        }
                    }
                    else
                    {
                        previousSkippedDueFalseBreak = true;
                    }
                }


            }
            return sb.ToString();
        }

        /// <summary>
        /// The wrapping uses font, and selectedSize is measured with the same font.
        /// </summary>
        public static string AdjustString(string text, System.Drawing.Font font, int maxWidth, bool noPadding, out System.Drawing.Size selectedSize)
        {
            string newString = AdjustString(text, font, maxWidth, false);
            selectedSize = TextRenderer.MeasureText(newString, font, new Size(maxWidth, 0));
            return newString;
        }

        public static string AdjustString(System.Drawing.Graphics graphics, string text, int maxWidth, bool noPadding = false)
        {
            return AdjustString(graphics, text, SystemFonts.DefaultFont, maxWidth, false);
        }

        /// <summary>
        /// Follows the same steps as the font-only overload, except that every width is measured
        /// through graphics, so a change to the wrapping loop has to be made in both copies.
        /// </summary>
        public static string AdjustString(System.Drawing.Graphics graphics, string text, Font font, int maxWidth, bool noPadding = false)
        {
            if (string.IsNullOrEmpty(text) || maxWidth <= 0)
                return text;
            if (font == null)
                throw new ArgumentNullException("font");
            var maxSize = new Size(maxWidth, 0);
            var minSize = new Size(0, 0);

            int pos = 0;
            var noPaddingFormatFlag = noPadding ? TextFormatFlags.NoPadding : 0;

            //Split Text
            List<string> wordList = new List<string>();
            var wordIndex = -1;
            while (pos < text.Length)
            {
                wordIndex = GetIndexOfNextSeparator(text, pos);
                if (wordIndex > -1)
                {
                    wordList.Add(text.Substring(pos, wordIndex + 1 - pos));
                    pos += wordIndex + 1 - pos;
                }

                else
                {
                    wordList.Add(text.Substring(pos, text.Length - pos));
                    pos = text.Length;
                }
            }

            string word;
            StringBuilder sb = new StringBuilder();
            string linePadding = string.Empty;

            int lineStart = -1;
            pos = 0;
            bool previousSkippedDueFalseBreak = false;
            int lastAddedSpaceIndex = -1;
            string currentText = string.Empty;
            for (int i = 0; i < wordList.Count; i++)
            {
                word = wordList[i];
                if (previousSkippedDueFalseBreak || TextRenderer.MeasureText(graphics, currentText + word.TrimEnd(' '), font, maxSize, noPaddingFormatFlag).Width < maxSize.Width)
                {
                    previousSkippedDueFalseBreak = false;
                    for (int iword = 0; iword < word.Length; iword++)
                    {
                        if (Char.IsSeparator(word[iword]))
                            lineStart = pos + iword;
                    }

                    currentText += word;
                    sb.Append(word);
                    pos += word.Length;
                }

                else
                {

                    currentText = string.Empty;
                    // if Linebreak happens we start again
                    i = i - 1;
                    if (lastAddedSpaceIndex != i)
                    {
                        lastAddedSpaceIndex = i;
                        if (lineStart > 0 && lineStart + 1 <= sb.Length)
                        {
                            //Insert Linebreak
                            if (!string.IsNullOrEmpty(linePadding = PreviousLinePadding(sb.ToString())))
                            {
                                sb.Insert(lineStart + 1, linePadding);
                                currentText = linePadding;
                                pos += linePadding.Length;
                                linePadding = null;
                            }
                            sb.Insert(lineStart + 1, '\n');
                            pos += 1;
                            currentText = sb.ToString(lineStart + 2, sb.Length - lineStart - 2);

                        }
                    }
                    else
                    {
                        previousSkippedDueFalseBreak = true;
                    }
                }


            }
            return sb.ToString();
        }

        /// <summary>
        /// Wraps with graphics and font, then measures the result with graphics and font.
        /// </summary>
        public static string AdjustString(System.Drawing.Graphics graphics, string text, System.Drawing.Font font, int maxWidth, bool noPadding, out System.Drawing.Size selectedSize)
        {
            string newString = AdjustString(graphics, text, font, maxWidth, false);
            selectedSize = TextRenderer.MeasureText(graphics, newString, font, new Size(maxWidth, 0));
            return newString;
        }

        /// <summary>
        /// The output is Base64 of a 4-byte length prefix followed by the gzip data. The prefix is
        /// the UTF-8 byte count of text in BitConverter's machine byte order, and DecompressString
        /// reads this layout back. Example: "abc" is 3 UTF-8 bytes, so the prefix holds 3.
        /// </summary>
        public static string CompressString(string text)
        {
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(text);
            var ms = new System.IO.MemoryStream();
            // leaveOpen is true so that ms can still be read after the GZipStream is disposed;
            // disposing it writes the final gzip block.
            using (var zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }

            // Rewinds before copying out; at this point ms.Length is the full compressed size.
            ms.Position = 0;
            var compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            var gzBuffer = new byte[compressed.Length + 4];
            System.Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            return Convert.ToBase64String(gzBuffer);
        }

        public static string DecompressString(string compressedText)
        {
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            using (var ms = new System.IO.MemoryStream())
            {
                // The prefix sizes the output buffer, and the compressed data starts at offset 4.
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                var buffer = new byte[msgLength];

                // Rewound so that the GZipStream reads the copied data from its start.
                ms.Position = 0;
                using (var zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress))
                {
                    // Read until the buffer is full or the stream ends.
                    int read = 0, n;
                    while (read < buffer.Length && (n = zip.Read(buffer, read, buffer.Length - read)) > 0)
                        read += n;
                }

                // If the gzip data ends early, the unfilled tail of buffer stays zero and decodes
                // as NUL characters.
                return System.Text.Encoding.UTF8.GetString(buffer);
            }
        }

        /// <summary>
        /// Each byte becomes the char with the same code, and before every byte at an even index an
        /// optional space and an optional "0x" are added. Example: bytes 65, 66 and 67 with both
        /// flags give " 0xAB 0xC".
        /// </summary>
        public static string ByteArray2String(byte[] bs, bool include0x, bool includeSpace)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < bs.Length; i++)
            {
                if (i % 2 == 0)
                {
                    if (includeSpace)
                        sb.Append(" ");
                    if (include0x)
                        sb.Append("0x");
                }
                sb.Append(Convert.ToChar(bs[i]));

            }
            return sb.ToString();
        }
        public static string ReplaceNulls(string data)
        {
            // Null input gives an empty string; every NUL character is removed.
            if (data == null)
                return string.Empty;
            return data.Replace("\0", string.Empty);

        }
        /// <summary>
        /// Replaces LF by CRLF within string (Normalize newlines to CRLF)
        /// </summary>
        /// <param name="text">text to be normalized</param>

        public static string FixLines(string text)
        {
            int max = text.Length;
            int newLineindex = -1;
            // The first pass finds the first CR or LF that is not part of a CRLF pair; if there is
            // none, the original string instance is returned without copying.
            for (int index = 0; index < max; index++)
            {
                // After a CR, index moves to the next character. For CRLF, the loop's own
                // increment then steps past the LF. For a lone CR, newLineindex is the position
                // just after it, or the text length when the CR is last.
                if (text[index] == '\r')
                    if (++index < max && text[index] == '\n')
                        continue;
                    else
                    {
                        newLineindex = index;
                        break;
                    }
                else if (text[index] == '\n')
                {
                    newLineindex = index;
                    break;
                }
            }
            if (newLineindex != -1)
            {
                var text2 = new StringBuilder(text);
                // For a lone CR the previous character is that CR, so an LF is inserted after it;
                // otherwise a CR goes in front of the lone LF, and scanning resumes after the new
                // pair.
                if (newLineindex != 0 && text2[newLineindex - 1] == '\r')
                    text2.Insert(newLineindex++, '\n');
                else
                {
                    text2.Insert(newLineindex, '\r');
                    newLineindex += 2;
                }

                // The second pass fixes the rest, and each insertion moves index so that the
                // inserted character is not visited again. Example: a, LF, b, CR, c becomes a,
                // CRLF, b, CRLF, c.
                for (int index = newLineindex; index < text2.Length; index++)
                {
                    if (text2[index] == '\r')
                        if (++index < text2.Length && text2[index] == '\n')
                            continue;
                        else
                            text2.Insert(index, '\n');
                    else if (text2[index] == '\n')
                        text2.Insert(index++, '\r');
                }

                return text2.ToString();
            }
            return text;
        }

        /// <summary>
        /// Normalizes a string so that it can be used in URLs.
        /// </summary>
        /// <param name="name">The string to normalize</param>
        /// <returns>Normalized string</returns>
        public static string NormalizeForUrl(string name)
        {
            // Remove diacritics
            var normalizedString = name.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder(name.Length);
            var lastWasPunctuation = false;

            // Letters and digits are kept with their case, and each run of spaces, underscores and
            // dashes becomes one underscore. Any other character is dropped but ends the run, so a
            // dot between two dashes yields two underscores. Example: "Café  au-lait!" gives
            // "Cafe_au_lait", and a leading space gives a leading underscore.
            foreach (var c in normalizedString)
            {
                switch (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c))
                {
                    case System.Globalization.UnicodeCategory.UppercaseLetter:
                    case System.Globalization.UnicodeCategory.LowercaseLetter:
                    case System.Globalization.UnicodeCategory.DecimalDigitNumber:
                        // Only add letters and digits
                        sb.Append(c);
                        lastWasPunctuation = false;
                        break;

                    case System.Globalization.UnicodeCategory.SpaceSeparator:
                    case System.Globalization.UnicodeCategory.ConnectorPunctuation:
                    case System.Globalization.UnicodeCategory.DashPunctuation:
                        // Only add punctuation if last character was not punctuation
                        if (!lastWasPunctuation)
                        {
                            sb.Append('_');
                            lastWasPunctuation = true;
                        }
                        break;

                    default:
                        // Dropped characters include the combining marks FormD splits off accented
                        // letters.
                        lastWasPunctuation = false;
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Removes diacritics from a string, e.g. Å becomes A, é becomes e.
        /// </summary>
        /// <param name="s">The string to remove diacritics from</param>
        /// <returns>A string without diacritics.</returns>
        public static string NormalizeDiacritics(this string s)
        {
            // Normalized string with diacritics will be decomposed
            var normalizedString = s.Normalize(NormalizationForm.FormD);

            var sb = new StringBuilder(s.Length);

            foreach (var c in normalizedString)
            {
                // Keeps every character except nonspacing marks. The result is not recomposed, and
                // characters with no canonical decomposition pass through unchanged.
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }
    }
}
