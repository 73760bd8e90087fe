/*
 * Decides whether a file is locked by trying to open it and reading the Win32 code held in any
 * IOException's HRESULT.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SeldaZa.IO
{
    public static class FileStreamHelper
    {
        public static bool IsFileLocked(string filePath)
        {
            try
            {
                using (var f = File.Open(filePath, FileMode.Open))
                { }
            }
            catch (IOException ex)
            {
                return IsFileLocked(ex);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }

            return false;
        }

        public static bool IsFileLocked(IOException ex)
        {
            // (1 << 16) - 1 is 0xFFFF, so only the low 16 bits are kept. For example, 0x80070021
            // gives 0x21, which is 33 and so returns true.
            var errorCode = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
            return errorCode == 32 || errorCode == 33;
        }
    }
}
