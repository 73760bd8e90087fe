using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SeldaZa.Drawing
{
    /// <summary>
    ///     This helper class offers utility methods for Font related tasks.
    /// </summary>
    public static class FontCache
    {
        #region methods

        /// <summary>
        ///     Provide cached access to a derived <paramref name="baseFont" /> from this <paramref name="baseFont" />, scaled by
        ///     <paramref
        ///         name="scale" />
        ///     and optionally a different <see cref="FontStyle" />, using the cache <see cref="_cache" />.
        /// </summary>
        /// <param name="baseFont"> </param>
        /// <param name="style"> </param>
        /// <param name="scale"> </param>
        /// <returns> The derived, maybe cached <see cref="Font" /> instance. </returns>
        public static Font Cached(Font baseFont, FontStyle? style = null, float scale = 1.0f)
        {
            if (baseFont == null)
            {
                // A null base font yields null here, unlike the family overload, which throws.
                return null;
            }

            // With no scale and no style change the caller's own font is returned as is, not a
            // cached copy.
            if (scale == 1.0f && (!style.HasValue || style.Value == baseFont.Style))
            {
                return baseFont;
            }

            var fontFamily = baseFont.FontFamily;
            var actualStyle = style ?? baseFont.Style;
            // Scaling is delegated to FontHelper; the rounded result is also the innermost cache
            // key, so equal rounded sizes share one Font.
            var actualSize = FontHelper.Scale(baseFont.Size, scale, true);

            // Scaling can round back to the original size, so the base font is returned instead of
            // creating an identical copy.
            if (actualSize == baseFont.Size && actualStyle == baseFont.Style)
            {
                return baseFont;
            }
            // Fonts are keyed by family, then style, then size, and each level is created on first
            // use. The dictionaries are not locked, so calls are expected from one thread.
            if (!_cache.TryGetValue(fontFamily, out var styles))
            {
                _cache[fontFamily] = styles = new Dictionary<FontStyle, Dictionary<float, Font>>();
            }

            if (!styles.TryGetValue(actualStyle, out var sizes))
            {
                styles[actualStyle] = sizes = new Dictionary<float, Font>();
            }

            if (!sizes.TryGetValue(actualSize, out var font))
            {
                // Fonts created here stay owned by the cache and are handed to every caller asking
                // for the same family, style and size.
                sizes[actualSize] = font = new Font(fontFamily, actualSize, actualStyle);
            }

            return font;
        }

        /// <summary>
        ///     Provide cached access to a font from <paramref name="fontFamily" />, scaled by <paramref name="scale" /> and
        ///     <paramref
        ///         name="style" />
        ///     , using the cache <see cref="_cache" />.
        /// </summary>
        public static Font Cached(FontFamily fontFamily, float size = 8.25f, FontStyle? style = null,
            float scale = 1.0f)
        {
            if (fontFamily == null)
            {
                throw new ArgumentNullException(nameof(fontFamily));
            }
            // Without an explicit style the font is Regular, not the style of any base font.
            var actualStyle = style ?? FontStyle.Regular;
            var actualSize = FontHelper.Scale(size, scale, true);

            if (!_cache.TryGetValue(fontFamily, out var styles))
            {
                _cache[fontFamily] = styles = new Dictionary<FontStyle, Dictionary<float, Font>>();
            }

            if (!styles.TryGetValue(actualStyle, out var sizes))
            {
                styles[actualStyle] = sizes = new Dictionary<float, Font>();
            }

            if (!sizes.TryGetValue(actualSize, out var font))
            {
                sizes[actualSize] = font = new Font(fontFamily, actualSize, actualStyle);
            }

            return font;
        }

        /// <summary>
        ///     Provide cached access to a font called <paramref name="fontName" />, scaled by <paramref name="scale" /> and
        ///     <paramref
        ///         name="style" />
        ///     , using the cache <see cref="_cache" />.
        /// </summary>
        public static Font Cached(string fontName, float size = 8.25f, FontStyle? style = null, float scale = 1.0f)
        {
            FontFamily fontFamily;
            if (fontName != null)
            {
                // A name that cannot be resolved to a family falls back to the system default font
                // family instead of throwing.
                try
                {
                    fontFamily = new FontFamily(fontName);
                }
                catch
                {
                    fontFamily = null;
                }

                if (fontFamily == null)
                {
                    fontFamily = SystemFonts.DefaultFont.FontFamily;
                }
            }
            else
            {
                fontFamily = SystemFonts.DefaultFont.FontFamily;
            }

            return Cached(fontFamily, size, style, scale);
        }

        /// <summary>
        ///     Create a bold version of <paramref name="baseFont" />.
        /// </summary>
        /// <param name="baseFont"> </param>
        /// <returns> </returns>
        public static Font Bold(Font baseFont)
        {
            // The existing style bits are kept, so a font that is already bold comes back
            // unchanged.
            return Cached(baseFont, baseFont.Style | FontStyle.Bold);
        }

        /// <summary>
        ///     Create an italic version of <paramref name="baseFont" />.
        /// </summary>
        public static Font Italic(Font baseFont)
        {
            return Cached(baseFont, baseFont.Style | FontStyle.Italic);
        }

        /// <summary>
        ///     Return a font from the generic monospace <see cref="FontFamily" />.
        /// </summary>
        public static Font GenericMonospace(float size = 8.25f, FontStyle? style = null, float scale = 1.0f)
        {
            return Cached(FontFamily.GenericMonospace, size, style, scale);
        }

        /// <summary>
        ///     Return the best available monospace <see cref="FontFamily" />. Either Consolas or Courier New fonts depending on
        ///     availability.
        /// </summary>
        public static Font ModernMonospace(float size = 8.25f, FontStyle? style = null, float scale = 1.0f)
        {
            var monospaceFonts = new[]
            {
                new Tuple<string, FontStyle?>("Consolas", null),
                new Tuple<string, FontStyle?>("Courier New", null)
            };
            Exception lastException = null;
            foreach (var fontAndStyle in monospaceFonts)
            {
                try
                {
                    // The first family that can be constructed wins; the requested style is used,
                    // falling back to the style entry in the list.
                    return Cached(new FontFamily(fontAndStyle.Item1), size, style ?? fontAndStyle.Item2, scale);
                }
                catch (Exception exception)
                {
                    // Fallthrough to next default font
                    if (lastException == null)
                    {
                        // Only the first failure is kept as the inner exception of the error
                        // thrown when no family works.
                        lastException = exception;
                    }
                }
            }
            throw new Exception($"Cannot initialize monospace font '{string.Join(",", monospaceFonts.Select(m => m.Item1))}'.", lastException);
        }

        /// <summary>
        ///     Return the <see cref="GenericMonospace" /> font, or <see cref="ModernMonospace" /> if <see cref="Environment" /> is
        ///     Windows Vista or later.
        /// </summary>
        public static Font Monospace(float size = 8.25f, FontStyle? style = null, float scale = 1.0f)
        {
            try
            {
                // fallthrough intentional!
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    return ModernMonospace(size, style, scale);
                }
            }
            catch
            {
            }
            return GenericMonospace(size, style, scale);
        }

        /// <summary>
        ///     Return the suggested <see cref="Padding" /> for rendering of a simple text label with
        ///     <paramref
        ///         name="textFormatFlags" />
        ///     specified.
        /// </summary>
        public static Padding GetPadding(Font font, TextFormatFlags textFormatFlags = TextFormatFlags.Default,
            bool isRightToLeft = false)
        {
            if (font == null)
            {
                throw new ArgumentNullException(nameof(font));
            }

            // Compute the padding based on the TextPaddingOptions included in the flags.
            if ((textFormatFlags & TextFormatFlags.NoPadding) == TextFormatFlags.NoPadding)
            {
                // If just the padding flag is specified, ignore all other padding flags. Otherwise process padding flags.
                return Padding.Empty;
            }

            // Heights are kept per Font instance for the life of the process; ResetCache does not
            // clear this dictionary.
            if (!_cachedFontHeight.TryGetValue(font, out var fontHeight))
            {
                _cachedFontHeight[font] = fontHeight = font.GetHeight();
            }

            // The padding unit is one sixth of the font height, and the left side is rounded up to
            // whole pixels.
            var unitPadding = fontHeight / 6f;
            var leftPadding = (int) Math.Ceiling(unitPadding);
            var rightMultiplier = (textFormatFlags & TextFormatFlags.LeftAndRightPadding) == TextFormatFlags.LeftAndRightPadding ? 2 : 1;
            // The right side gets half a unit more than the left; e.g. font height 12 gives unit
            // 2, left 2, right ceil(2*1.5)=3, or ceil(2*2.5)=5 with LeftAndRightPadding.
            var rightPadding = (int) Math.Ceiling(unitPadding * (rightMultiplier + 0.5F));
            // Right-to-left text swaps the two sides so the wider padding stays on the trailing
            // edge.
            return !isRightToLeft ? new Padding(leftPadding, 0, rightPadding, 0) : new Padding(rightPadding, 0, leftPadding, 0);
        }

        /// <summary>
        ///     Reset the font cache managed by <see cref="FontCache" />, possibly removing non-referenced <see cref="Font" />
        ///     instances. Note that for <see cref="SystemFonts" />, the <see cref="Font.Dispose" /> is a no-op.
        /// </summary>
        public static void ResetCache()
        {
            FontHelper.ResetCache();
            // Only the outer dictionary is replaced; Fonts already handed out are not disposed and
            // stay usable by their holders.
            _cache = new Dictionary<FontFamily, Dictionary<FontStyle, Dictionary<float, Font>>>();
        }
        #endregion

        #region   fields
        private static Dictionary<FontFamily, Dictionary<FontStyle, Dictionary<float, Font>>>
            _cache = new Dictionary<FontFamily, Dictionary<FontStyle, Dictionary<float, Font>>>(4);
        private static Dictionary<Font, float> _cachedFontHeight = new Dictionary<Font, float>(4);
        #endregion
    }
}
