using System;
using System.Runtime.InteropServices;
using System.IO;

namespace SeldaZa.IO
{
	/// <summary>
	/// Retrieve common file information from shell.
	/// </summary>
	public class FileShellInfos
	{
		public FileShellInfos()
		{ }

		public enum AssociationsString : int
		{
			/// <summary>
			/// The root key as accessed through a shell verb.
			/// In Windows XP and earlier:  This is HKEY_CLASSES_ROOT.
			/// In Windows Vista and later:  If the user has UAC permissions:  This is HKEY_CURRENT_USER\Software\Classes.
			/// If the user has administrator permissions: This is a virtualized view of HKEY_CLASSES_ROOT.
			/// If the user has limited permissions: This is a merged view of HKEY_CURRENT_USER\Software\Classes and HKEY_CLASSES_ROOT.
			/// </summary>
			Command = 1,
			Executable = 2,
			/// <summary>
			/// A friendly name for the document type.
			/// </summary>
			FriendlyDocName = 3,
			FriendlyAppName = 4,
			NoOpen = 5,
			ShellNewValue = 6,
			DDECommand = 7,
			DDEIfExec = 8,
			DDEApplication = 9,
			DDETopic = 10,
		}

		/// <summary>
		/// Anything other than "folder" or a dot-prefixed extension of at least two characters
		/// skips the association query.
		/// </summary>
		public static string GetFileExtensionInfo(
			AssociationsString assocStr,
			string extension, bool isExe, bool verify)
		{
			if (!extension.Equals("folder", StringComparison.InvariantCultureIgnoreCase) && (extension.Length <= 1 || !extension.StartsWith(".")))
			{
				// For invalid input only the friendly document name has a fallback; other strings
				// return empty.
				return (assocStr == AssociationsString.FriendlyDocName) ?
					GetFileExtensionInfoAlternative("", false) : string.Empty;
			}
			else if (extension.Equals("folder", StringComparison.InvariantCultureIgnoreCase))
			{
				// Directory
				return (assocStr == AssociationsString.FriendlyDocName) ?
					GetFileExtensionInfoAlternative(extension, true) : string.Empty;
			}

			SHNatives.AssociationsFlags flags = verify ? SHNatives.AssociationsFlags.Verify : SHNatives.AssociationsFlags.None;
			if (isExe)
			{
				flags = flags | SHNatives.AssociationsFlags.Init_ByExeName;
			}

			// Determine length of string
			uint length = 0;
			SHNatives.AssocQueryString(
				flags,
				(SHNatives.AssociationsString)assocStr,
				extension,
				null,
				null,
				ref length);

			// With length, allocate the memory and retrieve value
			if (length != 0)
			{
				// The buffer is sized from the first call so the second call can fill it.
				var description = new System.Text.StringBuilder((int)length);
				SHNatives.AssocQueryString(
				flags,
				(SHNatives.AssociationsString)assocStr,
				extension, null,
				description,
				ref length);

				return description.ToString();
			}
			else
			{
				// When no association is found, the friendly document name falls back to the
				// shell's type name for the extension.
				return assocStr == AssociationsString.FriendlyDocName ?
					GetFileExtensionInfoAlternative(extension, extension == "folder") : string.Empty;
			}
		}

		public static string GetFileExtensionInfo(
			AssociationsString assocStr,
			string extension,
			bool verify)
		{
			return GetFileExtensionInfo(assocStr, extension, false, verify);
		}

		public static string GetFileExtensionInfo(
			AssociationsString assocStr,
			string extension)
		{
			return GetFileExtensionInfo(assocStr, extension, false, true);
		}

		/// <param name="filename">File's name or only extension.</param>
		/// <param name="isFolder">If filename is actually a folder path.</param>
		internal static string GetFileExtensionInfoAlternative(string filename, bool isFolder)
		{
			try
			{
				SHNatives.SHFILEINFOW shfileinfo = new SHNatives.SHFILEINFOW();
				// UseFileAttributes lets the shell answer from the name and attributes alone, so
				// the file need not exist.
				SHNatives.SHGetFileInfoFlags flags = SHNatives.SHGetFileInfoFlags.TypeName | SHNatives.SHGetFileInfoFlags.UseFileAttributes;
				FileAttributes fileAttributes = isFolder ? FileAttributes.Directory : FileAttributes.Normal;
				if (IntPtr.Zero == SHNatives.SHGetFileInfo(filename, fileAttributes, ref shfileinfo,
				   (uint)Marshal.SizeOf(shfileinfo), flags))
				{
					return String.Empty;
				}
				else
					return shfileinfo.szTypeName;
			}
			catch
			{
				return null;
			}
		}
	}
}
