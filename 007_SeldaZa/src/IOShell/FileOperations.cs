/*
 * Wraps the Windows shell SHFileOperationW call to send files to the recycle bin, move them and
 * copy them. Each public method chooses an operation type and a flag set. A core method then joins
 * the path arrays into the double-null-terminated lists the shell expects, fills one
 * SHFILEOPSTRUCTW and reports the outcome as a bool. Exceptions from the native call, as well as
 * null or empty source arrays, come back as false.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SeldaZa.IOShell
{
    public static class FileOperations
    {
        /// <summary>
        /// The struct is passed by reference to native code, so the order and types of the
        /// SHFILEOPSTRUCTW fields must match the native layout.
        /// </summary>
        private static class Native
        {
            [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
            public static extern int SHFileOperationW(ref SHFILEOPSTRUCTW lpFileOp);

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct SHFILEOPSTRUCTW
            {
                public IntPtr hwnd;
                public FileOperationType wFunc;
                [MarshalAs(UnmanagedType.LPWStr)] public string pFrom;
                [MarshalAs(UnmanagedType.LPWStr)] public string pTo;
                public FileOperationFlags fFlags;
                /// <summary>
                /// The shell sets this to non-zero when the user cancels part of the operation; it
                /// is readable after the call because the struct goes by ref.
                /// </summary>
                public int fAnyOperationsAborted;
                public IntPtr hNameMappings; 
                [MarshalAs(UnmanagedType.LPWStr)] public string lpszProgressTitle;
            }

            public enum FileOperationType : uint
            {
                FO_MOVE = 0x0001,
                FO_COPY = 0x0002,
                FO_DELETE = 0x0003,
                FO_RENAME = 0x0004
            }

            [Flags]
            public enum FileOperationFlags : ushort
            {
                NONE = 0,
                FOF_SILENT = 0x0004,
                FOF_NOCONFIRMATION = 0x0010,
                FOF_ALLOWUNDO = 0x0040,
                FOF_SIMPLEPROGRESS = 0x0100,
                FOF_NOERRORUI = 0x0400,
                FOF_WANTNUKEWARNING = 0x4000,
                FOF_MULTIDESTFILES = 0x0001,
                FOF_CONFIRMMOUSE = 0x0002,
                FOF_RENAMEONCOLLISION = 0x0008,
                FOF_WANTMAPPINGHANDLE = 0x0020,
                FOF_FILESONLY = 0x0080,
                FOF_NOCONFIRMMKDIR = 0x0200,
                FOF_NOCOPYSECURITYATTRIBS = 0x0800,
                FOF_NORECURSION = 0x1000,
                FOF_NO_CONNECTED_ELEMENTS = 0x2000,
                FOF_NORECURSEREPARSE = 0x8000,

                /// <summary>
                /// 16 bits No UI equivalent
                /// |= FOF_SILENT | FOF_NOCONFIRMATION | FOF_NOERRORUI | FOF_NOCONFIRMMKDIR
                /// </summary>
                FOF_NO_UI = 0x0614
            }
        }

        /// <summary>
        /// Move files to the recycle bin.
        /// </summary>
        /// <param name="filenames">files</param>
        /// <returns>If succeeded return true.</returns>
        public static bool MoveToRecycleBin(params string[] filenames)
        {
            // FOF_ALLOWUNDO is what makes FO_DELETE send items to the recycle bin instead of
            // removing them, and FOF_WANTNUKEWARNING asks the shell to warn when an item would be
            // deleted permanently.
            var flags = Native.FileOperationFlags.FOF_SILENT |
                Native.FileOperationFlags.FOF_ALLOWUNDO |
                Native.FileOperationFlags.FOF_NOERRORUI |
                Native.FileOperationFlags.FOF_WANTNUKEWARNING
                ;
            return MoveToRecycleBinCore(filenames, flags);
        }

        public static bool MoveToRecycleBin(string[] filenames, bool silent)
        {
            var flags = Native.FileOperationFlags.FOF_SILENT |
                Native.FileOperationFlags.FOF_ALLOWUNDO |
                Native.FileOperationFlags.FOF_NOERRORUI |
                Native.FileOperationFlags.FOF_WANTNUKEWARNING
                ;
            // Only the silent overload adds FOF_NOCONFIRMATION, which suppresses the shell's
            // confirmation prompt.
            if (silent)
                flags |= Native.FileOperationFlags.FOF_NOCONFIRMATION;
            return MoveToRecycleBinCore(filenames, flags);
        }

        /// <summary>
        /// Returns false without calling the shell when filenames is null or empty.
        /// </summary>
        static bool MoveToRecycleBinCore(string[] filenames, Native.FileOperationFlags options)
        {
            if (filenames != null && filenames.Length > 0)
            {
                // Builds a double-null-terminated list: files a and b give a, NUL, b, NUL, NUL,
                // and the extra terminator marks the end of the list for the shell.
                string paths = "";

                foreach (string filename in filenames)
                    paths += filename + '\0';
                paths += '\0';

                // hwnd and pTo stay zero and null, so there is no owner window and FO_DELETE gets
                // no destination.
                Native.SHFILEOPSTRUCTW FileOp = new Native.SHFILEOPSTRUCTW();
                FileOp.wFunc = Native.FileOperationType.FO_DELETE;
                FileOp.pFrom = paths;
                FileOp.fFlags = options;

                try
                {
                    // Returns true only when the shell returns zero and no operation was aborted.
                    return (Native.SHFileOperationW(ref FileOp) == 0) && FileOp.fAnyOperationsAborted == 0;
                }
                catch
                { }
            }
            return false;
        }

        public static bool MoveFiles(string[] filenames, string destpath, bool silent)
        {
            Native.FileOperationFlags flags = Native.FileOperationFlags.NONE;
            // One destination folder receives every source, so FOF_MULTIDESTFILES is not set.
            return CopyFilesCore(filenames, destpath, Native.FileOperationType.FO_MOVE, flags);
        }

        public static bool MoveFiles(string[] filenames, string[] destnames, bool silent)
        {
            // FOF_MULTIDESTFILES makes the shell pair destnames with filenames by position, one
            // destination per source.
            Native.FileOperationFlags flags = Native.FileOperationFlags.FOF_MULTIDESTFILES;
            return CopyFilesCore(filenames, destnames, Native.FileOperationType.FO_MOVE, flags);
        }

        public static bool CopyFiles(string[] filenames, string destpath, bool silent)
        {
            // Copy a file to one destination
            Native.FileOperationFlags flags = Native.FileOperationFlags.NONE;
            return CopyFilesCore(filenames, destpath, Native.FileOperationType.FO_COPY, flags);
        }

        public static bool CopyFiles(string[] filenames, string[] destnames, bool silent)
        {
            Native.FileOperationFlags flags = Native.FileOperationFlags.FOF_MULTIDESTFILES;
            return CopyFilesCore(filenames, destnames, Native.FileOperationType.FO_COPY, flags);
        }

        /// <summary>
        /// Needs at least one element; for x and y the result is x, NUL, y, NUL, NUL.
        /// </summary>
        static string CreatePaths(params string[] filenames)
        {
            var count = filenames.Length;
            string result = filenames[0] + '\0';
            for (int i = 1; i < count; ++i)
            {
                result += filenames[i] + '\0';
            }
            result += '\0';
            return result;
        }

        /// <summary>
        /// Loops over sources.Length, so destinations must hold at least as many entries; each list
        /// gets its own final extra terminator.
        /// </summary>
        static void CreatePaths(string[] sources, string[] destinations, out string fromPaths, out string toPaths)
        {
            var count = sources.Length;
            fromPaths = sources[0] + '\0';
            toPaths = destinations[0] + '\0';
            for (int i = 1; i < count; ++i)
            {
                fromPaths += sources[i] + '\0';
                toPaths += destinations[i] + '\0';
            }
            fromPaths += '\0';
            toPaths += '\0';
        }

        static bool CopyFilesCore(string[] filenames, string destpath, Native.FileOperationType action, Native.FileOperationFlags options)
        {
            if (filenames != null && filenames.Length > 0)
            {
                string filepaths = CreatePaths(filenames);
                // A non-null destination is wrapped as a one-entry list, while a null one leaves
                // pTo null.
                string destpaths = (destpath != null) ? CreatePaths(destpath) : null;

                Native.SHFILEOPSTRUCTW FileOp = new Native.SHFILEOPSTRUCTW();
                FileOp.wFunc = action;
                FileOp.pFrom = filepaths;
                FileOp.pTo = destpaths;
                FileOp.fFlags = options;

                try
                {
                    // Unlike MoveToRecycleBinCore, success here is only a zero return code, and
                    // fAnyOperationsAborted is not checked.
                    return (Native.SHFileOperationW(ref FileOp) == 0);
                }
                catch
                { }
            }
            return false;
        }

        static bool CopyFilesCore(string[] filenames, string[] destnames, Native.FileOperationType action, Native.FileOperationFlags options)
        {
            if (filenames != null && filenames.Length > 0)
            {
                string filepaths, destpaths;
                // Both lists are built in the same pass, so source i and destination i sit at the
                // same position in their lists.
                CreatePaths(filenames, destnames, out filepaths, out destpaths);

                Native.SHFILEOPSTRUCTW FileOp = new Native.SHFILEOPSTRUCTW();
                FileOp.wFunc = action;
                FileOp.pFrom = filepaths;
                FileOp.pTo = destpaths;
                FileOp.fFlags = options;

                try
                {
                    return (Native.SHFileOperationW(ref FileOp) == 0);
                }
                catch
                { }
            }
            return false;
        }

        public static bool MoveFolders(string[] sourcepaths, string destpath, bool silent)
        {
            throw new NotSupportedException();
        }

        public static bool MoveFolders(string[] sourcepaths, string[] destnames, bool silent)
        {
            throw new NotSupportedException();
        }

        public static bool CopyFolders(string[] sourcepaths, string destpath, bool silent)
        {
            throw new NotSupportedException();
        }

        public static bool CopyFolders(string[] sourcepaths, string[] destnames, bool silent)
        {
            throw new NotSupportedException();
        }
    }
}
