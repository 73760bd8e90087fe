/*
 * Shares a small block of state between processes through a named memory-mapped file laid out as a
 * fixed header, an optional 18-byte main-window record, and a length-prefixed user byte array. One
 * process calls Create to build or reopen the mapping and write every part. Another calls Exists
 * or Open to map it with read rights, copy the header and decode the window record. GetData and
 * SetData then find the user bytes through the dataOffset kept in that header copy, so writer and
 * reader must agree on the header layout. After Dispose releases the mapping, the data methods
 * throw ObjectDisposedException.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Drawing;

namespace SeldaZa.IO
{
    public sealed class AppRemoteData : IDisposable
    {
        private string _name = null;
        private MemoryMappedFile _mmf = null;
        private bool _disposed = false;
        /// <summary>
        /// Copy of the shared header taken once by Create or Open and not reread, so GetData and
        /// SetData keep using the dataOffset it held at that moment.
        /// </summary>
        private Header _header;
        private AppRemoteFormState _mainformState = null;

        /// <summary>
        /// Pack = 1 keeps the fields unpadded, and both Create and Open size this record with
        /// Marshal.SizeOf, so the offsets they compute for the form-state block and the data agree.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 18)]
        private struct Header
        {
            public int processId;
            public byte taskCount;
            public int dataOffset;
            public int dataLength;
            public int reserved;
            public bool hasFormState;
        }

        private static class NativeMethods
        {
            [SecurityCritical]
            [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto, BestFitMapping = false)]
            internal static extern SafeMemoryMappedFileHandle OpenFileMapping(MemoryMappedFileRights dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, string lpName);
        }

        private AppRemoteData()
        {
        }

        public string Name
        {
            get
            {
                return this._name;
            }
        }

        public int ProcessId
        {
            get
            {
                return this._header.processId;
            }
        }

        public AppRemoteFormState MainFormState
        {
            get
            {
                return this._mainformState;
            }
        }

        /// <summary>
        /// Derives the mapping name from the executable file name, so App.exe gives App_store and
        /// every instance of the same program looks for the same mapping.
        /// </summary>
        public static string GenerateName()
        {
            return Path.GetFileNameWithoutExtension(Application.ExecutablePath) + "_store";
        }

        public static string GenerateName(string basename)
        {
            if (string.IsNullOrWhiteSpace(basename))
                throw new ArgumentException("'basename' could not be empty.");
            return basename + "_store";
        }

        public static AppRemoteData Create(string name, byte[] userData)
        {
            return AppRemoteData.Create(name, 0, (AppRemoteFormState)null, userData);
        }

        public static AppRemoteData Create(string name, int processId, byte[] userData)
        {
            return AppRemoteData.Create(name, processId, (AppRemoteFormState)null, userData);
        }

        public static AppRemoteData Create(string name, AppRemoteFormState mainformState, byte[] userData)
        {
            return AppRemoteData.Create(name, 0, mainformState, userData);
        }

        /// <summary>
        /// Example: 10 bytes of userData with a form state lay out as the header, 18 bytes of form
        /// state (two enum bytes and four 4-byte ints), a 4-byte length and the 10 bytes, so the
        /// capacity is headerSize + 18 + 14.
        /// </summary>
        public static AppRemoteData Create(string name, int processId, AppRemoteFormState mainformState, byte[] userData)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("'name' could not be empty.");
            if (userData == null)
                throw new ArgumentNullException("userData");
            int headerSize = Marshal.SizeOf(typeof(Header));
            // dataLength counts the 4-byte length prefix plus the user bytes; taskCount starts at
            // 0 and reserved keeps its default of zero.
            Header header = new Header()
            {
                processId = processId,
                taskCount = 0,
                dataOffset = headerSize + ((mainformState != null) ? 18 : 0),
                dataLength = userData.Length + 4,
                hasFormState = (mainformState != null)
            };

            // If a mapping with this name already exists, CreateOrOpen opens it, and the header
            // and data below are written over its current contents.
            MemoryMappedFile mmf = MemoryMappedFile.CreateOrOpen(name, header.dataOffset + header.dataLength, MemoryMappedFileAccess.ReadWrite);
            using (MemoryMappedViewAccessor acc = mmf.CreateViewAccessor())
            {
                long offset = 0;
                acc.Write(offset, ref header);
                offset = headerSize;
                if (mainformState != null)
                {
                    // offset++ puts the two enum bytes at headerSize and headerSize + 1, while
                    // each offset += 4 advances before writing, so X, Y, Width and Height land at
                    // headerSize + 2, 6, 10 and 14 and the last step leaves offset at headerSize +
                    // 18.
                    acc.Write(offset++, (byte)mainformState.StartPosition);
                    acc.Write(offset++, (byte)mainformState.WindowState);
                    acc.Write(offset, mainformState.RestoreBounds.X);
                    acc.Write(offset += 4, mainformState.RestoreBounds.Y);
                    acc.Write(offset += 4, mainformState.RestoreBounds.Width);
                    acc.Write(offset += 4, mainformState.RestoreBounds.Height);
                    offset += 4;
                }

                // May contain padded area
                acc.Write(offset, userData.Length);
                offset += 4;
                acc.WriteArray(offset, userData, 0, userData.Length);
            }

            // The returned object keeps the mapping open until it is disposed.
            return new AppRemoteData()
            {
                _name = name,
                _mmf = mmf,
                _header = header,
                _mainformState = mainformState
            };
        }

        public static AppRemoteData Open(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("'name' could not be empty.");

            // Open requests read rights only, reads the header once into _header and, if the
            // header flags it, the form state from the 18 bytes that follow, in the order Create
            // wrote them.
            var mmf = MemoryMappedFile.OpenExisting(name, MemoryMappedFileRights.Read);
            if (mmf == null)
                return null;
            AppRemoteData result = new AppRemoteData();
            result._name = name;
            result._mmf = mmf;

            int headerSize = Marshal.SizeOf(typeof(Header));
            using (MemoryMappedViewAccessor acc = mmf.CreateViewAccessor(0, headerSize, MemoryMappedFileAccess.Read))
            {
                Header header;
                acc.Read(0, out header);
                result._header = header;
                if (header.hasFormState)
                {
                    int offset = 0;
                    using (MemoryMappedViewAccessor acc1 = mmf.CreateViewAccessor(headerSize, 18, MemoryMappedFileAccess.Read))
                    {
                        var formState = new AppRemoteFormState();
                        formState.StartPosition = (FormStartPosition)(acc1.ReadByte(offset++));
                        formState.WindowState = (FormWindowState)(acc1.ReadByte(offset++));
                        // Arguments are evaluated left to right, so the four reads take offsets 2,
                        // 6, 10 and 14 of the form-state view, in the order X, Y, Width, Height.
                        formState.RestoreBounds = new Rectangle(
                            acc1.ReadInt32(offset), acc1.ReadInt32(offset += 4),
                            acc1.ReadInt32(offset += 4), acc1.ReadInt32(offset += 4));
                        result._mainformState = formState;
                    }
                }
            }

            return result;
        }

        public static bool Exists(string name, out AppRemoteData appRemoteDate)
        {
            appRemoteDate = null;
            try
            {
                // The native OpenFileMapping probe comes first: an invalid handle together with
                // error 2 means no mapping has this name, so false is returned without going
                // through Open.
                var mmf = NativeMethods.OpenFileMapping(MemoryMappedFileRights.Read, false, name);
                var eno = Marshal.GetLastWin32Error();
                if (mmf.IsInvalid && eno == 2 /*2 = ERROR_FILE_NOT_FOUND*/)
                    return false;

                // Any other outcome goes through Open; a FileNotFoundException from it is
                // absorbed, leaving the out value null and the result false.
                appRemoteDate = AppRemoteData.Open(name);
            }
            catch (FileNotFoundException)
            {
                // Memory mapped file couldn't open. Maybe it wasn't created yet or 
                // process has no privilege.
            }
            return (appRemoteDate != null);
        }

        public void SetData(byte[] data)
        {
            if (_disposed)
                throw new ObjectDisposedException(this.GetType().FullName);

            if (_mmf != null)
            {
                using (MemoryMappedViewAccessor acc = _mmf.CreateViewAccessor())
                {
                    // Writes the same 4-byte length prefix Create wrote, then the bytes right
                    // after it, at the offset held in the header copy.
                    acc.Write(_header.dataOffset, data.Length);  // data length
                    acc.WriteArray(_header.dataOffset + 4, data, 0, data.Length);
                }
            }
        }

        public byte[] GetData()
        {
            if (_disposed)
                throw new ObjectDisposedException(this.GetType().FullName);

            if (_mmf != null)
            {
                uint length;

                // Read data length from data header.
                using (var acc = _mmf.CreateViewAccessor(_header.dataOffset, sizeof(uint), MemoryMappedFileAccess.Read))
                {
                    // The prefix is read back as unsigned; a length of 0 returns an empty array
                    // without creating a second view.
                    length = acc.ReadUInt32(0);
                }

                // Read data from data area.
                byte[] buf = new byte[length];
                if (length > 0)
                {
                    using (var acc = _mmf.CreateViewStream(_header.dataOffset + sizeof(uint), length, MemoryMappedFileAccess.Read))
                    {
                        acc.Read(buf, 0, (int)length);
                    }
                }
                return buf;
            }
            return new byte[0];
        }

        public void Close()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            // A second call finds _mmf already null and only sets the flag again.
            this._disposed = true;
            if (_mmf != null)
            {
                _mmf.Dispose();
                _mmf = null;
            }
        }

        /// <summary>
        /// Holds the main window's start position, window state and bounds for Create to serialize;
        /// Bounds and RestoreBounds read and write the same field.
        /// </summary>
        public sealed class AppRemoteFormState
        {
            private FormStartPosition startPosition;
            private FormWindowState windowState;
            private Rectangle bounds;

            public FormStartPosition StartPosition
            {
                get { return startPosition; }
                set { startPosition = value; }
            }

            public FormWindowState WindowState
            {
                get { return windowState; }
                set { windowState = value; }
            }

            public Rectangle Bounds
            {
                get { return bounds; }
                set { bounds = value; }
            }

            public Rectangle RestoreBounds
            {
                get { return bounds; }
                set { bounds = value; }
            }
        }
    }
}
