/*
 * Looks up shell data about folders by forwarding to the icon and shell helpers. Each call passes
 * either a caller's path or the literal "folder". The path overloads describe one real folder, and
 * the Default overloads describe folders in general. The methods keep no state, so they can be
 * called in any order. Any call that leaves out the size uses FileIconSize.Large, and any call
 * that leaves out open passes false.
 */
using System.Drawing;
using SeldaZa.ExplorerShellHelper;
using SeldaZa.IO;
using FileIconSize = SeldaZa.Drawing.IconTools.IconSize;

namespace SeldaZa.IO
{
    /// <summary>
    ///     Supplies methods that help you on manipulate <see cref="System.IO.DirectoryInfo" /> class.
    /// </summary>
    public static class DirectoryInfoExtensions
    {
        /// <summary>
        ///     Gets the folder's type.
        /// </summary>
        /// <returns>Returns a value that indicates the folder's type.</returns>
        public static string GetDefaultType()
        {
            // The association string is asked for "folder" rather than for a path, so every folder
            // gets the same text. ImageListExtensions.AddFolderIcon builds its image-list key from
            // this value.
            return FileShellInfos.GetFileExtensionInfo(FileShellInfos.AssociationsString.FriendlyDocName, "folder", false);
        }

        public static string GetDisplayName(string path)
        {
            return ShellFileInfo.GetDisplayName(path);
        }

        public static Icon GetIcon(string path)
        {
            // This is the same call as the overload below with open fixed to false.
            return path.GetFileIcon(FileIconSize.Large, false, true, false);
        }

        public static Icon GetIcon(string path, bool open)
        {
            return path.GetFileIcon(FileIconSize.Large, false, true, open);
        }

        public static System.IntPtr GetIconHandle(string path, bool small, bool open)
        {
            // This is the only method here that returns a handle instead of an Icon, and the only
            // path-based one that takes a size. When small is true it maps to FileIconSize.Small,
            // otherwise to Large.
            return IconExtensions.GetFileIconHandleInternal(path, small ? FileIconSize.Small : FileIconSize.Large, false, true, open, false);
        }

        public static Icon GetDefaultIcon()
        {
            // The Default overloads differ only in which of size and open the caller may set. The
            // ones that leave them out fall back to Large and false.
            return IconExtensions.GetFileIcon("folder", FileIconSize.Large, false, true, false);
        }

        public static Icon GetDefaultIcon(bool open)
        {
            return IconExtensions.GetFileIcon("folder", FileIconSize.Large, false, true, open);
        }

        public static Icon GetDefaultIcon(FileIconSize iconsize)
        {
            return IconExtensions.GetFileIcon("folder", iconsize, false, true, false);
        }

        public static Icon GetDefaultIcon(FileIconSize iconsize, bool open)
        {
            return IconExtensions.GetFileIcon("folder", iconsize, false, true, open);
        }

        public static string GetIconLocation(string path)
        {
            return IconExtensions.GetFileIconLocation(path, true, false);
        }

        public static string GetIconLocation(string path, bool open)
        {
            return IconExtensions.GetFileIconLocation(path, true, open);
        }

        public static string GetDefaultIconLocation()
        {
            // This works like GetIconLocation but names the generic "folder" instead of a path,
            // through GetFileDefaultIconLocation.
            return IconExtensions.GetFileDefaultIconLocation("folder", true, false);
        }

        public static string GetDefaultIconLocation(bool open)
        {
            return IconExtensions.GetFileDefaultIconLocation("folder", true, open);
        }
    }
}
