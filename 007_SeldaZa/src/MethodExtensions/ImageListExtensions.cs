using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SeldaZa.ExplorerShellHelper;
using SeldaZa.IO;
using FileIconSize = SeldaZa.Drawing.IconTools.IconSize;

namespace SeldaZa.MethodExtensions
{
    /// <summary>
    ///     Defines extensions methods to the <see cref="ImageList" /> class.
    /// </summary>
    public static class ImageListExtensions
    {
        /// <summary>
        ///     Adds the default icon of the specified extension into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="extension">The specified file type's extension.</param>
        /// <param name="iconsize">The icons size.</param>
        /// <param name="key">The resulted image's key.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddDefaultIconFromFileType(this ImageList imagelist, string extension,
            FileIconSize iconsize, out string key)
        {
            if (imagelist == null)
                throw new System.NullReferenceException();

            // The key is the shell's file type name rather than the extension, so extensions that
            // share a type also share one image entry.
            var type = key = FileInfoExtensions.GetDefaultFileType(extension);
            var index = imagelist.Images.IndexOfKey(type);
            // A missing key means the icon is not cached yet. If the shell returns no icon, the
            // method returns -1 and adds nothing.
            if (index == -1)
            {
                var ic = FileInfoExtensions.GetDefaultIcon(extension, iconsize, false);
                if (ic != null)
                {
                    imagelist.Images.Add(type, ic);
                    // Add appends the image at the end, so the new index is Count - 1.
                    index = imagelist.Images.Count - 1;
                }
            }

            return index;
        }

        /// <summary>
        ///     Adds the default icon of the specified extension into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="extension">The specified file type's extension.</param>
        /// <param name="iconsize">The icons size.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddDefaultIconFromFileType(this ImageList imagelist, string extension,
            FileIconSize iconsize)
        {
            var key = string.Empty;
            return AddDefaultIconFromFileType(imagelist, extension, iconsize, out key);
        }

        /// <summary>
        ///     Adds the default icon of the specified extension into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="extension">The specified file type's extension.</param>
        /// <param name="key">The resulted image's key.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddDefaultIconFromFileType(this ImageList imagelist, string extension,
            out string key)
        {
            return AddDefaultIconFromFileType(imagelist, extension, FileIconSize.Large, out key);
        }

        /// <summary>
        ///     Adds the default icon of the specified extension into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="extension">The specified file type's extension.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddDefaultIconFromFileType(this ImageList imagelist, string extension)
        {
            return AddDefaultIconFromFileType(imagelist, extension, FileIconSize.Large);
        }

        /// <summary>
        ///     Adds the default icon of the specified extension into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="extension">The specified file type's extension.</param>
        /// <param name="iconsize">The icons size.</param>
        /// <param name="key">The resulted image's key.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddDefaultIconFromExtension(this ImageList imagelist, string extension,
            FileIconSize iconsize, out string key)
        {
            if (imagelist == null)
                throw new System.NullReferenceException();

            // The key here is the extension string exactly as passed, so ".txt" and "txt" produce
            // separate entries.
            var type = key = extension;
            var index = imagelist.Images.IndexOfKey(type);
            if (index == -1)
            {
                var ic = FileInfoExtensions.GetDefaultIcon(extension, iconsize, false);
                if (ic != null)
                {
                    imagelist.Images.Add(type, ic);
                    index = imagelist.Images.Count - 1;
                }
            }

            return index;
        }

        /// <summary>
        ///     Adds the default icon of the specified extension into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="extension">The specified file type's extension.</param>
        /// <param name="iconsize">The icons size.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddDefaultIconFromExtension(this ImageList imagelist, string extension,
            FileIconSize iconsize)
        {
            var key = string.Empty;
            return AddDefaultIconFromExtension(imagelist, extension, iconsize, out key);
        }

        /// <summary>
        ///     Adds the default icon of the specified extension into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="extension">The specified file type's extension.</param>
        /// <param name="key">The resulted image's key.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddDefaultIconFromExtension(this ImageList imagelist, string extension,
            out string key)
        {
            return AddDefaultIconFromExtension(imagelist, extension, FileIconSize.Large, out key);
        }

        /// <summary>
        ///     Adds the default icon of the specified extension into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="extension">The specified file type's extension.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddDefaultIconFromExtension(this ImageList imagelist, string extension)
        {
            return AddDefaultIconFromExtension(imagelist, extension, FileIconSize.Large);
        }

        /// <summary>
        ///     Adds the icon of the specified file into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="filename">The specified filename.</param>
        /// <param name="iconsize">The icons size.</param>
        /// <param name="key">The resulted image's key.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddIconFromFileType(this ImageList imagelist, string filename,
            FileIconSize iconsize, out string key)
        {
            if (imagelist == null)
                throw new System.NullReferenceException();

            // The key is the file's type name, so every file of the same type reuses the first
            // icon loaded for that type.
            var type = key = FileInfoExtensions.GetFileType(filename);
            var index = imagelist.Images.IndexOfKey(type);
            if (index == -1)
            {
                var ic = FileInfoExtensions.GetIcon(filename, iconsize, false);
                if (ic != null)
                {
                    imagelist.Images.Add(type, ic);
                    index = imagelist.Images.Count - 1;
                }
            }

            return index;
        }

        /// <summary>
        ///     Adds the icon of the specified file into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="filename">The specified filename.</param>
        /// <param name="iconsize">The icons size.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddIconFromFileType(this ImageList imagelist, string filename,
            FileIconSize iconsize)
        {
            var key = string.Empty;
            return AddIconFromFileType(imagelist, filename, iconsize, out key);
        }

        /// <summary>
        ///     Adds the icon of the specified file into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="filename">The specified filename.</param>
        /// <param name="key">The resulted image's key.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddIconFromFileType(this ImageList imagelist, string filename,
            out string key)
        {
            return AddIconFromFileType(imagelist, filename, FileIconSize.Large, out key);
        }

        /// <summary>
        ///     Adds the icon of the specified file into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified image list.</param>
        /// <param name="filename">The specified filename.</param>
        /// <returns>Returns the index of the added image or the index of the image already added.</returns>
        public static int AddIconFromFileType(this ImageList imagelist, string filename)
        {
            return AddIconFromFileType(imagelist, filename, FileIconSize.Large);
        }

        /// <summary>
        ///     Add the icon of the specified extention of the file into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="extension">The specified file's extension.</param>
        /// <returns>Returns the index of the icon in the specified image list.</returns>
        public static int AddIconFromExtention(this ImageList imageList, string extension)
        {
            // When not on Windows, the icon is taken from a temporary empty file with this
            // extension.
            if (!SeldaZaEnvironment.OSVersion.IsRunningOnWindows)
            {
                // This key follows the same "Fichier " + extension pattern as AddIconFromFile, so
                // the two methods share their entries.
                var existe = "Fichier " + extension.Trim('.');
                if (imageList.Images.ContainsKey(existe) == false)
                {
                    var dir = Path.Combine(Path.GetTempPath(), "FileTypeIcons");
                    var path = Path.Combine(dir, "dummyfile" + extension);
                    // The FileTypeIcons folder is created when missing, so the write can succeed.
                    Directory.CreateDirectory(dir);
                    File.WriteAllText(path, null);
                    imageList.Images.Add(existe, Icon.ExtractAssociatedIcon(path));
                    File.Delete(path);
                    // If the key already exists, the method returns the existing index below.
                    return imageList.Images.Count - 1;
                }
                return imageList.Images.IndexOfKey(existe);
            }
            else {
                // On Windows the size is always Small, whatever size the caller would want.
                return AddDefaultIconFromExtension(imageList, extension, FileIconSize.Small);
            }

            return -1;
        }

        /// <summary>
        ///     Add the icon of the specified file into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="filename">The specified file's name.</param>
        /// <param name="iconsize">The icons size.</param>
        /// <returns>Returns the index of the icon in the specified image list.</returns>
        public static int AddIconFromFile(this ImageList imageList, string filename, FileIconSize iconsize)
        {
            if (! SeldaZaEnvironment.OSVersion.IsRunningOnWindows)
            {
                var existe = "Fichier " + Path.GetExtension(filename).Trim('.');
                if (imageList.Images.ContainsKey(existe) == false)
                {
                    // The real file is read for its icon, but the key is built only from the
                    // extension, so later files with the same extension reuse the first file's
                    // icon.
                    imageList.Images.Add(existe, Icon.ExtractAssociatedIcon(filename));
                    return imageList.Images.Count - 1;
                }
                return imageList.Images.IndexOfKey(existe);
            }
            else
            {
                return AddDefaultIconFromExtension(imageList, Path.GetExtension(filename), iconsize);
            }

            return -1;
        }

        /// <summary>
        ///     Add the icon of the specified file into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="filename">The specified file's name.</param>
        /// <returns>Returns the index of the icon in the specified image list.</returns>
        public static int AddIconFromFile(this ImageList imageList, string filename)
        {
            return AddIconFromFile(imageList, filename, FileIconSize.Large);
        }

        /// <summary>
        ///     Adds the <see cref="Icon" /> of the folder into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified <see cref="ImageList" />.</param>
        /// <param name="iconsize">The specified <see cref="FileIconSize" />.</param>
        /// <param name="open">The specified opened value.</param>
        /// <param name="key">The key resulted.</param>
        /// <returns>Returns the index of the added added.</returns>
        public static int AddFolderIcon(this ImageList imagelist, FileIconSize iconsize,
            bool open, out string key)
        {
            if (imagelist == null)
                throw new System.NullReferenceException();

            var f = DirectoryInfoExtensions.GetDefaultType();
            // Open and closed folder icons are kept under separate keys, so both can sit in the
            // same list.
            var type = key = f + (open ? " (Ouvert)" : string.Empty);
            var index = imagelist.Images.IndexOfKey(type);
            if (index == -1)
            {
                var ic = DirectoryInfoExtensions.GetDefaultIcon(iconsize, open);
                if (ic != null)
                {
                    imagelist.Images.Add(type, ic);
                    index = imagelist.Images.Count - 1;
                }
            }

            return index;
        }

        /// <summary>
        ///     Adds the <see cref="Icon" /> of the folder into the specified <see cref="ImageList" />.
        /// </summary>
        /// <param name="imagelist">The specified <see cref="ImageList" />.</param>
        /// <param name="iconsize">The specified <see cref="FileIconSize" />.</param>
        /// <param name="open">The specified opened value.</param>
        /// <returns>Returns the index of the added added.</returns>
        public static int AddFolderIcon(this ImageList imagelist, FileIconSize iconsize, bool open)
        {
            var key = string.Empty;
            return AddFolderIcon(imagelist, iconsize, open, out key);
        }
    }
}
