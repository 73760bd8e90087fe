/*
 * Round-trips one fixed 16x8 bitmap through the ImageEncoders writers and back through the DDS,
 * RLE, JPEG-with-alpha and tray-image readers, checking format names, sizes, level counts and
 * sampled pixels. Pattern builds the bitmap, and Encode writes it into a new MemoryStream rewound
 * to its start, so each loader call gets fresh bytes. The samples take one point per band: (1,1)
 * is transparent, (5,1) is red and (12,6) is the blue band. The ATI2 test writes a temporary
 * package holding two same-size textures and reads the viewed one back through DDSLoader.
 */
using System;
using System.Drawing;
using System.IO;
using GameStandIn;
using Sims4.GameData;
using Sims4.GameData.IO;
using Sims4.GameData.Resources;
using Sims4.UserData;
using Xunit;

namespace ImageViewer.Tests.Decoders
{
    public class DecoderTests
    {
        /// <summary>16x8: a transparent, an opaque red and a half-transparent blue band (4, 4, 8 px).</summary>
        private static Bitmap Pattern()
        {
            // The bands cover x 0–3, 4–7 and 8–15 on all 8 rows, so a pixel with x < 4 has alpha
            // 0, x 4–7 is opaque red and x from 8 up is blue at alpha 128.
            var bitmap = new Bitmap(16, 8);
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 16; x++)
                    bitmap.SetPixel(x, y, x < 4 ? Color.FromArgb(0, 0, 0, 0) : x < 8 ? Color.FromArgb(255, 255, 0, 0) : Color.FromArgb(128, 0, 0, 255));
            return bitmap;
        }

        private static MemoryStream Encode(Action<Stream, Bitmap> write)
        {
            var stream = new MemoryStream();
            // The pattern bitmap is disposed as soon as write returns, so the stream is the only
            // thing the caller keeps.
            using (Bitmap pattern = Pattern())
                write(stream, pattern);
            // Rewinding puts the position back on the first encoded byte, because callers hand the
            // stream straight to a loader.
            stream.Position = 0;
            return stream;
        }

        [Theory]
        [InlineData("DXT1")]
        [InlineData("DXT5")]
        [InlineData(null)]
        public void DdsDecodesEachFormatWithItsMipLevels(string fourCC)
        {
            DDSFile dds = DDSFile.LoadFrom(Encode((s, b) => ImageEncoders.WriteDds(s, b, fourCC, 3)));
            Assert.Equal(fourCC ?? "\0\0\0\0", dds.Format);
            Assert.Equal(new Size(16, 8), dds.Size);
            Assert.Equal(3, dds.ImageCount);
            var image = (Bitmap)dds.GetImage();
            Color red = image.GetPixel(5, 1), blue = image.GetPixel(12, 6);
            // Only single channels are compared because DXT1 and DXT5 are lossy block formats, and
            // only the pure red and blue channels are expected to come back exact.
            Assert.Equal(255, red.R);
            Assert.Equal(0, blue.R);
            Assert.Equal(255, blue.B);
            // DXT1 holds at most one bit of alpha, so it cannot keep the 128 band, and the three
            // alpha values are checked only for DXT5 and the null format.
            if (fourCC == "DXT5" || fourCC == null)
                Assert.Equal(new[] { 0, 255, 128 }, new int[] { image.GetPixel(1, 1).A, red.A, blue.A });
            // The three levels are 16x8, 8x4 and 4x2. With true, a request of 8x4 returns level 1
            // exactly, and 100x100, which is larger than every level, returns level 0. With false,
            // a request of 5x5 returns 4x2, because both larger levels are wider than 5.
            Assert.Equal(new Size(8, 4), dds.GetImage(new Size(8, 4), true).Size);
            Assert.Equal(new Size(16, 8), dds.GetImage(new Size(100, 100), true).Size);
            Assert.Equal(new Size(4, 2), dds.GetImage(new Size(5, 5), false).Size);
        }

        [Fact]
        public void DdsHeaderOnlyReadsTruncatedTextureButFullLoadAndUnknownFormatThrow()
        {
            byte[] full = Encode((s, b) => ImageEncoders.WriteDds(s, b, "DXT5", 3)).ToArray();
            // Dropping the last byte leaves the header and the level table in place. A header-only
            // load still reports the size and the count, while a full load of the same bytes must
            // run out of data.
            var truncated = new MemoryStream(full, 0, full.Length - 1);
            DDSFile header = DDSFile.LoadFrom(truncated, true, 0);
            Assert.Equal(new Size(16, 8), header.Size);
            Assert.Equal(3, header.ImageCount);
            truncated.Position = 0;
            Assert.Throws<EndOfStreamException>(() => DDSFile.LoadFrom(truncated));
            // 100 bytes is less than the 4-byte DDS magic plus its 124-byte header, so even the
            // header-only read fails.
            Assert.Throws<EndOfStreamException>(() => DDSFile.LoadFrom(new MemoryStream(full, 0, 100), true, 0));
            // Offset 84 is the FourCC field: the 4-byte magic, then offset 80 of the header.
            // Writing a code there that no reader knows must make the load throw.
            Buffer.BlockCopy(new byte[] { 88, 88, 88, 88 }, 0, full, 84, 4);
            Assert.ThrowsAny<Exception>(() => DDSFile.LoadFrom(new MemoryStream(full)));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RleDecodesTransparentOpaqueAndFullBlocks(bool specular)
        {
            // The file is written with two levels, and specular selects the RLES format instead of
            // RLE2.
            RLETexture texture = RLETexture.LoadFrom(Encode((s, b) => ImageEncoders.WriteRle(s, b, 2, specular)));
            Assert.Equal(specular ? "RLES" : "RLE2", texture.Format);
            Assert.Equal(2, texture.ImageCount);
            var image = (Bitmap)texture.GetImage();
            Assert.Equal(new Size(16, 8), image.Size);
            // Unlike DXT, the RLE round trip is expected to return every band exactly, including
            // the 128 alpha.
            Assert.Equal(Color.FromArgb(0, 0, 0, 0), image.GetPixel(1, 1));
            Assert.Equal(Color.FromArgb(255, 255, 0, 0), image.GetPixel(5, 1));
            Assert.Equal(Color.FromArgb(128, 0, 0, 255), image.GetPixel(12, 6));
            // A request of 6x4 returns the 8x4 level, so the level chosen can be wider than the
            // request.
            Assert.Equal(new Size(8, 4), texture.GetImage(new Size(6, 4)).Size);
        }

        [Fact]
        public void RleHeaderOnlyReadsSizeButTruncatedOrForeignDataThrows()
        {
            byte[] full = Encode((s, b) => ImageEncoders.WriteRle(s, b, 2)).ToArray();
            // Cutting 4 bytes still lets the header-only load read the size and count, but a full
            // Parse of the same bytes must fail.
            var truncated = new MemoryStream(full, 0, full.Length - 4);
            RLETexture header = RLETexture.LoadFrom(truncated, true, 0);
            Assert.Equal(new Size(16, 8), header.Size);
            Assert.Equal(2, header.ImageCount);
            truncated.Position = 0;
            Assert.ThrowsAny<Exception>(() => new RLETexture().Parse(truncated));
            // Changing byte 7 makes even the header-only load reject the data with
            // InvalidDataException.
            full[7] = (byte)'X';
            Assert.Throws<InvalidDataException>(() => RLETexture.LoadFrom(new MemoryStream(full), true, 0));
        }

        [Fact]
        public void Ati2WithASameSizeMaskKeepsTheViewedTextureAsTheImage()
        {
            string path = Path.Combine(Path.GetTempPath(), "ati-" + Guid.NewGuid().ToString("N") + ".package");
            using (var fs = File.Create(path))
            using (var writer = new PackageWriter(fs, 2, CompressionLib.None))
            {
                writer.BeginWrite();
                // Both textures are 4x4 with type 0x00B2D882 and instance 7, and they differ only
                // in group: group 0 is the texture that is looked up, and group 1 is the same-size
                // mask.
                foreach (uint group in new uint[] { 0, 1 })
                    using (var part = new Bitmap(4, 4))
                    using (var dds = new MemoryStream())
                    {
                        Graphics.FromImage(part).Clear(group == 0 ? Color.FromArgb(200, 255, 0) : Color.FromArgb(128, 128, 0));
                        ImageEncoders.WriteDds(dds, part, "ATI2");
                        StandInGame.WriteEntry(writer, 0x00B2D882, group, 7, dds.ToArray(), false);
                    }
                writer.EndWrite();
            }
            var store = new LibraryStore { Package = Package.Open(path) };
            var entry = store.Package.Find(0x00B2D882, 0, 7).Value;
            // The store passed in gives the loader the package that holds both groups, and the
            // entry is passed by ref.
            new DDSLoader(store).LoadDDSImage(ref entry, store.Package.OpenResource(entry), out Image restored);
            // The expected opaque grey of 200 matches the first channel of group 0's colour and
            // not the 128 of group 1. This shows that the viewed texture stays the image.
            Assert.Equal(Color.FromArgb(200, 200, 200), ((Bitmap)restored).GetPixel(1, 1));
        }

        [Fact]
        public void JpegAndTrayImageGetTheirAlphaMask()
        {
            // A JPEG with an alpha mask, read with -1L, and a tray image must both give back the
            // pattern's alpha of 0, 255 and 128. Colours are checked only loosely, as "above 200",
            // because JPEG is lossy.
            foreach (Image image in new[] { Utility.LoadImageWithAlpha(Encode(ImageEncoders.WriteJpegWithAlpha), -1L), Utility.LoadImageWithAlpha(Encode(ImageEncoders.WriteTrayImage)) })
            {
                var bitmap = (Bitmap)image;
                Assert.Equal(new Size(16, 8), bitmap.Size);
                Assert.Equal(new[] { 0, 255, 128 }, new int[] { bitmap.GetPixel(1, 1).A, bitmap.GetPixel(5, 1).A, bitmap.GetPixel(12, 6).A });
                Assert.True(bitmap.GetPixel(5, 1).R > 200 && bitmap.GetPixel(12, 6).B > 200);
            }
        }

        [Fact]
        public void TrayImageOpensToHeaderAndJpegWhileAPlainJpegIsRefused()
        {
            using (Stream content = TrayImageUtility.OpenStream(Encode(ImageEncoders.WriteTrayImage)))
            {
                // The first 24 bytes of the opened stream are skipped as the header, and the bytes
                // after them must be FF D8, the JPEG start-of-image marker.
                content.Read(new byte[24], 0, 24);
                Assert.Equal(new[] { 0xFF, 0xD8 }, new[] { content.ReadByte(), content.ReadByte() });
            }
            // A plain JPEG lacks that header, so OpenStream refuses it.
            Assert.Throws<InvalidDataException>(() => TrayImageUtility.OpenStream(Encode(ImageEncoders.WriteJpegWithAlpha)));
        }
    }
}
