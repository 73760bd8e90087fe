/*
 * Identifies the operating system the process runs on. OSPlatform holds one GamePlatform whose
 * platform value PlatformDetect sets when it is created.
 */
using System;
using System.Runtime.InteropServices;

namespace Sims4.GameSetup
{
	public sealed class GamePlatform
	{
		public static GamePlatform OSPlatform { get; } = new GamePlatform();


		private GamePlatformID _platform;

		public GamePlatformID Platform => _platform;

		public bool IsWindows => _platform == GamePlatformID.Windows;

		public bool IsMacOS => _platform == GamePlatformID.MacOS;

		public bool IsXbox => _platform == GamePlatformID.Xbox;

		public bool IsPlayStation => _platform == GamePlatformID.PlayStation;

		internal GamePlatform()
		{
			_platform = Detect();
		}

		public static GamePlatformID Detect()
		{
			return PlatformDetect.Detect();
		}
	}
	internal static class PlatformDetect
	{
		[DllImport("libc", EntryPoint = "uname")]
		private static extern int uname(IntPtr buf);

		/// <summary>
		/// Maps the runtime platform directly, and uname splits Unix into MacOS or Linux; any other
		/// case, such as Win32S or an unrecognized Unix name, gives Unknown.
		/// </summary>
		public static GamePlatformID Detect()
		{
			PlatformID platform = Environment.OSVersion.Platform;
			switch (platform)
			{
			case PlatformID.Win32NT:
				return GamePlatformID.Windows;
			case PlatformID.MacOSX:
				return GamePlatformID.MacOS;
			case PlatformID.Xbox:
				return GamePlatformID.Xbox;
			case PlatformID.Unix:
				switch (GetUnixType()?.ToLowerInvariant())
				{
				case "darwin":
					return GamePlatformID.MacOS;
				case "linux":
					return GamePlatformID.Linux;
				}
				break;
			}
			return GamePlatformID.Unknown;
		}

		/// <summary>
		/// uname fills a utsname struct whose first field is the null-terminated system name, so
		/// reading an ANSI string from the buffer start yields that name; a nonzero result or any
		/// exception gives null.
		/// </summary>
		private static string GetUnixType()
		{
			IntPtr buffer = IntPtr.Zero;
			try
			{
				buffer = Marshal.AllocHGlobal(8192);
				int result = uname(buffer);
				if (result == 0)
				{
					return Marshal.PtrToStringAnsi(buffer);
				}
			}
			catch
			{
			}
			finally
			{
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
				}
			}
			return null;
		}
	}
}
