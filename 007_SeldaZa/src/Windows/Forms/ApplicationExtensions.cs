/*
 * Builds application data folder paths and finds the application's main form. The NoVersion
 * properties strip the product version segment from the framework's standard folders. The
 * Get*AppDataPath methods all go through GetAppDataPathCore, which starts from a special folder
 * and appends the company, product name and version segments that are selected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public static class ApplicationExtensions
    {
        /// <summary>
        /// Looks the form up by its Name among the open forms and falls back to the first open form
        /// when none matches; returns null when no form is open.
        /// </summary>
        public static Form GetMainForm(string formName)
        {
            if (Application.OpenForms.Count <= 0) return null;
            return Application.OpenForms[formName] ?? Application.OpenForms[0];
        }
        public static Form GetMainForm()
        {
            return GetMainForm("MainForm");
        }

        public static Form GetFirstForm()
        {
            if (Application.OpenForms.Count <= 0) return null;
            return Application.OpenForms[0];
        }

        public static string CommonAppDataPath { get { return Application.CommonAppDataPath; } }
        public static string CommonAppDataPathNoVersion { get { return Application.CommonAppDataPath.Replace(Path.DirectorySeparatorChar + Application.ProductVersion, string.Empty); } }
        public static string UserAppDataPath { get { return Application.UserAppDataPath; } }
        public static string UserAppDataPathNoVersion { get { return Application.UserAppDataPath.Replace(Path.DirectorySeparatorChar + Application.ProductVersion, string.Empty); } }
        public static string LocalUserAppDataPath { get { return Application.LocalUserAppDataPath; } }
        public static string LocalUserAppDataPathNoVersion { get { return Application.LocalUserAppDataPath.Replace(Path.DirectorySeparatorChar + Application.ProductVersion, string.Empty); } }
        public static string AssemblyVersion { get { return Assembly.GetEntryAssembly().FullName.Split(new char[] { ',', ' ', '=' }, StringSplitOptions.RemoveEmptyEntries)[2]; } }

        public static string GetCommonAppDataPath(bool company = true, bool productName = true, bool productVersion = true, string replaceWhitespacesWith = null)
        {
            return GetAppDataPathCore(Environment.SpecialFolder.CommonApplicationData, company, productName, productVersion, replaceWhitespacesWith);
        }
        public static string GetUserAppDataPath(bool company = true, bool productName = true, bool productVersion = true, string replaceWhitespacesWith = null)
        {
            return GetAppDataPathCore(Environment.SpecialFolder.ApplicationData, company, productName, productVersion, replaceWhitespacesWith);
        }
        public static string GetLocalUserAppDataPath(bool company = true, bool productName = true, bool productVersion = true, string replaceWhitespacesWith = null)
        {
            return GetAppDataPathCore(Environment.SpecialFolder.LocalApplicationData, company, productName, productVersion, replaceWhitespacesWith);
        }

        private static string GetAppDataPathCore(Environment.SpecialFolder folder, bool company = true, bool productName = true, bool productVersion = true, string replaceWhitespacesWith = null)
        {
            // Rejects a call that selects no segment and one that asks for a version without a
            // product name; company alone, or company and product name without a version, are
            // accepted.
            if (company == false && productName == false && productVersion == false) throw new ArgumentException("Aucun paramètre sélectionné.");
            if (productVersion == true && productName == false) throw new ArgumentException("'productVersion' doit être combiné avec 'productName'.");

            var str = new StringBuilder(Environment.GetFolderPath(folder));
            if (str.Length == 0) throw new Exception("Le chemin retourné par '" + folder.ToString() + "' est vide.");
            if (str.Length > 0)
            {
                // Drops one trailing separator so the appended segments do not produce a doubled
                // separator.
                if (str[str.Length - 1] == Path.DirectorySeparatorChar || str[str.Length - 1] == Path.AltDirectorySeparatorChar)
                    str.Remove(str.Length - 1, 1);
            }
            // len marks where the appended segments begin, so the whitespace replacement below
            // leaves the base folder untouched even if it contains spaces.
            var len = str.Length;

            if (company)
                str.Append(Path.DirectorySeparatorChar).Append(Application.CompanyName);
            if (productName)
                str.Append(Path.DirectorySeparatorChar).Append(Application.ProductName);

            // For company "My Co", product "My App" and "_", the tail becomes \My_Co\My_App; the
            // version is appended only afterwards and is never altered.
            if ((company || productName) && replaceWhitespacesWith != null)
                str.Replace(" ", replaceWhitespacesWith, len, str.Length - len);

            if (productVersion)
                str.Append(Path.DirectorySeparatorChar).Append(Application.ProductVersion);

            return str.ToString();
        }
    }
}
