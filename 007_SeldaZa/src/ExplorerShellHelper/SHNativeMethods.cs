using System;
using System.Runtime.InteropServices;
using System.Text;
using SeldaZa.ExplorerShellHelper;

namespace SeldaZa.ExplorerShellHelper
{
    /// <summary>
    /// Wraps the shell32 calls that open an Explorer window with chosen items selected, plus the
    /// IShellLinkW and WIN32_FIND_DATAW declarations used with them.
    /// </summary>
    static class SHNativeMethods
    {
        /// <summary>
        /// CharSet.Auto marshals the path as a wide string on Windows, which matches the Unicode
        /// export the shell uses.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr ILCreateFromPath([MarshalAs(UnmanagedType.LPTStr)] string pszPath);

        // use "ILCreateFromPath" to generate your PIDL. 
        // pidlFolder - address of an ITEMIDLIST structure (PIDL) that identifies the folder.
        // cidl - The number of file objects to select,(length of double array for namesPointers)
        // apidl - files in that folder to select
        // dwFlags - If this value is zero, any windows opened will be activated. If this value is OFASI_EDIT the item will be selected but not activated.
        // returns - HRESULT
        [DllImport("shell32.dll", ExactSpelling = true)]
        public static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, [In, MarshalAs(UnmanagedType.LPArray)]
            IntPtr[] apidl, uint dwFlags);

        /// <summary>
        /// Opens the folder and selects the given files. With a null list the folder opens with
        /// nothing selected. Each path is turned into an item ID list with ILCreateFromPath before
        /// the call.
        /// </summary>
        public static void OpenFolderAndSelectFiles(String folder, params String[] filesToSelect)
        {
            // The returned pointer is zero when the path cannot be parsed. That zero is passed on
            // to SHOpenFolderAndSelectItems unchecked.
            var pidlFolder = ILCreateFromPath(folder);

            if (filesToSelect != null)
            {
                // One entry per file, in the same order as filesToSelect, so that cidl matches the
                // array length.
                var pidlFiles = new IntPtr[filesToSelect.Length];

                for (int i = 0; i < filesToSelect.Length; i++)
                    pidlFiles[i] = ILCreateFromPath(filesToSelect[i]);

                // The HRESULT is discarded, so a failure here raises no error in the caller.
                SHOpenFolderAndSelectItems(pidlFolder, (uint)filesToSelect.Length, pidlFiles, 0);

                // Marshal.IsComObject is false for a boxed IntPtr, so ReleaseComObject does
                // nothing for these pointers.
                ReleaseComObject(pidlFolder);
                // The array goes into params object[] as a single element. That element is an
                // IntPtr array, not a COM object, so no call reaches Marshal.ReleaseComObject.
                ReleaseComObject(pidlFiles);
            }
            else
            {
                // A count of zero with an empty array asks the shell only to open the folder.
                SHOpenFolderAndSelectItems(pidlFolder, 0, new IntPtr[0], 0);
                ReleaseComObject(pidlFolder);
            }
        }


        /// <summary>
        /// Decrement the ref count of a COM owned RCW (runtime callable wrapper).
        /// </summary>
        /// <param name="comObjs">Null, or a COM object instance or an array of COM objects</param>
        private static void ReleaseComObject(params object[] comObjs)
        {
            // A null entry or a non-COM entry is skipped, so mixed arguments do not throw.
            foreach (var comObj in comObjs)
                if ((comObj != null) && Marshal.IsComObject(comObj)) Marshal.ReleaseComObject(comObj);
        }


        /// <summary>
        ///  Exposes methods that create, modify, and resolve Shell links. 
        /// </summary>
        [ComImport,InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F9-0000-0000-C000-000000000046")]
        public interface IShellLinkW
        {
            
            /// <summary>
            /// Retrieves the path and file name of a Shell link object
            /// </summary>
            [PreserveSig]
            int GetPath(StringBuilder pszFile, int cch, [In, Out] ref WIN32_FIND_DATAW pfd, uint fFlags);
            /// <summary>
            /// Retrieves the list of item identifiers for a Shell link object
            /// </summary>
            [PreserveSig]
            int GetIDList(out IntPtr ppidl);
            /// <summary>
            /// Sets the pointer to an item identifier list object (PIDL) for a Shell link object
            /// </summary>
            [PreserveSig]
            int SetIDList(IntPtr pidl);
            /// <summary>
            /// Retrieves the description string for a Shell link object
            /// </summary>
            [PreserveSig]
            int GetDescription(StringBuilder pszName, int cch);
            /// <summary>
            /// Sets the description for a Shell link object. The description can be any application-defined string.
            /// </summary>
            [PreserveSig]
            int SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            /// <summary>
            /// Receives the name of the working directory for a Shell link object
            /// </summary>
            [PreserveSig]
            int GetWorkingDirectory(StringBuilder pszDir, int cch);
            /// <summary>
            /// Sets the name of the working directory for a Shell link object
            /// </summary>
            [PreserveSig]
            int SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            /// <summary>
            /// Retrieves the command-line arguments associated with a Shell link object
            /// </summary>
            [PreserveSig]
            int GetArguments(StringBuilder pszArgs, int cch);
            /// <summary>
            /// Sets the command-line arguments for a Shell link object
            /// </summary>
            [PreserveSig]
            int SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            /// <summary>
            /// Hotkey is a ushort: the low byte is the virtual key and the high byte holds the
            /// modifier flags.
            /// </summary>
            [PreserveSig]
            int GetHotkey(out ushort pwHotkey);
            /// <summary>
            /// The vtable order of this interface must match the native declaration. Moving or
            /// removing a member shifts every later slot.
            /// </summary>
            [PreserveSig]
            int SetHotkey(ushort wHotkey);
            /// <summary>
            /// The value is a ShowWindow command such as normal, minimized or maximized.
            /// </summary>
            [PreserveSig]
            int GetShowCmd(out int piShowCmd);
            /// <summary>
            /// PreserveSig keeps the raw HRESULT as the return value instead of turning failures
            /// into exceptions.
            /// </summary>
            [PreserveSig]
            int SetShowCmd(int iShowCmd);
            /// <summary>
            /// Retrieves the location (path and index) of the icon for a Shell link object 
            /// </summary>
            [PreserveSig]
            int GetIconLocation(StringBuilder pszIconPath,int cch,out int piIcon);
            
            /// <summary>
            /// Sets the location (path and index) of the icon for a Shell link object
            /// </summary>
            [PreserveSig]
            int SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            /// <summary>
            /// dwReserved must be zero.
            /// </summary>
            [PreserveSig]
            int SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);
            /// <summary>
            /// Resolves a Shell link object
            /// </summary>
            [PreserveSig]
            int Resolve(IntPtr hwnd, uint fFlags);
            /// <summary>
            /// This is the last slot. New members may only be appended after it.
            /// </summary>
            [PreserveSig]
            int SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }
        /// <summary>
        /// Sequential Unicode layout with fixed-size strings, so the struct has the same byte size
        /// as the native record passed to GetPath.
        /// </summary>
        [Serializable, StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), BestFitMapping(false)]
        public struct WIN32_FIND_DATAW
        {

            /// <summary>
            /// These hold FILE_ATTRIBUTE_* flags as a bit mask.
            /// </summary>
            public uint dwFileAttributes;
            /// <summary>
            /// Each FILETIME is two 32-bit halves, low part first, counting 100-nanosecond units.
            /// </summary>
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            /// <summary>
            /// The full size is (nFileSizeHigh &lt;&lt; 32) | nFileSizeLow. For example, high 1 and
            /// low 0 gives 4294967296 bytes.
            /// </summary>
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            /// <summary>
            /// Reserved fields are kept so the following offsets stay aligned with the native
            /// layout.
            /// </summary>
            public uint dwReserved0;
            public uint dwReserved1;
            /// <summary>
            /// 260 characters matches MAX_PATH. A longer name is truncated during marshaling.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            /// <summary>
            /// 14 characters holds an 8.3 short name plus its terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

    }
}
