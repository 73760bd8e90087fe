using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.ComponentModel;
using System.Security.Permissions;
using System.Security.AccessControl;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Icons returned here have their native handle owned by the Icon, so disposing the Icon
    /// destroys the handle and the caller must not destroy it again.
    /// </summary>
    public static class IconTools
    {
        #region Static members

        /// <summary>
        /// Options to customize the behaviour of the ExtractIcon functions
        /// </summary>
        private enum ExtractIconFlags : uint
        {
            Default = 0x00000000,
            LoadFromFile = 0x00000010
        }

        #region NativeMethods

        private static class NativeMethods
        {
            #region Flags

            /// <summary>
            /// Extract an icon from a file.
            /// </summary>
            /// <param name="lpszFile">The name of the file that contains the icon. May be an .ico, .exe, or .dll.</param>
            /// <param name="nIconIndex">The index of the icon image within the file.</param>
            /// <param name="cxIcon">The width, in pixels, of the icon</param>
            /// <param name="cyIcon">The height, in pixels, of the icon</param>
            /// <param name="phicon">A pointer to an array that receives the icon handles of the extracted icons</param>
            /// <param name="piconid">The resource identifier of the icon within the file</param>
            /// <param name="nIcons">The number of icons to retrieve from the file. </param>
            /// <param name="flags">A value to specify flags to customize the function's behavior.</param>
            /// <returns>If successful, Returns the number of icons extracted otherwise zero or a extended error code.</returns>
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int PrivateExtractIcons(string lpszFile, int nIconIndex, int cxIcon, int cyIcon, [Out] IntPtr[] phicon, [Out] UIntPtr piconid, uint nIcons, ExtractIconFlags flags);

            /// <summary>
            /// SizeConst 260 and 80 fix the inline string lengths and so the size that
            /// Marshal.SizeOf reports for cbSizeFileInfo.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public struct SHFILEINFO
            {
                public IntPtr hIcon;
                public int iIcon;
                public uint dwAttributes;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                public string szDisplayName;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
                public string szTypeName;
            }

            [Flags]
            [ComVisible(true)]
            public enum SHGetFileInfoFlags : uint
            {
                AddOverlays = 0x000000020,     // apply the appropriate overlays
                AttributSpecified = 0x000020000,     // Get only specified attributes
                Attributes = 0x000000800,     // get attributes
                DisplayName = 0x000000200,     // get display name
                ExeType = 0x000002000,     // return exe type
                Icon = 0x000000100,     // get icon
                IconLocation = 0x000001000,     // get icon location
                /// <summary>
                /// LargeIcon is zero, so OR-ing it changes nothing; a large icon results whenever
                /// neither SmallIcon nor ShellIconSize is set.
                /// </summary>
                LargeIcon = 0x000000000,     // get large icon
                LinkOverlay = 0x000008000,     // put a link overlay on icon
                OpenIcon = 0x000000002,     // get open icon
                OverlayIndex = 0x000000040,     // Get the index of the overlay
                ItemIDList = 0x000000008,     // pszPath is an item ID list
                Selected = 0x000010000,     // show icon in selected state
                ShellIconSize = 0x000000004,     // get shell size icon
                SmallIcon = 0x000000001,     // get small icon
                SystemIconIndex = 0x000004000,     // get system icon index
                TypeName = 0x000000400,     // get type name
                UseFileAttributes = 0x000000010,     // use passed dwFileAttribute
            }

            #endregion Flags

            /// <summary>
            /// EntryPoint maps this to DestroyIcon so that the public IconTools.DestroyIcon can
            /// keep that name.
            /// </summary>
            [DllImport("user32.dll", EntryPoint = "DestroyIcon", CharSet = CharSet.Auto, ExactSpelling = true, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool IntDestroyIcon(HandleRef hIcon);

            [DllImport("shell32.dll")]
            public static extern IntPtr SHGetFileInfo(
                string pszPath, // путь к файлу
                uint dwFileAttributes, // аттрибуты файла
                ref SHFILEINFO psfi, // структура SHFILEINFO
                uint cbSizeFileInfo, // размер этой структуры
                uint uFlags // флаги
                );

            /// <summary>
            /// This typed overload is the one chosen below, because the arguments there are
            /// FileAttributes and SHGetFileInfoFlags.
            /// </summary>
            [DllImport("shell32.dll")]
            public static extern IntPtr SHGetFileInfo(
                string pszPath, // путь к файлу
                FileAttributes dwFileAttributes, // аттрибуты файла
                ref SHFILEINFO psfi, // структура SHFILEINFO
                uint cbSizeFileInfo, // размер этой структуры
                SHGetFileInfoFlags uFlags // флаги
                );
        }

        #endregion NativeMethods

        /// <summary>
        /// Cached lookup of the non-public ownHandle field of Icon; while it stays null, ownership
        /// can be neither read nor set.
        /// </summary>
        private static FieldInfo _iconOwnHandle = null;

        // Destroy the icon
        public static void DestroyIcon(Icon icon)
        {
            if (icon == null)
            {
                throw new ArgumentNullException("icon");
            }

            // An owned handle is destroyed by Icon.Dispose, so destroying it here as well would
            // free it twice; after this call the Icon still holds the old handle value.
            if (!HasOwnerShip(icon) && icon.Handle != IntPtr.Zero)
            {
                NativeMethods.IntDestroyIcon(new HandleRef(null, icon.Handle));
            }
        }

        public static void DestroyIcon(IntPtr iconHandle)
        {
            // Any non-zero handle is destroyed, with no check of whether an Icon still owns it.
            if (iconHandle != IntPtr.Zero)
            {
                NativeMethods.IntDestroyIcon(new HandleRef(null, iconHandle));
            }
        }

        /// <summary>
        /// Extracts one icon at iconIndex, scaled to width x height; returns null when nothing is
        /// extracted.
        /// </summary>
        public static Icon ExtractIcon(string filename, int iconIndex, int width, int height)
        {
            IntPtr[] pphicon = new IntPtr[1];
            UIntPtr piconid = UIntPtr.Zero;

            int res = NativeMethods.PrivateExtractIcons(filename, iconIndex, width, height, pphicon, piconid, 1, ExtractIconFlags.Default);
            // Zero or an error code both fail this test, so only a real count leads to an Icon.
            if (res > 0)
            {
                // FromHandle does not own the handle; TakeOwnerShip ties its lifetime to the
                // returned Icon.
                Icon icon = Icon.FromHandle(pphicon[0]);
                TakeOwnerShip(icon);
                return icon;
            }

            return null;
        }

        public static Icon ExtractIcon(string filename, int iconIndex, Size size)
        {
            return ExtractIcon(filename, iconIndex, size.Width, size.Height);
        }

        public static Icon[] ExtractIcons(string filename, int iconIndex, int smallSize, int largeSize)
        {
            // Two icons are requested only for a positive large size that differs from the small
            // size; otherwise one icon of smallSize.
            int iconCount = (largeSize > 0 && largeSize != smallSize) ? 2 : 1;
            IntPtr[] pphicon = new IntPtr[iconCount];
            UIntPtr piconid = UIntPtr.Zero;
            int size = smallSize;
            if (iconCount >= 2)
            {
                // Both sizes travel in one int, the first in the low word and the second in the
                // high word, so each must fit in 16 bits. Example: 16 and 32 give 16 + (32 << 16)
                // = 0x00200010.
                size += (largeSize << 16);
            }
            int res = NativeMethods.PrivateExtractIcons(filename, iconIndex, size, size, pphicon, piconid, (uint)iconCount, ExtractIconFlags.Default);
            if (res < 0)
            {
                res = 0;
            }
            // The array length is the count returned, with an error code counted as zero, so zero
            // extracted icons give an empty array.
            Icon[] icons = new Icon[res];
            for (int i = 0; i < res; i++)
            {
                icons[i] = Icon.FromHandle(pphicon[i]);
                IconTools.TakeOwnerShip(icons[i]);
            }
            return icons;
        }

        /// <summary>
        /// filetype is passed as the path; only the exact string "folder" selects the folder icon,
        /// and isDefault keeps the lookup from reading the file itself.
        /// </summary>
        public static Icon ExtractFileTypeDefaultIcon(string filetype, IconSize iconSize)
        {
            return GetFileIconInternal(filetype, iconSize, false, (filetype == "folder"), false, true);
        }

        /// <summary>
        /// Returns null when SHGetFileInfo fails or when any exception is thrown.
        /// </summary>
        internal static Icon GetFileIconInternal(string fileName, IconSize iconSize, bool linkoverlay, bool isFolder, bool isOpen, bool isDefault)
        {
            Icon icon = null;
            try
            {
                NativeMethods.SHFILEINFO shfi = new NativeMethods.SHFILEINFO();
                NativeMethods.SHGetFileInfoFlags flags = NativeMethods.SHGetFileInfoFlags.Icon;
                FileAttributes fileattributes = (FileAttributes)0;

                // Value 3, negative values and values above 4 fall back to the large icon; 0 to 4
                // otherwise are OR-ed in as raw flag bits.
                if ((int)iconSize == 3 || (int)iconSize < 0 || (int)iconSize > 4)
                {
                    flags |= NativeMethods.SHGetFileInfoFlags.LargeIcon;
                }
                else
                {
                    flags |= ((NativeMethods.SHGetFileInfoFlags)iconSize);
                }

                if (linkoverlay)
                {
                    flags |= NativeMethods.SHGetFileInfoFlags.LinkOverlay;
                }

                if (isOpen)
                {
                    flags |= NativeMethods.SHGetFileInfoFlags.OpenIcon;
                }

                if (!isFolder)
                {
                    string iconkey = Path.GetExtension(fileName);
                    // An existing .exe is queried without UseFileAttributes, so the shell reads
                    // the file and returns its own embedded icon.
                    if (!isDefault && Path.GetExtension(fileName).Equals(".exe", StringComparison.InvariantCultureIgnoreCase) && File.Exists(fileName))
                    {
                        fileattributes = (FileAttributes)0;
                    }
                    else
                    {
                        // With UseFileAttributes and Normal, only the extension counts and the
                        // file need not exist.
                        fileattributes = FileAttributes.Normal;
                        flags |= NativeMethods.SHGetFileInfoFlags.UseFileAttributes;
                    }
                }
                else
                {
                    fileattributes = FileAttributes.Directory;
                    // An empty name, "folder" in any case, or a missing directory gets the generic
                    // folder icon; an existing directory is queried for its own icon.
                    if (string.IsNullOrEmpty(fileName) || fileName.Equals("folder", StringComparison.InvariantCultureIgnoreCase) || !Directory.Exists(fileName))
                    {
                        flags |= NativeMethods.SHGetFileInfoFlags.UseFileAttributes;
                    }
                }

                IntPtr res = NativeMethods.SHGetFileInfo(fileName, fileattributes, ref shfi, (uint)Marshal.SizeOf(shfi), flags);
                // A zero result means no icon was produced, and icon stays null.
                if (res != IntPtr.Zero)
                {
                    icon = Icon.FromHandle(shfi.hIcon);
                    IconTools.TakeOwnerShip(icon);
                }
            }
            catch
            {
                return null;
            }

            return icon;
        }

        /// <summary>
        /// Returns false when the ownHandle field cannot be found.
        /// </summary>
        public static bool HasOwnerShip(Icon icon)
        {
            if (icon == null)
            {
                throw new ArgumentNullException("icon");
            }

            if (_iconOwnHandle == null)
            {
                _iconOwnHandle = typeof(Icon).GetField("ownHandle", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            }

            return _iconOwnHandle != null ? (bool)_iconOwnHandle.GetValue(icon) : false;
        }

        /// <summary>
        /// Sets ownership only for a non-zero handle and returns the flag as it stands afterwards,
        /// so false means the Icon still does not own its handle.
        /// </summary>
        public static bool TakeOwnerShip(Icon icon)
        {
            if (icon == null)
            {
                throw new ArgumentNullException("icon");
            }

            if (icon.Handle != IntPtr.Zero)
            {
                if (_iconOwnHandle == null)
                {
                    _iconOwnHandle = typeof(Icon).GetField("ownHandle", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                }

                if (_iconOwnHandle != null)
                {
                    _iconOwnHandle.SetValue(icon, true);
                }
            }

            return _iconOwnHandle != null ? (bool)_iconOwnHandle.GetValue(icon) : false;
        }

        #endregion Static members

        /// <summary>
        /// Values equal the SHGetFileInfo flag bits so that they can be OR-ed into the flags
        /// directly.
        /// </summary>
        public enum IconSize
        {
            /// <summary>
            /// SHGFI_LARGEICON Get large icon
            /// </summary>
            Large = 0x000000000,
            /// <summary>
            /// Get small icon SHGFI_SMALLICON
            /// </summary>
            Small = 0x000000001,
            // Get shell size icon SHGFI_SHELLICONSIZE
            ShellIconSize = 0x000000004
        }
    }
}
