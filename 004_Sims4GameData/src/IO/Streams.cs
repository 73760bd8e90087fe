using System;
using System.IO;
using System.IO.Compression;

using Sims4.GameData;
using Sims4.GameData.Exceptions;

namespace Sims4.GameData.IO {
    public abstract class BaseWrapperStream : Stream {
        internal Stream m_WrappedStream;

        protected Stream WrappedStream => m_WrappedStream;

        public BaseWrapperStream(Stream wrappedStream) {
            m_WrappedStream = wrappedStream;
        }
    }

    /// <summary>
    /// Exposes the window [offset, offset + size] of a seekable parent stream as a stream of its
    /// own, with positions relative to offset. m_Position tracks the absolute position in the
    /// parent.
    /// </summary>
    public class RangeStream : BaseWrapperStream {
        const string error_base_nonSeekable = "Non seekable stream is not supported.";
        const string error_stream_tooSmall = "The partial stream is too small.";
        const string error_cant_setLength = "Cannot set length on partial stream.";

        long m_Offset;
        long m_Size;
        long m_Position;
        bool m_Writable;
        bool m_LeaveOpen;

        /// <summary>
        /// When implemented in a derived class, gets a value indicating whether 
        /// the current stream supports reading.
        /// </summary>
        /// <returns>
        /// true if the stream supports reading; otherwise, false.
        /// </returns>
        public override bool CanRead => m_WrappedStream.CanRead;

        /// <summary>
        /// When implemented in a derived class, gets a value indicating whether 
        /// the current stream supports seeking.
        /// </summary>
        /// <returns>
        /// true if the stream supports seeking; otherwise, false.
        /// </returns>
        public override bool CanSeek => m_WrappedStream.CanSeek;

        /// <summary>
        /// When implemented in a derived class, gets a value indicating whether 
        /// the current stream supports writing.
        /// </summary>
        /// <returns>
        /// true if the stream supports writing; otherwise, false.
        /// </returns>
        public override bool CanWrite => m_Writable && m_WrappedStream.CanWrite;

        /// <summary>
        /// When implemented in a derived class, gets the length in bytes of the stream.
        /// </summary>
        /// <returns>A long value representing the length of the stream in bytes.</returns>
        /// <exception cref="T:System.NotSupportedException">A class derived from 
        /// Stream does not support seeking.</exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called 
        /// after the stream was closed.</exception>
        public override long Length {
            get {
                long wrappedLen = m_WrappedStream.Length;
                return m_Size;
            }
        }
        /// <summary>
        /// When implemented in a derived class, gets or sets the position within the current stream.
        /// </summary>
        /// <returns>
        /// The current position within the stream.
        /// </returns>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs.</exception>
        /// <exception cref="T:System.NotSupportedException">The stream does not support seeking.</exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed.</exception>
        public override long Position {
            get {
                // Relative to the window start. With offset 100 and the parent at 130, this
                // returns 30.
                return m_WrappedStream.Position - m_Offset;
            }
            set {
                value += m_Offset;
                // Positions past the window end are clamped to the end. A window of offset 100 and
                // size 50 given a value of 70 lands at absolute 150.
                if (value > m_Offset + m_Size)
                    value = m_Offset + m_Size;
                m_WrappedStream.Position = value;
                m_Position = value;
            }
        }

        public override bool CanTimeout => m_WrappedStream.CanTimeout;

        public override int ReadTimeout {
            get {
                return m_WrappedStream.ReadTimeout;
            }
            set {
                m_WrappedStream.ReadTimeout = value;
            }
        }

        public override int WriteTimeout {
            get {
                return m_WrappedStream.WriteTimeout;
            }
            set {
                m_WrappedStream.WriteTimeout = value;
            }
        }

        public RangeStream(Stream parentStream, long offset, long size)
            : this(parentStream, offset, size, false, true) { }

        public RangeStream(Stream parentStream, long offset, long size, bool writable, bool leaveOpen)
            : base(parentStream) {
            if (parentStream == null) throw new ArgumentNullException(nameof(parentStream));
            m_Offset = offset;
            m_Size = size;
            m_Writable = writable;
            m_LeaveOpen = leaveOpen;
            // The parent is moved to the window start here, so the first read begins at offset.
            if (m_WrappedStream.CanSeek) {
                m_WrappedStream.Position = offset;
                m_Position = offset;
            } else {
                throw new NotSupportedException(error_base_nonSeekable);
            }
        }

        public override long Seek(long offset, SeekOrigin origin) {
            switch (origin) {
                case SeekOrigin.End:
                    // Clamped into the window, then made relative to the parent's end, which may
                    // lie past the window end.
                    if (offset > 0)
                        offset = 0;
                    if (offset < -m_Size)
                        offset = -m_Size;
                    offset += m_Offset + m_Size - m_WrappedStream.Length;
                    break;

                case SeekOrigin.Begin:
                    // Translated to an absolute parent position and clamped into the window. With
                    // offset 100 and size 50, Seek(70, Begin) lands at 150 and returns 50.
                    offset += m_Offset;
                    if (offset > m_Offset + m_Size)
                        offset = m_Offset + m_Size;
                    if (offset < m_Offset)
                        offset = m_Offset;
                    break;

                default: // SeekOrigin.Current
                    // The relative move is shortened so that m_Position plus offset stays inside
                    // the window. From absolute 140 in a window ending at 150, a move of +20
                    // becomes +10.
                    if (m_Position + offset > m_Offset + m_Size)
                        offset = (m_Offset + m_Size) - m_Position;
                    if (m_Position + offset < m_Offset)
                        offset = m_Offset - m_Position;
                    break;
            }
            m_Position = m_WrappedStream.Seek(offset, origin);
            return m_Position - m_Offset;
        }

        /// <summary>
        /// When overridden in a derived class, reads a sequence of bytes from the 
        /// current stream and advances the position within the stream by the number 
        /// of bytes read.
        /// </summary>
        /// <param name="buffer">An array of bytes. When this method returns, the 
        /// buffer contains the specified byte array with the values between offset 
        /// and (offset + count - 1) replaced by the bytes read from the current source.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to 
        /// begin storing the data read from the current stream.</param>
        /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
        /// <returns>
        /// The total number of bytes read into the buffer. This can be less than 
        /// the number of bytes requested if that many bytes are not currently 
        /// available, or zero (0) if the end of the stream has been reached.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">The sum of offset and count 
        /// is larger than the buffer length.</exception>
        /// <exception cref="T:System.ArgumentNullException">buffer is null.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">offset or count is negative.</exception>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs.</exception>
        /// <exception cref="T:System.NotSupportedException">The stream does not 
        /// support reading.</exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called 
        /// after the stream was closed.</exception>
        public override int Read(byte[] buffer, int offset, int count) {
            if (m_Position >= m_Offset + m_Size)
                return 0;
            // The read is trimmed at the window end. From absolute 140 with the end at 150, a
            // request for 32 bytes reads 10.
            if (m_Position + count > m_Offset + m_Size)
                count = (int)((m_Offset + m_Size) - m_Position);
            // Another window on the same parent may have moved it since the last read.
            m_WrappedStream.Position = m_Position;
            int readed = m_WrappedStream.Read(buffer, offset, count);
            m_Position += readed;
            return readed;
        }

        /// <summary>
        /// When overridden in a derived class, writes a sequence of bytes to the 
        /// current stream and advances the current position within this stream by 
        /// the number of bytes written.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies count bytes from 
        /// buffer to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin 
        /// copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        /// <exception cref="T:System.ArgumentException">The sum of offset and count is 
        /// greater than the buffer length.</exception>
        /// <exception cref="T:System.ArgumentNullException">buffer is null.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">offset or count 
        /// is negative.</exception>
        /// <exception cref="T:System.IO.IOException">An I/O error occurred, such as 
        /// the specified file cannot be found.</exception>
        /// <exception cref="T:System.NotSupportedException">The stream does not 
        /// support writing.</exception>
        /// <exception cref="T:System.ObjectDisposedException">Write(Byte[], Int32, Int32) 
        /// was called after the stream was closed.</exception>
        public override void Write(byte[] buffer, int offset, int count) {
            if (!m_Writable)
                throw new NotSupportedException("Stream is readonly.");
            // Unlike reads, a write that would cross the window end is refused whole instead of
            // being trimmed.
            if (m_Position + count > m_Offset + m_Size)
                throw new NotSupportedException(error_stream_tooSmall);
            m_WrappedStream.Write(buffer, offset, count);
            m_Position += count;
        }

        /// <summary>
        /// Begins an asynchronous read operation. (Consider using ReadAsync(Byte[], Int32, Int32) instead.)
        /// </summary>
        /// <param name="buffer">The buffer to read the data into.</param>
        /// <param name="offset">The byte offset in buffer at which to begin writing data read from the stream.</param>
        /// <param name="count">The maximum number of bytes to read.</param>
        /// <param name="callback">An optional asynchronous callback, to be called when the read is complete.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous read request from other requests.</param>
        /// <returns>
        /// An IAsyncResult that represents the asynchronous read, which could still be pending.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">The sum of offset and count is larger than the buffer length.</exception>
        /// <exception cref="T:System.ArgumentNullException">buffer is null.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">offset or count is negative.</exception>
        /// <exception cref="T:System.InvalidOperationException">An asynchronous read was attempted past the end of the file.</exception>
        /// <exception cref="T:System.NotSupportedException">The current Stream implementation does not support the read operation.</exception>
        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state) {
            if (m_Position >= m_Offset + m_Size)
                count = 0;
            else if (m_Position + count > m_Offset + m_Size)
                count = (int)((m_Offset + m_Size) - m_Position);
            return m_WrappedStream.BeginRead(buffer, offset, count, callback, state);
        }

        /// <summary>
        /// Waits for the pending asynchronous read to complete. (Consider using 
        /// ReadAsync(Byte[], Int32, Int32) instead.)
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
        /// <returns>
        /// The number of bytes read from the stream, between zero (0) and the number of bytes you requested. Streams return zero (0) only at the end of the stream, otherwise, they should block until at least one byte is available.
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">asyncResult is null.</exception>
        /// <exception cref="T:System.ArgumentException">A handle is not correct.</exception>
        /// <exception cref="T:System.IO.IOException">The read operation failed.</exception>
        public override int EndRead(IAsyncResult asyncResult) {
            int readed = m_WrappedStream.EndRead(asyncResult);
            m_Position += readed;
            return readed;
        }

        /// <summary>
        /// Begins an asynchronous write to a stream.
        /// </summary>
        /// <param name="buffer">The buffer to write data from.</param>
        /// <param name="offset">The byte offset in buffer from which to begin writing.</param>
        /// <param name="count">The maximum number of bytes to write.</param>
        /// <param name="callback">An optional asynchronous callback, to be called when the write is complete.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous write request from other requests.</param>
        /// <returns>
        /// An IAsyncResult that represents the asynchronous write, which could still be pending.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">The sum of offset and count is greater than the buffer length.</exception>
        /// <exception cref="T:System.ArgumentNullException">buffer is null.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">offset or count is negative.</exception>
        /// <exception cref="T:System.NotSupportedException">The current Stream implementation does not support the write operation.</exception>
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state) {
            if (!m_Writable)
                throw new NotSupportedException("Stream is readonly.");
            if (m_Position + count > m_Offset + m_Size)
                throw new NotSupportedException(error_stream_tooSmall);
            return m_WrappedStream.BeginWrite(buffer, offset, count, callback, state);
        }

        /// <summary>
        /// Ends an asynchronous write operation. (Consider using WriteAsync(Byte[], Int32, Int32) instead.)
        /// </summary>
        /// <param name="asyncResult">A reference to the outstanding asynchronous I/O request.</param>
        /// <exception cref="T:System.ArgumentNullException">asyncResult is null.</exception>
        /// <exception cref="T:System.ArgumentException">A handle is not correct.</exception>
        /// <exception cref="T:System.IO.IOException">The write operation failed.</exception>
        public override void EndWrite(IAsyncResult asyncResult) {
            m_WrappedStream.EndWrite(asyncResult);
            // Re-read from the parent, because the number of bytes written is not returned by
            // EndWrite.
            m_Position = m_WrappedStream.Position;
        }

        /// <summary>
        /// When overridden in a derived class, clears all buffers for this stream 
        /// and causes any buffered data to be written to the underlying device.
        /// </summary>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs.</exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called 
        /// after the stream was closed.</exception>
        public override void Flush() {
            if (!m_Writable)
                throw new NotSupportedException("Stream is readonly.");
            m_WrappedStream.Flush();
        }

        /// <summary>
        /// When overridden in a derived class, sets the length of the current stream.
        /// </summary>
        /// <param name="value">The desired length of the current stream in bytes.</param>
        /// <exception cref="T:System.NotSupportedException">The stream does not have 
        /// an implementation of SetLength.</exception>
        public override void SetLength(long value) {
            throw new NotSupportedException(error_cant_setLength);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the 
        /// <see cref="T:System.IO.Stream" /> and optionally releases the managed 
        /// resources. Also closes the wrapped stream unless it is left open.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged 
        /// resources; false to release only unmanaged resources.</param>
        protected sealed override void Dispose(bool disposing) {
            try {
                // The wrapped stream is closed only when the stream was not left open. The
                // reference is dropped either way.
                if (disposing && !m_LeaveOpen) {
                    m_WrappedStream.Close();
                }
            } finally {
                base.Dispose(disposing);
                m_WrappedStream = null;
            }
        }
    }

    #region New Code

    /// <summary>
    /// Turns index entries into streams, one slot per entry and in the same order. Deleted or empty
    /// entries give null, and zero-size entries give an empty MemoryStream.
    /// </summary>
    internal class ResourceExtractor {

        public Stream OpenResource(Stream packageStream, Package.IndexEntry indexEntry) {
            return OpenResources(packageStream, new[] { indexEntry }, false)[0];
        }

        public Stream OpenResource(Stream packageStream, Package.IndexEntry indexEntry, bool rawData) {
            return OpenResources(packageStream, new[] { indexEntry }, rawData)[0];
        }

        public Stream[] OpenResources(Stream packageStream, params Package.IndexEntry[] indexEntries) {
            return OpenResources(packageStream, indexEntries, false);
        }

        public Stream[] OpenResources(Stream packageStream, Package.IndexEntry[] indexEntries, bool rawData) {
            if (indexEntries != null && indexEntries.Length > 0) {
                Stream[] streams = new Stream[indexEntries.Length];
                for (int i = 0; i < indexEntries.Length; i++) {
                    var t = indexEntries[i].mnCompressionType;
                    if (t == Package.CompressionType.DeletedRecord || indexEntries[i].IsEmpty) {
                        streams[i] = null;
                    } else if (indexEntries[i].mnSize == 0) {
                        streams[i] = new MemoryStream();
                    } else {
                        // Uses a live window onto the package, so this result depends on the
                        // package stream staying open. DeflateStream reads raw deflate
                        // data, so a ZLIB window starts after the 2-byte zlib header, as in
                        // ExtractResources.
                        long header = t == Package.CompressionType.ZLIB ? 2 : 0;
                        var baseStream = new RangeStream(packageStream, indexEntries[i].mnPosition + header, indexEntries[i].mnSize - header);
                        switch (t) {
                            case Package.CompressionType.ZLIB:
                                // leaveOpen is true so that disposing the deflate stream does not
                                // close the shared window and package.
                                streams[i] = new DeflateStream(baseStream, CompressionMode.Decompress, true);
                                break;

                            case Package.CompressionType.InternalCompression:
                                throw new NotSupportedException();

                            default:
                                streams[i] = baseStream;
                                break;
                        }
                    }
                }
                return streams;
            }
            return new Stream[0];
        }

        public Stream ExtractResource(Stream packageStream, Package.IndexEntry indexEntry) {
            return ExtractResources(packageStream, new[] { indexEntry }, false)[0];
        }

        public Stream ExtractResource(Stream packageStream, Package.IndexEntry indexEntry, bool rawData) {
            return ExtractResources(packageStream, new[] { indexEntry }, rawData)[0];
        }

        public Stream[] ExtractResources(Stream packageStream, params Package.IndexEntry[] indexEntries) {
            return ExtractResources(packageStream, indexEntries, false);
        }

        public Stream[] ExtractResources(Stream packageStream, Package.IndexEntry[] indexEntries, bool rawData) {
            if (packageStream == null) throw new ArgumentNullException(nameof(packageStream));
            if (indexEntries != null && indexEntries.Length > 0) {
                Stream[] streams = new Stream[indexEntries.Length];
                for (int i = 0; i < indexEntries.Length; i++) {
                    var t = indexEntries[i].mnCompressionType;
                    if (t == Package.CompressionType.DeletedRecord || indexEntries[i].IsEmpty) {
                        streams[i] = null;
                    } else if (indexEntries[i].mnSize == 0) {
                        streams[i] = new MemoryStream();
                    } else {
                        try {
                            // Checked before seeking, so an entry pointing past the end of the
                            // package never reads into a short buffer.
                            if (!FitsInStream(packageStream, (long)indexEntries[i].mnPosition, (long)indexEntries[i].mnSize))
                                throw new InvalidDataException("Data length is shorter than expected.");
                            packageStream.Seek(indexEntries[i].mnPosition, SeekOrigin.Begin);
                            // Type 0 or rawData copies the stored bytes unchanged.
                            if ((ushort)t > 0 && !rawData) {
                                byte[] rBuffer;
                                switch (t) {
                                    case Package.CompressionType.ZLIB:
                                        rBuffer = new byte[2];
                                        // A zlib stream starts with two header bytes: 120 marks
                                        // deflate with a 32K window, and the second byte holds the
                                        // check and level bits for the four accepted levels.
                                        // Reading them here also skips them, because DeflateStream
                                        // expects raw deflate data.
                                        if (packageStream.Read(rBuffer, 0, 2) == 2 && rBuffer[0] == 120) {
                                            if (rBuffer[1] != 1 && rBuffer[1] != 218 && rBuffer[1] != 156 && rBuffer[1] != 94)
                                                throw new InvalidDataException("Unknown ZLIB Compression Type");

                                            // Deflate cannot expand data by more than about 1032
                                            // to 1. A larger declared size means a broken entry,
                                            // and it must not set the size of the buffer allocated
                                            // next.
                                            if ((long)indexEntries[i].mnSizeDecompressed > (long)indexEntries[i].mnSize * 1032)
                                                throw new InvalidDataException("Decompressed size exceeds ZLIB limits");

                                            rBuffer = new byte[indexEntries[i].mnSizeDecompressed];
                                            // A fixed, non-expandable buffer of the declared size.
                                            // Output longer than that fails instead of growing it.
                                            // publiclyVisible allows GetBuffer on the result.
                                            MemoryStream rStream = new MemoryStream(rBuffer, 0, rBuffer.Length, true, true);
                                            // leaveOpen keeps the package stream usable for the
                                            // next entries.
                                            using (DeflateStream tStream = new DeflateStream(packageStream, CompressionMode.Decompress, true)) {
                                                tStream.CopyTo(rStream);
                                            }
                                            // Rewound so the caller reads the data from the start.
                                            rStream.Position = 0;
                                            streams[i] = rStream;
                                        } else
                                            throw new InvalidDataException("Invalid ZLIB signature");
                                        break;

                                    case Package.CompressionType.InternalCompression:
                                        rBuffer = new byte[indexEntries[i].mnSize];
                                        if (packageStream.Read(rBuffer, 0, rBuffer.Length) != rBuffer.Length)
                                            throw new InvalidDataException("Data length is shorter than expected.");
                                        // The whole stored block is passed along with its first
                                        // byte.
                                        rBuffer = Package.OldDecompress(ref rBuffer, rBuffer[0]);
                                        streams[i] = new MemoryStream(rBuffer, 0, rBuffer.Length, true, true);
                                        break;

                                    default:
                                        // Unknown compression types are reported on the console
                                        // and returned as the stored bytes.
                                        Console.WriteLine("Warning!  CompressionType 0x{0:x8} ({1}) not supported! Returns RawData.",
                                                          (ushort)indexEntries[i].mnCompressionType, indexEntries[i].mnCompressionType);
                                        rBuffer = new byte[indexEntries[i].mnSize];
                                        packageStream.Read(rBuffer, 0, rBuffer.Length);
                                        streams[i] = new MemoryStream(rBuffer, 0, rBuffer.Length, true, true);
                                        break;
                                }
                            } else {
                                var rBuffer = new byte[indexEntries[i].mnSize];
                                packageStream.Read(rBuffer, 0, rBuffer.Length);
                                streams[i] = new MemoryStream(rBuffer, 0, rBuffer.Length, true, true);
                            }
                        } catch {
                            throw;

                        }
                    }
                }
                return streams;
            }
            return new Stream[0];
        }

        /// <summary>
        /// Written as size &lt;= length minus position rather than position plus size, so large
        /// values cannot overflow the sum.
        /// </summary>
        private static bool FitsInStream(Stream stream, long position, long size) {
            return position >= 0 && size >= 0 && position <= stream.Length && size <= stream.Length - position;
        }
    }

    #endregion
}
