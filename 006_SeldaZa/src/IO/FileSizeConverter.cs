using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Globalization;
using System.Windows.Forms;


namespace SeldaZa.IO
{
    /// <summary>
    /// Classe de conversion de nombres représentant une taille de fichier en chaînes Human Readable.
    /// </summary>
    public static class FileSizeConverter
    {
        /// <summary>
        /// Compared by reference with CurrentUICulture so the suffix list is rebuilt only when the
        /// UI culture object changes.
        /// </summary>
        private static CultureInfo currentCulture;

        private static IReadOnlyList<string> defaultSuffixesReadOnly;

        /// <summary>
        /// Les suffixes attribué aux différents lexèmes par défaut.
        /// </summary>
        public static IReadOnlyList<string> DefaultSuffixes
        {
            get
            {
                // A culture switched at run time is picked up on the next read. Any language other
                // than French falls back to the English suffixes.
                if (currentCulture != CultureInfo.CurrentUICulture)    // Il arrive que l'utilisateur modifie la culture en cours d'exécution
                {
                    currentCulture = CultureInfo.CurrentUICulture;
                    // Each entry holds "%s" as the placeholder for the number. Entry i belongs to
                    // the unit whose enum value is i + 1, so the order must follow ByteUnit from
                    // Byte to Yottabyte.
                    if (currentCulture.TwoLetterISOLanguageName == "fr")
                        defaultSuffixesReadOnly = Array.AsReadOnly(new string[] { "%s octets", "%s Ko", "%s Mo", "%s Go", "%s To", "%s Po", "%s Eo", "%s Zo", "%s Yo" });
                    else
                        defaultSuffixesReadOnly = Array.AsReadOnly(new string[] { "%s bytes", "%s KB", "%s MB", "%s GB", "%s TB", "%s PB", "%s EB", "%s ZB", "%s YB" });
                }
                return defaultSuffixesReadOnly;
            }
        }

        /// <summary>
        /// Checked by ConvertToString after the per-call suffixes and before DefaultSuffixes. Null
        /// or empty means it is skipped.
        /// </summary>
        private static string[] customSuffixes;

        /// <summary>
        /// Les suffixes personnalisés initialisés par défaut à la culture englisische, conjointement avec <see cref="DefaultSuffixes"/>.
        /// </summary>
        public static string[] CustomSuffixes
        {
            get
            {
                return customSuffixes;
            }
            set
            {
                if (customSuffixes != value)
                {
                    customSuffixes = value;
                }
            }
        }

        /// <summary>
        /// Retourne la taille de fichier passée en arg sous forme de chaîne de caractères httpFileSize.
        /// Cette forme est propice à l'affichage en couple avec le nom du fichier.
        /// </summary>
        /// <remarks>Les valeurs sont arrondies, aucun chiffre après la virgule.</remarks>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string FromFile(string filename)
        {
            // A missing file is reported as a zero size rather than an exception. That path uses
            // the default options and ignores CustomSuffixes.
            if (File.Exists(filename))
                return ToString(new FileInfo(filename).Length, ByteUnit.Default, FileSizeConverterOptions.ThousandDelimiter, CustomSuffixes);
            // Always formatted as "0 bytes" or "0 octets" in Auto mode, whatever unit was asked
            // for.
            return ToString(0L, ByteUnit.Default);
        }

        /// <summary>
        /// Retourne la taille de fichier passée en arg sous forme de chaîne de caractères httpFileSize.
        /// Cette forme est propice à l'affichage en couple avec le nom du fichier.
        /// </summary>
        /// <remarks>Les valeurs sont arrondies, aucun chiffre après la virgule.</remarks>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string FromFile(string filename, ByteUnit unit)
        {
            if (File.Exists(filename))
                return ToString(new FileInfo(filename).Length, unit, FileSizeConverterOptions.ThousandDelimiter, CustomSuffixes);
            // The unit argument is dropped here, so a missing file always reads as zero bytes.
            return ToString(0L, ByteUnit.Default);
        }

        /// <summary>
        /// Retourne la taille de fichier passée en arg sous forme de chaîne de caractères httpFileSize.
        /// Cette forme est propice à l'affichage en couple avec le nom du fichier.
        /// </summary>
        /// <param name="filename">Le nom du fichier à instancier.</param>
        /// <param name="unit">Les unités de grandeurs à utiliser.</param>
        /// <param name="trimTrailingZero">Indique si les zéros après la virgule sont ignorées.</param>
        /// <param name="trimDecimal">Indique si les chiffres après la virgule sont ignorés.</param>
        /// <returns></returns>
        public static string FromFile(string filename, ByteUnit unit, bool trimTrailingZero, bool trimDecimal)
        {            
            if (File.Exists(filename))
            {
                // ThousandDelimiter is always on. The two flags are only added on top of it.
                FileSizeConverterOptions options = FileSizeConverterOptions.ThousandDelimiter;
                if (trimTrailingZero)
                {
                    options |= FileSizeConverterOptions.TrimTrailingZero;
                }
                if (trimDecimal)
                {
                    options |= FileSizeConverterOptions.NoDecimal;
                }
                return ToString(new FileInfo(filename).Length, unit, options, CustomSuffixes);
            }
            return ToString(0L, ByteUnit.Default);
        }

        /// <summary>
        /// Retourne la taille de fichier passée en arg sous forme de chaîne de caractères httpFileSize.
        /// Cette forme est propice à l'affichage en couple avec le nom du fichier.
        /// </summary>
        /// <remarks>Les valeurs sont arrondies, aucun chiffre après la virgule.</remarks>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string FromFile(FileInfo fileInfo)
        {
            // Throws if fileInfo is null. The file is not checked for existence first, so
            // FileInfo.Length decides what happens for a missing file.
            return ToString(fileInfo.Length, ByteUnit.Default, FileSizeConverterOptions.ThousandDelimiter, CustomSuffixes);  // ByteUnit.Default = ByteUnit.Auto
        }

        /// <summary>
        /// Retourne la taille de fichier passée en arg sous forme de chaîne de caractères httpFileSize.
        /// Cette forme est propice à l'affichage en couple avec le nom du fichier.
        /// </summary>
        /// <remarks>Les valeurs sont arrondies, aucun chiffre après la virgule.</remarks>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string FromFile(FileInfo fileInfo, ByteUnit unit)
        {
            return ToString(fileInfo.Length, unit, FileSizeConverterOptions.ThousandDelimiter, CustomSuffixes);
        }

        /// <summary>
        /// Retourne la taille de fichier passée en arg sous forme de chaîne de caractères httpFileSize.
        /// Cette forme est propice à l'affichage en couple avec le nom du fichier.
        /// </summary>
        /// <param name="filename">Le nom du fichier à instancier.</param>
        /// <param name="unit">Les unités de grandeurs à utiliser.</param>
        /// <param name="trimTrailingZero">Indique si les zéros après la virgule sont ignorées.</param>
        /// <param name="trimDecimal">Indique si les chiffres après la virgule sont ignorés.</param>
        /// <returns></returns>
        public static string FromFile(FileInfo fileInfo, ByteUnit unit, bool trimTrailingZero, bool trimDecimal)
        {
            FileSizeConverterOptions options = FileSizeConverterOptions.ThousandDelimiter;
            if (trimTrailingZero)
            {
                options |= FileSizeConverterOptions.TrimTrailingZero;
            }
            if (trimDecimal)
            {
                options |= FileSizeConverterOptions.NoDecimal;
            }
            return ToString(fileInfo.Length, unit, options, CustomSuffixes);
        }

        /// <summary>
        /// Transforme la taille d'un fichier en une chaîne de caractères adaptée à l'affichage en termes de Ko, Mo, Go ou To.
        /// </summary>
        /// <param name="filelength">La taille du fichier sous forme de nombre entier signé.</param>
        /// <param name="unit">Les unités de grandeurs à utiliser.</param>
        /// <returns></returns>
        public static string ToString(long filelength, ByteUnit unit = ByteUnit.Default)
        {
            string minus;
            // The sign is stripped, the magnitude is formatted, and "-" is put back in front. For
            // -1 the result is "-1 bytes".
            if (filelength < 0)     // Nécessaire pour certaines utilisations de -1 en paramètre comme pour la propriété Size de la classe FileInfo. 
            {
                // For long.MinValue the negation overflows back to itself, and the cast to ulong
                // then gives 2^63.
                filelength = -filelength;
                minus = "-";        // Conserve le signe
            }
            else
            {
                minus = null;
            }

            if (minus != null)
                return minus + ConvertToString((ulong)filelength, unit, FileSizeConverterOptions.Default, null);
            return ConvertToString((ulong)filelength, unit, FileSizeConverterOptions.Default, null);
        }

        /// <summary>
        /// Transforme la taille d'un fichier en une chaîne de caractères adaptée à l'affichage en termes de Ko, Mo, Go ou To.
        /// </summary>
        /// <param name="filelength">La taille du fichier sous forme de nombre entier signé.</param>
        /// <param name="unit">Les unités de grandeurs à utiliser.</param>
        /// <param name="options">Options de conversion.</param>
        /// <param name="customsuffixes">Liste des suffixes à ajouter à la valeur numérique.</param>
        /// <returns></returns>
        public static string ToString(long filelength, ByteUnit unit, FileSizeConverterOptions options, params string[] customsuffixes)
        {
            string minus;
            if (filelength < 0)     // Nécessaire pour certaines utilisations de -1 en paramètre comme pour la propriété Size de la classe FileInfo. 
            {
                filelength = -filelength;
                minus = "-";        // Conserve le signe
            }
            else
            {
                minus = null;
            }

            if (minus != null)
                return minus + ConvertToString((ulong)filelength, unit, options, customsuffixes);
            return ConvertToString((ulong)filelength, unit, options, customsuffixes);
        }


        /// <summary>
        /// Transforme la taille d'un fichier en une chaîne de caractères adaptée à l'affichage en termes de Ko, Mo, Go ou To.
        /// </summary>
        /// <param name="filelength">La taille du fichier sous forme de nombre entier non signé.</param>
        /// <param name="unit">Les unités de grandeurs à utiliser.</param>
        /// <returns></returns>
        public static string ToString(ulong filelength, ByteUnit unit = ByteUnit.Default)
        {
            return ConvertToString(filelength, unit, FileSizeConverterOptions.Default, null);
        }

        /// <summary>
        /// Transforme la taille d'un fichier en une chaîne de caractères adaptée à l'affichage en termes de Ko, Mo, Go ou To.
        /// </summary>
        /// <param name="filelength">La taille du fichier sous forme de nombre entier non signé.</param>
        /// <param name="unit">Les unités de grandeurs à utiliser.</param>
        /// <param name="options">Options de conversion.</param>
        /// <param name="customsuffixes">Liste des suffixes à ajouter à la valeur numérique.</param>
        /// <returns></returns>
        public static string ToString(ulong filelength, ByteUnit unit, FileSizeConverterOptions options, params string[] customsuffixes)
        {
            return ConvertToString(filelength, unit, options, customsuffixes);
        }

        /// <summary>
        /// Transforme la taille d'un fichier en une chaîne de caractères adaptée à l'affichage en termes de Ko, Mo, Go ou To.
        /// </summary>
        /// <param name="filelength">La taille du fichier sous forme de nombre entier non signé.</param>
        /// <param name="unit">Les unités de grandeurs à utiliser.</param>
        /// <returns></returns>
        private static string ConvertToString(ulong filelength, ByteUnit unit, FileSizeConverterOptions options, params string[] customsuffixes)
        {
            // Zettabyte and Yottabyte are rejected here even though suffixes exist for them. A
            // ulong tops out at about 18.4 EB, so Exabyte is the largest unit ever needed.
            if (unit < ByteUnit.Auto || unit > ByteUnit.Exabyte)
                throw new InvalidEnumArgumentException("unit", (int)unit, typeof(ByteUnit));

            double size;
            // Auto picks the largest unit whose threshold the value reaches. The division is
            // split: the branch divides by all but one factor, and the shared step below divides
            // by the last factor as a double, which keeps the fraction.
            if (unit == ByteUnit.Auto)     // 0
            {
                // Détermination automatique de l'unité de taille
                if (filelength == 0)
                {
                    unit = ByteUnit.Byte;
                    // Zero always shows as bytes. Without this branch the default options would
                    // show "0.00 bytes".
                    size = 0;
                    options |= FileSizeConverterOptions.NoDecimal;
                }
                else if ((options & FileSizeConverterOptions.DontUseWinMode) == FileSizeConverterOptions.DontUseWinMode)
                {
                    // Decimal mode uses powers of 1000. Example: 1,500,000 bytes takes the
                    // Megabyte branch, giving 1500 here and 1.5 after the final division by 1000.
                    if (filelength >= 1000_000_000_000_000_000)
                    {
                        unit = ByteUnit.Exabyte;
                        // Integer division on a ulong truncates before the double conversion, so
                        // only the last factor of 1000 keeps decimals.
                        size = filelength / 1_000_000_000_000_000UL;
                    }
                    else if (filelength >= 1000_000_000_000_000)
                    {
                        unit = ByteUnit.Petabyte;
                        size = filelength / 1_000_000_000_000UL;
                    }
                    else if (filelength >= 1000_000_000_000)
                    {
                        unit = ByteUnit.Terabyte;
                        size = filelength / 1_000_000_000UL;
                    }
                    else if (filelength >= 1000_000_000)
                    {
                        unit = ByteUnit.Gigabyte;
                        size = filelength / 1_000_000UL;
                    }
                    else if (filelength >= 1000_000)
                    {
                        unit = ByteUnit.Megabyte;
                        size = filelength / 1_000UL;
                    }
                    else if (filelength >= 1000)
                    {
                        unit = ByteUnit.Kilobyte;
                        size = filelength;
                    }
                    else
                    {
                        unit = ByteUnit.Byte;
                        size = filelength;
                        // Bytes are whole numbers, so decimals are forced off.
                        options |= FileSizeConverterOptions.NoDecimal;
                    }
                }
                else
                {
                    // Binary mode uses powers of 1024. 1152921504606846976 is 2^60 and each lower
                    // threshold is 2^10 smaller. Example: 3 MiB (3,145,728 bytes) shifts by 10 to
                    // 3072, then the division by 1024 gives 3.
                    if (filelength >= 1152921504606846976)
                    {
                        unit = ByteUnit.Exabyte;
                        // The shift is an integer division, so any remainder under 2^50 is dropped
                        // before the last division.
                        size = filelength >> 50;   // Division par 1125899906842624, mais deux fois plus rapide
                    }
                    else if (filelength >= 1125899906842624)
                    {
                        unit = ByteUnit.Petabyte;
                        size = filelength >> 40;   // Division par 1099511627776, mais deux fois plus rapide
                    }
                    else if (filelength >= 1099511627776)
                    {
                        unit = ByteUnit.Terabyte;
                        size = filelength >> 30;   // Division par 1073741824, mais deux fois plus rapide
                    }
                    else if (filelength >= 1073741824)
                    {
                        unit = ByteUnit.Gigabyte;
                        size = filelength >> 20;   // Division par 1048576, mais deux fois plus rapide
                    }
                    else if (filelength >= 1048576)
                    {
                        unit = ByteUnit.Megabyte;
                        size = filelength >> 10;   // Division par 1024, mais deux fois plus rapide
                    }
                    else if (filelength >= 1024)
                    {
                        unit = ByteUnit.Kilobyte;
                        // Not divided here. The single factor of 1024 is applied in the shared
                        // step below.
                        size = filelength;
                    }
                    else
                    {
                        unit = ByteUnit.Byte;
                        size = filelength;
                        options |= FileSizeConverterOptions.NoDecimal;
                    }
                }
            }
            else if (unit == ByteUnit.Byte)
            {
                size = filelength;
                options |= FileSizeConverterOptions.NoDecimal;
            }
            else
            {
                if ((options & FileSizeConverterOptions.DontUseWinMode) == FileSizeConverterOptions.DontUseWinMode)
                {
                    // (int)unit - 2 leaves out one factor, because the shared step below divides
                    // by 1000 again. For Kilobyte the exponent is 0, so this divides by 1.
                    size = (double)filelength / Math.Pow(1000, (int)unit - 2);
                }
                else
                {
                    // Shift by 10 × (unit - 2) bits. For Gigabyte that is 20 bits, with the last
                    // 1024 applied below.
                    size = filelength >> 10 * Math.Max((int)unit - 2, 0);
                }
            }

            // Byte values are already final. Every other unit still owes one factor of 1000 or
            // 1024.
            if (unit != ByteUnit.Byte)
            {
                size /= (options & FileSizeConverterOptions.DontUseWinMode) == FileSizeConverterOptions.DontUseWinMode
                    ? 1000d  // Le facteur de calcul est 1000 (Linux/Unix etc.)
                    : 1024d;  // Le facteur de calcul est 1024.
            }

            string format = null;
            // Order of precedence: per-call suffixes, then CustomSuffixes, then DefaultSuffixes. A
            // list shorter than the unit index falls through to the next source.
            if (customsuffixes != null && customsuffixes.Length > 0)
            {
                if (customsuffixes.Length >= (int)unit)
                {
                    format = customsuffixes[(int)unit - 1];
                }
            }

            if (format == null)
            {
                // The null check reads the property and the length check reads the field. Both
                // refer to the same array.
                if (CustomSuffixes != null && customSuffixes.Length > 0)
                {
                    if (customSuffixes.Length >= (int)unit)
                    {
                        format = customSuffixes[(int)unit - 1];
                    }
                }

                if (format == null)
                {
                    format = DefaultSuffixes[(int)unit - 1];    // 1 to Length
                }
            }

            // A suffix written without "%s" is treated as trailing text. For example " KB" becomes
            // "%s KB".
            if (format.IndexOf("%s") == -1)
            {
                format = "%s" + format;
            }

            // Formats "N0" and "0" round to a whole number using the current culture.
            if ((options & FileSizeConverterOptions.NoDecimal) == FileSizeConverterOptions.NoDecimal)
            {
                // 0
                return format.Replace("%s", (options & FileSizeConverterOptions.ThousandDelimiter) == FileSizeConverterOptions.ThousandDelimiter
                    ? size.ToString("N0")
                    : size.ToString("0"));
            }

            int decimals;

            if ((options & FileSizeConverterOptions.TrimTrailingZero) == FileSizeConverterOptions.TrimTrailingZero)   // 0
            {
                // 0,0 ou 0.00 avec TrimLeadedZero

                decimals = (options & FileSizeConverterOptions.SingleDecimal) == FileSizeConverterOptions.SingleDecimal
                    ? 1
                    : 2;

                // Trailing zeros are trimmed from the right-hand end of the formatted text.
                string text = (options & FileSizeConverterOptions.ThousandDelimiter) == FileSizeConverterOptions.ThousandDelimiter
                    ? size.ToString(decimals == 1 ? "N1" : "N2")
                    : size.ToString(decimals == 1 ? "0.0" : "0.00");

                int j = 0;
                int c = 0;

                // Counts zeros from the right (c) over at most decimals characters (j). The
                // separator is removed only when every decimal was a zero. Example: "1.50" trims
                // to "1.5" and "2.00" trims to "2".
                for (int i = text.Length - 1; i >= 0; i--)
                {
                    if (c > decimals)
                    {
                        c = 0;
                        break;
                    }

                    if (j >= decimals)
                    {
                        // A digit in the separator position means the number had no decimal part
                        // to trim, so nothing is removed.
                        if (Char.IsDigit(text[i]))
                        {
                            c = 0;
                            break;
                        }
                        else if (c != decimals)
                        {
                            break;
                        }
                        // c is raised by one more so the decimal separator is removed along with
                        // the zeros.
                        c++;
                        break;
                    }

                    // Compared with ASCII '0'. This matches because the formats above use the
                    // culture's number separators but produce ASCII digits.
                    if (text[i] == '0')     // Culture indépendante (Iv ici = '0' si la culture est arabe ou chinoise)
                    {
                        c++;
                    }
                    else if (c == 0)
                    {
                        break;
                    }
                    j++;
                }

                if (c > 0)
                {
                    return format.Replace("%s", text.Substring(0, text.Length - c));
                }
                return format.Replace("%s", text);
            }

            // 0,00 ou 0,0
            decimals = (options & FileSizeConverterOptions.SingleDecimal) == FileSizeConverterOptions.SingleDecimal
                ? 1
                : 2;

            return format.Replace("%s", ((options & FileSizeConverterOptions.ThousandDelimiter) == FileSizeConverterOptions.ThousandDelimiter)
                ? size.ToString(decimals == 1 ? "N1" : "N2")
                : size.ToString(decimals == 1 ? "0.0" : "0.00"));
        }


        /// <summary>
        /// Ajoute le suffixe correspondant à l'unité dans la culture courrante (anglais US par défaut)
        /// à la valeur fournie.
        /// </summary>
        /// <param name="value">La valeur à laquelle le suffixe sera ajouté.</param>
        /// <param name="unit">L'unité de valeur fournie.</param>
        public static string AppendSuffix(string value, ByteUnit unit)
        {
            // Auto has value 0, so index (int)unit - 1 would be -1 here. AppendSuffix and
            // GetSuffix read only DefaultSuffixes and never the custom lists.
            if (unit == ByteUnit.Auto)
                throw new ArgumentException("'Auto' is not allowed!");

            return DefaultSuffixes[(int)unit - 1].Replace("%s", value);     // 1 to Length
        }

        /// <summary>
        /// Retourne le suffixe correspondant à l'unité dans la culture courrante (anglais US par défaut).
        /// </summary>
        /// <param name="unit">L'unité.</param>
        public static string GetSuffix(ByteUnit unit)
        {
            if (unit == ByteUnit.Auto)
                throw new ArgumentException("'Auto' is not allowed!");

            // For example Megabyte returns " MB", keeping the leading space.
            return DefaultSuffixes[(int)unit - 1].Replace("%s", "");     // 1 to Length    
        }

        /// <summary>
        /// Unités disponibles pour l'affichage d'une taille de fichier humainement lisible.
        /// </summary>
        public enum ByteUnit : byte
        {
            /// <summary>
            /// Sélection automatique de l'unité de taille.
            /// </summary>
            Default = ByteUnit.Auto,

            /// <summary>
            /// Sélection automatique de l'unité de taille.
            /// </summary>
            Auto = 0,

            /// <summary>
            /// Octets.
            /// </summary>
            Byte = 1,

            /// <summary>
            /// Kilobyte.
            /// </summary>
            Kilobyte = 2,

            /// <summary>
            /// Megabyte.
            /// </summary>
            Megabyte = 3,

            /// <summary>
            /// Gigabyte.
            /// </summary>
            Gigabyte = 4,

            /// <summary>
            /// Terabyte.
            /// </summary>
            Terabyte = 5,

            /// <summary>
            /// Petabyte.
            /// </summary>
            Petabyte = 6,

            /// <summary>
            /// Exabyte.
            /// </summary>
            Exabyte = 7,

            /// <summary>
            /// Zettabyte.
            /// </summary>
            Zettabyte = 8,

            /// <summary>
            /// Yottabyte.
            /// </summary>
            Yottabyte = 9
        }
    }
}
