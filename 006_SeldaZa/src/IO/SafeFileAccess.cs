/*
 * Opens existing files read-only through FileStream with read, write and delete sharing, so
 * holding this handle does not block other handles from reading, writing or deleting the same
 * file; the overloads differ only in caller-supplied buffer size and FileOptions.
 */
using System;
using System.IO;

namespace SeldaZa.IO
{
    public static class SafeFileAccess
    {
		
        private const Int32 bufferSize = 4096;

        public static FileStream OpenRead( string filename )
        {
			return new FileStream( filename, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete, bufferSize, FileOptions.None );
		}

        public static FileStream OpenRead( string filename, FileOptions options )
		{
			return new FileStream( filename, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete, bufferSize, options );
		}

		/// <summary>
		/// The bufferSize parameter hides the 4096 constant, so the caller's value is used here.
		/// </summary>
		public static FileStream OpenRead( string filename, Int32 bufferSize, FileOptions options )
		{
			return new FileStream( filename, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete, bufferSize, options );
		}

    }
}
