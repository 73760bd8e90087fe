/*
 * Helps set uxtheme class names and window themes on Windows. Combine and SetSubclass rewrite a
 * "subclass::class" name by adding, replacing or removing the part before "::". SetSubclass for a
 * window and SetControlTheme pass the subclass to SetWindowTheme. The dark-mode and menu-flush
 * wrappers call unnamed uxtheme exports inside try blocks, so a missing export or any other
 * exception gives false or no effect.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Runtime.InteropServices;
namespace SeldaZa.Windows.Forms
{
    public static class VisualStyleHelper
    {
        /// <summary>
        /// Subclass names meant for the subclass parameters below.
        /// </summary>
        public static readonly string Explorer = "Explorer";
        public static readonly string DarkMode = "DarkMode";
        public static readonly string DarkMode_Explorer = "DarkMode_Explorer";
        /// <summary>
        /// SetWindowTheme applies pszSubAppName as the theme subclass of the given window; a null
        /// pszSubIdList leaves the id list unset.
        /// </summary>
        [DllImport("uxtheme.dll", CharSet=CharSet.Unicode, ExactSpelling=true)]
        static extern int SetWindowTheme(HandleRef hwnd, string pszSubAppName, string pszSubIdList);
        /// <summary>
        /// These imports bind by ordinal rather than by name. If the loaded uxtheme.dll lacks the
        /// export, a call throws EntryPointNotFoundException, which the wrappers catch.
        /// </summary>
        [DllImport("uxtheme.dll", EntryPoint = "#104", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern void int_RefreshImmersiveColorPolicyState();
        [DllImport("uxtheme.dll", EntryPoint = "#132", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern bool int_ShouldAppsUseDarkMode();
        [DllImport("uxtheme.dll", EntryPoint = "#133", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern bool int_AllowDarkModeForWindow(HandleRef hwnd, bool allow);
        [DllImport("uxtheme.dll", EntryPoint = "#135", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern bool int_AllowDarkModeForApp(bool allow);
        [DllImport("uxtheme.dll", EntryPoint = "#136", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern void int_FlushMenuThemes();
        [DllImport("uxtheme.dll", EntryPoint = "#137", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern bool int_IsDarkModeAllowedForWindow(HandleRef hwnd);
        /// <summary>
        /// Examples: ("DarkMode", "Explorer::TreeView") gives "DarkMode::TreeView"; (null,
        /// "Explorer::TreeView") gives "TreeView"; ("Explorer", "TreeView") gives
        /// "Explorer::TreeView"; ("explorer", "Explorer::TreeView") returns the input unchanged.
        /// </summary>
        public static string Combine(string subclass, string classname)
        {
            if (string.IsNullOrWhiteSpace(classname))
                throw new ArgumentNullException(nameof(classname));
            // On systems that are not NT-based or have a major version of 5 or lower, the class
            // name is returned unchanged.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major > 5)
            {
                // The count of 2 splits only at the first "::", so anything after it stays in the
                // second part.
                var cns = classname.Split(new string[]{"::"}, 2, StringSplitOptions.None);
                if (cns.Length > 1)
                {
                    if (!string.IsNullOrWhiteSpace(subclass))
                    {
                        // The comparison ignores case, so a subclass already present in any case
                        // keeps the original string.
                        if (!cns[0].Equals(subclass, StringComparison.OrdinalIgnoreCase))
                            return subclass + "::" + cns[1];
                    }
                    else 
                        return cns[1];
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(subclass))
                        return subclass + "::" +cns[0];
                }
            }
            return classname;
        }

        /// <summary>
        /// Follows the same rules as Combine. It builds a new element with the rewritten class name
        /// but the same Part and State, or returns the original element when nothing changes.
        /// </summary>
        public static VisualStyleElement SetSubclass(VisualStyleElement element, string subclass)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major > 5)
            {
                var cns = element.ClassName.Split(new string[] { "::" }, 2, StringSplitOptions.None);
                if (cns.Length>1)
                {
                    if (!string.IsNullOrWhiteSpace(subclass))
                    {
                        if (!cns[0].Equals(subclass, StringComparison.OrdinalIgnoreCase))
                            return VisualStyleElement.CreateElement(subclass + "::" + cns[1], element.Part, element.State);
                    }
                    else
                        return VisualStyleElement.CreateElement(cns[1], element.Part, element.State);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(subclass))
                        return VisualStyleElement.CreateElement(subclass + "::" + cns[0], element.Part, element.State);
                }
            }
            return element;
        }
        public static void SetSubclass(IWin32Window control, string subclass)
        {
            if (control == null)
                throw new ArgumentNullException(nameof(control));
            // Uses a lower version threshold than Combine: any NT system with a major version
            // above 4 gets the call. A null or empty subclass is passed through as given.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major > 4 )
                SetWindowTheme(new HandleRef(control, control.Handle), subclass, null);
        }
        /// <summary>
        /// Calls SetSubclass directly.
        /// </summary>
        public static void SetControlTheme(IWin32Window control, string subclass)
        {
            SetSubclass(control, subclass);
        }
        /// <summary>
        /// Returns the native result, or false if the call throws.
        /// </summary>
        public static bool AllowDarkMode(bool allow = false)
        {
            try
            {
                return int_AllowDarkModeForApp(allow);
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Reading Handle happens inside the try, so a null control also ends in false instead of
        /// an exception.
        /// </summary>
        public static bool AllowDarkMode(IWin32Window control, bool allow = false)
        {
            try
            {
                return int_AllowDarkModeForWindow(new HandleRef(null, control.Handle), allow);
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Any exception from the native call is swallowed.
        /// </summary>
        public static void FlushMenuThemes()
        {
            try
            {
                int_FlushMenuThemes();
            }
            catch { }
        }
    }
}
