using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;


namespace SeldaZa.IO
{
    /// <summary>
    /// Provides the stuff which should have been implemented in the MemoryMappedFile class.
    /// </summary>
    public static class MemoryMappedFileHelper
    {
        /// <summary>
        /// Tries to open a memory-mapped file that exists and has the specified name 
        /// in system memory, as Read/Write.
        /// </summary>
        [SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static bool TryOpenExisting(string mapName, out MemoryMappedFile memoryMeappedFile)
        {
            return TryOpenExisting(mapName, MemoryMappedFileRights.ReadWrite, HandleInheritability.None, out memoryMeappedFile);
        }

        /// <summary>
        /// Tries to open a memory-mapped file that exists and has the specified name 
        /// in system memory, with the specified access rights.
        /// </summary>
        [SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static bool TryOpenExisting(string mapName, MemoryMappedFileRights desiredAccessRights, out MemoryMappedFile memoryMeappedFile)
        {
            return TryOpenExisting(mapName, desiredAccessRights, HandleInheritability.None, out memoryMeappedFile);
        }

        /// <summary>
        /// Tries to open a memory-mapped file that exists and has the specified name and 
        /// inheritability in system memory, with the specified access rights.
        /// </summary>
        [SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static bool TryOpenExisting(string mapName, MemoryMappedFileRights desiredAccessRights, HandleInheritability inheritability, out MemoryMappedFile memoryMeappedFile)
        {
            SafeMemoryMappedFileHandle safeMemoryMappedFileHandle;

            if (MapExists(mapName, desiredAccessRights, inheritability, out safeMemoryMappedFileHandle) && !safeMemoryMappedFileHandle.IsInvalid)
            {
                // MemoryMappedFile has no public constructor taking a handle, so the non-public
                // constructor is invoked by reflection. The resulting object takes over the handle
                // opened by MapExists.
                memoryMeappedFile = Activator.CreateInstance(typeof(MemoryMappedFile), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, new object[] { safeMemoryMappedFileHandle }, null, null) as MemoryMappedFile;
                return true;
            }
            else
            {
                memoryMeappedFile = null;
                return false;
            }
        }

        /// <summary>
        /// Determines whether the specified memory-mapped file already exists.
        /// </summary>
        [SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static bool MapExists(string mapName)
        {
            return MapExists(mapName, MemoryMappedFileRights.ReadWrite, HandleInheritability.None);
        }

        /// <summary>
        /// Determines whether the specified memory-mapped file already exists with the specified access rights.
        /// </summary>
        [SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static bool MapExists(string mapName, MemoryMappedFileRights desiredAccessRights)
        {
            return MapExists(mapName, desiredAccessRights, HandleInheritability.None);
        }

        /// <summary>
        /// Determines whether the specified memory-mapped file With the specified name, 
        /// inheritability, And access rights already exists.
        /// </summary>
        [SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static bool MapExists(string mapName, MemoryMappedFileRights desiredAccessRights, HandleInheritability inheritability)
        {
            // The access rights enum value is passed directly as the native desired-access mask.
            // Only the Inheritable bit of the inheritability value is used.
            SafeMemoryMappedFileHandle handle = NativeMethods.OpenFileMapping((int)desiredAccessRights, (inheritability & HandleInheritability.Inheritable) != HandleInheritability.None, mapName);
            // The error code must be read immediately after the P/Invoke call, before any other
            // call can overwrite it; SetLastError = true makes it available.
            int lastError = Marshal.GetLastWin32Error();
            // Only this one error code with an invalid handle counts as "does not exist". Any
            // other failure, for example insufficient rights, still reports true.
            if (handle.IsInvalid && lastError == 2)
            {
                // The handle is always closed, because this overload only answers whether the map
                // exists.
                handle.Close();
                return false;
            }
            else
            {
                handle.Close();
                return true;
            }
        }

        /// <summary>
        /// Determines whether the specified memory-mapped file already exists.
        /// </summary>
        [SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static bool MapExists(string mapName, out SafeMemoryMappedFileHandle safeMemoryMappedFileHandle)
        {
            return MapExists(mapName, MemoryMappedFileRights.ReadWrite, HandleInheritability.None, out safeMemoryMappedFileHandle);
        }

        /// <summary>
        /// Determines whether the specified memory-mapped file already exists with the specified access rights.
        /// </summary>
        [SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static bool MapExists(string mapName, MemoryMappedFileRights desiredAccessRights, out SafeMemoryMappedFileHandle safeMemoryMappedFileHandle)
        {
            return MapExists(mapName, desiredAccessRights, HandleInheritability.None, out safeMemoryMappedFileHandle);
        }

        /// <summary>
        /// Determines whether the specified memory-mapped file With the specified name, 
        /// inheritability, And access rights already exists.
        /// </summary>
        [SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static bool MapExists(string mapName, MemoryMappedFileRights desiredAccessRights, HandleInheritability inheritability, out SafeMemoryMappedFileHandle safeMemoryMappedFileHandle)
        {
            // On a true result the caller owns the returned handle and must close or wrap it. On a
            // false result the invalid handle is returned as is.
            safeMemoryMappedFileHandle = NativeMethods.OpenFileMapping((int)desiredAccessRights, (inheritability & HandleInheritability.Inheritable) != HandleInheritability.None, mapName);
            int lastError = Marshal.GetLastWin32Error();
            // As in the other overload, a failure with any other error code is reported as
            // existing, with an invalid handle.
            if (safeMemoryMappedFileHandle.IsInvalid && lastError == 2)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Internal native method wrappers
        /// </summary>
        static class NativeMethods
        {
            /// <summary>
            /// Opens a named file mapping object.
            /// </summary>
            /// <param name="dwDesiredAccess">The access to the file mapping object. This access is checked against any security descriptor on the target file mapping object.</param>
            /// <param name="bInheritHandle">If this parameter is TRUE, a process created by the CreateProcess function can inherit the handle; otherwise, the handle cannot be inherited.</param>
            /// <param name="lpName">The name of the file mapping object to be opened.</param>
            /// <returns>If the function succeeds, the return value is an open handle to the specified file mapping object. If the function fails, the return value is NULL.</returns>
            /// <remarks>
            /// <see href="https://msdn.microsoft.com/en-us/library/windows/desktop/aa363791%28v=vs.85%29.aspx?f=255&amp;MSPPError=-2147217396"/>
            /// </remarks>
            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false)]
            [SecurityCritical]
            public static extern SafeMemoryMappedFileHandle OpenFileMapping(int dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, string lpName);
        }
    }
}
