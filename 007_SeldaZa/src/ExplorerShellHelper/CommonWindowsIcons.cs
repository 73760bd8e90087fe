using System;
using System.Drawing;
using FileIconSize = SeldaZa.Drawing.IconTools.IconSize;

namespace SeldaZa.ExplorerShellHelper
{
    using SeldaZa.IO;

    /// <summary>
    /// Provides common icons of the Windows Operating System from file shell32.dll
    /// </summary>
    public class CommonWindowsIcons
    {

        /// <summary>
        /// Shell32.dll offset for common icon resources
        /// </summary>
        public enum WindowsIcon
        {
            /// <summary>
            /// DefaultFile
            /// </summary>
            DefaultFile = 0,

            /// <summary>
            /// Folder
            /// </summary>
            Folder = 3,

            /// <summary>
            /// FolderOpened
            /// </summary>
            FolderOpened = 4,

            /// <summary>
            /// FolderClosed
            /// </summary>
            FolderClosed = 4101,

            /// <summary>
            /// FloppyDrive
            /// </summary>
            FloppyDrive = 6,

            /// <summary>
            /// RemovableDrive
            /// </summary>
            RemovableDrive = 7,


            /// <summary>
            /// Drive
            /// </summary>
            Drive = 8, //hard disk

            /// <summary>
            /// OpticalDrive
            /// </summary>
            OpticalDrive = 11,

            /// <summary>
            /// MyComputer
            /// </summary>
            MyComputer = 15,

            /// <summary>
            /// Printer
            /// </summary>
            Printer = 16,

            /// <summary>
            /// MyDoc
            /// </summary>
            MyDoc = 20,

            /// <summary>
            /// ControlPanel
            /// </summary>
            ControlPanel = 21,

            /// <summary>
            /// Search
            /// </summary>
            Search = 22,

            /// <summary>
            /// Help
            /// </summary>
            Help = 23,

            /// <summary>
            /// Run
            /// </summary>
            Run = 24,

            /// <summary>
            /// RecyleBinEmpty
            /// </summary>
            RecyleBinEmpty = 31,

            /// <summary>
            /// RecyleBinFull
            /// </summary>
            RecyleBinFull = 32,

            /// <summary>
            /// Stop
            /// </summary>
            Stop = 109,

            /// <summary>
            /// Delete
            /// </summary>
            Delete = 131
        }

        /// <summary>
        /// Returns a common default document file icon from the operating system.
        /// </summary>
        public static Icon DefaultFile
            => GetIcon(WindowsIcon.DefaultFile);


        /// <summary>
        /// Returns a common folder icon from the operating system.
        /// </summary>
        public static Icon Folder
            => GetIcon(WindowsIcon.Folder);


        /// <summary>
        /// Returns a common folder Opened icon from the operating system.
        /// </summary>
        public static Icon FolderOpened
            => GetIcon(WindowsIcon.FolderOpened);


        /// <summary>
        /// Returns a common folder Closed icon from the operating system.
        /// </summary>
        public static Icon FolderClosed
            => GetIcon(WindowsIcon.FolderClosed);


        /// <summary>
        /// Returns a common floppy drive icon from the operating system.
        /// </summary>
        public static Icon Floppy
            => GetIcon(WindowsIcon.FloppyDrive);


        /// <summary>
        /// Returns a common removable drive icon from the operating system.
        /// </summary>
        public static Icon Removable
            =>GetIcon(WindowsIcon.RemovableDrive);
        

        /// <summary>
        /// Returns a common drive icon from the operating system.
        /// </summary>
        public static Icon Drive
            => GetIcon(WindowsIcon.Drive);


        /// <summary>
        /// Returns a common optical drive icon from the operating system.
        /// </summary>
        public static Icon OpticalDrive
            => GetIcon(WindowsIcon.OpticalDrive);


        /// <summary>
        /// Returns the shell32 icon at the index of WindowsIcon.MyComputer, at large size.
        /// </summary>
        public static Icon MyComputer
            => GetIcon(WindowsIcon.MyComputer);


        /// <summary>
        /// Returns a common printer icon from the operating system.
        /// </summary>
        public static Icon Printer
            => GetIcon(WindowsIcon.Printer);


        /// <summary>
        /// Returns a common documents icon from the operating system.
        /// </summary>
        public static Icon MyDoc
            => GetIcon(WindowsIcon.MyDoc);


        /// <summary>
        /// Returns a common control panel icon from the operating system.
        /// </summary>
        public static Icon ControlPanel
            => GetIcon(WindowsIcon.ControlPanel);


        /// <summary>
        /// Returns a common search icon from the operating system.
        /// </summary>
        public static Icon Search
            => GetIcon(WindowsIcon.Search);


        /// <summary>
        /// Returns a common help icon from the operating system.
        /// </summary>
        public static Icon Help
            => GetIcon(WindowsIcon.Help);


        /// <summary>
        /// Returns a common run icon from the operating system.
        /// </summary>
        public static Icon Run
            => GetIcon(WindowsIcon.Run);


        /// <summary>
        /// Returns a empty recycle bin icon from the operating system.
        /// </summary>
        public static Icon EmptyRecyleBin
            => GetIcon(WindowsIcon.RecyleBinEmpty);


        /// <summary>
        /// Returns a full recycle bin icon from the operating system.
        /// </summary>
        public static Icon FullRecyleBin
            => GetIcon(WindowsIcon.RecyleBinFull);


        /// <summary>
        /// Returns a common stop icon from the operating system.
        /// </summary>
        public static Icon Stop
            => GetIcon(WindowsIcon.Stop);


        /// <summary>
        /// Returns a common delete icon from the operating system.
        /// </summary>
        public static Icon Delete
            => GetIcon(WindowsIcon.Delete);

        /// <summary>
        /// Get Icon from Shell32.dll matching index of WindowIcon enum
        /// </summary>
        /// <param name="windowsIcon"></param>
        /// <returns></returns>
        public static Icon GetIcon(WindowsIcon windowsIcon)
            => ExtractShell32IconInternal(windowsIcon, FileIconSize.Large);

        /// <summary>
        /// Same as GetIcon(WindowsIcon), but the caller picks the size. Every size except Small is
        /// treated as large.
        /// </summary>
        public static Icon GetIcon(WindowsIcon windowsIcon, FileIconSize iconSize)
            => ExtractShell32IconInternal(windowsIcon,iconSize);

        /// <summary>
        /// Extracts an icon from shell32.dll or imageres.dll
        /// </summary>
        /// <param name="index"></param>
        /// <param name="iconSize"></param>
        /// <returns></returns>
        private static Icon ExtractShell32IconInternal(WindowsIcon index, FileIconSize iconSize)
        {
            // Three members are served from imageres.dll with their own indices. All others use
            // their enum value as a shell32.dll index.
            if (index is WindowsIcon.DefaultFile)
                return IconExtensions.ExtractIconFromFile("imageres.dll", 2, iconSize != FileIconSize.Small);
                    
            else if (index is WindowsIcon.FolderOpened)
                return IconExtensions.ExtractIconFromFile("imageres.dll", 3, iconSize != FileIconSize.Small);

            else if (index is WindowsIcon.FolderClosed)
                return IconExtensions.ExtractIconFromFile("imageres.dll", (int)index & 0xFFF, iconSize != FileIconSize.Small);

            // The final argument is true for every size except Small, so any size other than Small
            // yields the large icon.
            return IconExtensions.ExtractIconFromFile("shell32.dll", (int)index, iconSize != FileIconSize.Small);
        }
    }

    /// <summary>
    /// Class to show files and folders in Windows Explorer.
    /// </summary>
    [Obsolete]
    public class FileShellOpen
    {
    
        /// <summary>
        /// Shows the file's folder with the file selected.
        /// </summary>
        static void ShowInWindowsExplorer(string filename)
            => ShowInWindowsExplorer(filename, select: true);


        /// <summary>
        /// Builds an "explorer /n,/select,"path"" command line on Windows, or "open -R "path"" on
        /// macOS. With select false and a file path, the containing folder opens instead.
        /// </summary>
        static void ShowInWindowsExplorer(string filename, bool select)
        {
            //if not selecting and filename is a file, show its folder
            if (!select && System.IO.File.Exists(filename))
                filename = System.IO.Path.GetDirectoryName(filename);

            // "/n," asks Explorer for a new window. On macOS, "-R" reveals the item in Finder.
            System.Text.StringBuilder argument = new(SeldaZaEnvironment.OSVersion.IsRunningOnMacOSX ? (select ? "-R " : "") : "/n,");

            // "/select," is added only on Windows. On macOS, "-R" already reveals the item.
            if (select && SeldaZaEnvironment.OSVersion.IsRunningOnWindows)
                argument.Append("/select,");

            // The path is quoted so that spaces and commas are not split by Explorer's argument
            // parser.
            argument.Append('"');
            // Embedded quotes are removed, because one would close the quoted argument early. A
            // null filename gives an empty pair of quotes.
            argument.Append(filename?.Replace("\"", string.Empty));
            argument.Append('"');

            // The process is started without waiting, and any launch failure propagates to the
            // caller.
            System.Diagnostics.Process.Start(SeldaZaEnvironment.OSVersion.IsRunningOnMacOSX ? "open" : "explorer", argument.ToString());
        }


        /// <summary>
        /// Shows the folder and its content in windows file explorer.
        /// </summary>
        /// <param name="folder">Path to folder.</param>
        public static void OpenFolder(string folder)
            => ShowInWindowsExplorer(folder, select: false);
      

        /// <summary>
        /// Shows a file or folder in parent folder and highlights it.
        /// </summary>
        /// <param name="filename">Path of the file to show.</param>
        public static void OpenFolderContaining(string filename)
            => ShowInWindowsExplorer(filename, select: true);



        /// <summary>
        /// Shows a file or folder in parent folder and highlights it with bool to select
        /// </summary>
        /// <param name="filename">Path of the file to show.</param>
        /// <param name="select">True to highlights the entry.</param>
        public static void OpenFolderContaining(string filename, bool select)
            => ShowInWindowsExplorer(filename, select);


        /// <summary>
        /// Opens a folder in Windows Explorer and selects given files 
        /// </summary>
        /// <param name="path"> folder to open</param>
        /// <param name="filenames">files to select</param>
        public static void OpenFolderAndSelectFiles(string path, params string[] filenames) 
        {
            // Delegates to the PIDL-based call. A null filenames array opens the folder without a
            // selection.
            SeldaZa.ExplorerShellHelper.SHNativeMethods.OpenFolderAndSelectFiles(path, filenames);
        }

        /// <summary>
        /// Starts preferred program for filename.
        /// </summary>
        /// <param name="filename">full path of file to start.</param>
        public static void OpenFileWithAssociatedProgram(string filename)
            => OpenFileWithAssociatedProgram(filename, "open"); 
            
        /// <summary>
        /// Starts preferred program for filename.
        /// </summary>
        /// <param name="filename">full path of file to start.</param>
        /// <param name="handleError">
        /// Should error messages be handled and displayed?
        /// </param>
        public static void OpenFileWithAssociatedProgram(
            string filename,
            bool handleError) 
            => OpenFileWithAssociatedProgram(filename, "open",null,handleError); 

        /// <summary>
        /// Starts preferred program for filename with operation.
        /// </summary>
        /// <param name="filename">full path of file to start.</param>
        /// <param name="verb">Shell operation to perform.</param>
        public static void OpenFileWithAssociatedProgram(
            string filename,
            string verb) 
        {            
            // UseShellExecute must be true for Verb to take effect. Without it, the file would
            // have to be an executable.
            System.Diagnostics.ProcessStartInfo oProcessStartInfo = 
                new(filename) { UseShellExecute = true, Verb = verb };
            // Exceptions are not caught here. The caller sees any Win32Exception.
            System.Diagnostics.Process.Start(oProcessStartInfo);
        }

        /// <summary>
        /// Starts preferred program for filename with operation.
        /// </summary>
        /// <param name="filename">full path of file to start.</param>
        /// <param name="verb">Shell operation to perform.</param>
        /// <param name="handleError">Should errors be shown?</param>
        public static void OpenFileWithAssociatedProgram(
            string filename,
            string verb,
            bool handleError) 
            => OpenFileWithAssociatedProgram(filename, verb, null, handleError);
         

        /// <summary>
        /// Starts preferred program for filename with operation.
        /// </summary>
        /// <param name="filename">full path of file to start.</param>
        /// <param name="verb">Shell operation to perform.</param>
        /// <param name="defaultApp">In case of no association, program to use to open file.</param>
        /// <param name="handleError">Should errors be shown?</param>
        public static void OpenFileWithAssociatedProgram(
            string filename,
            string verb,
            string? defaultApp,
            bool handleError) 
        {
            // Tries the associated program. When no association exists (Win32 error 1155), it
            // falls back to defaultApp or to the "Open with" dialog.
            System.Diagnostics.ProcessStartInfo procStartInfo = new(filename)
            {
                UseShellExecute = true,
                Verb = verb
            };

            // Without handleError, every exception goes straight to the caller.
            if (!handleError)
            {
                // This repeats the guarded start below, with no catch around it.
                System.Diagnostics.Process.Start(procStartInfo);
                return;
            }
            // Only Win32Exception and InvalidOperationException are caught. Other exception types
            // still propagate.
            try
            {
                System.Diagnostics.Process.Start(procStartInfo);
            } 
            catch (System.ComponentModel.Win32Exception exc) 
            {
                // 1155 is ERROR_NO_ASSOCIATION: no program is registered for this file type.
                if (exc.NativeErrorCode == 1155) 
                {
                    // defaultApp is run with the file as its quoted argument. The "open" verb
                    // still applies to that program.
                    if (!string.IsNullOrEmpty(defaultApp)) 
                    {
                        // Quotes are stripped before wrapping the path in quotes, so the path
                        // stays a single argument.
                        procStartInfo.Arguments = "\"" + filename?.Replace("\"", string.Empty) + "\"";
                        // FileName changes last, so Arguments carries the original file path.
                        procStartInfo.FileName= defaultApp;
                    } 
                    else 
                    {
                        // "openas" shows the Windows "Open with" chooser for the same file.
                        procStartInfo.Verb = "openas";
                    }
                    // A failure of the fallback is reported, but the method never retries again.
                    try
                    {
                        System.Diagnostics.Process.Start(procStartInfo);
                    } 
                    catch(Exception err) 
                    {
                        // Displays the fallback failure in a message box.
                        System.Windows.Forms.MessageBox.Show(err.Message);
                    }
                } 
                else 
                        System.Windows.Forms.MessageBox.Show(exc.Message);
                    
            } 
            catch (System.InvalidOperationException opErr) 
            {
                // Raised when the start info has no usable file name, for example an empty
                // filename.
                System.Windows.Forms.MessageBox.Show(opErr.Message);
            }
        }


        /// <summary>
        /// Starts windows open with... dialog to choice program for opening file.
        /// </summary>
        /// <param name="filename"></param>
        public static void OpenFileWith(string filename)
            => OpenFileWith(filename, false);


        /// <summary>
        /// Starts windows open with... dialog to choice program for opening file.
        /// </summary>
        /// <param name="filename">full path of file to start.</param>
        /// <param name="handleError">Should errors be shown?</param>
        public static void OpenFileWith(string filename, bool handleError) 
        {
            // UseShellExecute is left at its default here. On .NET Framework that default is true,
            // which the "openas" verb needs.
            System.Diagnostics.ProcessStartInfo procStartInfo =
                new(filename) { Verb = "openas" };
            // Every exception is caught. With handleError false it is silently ignored.
            try
            {
                System.Diagnostics.Process.Start(procStartInfo);
            } 
            catch (Exception exc) 
            {
                // Only the message is shown, not the exception type.
                if (handleError)
                    System.Windows.Forms.MessageBox.Show(exc.Message);
            }
        }


        /// <summary>
        /// Open given Url in default web browser.
        /// </summary>
        /// <param name="url">A System.Uri instance set to valid url</param>
        public static void OpenUrl(System.Uri? url) 
        {
            // AbsoluteUri gives the escaped, canonical form of the address. A null Uri does
            // nothing.
            if (url != null)
                OpenUrl(url.AbsoluteUri);
        }


        /// <summary>
        /// Open given Url in default web browser.
        /// </summary>
        /// <param name="url">A valid url as string.</param>
        public static void OpenUrl(string? url) 
        {
            // Null or empty does nothing, so callers need no check of their own.
            if (string.IsNullOrEmpty(url))
                return;
            try
            {
                // On .NET Framework, a URL passed to Process.Start is opened by the shell in the
                // default handler.
                System.Diagnostics.Process.Start(url);
            } 
            catch (System.ComponentModel.Win32Exception ex)
            {
                // -2147467259 is E_FAIL (0x80004005). Win32Exceptions with any other ErrorCode are
                // swallowed without a message.
                if (ex.ErrorCode == -2147467259)
                    System.Windows.Forms.MessageBox.Show(ex.Message);
            } 
            catch (System.Exception exc) 
            {
                // Every other exception type is shown in a message box.
                System.Windows.Forms.MessageBox.Show(exc.Message);
            }
        }

    }

    /// <summary>
    /// Thin wrappers over FileShellInfos and IconExtensions that fix the size and flag arguments.
    /// </summary>
    public static class FileInfoExtensions {
        /// <summary>
        /// An executable's type name is looked up by its full path. Any other file is looked up by
        /// its extension.
        /// </summary>
        public static string GetFileType(string filename) 
        {
            // The extension includes the leading dot. It is empty when there is none and null only
            // for a null filename, which would make the next line throw.
            string extension = System.IO.Path.GetExtension(filename);
            // The comparison is ordinal and case-sensitive, so ".EXE" takes the extension branch.
            if (extension.Equals(".exe")) 
                return FileShellInfos
                    .GetFileExtensionInfo(
                        FileShellInfos.AssociationsString.FriendlyDocName,
                        filename, true, false);
            return FileShellInfos
                .GetFileExtensionInfo(
                    FileShellInfos.AssociationsString.FriendlyDocName,
                    extension, true); 
        }

        /// <summary>
        /// The extension is passed through as given, including whether it carries a leading dot.
        /// </summary>
        public static string GetDefaultFileType(string extension) 
            => FileShellInfos
                .GetFileExtensionInfo(
                    FileShellInfos.AssociationsString.FriendlyDocName,
                    extension, true);

        /// <summary>
        /// Passes an empty extension to the lookup.
        /// </summary>
        public static string GetDefaultFileType()
            => GetDefaultFileType(string.Empty);

        /// <summary>
        /// Large icon with follow false. The other options are left at the callee's defaults.
        /// </summary>
        public static Icon? GetIcon(string filename) 
            => IconExtensions.GetFileIcon(
                filename,
                FileIconSize.Large, 
                false);

        /// <summary>
        /// open chooses the open-state variant of the icon.
        /// </summary>
        public static Icon? GetIcon(string filename, bool open)
            => IconExtensions.GetFileIcon(
                filename,
                FileIconSize.Large,
                false,
                false,
                open);

        /// <summary>
        /// Same as GetIcon(filename) with a chosen size. Both flags before open stay false.
        /// </summary>
        public static Icon? GetIcon(string filename, FileIconSize iconsize)
            => IconExtensions.GetFileIcon(
                filename,
                iconsize,
                false,
                false,
                false);

        /// <summary>
        /// Chosen size with the open-state choice. Both flags before open stay false.
        /// </summary>
        public static Icon? GetIcon(string filename, FileIconSize iconsize, bool open)
            => IconExtensions.GetFileIcon(
                filename,
                iconsize,
                false,
                false,
                open);

        
        /// <summary>
        /// Looks up by extension, not by file, so the file need not exist.
        /// </summary>
        public static Icon? GetDefaultIcon(string extension)
            => IconExtensions.GetFileDefaultIcon(
                extension,
                FileIconSize.Large,
                false,
                false,
                false);

        /// <summary>
        /// Large size, no overlay or selection state, with the open-state choice.
        /// </summary>
        public static Icon? GetDefaultIcon(string extension, bool open)
            => IconExtensions.GetFileDefaultIcon(
                extension,
                FileIconSize.Large,
                false,
                false,
                open);

        /// <summary>
        /// Chosen size, with no overlay, selection or open state.
        /// </summary>
        public static Icon? GetDefaultIcon(string extension, FileIconSize iconsize)
            => IconExtensions.GetFileDefaultIcon(
                extension,
                iconsize,
                false,
                false,
                false);

        /// <summary>
        /// Chosen size with the open-state choice. Overlay and selection stay false.
        /// </summary>
        public static Icon? GetDefaultIcon(string extension, FileIconSize iconsize, bool open)
            => IconExtensions.GetFileDefaultIcon(
                extension,
                iconsize,
                false,
                false,
                open);

        /// <summary>
        /// Returns a location string for the extension's icon.
        /// </summary>
        public static string GetIconLocation(string extension)
            => IconExtensions.GetFileIconLocation(extension);

        /// <summary>
        /// The middle argument, false, is passed through unchanged. open chooses the open-state
        /// location.
        /// </summary>
        public static string GetIconLocation(string extension, bool open)
            => IconExtensions.GetFileIconLocation(extension, false, open);

        /// <summary>
        /// Same lookup as GetIconLocation, but for the default icon.
        /// </summary>
        public static string GetDefaultIconLocation(string extension)
            => IconExtensions.GetFileDefaultIconLocation(extension);

        /// <summary>
        /// follow false is passed explicitly; open chooses the open-state location.
        /// </summary>
        public static string GetDefaultIconLocation(string extension, bool open)
            => IconExtensions.GetFileDefaultIconLocation(extension, false, open);

        /// <summary>
        /// Returns the display name of the program associated with the extension.
        /// </summary>
        public static string GetDefaultApplicationDisplayName(string extension)
            => FileShellInfos
                .GetFileExtensionInfo(
                    FileShellInfos.AssociationsString.FriendlyAppName,
                    extension);

        /// <summary>
        /// Returns the executable path of the associated program.
        /// </summary>
        public static string? GetDefaultApplicationPath(string extension)
            => FileShellInfos
                .GetFileExtensionInfo(
                    FileShellInfos.AssociationsString.Executable,
                    extension);


    }

}
