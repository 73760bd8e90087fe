/*
 * Writes an MtxCatalog's three item lists (CAS, Buy, Build) in one of four layouts: binary,
 * readable text, full JSON, or a minimal JSON that lists only group ids per pack. The public Save
 * overloads choose the layout and pass the lists on. Each file-based writer opens the file, calls
 * its stream-based twin, then cuts the file to the new length. The text and JSON writers first
 * read the game version from the install's Default.ini, build the whole document in a
 * StringBuilder and write it as ASCII without closing the caller's stream. KeysToString and its
 * two helpers compress resource keys for the text layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Sims4;
using Sims4.Common;
using Sims4.Common.Enums;
using Sims4.GameData.Component;
using Sims4.GameSetup;

using Sims4TrayImporter;
using Sims4TrayImporter.PackData;

namespace Sims4TrayImporter.Helpers
{
    public sealed partial class MtxCatalogWriter
    {
        /// <summary>
        /// This is the game's install folder as reported by GameInfoBasic.Default; the version
        /// lookups build the Default.ini path from it.
        /// </summary>
        private static string GetInstallDir()
        {
            return GameInfoBasic.Default.InstallDir;
        }

        /// <summary>
        /// Older entry point where true means the text layout and false the binary one. The JSON
        /// layouts can only be reached through the MtxCatalogFormat overloads.
        /// </summary>
        [Obsolete]
        public void Save(string filename, MtxCatalog catalog, bool readable)
        {
            if (readable)
            {
                SaveReadable(filename, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
            }
            else
            {
                SaveBinary(filename, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
            }
        }

        [Obsolete]
        public void Save(Stream stream, MtxCatalog catalog, bool readable)
        {
            if (readable)
            {
                SaveReadable(stream, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
            }
            else
            {
                SaveBinary(stream, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
            }
        }

        /// <summary>
        /// Each collection's Items list goes through the null-conditional operator, so a collection
        /// that was never set reaches the writer as a null list. A format value outside the four
        /// cases writes nothing.
        /// </summary>
        public void Save(string filename, MtxCatalog catalog, MtxCatalogFormat format = MtxCatalogFormat.Text)
        {
            switch (format)
            {
                case MtxCatalogFormat.Binary:
                    SaveBinary(filename, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
                    break;

                case MtxCatalogFormat.Text:
                    SaveReadable(filename, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
                    break;

                case MtxCatalogFormat.Json:
                    SaveJSON(filename, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
                    break;

                case MtxCatalogFormat.JsonMinimal:
                    SaveJSONMini(filename, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as the filename overload, but the output goes into a stream the caller
        /// owns.
        /// </summary>
        public void Save(Stream stream, MtxCatalog catalog, MtxCatalogFormat format = MtxCatalogFormat.Text)
        {
            switch (format)
            {
                case MtxCatalogFormat.Binary:
                    SaveBinary(stream, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
                    break;

                case MtxCatalogFormat.Text:
                    SaveReadable(stream, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
                    break;

                case MtxCatalogFormat.Json:
                    SaveJSON(stream, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
                    break;

                case MtxCatalogFormat.JsonMinimal:
                    SaveJSONMini(stream, catalog.CreateASim?.Items, catalog.BuyMode?.Items, catalog.BuildMode?.Items);
                    break;
            }
        }

        /// <summary>
        /// File.OpenWrite does not truncate an existing file, so writing a shorter catalog over a
        /// longer one would leave old bytes at the end. Setting the length to the final position
        /// removes them. A stream that rejects SetLength is passed over by the empty catch.
        /// </summary>
        private void SaveBinary(string filename, List<MtxItem> casParts, List<MtxItem> buyParts, List<MtxItem> buildParts)
        {
            using (Stream strm = File.OpenWrite(filename))
            {
                SaveBinary(strm, casParts, buyParts, buildParts);
                // Cuts the file at the end of the new content, as the text writers do.
                try
                {
                    strm.SetLength(strm.Position);
                }
                catch { }
            }
        }

        /// <summary>
        /// Same open, write, truncate order as the binary file writer. The StreamWriter inside the
        /// stream overload is created with leaveOpen, so strm can still take SetLength here.
        /// </summary>
        private void SaveReadable(string filename, List<MtxItem> casParts, List<MtxItem> buyParts, List<MtxItem> buildParts)
        {
            using (FileStream strm = File.OpenWrite(filename))
            {
                SaveReadable(strm, casParts, buyParts, buildParts);
                try
                {
                    strm.SetLength(strm.Position);
                }
                catch { }
            }
        }

        /// <summary>
        /// Writes the full JSON layout with the same truncate-after-write step.
        /// </summary>
        private void SaveJSON(string filename, List<MtxItem> casParts, List<MtxItem> buyParts, List<MtxItem> buildParts)
        {
            using (FileStream strm = File.OpenWrite(filename))
            {
                SaveJSON(strm, casParts, buyParts, buildParts);
                try
                {
                    strm.SetLength(strm.Position);
                }
                catch { }
            }
        }

        private void SaveReadable(Stream stream, List<MtxItem> casParts, List<MtxItem> buyParts, List<MtxItem> buildParts)
        {
            // This fallback stays when Default.ini cannot be read or parsed, because any exception
            // in the block below is swallowed.
            string gameVersion = "1.0.0.0";
            try
            {
                string path;
                path = Path.Combine(GetInstallDir(), "Game", "Bin", "Default.ini");
                string text;
                int idxSections, idxVersion;
                text = File.ReadAllText(path);
                // The key search starts at the [Version] header. If that header is missing,
                // idxSections is -1, IndexOf throws, and the fallback stays.
                idxSections = text.IndexOf("[Version]", StringComparison.InvariantCultureIgnoreCase);
                idxVersion = text.IndexOf("gameversion", idxSections, StringComparison.InvariantCultureIgnoreCase);

                if (idxVersion != -1)
                {
                    int idxEnd = idxVersion + "gameversion".Length;

                    // Scans from the end of the key to the first CR or LF. A key on a last line
                    // with no line break runs past the end of the text and throws, which again
                    // keeps the fallback.
                    for (; (text[idxEnd] != '\r') && (text[idxEnd] != '\n'); ++idxEnd) ;

                    // Takes the text after the first '=' and trims it, so "GameVersion = 1.2.3"
                    // gives "1.2.3". A line without '=' throws into the catch.
                    gameVersion = text.Substring(idxVersion, idxEnd - idxVersion).Split('=')[1].Trim();
                }
            }
            catch { }

            var sb = new StringBuilder();
            // Fixed text header. Each catalog section below repeats version 3 and a Reserved 0
            // line, and its Count is the length of the list passed in.
            sb.AppendLine($"[CatalogIndex]");
            sb.AppendLine($"Version     :  3");

            AppendPacks(sb);

            // don't add anything after the Packs entry!!

            sb.AppendLine();
            sb.AppendLine($"[CAS Catalog]");
            sb.AppendLine($"Version     :  3");
            sb.AppendLine($"Count       :  {casParts.Count}");
            sb.AppendLine($"GameVersion :  {gameVersion}");
            sb.AppendLine($"Reserved    :  0");
            sb.AppendLine($"Items");
            AddItems(sb, casParts);

            sb.AppendLine();
            sb.AppendLine($"[BUY Catalog]");
            sb.AppendLine($"Version     :  3");
            sb.AppendLine($"Count       :  {buyParts.Count}");
            sb.AppendLine($"GameVersion :  {gameVersion}");
            sb.AppendLine($"Reserved    :  0");
            sb.AppendLine($"Items");
            AddItems(sb, buyParts);

            sb.AppendLine();
            sb.AppendLine($"[BUILD Catalog]");
            sb.AppendLine($"Version     :  3");
            sb.AppendLine($"Count       :  {buildParts.Count}");
            sb.AppendLine($"GameVersion :  {gameVersion}");
            sb.AppendLine($"Reserved    :  0");
            sb.AppendLine($"Items");
            AddItems(sb, buildParts);

            // ASCII turns any non-ASCII character into '?'. The last argument keeps the stream
            // open after the writer is disposed, which the filename overload needs in order to
            // call SetLength.
            using (var e = new StreamWriter(stream, Encoding.ASCII, 4096, true))
            {
                e.Write(sb.ToString());
            }
        }

        private void SaveJSON(Stream stream, List<MtxItem> casParts, List<MtxItem> buyParts, List<MtxItem> buildParts)
        {
            // Same Default.ini version lookup as in SaveReadable, with the same fallback.
            string gameVersion = "1.0.0.0";
            try
            {
                string path;
                path = Path.Combine(GetInstallDir(), "Game", "Bin", "Default.ini");
                string text;
                int idxSections, idxVersion;
                text = File.ReadAllText(path);
                idxSections = text.IndexOf("[Version]", StringComparison.InvariantCultureIgnoreCase);
                idxVersion = text.IndexOf("gameversion", idxSections, StringComparison.InvariantCultureIgnoreCase);

                if (idxVersion != -1)
                {
                    int idxEnd = idxVersion + "gameversion".Length;

                    for (; (text[idxEnd] != '\r') && (text[idxEnd] != '\n'); ++idxEnd) ;

                    gameVersion = text.Substring(idxVersion, idxEnd - idxVersion).Split('=')[1].Trim();
                }
            }
            catch { }

            var sb = new StringBuilder();
            sb.AppendLine("{");
            // The three catalogs sit inside a CatalogIndex object, and the JSON layout declares
            // version 2 where the text layout writes 3.
            sb.AppendLine("\t\"CatalogIndex\": {");

            AppendJSONNode(sb, 2, "Version", 2);

            sb.AppendLine();
            sb.AppendLine($"\t\t\"CAS Catalog\": {{");
            AppendJSONNode(sb, 3, "Version", 2);
            AppendJSONNode(sb, 3, "Count", casParts.Count);
            AppendJSONNode(sb, 3, "GameVersion", gameVersion);
            AppendJSONNode(sb, 3, "Reserved", 0);
            // Each item becomes one line from AddJSONItems, and Count is written before the items
            // as the list length.
            sb.AppendLine($"\t\t\t\"Items\": [");
            AddJSONItems(sb, 4, casParts);
            sb.AppendLine($"\t\t\t],");
            sb.AppendLine($"\t\t}},");

            sb.AppendLine();
            sb.AppendLine($"\t\t\"BUY Catalog\": {{");
            AppendJSONNode(sb, 3, "Version", 2);
            AppendJSONNode(sb, 3, "Count", buyParts.Count);
            AppendJSONNode(sb, 3, "GameVersion", gameVersion);
            AppendJSONNode(sb, 3, "Reserved", 0);
            sb.AppendLine($"\t\t\t\"Items\": [");
            AddJSONItems(sb, 4, buyParts);
            sb.AppendLine($"\t\t\t],");
            sb.AppendLine($"\t\t}},");

            sb.AppendLine();
            sb.AppendLine($"\t\t\"BUILD Catalog\": {{");
            AppendJSONNode(sb, 3, "Version", 2);
            AppendJSONNode(sb, 3, "Count", buildParts.Count);
            AppendJSONNode(sb, 3, "GameVersion", gameVersion);
            AppendJSONNode(sb, 3, "Reserved", 0);
            sb.AppendLine($"\t\t\t\"Items\": [");
            AddJSONItems(sb, 4, buildParts);
            sb.AppendLine($"\t\t\t],");
            sb.AppendLine($"\t\t}},");

            sb.AppendLine("\t}");
            sb.AppendLine("}");

            // Written like the text form: ASCII, a 4096-character buffer, and the stream left
            // open.
            using (var e = new StreamWriter(stream, Encoding.ASCII, 4096, true))
            {
                e.Write(sb.ToString());
            }
        }

        /// <summary>
        /// Writes one line listing each pack that has a four-character name and a PackId other than
        /// -1, sorted by name, as name:id:releaseOrder joined by commas, e.g. { ABCD:5:2,EFGH:12:7
        /// }. The query runs when string.Join enumerates it. Any exception is swallowed and the
        /// builder is returned as it stands.
        /// </summary>
        private StringBuilder AppendPacks(StringBuilder sb)
        {
            try
            {
                var packs = from k in PackInfo.GetPackInfos()
                            where k.packName != null && k.packName.Length == 4 && (int)k.PackId != -1
                            orderby k.packName
                            select $"{k.packName}:{(int)k.PackId}:{k.ReleaseOrder}";

                sb.Append($"Packs       :  ");
                sb.Append("{ ");
                sb.Append(string.Join(",", packs));
                sb.Append(" }");
                sb.AppendLine();
            }
            catch { }
            return sb;
        }

        /// <summary>
        /// Writes one tab-indented "name": value pair followed by a comma and a line break. Strings
        /// are quoted unless raw is set. Float and double use en-US with one decimal place, so 2.5f
        /// prints 2.5 on any machine culture. Anything else uses its default text, so 2 prints 2.
        /// </summary>
        private StringBuilder AppendJSONNode(StringBuilder sb, int indent, string name, object value, bool raw = false)
        {
            sb.Append(new string('\t', indent)).Append('\"').Append(name).Append("\": ");
            if (value is string)
            {
                if (raw)
                    sb.Append(value);
                else
                    sb.Append('\"').Append(value).Append('\"');
            }
            else if (value is float || value is double)
            {
                sb.AppendFormat(System.Globalization.CultureInfo.GetCultureInfo("en-US"), "{0:0.0}", value);
            }
            else
                sb.Append(value);

            sb.Append(',').AppendLine();
            return sb;
        }

        /// <summary>
        /// Writes each item as one inline object on its own line with these fields: the pack id as
        /// a number and as its ToString text, Reserved, RemapId only when nonzero, GroupId, the
        /// optional Name and Desc keys, and an Objects array.
        /// </summary>
        private void AddJSONItems(StringBuilder sb, int indent, IEnumerable<MtxItem> items)
        {
            int i = 0;
            foreach (MtxItem part in items)
            {
                sb.Append(new string('\t', indent)).Append("{ ");
                AddJSONItem(sb, 0, "PackId", (int)part.PackId);
                AddJSONItem(sb, 0, "PackName", part.PackId.ToString());
                AddJSONItem(sb, 0, "Reserved", part.Reserved);
                if (part.RemapId != 0)
                {
                    AddJSONItem(sb, 0, "RemapId", part.RemapId);
                }
                AddJSONItem(sb, 0, "GroupId", part.CatalogGroupId);
                if (!part.NameKey.IsEmpty)
                {
                    // The keys are written in hex without padding, unlike the 8-digit forms in the
                    // text layout.
                    AddJSONItem(sb, 0, "Name", part.NameKey.Key);
                }
                if (!part.DescriptionKey.IsEmpty)
                {
                    AddJSONItem(sb, 0, "Desc", part.DescriptionKey.Key);
                }
                if (part.ObjectKeys != null && part.ObjectKeys.Count > 0)
                {
                    sb.Append("\"Objects\": [ ");
                    foreach (var k in part.ObjectKeys)
                    {
                        if (!k.IsEmpty)
                        {
                            sb.Append("{ ");
                            AddJSONItem(sb, 0, "T", k.Type);
                            AddJSONItem(sb, 0, "G", k.Group);
                            AddJSONItem(sb, 0, "I", k.Instance);
                            sb.Append("}, ");
                        }
                    }
                    sb.Append("],");
                }
                sb.Append(" },").AppendLine();
                ++i;
            }
        }

        /// <summary>
        /// Reduces the items to one line per pack that lists the distinct group ids and nonzero
        /// remap ids found in it, sorted ascending. The SortedDictionary orders those lines by
        /// GamePackID value, not by first appearance.
        /// </summary>
        private void AddJSONItemsMini(StringBuilder sb, int indent, IEnumerable<MtxItem> items)
        {
            var packsToGroups = new System.Collections.Generic.SortedDictionary<GamePackID, ulong[]>();
            var packs = items.GroupBy(k => k.PackId);
            foreach (var pack in packs)
            {
                var groups = new List<ulong>();
                foreach (var part in pack)
                {
                    if (!groups.Contains(part.CatalogGroupId))
                        groups.Add(part.CatalogGroupId);
                    // Remap ids go into the same list as group ids, so one pack's list mixes both
                    // kinds.
                    if (part.RemapId != 0)
                        if (!groups.Contains(part.RemapId))
                            groups.Add(part.RemapId);
                }
                groups.Sort();
                packsToGroups[(GamePackID)pack.Key] = groups.Distinct().ToArray();
            }
            foreach (var pack in packsToGroups)
            {
                // Only ids that fit in 32 bits are written, so a pack whose ids are all wider
                // produces no line at all.
                var simpleGroups = pack.Value.Where(k => k <= 0xFFFFFFFF);
                if (simpleGroups.Any())
                {
                    sb.Append(new string('\t', indent)).Append("{ ");
                    AddJSONItem(sb, 0, "PackId", (int)pack.Key);
                    AddJSONItem(sb, 0, "Pack", pack.Key.ToString());
                    // Ids print as 0x followed by eight lowercase hex digits, and those above
                    // int.MaxValue are quoted: 0x1f2 gives 0x000001f2, while 0x80000001 gives
                    // "0x80000001". With raw set, the bracketed list goes in unquoted, and the
                    // format argument does not apply to strings.
                    AddJSONItem(sb, 0, "Items", $"[ {string.Join(", ", simpleGroups.Select(k => k > int.MaxValue ? $"\"0x{k:x8}\"" : $"0x{k:x8}")).TrimEnd(',', ' ')} ]", null, true);
                    // AddJSONItem always ends with ", ", so this loop strips that separator and
                    // the object closes as "... ] },".
                    while (sb[sb.Length - 1] == ' ' || sb[sb.Length - 1] == ',')
                        sb.Remove(sb.Length - 1, 1);
                    sb.Append(" },").AppendLine();
                }
            }
        }

        /// <summary>
        /// Hex output prints as "0x" followed by the value in the given format, by default
        /// lowercase hex with no padding.
        /// </summary>
        private StringBuilder AddJSONItem(StringBuilder sb, int indent, string name, object value, string format = "x", bool raw = false)
        {
            // Unlike AppendJSONNode, this writes no indent or line break, so several calls build
            // one inline object. Strings follow the same quoting rule, and signed integers and
            // other types print in decimal, so an int PackId of 5 prints 5.
            sb.Append("\"").Append(name).Append("\": ");
            if (value is string)
            {
                if (raw)
                    sb.Append(value);
                else
                    sb.Append('\"').Append(value).Append('\"');
            }
            else if (value is ulong vul)
                sb.AppendFormat("0x{0:" + format + "}", value);
            else if (value is uint vui)
                sb.AppendFormat("0x{0:" + format + "}", value);
            else
                sb.Append(value);

            sb.Append(", ");
            return sb;
        }

        /// <summary>
        /// Minimal JSON counterpart of SaveJSON, with the same truncate-after-write step.
        /// </summary>
        private void SaveJSONMini(string filename, List<MtxItem> casParts, List<MtxItem> buyParts, List<MtxItem> buildParts)
        {
            using (FileStream strm = File.OpenWrite(filename))
            {
                SaveJSONMini(strm, casParts, buyParts, buildParts);
                try
                {
                    strm.SetLength(strm.Position);
                }
                catch { }
            }
        }

        private void SaveJSONMini(Stream stream, List<MtxItem> casParts, List<MtxItem> buyParts, List<MtxItem> buildParts)
        {
            string gameVersion = "1.0.0.0";
            try
            {
                string path;
                path = Path.Combine(GetInstallDir(), "Game", "Bin", "Default.ini");
                string text;
                int idxSections, idxVersion;
                text = File.ReadAllText(path);
                idxSections = text.IndexOf("[Version]", StringComparison.InvariantCultureIgnoreCase);
                idxVersion = text.IndexOf("gameversion", idxSections, StringComparison.InvariantCultureIgnoreCase);

                if (idxVersion != -1)
                {
                    int idxEnd = idxVersion + "gameversion".Length;

                    for (; (text[idxEnd] != '\r') && (text[idxEnd] != '\n'); ++idxEnd) ;

                    gameVersion = text.Substring(idxVersion, idxEnd - idxVersion).Split('=')[1].Trim();
                }
            }
            catch { }

            var sb = new StringBuilder();
            sb.AppendLine("{");
            // The minimal layout puts the version and game version in a Catalog header, then
            // writes three arrays named CAS, BUY and BUILD whose lines come from AddJSONItemsMini.
            sb.AppendLine("\t\"Catalog\":{");

            // Passed as a float so that AppendJSONNode prints it with one decimal, as 2.5.
            AppendJSONNode(sb, 2, "Version", 2.5f);
            AppendJSONNode(sb, 2, "GameVersion", gameVersion);
            sb.AppendLine("\t},");

            sb.AppendLine($"\t\"CAS\":[");
            AddJSONItemsMini(sb, 2, casParts);
            sb.AppendLine($"\t],");

            sb.AppendLine($"\t\"BUY\":[");
            AddJSONItemsMini(sb, 2, buyParts);
            sb.AppendLine($"\t],");

            sb.AppendLine($"\t\"BUILD\":[");
            AddJSONItemsMini(sb, 2, buildParts);
            sb.AppendLine($"\t],");

            sb.AppendLine("}");

            using (var e = new StreamWriter(stream, Encoding.ASCII, 4096, true))
            {
                e.Write(sb.ToString());
            }
        }

        /// <summary>
        /// Writes each item on one line starting with "- [] { ". PackId uses the value's own text,
        /// unlike the numeric id in the JSON form.
        /// </summary>
        private void AddItems(StringBuilder sb, IEnumerable<MtxItem> items)
        {
            int i = 0;
            foreach (MtxItem part in items)
            {
                sb.Append("- [] { ");
                sb.Append($"PackId: {part.PackId}");
                sb.Append($", Reserved: {part.Reserved}");
                // Group ids take one of three forms. 0 stays 0; ids up to 0xFFFFFFFF get eight hex
                // digits, so 0x1A gives 0x0000001A; wider ids get sixteen, so 0x100000000 gives
                // 0x0000000100000000.
                if (part.CatalogGroupId == 0)
                    sb.Append($", GroupId: 0");
                else if (part.CatalogGroupId <= 0xFFFFFFFF)
                    sb.Append($", GroupId: 0x{part.CatalogGroupId.ToString("X8")}");
                else
                    sb.Append($", GroupId: 0x{part.CatalogGroupId.ToString("X16")}");
                if (part.RemapId != 0)
                    sb.Append($", RemapId: 0x{part.RemapId.ToString("X8")}");
                // Name and Desc use X8, which is a minimum width, and are left out when the key is
                // empty.
                if (!part.NameKey.IsEmpty)
                {
                    sb.Append($", Name: 0x{part.NameKey.Key.ToString("X8")}");
                }
                if (!part.DescriptionKey.IsEmpty)
                {
                    sb.Append($", Desc: 0x{part.DescriptionKey.Key.ToString("X8")}");
                }
                // The key text from KeysToString is wrapped in one more pair of braces, so the
                // grouped form comes out as Objects: { { ... } }.
                if (part.ObjectKeys != null && part.ObjectKeys.Count > 0)
                {
                    sb.Append($", Objects: {{ ");
                    sb.Append(KeysToString(part.ObjectKeys));
                    sb.Append($" }}");
                }

                sb.Append(" }").AppendLine();
                ++i;
            }
        }

        /// <summary>
        /// Formats each key as instance-type, adding -group when any key has a nonzero group. One
        /// instance width is chosen for the whole list: six hex digits if every instance fits in 24
        /// bits, eight if every one fits in 32, otherwise sixteen. Zero instances print as 0.
        /// </summary>
        private string[] KeysToStringOLD(List<ResourceKeyInstanceFirst> keys)
        {
            int keyCount = keys.Count;
            int instance8Count = 0;
            int instance6Count = 0;
            int groupCount = 0;
            {
                for (int i = 0; i < keyCount; ++i)
                {
                    if (keys[i].Instance <= 0xFFFFFFFF)
                    {
                        ++instance8Count;
                        if (keys[i].Instance <= 0xFFFFFF)
                            ++instance6Count;
                    }
                    if (keys[i].Group != 0)
                        ++groupCount;
                }
            }

            if (keyCount > 0)
            {
                // OrderBy is stable and each call re-sorts the previous result, so the last call
                // decides first: keys end up ordered by Group, then Type, then Instance.
                ResourceKeyInstanceFirst[] tKeys = keys.OrderBy(k => k.Instance).OrderBy(k => k.Type).OrderBy(k => k.Group).ToArray();
                string[] strs = new string[keyCount];
                for (int i = 0; i < keyCount; ++i)
                {
                    if (tKeys[i].Instance == 0)
                        strs[i] = "0";
                    else if (keyCount == instance6Count)
                        strs[i] = "0x" + tKeys[i].Instance.ToString("X6");
                    else if (keyCount == instance8Count)
                        strs[i] = "0x" + tKeys[i].Instance.ToString("X8");
                    else
                        strs[i] = "0x" + tKeys[i].Instance.ToString("X16");

                    if (tKeys[i].Type == 0)
                        strs[i] += "-0";
                    else
                        strs[i] += "-0x" + tKeys[i].Type.ToString("X8");

                    if (groupCount > 0)
                    {
                        if (tKeys[i].Group == 0)
                            strs[i] += "-0";
                        else
                            strs[i] += "-0x" + tKeys[i].Group.ToString("X8");
                    }
                }
                return strs.ToArray();
            }
            return new string[0];
        }

        /// <summary>
        /// Compresses a key list for the text layout. Instance widths and the group column are
        /// decided once over all keys, with an extra four-digit tier. The groups and types lists
        /// collect distinct values so the method can tell whether every key shares one group and
        /// one type.
        /// </summary>
        private static string KeysToString(List<ResourceKeyInstanceFirst> keys)
        {
            int keyCount = keys.Count;
            if (keyCount > 0)
            {
                var groups = new List<uint>(1);
                var types = new List<uint>(1);
                int instance8Count = 0;
                int instance6Count = 0;
                int instance4Count = 0;
                int groupCount = 0;
                {
                    for (int i = 0; i < keyCount; ++i)
                    {
                        if (keys[i].Instance <= 0xFFFFFFFF)
                        {
                            ++instance8Count;
                            if (keys[i].Instance <= 0xFFFFFF)
                            {
                                ++instance6Count;
                                if (keys[i].Instance <= 0xFFFF)
                                    ++instance4Count;
                            }
                        }
                        if (keys[i].Group != 0)
                            ++groupCount;
                        if (!groups.Contains(keys[i].Group))
                            groups.Add(keys[i].Group);
                        if (!types.Contains(keys[i].Type))
                            types.Add(keys[i].Type);
                    }
                }
                // The chained sorts give Group, then Type, then Instance order, because each
                // stable OrderBy re-sorts the one before it.
                ResourceKeyInstanceFirst[] tKeys = keys.OrderBy(k => k.Instance).OrderBy(k => k.Type).OrderBy(k => k.Group).ToArray();
                string[] strs = new string[keyCount];
                int groupCount2 = groups.Count;
                int typeCount = types.Count;
                for (int i = 0; i < keyCount; ++i)
                {
                    // Zero instances print as 0 whatever the width; the others use the narrowest
                    // tier that every key fits. For example, instances 0x2 and 0x10 both fit in 16
                    // bits and become 0x0002 and 0x0010.
                    if (tKeys[i].Instance == 0)
                        strs[i] = "0";
                    else if (keyCount == instance4Count)
                        strs[i] = "0x" + tKeys[i].Instance.ToString("X4");
                    else if (keyCount == instance6Count)
                        strs[i] = "0x" + tKeys[i].Instance.ToString("X6");
                    else if (keyCount == instance8Count)
                        strs[i] = "0x" + tKeys[i].Instance.ToString("X8");
                    else
                        strs[i] = "0x" + tKeys[i].Instance.ToString("X16");

                    // Type and group are appended to each key only when the compact form below is
                    // not used. The group column appears if any key has a nonzero group, so keys
                    // whose group is zero then show -0.
                    if (keyCount <= 1 || groupCount2 != 1 || typeCount != 1)
                    {
                        strs[i] += AppendZeroOrHex(tKeys[i].Type);
                        if (groupCount > 0)
                            strs[i] += AppendZeroOrHex(tKeys[i].Group);
                    }
                }
                // With two or more keys sharing one group and one type, those values are written
                // once in front. Type 0xABCD, group 0 and instances 0x2 and 0x10 give {
                // 0x0000ABCD-[0x0002 0x0010] }, and a nonzero shared group is placed before the
                // type.
                if (keyCount > 1 && groupCount2 == 1 && typeCount == 1)
                {
                    var sb = new StringBuilder();
                    sb.Append("{ ");
                    if (groupCount > 0)
                        sb.Append(ToZeroOrHex(tKeys[0].Group)).Append("-");
                    sb.Append(ToZeroOrHex(tKeys[0].Type)).Append("-");
                    sb.Append("[");
                    sb.Append(string.Join(" ", strs));
                    sb.Append("] }");
                    return sb.ToString();
                }
                // Otherwise keys are separated by "; ". For example, a single key with instance 0,
                // type 5 and group 0 gives 0-0x00000005.
                return string.Join("; ", strs);
            }
            // An empty list gives an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Dash-prefixed form of ToZeroOrHex, used as a key suffix: 0 gives -0 and 5 gives
        /// -0x00000005.
        /// </summary>
        private static string AppendZeroOrHex(uint value)
        {
            if (value != 0)
                return "-0x" + value.ToString("X8");
            else
                return "-0";
        }

        /// <summary>
        /// Zero prints as 0, and any other value as 0x with at least eight uppercase hex digits.
        /// </summary>
        private static string ToZeroOrHex(uint value)
        {
            if (value != 0)
                return "0x" + value.ToString("X8");
            else
                return "0";
        }

    }
}
