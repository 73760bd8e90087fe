using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Classe d'extensions permettant d'effectuer des opérations utilitaires sur la classe Graphics.
    /// </summary>
    public static class GraphicsUtils
    {
        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowDC(System.Runtime.InteropServices.HandleRef hWnd);

        /// <summary>
        /// Create a Graphics object from a specified window handle. The method caller is responsible
        /// for cleaning resources related to the returned Graphics object.
        /// </summary>
        /// <param name="hWnd">Specified window handle</param>
        /// <param name="includeNC">Include non-client area</param>
        /// <returns>Return the created Graphics object</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static Graphics FromHwnd(IntPtr hWnd, bool includeNC)
        {
            // With includeNC the window DC covers the non-client area as well. That DC is never
            // released here, so the caller owns it along with the Graphics object.
            return includeNC
                ? Graphics.FromHdc(GetWindowDC(new System.Runtime.InteropServices.HandleRef(null, hWnd)))
                : Graphics.FromHwnd(hWnd);
        }
    }
}
