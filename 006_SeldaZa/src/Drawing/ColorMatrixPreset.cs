/*
 * Twelve named colour matrix presets: default, negative, shift, five alpha-blend levels and four
 * grayscale variants.
 */
using System.Drawing.Imaging;

namespace SeldaZa.Drawing
{
    public enum ColorMatrixPreset
    {
        Default,
        Negative,
        Shift,
        AlphaBlend25,
        AlphaBlend33,
        AlphaBlend50,
        AlphaBlend66,
        AlphaBlend75,
        GrayScale0,
        GrayScale1,
        GrayScale2,
        GrayScale3,
    }
}
