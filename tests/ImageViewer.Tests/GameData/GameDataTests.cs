/*
 * Tests the package layer. A package written with PackageWriter, holding an entry stored raw, a
 * ZLIB entry and a deleted entry, is opened, searched and read through Package,
 * PackageStreamReader and ResourceFinder3. Further tests cover StringTable parsing, the pack name
 * and release-order helpers, RangeStream seeking and the rejection of data that is not a package.
 * WritePackage and Read serve the first two tests, and each test writes into its own GUID-named
 * temp folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GameStandIn;
using Sims4.Common;
using Sims4.Common.Enums;
using Sims4.GameData;
using Sims4.GameData.Exceptions;
using Sims4.GameData.IO;
using Sims4.GameData.PackageHelper;
using Sims4.GameData.Resources;
using Sims4.GameSetup;
using Xunit;

namespace ImageViewer.Tests.GameData
{
    public class GameDataTests
    {
        const uint Type = 0x00B2D882, Group = 0x80000000;
        static readonly byte[] Small = { 1, 2, 3 };
        /// <summary>
        /// Both entries are written with the same flag, yet the asserts expect the 3 bytes to be
        /// stored uncompressed and the 1000 identical bytes as ZLIB.
        /// </summary>
        static readonly byte[] Big = Encoding.ASCII.GetBytes(new string('a', 1000));

        /// <summary>
        /// Writes a package with a raw, a compressed and a deleted entry.
        /// </summary>
        static string WritePackage(string folder)
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "ClientFullBuild0.package");
            using (var fs = File.Create(path))
            using (var writer = new PackageWriter(fs, 3, CompressionLib.None))
            {
                writer.BeginWrite();
                StandInGame.WriteEntry(writer, Type, Group, 0x1122334455667788, Small, true);
                StandInGame.WriteEntry(writer, Type, Group, 2, Big, true);
                // The deleted record carries no data.
                writer.WriteEntryRaw(new Package.IndexEntry { mType = Type, mGroup = Group, mInstance = 3, mnCompressionType = Package.CompressionType.DeletedRecord }, null);
                writer.EndWrite();
            }
            return path;
        }

        static byte[] Read(Stream s)
        {
            // Read disposes the stream it is given, so each opened resource can be read only once.
            using (s)
            using (var ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        static string TempFolder() => Path.Combine(Path.GetTempPath(), "gd-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void WrittenPackage_IsFoundAndRead()
        {
            var path = WritePackage(TempFolder());
            using (var package = Package.Open(path))
            {
                // Deleted entries are left out unless includeDeleted is set: a type search finds
                // two entries, and a group search that includes deleted entries finds three. Null
                // parts act as wildcards.
                Assert.Equal(2, package.FindAll(Type, null, null).Count());
                Assert.Equal(3, package.FindAll(null, Group, null, includeDeleted: true).Count());
                var raw = package.Find(Type, Group, 0x1122334455667788).Value;
                var zlib = package.Find(null, null, 2).Value;
                Assert.Equal(Package.CompressionType.Uncompressed, raw.mnCompressionType);
                Assert.Equal(Package.CompressionType.ZLIB, zlib.mnCompressionType);
                Assert.Equal(Small, Read(package.OpenResource(raw)));
                Assert.Equal(Big, Read(package.OpenResource(zlib)));
                Assert.Null(package.Find(Type, Group, 3));
                // A deleted entry can still be found with includeDeleted, but opening it returns
                // null.
                Assert.Null(package.OpenResource(package.Find(Type, Group, 3, includeDeleted: true).Value));
                Assert.Equal(Big, Read(package.GetResource(zlib, 0)));
            }
            using (var reader = new PackageStreamReader(path))
            {
                var entries = Package.Open(path).Entries;
                // OpenResources returns the streams in the order of the entries passed, so [0] is
                // the small entry.
                Assert.Equal(Small, Read(reader.OpenResources(entries[0], entries[1])[0]));
                Assert.Equal(Big, Read(reader.OpenResource(entries[1])));
                var bad = entries[1];
                // Pointing the ZLIB entry at the raw entry's data position makes both static
                // extractors throw InvalidDataException.
                bad.mnPosition = entries[0].mnPosition;
                Assert.Throws<InvalidDataException>(() => PackageStreamReader.ExtractResource(path, bad));
                Assert.Throws<InvalidDataException>(() => Package.ExtractResource(path, bad));
            }
            // The window covers bytes 2 to 6 (offset 2, length 5). Seeking −1 from its end gives
            // position 4, and the byte read there is 2 + 4 = 6.
            var window = new RangeStream(new MemoryStream(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }), 2, 5);
            Assert.Equal(4, window.Seek(-1, SeekOrigin.End));
            Assert.Equal(6, window.ReadByte());
        }

        [Fact]
        public void Finder_FindsResourcesUnderTheInstallFolder()
        {
            var root = TempFolder();
            WritePackage(Path.Combine(root, "Data", "Client"));
            // The rootDir override makes GetPackageFiles find the package written under
            // Data/Client.
            GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.rootDir, root);
            try
            {
                var files = ResourceFinder3.GetPackageFiles(GameDirectories.Common).ToArray();
                var finder = new ResourceFinder3();
                Assert.Equal(2, finder.FindAll(files, Type, null, null).Count());
                var found = finder.Find(files, new Sims4.GameData.PackageHelper.ResourceKey(Type, Group, 2)).Single();
                Assert.Equal(files[0], found.Source.Path);
                Assert.Equal(Big, Read(found.GetResource()));
                Assert.Equal(Big, Read(finder.FindWithMask(files, new Sims4.GameData.PackageHelper.ResourceKey(Type, Group, 2), new Sims4.GameData.PackageHelper.ResourceKey(1, 0, 1)).GetResource()));
                Assert.Empty(finder.Find(files, new Sims4.GameData.PackageHelper.ResourceKey(Type, Group, 3)));
            }
            finally
            {
                GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.InstallDir, null);
            }
        }

        [Fact]
        public void StringTable_ReadsEntries()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // é takes two bytes in UTF-8, so the length written for "Héllo" is 6, not 5.
            var text = Encoding.UTF8.GetBytes("Héllo");
            // The table is written as the magic text, version byte 5, a short, the entry count 2,
            // six zero bytes and a total length. Each entry follows as a uint key, a flag byte, a
            // ushort length and the bytes.
            w.Write(Encoding.ASCII.GetBytes("STBL"));
            w.Write((byte)5);
            w.Write((short)0);
            w.Write(2);
            w.Write(new byte[6]);
            w.Write((uint)(text.Length + 1 + 1));
            w.Write(0xABCDu); w.Write((byte)0); w.Write((ushort)text.Length); w.Write(text);
            // The second entry has length 0 and must read back as an empty string.
            w.Write(0x1234u); w.Write((byte)0); w.Write((ushort)0);
            ms.Position = 0;
            var table = new StringTable(ms);
            Assert.Equal("Héllo", table.Entries[0xABCD]);
            Assert.Equal("", table.Entries[0x1234]);
            // A wrong magic is rejected with InvalidDataException.
            Assert.Throws<InvalidDataException>(() => new StringTable(new MemoryStream(Encoding.ASCII.GetBytes("STBX\u0005"))));
        }

        [Fact]
        public void Packs_NamesIdsAndReleaseOrder()
        {
            // Parsing ignores case, a blank name gives NOTDEFINED, and a plain number becomes that
            // raw ID and prints back as its digits.
            Assert.Equal(GamePackID.EP01, Pack.GetPackID("ep01"));
            Assert.Equal(GamePackID.NOTDEFINED, Pack.GetPackID(" "));
            Assert.Equal((GamePackID)999, Pack.GetPackID("999"));
            Assert.Equal("SP14", Pack.GetPackName(GamePackID.SP14));
            Assert.Equal("999", Pack.GetPackName(999));
            // Sort puts Base first, EP03 before EP01 and the unknown ID 999 last, so the order is
            // not by numeric ID.
            Assert.Equal(new[] { GamePackID.Base, GamePackID.EP03, GamePackID.EP01, (GamePackID)999 },
                Pack.Sort((GamePackID)999, GamePackID.EP01, GamePackID.Base, GamePackID.EP03));

            var named = GamePackIDEx.FromName("GP02");
            Assert.Equal(GamePackID.GP02, named.Value);
            Assert.Equal(14, Pack.GetReleaseOrder(named));
            // A name of the form name:id:order sets the name, the value and the order separately.
            var full = GamePackIDEx.FromName("XP99:1234:40");
            Assert.Equal((GamePackID)1234, full.Value);
            Assert.Equal("XP99", full.Name);
            Assert.Equal(40, full.Order);
            Assert.Equal(GamePackIDEx.NOTDEFINED, GamePackIDEx.FromName(null));
        }

        [Fact]
        public void Open_RejectsFilesThatAreNotPackages()
        {
            // Data that doesn't start with DBPF, and DBPF with nothing after it, both raise
            // InvalidPackageException.
            Assert.Throws<InvalidPackageException>(() => Package.Open(new MemoryStream(Encoding.ASCII.GetBytes("PNG not a package"))));
            Assert.Throws<InvalidPackageException>(() => Package.Open(new MemoryStream(Encoding.ASCII.GetBytes("DBPF"))));
            var old = new byte[96];
            Encoding.ASCII.GetBytes("DBPF").CopyTo(old, 0);
            // A 96-byte buffer holding DBPF with 2 at byte 4 raises the narrower
            // InvalidPackageFormatException instead.
            old[4] = 2;
            Assert.Throws<InvalidPackageFormatException>(() => Package.Open(new MemoryStream(old)));
        }
    }
}
