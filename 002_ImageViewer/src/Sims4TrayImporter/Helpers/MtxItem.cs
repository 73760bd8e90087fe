/*
 * Holds items read with a version and game version, each item tied to a pack and catalog group,
 * plus a comparer for sorting them. A collection either starts empty with reserved capacity or
 * wraps a list it is given. Items carry keys and remap data that stay settable after construction,
 * and links back to a parent collection and a group.
 */
using System;
using System.Collections.Generic;
using Sims4.Common.Enums;
using Sims4.GameData.Component;

namespace Sims4TrayImporter.Helpers
{
    [System.Diagnostics.DebuggerDisplay("[Count: {Count}]")]
    public class MtxItemCollection
    {
        /// <summary>
        /// Count only sets the list's initial capacity, so Count stays zero until items are added;
        /// a negative count makes the List constructor throw.
        /// </summary>
        public MtxItemCollection(Int16 version, int count, string gameVersion)
        {
            Version = version;
            GameVersion = gameVersion;
            Items = new List<MtxItem>(count);
        }

        /// <summary>
        /// Keeps the caller's list itself, so later changes to that list show in Items and Count.
        /// </summary>
        public MtxItemCollection(Int16 version, List<MtxItem> items, string gameVersion)
        {
            Version = version;
            GameVersion = gameVersion;
            Items = items;
        }

        public int Version { get; }
        public string GameVersion { get; internal set; }
        public List<MtxItem> Items { get; }
        public int Count => Items.Count;
    }


    [System.Diagnostics.DebuggerDisplay("[{PackId}], {CatalogGroupId}, {RemapId}")]
    public class MtxItem
    {
        public MtxItem(GamePackIDEx packId, Int16 reserved, UInt64 groupId)
        {
            PackId = packId;
            Reserved = reserved;
            CatalogGroupId = groupId;
        }

        public GamePackIDEx PackId { get; internal set; }
        public Int16 Reserved { get; }
        public UInt64 CatalogGroupId { get; }
        public UInt32 RemapId { get; set; }
        public LocalizationKey NameKey { get; set; }
        public LocalizationKey DescriptionKey { get; set; }
        public List<ResourceKeyInstanceFirst> ObjectKeys { get; set; }
        /// <summary>
        /// Parent and Group start null and can be set only inside this assembly, so readers must
        /// allow null.
        /// </summary>
        public MtxItemCollection Parent { get; internal set; } = null;
        public MtxGroup Group { get; internal set; } = null;
    }

    /// <summary>
    /// Orders items by pack id, then by catalog group id.
    /// </summary>
    public class MtxItemComparer : IComparer<MtxItem>
    {
        public int Compare(MtxItem x, MtxItem y)
        {
            // Pack ids compare by their int values, and only equal packs fall through to the
            // catalog group id; for example, pack 1 with group 9 sorts before pack 2 with group 3.
            int result = ((int)x.PackId).CompareTo((int)y.PackId);
            return result != 0 ? result : x.CatalogGroupId.CompareTo(y.CatalogGroupId);
        }
    }
}
