using System;
using System.Drawing;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Provides standard system icons used in built-in Windows dialog boxes.
    /// Small variants are loaded from the system; all other sizes are taken from <see cref="SystemIcons"/>.
    /// </summary>
    public static class SystemIconsTool
    {
        /// <summary>
        /// Default and Large both load at size 0 in LoadIcon; only Custom uses the caller's cx and
        /// cy.
        /// </summary>
        public enum IconSize : int
        {
            //
            // Summary:
            //     Return the icon size associated with the user's preference setting if available.
            //     This will typically result in an Icon object that is 32 pixels by 32 pixels.
            Default,
            //
            // Summary:
            //     Return a small icon size independent of the the user preferences.
            Small,
            //
            // Summary:
            //     Return a large icon size independent of the the user preferences.
            Large,
            //
            // Summary:
            //     Return a custom-sized icon.
            Custom
        }

        #region Private methods

        #region LoadIcon

        /// <summary>
        /// Loads a system icon by id. It prefers LoadIconWithScaleDown inside a theming activation
        /// context and falls back to LoadImage. Only the scaled-down handle becomes owned by the
        /// Icon.
        /// </summary>
        private static System.Drawing.Icon LoadIcon(int iconId, IconSize iconSize, int cx = 0, int cy = 0)
        {
            IntPtr hIcon = IntPtr.Zero;
            bool takeOwnerShips = false;
            // Small forces 16x16, Custom keeps cx and cy, and every other value resets them to 0.
            switch (iconSize)
            {
                case IconSize.Small:
                    {
                        cx = 16;
                        cy = 16;
                    } break;
                case IconSize.Custom:
                    break;
                default:
                    {
                        cx = 0;
                        cy = 0;
                    } break;
            }

            // LoadIconWithScaleDown exists only in comctl32 version 6, which is bound only while
            // the theming activation context is active. An older comctl32 raises
            // EntryPointNotFoundException, which is caught, and the code then falls back.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                try
                {
                    using (EnableThemingInScope theme = new EnableThemingInScope(true))
                    {
                        // Zero is S_OK; any other HRESULT leaves takeOwnerShips false.
                        if (0 == NativeMethods.LoadIconWithScaleDown(new HandleRef(null, IntPtr.Zero), iconId, cx, cy, ref hIcon))
                        {
                            takeOwnerShips = true;
                        }
                    }
                }
                catch (EntryPointNotFoundException) { }
            }
            if (hIcon == IntPtr.Zero)
            {
                // A zero module handle selects the system icons, and the id is passed as an
                // integer resource through the IntPtr overload. Shared handles belong to the
                // system and must not be destroyed, which is why ownership is not taken for them.
                hIcon = NativeMethods.LoadImage(IntPtr.Zero, (IntPtr)iconId, NativeMethods.ImageType.Icon, cx, cy, NativeMethods.LoadImageFlags.Shared);
            }
            if (hIcon != IntPtr.Zero)
            {
                Icon icon = Icon.FromHandle(hIcon);
                // Only a handle from LoadIconWithScaleDown is given to the Icon to destroy.
                if (takeOwnerShips)
                {
                    IconTools.TakeOwnerShip(icon);
                }

                return icon;
            }

            // Both loaders failed; callers receive null.
            return null;
        }

        #endregion LoadIcon

        #region GetIconResource

        /// <summary>
        /// The resource name is resolved relative to the namespace of type. An ArgumentException is
        /// thrown rather than returning null when the resource is absent.
        /// </summary>
        private static Stream GetIconResource(Type type, string resource)
        {
            System.IO.Stream stream = type.Module.Assembly.GetManifestResourceStream(type, resource);
            if (stream == null)
            {
                throw new ArgumentException();
            }
            return stream;
        }

        #endregion GetIconResource

        #region NativeMethods

        private static class NativeMethods
        {
            #region Structures

            /// <summary>
            /// System.Runtime.InteropServices.StructLayout
            /// <see cref="LayoutKind.Sequential"/>
            /// The members of the object are laid out sequentially, in the order in which they appear in the source code.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class INITCOMMONCONTROLSEX
            {
                /// <summary>
                /// 8 is the size of the two 4-byte ints.
                /// </summary>
                public int dwSize = 8;
                public int dwICC;
            }

            #endregion Structures

            #region ImageFlags

            /// <summary>
            /// Used only in case of LoadImage, specifies the type of image to be loaded
            /// </summary>
            [Serializable]
            internal enum ImageType : int
            {
                Bitmap = 0,
                Icon = 1,
                Cursor = 2,
                EnhMetafile = 3
            }

            /// <summary>
            /// Flags used by LoadImage
            /// </summary>
            [Serializable]
            [Flags]
            internal enum LoadImageFlags : int
            {
                /// <summary>
                /// Default flag, does nothing; means "not monochrome"
                /// </summary>
                DefaultColor = 0x00000000,
                /// <summary>
                /// Gives a monochrome (black and white) icon/bitmap
                /// </summary>
                Monochrome = 0x00000001,
                /// <summary>
                /// Gives a colour icon/bitmap
                /// </summary>
                Color = 0x00000002,
                /// <summary>
                /// 0x00000004 When copying the image, returns the original image
                /// </summary>
                CopyReturnOriginal = 0x00000004,
                /// <summary>
                /// 0x00000008 When copying the image, deletes the original image
                /// </summary>
                CopyDeleteOriginal = 0x00000008,
                /// <summary>
                /// 0x00000010 Loads the stand-alone image from the file specified by the name
                /// </summary>
                LoadFromFile = 0x00000010,
                /// <summary>
                /// 0x00000020 Replaces the colour of the first pixel with the default window colour
                /// </summary>
                LoadTransparent = 0x00000020,
                /// <summary>
                /// 0x00000040 Use the system icon/cursor height and width sizes when the desired size is zero
                /// </summary>
                DefaultSize = 0x00000040,
                /// <summary>
                /// 0x00000080 Uses true VGA colours
                /// </summary>
                VgaColor = 0x00000080,
                /// <summary>
                /// 0x00001000 Replaces shades of grey in the colour table with the corresponding 3D colours
                /// </summary>
                LoadMap3DColors = 0x00001000,
                /// <summary>
                /// 0x00002000 Creates a DIB section rather than a compatible bitmap (does not represent an icon or cursor)
                /// </summary>
                CreateDibSection = 0x00002000,
                /// <summary>
                /// 0x00004000 Obsolete, attempts to reload an image
                /// </summary>
                CopyFromResource = 0x00004000,
                /// <summary>
                /// 0x00008000 Shares the image handle if the image is loaded multiple times
                /// </summary>
                Shared = 0x00008000
            }

            #endregion ImageFlags

            #region User32

            /// <summary>
            /// PInvoke User32.LoadImage
            /// Loads an icon, cursor, enhanced metafile or bitmap depending on its type and the flags mask.
            /// </summary>
            /// <param name="hinst">The Image Instance</param>
            /// <param name="lpszName">The Name of the image</param>
            /// <param name="uType">The Type of the Image</param>
            /// <param name="cxDesired">The Width of the image loaded, specify zero to use the actual width of the resource</param>
            /// <param name="cyDesired">The Height of the image loaded, specify zero to use the actual height of the resource</param>
            /// <param name="fuLoad">The Load Image Flags</param>
            /// <returns>A handle to the loaded image, or zero if the function fails.</returns>
            [DllImport("user32.dll", EntryPoint = "LoadImage", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
            public static extern IntPtr LoadImage([In] IntPtr hinst, [In] string lpszName, [In] ImageType uType, [In] int cxDesired, [In] int cyDesired, [In] LoadImageFlags fuLoad);

            /// <summary>
            /// The overload of the LoadImage taking the image identifier as a handle value.
            /// </summary>
            /// <param name="hInstance">The instance handle of the module that contains the image to be loaded.
            /// To load a system image, set it to zero and pass the identifier in lpszName.</param>
            /// <param name="lpszName">The image to be loaded, for example a resource identifier.</param>
            /// <param name="uType">The type of image to be loaded.</param>
            /// <param name="cxDesired">The width, in pixels, of the icon or cursor. Zero uses the actual resource width unless DefaultSize is passed.</param>
            /// <param name="cyDesired">The height, in pixels, of the icon or cursor. Zero uses the actual resource height unless DefaultSize is passed.</param>
            /// <param name="fuLoad">A combination of <see cref="LoadImageFlags"/> values.</param>
            /// <returns>A handle to the loaded image, or zero if the function fails.</returns>
            [DllImport("user32.dll", EntryPoint = "LoadImage", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
            public static extern IntPtr LoadImage([In] IntPtr hInstance, [In] IntPtr lpszName, [In] ImageType uType, [In] int cxDesired, [In] int cyDesired, [In] LoadImageFlags fuLoad);

            #endregion User32

            #region ComCtl32

            /// <summary>
            /// Loads an icon resource and scales it down to the specified size.
            /// </summary>
            /// <param name="hInst">Instance handle that is passed to LoadImage.</param>
            /// <param name="iconId">Passed to LoadImage to load the icon.</param>
            /// <param name="cx">The width, in pixels, of the newly loaded icon.</param>
            /// <param name="cy">The height, in pixels, of the newly loaded icon.</param>
            /// <param name="phico">The icon handle of the newly scaled icon. (.NET IntPtr)</param>
            /// <returns>HRESULT, zero if succeeded.</returns>
            [DllImport("comctl32.dll", EntryPoint = "LoadIconWithScaleDown", CharSet = CharSet.Auto, SetLastError = true)]
            private static extern int IntLoadIconWithScaleDown(HandleRef hInst, IntPtr iconId, int cx, int cy, ref IntPtr phico);


            /// <summary>
            /// Passes the numeric id as an IntPtr, the form an integer resource identifier takes.
            /// </summary>
            public static int LoadIconWithScaleDown(HandleRef hInst, int iconId, int cx, int cy, ref IntPtr phico)
            {
                return IntLoadIconWithScaleDown(hInst, new IntPtr(iconId), cx, cy, ref phico);
            }

            #endregion ComCtl32
        } // static class:NativeMethods

        #endregion NativeMethods

        //
        // EnableThemingInScope
        //
        [SuppressUnmanagedCodeSecurity]
        internal class EnableThemingInScope : IDisposable
        {
            /// <summary>
            /// Zero means nothing is activated, so Dispose then does nothing.
            /// </summary>
            private IntPtr cookie;

            #region NativeMethods

            private const int ACTCTX_FLAG_ASSEMBLY_DIRECTORY_VALID = 0x004;

            private struct ACTCTX
            {
                public int cbSize;
                public uint dwFlags;
                public string lpSource;
                public UInt16 wProcessorArchitecture;
                public UInt16 wLangId;
                public string lpAssemblyDirectory;
                public string lpResourceName;
                public string lpApplicationName;
            }

            [DllImport("kernel32.dll")]
            private static extern IntPtr CreateActCtx(ref ACTCTX actctx);

            [DllImport("kernel32.dll")]
            private static extern bool ActivateActCtx(IntPtr hActCtx, out IntPtr lpCookie);

            [DllImport("kernel32.dll")]
            private static extern bool DeactivateActCtx(uint dwFlags, IntPtr lpCookie);

            #endregion

            /// <summary>
            /// Activates a context built from XPThemes.manifest in the framework directory so that
            /// comctl32 version 6 is used within the scope. Activation is per thread, so create and
            /// dispose it on the same thread, as in a using block.
            /// </summary>
            public EnableThemingInScope(bool enable)
            {
                this.cookie = IntPtr.Zero;

                if (   enable
                    && OSFeature.Feature.IsPresent(OSFeature.Themes)
                    && EnsureActivateContextCreated())
                {
                    // On failure the cookie is reset so that Dispose skips deactivation.
                    if (!ActivateActCtx(hActCtx, out this.cookie))
                    {
                        this.cookie = IntPtr.Zero;
                    }
                }
            }

            ~EnableThemingInScope()
            {
                Dispose(false);
            }

            void IDisposable.Dispose()
            {
                Dispose(true);
            }

            private void Dispose(bool disposing)
            {
                if (this.cookie != IntPtr.Zero)
                {
                    try
                    {
                        // The cookie is cleared only on success, so a later Dispose call tries
                        // again.
                        if (DeactivateActCtx(0, this.cookie))
                        {
                            // deactivation succeeded...
                            this.cookie = IntPtr.Zero;
                        }
                    }
                    catch (System.Runtime.InteropServices.SEHException) { }
                }
            }

            private bool EnsureActivateContextCreated()
            {
                // The context is created once for all instances; the lock keeps two threads from
                // creating it at the same time.
                lock (typeof(EnableThemingInScope))
                {
                    // A failed creation is not remembered, so each new scope tries again until one
                    // succeeds.
                    if (!contextCreationSucceeded)
                    {
                        string assemblyLoc = null;

                        // For Winforms, assume that the current version of the assembly that we are 
                        // running is also the version that the app manifest checked to form this activation context.
                        new FileIOPermission(PermissionState.None) { AllFiles = FileIOPermissionAccess.PathDiscovery }.Assert();
                        try
                        {
                            // The location of the assembly holding object gives the framework
                            // install directory, where the manifest is looked for.
                            assemblyLoc = typeof(object).Assembly.Location;
                        }
                        finally
                        {
                            // The assert is reverted in finally so that it never outlives the read
                            // of Location.
                            System.Security.CodeAccessPermission.RevertAssert();
                        }

                        string manifestLoc = null;
                        string installDir = null;
                        if (assemblyLoc != null)
                        {
                            installDir = Path.GetDirectoryName(assemblyLoc);
                            const String manifestName = "XPThemes.manifest";
                            manifestLoc = Path.Combine(installDir, manifestName);
                        }

                        if (manifestLoc != null && installDir != null)
                        {
                            enableThemingActivationContext = new ACTCTX();
                            enableThemingActivationContext.cbSize = Marshal.SizeOf(typeof(ACTCTX));
                            enableThemingActivationContext.lpSource = manifestLoc;
                            enableThemingActivationContext.lpAssemblyDirectory = installDir;
                            enableThemingActivationContext.dwFlags = ACTCTX_FLAG_ASSEMBLY_DIRECTORY_VALID;

                            hActCtx = CreateActCtx(ref enableThemingActivationContext);
                            // CreateActCtx signals failure with a handle of -1, not zero.
                            contextCreationSucceeded = (hActCtx != new IntPtr(-1));
                        }
                    }

                    return contextCreationSucceeded;
                }
            }

            /// <summary>
            /// These statics are shared by every instance and are set only while the lock is held.
            /// </summary>
            private static ACTCTX enableThemingActivationContext;
            private static IntPtr hActCtx;
            private static bool contextCreationSucceeded = false;
        } // Class:EnableThemingInScope

        #endregion Private methods

        #region Static methods

        // Multi OS System Icon support
        public static System.Drawing.Icon GetApplicationIcon(IconSize iconSize = IconSize.Default)
        {
            Icon icon;
            if (iconSize == IconSize.Small)
            {
                icon = LoadIcon(32512, iconSize); // IDI_APPLICATION (0x7F00)
            }
            else
            {
                icon = SystemIcons.Application;
            }
            return icon;
        }

        public static System.Drawing.Icon GetAsteriskIcon(IconSize iconSize = IconSize.Default)
        {
            Icon icon;
            if (iconSize == IconSize.Small)
            {
                icon = LoadIcon(32516, iconSize); // IDI_INFORMATION (0x7F04) also known as Information
            }
            else
            {
                icon = SystemIcons.Asterisk;
            }
            return icon;
        }

        public static System.Drawing.Icon GetErrorIcon(IconSize iconSize = IconSize.Default)
        {
            Icon icon;
            if (iconSize == IconSize.Small)
            {
                icon = LoadIcon(32513, iconSize); // IDI_ERROR (0x7F01)
            }
            else
            {
                icon = SystemIcons.Error;
            }
            return icon;
        }

        public static System.Drawing.Icon GetExclamationIcon(IconSize iconSize = IconSize.Default)
        {
            Icon icon;
            if (iconSize == IconSize.Small)
            {
                icon = LoadIcon(32515, iconSize); // IDI_WARNING (0x7F03) also known as Warning
            }
            else
            {
                icon = SystemIcons.Exclamation;
            }
            return icon;
        }

        public static System.Drawing.Icon GetHandIcon(IconSize iconSize = IconSize.Default)
        {
            return SystemIconsTool.GetErrorIcon(iconSize);
        }

        public static System.Drawing.Icon GetInformationIcon(IconSize iconSize = IconSize.Default)
        {
            return SystemIconsTool.GetAsteriskIcon(iconSize);
        }

        public static System.Drawing.Icon GetQuestionIcon(IconSize iconSize = IconSize.Default)
        {
            Icon icon;
            if (iconSize == IconSize.Small)
            {
                icon = LoadIcon(32514, iconSize); // IDI_QUESTION
            }
            else
            {
                icon = SystemIcons.Question;
            }

            return icon;
        }

        public static System.Drawing.Icon GetShieldIcon(IconSize iconSize = IconSize.Default)
        {
            Icon icon;

            if (iconSize == IconSize.Small)
            {
                // If the system icon cannot be loaded, the ShieldIcon.ico resource in the
                // System.Drawing assembly is used at 16x16.
                icon = LoadIcon(32518, iconSize);
                if (icon == null)
                {
                    Size shieldSmallSize;
                    if (iconSize == IconSize.Small)
                    {
                        shieldSmallSize = new Size(16, 16);
                    }
                    else
                    {
                        shieldSmallSize = Size.Empty;
                    }
                    // The Icon constructor picks the image closest to shieldSmallSize from the
                    // .ico stream.
                    icon = new Icon(GetIconResource(typeof(SystemIcons), "ShieldIcon.ico"), shieldSmallSize);
                }
            }
            else
            {
                icon = SystemIcons.Shield;
            }

            return icon;
        }

        public static System.Drawing.Icon GetWarningIcon(IconSize iconSize = IconSize.Default)
        {
            return SystemIconsTool.GetExclamationIcon(iconSize);
        }

        /// <summary>
        /// Returns the same icon as GetApplicationIcon for the same size.
        /// </summary>
        public static System.Drawing.Icon GetWinLogoIcon(IconSize iconSize = IconSize.Default)
        {
            return SystemIconsTool.GetApplicationIcon(iconSize);
        }
        #endregion Static methods
    }
}
