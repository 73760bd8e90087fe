/*
 * Builds an MtxCatalog from a line-based text catalog. The text has a [CatalogIndex] header with a
 * version and a pack table, followed by [CAS Catalog], [Buy Catalog] and [Build Catalog] sections.
 * LoadFromText reads the header and walks the sections, handing the reader to ReadSection, which
 * returns the next heading through its out parameter so the caller resumes there. ReadSection
 * splits each item line into key:value fields with ReadValue and turns object lists into resource
 * keys through ParseKeys and its V3/V4 helpers. Parse errors are caught, so callers receive a
 * partial or null catalog. RemoveDuplicates and RecreateGroups post-process an already loaded
 * catalog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Sims4.Common;
using Sims4.Common.Enums;
using Sims4.GameData;
using Sims4.GameData.Component;

namespace Sims4TrayImporter.Helpers
{
    public sealed partial class MtxCatalogLoader
    {
        /// <summary>
        /// One row of the PACKS table, shown in the debugger and by ToString in the same
        /// name:id:order shape as the text entry.
        /// </summary>
        [DebuggerDisplay("{name}:{id}:{order}")]
        private struct PackData
        {
            public string name;
            /// <summary>
            /// Numeric pack id from the entry's second field, or -1 when the entry gives only a
            /// name.
            /// </summary>
            public int id;
            /// <summary>
            /// Release order from the entry's third field, or -1 when absent.
            /// </summary>
            public int order;

            public override string ToString()
            {
                return $"{name}:{id}:{order}";
            }
        }

        private const string readableExtension = ".mtxCatalog";
        private const string binaryExtension = ".mtxBinCatalog";

        /// <summary>
        /// Static slot shared across all loader instances; the loading methods here return their
        /// result rather than writing it.
        /// </summary>
        private static MtxCatalog _catalog;

        public static MtxCatalog Catalog { get => _catalog; set { if (_catalog != value) _catalog = value; } }

        /// <summary>
        /// Files ending in .txt (any case) go to the text parser; every other extension goes to the
        /// Stream overload of Load. Either way the stream is closed when the using block ends.
        /// </summary>
        public MtxCatalog Load(string filename)
        {
            using (var fs = File.OpenRead(filename))
            {
                if(Path.GetExtension(filename).Equals(".txt", StringComparison.InvariantCultureIgnoreCase))
                {
                    return LoadFromText(fs);
                }

                return Load(fs);
            }
        }

        private MtxCatalog LoadFromText(Stream stream)
        {
            // Stays null if the file is empty, if no section follows the index, or if the index
            // fails to parse before the catalog is created.
            MtxCatalog catalog = null;

            try
            {
                // Disposing this reader also closes the stream opened by Load.
                using (var t = new StreamReader(stream, Encoding.UTF8))
                {
                    string line = t.ReadLine();

                    if (line != null)
                    {
                        // Only the first line is trimmed; later headings must start with '[' in
                        // the first column to be recognised.
                        line = line.Trim();

                        int version = 0;

                        Dictionary<string, PackData> packs = null;

                        // Skip headings
                        while (!line.StartsWith("["))
                            line = t.ReadLine();

                        // The first heading must read CatalogIndex in any letter case, for example
                        // "[CatalogIndex]"; any other heading aborts through the outer catch and
                        // yields null.
                        string sectionHeading = line.Trim(new char[] { '[', ']' }).ToUpperInvariant();
                        if (sectionHeading != "CATALOGINDEX")
                            throw new InvalidDataException("Invalid file format!");

                        string[] keyvalue;
                        // ReadNextValue stops at the first line without a colon, normally the
                        // blank line that ends the index block.
                        while ((keyvalue = ReadNextValue(t, out line)) != null)
                        {
                            if (keyvalue[0] == "VERSION")
                            {
                                version = int.Parse(keyvalue[1]);
                            }
                            else if (keyvalue[0] == "PACKS")
                            {
                                try
                                {
                                    // The value is one braced, comma-separated list, e.g.
                                    // "{EP01:1:5, SP02:20}" yields the entries "EP01:1:5" and "
                                    // SP02:20".
                                    var entries = keyvalue[1].Trim(new char[] { '{', '}', ' ' }).Split(',');

                                    if (entries.Length > 0)
                                    {
                                        packs = new Dictionary<string, PackData>(entries.Length * 2);

                                        foreach (var parts in entries.Select(k => k.Trim().Split(':')))
                                        {
                                            var pack = new PackData { name = parts[0], id = -1, order = -1 };

                                            if (parts.Length > 1)
                                                pack.id = int.Parse(parts[1]);

                                            if (parts.Length > 2)
                                                pack.order = int.Parse(parts[2]);

                                            // Each pack is stored under its name and, when
                                            // present, under its id text, so items can refer to it
                                            // either way. From the example above, EP01 is
                                            // reachable under "EP01" and "1", with id 1 and order
                                            // 5.
                                            packs[parts[0]] = pack;

                                            if (parts.Length > 1)
                                                packs[parts[1]] = pack;
                                        }

                                        try
                                        {
                                            // Only packs with a positive id are pushed into the
                                            // Pack registry; any failure there is ignored and
                                            // parsing carries on.
                                            if (packs != null && packs.Count > 0)
                                                Pack.Update(packs.Values.Where(k => k.id > 0).Select(k => new GamePackIDEx { Name = k.name, Value = (GamePackID)(short)k.id, Order = k.order }));
                                        }
                                        catch { }
                                    }
                                }
                                catch { }
                            }
                        }

                        // If the index block ended on a non-blank colon-less line, this advances
                        // to the blank line; a null line also ends the loop.
                        while (!string.IsNullOrWhiteSpace(line))
                            line = t.ReadLine();

                        // Moves to the first section heading; when none exists the catalog stays
                        // null.
                        while (line != null && !line.StartsWith("["))
                            line = t.ReadLine();

                        if (line != null)
                        {
                            // The catalog takes the index version; the other two arguments start
                            // at zero.
                            catalog = new MtxCatalog(version, 0, 0);

                            string lastSection = null;

                            while (true)
                            {
                                for (; line != null && !line.StartsWith("["); line = t.ReadLine()) ;
                                if (line == null) break;

                                // Spaces inside the brackets are also removed, so "[ Buy Catalog
                                // ]" matches the BUY CATALOG case.
                                sectionHeading = line.Trim(new char[] { '[', ']', ' ' }).Trim();

                                // A heading already handled sits on the current line after an
                                // unknown or failed section, because the failure leaves line
                                // untouched. Reading one more line here moves past it, so bad
                                // sections are skipped instead of looping forever.
                                if (lastSection == sectionHeading)
                                {
                                    line = t.ReadLine();
                                    continue;
                                }

                                // Set before the switch so that a throwing section is recognised
                                // as already handled on the next pass.
                                lastSection = sectionHeading;

                                try
                                {
                                    switch (sectionHeading.ToUpperInvariant())
                                    {
                                        case "CAS CATALOG":
                                            // ReadSection writes the following heading (or null at
                                            // end of file) into line, so the loop continues from
                                            // there without another read.
                                            catalog.CreateASim = ReadSection(t, sectionHeading, packs, out line);
                                            break;

                                        case "BUY CATALOG":
                                            catalog.BuyMode = ReadSection(t, sectionHeading, packs, out line);
                                            break;

                                        case "BUILD CATALOG":
                                            catalog.BuildMode = ReadSection(t, sectionHeading, packs, out line);
                                            break;

                                        default:
                                            // Unknown headings throw so that the catch below
                                            // treats them like a failed section.
                                            throw new InvalidDataException();
                                    }
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            // Any exception above lands in the outer catch; a catalog created before the failure
            // is still returned, and is given an empty group collection when none was set.
            if(catalog != null && catalog.CatalogGroups == null)
                catalog.CatalogGroups = new MtxGroupCollection();

            return catalog;
        }

        /// <summary>
        /// Rebuilds group membership from each item's CatalogGroupId and mutates and returns the
        /// same groupCollection.
        /// </summary>
        private MtxGroupCollection RecreateGroups(MtxItemCollection itemCollection, MtxGroupCollection groupCollection)
        {
            // Buckets items by group id; the set ignores an item it already holds for that id.
            var idItemCount = new Dictionary<ulong, HashSet<MtxItem>>();

            for (int i = 0; i < itemCollection.Count; i++)
            {
                if(!idItemCount.TryGetValue(itemCollection.Items[i].CatalogGroupId, out HashSet<MtxItem> items))
                    idItemCount[itemCollection.Items[i].CatalogGroupId] = items = new HashSet<MtxItem>();

                items.Add(itemCollection.Items[i]);
            }

            foreach (var kvp in idItemCount)
            {
                var cgroup = groupCollection[kvp.Key];

                // An id without a matching group in the collection gets a new MtxGroup that is
                // appended.
                if (cgroup == null)
                    groupCollection.Groups.Add(cgroup = new MtxGroup(kvp.Key));

                if (cgroup.Items == null)
                    cgroup.Items = new MtxItemCollection((short)itemCollection.Version, kvp.Value.Count, itemCollection.GameVersion);

                cgroup.Items.Items.AddRange(kvp.Value);

                foreach (var val in kvp.Value)
                {
                    // Gives each item a back-reference to the group it was just appended to.
                    val.Group = cgroup;
                }
                    
            }

            return groupCollection;
        }

        /// <summary>
        /// Parses one section: a header of VERSION, COUNT, GAMEVERSION and INDEXOPTIONS lines, then
        /// one item per line, and stops at the next '[' heading or end of file.
        /// </summary>
        private MtxItemCollection ReadSection(StreamReader t, string sectionName, Dictionary<string, PackData> packs, out string lastLine)
        {
            short version = 0;
            int count = 0;
            string gameVersion = "0.0.0.0";

            string line = null;
            do
            {
                line = t.ReadLine();
                if (line == null) break;

                // Keys come back upper-cased, so "Version: 3" and "VERSION: 3" match alike; a line
                // without a colon yields an empty array and goes straight to the loop test.
                string[] keyvalue = ReadValue(line.Trim());

                if (keyvalue.Length == 0) continue;

                switch (keyvalue[0])
                {
                    case "VERSION":
                        version = short.Parse(keyvalue[1]);
                        break;

                    case "COUNT":
                        count = int.Parse(keyvalue[1]);
                        break;

                    case "GAMEVERSION":
                        gameVersion = keyvalue[1];
                        break;

                    case "INDEXOPTIONS":
                        // The value is parsed only to reject a non-integer, which throws and makes
                        // the caller skip the whole section.
                        int.Parse(keyvalue[1]);
                        break;
                }
            } while (!string.IsNullOrWhiteSpace(line) && !(line.StartsWith("Indices", StringComparison.InvariantCultureIgnoreCase) || line.StartsWith("Items", StringComparison.InvariantCultureIgnoreCase) || line.StartsWith("[") || line.StartsWith("-")));

            // COUNT is only handed to the collection; items are added for every line read,
            // whatever that count says.
            var collection = new MtxItemCollection(version, count, gameVersion);

            if (line == null)
            {
                lastLine = null;
                return collection;
            }

            // Advances from a blank separator to the marker line that opens the item list; the
            // marker itself is consumed by the first read below.
            while (!(line.StartsWith("Indices", StringComparison.InvariantCultureIgnoreCase) || line.StartsWith("Items", StringComparison.InvariantCultureIgnoreCase) || line.StartsWith("-") || line.StartsWith("["))) 
                line = t.ReadLine();

            // Second lookup for pack names when the file's own PACKS table lacks them.
            // ToDictionary needs unique PackName values, or it throws and the section is skipped.
            var packIdNames = Sims4TrayImporter.PackData.PackInfo.GetPackInfos().ToDictionary(k => k.PackName, v => new GamePackIDEx { Name = v.PackName, Value = v.PackId, Order = v.ReleaseOrder });

            while (line != null && !line.StartsWith("["))
            {
                line = t.ReadLine();
                if (line == null) break;
                if (line.Length == 0) continue;
                // A heading ends the section and is passed back to the caller through lastLine.
                if (line[0] == '[') break;

                // i becomes the index of the first '{' and e the position just after the last '}'.
                // Each non-empty item line therefore needs a braced block, e.g. "12: {Id: 0x1A}"
                // is cut to "{Id: 0x1A}".
                int i = 0, e = line.Length;

                for (; i < line.Length; i++)
                    if (line[i] == '{')
                        break;

                for (; e > 0 && line[e - 1] != '}'; e--) ;

                line = line.Substring(i, e - i);

                GamePackIDEx packId = 0;
                short reserved = 0;
                ulong groupId = 0;
                uint remapId = 0;
                ulong instance = 0;
                uint type = 0;
                uint nameKey = 0;
                uint descKey = 0;

                List<ResourceKeyInstanceFirst> keys = null;

                // Fields are comma-separated, so no single value may contain a comma; object lists
                // use ';' instead. Each field needs a key:value form, as ReadValue returns an
                // empty array otherwise.
                var values = line.Trim(new char[] { '{', '}', ' ' }).Split(',');

                for (int v = 0; v < values.Length; v++)
                {
                    var value = ReadValue(values[v]);

                    switch (value[0])
                    {
                        case "PACKID":
                            {
                                // Resolution order: the file's PACKS table (by name or id text),
                                // then the installed pack names, then GamePackIDEx.FromName as the
                                // last resort.
                                if (packs != null && packs.TryGetValue(value[1], out PackData pack))
                                {
                                    packId = new GamePackIDEx {Name = pack.name, Value = (GamePackID)(short)pack.id, Order = pack.order };
                                }
                                else if(packIdNames.TryGetValue(value[1], out packId))
                                {
                                    // TryGetValue has already written the match into packId, so
                                    // only leaving the switch remains.
                                    break;
                                }
                                else
                                {
                                    packId = GamePackIDEx.FromName(value[1]);
                                }
                            }
                            break;

                        case "RESERVED":
                            reserved = short.Parse(value[1]);
                            break;

                        case "REMAPID":
                            // Hex fields drop any "0x" and always parse as hexadecimal, so both
                            // "0x1A" and "1A" give 26, and "10" gives 16, not 10.
                            remapId = uint.Parse(value[1].Replace("0x", ""), System.Globalization.NumberStyles.HexNumber); ;
                            break;

                        case "GROUPID":
                            groupId = ulong.Parse(value[1].Replace("0x", ""), System.Globalization.NumberStyles.HexNumber); ;
                            break;

                        case "ID":
                            instance = ulong.Parse(value[1].Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                            break;

                        case "TYPE":
                            type = uint.Parse(value[1].Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                            break;

                        case "NAME":
                            nameKey = uint.Parse(value[1].Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                            break;

                        case "DESC":
                            descKey = uint.Parse(value[1].Replace("0x", ""), System.Globalization.NumberStyles.HexNumber);
                            break;

                        case "OBJECTS":
                            // Item object lists are always parsed with version 4 rules, which
                            // still fall back to the V3 form when the value lacks the double
                            // opening brace.
                            keys = ParseKeys(value[1], 4);
                            break;
                    }
                }

                if (instance != 0)
                {
                    // A missing TYPE takes a fixed default chosen by the section name: CAS and BUY
                    // each have their own value, and Build keeps 0.
                    if(type == 0)
                    {
                        if (sectionName.StartsWith("CAS", StringComparison.InvariantCultureIgnoreCase))
                        {
                            type = 0x34AEECB;
                        }
                        else if (sectionName.StartsWith("BUY", StringComparison.InvariantCultureIgnoreCase))
                        {
                            type = 0x319E4F1D;
                        }
                    }

                    // Makes sure the item's own Id appears among its object keys; matching is by
                    // instance alone, so an existing key with another type counts as present.
                    if(keys == null)
                    {
                        keys = new List<ResourceKeyInstanceFirst> { new ResourceKeyInstanceFirst(instance, type, 0) };
                    }
                    else
                    {
                        bool c = false;

                        for (int k = 0; k < keys.Count; k++)
                        {
                            if (keys[k].Instance == instance)
                            {
                                c = true;
                                break;
                            }
                        }

                        if(!c)
                            keys.Add(new ResourceKeyInstanceFirst(instance, type, 0));
                    }
                }

                // An item whose Id is zero and that has no OBJECTS field is stored with null
                // ObjectKeys.
                collection.Items.Add(new MtxItem(packId, reserved, groupId)
                {
                    RemapId = remapId,
                    NameKey = new LocalizationKey(nameKey),
                    DescriptionKey = new LocalizationKey(descKey),
                    ObjectKeys = keys
                });
            }

            lastLine = line;
            return collection;
        }

        /// <summary>
        /// Reads one line and splits it at the first colon into an upper-cased key and a trimmed
        /// value; returns null when the line has no colon. Reaching end of file throws inside this
        /// method.
        /// </summary>
        private string[] ReadNextValue(StreamReader t, out string line)
        {
            line = t.ReadLine();
            string[] parts = line.Split(new char[] { ':' }, 2);
            if (parts.Length > 1)
            {
                parts[0] = parts[0].Trim().ToUpperInvariant();
                parts[1] = parts[1].Trim();
                return parts;
            }

            return null;
        }

        private string[] ReadValue(string line)
        {
            // A colon at index 0 counts as no key, so ":x" yields an empty array like a colon-less
            // line.
            if(line.IndexOf(':') > 0)
            {
                // At most two parts, so values may themselves contain colons, e.g. "Name: a:b"
                // gives the key NAME and the value "a:b".
                var parts = line.Split(new char[] { ':' }, 2);
                if (parts.Length > 0)
                {
                    parts[0] = parts[0].Trim().ToUpperInvariant();
                }

                if (parts.Length > 1)
                {
                    parts[1] = parts[1].Trim();
                }

                return parts;
            }

            return new string[0];
        }


        /// <summary>
        /// Only a lowercase "0x" prefix selects hex: "0x10" is 16 and "10" is 10. "0X10" reaches
        /// the decimal parse and throws.
        /// </summary>
        private static ulong ParseUInt64(string s)
        {
            if (s.StartsWith("0x"))
            {
                return ulong.Parse(s.Substring(2), System.Globalization.NumberStyles.HexNumber); ;
            }
            else
            {
                return ulong.Parse(s);
            }
        }

        /// <summary>
        /// Same prefix rule as ParseUInt64, for 32-bit values.
        /// </summary>
        private static uint ParseUInt32(string s)
        {
            if (s.StartsWith("0x"))
            {
                return uint.Parse(s.Substring(2), System.Globalization.NumberStyles.HexNumber); ;
            }
            else
            {
                return uint.Parse(s);
            }
        }

        /// <summary>
        /// Chooses between two object-list layouts. V4 is a brace list of braced entries such as "{
        /// {0x3-0x2-[0x1A 0x1B]} }". V3 is a single braced list of instance-type-group entries
        /// separated by ';'.
        /// </summary>
        private List<ResourceKeyInstanceFirst> ParseKeys(string keys, int version = 3)
        {
            int start = -1, end = -1;

            // The scan skips whitespace: start records the first '{' and end the second. Any other
            // character ends the scan, so only a value opening with two braces counts as V4.
            if (version > 3)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    if (char.IsWhiteSpace(keys[i])) continue;

                    if (keys[i] == '{')
                    {
                        if (start == -1)
                            start = i;
                        else if (end == -1)
                        {
                            end = i;
                            break;
                        }
                    }
                    else
                        break;
                }
            }

            bool notV3 = end != -1;

            string[] parts;
            if (notV3)
            {
                // Keeps the leading brace and drops the trailing ones; ParseKeysV4 removes the
                // remaining braces from each entry.
                parts = keys.Substring(start).TrimEnd(' ', '}').Split(';');
            }
            else
            {
                parts = keys.Trim(' ', '\t', '{', '}').Split(';');
            }

            if (!notV3)
            {
                return ParseKeysV3(parts);
            }

            return ParseKeysV4(parts);
        }

        /// <summary>
        /// Each entry is instance-type[-group], e.g. "0x1A-0x2-0x3" becomes instance 26, type 2,
        /// group 3. Entries with fewer than two dash-separated parts are skipped.
        /// </summary>
        static List<ResourceKeyInstanceFirst> ParseKeysV3(string[] array)
        {
            var list = new List<ResourceKeyInstanceFirst>(array.Length);

            for (int i = 0; i < array.Length; i++)
            {
                var tmp = array[i].Trim(' ').Split('-');if (tmp.Length < 2) continue;

                var instance = ParseUInt64(tmp[0]);
                uint type = 0, group = 0;

                if (tmp.Length > 1)
                {
                    type = ParseUInt32(tmp[1]);
                    // With only two parts the group defaults to 0.
                    group = (uint)(tmp.Length > 2 ? (int)ParseUInt32(tmp[2]) : 0);
                }

                list.Add(new ResourceKeyInstanceFirst(instance, type, group));
            }

            return list;
        }

        /// <summary>
        /// Each entry is [group-]type-list, where the list starts with '[' or '{' and holds
        /// space-separated instances sharing that type and group.
        /// </summary>
        static List<ResourceKeyInstanceFirst> ParseKeysV4(string[] array)
        {
            var list = new List<ResourceKeyInstanceFirst>(array.Length);

            for (int i = 0; i < array.Length; i++)
            {
                var tmp = array[i].Trim(' ', '{', '}').Split('-');
                if (tmp.Length < 2) continue;

                uint type = 0, group = 0;
                int idx = 0;

                if (tmp.Length > 1)
                {
                    type = 0;

                    // Walks the parts before the list: the first part is the group when there are
                    // at least three parts, and the next one is the type. For "0x3-0x2-[0x1A
                    // 0x1B]" the group becomes 3, the type 2, and the loop stops at the bracket
                    // with idx 2.
                    for (; idx < tmp.Length; idx++)
                    {
                        if (tmp[idx].Length > 0 && (tmp[idx][0] == '[' || tmp[idx][0] == '{'))
                            break;

                        if (idx == 0 && tmp.Length > 2)
                            group = ParseUInt32(tmp[idx]);
                        else if (type == 0)
                            type = ParseUInt32(tmp[idx]);
                        else
                        {
                            // A third non-list value marks the entry as malformed; idx -1 makes
                            // the code below skip it.
                            idx = -1;
                            break;
                        }
                    }
                }

                if (idx != -1)
                {
                    // In the example the list "[0x1A 0x1B]" yields two keys, (26, 2, 3) and (27,
                    // 2, 3).
                    var instances = tmp[idx].Trim(new char[] { ' ', '[', ']', '{', '}' }).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var v in instances) list.Add(new ResourceKeyInstanceFirst(ParseUInt64(v), type, group));
                }
            }

            return list;
        }

        /// <summary>
        /// Merges items in each collection of catalog.All that share a CatalogGroupId and at least
        /// one object key. Both items must have non-null ObjectKeys for Intersect.
        /// </summary>
        public void RemoveDuplicates(MtxCatalog catalog)
        {
            foreach (var group in catalog.All)
            {
                for (int i = 0; i < group.Count; i++)
                {
                    var item1 = group.Items[i];

                    for (int j = i + 1; j < group.Count; j++)
                    {
                        if (j == i) continue;

                        var item2 = group.Items[j];

                        if (item1.CatalogGroupId == item2.CatalogGroupId && item1.ObjectKeys.Intersect(item2.ObjectKeys).Any())
                        {
                            // A zero name or description key on one item is first filled from the
                            // other item, so a blank copy can still merge.
                            if(item1.NameKey.Key != item2.NameKey.Key)
                            {
                                if (item1.NameKey.Key == 0)
                                    item1.NameKey = item2.NameKey;
                                else if (item2.NameKey.Key == 0)
                                    item2.NameKey = item1.NameKey;
                            }

                            if (item1.DescriptionKey.Key != item2.DescriptionKey.Key)
                            {
                                if (item1.DescriptionKey.Key == 0)
                                    item1.DescriptionKey = item2.DescriptionKey;
                                else if (item2.DescriptionKey.Key == 0)
                                    item2.DescriptionKey = item1.DescriptionKey;
                            }

                            // Items that still differ in name or description after filling are
                            // treated as distinct and both kept.
                            if (item1.NameKey.Key != item2.NameKey.Key || item1.DescriptionKey.Key != item2.DescriptionKey.Key) 
                                continue;

                            // A zero RemapId is filled from the other item before one of the pair
                            // is dropped.
                            if (item1.RemapId != item2.RemapId)
                            {
                                if (item1.RemapId == 0)
                                    item1.RemapId = item2.RemapId;
                                else if (item2.RemapId == 0)
                                    item2.RemapId = item1.RemapId;
                            }

                            // The item whose PackId compares greater or equal survives. It absorbs
                            // item2's keys that it lacks, and j is stepped back so the item that
                            // slid into slot j is checked next.
                            if (item1.PackId >= item2.PackId)
                            {
                                var keys = item2.ObjectKeys.Except(item1.ObjectKeys);
                                item1.ObjectKeys.AddRange(keys);
                                group.Items.RemoveAt(j--);
                            
                                // With equal pack ids, i is stepped back so the outer loop
                                // revisits item1 and compares its now larger key list against the
                                // items after it again.
                                if (item1.PackId == item2.PackId) i--;
                            }
                            else
                            {
                                // item1 is dropped instead. Stepping i back and leaving the inner
                                // loop makes the outer loop restart at the same index, which now
                                // holds the next item.
                                group.Items.RemoveAt(i--);
                                j--;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
