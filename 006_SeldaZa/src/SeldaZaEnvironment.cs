/*
 * Gathers process, registry, folder, processor and operating-system facts from the runtime,
 * environment variables and native calls. Is64BitOperatingSystem underlies the registry key
 * mapping, the Program Files lookup and IsWow64. The nested OSVersion class detects the platform
 * once, caches it in sSuccess and sPlatform, and its Platform property then feeds GetOSName.
 * NativeMethods exists only to fill the SYSTEM_INFO structure that GetProcessorArchitecture reads.
 */
using System;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SeldaZa
{
	public static class SeldaZaEnvironment
	{
		#region FILE
		/// <summary>
		/// Uses the first command-line argument only when it carries a directory part; a bare name
		/// such as "app.exe" has an empty directory and falls back to Application.ExecutablePath.
		/// </summary>
		public static string ExecutablePath
		{
			get
			{
				string execpath = Environment.GetCommandLineArgs()[0];
				if (!string.IsNullOrWhiteSpace(execpath) && !string.IsNullOrWhiteSpace(Path.GetDirectoryName(execpath))) 
				{
					return execpath;
				}
				return Application.ExecutablePath;
			}
		}

		/// <summary>
		/// Folder holding the executable, taken from ExecutablePath, so it follows the same
		/// fallback.
		/// </summary>
		public static string ExecutableStartupPath => Path.GetDirectoryName(ExecutablePath);

		public static bool Is64BitOperatingSystem
		{
			get
			{
				// The framework answers directly on every runtime; pointer size alone would only
				// reflect the current process, so it is not used to decide.
				return Environment.Is64BitOperatingSystem;
			}
		}
		#endregion

		#region REGISTRY
		/// <summary>
		/// The Wow6432Node prefix is tested first because it also starts with "Software". On a
		/// 64-bit OS, "Software\Foo" becomes "SOFTWARE\Wow6432Node\Foo", since Substring(8) drops
		/// the eight letters of "Software". Any other key comes back unchanged, and a null key
		/// throws when StartsWith is called on it.
		/// </summary>
		public static string RegistryKeyTo64Bit(string registrykey)
		{
			if (registrykey.StartsWith(@"SOFTWARE\Wow6432Node", StringComparison.InvariantCultureIgnoreCase))
			{
				return registrykey;
			}
			else if (registrykey.StartsWith(@"Software", StringComparison.InvariantCultureIgnoreCase))
			{
				if (Is64BitOperatingSystem) return @"SOFTWARE\Wow6432Node" + registrykey.Substring(8);
				return registrykey;
			}
			return registrykey;
		}

		/// <summary>
		/// Unlike the one-argument form, the 64-bit key is supplied by the caller and is returned
		/// whenever the OS is 64-bit and the key lacks the Wow6432Node prefix.
		/// </summary>
		public static string RegistryKeyTo64Bit(string registrykey, string registrykey64bit)
		{
			if (!registrykey.StartsWith(@"SOFTWARE\Wow6432Node", StringComparison.InvariantCultureIgnoreCase))
			{
				if (Is64BitOperatingSystem) return registrykey64bit;
				return registrykey;
			}
			return registrykey;
		}
		#endregion

		#region ENVIRONMENT
		public static string GetProgramFiles()
		{
			return Environment.GetEnvironmentVariable("ProgramFiles");
		}
		/// <summary>
		/// A 32-bit OS has a single Program Files folder, so the plain variable is returned there.
		/// </summary>
		public static string GetProgramFilesx86()
		{
			if (Is64BitOperatingSystem == false) { return GetProgramFiles(); }
			return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
		}

		/// <summary>
		/// When a 32-bit process runs on a 64-bit OS, SystemDirectory is redirected, so the
		/// Sysnative alias under the Windows folder is returned to reach the native directory.
		/// </summary>
		public static string GetNativeSystemDir()
		{
			if (Environment.Is64BitOperatingSystem == Environment.Is64BitProcess)
				return Environment.SystemDirectory;
			else
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative");
		}

		/// <summary>
		/// Backed by ushort so it can sit directly as the first field of SYSTEM_INFO.
		/// </summary>
		public enum ProcessorArchitecture : ushort
		{
			AMD64 = 9,
			ARM = 5,
			IA64 = 6,
			Intel = 0,
			Unknown = 65535
		}

		/// <summary>
		/// GetNativeSystemInfo reports the machine's architecture even to a process running under
		/// WOW64.
		/// </summary>
		public static ProcessorArchitecture GetProcessorArchitecture()
		{
			NativeMethods.SYSTEM_INFO systemInfo = new NativeMethods.SYSTEM_INFO();
			NativeMethods.GetNativeSystemInfo(ref systemInfo);
			return systemInfo.wProcessorArchitecture;
		}

		/// <summary>
		/// True only for a 32-bit process on a 64-bit OS.
		/// </summary>
		public static bool IsWow64
		{
			get
			{
				return Is64BitOperatingSystem && !Environment.Is64BitProcess;
			}
		}

		public static bool IsARMOperatingSystem
		{
			get
			{
				return GetProcessorArchitecture() == ProcessorArchitecture.ARM;
			}
		}
		#endregion

		#region OSINFO
		public static class OSVersion
		{
			#region PLATFORM
			public enum OSPlatform
			{
				Windows = (int)PlatformID.Win32NT,
				Linux = (int)PlatformID.Unix,
				MacOSX = (int)PlatformID.MacOSX,
				Unknown = 4096
			}

			[DllImport("libc")]
			private static extern int uname(IntPtr buf);

			/// <summary>
			/// Set once detection succeeds, so later queries reuse sPlatform without repeating the
			/// uname call.
			/// </summary>
			private static bool sSuccess;

			private static OSPlatform sPlatform;

			/// <summary>
			/// Each of these platform checks runs detection lazily on first use.
			/// </summary>
			public static bool IsRunningOnLinux
			{
				get
				{
					if (!sSuccess) GetOSPlatform();
					return sPlatform == OSPlatform.Linux;
				}
			}
			public static bool IsRunningOnMacOSX
			{
				get
				{
					if (!sSuccess) GetOSPlatform();
					return sPlatform == OSPlatform.MacOSX;
				}
			}
			public static bool IsRunningOnWindows
			{
				get
				{
					if (!sSuccess) GetOSPlatform();
					return sPlatform == OSPlatform.Windows;
				}
			}
			/// <summary>
			/// These checks compare Environment.OSVersion directly and do not consult the cached
			/// platform.
			/// </summary>
			public static bool IsVista
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 0;
				}
			}
			public static bool IsSeven
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 1;
				}
			}
			public static bool IsWindows7
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 1;
				}
			}
			public static bool IsWindows8
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 2;
				}
			}
			public static bool IsWindows8_1
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 3;
				}
			}
			public static bool IsWindows10
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && os.Version.Major == 10 && os.Version.Minor == 0;
				}
			}

			#region WINDOWS VERSION
			private const int WinMajor_AeroFamily = 6;
			private const int WinMinor_Vista = 0;
			private const int WinMinor_Seven = 1;
			private const int WinMinor_8_0 = 2;
			private const int WinMinor_8_1Blue = 3;
			private const int WinMajor_10_0 = 10;
			private const int WinMinor_10_0 = 0;
			/// <summary>
			/// Created on first read of the matching property and kept for later reads.
			/// </summary>
			private static Version verWindows8;
			private static Version verWindows10;
			public static Version Windows8Version
			{
				get
				{
					if (verWindows8 == null) verWindows8 = new Version(6, 2);
					return verWindows8;
				}
			}
			public static Version Windows10Version
			{
				get
				{
					if (verWindows10 == null) verWindows10 = new Version(10, 0);
					return verWindows10;
				}
			}

			/// <summary>
			/// Any Win32NT major version of 6 or higher, so Windows 10 counts as well.
			/// </summary>
			public static bool IsModernOS
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && (os.Version.Major >= 6);
				}
			}

			public static bool IsVistaOrBetter
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && (os.Version.Major >= 6);
				}
			}

			public static bool IsWindows8Family
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor >= 2;
				}
			}
			public static bool IsWindows10Family
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && os.Version.Major == 10;
				}
			}
			/// <summary>
			/// Covers 6.2 and 6.3 as well as every version with major 10.
			/// </summary>
			public static bool IsMetroFamily
			{
				get
				{
					var os = Environment.OSVersion;
					if (os == null) return false;
					return os.Platform == PlatformID.Win32NT && (os.Version.Major == 6 && os.Version.Minor >= 2 || os.Version.Major == 10);
				}
			}
			#endregion

			public static OSPlatform Platform
			{
				get
				{
					if (!sSuccess) return GetOSPlatform();
					return sPlatform;
				}
			}
			/// <summary>
			/// sSuccess is set before testing so that a result is cached. A backslash directory
			/// separator means Windows; otherwise a Darwin kernel name means macOS and a Unix
			/// runtime platform means Linux. An Unknown result clears sSuccess, so every later
			/// query tries again.
			/// </summary>
			private static OSPlatform GetOSPlatform()
			{
				if (!sSuccess)
				{
					sSuccess = true;
					if (Path.DirectorySeparatorChar == '\\')
					{
						sPlatform = OSPlatform.Windows;
					}
					else
					{
						if (kernelCheck("Darwin")) sPlatform = OSPlatform.MacOSX;
						else if (Environment.OSVersion.Platform == PlatformID.Unix) sPlatform = OSPlatform.Linux;
						else { sPlatform = OSPlatform.Unknown; sSuccess = false; }
					}
				}
				return sPlatform;
			}

			/// <summary>
			/// Returns false for a blank name, a nonzero uname result, or any exception, for
			/// instance when libc cannot be loaded. The buffer is freed in finally on every path.
			/// </summary>
			private static bool kernelCheck(string kernelName)
			{
				if (!string.IsNullOrWhiteSpace(kernelName))
				{
					IntPtr buffer = IntPtr.Zero;
					try
					{
						buffer = Marshal.AllocHGlobal(8192);
						// This is a hacktastic way of getting sysname from uname()
						if (uname(buffer) == 0)
						{
							// Reads up to the first NUL, which ends the leading sysname field.
							string os = Marshal.PtrToStringAnsi(buffer);
							if (kernelName.Equals(os, StringComparison.InvariantCultureIgnoreCase))
							{
								return true;
							}
						}
					}
					catch { }
					finally
					{
						if (buffer != IntPtr.Zero) Marshal.FreeHGlobal(buffer);
					}
				}
				return false;
			}

			public static string GetOSName()
			{
				return GetOSName(Platform, Environment.OSVersion.Version);
			}
			/// <summary>
			/// The OSPlatform values equal the matching PlatformID values, so the cast keeps
			/// Windows and MacOSX intact.
			/// </summary>
			public static string GetOSName(OSPlatform platform, Version version)
			{
				if (platform == OSPlatform.Unknown || platform == OSPlatform.Linux) return platform.ToString();
				return GetOSName((PlatformID)platform, version);
			}
			/// <summary>
			/// Windows major 10 or above gives "Windows " plus the major, e.g. 10.0 gives "Windows
			/// 10". Versions not matched in either case end at the final return, which names the
			/// detected Platform rather than the argument.
			/// </summary>
			public static string GetOSName(PlatformID platform, Version version)
			{
				switch (platform)
				{
					case PlatformID.Win32NT:
						{
							if (version.Major >= 10)
							{
								return "Windows " + version.Major;
							}
							if (version.Major == 6)
							{
								if (version.Minor == 3) return "Windows 8.1";
								if (version.Minor == 2) return "Windows 8";
								if (version.Minor == 1) return "Windows 7";
								if (version.Minor == 0) return "Windows Vista";
							}
							if (version.Major == 5)
							{
								if (version.Minor > 0) return "Windows XP";
								return "Windows 2000";
							}
						}
						break;
					case PlatformID.MacOSX:
						{
							string osxv;
							// Kernel major minus 4 gives the 10.x minor. Major 19 gives 15, so the
							// result is "macOS Catalina"; major 14 gives 10, so "OS X Yosemite";
							// major 9 gives 5, so "Mac OS X Leopard".
							var majorx = version.Major - 4;
							switch (version.Major)
							{
								case 19:
									osxv = "Catalina";
									break;
								case 18:
									osxv = "Mojave";
									break;
								case 17:
									osxv = "High Sierra";
									break;
								case 16:
									osxv = "Sierra";
									break;
								case 15:
									osxv = "El Captitan";
									break;
								case 14:
									osxv = "Yosemite";
									break;
								case 13:
									osxv = "Mavericks";
									break;
								case 12:
									osxv = "Moutains Lion";
									break;
								case 11:
									osxv = "Lion";
									break;
								case 10:
									osxv = "Snow Leopard";
									break;
								case 9:
									osxv = "Leopard";
									break;
								case 8:
									osxv = "Tiger";
									break;
								case 7:
									osxv = "Panther";
									break;
								case 6:
									osxv = "Jaguar";
									break;
								case 5:
									osxv = "Puma";
									break;
								case 1:
									switch (version.Minor)
									{
										case 4: majorx = 1; osxv = "Puma"; break;
										case 3: osxv = "Cheetah"; break;
										case 2: osxv = "Kodiak"; break;
										default: osxv = "10.0." + version.Minor; break;
									}
									break;
								// Major 20 gives majorx 16 and "macOS 10.16". Major 3 gives -1 and
								// "Mac OS X 10.0.0." plus the minor.
								default:
									if (majorx > 13) { osxv = "10." + majorx; }
									else { osxv = "10.0.0." + version.Minor; }
									break;
							}
							if (majorx >= 12) return "macOS " + osxv;
							if (majorx >= 8) return "OS X " + osxv;
							return "Mac OS X " + osxv;
						}
				}
				return Platform.ToString();
			}
			#endregion

			#region VERSION
			public static Version Version
			{
				get
				{
					// On macOS the kernel major is mapped to 10.x, e.g. 19 gives 10.15. Math.Max
					// keeps the minor at zero or above.
					if (IsRunningOnMacOSX) return new Version(10, Math.Max(Environment.OSVersion.Version.Major - 4, 0));
					return Environment.OSVersion.Version;
				}
			}
			/// <summary>
			/// Compares the raw Environment.OSVersion, not the mapped Version above. The result is
			/// negative, zero or positive as the running OS is older, equal or newer.
			/// </summary>
			public static int CompareVersion(Version osVersion)
			{
				return Environment.OSVersion.Version.CompareTo(osVersion);
			}
			#endregion
		}
		#endregion

		#region NATIVE
		private static class NativeMethods
		{
			[DllImport("kernel32.dll")]
			public static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

			public struct SYSTEM_INFO
			{
				public ProcessorArchitecture wProcessorArchitecture;
				public ushort wReserved;
				public uint dwPageSize;
				public IntPtr lpMinimumApplicationAddress;
				public IntPtr lpMaximumApplicationAddress;
				public uint dwActiveProcessorMask;
				public uint dwNumberOfProcessors;
				public uint dwProcessorType;
				public uint dwAllocationGranularity;
				public ushort wProcessorLevel;
				public ushort wProcessorRevision;
			};

		}
		#endregion
	}
}
