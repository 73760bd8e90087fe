using System;
using System.Drawing;
using System.Globalization;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Classe d'extensions permettant de créer des conversions supplémentaires utiles pour manipuler la couleur.
    /// </summary>
    public static class ColorConverter
    {
        /// <summary>
        /// Retourne un nombre hexadécimal correspondant à la couleur passée en paramètre.
        /// Format '#RRGGBB ou #RGB' OU '#AARRGGBB ou #ARGB' si le paramètre includeAlpha est True.
        /// </summary>
        /// <param name="color">La couleur à convertir.</param>
        /// <param name="shortForm">Indique si la forme courte de la couleur doit être inclue.</param>
        /// <param name="upperCase">Indique si la forme hexadécimale doit être <strong>en majuscule</strong> ou <strong>en minuscule</strong>.</param>
        /// <param name="includeAlpha">Indique si la couleur prend en compte l'alpha (Non standard mais ASP.NET prend en charge).</param>
        /// <returns>La représentation hexadécimale de la couleur.</returns>
        public static string ToHex(Color? color, bool shortForm = false, bool upperCase = false, bool includeAlpha = false)
        {
            return ToHtml(color, shortForm, upperCase, includeAlpha);
        }

        /// <summary>
        /// Retourne un nombre hexadécimal correspondant à la couleur passée en paramètre.
        /// Format '#RRGGBB ou #RGB' OU '#AARRGGBB ou #ARGB' si le paramètre includeAlpha est True.
        /// </summary>
        /// <param name="color">La couleur à convertir.</param>        
        /// <param name="shortForm">Indique si la forme courte de la couleur doit être inclue.</param>
        /// <param name="upperCase">Indique si la forme hexadécimale doit être <strong>en majuscule</strong> ou <strong>en minuscule</strong>.</param>
        /// <param name="includeAlpha">Indique si la couleur prend en compte l'alpha (Non standard mais ASP.NET prend en charge).</param>
        /// <returns>La représentation hexadécimale de la couleur.</returns>
        public static string ToHtml(Color? color, bool shortForm = false, bool upperCase = false, bool includeAlpha = false)
        {
            // Without alpha the output is six digits, or three in short form. A null colour
            // becomes black.
            if (!includeAlpha)
            {
                if (color == null)
                {
                    return shortForm
                        ? "#000"
                        : "#000000";
                }

                int hex;

                if (shortForm)
                {
                    // Short form applies when each component has two equal digits, for example
                    // 0xAABBCC.
                    hex = color.Value.ToArgb() & 0xFFFFFF;   // Supprime l'alpha

                    if (((hex & 0xF0F0F0) >> 4) == (hex & 0x0F0F0F))
                    {
                        // One digit per component gives the three-digit form "#ABC".
                        return string.Format(upperCase ? "#{0:X3}" : "#{0:x3}", ((hex >> 8) & 0xF00) | ((hex >> 4) & 0xF0) | (hex & 0xF));
                    }
                }
                hex = color.Value.ToArgb() & 0xFFFFFF;       // Supprime l'alpha
                return string.Format(upperCase ? "#{0:X6}" : "#{0:x6}", hex);
            }

            // Include le calcul de l'alpha (ascii)
            if (color == null)
            {
                return upperCase
                    ? "#FF000000"
                    : "#ff000000";
            }

            // ToArgb puts alpha in the top byte, so the result is "#AARRGGBB".
            int color2 = color.Value.ToArgb();
            return string.Format(upperCase ? "#{0:X8}" : "#{0:x8}", color2);
        }

        /// <summary>
        /// Retourne un nombre hexadécimal correspondant à la couleur passée en paramètre.
        /// Format '#RRGGBB ou #RGB' OU '#AARRGGBB ou #ARGB' si le paramètre includeAlpha est True.
        /// </summary>
        /// <param name="htmlColor">La couleur à convertir.</param>
        /// <returns>Le nombre hexadécimal de la couleur passée en paramètre.</returns>
        public static Color FromHex(string htmlColor)
        {
            return FromHtml(htmlColor);
        }

        /// <summary>
        /// Retourne un nombre hexadécimal correspondant à la couleur passée en paramètre.
        /// Format '#RRGGBB ou #RGB' OU '#AARRGGBB ou #ARGB' si le paramètre includeAlpha est True.
        /// </summary>
        /// <param name="htmlColor">La couleur à convertir.</param>
        /// <returns>Le nombre hexadécimal de la couleur passée en paramètre.</returns>
        public static Color FromHtml(string htmlColor)
        {
            try
            {
                if (htmlColor != null && htmlColor.Length > 0)
                {
                    if (htmlColor[0] == '#')
                    {
                        // At most 8 characters after '#' are read. Anything longer is ignored.
                        string data = htmlColor.Substring(1, Math.Min(8, htmlColor.Length - 1)); // sans le #  (# + 8 car de base + 1 de l'alpha)
                        int countRead;
                        // Reading stops at the first non-hex character. Only the valid prefix is
                        // parsed, and a failed parse leaves hex at 0.
                        for (countRead = 0; countRead < data.Length; countRead++)
                        {
                            if ((data[countRead] < '0' || data[countRead] > '9')
                                && (data[countRead] < 'a' || data[countRead] > 'f')
                                && (data[countRead] < 'A' || data[countRead] > 'F')
                               )
                            {
                                break;
                            }
                        }

                        uint.TryParse(data.Substring(0, countRead), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint hex);
                        // Three-digit inputs are widened by doubling each digit.
                        if (countRead == 3) // sextuor ARGB
                            hex = ((hex & 0xF00) * 0x1100) | ((hex & 0xF0) * 0x110) | ((hex & 0xF) * 0x11); // 0xRGB becomes 0xRRGGBB
                        // Fewer than 6 digits means no alpha was given, so the colour is made
                        // opaque.
                        if (countRead < 6) // octet AARRGGBB
                            hex |= 0xff000000;

                        Color color = Color.FromArgb((int)hex);

                        return color;
                    }
                    else
                    {
                        // Any other text is taken as a known colour name. An unknown name yields a
                        // colour with all components at zero, not the black fallback.
                        return Color.FromName(htmlColor);
                    }
                }
            }
            catch { }

            return Color.Black;
        }

        /// <summary>
        /// Retourne un nombre hexadécimal correspondant à la couleur passée en paramètre.
        /// Format '#RRGGBB ou #RGB' OU '#AARRGGBB ou #ARGB' si le paramètre includeAlpha est True.
        /// </summary>
        /// <param name="htmlColor">La couleur à convertir.</param>
        /// <returns>Le nombre hexadécimal de la couleur passée en paramètre.</returns>
        public static int FromHexToInt(string htmlColor)
        {
            return FromHtmlToInt(htmlColor);
        }

        /// <summary>
        /// Retourne un nombre hexadécimal correspondant à la couleur passée en paramètre.
        /// Format '#RRGGBB ou #RGB' OU '#AARRGGBB ou #ARGB' si le paramètre includeAlpha est True.
        /// </summary>
        /// <param name="htmlColor">La couleur à convertir.</param>
        /// <returns>Le nombre hexadécimal de la couleur passée en paramètre.</returns>
        public static int FromHtmlToInt(string htmlColor)
        {
            try
            {
                if (htmlColor != null && htmlColor.Length > 0)
                {
                    if (htmlColor[0] == '#')
                    {
                        // Same parsing as FromHtml, but returns the packed ARGB value. Keep the
                        // two in step.
                        string data = htmlColor.Substring(1, Math.Min(8, htmlColor.Length - 1)); // sans le #  (# + 8 car de base + 1 de l'alpha)
                        int countRead;
                        for (countRead = 0; countRead < data.Length; countRead++)
                        {
                            if ((data[countRead] < '0' || data[countRead] > '9')
                                && (data[countRead] < 'a' || data[countRead] > 'f')
                                && (data[countRead] < 'A' || data[countRead] > 'F')
                               )
                            {
                                break;
                            }
                        }

                        uint.TryParse(data.Substring(0, countRead), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint hex);
                        if (countRead == 3) // sextuor ARGB
                            hex = ((hex & 0xF00) * 0x1100) | ((hex & 0xF0) * 0x110) | ((hex & 0xF) * 0x11); // 0xRGB becomes 0xRRGGBB
                        if (countRead < 6) // octet AARRGGBB
                            hex |= 0xff000000;

                        return (int)hex;
                    }
                    else
                    {
                        return Color.FromName(htmlColor).ToArgb();
                    }
                }
            }
            catch { }

            // Opaque black as an int, matching the Color.Black fallback of FromHtml.
            return unchecked((int)0xFF000000);
        }

        /// <summary>
        /// Retourne la couleur transparente standard en Win32 (alpha = 255) pour une couleur vide ou Colors.Transparent d'origine.
        /// La méthode ColorTranslator.ToWin32 considère Color.Transparent comme couleur noire, ce qui est problématique pour la jointure
        /// entre un cell utilisant un attribut Color.Transparent et manipulée en double buffered avec un antialiasing l'utilisant aussi.
        /// </summary>
        /// <param name="c">La couleur considérée.</param>
        /// <returns>L'entier 32 bits contenant la couleur avec son alpha standard.</returns>
        public static int ToWin32Fix(Color c)
        {
            // Transparent is encoded as -1 so it can survive the Win32 round trip. FromWin32Fix
            // maps -1 back.
            return c == Color.Transparent
                ? -1
                : ColorTranslator.ToWin32(c);
        }

        /// <summary>
        /// Retourne la couleur transparente standard en Win32 (alpha = 255) pour une couleur vide ou Colors.Transparent d'origine.
        /// </summary>
        /// <param name="win32Color">L'entier 32 bits contenant la couleur avec son alpha standard à considérer.</param>
        /// <returns>La couleur correspondante.</returns>
        public static Color FromWin32Fix(int win32Color)
        {
            // -1 decodes to Transparent, not white, so any colour that encodes to -1 is lost.
            return win32Color == -1
                ? Color.Transparent
                : ColorTranslator.FromWin32(win32Color);
        }
    }
}
