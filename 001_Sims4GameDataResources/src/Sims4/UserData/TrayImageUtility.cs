using System.IO;
using System.IO.Compression;

namespace Sims4.UserData
{
    /// <summary>
    /// Tray images: a zlib stream holding a 24-byte header (version, thumbnail length, 16 reserved
    /// bytes) followed by the thumbnail, a JPEG with its ALFA mask.
    /// </summary>
    public static class TrayImageUtility
    {
        /// <summary>Returns the unpacked content of a tray image, at the start of its header.</summary>
        public static Stream OpenStream(Stream stream)
        {
            int cmf = stream.ReadByte(), flg = stream.ReadByte();
            if ((cmf & 0x0F) != 8 || flg < 0 || (cmf << 8 | flg) % 31 != 0)
                throw new InvalidDataException("Not a tray image.");
            var content = new MemoryStream();
            using (var deflate = new DeflateStream(stream, CompressionMode.Decompress, true))
                deflate.CopyTo(content);
            content.Position = 0;
            return content;
        }
    }
}
