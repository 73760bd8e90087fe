using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SeldaZa.ExplorerShellHelper;

namespace SeldaZa.IOShell
{
    public static class Browse
    {
        /// <summary>
        /// Open 'Open With' dialog.
        /// </summary>
        /// <param name="filename">Filepath</param>
        public static void OpenFileWith(string filename)
        {
            OpenFileWith(filename, HandleError.Normal);
        }

        /// <summary>
        /// The "openas" verb shows the shell's Open With dialog for the file.
        /// </summary>
        public static void OpenFileWith(string filename, HandleError handleError)
        {
            ProcessStartInfo psi = new ProcessStartInfo(filename);
            psi.Verb = "openas";

            // Normal lets exceptions propagate; DisplayMessage shows them; Hide swallows them.
            switch (handleError)
            {
                case HandleError.Normal:
                    Process.Start(psi);
                    break;
                case HandleError.DisplayMessage:
                case HandleError.Hide:
                    try
                    {
                        Process.Start(psi);
                    }
                    catch (Exception exc)
                    {
                        if (handleError == HandleError.DisplayMessage)
                            MessageBox.Show(exc.Message);
                    }
                    break;
            }
        }

        /// <summary>
        /// Navigate web site with registered browser.
        /// </summary>
        /// <param name="url">A site address which is not contained 'http' perfix.</param>
        /// <param name="handleError">Throw an error of cannot open special url.</param>
        public static bool OpenUrl(Uri url, HandleError handleError = HandleError.Hide)
        {
            if (url != null)
                return OpenUrl(url.AbsoluteUri, handleError);
            else
                return false;
        }

        /// <summary>
        /// Returns true only when the start call did not throw; with Normal, exceptions propagate
        /// instead of returning false.
        /// </summary>
        public static bool OpenUrl(string url, HandleError handleError = HandleError.Hide)
        {
            if (!String.IsNullOrEmpty(url))
            {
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
                        catch (Win32Exception wex)
                        {
                            // For this Win32 error code the message is shown; other Win32 errors
                            // return false silently.
                            if (handleError == HandleError.DisplayMessage && wex.ErrorCode == -2147467259)
                                MessageBox.Show(wex.Message);
                            return false;
                        }
                        catch (Exception exc)
                        {
                            if (handleError == HandleError.DisplayMessage)
                                MessageBox.Show(exc.Message);
                            return false;
                        }
                        return true;
                }
            }
            return false;
        }

        #region file manager

        /// <summary>
        /// Show Windows Explorer program with given folder or file.
        /// </summary>
        /// <param name="filename">Folder or file to be opend in explorer.</param>
        private static void ShowInWindowsExplorer(string filename)
        {
            ShowInWindowsExplorer(filename, true);
        }

        /// <summary>
        /// Show Windows Explorer program with given folder or file.
        /// </summary>
        /// <param name="filename">Folder or file to be opend in explorer.</param>
        /// <param name="select">Whether selecting given file or select no file.
        /// If this parameter is true and given filename is a folder path, 
        /// exporer will open its parent path and directly select the folder,
        /// but not open it.</param>
        private static void ShowInWindowsExplorer(string filename, bool select)
        {
            // If absolute path of filename is a file path but ...
            if (!select && File.Exists(filename))
                filename = Path.GetDirectoryName(filename);

            // Relative path is not permitted.
            StringBuilder args = new StringBuilder(SeldaZaEnvironment.OSVersion.IsRunningOnMacOSX ? (select ? "-R " : "") : "/n,");
            if (select && SeldaZaEnvironment.OSVersion.IsRunningOnWindows)
                args.Append("/select,");
            args.Append('"');
            args.Append(filename);
            args.Append('"');
            Process.Start(SeldaZaEnvironment.OSVersion.IsRunningOnMacOSX ? "open" : "explorer", args.ToString());
        }

        public static void OpenFolder(string folder)
        {
            ShowInWindowsExplorer(folder, false);
        }

        public static void OpenFolderContaining(string filename)
        {
            ShowInWindowsExplorer(filename, true);
        }

        /// <param name="select">Whether selecting given file or select no file.</param>
        public static void OpenFolderContaining(string filename, bool select)
        {
            ShowInWindowsExplorer(filename, select);
        }

        /// <summary>
        /// Only supported on Windows; throws NotSupportedException elsewhere.
        /// </summary>
        public static void OpenFolderAndSelectFiles(string path, params string[] filenames)
        {
            if (!SeldaZaEnvironment.OSVersion.IsRunningOnWindows)
                throw new NotSupportedException();

            SHNativeMethods.OpenFolderAndSelectFiles(path, filenames);
        }
        #endregion

        public enum HandleError : int
        {
            Normal = 0,
            /// <summary>
            /// Display thrown exception by message box.
            /// </summary>
            DisplayMessage = 1,
            /// <summary>
            /// Hide thrown exception.
            /// </summary>
            Hide = 2
        }
    }
}
