using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SeldaZa.Drawing
{
    /// <summary>
    /// Reads the directory of an .ico or .cur file: its type and, for each image, the size, the
    /// hot spot of a cursor and the image data. ToCursor makes a cursor of the image that best
    /// fits the system cursor size.
    /// </summary>
    public class WindowsIcon
    {
        #region Fields

        private struct Entry
        {
            public int Width;
            public int Height;
            public byte ColorCount;
            /// <summary>
            /// The hot spot of a cursor; an icon stores its planes and bit count here.
            /// </summary>
            public ushort HotspotX;
            public ushort HotspotY;
            public byte[] Data;
        }

        private IconType type;
        private Entry[] entries;

        #endregion

        #region Constructor

        /// <summary>
        /// Reads from the stream's position. Data that is no icon or cursor throws
        /// InvalidDataException and leaves a seekable stream where it was.
        /// </summary>
        public WindowsIcon(Stream stream)
        {
            long start = stream.CanSeek ? stream.Position : 0;
            try
            {
                Read(stream);
            }
            catch (Exception ex) when (ex is InvalidDataException || ex is EndOfStreamException)
            {
                if (stream.CanSeek)
                {
                    stream.Position = start;
                }
                throw new InvalidDataException("The data is no icon or cursor.", ex);
            }
        }

        public WindowsIcon(string filename)
        {
            using (Stream stream = File.OpenRead(filename))
            {
                Read(stream);
            }
        }

        #endregion

        #region Methods

        private void Read(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            var reader = new BinaryReader(data);
            data.Position = 0;
            // ICONDIR: reserved (0), type (1 icon, 2 cursor), image count.
            ushort reserved = reader.ReadUInt16();
            type = (IconType)reader.ReadUInt16();
            int count = reader.ReadUInt16();
            if (reserved != 0 || (type != IconType.Icon && type != IconType.Cursor) || count == 0)
            {
                throw new InvalidDataException();
            }
            entries = new Entry[count];
            for (int i = 0; i < count; i++)
            {
                // ICONDIRENTRY (16 bytes); a width or height of 0 means 256.
                data.Position = 6 + i * 16;
                Entry entry = new Entry();
                entry.Width = reader.ReadByte();
                entry.Height = reader.ReadByte();
                entry.ColorCount = reader.ReadByte();
                reader.ReadByte();
                entry.HotspotX = reader.ReadUInt16();
                entry.HotspotY = reader.ReadUInt16();
                uint size = reader.ReadUInt32();
                uint offset = reader.ReadUInt32();
                if (entry.Width == 0) entry.Width = 256;
                if (entry.Height == 0) entry.Height = 256;
                if (offset < 6 + count * 16 || (long)offset + size > data.Length)
                {
                    throw new InvalidDataException();
                }
                entry.Data = new byte[size];
                Array.Copy(data.GetBuffer(), offset, entry.Data, 0, size);
                entries[i] = entry;
            }
        }

        /// <summary>
        /// Makes a cursor of the image with the system cursor size, or else of the largest one. The
        /// hot spot of an icon is its center.
        /// </summary>
        public Cursor ToCursor()
        {
            Size cursorSize = SystemInformation.CursorSize;
            Entry best = entries[0];
            foreach (Entry entry in entries)
            {
                bool bestFits = best.Width == cursorSize.Width && best.Height == cursorSize.Height;
                bool fits = entry.Width == cursorSize.Width && entry.Height == cursorSize.Height;
                if ((fits && !bestFits) || (fits == bestFits && entry.Width * entry.Height > best.Width * best.Height))
                {
                    best = entry;
                }
            }
            ushort hotspotX = type == IconType.Cursor ? best.HotspotX : (ushort)(best.Width / 2);
            ushort hotspotY = type == IconType.Cursor ? best.HotspotY : (ushort)(best.Height / 2);

            // A cursor file holding only that image, for the Cursor class to load.
            var file = new MemoryStream();
            var writer = new BinaryWriter(file);
            writer.Write((ushort)0);
            writer.Write((ushort)IconType.Cursor);
            writer.Write((ushort)1);
            writer.Write((byte)(best.Width & 0xff));
            writer.Write((byte)(best.Height & 0xff));
            writer.Write(best.ColorCount);
            writer.Write((byte)0);
            writer.Write(hotspotX);
            writer.Write(hotspotY);
            writer.Write(best.Data.Length);
            writer.Write(6 + 16);
            writer.Write(best.Data);
            writer.Flush();
            file.Position = 0;
            return new Cursor(file);
        }

        #endregion
    }
}
