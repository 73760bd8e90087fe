using System.Drawing.Imaging;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Ready-made colour matrices, one for each value of <see cref="ColorMatrixPreset"/>.
    /// Each property returns a new matrix, so a caller may change it freely.
    /// </summary>
    public static class ColorMatrixPresets
    {
        /// <summary>Identity: colours are left as they are.</summary>
        public static ColorMatrix DefaultColors => new ColorMatrix();

        /// <summary>Inverts the red, green and blue channels; alpha is kept.</summary>
        public static ColorMatrix NegativeColors => new ColorMatrix(new float[][]
        {
            new float[] { -1, 0, 0, 0, 0 },
            new float[] { 0, -1, 0, 0, 0 },
            new float[] { 0, 0, -1, 0, 0 },
            new float[] { 0, 0, 0, 1, 0 },
            new float[] { 1, 1, 1, 0, 1 },
        });

        /// <summary>Rotates the channels: red becomes green, green becomes blue, blue becomes red.</summary>
        public static ColorMatrix ShiftColors => new ColorMatrix(new float[][]
        {
            new float[] { 0, 1, 0, 0, 0 },
            new float[] { 0, 0, 1, 0, 0 },
            new float[] { 1, 0, 0, 0, 0 },
            new float[] { 0, 0, 0, 1, 0 },
            new float[] { 0, 0, 0, 0, 1 },
        });

        /// <summary>Keeps the colours and scales the alpha to 25 %.</summary>
        public static ColorMatrix AlphaBlend25 => SetAlphaBlend(DefaultColors, 0.25f);

        /// <summary>Keeps the colours and scales the alpha to 33 %.</summary>
        public static ColorMatrix AlphaBlend33 => SetAlphaBlend(DefaultColors, 0.33f);

        /// <summary>Keeps the colours and scales the alpha to 50 %.</summary>
        public static ColorMatrix AlphaBlend50 => SetAlphaBlend(DefaultColors, 0.5f);

        /// <summary>Keeps the colours and scales the alpha to 66 %.</summary>
        public static ColorMatrix AlphaBlend66 => SetAlphaBlend(DefaultColors, 0.66f);

        /// <summary>Keeps the colours and scales the alpha to 75 %.</summary>
        public static ColorMatrix AlphaBlend75 => SetAlphaBlend(DefaultColors, 0.75f);

        /// <summary>Gray scale at full brightness (luminance weights).</summary>
        public static ColorMatrix GrayScale0 => CreateGrayScale(1.0f);

        /// <summary>Slightly dimmed gray scale.</summary>
        public static ColorMatrix GrayScale1 => CreateGrayScale(0.9f);

        /// <summary>Dimmed gray scale.</summary>
        public static ColorMatrix GrayScale2 => CreateGrayScale(0.8f);

        /// <summary>Medium dim, very gray scale (the default graying preset).</summary>
        public static ColorMatrix GrayScale3 => CreateGrayScale(0.7f);

        /// <summary>
        /// Returns a copy of <paramref name="matrix"/> whose alpha factor is multiplied by <paramref name="alpha"/>
        /// (1 keeps the matrix as it is, 0.5 halves the opacity).
        /// </summary>
        public static ColorMatrix SetAlphaBlend(ColorMatrix matrix, float alpha)
        {
            var result = new ColorMatrix();
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 5; j++)
                    result[i, j] = matrix[i, j];
            result.Matrix33 = matrix.Matrix33 * alpha;
            return result;
        }

        private static ColorMatrix CreateGrayScale(float brightness)
        {
            float r = 0.299f * brightness, g = 0.587f * brightness, b = 0.114f * brightness;
            return new ColorMatrix(new float[][]
            {
                new float[] { r, r, r, 0, 0 },
                new float[] { g, g, g, 0, 0 },
                new float[] { b, b, b, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { 0, 0, 0, 0, 1 },
            });
        }
    }
}
