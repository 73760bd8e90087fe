using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Side where the text margin is placed.
    /// </summary>
    public enum TextMarginPosition
    {
        /// <summary>
        /// Auto loses right-to-left handling.
        /// </summary>
        Auto, // perd la gestion du rtl/ltl
        Left,
        Right
    }
}
