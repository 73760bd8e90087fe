/*
 * Wraps the shell's link interface and item ID list calls so Explorer can open a folder with
 * chosen files already selected. OpenFolderAndSelectFiles turns the folder and each file path into
 * an item ID list with ILCreateFromPath, then passes the folder list and the array of file lists
 * to SHOpenFolderAndSelectItems. A null file array still opens the folder, with nothing selected.
 * The find-data struct and link interface declare the native layouts for COM interop.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace SeldaZa.ExplorerShellHelper
{
    internal static class SHNativeMethods
    {
        /// <summary>
        /// Marshalled as Unicode with no best-fit mapping, so names are passed as UTF-16 without
        /// lossy character substitution.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        [BestFitMapping(false)]
        [Serializable]
        public struct WIN32_FIND_DATAW
        {
            public uint dwFileAttributes;

            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;

            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;

            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;

            public uint nFileSizeHigh;

            public uint nFileSizeLow;

            public uint dwReserved0;

            public uint dwReserved1;

            /// <summary>
            /// Fixed inline buffers of 260 and 14 characters, as the native struct embeds them
            /// rather than pointing to strings.
            /// </summary>
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;

            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/bb762151(v=vs.85).aspx
        /// </remarks>
        [Guid("000214F9-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [ComImport]
        public interface IShellLinkW
        {
            /// <summary>
            /// PreserveSig keeps each method returning the raw HRESULT as an int instead of
            /// throwing; methods must stay in the native vtable order, since COM calls them by
            /// slot.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetPath(StringBuilder pszFile, int cch, [In] [Out] ref WIN32_FIND_DATAW pfd, uint fFlags);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetIDList(out IntPtr ppidl);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetIDList(IntPtr pidl);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetDescription(StringBuilder pszName, int cch);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetWorkingDirectory(StringBuilder pszDir, int cch);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetArguments(StringBuilder pszArgs, int cch);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetHotkey(out ushort pwHotkey);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetHotkey(ushort wHotkey);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetShowCmd(out int piShowCmd);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetShowCmd(int iShowCmd);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetIconLocation(StringBuilder pszIconPath, int cch, out int piIcon);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Resolve(IntPtr hwnd, uint fFlags);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }

        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/bb762232(v=vs.85).aspx
        /// </remarks>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr ILCreateFromPath([MarshalAs(UnmanagedType.LPTStr)] string pszPath);

        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/bb762130(v=vs.85).aspx
        /// </remarks>
        [DllImport("shell32.dll", ExactSpelling = true)]
        public static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, [In, MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, uint dwFlags);

        public static void OpenFolderAndSelectFiles(string folder, params string[] filesToSelect)
        {
            // Each path becomes an item ID list pointer; ILCreateFromPath returns zero when a path
            // cannot be resolved.
            IntPtr pidlFolder = ILCreateFromPath(folder);
            if (filesToSelect != null)
            {
                IntPtr[] files = new IntPtr[filesToSelect.Length];
                for (int i = 0; i < filesToSelect.Length; i++)
                    files[i] = ILCreateFromPath(filesToSelect[i]);
                // The count passed must equal the length of the files array, since the shell reads
                // that many entries.
                SHOpenFolderAndSelectItems(pidlFolder, (uint)filesToSelect.Length, files, 0);
                ReleaseComObject(pidlFolder, files);
            }
            else
            {
                // With no files given, zero items and an empty array open the folder without
                // selecting anything.
                SHOpenFolderAndSelectItems(pidlFolder, 0, new IntPtr[0], 0);
                ReleaseComObject(pidlFolder);
            }
        }

        private static void ReleaseComObject(params object[] comObjs)
        {
            foreach (object comObj in comObjs)
            {
                // Arguments are released only when Marshal.IsComObject reports them as COM
                // objects; any other value is skipped.
                if (comObj != null && Marshal.IsComObject(comObj))
                    Marshal.ReleaseComObject(comObj);
            }
        }
    }
}
