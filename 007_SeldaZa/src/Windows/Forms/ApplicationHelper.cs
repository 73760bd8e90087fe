using System;
using System.IO;
using System.Windows.Forms;
using System.Globalization;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// This class contains added utility methods for the Application class.
	/// </summary>
	public static class ApplicationHelper
	{
		// Define an object for the lock-blocks.
		private static object internalSyncObject = new object();

		/// <summary>
		/// Gets the path for the application data that is shared among
		/// all users, without the Application version.
		/// </summary>
		public static string CommonAppDataPath
		{
			get
			{
				return GetDataPath(
					Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
					false, true
					);
			}
		}

		/// <summary>
		/// Gets the path for the application data that is shared among
		/// all users, with the Application version.
		/// </summary>
		public static string CommonAppDataPathVersionized
		{
			get
			{
				return GetDataPath(
					Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
					true, true
					);
			}
		}

		/// <summary>
		/// Gets the path for the application data that is shared among all users.
		/// </summary>
		/// <param name="createIfNotExists">
		/// Gets a value indicating whether if the required path should be created if not exists.
		/// </param>
		/// <returns>
		/// A string that contains all application data that is shared among all users.
		/// </returns>
		public static string GetCommonAppDataPath(bool createIfNotExists = true)
		{
			return GetCommonAppDataPath(false, createIfNotExists);
		}

		/// <summary>
		/// Gets the path for the application data that is shared among all users.
		/// </summary>
		/// <param name="includeVersion">
		/// Gets a value indicating whether if the Application version should be appended to the data path.
		/// </param>
		/// <param name="createIfNotExists">
		/// Gets a value indicating whether if the required path should be created if not exists.
		/// </param>
		/// <returns>
		/// A string that contains all application data that is shared among all users.
		/// </returns>
		public static string GetCommonAppDataPath(bool includeVersion, bool createIfNotExists = true)
		{
			return GetDataPath(
					Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
					includeVersion, createIfNotExists);
		}

		/// <summary>
		/// Gets the directory for the user-specific application data, without the version number
		/// </summary>
		public static string LocalUserAppDataPath
		{
			get
			{
				// Application.LocalUserAppDataPath ends in the version folder. Taking its parent
				// gives the path without the version.
				return Path.GetDirectoryName(Application.LocalUserAppDataPath);
			}
		}

		/// <summary>
		/// Gets the directory for the user-specific application data, with the version number
		/// </summary>
		public static string LocalUserAppDataPathVersionized
		{
			get
			{
				return Application.LocalUserAppDataPath;
			}
		}

		static string GetDataPath(string basePath, bool includeVersion = false, bool createIfNotExists = false)
		{
			string guid;
			string dataPath;
			string format = (includeVersion)
				? @"{1}{0}{2}{0}{3}{0}{4}"
				: @"{1}{0}{2}{0}{3}";

			guid = Application.CompanyName;
			string productName = Application.ProductName;
			string version = (includeVersion)
				? Application.ProductVersion
				: string.Empty;
			dataPath = string.Format(CultureInfo.CurrentCulture, format,
				Path.DirectorySeparatorChar, basePath.TrimEnd(new char[] { '\\', '/' }), guid,
				productName, version
				);
			// The check and the create run under one lock so calls in this process don't race to
			// create the same folder. When requested, the folder exists when the path is returned.
			lock (internalSyncObject)
			{
				if (createIfNotExists && !Directory.Exists(dataPath))
				{
					Directory.CreateDirectory(dataPath);
				}
			}
			return dataPath;
		}
	}
}
