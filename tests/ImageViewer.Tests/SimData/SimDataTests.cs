/*
 * Builds a temporary install folder holding an English and a French string package, points the
 * GameInfoBasic install-dir and locale overrides at it, then checks LocaleStringFinder3 lookups
 * against those packages. The finally block clears both overrides and deletes the folder so later
 * tests do not see them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameStandIn;
using Sims4.GameData.Component;
using Sims4.GameData.IO;
using Sims4.GameData.PackageHelper;
using Sims4.GameData.Resources;
using Sims4.GameSetup;
using Sims4.Localization;
using Xunit;

namespace ImageViewer.Tests.SimData
{
    public class SimDataTests
    {
        [Fact]
        public void TextKeysAreFoundInTheGameLocaleWithEnglishFallback()
        {
            // A random folder name keeps runs from colliding in the shared temp directory.
            string installDir = Path.Combine(Path.GetTempPath(), "simdata-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(installDir, "Delta"));
            string client = Path.Combine(installDir, "Data", "Client");
            Directory.CreateDirectory(client);
            WriteStrings(Path.Combine(client, "Strings_ENG_US.package"), 0x0000000000001234UL, new Dictionary<uint, string> { [0xABCD] = "Hello", [0x1111] = "Only English" });
            // Same low instance bits as the English package with a different top byte; this table
            // lacks key 0x1111.
            WriteStrings(Path.Combine(client, "Strings_FRE_FR.package"), 0x0700000000001234UL, new Dictionary<uint, string> { [0xABCD] = "Bonjour" });
            GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.InstallDir, installDir);
            GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.Locale, "fr_FR");
            try
            {
                // With no locale given, the lookup uses the fr_FR override, so the French text
                // wins.
                Assert.Equal("Bonjour", LocaleStringFinder3.GetString(0xABCD));
                Assert.Equal("Hello", LocaleStringFinder3.GetString(LocaleCode.English, 0xABCD, false));
                // Key 0x1111 exists only in English; with false the French lookup falls back to
                // it, while true on the next line yields null.
                Assert.Equal("Only English", LocaleStringFinder3.GetString(LocaleCode.French, 0x1111, false));
                Assert.Null(LocaleStringFinder3.GetString(LocaleCode.French, 0x1111, true));
                // A key in neither package gives null.
                Assert.Null(LocaleStringFinder3.GetString(0xDEAD));
            }
            finally
            {
                GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.InstallDir, null);
                GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.Locale, null);
                Directory.Delete(installDir, true);
            }
        }

        private static void WriteStrings(string path, ulong instance, Dictionary<uint, string> strings)
        {
            using (var file = File.Create(path))
            using (var writer = new PackageWriter(file, 1, CompressionLib.None))
            {
                writer.BeginWrite();
                // Entries go between BeginWrite and EndWrite; the whole string table is one entry
                // under the given instance, group 0.
                StandInGame.WriteEntry(writer, 0x220557DA, 0, instance, StblWriter.Write(strings), false);
                writer.EndWrite();
            }
        }
    }
}
