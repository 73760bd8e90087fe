/*
 * Asks the Windows shell for the display name of a special folder or of a path, returning null
 * when a shell call fails.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace SeldaZa.IO
{
    public class ShellFileInfo
    {
        public static string GetDisplayName(Environment.SpecialFolder specialFolder)
        {
            // The PIDL from SHGetFolderLocation is shell-allocated, so the finally block frees it
            // with ILFree whenever it is non-zero, including after the early failure return.
            IntPtr pidl = IntPtr.Zero;
            try
            {
                SHNatives.HResult hRes = SHNatives.SHGetFolderLocation(
                    IntPtr.Zero, (int)specialFolder, IntPtr.Zero, 0, out pidl);
                if (hRes.IsFailure)
                    return null;
                
                SHNatives.SHFILEINFOW shfinfo = new SHNatives.SHFILEINFOW();
                IntPtr ret = SHNatives.SHGetFileInfo(pidl,
                    FileAttributes.Normal,
                    ref shfinfo,
                    (uint)Marshal.SizeOf(typeof(SHNatives.SHFILEINFOW)),
                    SHNatives.SHGetFileInfoFlags.DisplayName |
                    SHNatives.SHGetFileInfoFlags.PIDL);
                // The PIDL flag makes SHGetFileInfo treat its first argument as an item ID list
                // rather than a path; a zero return means no information was filled in, which
                // gives null.
                return ret != IntPtr.Zero ? shfinfo.szDisplayName : null;
            }
            finally
            {
                if (pidl != IntPtr.Zero)
                {
                    SHNatives.ILFree(pidl);
                }
            }
        }

        public static string GetDisplayName(string path)
        {
            SHNatives.SHFILEINFOW shfinfo = new SHNatives.SHFILEINFOW();
            IntPtr ret = SHNatives.SHGetFileInfo(path,
                FileAttributes.Normal,
                ref shfinfo,
                (uint)Marshal.SizeOf(typeof(SHNatives.SHFILEINFOW)),
                SHNatives.SHGetFileInfoFlags.DisplayName);
            return ret != IntPtr.Zero ? shfinfo.szDisplayName : null;
        }
    }
}
