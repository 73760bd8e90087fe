/*
 * Reads a volume serial number through GetVolumeInformation in kernel32, taking either a drive
 * name or a DriveInfo. The DriveInfo overload just passes drive.Name on. Around the native call,
 * the error mode is set to 1 through Win32Native.SetErrorMode. The previous mode is put back in a
 * finally block, so the change ends with the call even when it throws.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using SeldaZa;

namespace SeldaZa.IO
{
    public static class DriveInfoHelper
    {
        /// <summary>
        ///     Gets the serial number of the specified drive through the Win32 API.
        /// </summary>
        /// <param name="drive">Drive name for which to get Serial No.</param>
        /// <returns>Drive's serial number.</returns>
        [SecurityCritical]
        public static int GetSerialNumber(string drive) {
            // ensure a string was passed in
            if (drive == null) {
                throw new ArgumentNullException("drive");
            }
            // Both buffers hold 50 characters, and 50 is passed as each length below. Only the
            // serial number is returned, so the name text read into these buffers is dropped.
            var volumeName = new StringBuilder(50);
            var fileSystemName = new StringBuilder(50);

            // Win32 on Vista will return ERROR_INVALID_FUNCTION if ERROR_MODE_FAIL_CRITICAL_ERRORS is set, 
            // but ERROR_GEN_FAILURE on other OS.  We need consistent error reporting. 
            var oldMode = Win32Native.SetErrorMode(1);
            try {
                int volSerialNumber, maxFileNameLen, fileSystemFlags;
                if (!Win32Native.GetVolumeInformation(drive, volumeName, 50,
                                                      out volSerialNumber,
                                                      out maxFileNameLen, out fileSystemFlags, fileSystemName,
                                                      50)) {
                    // This value is valid only because the import sets SetLastError = true. It
                    // must be read straight after the failed call, before any other interop call
                    // can overwrite it.
                    var hr = Marshal.GetLastWin32Error();
                    // The framework type is found by its name. When the lookup returns null, no
                    // report is made and the method goes on to return volSerialNumber as the
                    // native call left it.
                    var dirType = ReflectionHelper.GetClass("System.IO.__Error");
                    if (dirType != null) {
                        ReflectionHelper.CallMethod(dirType, "WinIODriveError", null, new object[] {false, drive, hr });
                    }
                }
                return volSerialNumber;
            }
            finally {
                // Putting the old mode back inside finally means the changed mode does not outlast
                // this call on either the success or the error path.
                Win32Native.SetErrorMode(oldMode);
            }
        }

        [SecurityCritical]
        public static int GetSerialNumber(this DriveInfo drive)
        {
            if (drive == null)
                throw new ArgumentNullException("drive");
            return GetSerialNumber(drive.Name);
        }

        private static class Win32Native
        {
            [DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation", CharSet = CharSet.Auto, SetLastError = true, BestFitMapping = false)]
            public static extern bool GetVolumeInformation(
                string drive,
                [Out] StringBuilder volumeName,
                int volumeNameBufLen,
                out int volSerialNumber,
                out int maxFileNameLen,
                out int fileSystemFlags,
                [Out] StringBuilder fileSystemName,
                int fileSystemNameBufLen);


            public static readonly Version ThreadErrorModeMinOsVersion = new Version(6, 1, 7600);

            [DllImport("kernel32.dll", EntryPoint = "SetThreadErrorMode", SetLastError = true)]
            public static extern bool SetErrorMode_Win7AndNewer(int newMode, out int oldMode);

            [DllImport("kernel32.dll", EntryPoint = "SetErrorMode", ExactSpelling = true)]
            public static extern int SetErrorMode_VistaAndOlder(int newMode);

            public static int SetErrorMode(int newMode)
            {
                // At or above ThreadErrorModeMinOsVersion, SetThreadErrorMode changes only the
                // calling thread's mode and gives back the old mode through its out parameter.
                // Below it, SetErrorMode returns the old mode directly. Both branches return the
                // previous mode for restoring.
                if (Environment.OSVersion.Version >= ThreadErrorModeMinOsVersion)
                {
                    int currentMode;
                    SetErrorMode_Win7AndNewer(newMode, out currentMode);
                    return currentMode;
                }
                else
                {
                    return SetErrorMode_VistaAndOlder(newMode);
                }
            }
        }
    }
}
