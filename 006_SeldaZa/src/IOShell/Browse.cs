using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using SeldaZa.ExplorerShellHelper;

namespace SeldaZa.IOShell
{
    /// <summary>
    /// Allows quick tasks like opening a Folder in Explorer, an URL with the defined Windows Browser or Selecting/Highlighting files on their on path
    /// Supported on Windows and OSX systems
    /// </summary>
    public static class Browse
    {
        private static void ShowInWindowsExplorer(string filename)
        {
            ShowInWindowsExplorer(filename, true);
        }

        private static void ShowInWindowsExplorer(string filename, bool select)
        {
            // If the path is an existing file and select is off, the containing folder is opened
            // instead. A folder path is passed through as given.
            if (!select && System.IO.File.Exists(filename))
                filename = System.IO.Path.GetDirectoryName(filename);
            // The macOS "open -R" reveals the item in Finder. On Windows, "/n," opens a new
            // Explorer window.
            StringBuilder args = new StringBuilder(SeldaZaEnvironment.OSVersion.IsRunningOnMacOSX ? (select ? "-R " : "") : "/n,");
            if (select && SeldaZaEnvironment.OSVersion.IsRunningOnWindows)
                args.Append("/select,");
            // The path is wrapped in quotes so that paths with spaces stay a single argument. A
            // path that itself contains a quote is not escaped.
            args.Append('"');
            args.Append(filename);
            args.Append('"');

            Process.Start(SeldaZaEnvironment.OSVersion.IsRunningOnMacOSX ? "open" : "explorer", args.ToString());
        }

        /// <summary>
        /// Opens the folder specified
        /// </summary>
        /// <param name="folder">The folder to open, it can't contain files</param>
        public static void OpenFolder(string folder)
        {
            ShowInWindowsExplorer(folder, false);
        }

        /// <summary>
        /// Opens the folder containing the file specified
        /// </summary>
        /// <param name="filename">The file specified</param>
        public static void OpenFolderContaining(string filename)
        {
            ShowInWindowsExplorer(filename, true);
        }

        /// <summary>
        /// Opens the folder containing the file specified
        /// Windows: If select is true, the file will be selected in the folder
        /// </summary>
        /// <param name="filename">The file specified</param>
        /// <param name="select">If true, will select the file in the explorer folder view</param>
        public static void OpenFolderContaining(string filename, bool select)
        {
            ShowInWindowsExplorer(filename, select);
        }

        /// <summary>
        /// Opens the folder specified and selects files there...
        /// </summary>
        /// <param name="path">The path of the folder to open</param>
        /// <param name="filenames">The files to select in the folder opened</param>
        public static void OpenFolderAndSelectFiles(string path, params string[] filenames)
        {
            // The selection relies on shell32 PIDL calls, which exist only on Windows.
            if (!SeldaZaEnvironment.OSVersion.IsRunningOnWindows)
                throw new NotSupportedException();
            SHNativeMethods.OpenFolderAndSelectFiles(path, filenames);
        }

        public static bool OpenUrl(Uri url, HandleError handleError = HandleError.Hide)
        {
            if (url != null)
                return OpenUrl(url.AbsoluteUri, handleError);
            return false;
        }

        public static bool OpenUrl(string url, HandleError handleError = HandleError.Hide)
        {
            if (!String.IsNullOrEmpty(url))
            {
                // With the prefix added, the link is handed to the Edge protocol handler instead
                // of the default browser.
                if (SeldaZaEnvironment.OSVersion.IsWindows10Family)
                {
                    // CreateProcess admits microsoft-edge
                    url = "microsoft-edge:" + url;
                }
                switch (handleError)
                {
                    case HandleError.Normal:
                        Process.Start(url);
                        return true;

                    case HandleError.DisplayMessage:
                    case HandleError.Hide:
                        try
                        {
                            Process.Start(url);
                        }
                        catch (Win32Exception exc)
                        {
                            // The message is shown only for this one Win32 error code. Any other
                            // Win32Exception fails silently, even in DisplayMessage mode.
                            if (handleError == HandleError.DisplayMessage && exc.ErrorCode == -2147467259)
                                MessageBox.Show(exc.Message);
                            break;
                        }
                        catch (Exception exc)
                        {
                            if (handleError == HandleError.DisplayMessage)
                                MessageBox.Show(exc.Message);
                            break;
                        }
                        // The method returns true once Process.Start returns without an error. It
                        // returns false for a null or empty url and for any caught failure.
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the Open With... dialog with the file selected
        /// </summary>
        public static void OpenFileWith(string filename)
        {
            OpenFileWith(filename, HandleError.Normal);
        }

        /// <summary>
        /// Opens the Open With... dialog with the file selected
        /// </summary>
        /// <param name="handleError">Determines how to handle the exceptions occured when opening the Open With dialog..
        /// Normal, will throw the exceptions
        /// DisplayMessage, will display a messagebox with the exceptions
        /// Hide, will prevent the exceptions from propagating</param>
        public static void OpenFileWith(string filename, HandleError handleError)
        {
            // The "openas" verb asks the shell for the Open With dialog instead of running the
            // file's default handler.
            ProcessStartInfo ps = new ProcessStartInfo(filename) { Verb = "openas" };
            switch (handleError)
            {
                case HandleError.Normal:
                    Process.Start(ps);
                    break;

                case HandleError.DisplayMessage:
                case HandleError.Hide:
                    try
                    {
                        Process.Start(ps);
                    }
                    catch (Exception exc)
                    {
                        if (handleError == HandleError.DisplayMessage)
                            MessageBox.Show(exc.Message);
                    }
                    break;
            }
        }

        public enum HandleError
        {
            Normal,
            DisplayMessage,
            Hide,
            /// <summary>Same as <see cref="Hide"/>: errors give no message.</summary>
            ShowNoMessage = Hide
        }
    }
}
