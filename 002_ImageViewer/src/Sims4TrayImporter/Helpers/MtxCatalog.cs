/*
 * Keeps catalog items in three collections (CAS, Buy, Build) and an optional set of catalog
 * groups, and passes the whole catalog to MtxCatalogWriter for saving. The item collections and
 * groups are assigned through setters after construction and may stay null. MtxGroupCollection
 * finds a group by either its catalog group id or its remap id, and it remembers the last lookup
 * so that repeated queries for the same id skip the linear search.
 */
using Sims4;
using Sims4.Common.Enums;
using Sims4.GameData.Component;
using Sims4TrayImporter;
using Sims4TrayImporter.PackData;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Sims4TrayImporter.Helpers
{
    /// <summary>
    /// The debugger display calls Count(), so viewing a catalog in the debugger sums all three
    /// collections.
    /// </summary>
    [DebuggerDisplay("[Count: {Count()}]")]
    public class MtxCatalog
    {
        public MtxCatalog(int version, int reserved0, int reserved1)
        {
            Version = version;
            Reserved0 = reserved0;
            Reserved1 = reserved1;
        }

        public int Version
        {
            get;
        }

        public int Reserved0
        {
            get;
        }

        public int Reserved1
        {
            get;
        }

        public MtxItemCollection CreateASim
        {
            get;
            set;
        }

        public MtxItemCollection BuyMode
        {
            get;
            set;
        }

        public MtxItemCollection BuildMode
        {
            get;
            set;
        }

        /// <summary>
        /// Yields the collections in CAS, Buy, Build order and skips any that are null, so a
        /// catalog with nothing assigned yields nothing.
        /// </summary>
        public IEnumerable<MtxItemCollection> All
        {
            get
            {
                if (CreateASim != null)
                    yield return CreateASim;
                if (BuyMode != null)
                    yield return BuyMode;
                if (BuildMode != null)
                    yield return BuildMode;
            }
        }

        /// <summary>
        /// A null collection or a null Items list counts as zero. For example, 3 CAS items, no Buy
        /// collection and 5 Build items give 8.
        /// </summary>
        public int Count()
        {
            int count = 0;

            if (CreateASim != null && CreateASim.Items != null)
                count += CreateASim.Items.Count;
            if (BuyMode != null && BuyMode.Items != null)
                count += BuyMode.Items.Count;
            if (BuildMode != null && BuildMode.Items != null)
                count += BuildMode.Items.Count;

            return count;
        }

        public MtxGroupCollection CatalogGroups
        {
            get;
            set;
        }

        /// <summary>
        /// Passes the bool to the writer's obsolete overload, where true selects the readable text
        /// layout and false the binary one.
        /// </summary>
        public void Save(string filename, bool text = true)
        {
            var catWriter = new MtxCatalogWriter();
            catWriter.Save(filename, this, text);
        }
    }

    [DebuggerDisplay("[Count: {Count}]")]
    public class MtxGroupCollection
    {
        public MtxGroupCollection()
            : this(0)
        { }

        /// <summary>
        /// Cache for the indexer: the id asked for last and the group found for it, which is null
        /// on a miss. lastGroupId starts at ulong.MaxValue, so the first lookup of any other id
        /// searches the list.
        /// </summary>
        MtxGroup lastGroup;
        private ulong lastGroupId = ulong.MaxValue;

        public MtxGroupCollection(int count)
        {
            Groups = new List<MtxGroup>(count);
        }

        public MtxGroupCollection(IEnumerable<MtxGroup> groups)
        {
            Groups = new List<MtxGroup>(groups);
        }

        public List<MtxGroup> Groups
        {
            get;
        }

        /// <summary>
        /// The result, a miss included, is reused while the same id is asked again. Groups added to
        /// or removed from Groups are therefore only seen after a different id has been looked up.
        /// </summary>
        public MtxGroup this[ulong groupid]
        {
            get
            {
                if (groupid != lastGroupId)
                {
                    lastGroupId = groupid;
                    lastGroup = Groups.FirstOrDefault(k => k.CatalogGroupId == groupid || k.RemapId == groupid);
                }
                return lastGroup;
            }
        }

        public int Count
        {
            get
            {
                return Groups.Count;
            }
        }

    }

    [DebuggerDisplay("[{CatalogGroupId}], GroupItems.Count: {GroupItems.Count}")]
    public class MtxGroup
    {
        public MtxGroup(ulong groupId)
        {
            CatalogGroupId = groupId;
        }

        public ulong CatalogGroupId
        {
            get;
        }

        /// <summary>
        /// This is the second id by which the MtxGroupCollection indexer finds the group; being a
        /// uint, it can only match ids up to 0xFFFFFFFF.
        /// </summary>
        public uint RemapId
        {
            get;
            set;
        }

        public MtxItemCollection Items
        {
            get;
            set;
        }

        public MtxGroupCollection Parent
        {
            get;
            internal set;
        }

    }
}
