/*
 * Wraps shell32 calls that get file and folder icons for a path or an extension. The public
 * overloads fill in false defaults and pass everything to GetFileIconInternal or
 * GetFileIconLocationInternal. Those two turn the size, link overlay, open state and folder
 * choices into SHGetFileInfo flags and attributes, and GetFileIconHandleInternal builds the same
 * flags but hands back the raw handle. The isDefault switch decides whether an existing .exe is
 * read from disk or resolved from its extension alone. ExtractIconFromFile instead pulls one
 * indexed icon out of a file through ExtractIconEx, and each Icon it or GetFileIconInternal
 * returns is a clone taken before the native handle is destroyed.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using FileIconSize = SeldaZa.Drawing.IconTools.IconSize;

namespace SeldaZa.IO
{
    public static class IconExtensions
    {
        /// <summary>
        /// ExtractIconEx fills the two arrays with up to nIcons large and small icon handles,
        /// starting at nIconIndex, and returns how many it extracted; each handle it fills must be
        /// released with DestroyIcon.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "ExtractIconEx", CharSet = CharSet.Auto)]
        static extern uint ExtractIconEx(
            string szFileName,
            int nIconIndex,
            IntPtr[] phiconLarge,
            IntPtr[] phiconSmall,
            uint nIcons);

        public static Icon GetFileIcon(string fileName, FileIconSize iconSize)
        {
            return GetFileIcon(fileName, iconSize, false, false, false);
        }

        public static Icon GetFileIcon(string fileName, FileIconSize iconSize, bool linkoverlay)
        {
            return GetFileIcon(fileName, iconSize, linkoverlay, false, false);
        }

        /// <summary>
        /// Only this full overload is an extension method on string, so the shorter overloads must
        /// be called statically. isDefault is false here, so an existing .exe yields the icon
        /// stored in the file itself.
        /// </summary>
        public static Icon GetFileIcon(this string fileName, FileIconSize iconSize, bool linkoverlay, bool isFolder, bool isOpen)
        {
            return GetFileIconInternal(fileName, iconSize, linkoverlay, isFolder, isOpen, false);
        }

        public static Icon GetFileDefaultIcon()
        {
            // "dummyfile" has no extension, so with isDefault set the shell is asked by attributes
            // alone and returns the large icon for a file of no known type.
            return GetFileIconInternal("dummyfile", FileIconSize.Large, false, false, false, true);
        }

        public static Icon GetFileDefaultIcon(string fileName)
        {
            // Setting isDefault makes even an existing .exe resolve through its extension, so it
            // gets the icon shared by its type rather than its own.
            return GetFileIconInternal(fileName, FileIconSize.Large, false, false, false, true);
        }
        
        public static Icon GetFileDefaultIcon(string fileName, FileIconSize iconSize)
        {
            return GetFileIconInternal(fileName, iconSize, false, false, false, true);
        }

        public static Icon GetFileDefaultIcon(string fileName, FileIconSize iconSize, bool linkoverlay)
        {
            return GetFileIconInternal(fileName, iconSize, linkoverlay, false, false, true);
        }

        public static Icon GetFileDefaultIcon(string fileName, FileIconSize iconSize, bool linkoverlay, bool isFolder, bool isOpen)
        {
            return GetFileIconInternal(fileName, iconSize, linkoverlay, isFolder, isOpen, true);
        }

        /// <summary>
        /// Returns a managed Icon or null. Any exception inside ends in null rather than
        /// propagating; this includes a null fileName, since Path.GetExtension returns null for it
        /// and extension.Equals then throws.
        /// </summary>
        internal static Icon GetFileIconInternal(string fileName, FileIconSize iconSize, bool linkoverlay, bool isFolder, bool isOpen, bool isDefault)
        {
            Icon icon = null;

            try
            {
                SHNatives.SHFILEINFOW fileInfo = new SHNatives.SHFILEINFOW();

                SHNatives.SHGetFileInfoFlags flags = SHNatives.SHGetFileInfoFlags.Icon;
                FileAttributes fileAttributes = 0;

                // Only the numeric values 0, 1, 2 and 4 are ORed straight into the flags, so those
                // FileIconSize values must match SHGetFileInfo size bits. The value 3, anything
                // negative and anything above 4 fall back to LargeIcon; for example
                // (FileIconSize)7 and (FileIconSize)3 both request LargeIcon, while
                // (FileIconSize)2 adds the bit value 2.
                if (iconSize < 0 || (int)iconSize > 4 || iconSize == (FileIconSize)3)
                {
                    flags |= SHNatives.SHGetFileInfoFlags.LargeIcon;
                }
                else
                {
                    flags |= (SHNatives.SHGetFileInfoFlags)iconSize;
                }

                if (linkoverlay)
                {
                    flags |= SHNatives.SHGetFileInfoFlags.LinkOverlay;
                }

                if (isOpen)
                {
                    flags |= SHNatives.SHGetFileInfoFlags.OpenIcon;
                }

                // An existing .exe, when the default is not wanted, is passed with no attributes
                // and without UseFileAttributes, so the shell opens the file and reads its own
                // icon. Every other name gets Normal plus UseFileAttributes, so the shell answers
                // from the extension and the file need not exist.
                if (!isFolder)
                {
                    string extension = Path.GetExtension(fileName);

                    if (!isDefault && extension.Equals(".exe", System.StringComparison.InvariantCultureIgnoreCase) && File.Exists(fileName))
                    {
                        fileAttributes = 0;
                    }
                    else
                    {
                        fileAttributes = FileAttributes.Normal;
                        flags |= SHNatives.SHGetFileInfoFlags.UseFileAttributes;
                    }
                }
                else
                {
                    fileAttributes = FileAttributes.Directory;
                    // The real directory is queried only when the name is non-empty, is not the
                    // literal "folder" (case-insensitive) and exists. Otherwise UseFileAttributes
                    // with the Directory attribute yields the generic folder icon, for example for
                    // "folder" or a path that is gone.
                    if (string.IsNullOrEmpty(fileName) || fileName.Equals("folder", System.StringComparison.InvariantCultureIgnoreCase) || !Directory.Exists(fileName))
                    {
                        flags |= SHNatives.SHGetFileInfoFlags.UseFileAttributes;
                    }
                }

                // http://www.pinvoke.net/default.aspx/shell32.SHGetFileInfo
                SHNatives.SHGetFileInfoPtr(fileName, fileAttributes, ref fileInfo, (uint)Marshal.SizeOf(fileInfo), flags);

                // The caller receives the clone, not an Icon wrapping the shell's handle, so
                // fileInfo.hIcon can be destroyed on the next line instead of leaking one handle
                // per call.
                icon = (Icon)System.Drawing.Icon.FromHandle(fileInfo.hIcon).Clone();
                Drawing.IconTools.DestroyIcon(fileInfo.hIcon);
            }
            catch
            {
                return null;
            }

            return icon;
        }

        /// <summary>
        /// Builds the flags exactly as GetFileIconInternal does but returns fileInfo.hIcon
        /// untouched, so the caller owns that handle and must destroy it. The shell call's result
        /// is not checked; the fresh struct starts with a zero hIcon, and an exception yields
        /// IntPtr.Zero.
        /// </summary>
        internal static IntPtr GetFileIconHandleInternal(string fileName, FileIconSize iconSize, bool linkoverlay, bool isFolder, bool isOpen, bool isDefault)
        {
            try
            {
                SHNatives.SHFILEINFOW fileInfo = new SHNatives.SHFILEINFOW();

                SHNatives.SHGetFileInfoFlags flags = SHNatives.SHGetFileInfoFlags.Icon;
                FileAttributes fileAttributes = 0;

                if (iconSize < 0 || (int)iconSize > 4 || iconSize == (FileIconSize)3)
                {
                    flags |= SHNatives.SHGetFileInfoFlags.LargeIcon;
                }
                else
                {
                    flags |= (SHNatives.SHGetFileInfoFlags)iconSize;
                }

                if (linkoverlay)
                {
                    flags |= SHNatives.SHGetFileInfoFlags.LinkOverlay;
                }

                if (isOpen)
                {
                    flags |= SHNatives.SHGetFileInfoFlags.OpenIcon;
                }

                if (!isFolder)
                {
                    string extension = Path.GetExtension(fileName);

                    if (!isDefault && extension.Equals(".exe", System.StringComparison.InvariantCultureIgnoreCase) && File.Exists(fileName))
                    {
                        fileAttributes = 0;
                    }
                    else
                    {
                        fileAttributes = FileAttributes.Normal;
                        flags |= SHNatives.SHGetFileInfoFlags.UseFileAttributes;
                    }
                }
                else
                {
                    fileAttributes = FileAttributes.Directory;
                    if (string.IsNullOrEmpty(fileName) || fileName.Equals("folder", System.StringComparison.InvariantCultureIgnoreCase) || !Directory.Exists(fileName))
                    {
                        flags |= SHNatives.SHGetFileInfoFlags.UseFileAttributes;
                    }
                }

                // http://www.pinvoke.net/default.aspx/shell32.SHGetFileInfo
                SHNatives.SHGetFileInfoPtr(fileName, fileAttributes, ref fileInfo, (uint)Marshal.SizeOf(fileInfo), flags);

                return fileInfo.hIcon;
            }
            catch {}

            return IntPtr.Zero;
        }

        public static string GetFileIconLocation(string fileName)
        {
            return GetFileIconLocationInternal(fileName, false, false, false);
        }

        public static string GetFileIconLocation(string fileName, bool isFolder, bool isOpen)
        {
            return GetFileIconLocationInternal(fileName, isFolder, isOpen, false);
        }

        /// <summary>
        /// With isDefault set, an existing .exe reports the icon location of its type instead of
        /// the location inside the file.
        /// </summary>
        public static string GetFileDefaultIconLocation(string fileName)
        {
            return GetFileIconLocationInternal(fileName, false, false, true);
        }

        public static string GetFileDefaultIconLocation(string fileName, bool isFolder, bool isOpen)
        {
            return GetFileIconLocationInternal(fileName, isFolder, isOpen, true);
        }

        /// <summary>
        /// Asks for IconLocation and TypeName instead of an icon, so no handle is created and none
        /// needs destroying. Size and link overlay do not apply here, but the open state and the
        /// same .exe and folder rules do.
        /// </summary>
        internal static string GetFileIconLocationInternal(string fileName, bool isFolder, bool isOpen, bool isDefault)
        {
            string iconLocation;

            try
            {
                SHNatives.SHFILEINFOW fileinfo = new SHNatives.SHFILEINFOW();

                SHNatives.SHGetFileInfoFlags flags = SHNatives.SHGetFileInfoFlags.IconLocation | SHNatives.SHGetFileInfoFlags.TypeName;
                FileAttributes fileAttributes = 0;

                if (isOpen)
                {
                    flags |= SHNatives.SHGetFileInfoFlags.OpenIcon;
                }

                if (!isFolder)
                {
                    string extension = Path.GetExtension(fileName);

                    if (!isDefault && extension.Equals(".exe", System.StringComparison.InvariantCultureIgnoreCase) && File.Exists(fileName))
                    {
                        fileAttributes = 0;
                    }
                    else
                    {
                        fileAttributes = FileAttributes.Normal;
                        flags |= SHNatives.SHGetFileInfoFlags.UseFileAttributes;
                    }
                }
                else
                {
                    fileAttributes = FileAttributes.Directory;
                    if (string.IsNullOrEmpty(fileName) || fileName.Equals("folder", System.StringComparison.InvariantCultureIgnoreCase) || !Directory.Exists(fileName))
                    {
                        flags |= SHNatives.SHGetFileInfoFlags.UseFileAttributes;
                    }
                }

                // A non-zero return counts as success. szDisplayName then names the file holding
                // the icon and iIcon its index, and the two are joined as "path, index". When the
                // path is blank, "shell32.dll" stands in, so iIcon 3 gives "shell32.dll, 3".
                if ((uint)SHNatives.SHGetFileInfo(fileName, fileAttributes, ref fileinfo, (uint)Marshal.SizeOf(fileinfo), flags) != 0)
                {
                    iconLocation = (!string.IsNullOrWhiteSpace(fileinfo.szDisplayName) ? fileinfo.szDisplayName : "shell32.dll") + ", " + fileinfo.iIcon;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }

            return iconLocation;
        }

        /// <summary>
        /// Extracts the icon from the file with the associated index
        /// </summary>
        /// <param name="filename">The name of the file where the icon will be extracted from</param>
        /// <param name="index">The index of the icon. If 0 is passed the first icon will be extracted</param>
        /// <param name="large">If true the large icon will be extracted otherwise the small icon</param>
        /// <returns>Icon or null</returns>
        public static Icon ExtractIconFromFile(string filename, int index, bool large)
        {
            // Each array has one slot and both are passed, so the requested size lands in hIconEx
            // and the other size may land in hDummy; any handle in either array is released in the
            // finally block.
            uint readIconCount = 0;
            IntPtr[] hDummy = { IntPtr.Zero };
            IntPtr[] hIconEx = { IntPtr.Zero };
            string path = filename;

            try
            {
                // The size is chosen by the array positions: ExtractIconEx takes the large-icon
                // array first and the small one second.
                if (large)
                {
                    readIconCount = ExtractIconEx(path, index, hIconEx, hDummy, 1);
                }
                else
                {
                    readIconCount = ExtractIconEx(path, index, hDummy, hIconEx, 1);
                }

                // A zero count or a zero handle means nothing was extracted at that index, and the
                // method falls through to return null.
                if (readIconCount > 0 && hIconEx[0] != IntPtr.Zero)
                {
                    // Get first icon
                    return (Icon)Icon.FromHandle(hIconEx[0]).Clone();
                }
                // No icon found, stop
            }
            catch
            {
                // Extract icon failed, stop
            }
            finally
            {
                // Destroys the icon created by ExtractIconEx
                foreach (IntPtr ptr in hIconEx)
                {
                    // The finally block runs even after the return above; the clone handed back
                    // was already made, so destroying the native handle here does not affect it.
                    // Zero slots are skipped.
                    if (ptr != IntPtr.Zero)
                    {
                        Drawing.IconTools.DestroyIcon(ptr);
                    }
                }

                // hDummy may hold the size that was not requested, which needs releasing as well.
                foreach (IntPtr ptr in hDummy)
                {
                    if (ptr != IntPtr.Zero)
                    {
                        Drawing.IconTools.DestroyIcon(ptr);
                    }
                }
            }
            // Reached when nothing was extracted or the extraction threw.
            return null;
        }
    }
}
