/*
 * Gathers Windows-centred facts about the machine and the current process: OS and process bitness,
 * registry key and Program Files mapping for the Wow6432Node layout, the native system folder, the
 * CPU architecture, and named OS versions. Bitness questions rest on Environment and pointer size,
 * and the architecture comes from a kernel32 call that fills a native struct. The nested OSVersion
 * detects the platform once, by path separator first and then by calling uname, and caches it in
 * two static fields. Its version properties read Environment.OSVersion directly on each call, and
 * GetOSName turns a platform and version pair into a display name.
 */
using System;
using System.Runtime.InteropServices;

namespace SeldaZa
{
    [Obsolete]
    public static class EnvironmentExtensions
    {
        /// <summary>
        /// Reports the OS bitness, not the process bitness, when the runtime major version is 4 or
        /// later. On older runtimes it falls back to pointer size, which only reflects the current process.
        /// </summary>
        public static bool Is64BitOperatingSystem
        {
            get
            {
                // Environment.Is64BitOperatingSystem is only available from runtime version 4
                // onward, so older runtimes take the pointer-size fallback below.
                if (Environment.Version.Major >= 4)
                {
                    return Environment.Is64BitOperatingSystem;
                }
                // An 8-byte pointer means a 64-bit process; a 32-bit process on a 64-bit OS gets
                // false here.
                return 8 == IntPtr.Size;
            }
        }

        public static string RegistryKeyTo64Bit(string registrykey)
        {
            // Trace: "Software\Foo" on a 64-bit OS is not yet under Wow6432Node and starts with
            // Software, so Substring(8) drops the 8 characters of "Software" and keeps "\Foo",
            // giving "SOFTWARE\Wow6432Node\Foo". Keys already under Wow6432Node, keys with any
            // other root, and any key on a 32-bit OS come back unchanged. A null key throws at the
            // first StartsWith.
            if (!registrykey.StartsWith(@"SOFTWARE\Wow6432Node", StringComparison.InvariantCultureIgnoreCase) && registrykey.StartsWith(@"Software", StringComparison.InvariantCultureIgnoreCase))
            {
                if (Is64BitOperatingSystem)
                {
                    return @"SOFTWARE\Wow6432Node" + registrykey.Substring(8);
                }
            }
            return registrykey;
        }

        public static string RegistryKeyTo64Bit(string registrykey, string registrykey64bit)
        {
            // This overload does no Software prefix test: on a 64-bit OS, any key not already
            // under Wow6432Node is replaced entirely by registrykey64bit, which the caller must
            // supply.
            if (!registrykey.StartsWith(@"SOFTWARE\Wow6432Node", StringComparison.InvariantCultureIgnoreCase))
            {
                if (Is64BitOperatingSystem)
                {
                    return registrykey64bit;
                }
            }
            return registrykey;
        }

        public static string GetProgramFiles()
        {
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }

        public static string GetProgramFilesx86()
        {
            // A 32-bit OS has a single Program Files folder, so the plain variable is returned
            // instead of the "(x86)" one.
            if (!Is64BitOperatingSystem)
            {
                return GetProgramFiles();
            }
            return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
        }

        public static string GetNativeSystemDir()
        {
            // When process and OS bitness agree, SystemDirectory already is the native folder; the
            // other case is a 32-bit process on 64-bit Windows, which reaches the native folder
            // through the Sysnative alias under the Windows folder.
            if (Environment.Is64BitOperatingSystem == Environment.Is64BitProcess)
            {
                return Environment.SystemDirectory;
            }
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative");
        }

        public static ProcessorArchitecture GetProcessorArchitecture()
        {
            // GetNativeSystemInfo reports the machine's own architecture even when called from a
            // 32-bit process under WOW64; only the first field of the filled struct is read.
            NativeMethods.SYSTEM_INFO lpSystemInfo = new NativeMethods.SYSTEM_INFO();
            NativeMethods.GetNativeSystemInfo(ref lpSystemInfo);
            return lpSystemInfo.wProcessorArchitecture;
        }

        public static bool IsWow64
        {
            get
            {
                // True only for a 32-bit process on a 64-bit OS, by the same bitness test as
                // Is64BitOperatingSystem.
                return Is64BitOperatingSystem && !Environment.Is64BitProcess;
            }
        }

        public static bool IsARMOperatingSystem
        {
            get
            {
                // Calls into kernel32 on every read, so it only works where that library exists.
                return GetProcessorArchitecture() == ProcessorArchitecture.ARM;
            }
        }

        public static class OSVersion
        {
            /// <summary>
            /// Cache for platform detection: sSuccess turns true once GetOSPlatform has settled on
            /// a known platform, and sPlatform then holds it.
            /// </summary>
            private static bool sSuccess;
            private static OSPlatform sPlatform;
            /// <summary>
            /// Windows NT 6.x numbering used below: 6.0 Vista, 6.1 Windows 7, 6.2 Windows 8, 6.3
            /// Windows 8.1, 6.4 Windows 10, matching the names GetOSName returns.
            /// </summary>
            private const int Major_AeroFamily = 6;
            private const int Minor_Vista = 0;
            private const int Minor_Seven = 1;
            private const int Minor_8_0 = 2;
            private const int Minor_8_1Blue = 3;
            private const int Minor_10_0 = 4;

            public static bool IsRunningOnLinux
            {
                get
                {
                    // Detection runs lazily on first use and again on later reads as long as the
                    // previous attempt ended as Unknown.
                    if (!sSuccess)
                    {
                        GetOSPlatform();
                    }
                    return sPlatform == OSPlatform.Linux;
                }
            }

            public static bool IsRunningOnMacOSX
            {
                get
                {
                    if (!sSuccess)
                    {
                        GetOSPlatform();
                    }
                    return sPlatform == OSPlatform.MacOSX;
                }
            }

            public static bool IsRunningOnWindows
            {
                get
                {
                    if (!sSuccess)
                    {
                        GetOSPlatform();
                    }
                    return sPlatform == OSPlatform.Windows;
                }
            }

            /// <summary>
            /// Only reached through kernelCheck, which runs after the Windows test has failed.
            /// </summary>
            [DllImport("libc")]
            private static extern int uname(IntPtr buf);

            public static bool IsVista
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    // Example: an OSVersion of 6.0 on Win32NT gives true; 6.1 gives false.
                    return (os.Platform == PlatformID.Win32NT && os.Version.Major == Major_AeroFamily && os.Version.Minor == Minor_Vista);
                }
            }

            public static bool IsSeven
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    return (os.Platform == PlatformID.Win32NT && os.Version.Major == Major_AeroFamily && os.Version.Minor == Minor_Seven);
                }
            }

            public static bool IsWindows7
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    return (os.Platform == PlatformID.Win32NT && os.Version.Major == Major_AeroFamily && os.Version.Minor == Minor_Seven);
                }
            }

            public static bool IsWindows8
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    return (os.Platform == PlatformID.Win32NT && os.Version.Major == Major_AeroFamily && os.Version.Minor == Minor_8_0);
                }
            }

            public static bool IsWindows8_1
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    return (os.Platform == PlatformID.Win32NT && os.Version.Major == Major_AeroFamily && os.Version.Minor == Minor_8_1Blue);
                }
            }

            public static bool IsWindows10
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    // This accepts Major 6 with Minor 4, or major version 10 as reported by newer
                    // runtimes.
                    return (os.Platform == PlatformID.Win32NT && ((os.Version.Major == Major_AeroFamily && os.Version.Minor == Minor_10_0) || os.Version.Major == 10));
                }
            }

            /// <remarks>
            /// Not the os version, rather the .NET Platform version
            /// So calling [Version] -in Windows 10- would return "6.2.92xx.0" instead of "10.0.10586.0"
            /// </remarks>
            public static bool IsModernOS
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    return (os.Platform == PlatformID.Win32NT && os.Version.Major >= Major_AeroFamily);
                }
            }

            /// <remarks>
            /// Not the os version, rather the .NET Platform version
            /// </remarks>
            public static bool IsVistaOrBetter
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    return (os.Platform == PlatformID.Win32NT && os.Version.Major >= Major_AeroFamily);
                }
            }

            public static bool IsWindows8Family
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    // Only minors 2 and 3 pass, that is 6.2 and 6.3; 6.4 is cut off by the strict
                    // less-than.
                    return (os.Platform == PlatformID.Win32NT && os.Version.Major == Major_AeroFamily && (os.Version.Minor >= Minor_8_0 && os.Version.Minor < Minor_10_0));
                }
            }

            public static bool IsWindows10Family
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    // Needs version 6.4 or major version 10 or later, and a build of 9600 or more.
                    // OpenUrl uses this to decide whether to add the Edge prefix.
                    return (os.Platform == PlatformID.Win32NT && ((os.Version.Major == Major_AeroFamily && os.Version.Minor == Minor_10_0) || os.Version.Major >= 10) && os.Version.Build >= 9600);
                }
            }

            /// <summary>
            /// Determines whether the system meets the minimum requirement for Metro Apps
            /// Windows 8, Windows 8.1, Windows 10+
            /// </summary>
            public static bool IsMetroFamily
            {
                get
                {
                    OperatingSystem os = Environment.OSVersion;
                    if (os == null)
                        return false;
                    // Every minor version from 2 upward counts, and any major version above 6
                    // counts too.
                    return (os.Platform == PlatformID.Win32NT && ((os.Version.Major == Major_AeroFamily && os.Version.Minor >= Minor_8_0) || os.Version.Major > Major_AeroFamily));
                }
            }

            /// <summary>
            /// Safe version
            /// </summary>
            public static OSPlatform Platform
            {
                get
                {
                    // An Unknown result is not cached, so each read repeats the detection until it
                    // succeeds.
                    if (!sSuccess)
                        return GetOSPlatform();
                    return sPlatform;
                }
            }

            private static OSPlatform GetOSPlatform()
            {
                if (!sSuccess)
                {
                    // Set before probing so a known result sticks; the Unknown branch below clears
                    // it again so the next call retries.
                    sSuccess = true;

                    // The backslash separator identifies Windows without touching libc; Darwin is
                    // probed before the Unix test, since a Unix platform ID alone does not
                    // separate macOS from Linux.
                    if (System.IO.Path.DirectorySeparatorChar == '\\')
                        sPlatform = OSPlatform.Windows;
                    else if (kernelCheck("Darwin"))
                        sPlatform = OSPlatform.MacOSX;
                    else if (Environment.OSVersion.Platform == PlatformID.Unix)
                        sPlatform = OSPlatform.Linux;
                    else
                    {
                        sPlatform = OSPlatform.Unknown;
                        sSuccess = false;
                    }
                }
                return sPlatform;
            }

            private static bool kernelCheck(string kernelName)
            {
                // Starts at zero so the finally block frees memory only if the allocation went
                // through.
                IntPtr buf = IntPtr.Zero;

                try
                {
                    // Unmanaged buffer for uname to fill; it is released in finally on every path.
                    buf = Marshal.AllocHGlobal(8192);
                    // This is a hacktastic way of getting sysname from uname()
                    if (uname(buf) == 0)
                    {
                        // PtrToStringAnsi stops at the first NUL, so this reads the first field
                        // that uname writes, the system name.
                        string os = Marshal.PtrToStringAnsi(buf);
                        if (!String.IsNullOrEmpty(os) && os.Equals(kernelName, StringComparison.InvariantCultureIgnoreCase))
                            return true;
                    }
                }
                catch
                {
                }
                finally
                {
                    if (buf != IntPtr.Zero)
                        Marshal.FreeHGlobal(buf);
                }
                // Reached when uname fails, the name differs, or any exception was swallowed
                // above, for example when libc cannot be loaded.
                return false;
            }

            public static string GetOSName()
            {
                return GetOSName(Platform, Environment.OSVersion.Version);
            }

            public static string GetOSName(OSPlatform platform, Version version)
            {
                // Unknown and Linux return just the enum name, "Unknown" or "Linux", with no
                // version lookup.
                if (platform == OSPlatform.Unknown || platform == OSPlatform.Linux)
                    return platform.ToString();
                // The cast works because OSPlatform.Windows is 2 like PlatformID.Win32NT and
                // MacOSX is 6 like PlatformID.MacOSX.
                return GetOSName((PlatformID)platform, version);
            }

            public static string GetOSName(PlatformID platform, Version version)
            {
                switch (platform)
                {
                    case PlatformID.Win32NT:
                        // Only NT majors 5 and 6 have names here.
                        if (version.Major == 6)
                        {
                            switch (version.Minor)
                            {
                                case 4:
                                    return "Windows 10";
                                case 3:
                                    return "Windows 8.1";
                                case 2:
                                    return "Windows 8";
                                case 1:
                                    return "Windows 7";
                                case 0:
                                    return "Windows Vista";
                            }
                        }
                        else if (version.Major == 5)
                        {
                            // Example: 5.1 and 5.2 give "Windows XP"; 5.0 gives "Windows 2000".
                            if (version.Minor > 0)
                                return "Windows XP";
                            else
                                return "Windows 2000";
                        }
                        // Unmatched Windows versions drop to the end: for example Win32NT 10.0
                        // returns the current Platform's name, "Windows", not a version name.
                        break;

                    case PlatformID.MacOSX:
                        // Example: 10.10 gives "Mac OS X Yosemite"; 10.11 has no case, so mx stays
                        // null and "Mac OS X" is returned.
                        if (version.Major == 10)
                        {
                            string mx = null;
                            switch (version.Minor)
                            {
                                case 10:
                                    mx = "Yosemite";
                                    break;

                                case 9:
                                    mx = "Mavericks";
                                    break;

                                case 8:
                                    mx = "Moutains Lion";
                                    break;

                                case 7:
                                    mx = "Lion";
                                    break;

                                case 6:
                                    mx = "Snow Leopard";
                                    break;

                                case 5:
                                    mx = "Leopard";
                                    break;

                                case 4:
                                    mx = "Tiger";
                                    break;

                                case 3:
                                    mx = "Panther";
                                    break;

                                case 2:
                                    mx = "Jaguar";
                                    break;

                                case 1:
                                    mx = "Puma";
                                    break;

                                case 0:
                                    mx = "Cheetah";
                                    break;
                            }
                            string os = "Mac OS X";
                            if (mx != null)
                                return os + " " + mx;
                            return os;
                        }
                        else if (version.Major == 9)
                            return "Mac OS X 9.0";
                        break;
                }
                // Uses the detected platform of this machine, not the platform argument.
                return Platform.ToString();
            }

            /// <summary>
            /// This enum represents the currently running OS Platform
            /// </summary>
            /// <remarks>
            /// Microsoft's .NET release does not support XBOX nor CE... So there's no need to have support for it here... I think...?
            /// </remarks>
            public enum OSPlatform
            {
                /// <summary>
                /// Values match PlatformID.Win32NT, MacOSX and Unix, which the cast in GetOSName
                /// relies on; Unknown matches no PlatformID member.
                /// </summary>
                Windows = 2,
                MacOSX = 6,
                Linux = 4,
                Unknown = 0x1000
            }
        }

        private static class NativeMethods
        {
            [DllImport("kernel32.dll")]
            public static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

            /// <summary>
            /// Field order and sizes follow the native SYSTEM_INFO in sequence, because the native
            /// call writes into this struct by position.
            /// </summary>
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
            }
        }

        /// <summary>
        /// Backed by ushort so it fits the 16-bit first field of SYSTEM_INFO, into which
        /// GetNativeSystemInfo writes one of these codes.
        /// </summary>
        public enum ProcessorArchitecture : ushort
        {
            AMD64 = 9,
            ARM = 5,
            IA64 = 6,
            Intel = 0,
            Unknown = 0xffff
        }
    }
}
