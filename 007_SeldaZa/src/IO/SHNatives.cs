using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SeldaZa.IO
{
    /// <summary>
    /// The shell32 and shlwapi calls used to read file icons, type names and associations.
    /// </summary>
    internal static class SHNatives
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFOW
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// The SHGFI_* flags of SHGetFileInfo.
        /// </summary>
        [Flags]
        public enum SHGetFileInfoFlags : uint
        {
            LargeIcon = 0x0,
            SmallIcon = 0x1,
            OpenIcon = 0x2,
            ShellIconSize = 0x4,
            PIDL = 0x8,
            UseFileAttributes = 0x10,
            Icon = 0x100,
            DisplayName = 0x200,
            TypeName = 0x400,
            IconLocation = 0x1000,
            LinkOverlay = 0x8000,
        }

        /// <summary>
        /// The ASSOCF_* flags of AssocQueryString.
        /// </summary>
        [Flags]
        public enum AssociationsFlags
        {
            None = 0x0,
            Init_ByExeName = 0x2,
            Verify = 0x40,
        }

        /// <summary>
        /// The ASSOCSTR_* values of AssocQueryString; the same numbers as <see cref="FileShellInfos.AssociationsString"/>.
        /// </summary>
        public enum AssociationsString
        {
        }

        /// <summary>
        /// A COM result code.
        /// </summary>
        public struct HResult
        {
            public int Value;

            public bool IsFailure => Value < 0;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHGetFileInfoW")]
        public static extern IntPtr SHGetFileInfo(string pszPath, FileAttributes dwFileAttributes, ref SHFILEINFOW psfi, uint cbFileInfo, SHGetFileInfoFlags uFlags);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHGetFileInfoW")]
        public static extern IntPtr SHGetFileInfo(IntPtr pidl, FileAttributes dwFileAttributes, ref SHFILEINFOW psfi, uint cbFileInfo, SHGetFileInfoFlags uFlags);

        /// <summary>
        /// The same call as <see cref="SHGetFileInfo(string, FileAttributes, ref SHFILEINFOW, uint, SHGetFileInfoFlags)"/>, used where the icon handle is read.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHGetFileInfoW")]
        public static extern IntPtr SHGetFileInfoPtr(string pszPath, FileAttributes dwFileAttributes, ref SHFILEINFOW psfi, uint cbFileInfo, SHGetFileInfoFlags uFlags);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "AssocQueryStringW")]
        public static extern uint AssocQueryString(AssociationsFlags flags, AssociationsString str, string pszAssoc, string pszExtra, StringBuilder pszOut, ref uint pcchOut);

        [DllImport("shell32.dll")]
        public static extern HResult SHGetFolderLocation(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwReserved, out IntPtr ppidl);

        [DllImport("shell32.dll")]
        public static extern void ILFree(IntPtr pidl);
    }
}
