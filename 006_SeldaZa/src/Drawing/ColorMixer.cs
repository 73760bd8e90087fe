using System;
using System.Drawing;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Classe d'extensions permettant de mixer deux couleurs d'un certain pourcentage.
    /// </summary>
    public static class ColorMixer
    {
        /// <summary>
        /// Retourne une couleur résultant du mélange d'un pourcentage de la couleur 1 et d'un pourcentage de la couleur 2.
        /// </summary>
        /// <remarks>Le pourcentage n'est pas borné à 100, mais cette fonction n'améliore pas la restriction dans les faits.</remarks>
        /// <param name="color1">La couleur 1.</param>
        /// <param name="color2">La couleur 2.</param>
        /// <param name="percent">Le pourcentage de couleur à prendre dans la couleur 2 (par défaut 0,5 = 50%).</param>
        /// <returns>La couleur mélangée.</returns>
        public static Color Mix(Color color1, Color color2, float percent)
        {
            // Negative weights are refused. Weights above 1 are clamped, so the result always lies
            // between the two colours.
            if (percent < 0)
            {
                throw new ArgumentOutOfRangeException("percent");
            }
            if (percent > 1)
            {
                percent = 1;
            }

            // Example: percent 0.25 with R values 200 and 0 gives 200 × 0.75 + 0 = 150. The cast
            // truncates toward zero.
            float percent1 = 1 - percent;

            return Color.FromArgb(
                (int)((color1.A * percent1) + (color2.A * percent)),
                (int)((color1.R * percent1) + (color2.R * percent)),
                (int)((color1.G * percent1) + (color2.G * percent)),
                (int)((color1.B * percent1) + (color2.B * percent))
                );
        }

        /// <summary>
        /// Applique une opacité à partir de la couleur de la fenêtre derrière.
        /// </summary>
        /// <param name="color">La couleur frontale à laquelle appliquer la transparence.</param>
        /// <param name="backColor">La couleur de la fenêtre derrière.</param>
        /// <param name="opacity"></param>
        /// <returns></returns>
        public static Color Merge(Color color, Color backColor, byte opacity)
        {
            // Opacity 255 gives the front colour and 0 gives backColor. Alpha is blended too, not
            // forced opaque.
            float a = opacity / 255f;
            float na = 1f - a;
            return Color.FromArgb((int)((backColor.A * na) + (color.A * a)), (int)((backColor.R * na) + (color.R * a)), (int)((backColor.G * na) + (color.G * a)), (int)((backColor.B * na) + (color.B * a)));
        }

        /// <summary>
        /// Retourne la couleur assombrie de la valeur en pourcentage(0.2 par défaut).
        /// </summary>
        /// <param name="color1">La couleur à assombrir.</param>
        /// <param name="percent">La valeur d'assombrissement en pourcentage. (0.2 par défaut soit 20% d'assombrissement).</param>
        /// <returns></returns>
        public static Color Dark(Color color1, float percent)
        {
            // A negative percent lightens by mixing with white instead.
            return percent >= 0
                ? Mix(color1, Color.Black, percent)
                : Mix(color1, Color.White, percent * -1);   // s'éclaircit
        }

        /// <summary>
        /// Assombrit la couleur 20%.
        /// </summary>
        /// <param name="color1">La couleur à assombrir.</param>
        /// <returns></returns>
        public static Color Dark(Color color1)
        {
            return Mix(color1, Color.Black, .2f);
        }

        /// <summary>
        /// Assombrit la couleur 60%.
        /// </summary>
        /// <param name="color1">La couleur à assombrir.</param>
        /// <returns></returns>
        public static Color DarkDark(Color color1)
        {
            return Mix(color1, Color.Black, .6f);
        }

        /// <summary>
        /// Retourne la couleur éclaircie de la valeur en pourcentage(0.2 par défaut).
        /// </summary>
        /// <param name="color1">La couleur à assombrir.</param>
        /// <param name="percent">La valeur d'assombrissement en pourcentage. (0.2 par défaut soit 20% d'assombrissement).</param>
        /// <returns></returns>
        public static Color Light(Color color1, float percent)
        {
            // The mirror of Dark: a negative percent mixes toward black.
            return percent >= 0
                ? Mix(color1, Color.White, percent)
                : Mix(color1, Color.Black, percent * -1);   // s'assombrit
        }

        /// <summary>
        /// Vérifie et ajuste si nécessaire le résultat avant une soustraction de chaque composante
        /// des composantes de la couleur 2 et la couleur 1 (ou uniquement la couleur 1 si alpha est vrai).
        /// Les valeurs sont telles la couleur max obtenable est le noir.
        /// </summary>
        /// <param name="color1">La première couleur.</param>
        /// <param name="color2">La seconde couleur.</param>
        /// <param name="alpha">True pour associer l'opération à l'alpha, sinon False.</param>
        /// <returns>Le résultat de la couleur (substraction de la couleur 1 de la couleur 2).</returns>
        public static Color Subtract(Color color1, Color color2, bool alpha)
        {
            // NOTE : Il n'est pas nécessaire de réaliser le cast (sbyte), car pour la Code Generation 32 bit apparemment la
            // performance est la même. Attention également à réaliser le moins de conversions possible.

            int r, g, b, a;
            // Each channel is color2 - color1, floored at 0 so that FromArgb gets values in 0–255.
            // When alpha is false, color1's alpha is kept as it is.
            a = alpha ? color2.A - color1.A : color1.A;
            r = color2.R - color1.R;
            g = color2.G - color1.G;
            b = color2.B - color1.B;
            if (a < 0)
                a = 0;
            if (r < 0)
                r = 0;
            if (g < 0)
                g = 0;
            if (b < 0)
                b = 0;
            return Color.FromArgb(a, r, g, b);
        }
    }
}
