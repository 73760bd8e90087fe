using System;
using System.Drawing;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Classe d'extensions permettant de retourner la taille de police en fonction des contraintes d'affichage à l'écran.
    /// </summary>
    public static class FontHelper
    {
        // Cache ces variables statiques
        private static float _cachedDpi, _cachedDpiScaleFactor;

        /// <summary>
        /// Reads the DPI of the desktop device context. Failures are swallowed, the cache keeps 0,
        /// and the getters then fall back to 96 and 1.
        /// </summary>
        private static void InitDpi()
        {
            //https://docs.microsoft.com/en-us/dotnet/framework/winforms/high-dpi-support-in-windows-forms
            try
            {
                using (DeviceContext dc = DeviceContext.FromHwnd(IntPtr.Zero))
                {
                    // GetDeviceCaps returns 0 in failure.
                    _cachedDpi = dc.GetDpi(); // Default = 96
                    _cachedDpiScaleFactor = dc.GetDpiScaleFactor();
                }
            }
            catch { }
        }

        private static float GetDpi()
        {
            // 0 means not yet read. It is read again on every call while the read keeps failing.
            if (_cachedDpi == 0)
            {
                InitDpi();
            }

            if (_cachedDpi != 0)
            {
                return _cachedDpi;
            }

            return 96;   // Origin value
        }

        private static float GetDpiScaleFactor()
        {
            if (_cachedDpiScaleFactor == 0)
            {
                InitDpi();
            }

            if (_cachedDpiScaleFactor != 0)
            {
                return _cachedDpiScaleFactor;
            }

            return 1;   // Origin value
        }

        /// <summary>
        /// Retourne l'échelle de la culture courante.
        /// </summary>
        public static float Dpi
        {
            get { return GetDpi(); }
        }

        /// <summary>
        /// Retourne le facteur d'échelle d'affichage courant (ex: 1 pour 100%).
        /// </summary>
        public static float DpiScaleFactor
        {
            get { return GetDpiScaleFactor(); }
        }

        /// <summary>
        /// Retourne une nouvelle taille d'une police.
        /// </summary>
        /// <param name="fontSize">La police à agrandir ou réduire.</param>
        /// <returns>Une taille de police plus grande ou plus petite en points.</returns>
        public static float GetSize(float size)
        {
            // Rounds to the nearest whole number with banker's rounding, so 8.5 gives 8.
            return (float)Math.Round(size);
        }

        /// <summary>
        /// Agrandit ou réduit la police passée en paramètre de l'incrément fourni.
        /// </summary>
        /// <param name="font">La police à agrandir ou réduire.</param>
        /// <returns>Une police plus grande ou plus petite.</returns>
        public static float GetSizeInPoint(float fontSize)
        {
            // Permet de créer le facteur d'échelle.
            float dpiScale = GetDpi() * GetDpiScaleFactor();

            // Calcul de la résolution du point.
            float calculatedPoints = fontSize / (72f / dpiScale);

            // 9 (9 sur mon 24") -> Zoom sur 150% : 7,07 = 8 // 10 -> 7,78 = 8 // 11 -> 8,56 = 9
            // Au dessus de 150 ; 7,43 = x // 175% OK 9 toujours OK
            // 200% -> Identique aussi sur mon 24". 150% -> 7,43 idem, 175% -> 8,20 idem, 200% (devrai être 9.5 à vérifier ps connait pas)
            //  Donc pour resumer le résultat nécessaire est l'arrondi proche de mes calculs (Round et non Floor ou Ceiling)
            // Ma formule est donc justifiée pour l'ensemble du processus et plus juste que la mienne précédente sauf si à 2 chiffres après la formule est différente !
            return (float)(Math.Round(calculatedPoints) / dpiScale * 72);   // From 100% screen * 1.50 (150%) => 75
                                                                            // 1.25 (125%) et des nombre > à 1.5 arrondissent ... n'importe quoi
                                                                            // REPONSE : Les valeurs supérieures à 1.5 devraient avoir des points décimaux peut être, comme 9.79 ne pouvant être réaffichées en retour
                                                                            //faudrait ma formule 9.5 en W7 (~150%, 1.5, utilisé par PS), (arrondi au supérieur et compensé par x?)
                                                                            // et ma formule initiale en XP car elle était différente du "coup par coup", ou, tenir compte du fait que les non arrondis ne sont pas pareils en XP
        }

        /// <summary>
        /// Agrandit une police en points en fonction de l'échelle (ou facteur d'échelle) de l'écran.
        /// </summary>
        /// <param name="fontSize">La police à agrandir.</param>
        /// <param name="increment">L'incrément à appliquer à la police.</param>
        /// <returns>Une nouvelle taille pour une police.</returns>
        public static float Larger(float fontSize, float increment = 1f)
        {
            // The step is multiplied by the scale factor and rounded, so at 1.5 an increment of 1
            // gives 2 units.
            float dpiScaleFactor = GetDpiScaleFactor();
            float dpiScale = GetDpi() * dpiScaleFactor;

            float calculatedPoints = fontSize / (72f / dpiScale);

            // Technically may be a loss of data but we only need something very small.
            // Implicit conversion.
            // This could be condensed into one line but I separated it for easier reading
            // and to show when we explicity set additonal.. hasParentStyle;             
            float additional = (float)Math.Round(increment * dpiScaleFactor);

            // The base is rounded to whole units before the increment is added, then converted
            // back to points.
            return (float)((Math.Round(calculatedPoints) + additional) / dpiScale * 72);
        }

        /// <summary>
        /// Réduit une police en points en fonction de l'échelle (ou facteur d'échelle) de l'écran.
        /// </summary>
        /// <param name="fontSize">La police à réduire.</param>
        /// <param name="decrement">L'incrément à appliquer à la police.</param>
        /// <returns></returns>
        public static float Smaller(float fontSize, float decrement = 1f)
        {
            return Larger(fontSize, -decrement);
        }

        /// <summary>
        /// Agrandit ou réduit la police passée en paramètre de l'incrément fourni.
        /// </summary>
        /// <param name="font">La police à agrandir ou réduire.</param>
        /// <param name="increment">L'incrément à appliquer à la police.</param>
        /// <returns>Une police plus grande ou plus petite.</returns>
        public static Font Larger(Font basefont, float increment = 1f)
        {
            // Returns the same Font instance when nothing changes. Callers must not dispose the
            // result if it may be the font they passed in.
            if (increment != 0)
            {
                // Permet de créer le facteur d'échelle.
                float dpiScaleFactor = GetDpiScaleFactor();
                float dpiScale = GetDpi() * dpiScaleFactor;

                // Calcul de la résolution du point.
                float calculatedPoints = basefont.Size / (72f / dpiScale);

                // Technically may be a loss of data but we only need something very small.
                // Implicit conversion.
                // This could be condensed into one line but I separated it for easier reading
                // and to show when we explicity set additonal.. hasParentStyle;             
                float additional = (float)Math.Round(increment * dpiScaleFactor);

                // Afin d'obtenir le résultat sur 2 chiffres après la virgule.
                float size = (float)((Math.Round(calculatedPoints) + additional) / dpiScale * 72);

                if (size != basefont.Size)
                {                    
                    return new Font(basefont.FontFamily, size, basefont.Style);
                }
            }
            return basefont;
        }

        /// <summary>
        /// Réduit la police passee en parametre de l'incrément fourni.
        /// </summary>
        /// <param name="font">La police à agrandir ou réduire.</param>
        /// <param name="decrement">L'incrément à appliquer à la police.</param>
        /// <returns>Une police plus grande ou plus petite.</returns>
        public static Font Smaller(Font basefont, float decrement = 1f)
        {
            return Larger(basefont, -decrement);
        }

        /// <summary>
        /// Retourne une police dont la taille sera reformée selon des contraintes de grossissement.
        /// _font.Size = _font.Size * scale
        /// </summary>
        /// <remarks>La fonction prend en argument <paramref name="round"/> afin d'arrondir la taille.</remarks>
        /// <param name="fontSize"></param>
        /// <param name="scale"></param>
        /// <param name="round"></param>
        /// <returns></returns>
        public static float Scale(float fontSize, float scale = 1f, bool round = true)
        {
            // Scale 1 returns the input untouched, skipping the DPI rounding.
            if (scale != 1)
            {
                if (round)
                {
                    // Permet de créer le facteur d'échelle.
                    float dpiScale = GetDpi() * GetDpiScaleFactor();

                    // Calcul de la résolution du point.
                    float calculatedPoints = fontSize * scale / (72f / dpiScale);

                    // 7,00 with round et 6,99 sans round ... ah la la
                    // Afin d'obtenir le résultat sur 2 chiffres après la virgule.
                    return (float)(Math.Round(calculatedPoints) / dpiScale * 72);
                }
                else
                {
                    return fontSize * scale;
                }
            }
            return fontSize;    // Unchange
        }

        /// <summary>
        /// Retourne une police dont la taille sera reformée selon des contraintes de grossissement.
        /// _font.Size = _font.Size * scale
        /// </summary>
        /// <remarks>
        /// La fonction prend en argument <paramref name="round"/> afin d'arrondir la taille.
        /// Actuellement à 100% zoom, il y a un bug : Les "increment level" utilisés correspondent aux arrondis à 9,52.
        /// Il doit utiliser les arrondis à 9.00 eux.
        /// </remarks>
        /// <param name="font"></param>
        /// <param name="scale"></param>
        /// <param name="round"></param>
        /// <returns></returns>
        public static Font Scale(Font basefont, float scale = 1f, bool round = true)
        {
            if (scale != 1)
            {
                // Works the same way as the float overload. A new Font is created only when the
                // size actually changes.
                float size = Scale(basefont.Size, scale, round);
                if (size != basefont.Size)
                {
                    return new Font(basefont.FontFamily, size, basefont.Style);
                }
            }
            return basefont;    // Unchange
        }

        /// <summary>
        /// Reset le cache concernant le DPI et le facteur d'échelle d'affichage en cours.
        /// </summary>
        public static void ResetCache()
        {
            // Forces the DPI to be read again on the next access, for example after the display
            // settings change.
            _cachedDpi = 0f;
            _cachedDpiScaleFactor = 0f;                        
        }
    }
}

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Encapsule un contexte de périphérique Win32. <see cref="IDeviceContext"/>
    /// </summary>
    internal class DeviceContext : IDeviceContext
    {
        // http://www.pinvoke.net/default.aspx/Enums/DeviceCap.html
        private const int HORZRES = 10;
        /// <summary>
        /// GetDeviceCaps indexes for the logical vertical DPI and the physical horizontal
        /// resolution.
        /// </summary>
        private const int LOGPIXELSY = 90;
        private const int DESKTOPHORZRES = 117;

        /// <summary>
        /// 
        /// </summary>
        private static class Standard
        {
            /// <summary>
            /// 
            /// </summary>
            /// <param name="hWnd"></param>
            /// <returns></returns>
            [System.Runtime.InteropServices.DllImport("user32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "GetDC", SetLastError = true), System.Security.SuppressUnmanagedCodeSecurity, System.Security.SecurityCritical]
            internal static extern IntPtr IntGetDC(System.Runtime.InteropServices.HandleRef hWnd);

            /// <summary>
            /// 
            /// </summary>
            /// <param name="hWnd"></param>
            /// <param name="hDC"></param>
            /// <returns></returns>
            [System.Runtime.InteropServices.DllImport("user32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "ReleaseDC"), System.Security.SuppressUnmanagedCodeSecurity, System.Security.SecurityCritical]
            internal static extern int IntReleaseDC(System.Runtime.InteropServices.HandleRef hWnd, System.Runtime.InteropServices.HandleRef hDC);

            /// <summary>
            /// 
            /// </summary>
            /// <param name="hDC"></param>
            /// <param name="nIndex"></param>
            /// <returns></returns>
            [System.Runtime.InteropServices.DllImport("gdi32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true), System.Security.SuppressUnmanagedCodeSecurity, System.Security.SecurityCritical]
            internal static extern int GetDeviceCaps(System.Runtime.InteropServices.HandleRef hDC, int nIndex);
        }

        private System.Runtime.InteropServices.HandleRef _hwnd;
        private System.Runtime.InteropServices.HandleRef _hdc;

        private DeviceContext()
        {
        }

        /// <summary>
        /// Créé un nouveau <see cref="DeviceContext"/> dérivé à partir d'un <paramref name="hwnd"/> 
        /// ainsi que d'une poignée sur le contexte de périphérique <paramref name="hdc"/>.
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="hdc"></param>
        /// <exception cref="ArgumentException">
        /// hdc cannot be null.
        /// </exception>
        public DeviceContext(IntPtr hwnd, IntPtr hdc)
        {
            if (hdc == IntPtr.Zero)
            {
                throw new ArgumentException("DC cannot be null.", "hdc");
            }

            _hwnd = new System.Runtime.InteropServices.HandleRef(null, hwnd);
            _hdc = new System.Runtime.InteropServices.HandleRef(null, hdc);
        }

        /// <summary>
        /// Retourne le handler (poignée) du contexte.
        /// </summary>
        public IntPtr Handle { get { return _hwnd.Handle; } }

        /// <summary>
        /// Retourne un contexte de périphérique avec un contexte d'écran.
        /// </summary>
        /// <returns>Un nouveau <see cref="DeviceContext"/>.</returns>
        public static DeviceContext FromDesktop()
        {
            return FromHwnd(IntPtr.Zero);
        }

        /// <summary>
        /// Retourne un contexte de périphérique avec un contexte de fenêtre.
        /// </summary>
        /// <returns>Un nouveau <see cref="DeviceContext"/>.</returns>
        public static DeviceContext FromWindow()
        {
            // Uses the first open form. With no form open it falls back to the desktop.
            return FromHwnd(System.Windows.Forms.Application.OpenForms.Count == 0 ? IntPtr.Zero : System.Windows.Forms.Application.OpenForms[0].Handle);
        }

        /// <summary>
        /// Retourne un <see cref="DeviceContext"/> à partir d'un contexte de fenêtre <paramref name="hwnd"/>.
        /// </summary>
        /// <param name="hwnd">Le contexte de fenêtre.</param>
        /// <returns></returns>
        public static DeviceContext FromHwnd(IntPtr hwnd)
        {
            // Only the window handle is stored. The DC is acquired lazily by GetHdc.
            DeviceContext deviceContext = new DeviceContext();
            deviceContext._hwnd = new System.Runtime.InteropServices.HandleRef(null, hwnd);
            return deviceContext;
        }

        /// <summary>
        /// Retourne le point par pouce du contexte de périphérique courant. 
        /// </summary>
        /// <returns>Le PPI.</returns>
        public float GetDpi()
        {
            var hdc = new System.Runtime.InteropServices.HandleRef(null, GetHdc());
            int result = Standard.GetDeviceCaps(hdc, LOGPIXELSY); // Vertical DPI

            if (result == 0)
            {
                return 96;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Retourne le facteur d'échelle d'affichage courant sous forme de rapport de la résolution physique et de la résolution du DPI machine OU
        /// du DPI utilisateur (le second s'il est plus élevé que le DPI de la machine). L'évaluation de la résolution du DPI est réalisée en premier
        /// sur la base du facteur d'échelle d'affichage courant, plus élevé.
        /// </summary>        
        public float GetDpiScaleFactor()
        {
            var hdc = new System.Runtime.InteropServices.HandleRef(null, GetHdc());
            int md = Standard.GetDeviceCaps(hdc, HORZRES); // Screen Resolution - horizontal
            int pd = Standard.GetDeviceCaps(hdc, DESKTOPHORZRES); // Physical screen resolution - horizontal

            // DPI valeur par défaut
            int dpi = Standard.GetDeviceCaps(hdc, LOGPIXELSY);
            if (dpi == 0)
                dpi = 96; // Standard DPI (100%) --> 1

            // DPI facteur d'échelle
            float factorResMonitor = (float)pd / (float)md;
            float factorDpi = (float)dpi / 96;

            //  Detecting font size manipulations after joining a new monitor
            //  (e.g. dragging the window to a machine with different resolution)
            if (factorResMonitor > factorDpi)
            {
                return factorResMonitor;
            }

            // Evaluation du facteur de résolution pixel dans l'espace Canvas.
            return factorDpi;
        }

        /// <summary>
        /// Retourne le contexte de périphérique avec lequel associé le DC handle.
        /// </summary>
        /// <returns>Un <see cref="IntPtr"/> correspondant au handler du DC.</returns>
        public IntPtr GetHdc()
        {
            // The DC is acquired once and cached until it is released.
            if (_hdc.Handle == IntPtr.Zero)
            {
                _hdc = new System.Runtime.InteropServices.HandleRef(null, Standard.IntGetDC(_hwnd));
            }

            return _hdc.Handle;
        }

        /// <summary>
        /// Libère le contexte de périphérique courant manipulé. <see cref="ReleaseHdc"/>.
        /// </summary>
        public void ReleaseHdc()
        {
            if (_hdc.Handle != IntPtr.Zero)
            {
                // The cached handle is not cleared here, so calling this twice would release it
                // twice. Dispose clears it after the release.
                Standard.IntReleaseDC(_hwnd, _hdc);
            }
        }

        #region Déclarations partielles (interface)

        /// <summary>
        /// Libère l'ensemble des DC handles et du DC context avec lequel il est associé.
        /// </summary>
        public void Dispose()
        {
            // Releases the DC if one was acquired and resets both handles.
            if (_hdc.Handle != IntPtr.Zero)
            {
                ReleaseHdc();
                this._hwnd = this._hdc = default(System.Runtime.InteropServices.HandleRef);
            }
            else if (_hwnd.Handle != IntPtr.Zero)
            {
                _hwnd = default(System.Runtime.InteropServices.HandleRef);
            }

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
