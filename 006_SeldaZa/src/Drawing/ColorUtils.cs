using System;
using System.Drawing;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Classe d'extensions permettant d'effectuer des opérations complexes ou différentes sur la couleur.
    /// </summary>
    public static class ColorUtils
    {
        /// <summary>
        /// Permet de tester si une couleur est plus sombre qu'une autre.
        /// </summary>
        /// <param name="c1">La couleur dont on veut savoir les éventuels clairs/sombres effets.</param>
        /// <param name="c2">La couleur pour laquelle on veut tester le gradient "light/dark" avec c1.</param>
        /// <returns></returns>
        public static bool IsDarker(Color c1, Color c2)
        {
            // GetBrightness is HSL lightness. Alpha is ignored.
            return c1.GetBrightness() < c2.GetBrightness();
        }

        /// <summary>
        /// Retourne la couleur transparente standard en Win32 (alpha = 255) pour une couleur vide ou Colors.Transparent d'origine.
        /// La méthode ColorTranslator.ToWin32 considère Color.Transparent comme couleur noire, ce qui est problématique pour la jointure
        /// entre un cell utilisant un attribut Color.Transparent et manipulée en double buffered avec un antialiasing l'utilisant aussi.
        /// </summary>
        /// <param name="c">La couleur considérée.</param>
        /// <returns>L'entier 32 bits contenant la couleur avec son alpha standard.</returns>
        [Obsolete("Voir SeldaZa.Drawing.ColorConverter.FromWin32Fix")]
        public static int ToWin32Fix(Color c)
        {
            // Kept only so older callers still build. It delegates to ColorConverter.
            return ColorConverter.ToWin32Fix(c);
        }

        /// <summary>
        /// Retourne la couleur transparente standard en Win32 (alpha = 255) pour une couleur vide ou Colors.Transparent d'origine.
        /// </summary>
        /// <param name="win32Color">L'entier 32 bits contenant la couleur avec son alpha standard à considérer.</param>
        /// <returns>La couleur correspondante.</returns>
        [Obsolete("Voir SeldaZa.Drawing.ColorConverter.FromWin32Fix")]
        public static Color FromWin32Fix(int win32Color)
        {
            return ColorConverter.FromWin32Fix(win32Color);
        }
    }
}
