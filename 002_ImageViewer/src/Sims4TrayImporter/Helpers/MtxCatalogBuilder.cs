/*
 * Builds an MTX catalog by scanning game package files and grouping each accepted resource into
 * CAS, Buy or Build items keyed by catalog group, and can also write the result to disk. The
 * public build methods turn a Categories flag set into three booleans and call BuildInternal.
 * BuildInternal opens each package and parses matching resources through the nested Ex wrapper
 * classes. It merges entries that share a catalog group, applies a fixed remap table and sorts
 * each list. The wrappers expose pack ID, pack flags and a catalog group; for build resources the
 * group is parsed lazily from bytes left over after the base parser. RemapCatalog and MergeWith
 * work on catalogs that already exist and change their items in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using Sims4.Common.Enums;
using Sims4.GameData;
using Sims4.GameData.Component;
using Sims4.GameData.Resources;

namespace Sims4TrayImporter.Helpers
{
    /// <summary>
    /// Holds no per-build state: each call creates its own lists, lookup dictionaries and remap
    /// dictionary. One instance can therefore be reused for several builds, and one build's results
    /// never leak into the next.
    /// </summary>
    public sealed class MtxCatalogBuilder
    {
        public const int CurrentVersion = 0;

        #region Public Methods

        /// <summary>
        /// The default Categories value is zero, which the overload below treats as all three
        /// categories. Passing null for paths makes BuildInternal fall back to the game's main
        /// directories.
        /// </summary>
        public MtxCatalog BuildCatalog(Categories categories = Categories.Default)
        {
            return BuildCatalog(categories, null);
        }

        /// <summary>
        /// Zero, or any value containing all three flags, selects everything. Otherwise each flag
        /// is tested on its own. For example, CAS | Build (value 5) gives cas true, buy false and
        /// build true, so object entries are skipped and BuyMode receives no scanned items. Bits
        /// outside All are masked away and have no effect.
        /// </summary>
        public MtxCatalog BuildCatalog(Categories categories = Categories.Default, params string[] paths)
        {
            if (categories == 0 || ((categories & Categories.All) == Categories.All))
            {
                // Every category is scanned here, whatever the caller passed in paths.
                return BuildInternal(paths, true, true, true);
            }

            return BuildInternal(paths,
                (categories & Categories.CAS) == Categories.CAS,
                (categories & Categories.Buy) == Categories.Buy,
                (categories & Categories.Build) == Categories.Build
                );
        }

        /// <summary>
        /// Scans the default game directories, then saves to filename in the format chosen by
        /// readable.
        /// </summary>
        public void RebuildCatalog(string filename, bool readable = false, Categories categories = Categories.Default)
        {
            RebuildCatalog(filename, readable, categories, null);
        }

        /// <summary>
        /// Uses the same category selection as BuildCatalog, then saves the result. The whole scan
        /// finishes before the writer is created, so an exception during scanning leaves the target
        /// file untouched by this method.
        /// </summary>
        public void RebuildCatalog(string filename, bool readable = false, Categories categories = Categories.Default, params string[] paths)
        {
            MtxCatalog catalog;

            // A zero value and a value containing all three flags both enable every category,
            // matching BuildCatalog.
            if (categories == 0 || ((categories & Categories.All) == Categories.All))
            {
                catalog = BuildInternal(paths, true, true, true);
            }
            else
            {
                catalog = BuildInternal(paths,
                        (categories & Categories.CAS) == Categories.CAS,
                        (categories & Categories.Buy) == Categories.Buy,
                        (categories & Categories.Build) == Categories.Build
                    );
            }

            // The writer is created only after a complete catalog exists, and it receives that
            // catalog as a whole.
            MtxCatalogWriter writer = new MtxCatalogWriter();
            // readable true selects the ASCII format; otherwise the catalog is written as Binary.
            writer.Save(filename, catalog, readable ? MtxCatalogFormat.ASCII : MtxCatalogFormat.Binary);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Core scan. It resolves the directories, then handles each live entry of an accepted type
        /// in each package. It parses the resource and finds or creates the MtxItem for its catalog
        /// group in that category's dictionary. It then fills any missing name, description and
        /// remap values and records the entry's resource key once. After all packages are read,
        /// each list is sorted and wrapped in an MtxItemCollection tagged with the detected game
        /// version.
        /// </summary>
        private MtxCatalog BuildInternal(string[] paths, bool cas, bool buy, bool build)
        {
            IEnumerable<string> directories;
            // An empty array is treated like null, so a params call with no values still scans the
            // default game directories.
            if (paths != null && paths.Length > 0)
            {
                directories = paths;
            }
            else
            {
                // Without caller paths, the scan uses the directory set that ResourceFinder3
                // reports for the main game.
                directories = Sims4.GameData.PackageHelper.ResourceFinder3.GetGameDirectories(Sims4.GameData.PackageHelper.GameDirectories.Main);
            }
            // Only files directly inside each directory whose names match the
            // Client*Build?.package pattern are scanned; subfolders are not searched.
            IEnumerable<string> packages = Sims4.GameData.PackageHelper.ResourceFinder3.GetPackageFiles(directories, SearchOption.TopDirectoryOnly, "Client*Build?.package");

            // Entry types the scan cares about. CASPART and FEATURED_LOOK feed CAS, OBJECT feeds
            // Buy, and MTX_BUNDLE is accepted but dropped in the switch. Every other listed type
            // reaches the default branch and is parsed as a build part. Membership here is what
            // keeps unrecognised types out, because the default branch would otherwise take any of
            // them.
            List<MtxCatalogResourceType> acceptedResources = new List<MtxCatalogResourceType>()
            {
                MtxCatalogResourceType.CASPART,
                MtxCatalogResourceType.FEATURED_LOOK,


                MtxCatalogResourceType.BLOCK,
                MtxCatalogResourceType.CEILING_RAIL,
                MtxCatalogResourceType.COLUMN,
                MtxCatalogResourceType.EXCHANGE_BLUEPRINT,
                MtxCatalogResourceType.FENCE,
                MtxCatalogResourceType.FLOOR_PATTERN,
                MtxCatalogResourceType.FLOOR_TRIM,
                MtxCatalogResourceType.FOUNDATION,
                MtxCatalogResourceType.FOUNTAIN_TRIM,
                MtxCatalogResourceType.FRIEZE,
                MtxCatalogResourceType.HALFWALL_TRIM,
                MtxCatalogResourceType.LOCATOR,
                MtxCatalogResourceType.MAGAZINE_COLLECTION,
                MtxCatalogResourceType.MODULAR_PIECE,
                MtxCatalogResourceType.MTX_BUNDLE,
                MtxCatalogResourceType.OBJECT,
                MtxCatalogResourceType.PATTERN,
                MtxCatalogResourceType.POOL_TRIM,
                MtxCatalogResourceType.RAILING,
                MtxCatalogResourceType.ROOF,
                MtxCatalogResourceType.ROOF_PATTERN,
                MtxCatalogResourceType.ROOF_TRIM,
                MtxCatalogResourceType.SHARED_ROOM,
                MtxCatalogResourceType.SLOT_TYPE_SET,
                MtxCatalogResourceType.STAIR,
                MtxCatalogResourceType.STYLE,
                MtxCatalogResourceType.TERRAIN_PAINT,
                MtxCatalogResourceType.WALL,
                MtxCatalogResourceType.WALL_PATTERN,
                MtxCatalogResourceType.WINDOW_SET,
            };

            // The lists keep catalog groups in first-seen order until the final sort. The
            // 10240-entry capacities only preallocate; they do not limit the number of items.
            List<MtxItem> cas_items = new List<MtxItem>(10 * 1024);
            List<MtxItem> buy_items = new List<MtxItem>(10 * 1024);
            List<MtxItem> build_items = new List<MtxItem>(10 * 1024);
            // Each dictionary maps a catalog group ID to the same MtxItem instance that its list
            // holds. An update made through either one therefore changes a single object, and an
            // item is added to a list only when its dictionary lacks the group.
            Dictionary<ulong, MtxItem> cas_lookup = new Dictionary<ulong, MtxItem>();
            Dictionary<ulong, MtxItem> buy_lookup = new Dictionary<ulong, MtxItem>();
            Dictionary<ulong, MtxItem> build_lookup = new Dictionary<ulong, MtxItem>();
            // Fetched once per build and shared by every branch below, so the large dictionary is
            // not rebuilt for each entry.
            var remap = GetRemapList();

            foreach (string package in packages)
            {
                // The package is disposed once its entries are processed, so anything kept must be
                // copied out first. For that reason every wrapper parses its data, and BuildPartEx
                // copies its trailing bytes, while the resource stream is still open.
                using (Package p = Package.Open(package))
                {
                    // One PackageSource per package file, shared by every IndexSource created from
                    // that package's entries.
                    PackageSource source = new PackageSource(package);

                    // Extract everything
                    foreach (var pi in p.Entries)
                    {
                        // Ignore deleted items
                        if (pi.mnCompressionType == Package.CompressionType.DeletedRecord)
                            continue;

                        // MTX only needs a limited resource set
                        MtxCatalogResourceType type = (MtxCatalogResourceType)pi.mType;
                        // The cast to the enum is unchecked, so any type number converts. This
                        // linear Contains check is what filters unknown values out before the
                        // switch.
                        if (!acceptedResources.Contains(type))
                            continue;

                        // Inside this switch, continue moves on to the next package entry rather
                        // than just leaving the switch. A disabled category or an MTX_BUNDLE entry
                        // is therefore dropped without its stream being opened.
                        switch (type)
                        {
                            case MtxCatalogResourceType.CASPART:
                                {
                                    // Checked before OpenResource, so CAS parts cost nothing to
                                    // skip when CAS is disabled.
                                    if (!cas) continue;

                                    // The stream lives only for this block, so all fields this
                                    // branch needs are read from resource before the block ends.
                                    using (Stream stream = p.OpenResource(pi))
                                    {
                                        // CASPartEx reports its PrototypeId as the catalog group.
                                        // That value is 32 bits wide and widens to the
                                        // dictionary's ulong key.
                                        CASPartEx resource = new CASPartEx(stream);
                                        // No type argument is passed here, so IndexSource.Type
                                        // stays 0 for CAS parts, unlike the other branches.
                                        resource.IndexSource = new IndexSource(source, pi.FullInstance, pi.mGroup);

                                        MtxItem item;
                                        // The first entry for a catalog group creates the item and
                                        // seeds its pack data, name and description. Later entries
                                        // with the same group reuse that item and can only add
                                        // keys or fill gaps.
                                        if (!cas_lookup.TryGetValue(resource.CatalogGroup, out item))
                                        {
                                            // Pack ID and pack flags come from whichever entry
                                            // created the item; later entries in the same group
                                            // never change them.
                                            item = new MtxItem((GamePackIDEx)resource.PackID, (short)resource.PackFlags, resource.CatalogGroup);
                                            cas_lookup[resource.CatalogGroup] = item;
                                            cas_items.Add(item);
                                            item.NameKey = new LocalizationKey(resource.Title);
                                            item.DescriptionKey = new LocalizationKey(resource.Description);
                                        }

                                        // The remap table is consulted only for groups above
                                        // uint.MaxValue, and only while RemapId is still 0. For
                                        // example, group 18174945866913649961 exceeds 4294967295
                                        // and is in the table, so its item gets 65076 the first
                                        // time it is seen. A 32-bit group ID never matches this
                                        // test.
                                        if (item.RemapId == 0 && item.CatalogGroupId > uint.MaxValue && remap.TryGetValue(item.CatalogGroupId, out uint id))
                                        {
                                            item.RemapId = id;
                                        }
                                        // A later entry in the group can fill a missing name but
                                        // never replaces one already set, so the first non-zero
                                        // title seen wins.
                                        if (item.NameKey.IsEmpty && resource.Title != 0)
                                        {
                                            item.NameKey = new LocalizationKey(resource.Title);
                                        }
                                        // Same gap-filling rule as the name: a zero description
                                        // from a later entry leaves the item unchanged.
                                        if (item.DescriptionKey.IsEmpty && resource.Description != 0)
                                        {
                                            item.DescriptionKey = new LocalizationKey(resource.Description);
                                        }

                                        // ObjectKeys starts null on a new item and is created on
                                        // first use, so later code can assume the list exists once
                                        // an entry is recorded.
                                        if (item.ObjectKeys == null)
                                        {
                                            item.ObjectKeys = new List<ResourceKeyInstanceFirst>();
                                        }

                                        // The key stores instance, type and group exactly as they
                                        // appear in the package index entry.
                                        ResourceKeyInstanceFirst key = new ResourceKeyInstanceFirst(pi.FullInstance, pi.mType, pi.mGroup);
                                        // Duplicates are detected with IndexOf, a linear search
                                        // using the key type's Equals. The cost of this check
                                        // grows with the number of keys already stored on the
                                        // item.
                                        if (item.ObjectKeys.IndexOf(key) == -1)
                                        {
                                            item.ObjectKeys.Add(key);
                                        }
                                    }
                                }
                                break;

                            case MtxCatalogResourceType.OBJECT:
                                {
                                    // Buy entries are skipped before their stream is opened when
                                    // Buy is disabled.
                                    if (!buy) continue;

                                    using (Stream stream = p.OpenResource(pi))
                                    {
                                        // BuyPartEx takes pack ID and flags from the product
                                        // section and the catalog group from the object section.
                                        // That group is a full 64-bit value, so buy items can pass
                                        // the uint.MaxValue remap test.
                                        BuyPartEx resource = new BuyPartEx(stream);
                                        // Unlike the CAS branch, the entry type is passed here, so
                                        // IndexSource.Type holds the real resource type.
                                        resource.IndexSource = new IndexSource(source, pi.FullInstance, pi.mGroup, pi.mType);

                                        MtxItem item;
                                        // Buy items have their own dictionary, so a buy group
                                        // never merges with a CAS or build item that has the same
                                        // number.
                                        if (!buy_lookup.TryGetValue(resource.CatalogGroup, out item))
                                        {
                                            item = new MtxItem((GamePackIDEx)resource.PackID, (short)resource.PackFlags, resource.CatalogGroup);
                                            buy_lookup[resource.CatalogGroup] = item;
                                            buy_items.Add(item);
                                            // Name and description keys are read from the product
                                            // section through the CTProductBaseResource view of
                                            // the resource.
                                            item.NameKey = new LocalizationKey(((CTProductBaseResource)resource).Product.mNameKey);
                                            item.DescriptionKey = new LocalizationKey(((CTProductBaseResource)resource).Product.mDescriptionKey);
                                        }

                                        // Same remap rule as the CAS branch: only groups above
                                        // uint.MaxValue whose item has no remap ID yet.
                                        if (item.RemapId == 0 && item.CatalogGroupId > uint.MaxValue && remap.TryGetValue(item.CatalogGroupId, out uint id))
                                        {
                                            item.RemapId = id;
                                        }
                                        // Only a non-zero product name key can fill a name that is
                                        // still empty.
                                        if (item.NameKey.IsEmpty && ((CTProductBaseResource)resource).Product.mNameKey != 0)
                                        {
                                            item.NameKey = new LocalizationKey(((CTProductBaseResource)resource).Product.mNameKey);
                                        }
                                        if (item.DescriptionKey.IsEmpty && ((CTProductBaseResource)resource).Product.mDescriptionKey != 0)
                                        {
                                            item.DescriptionKey = new LocalizationKey(((CTProductBaseResource)resource).Product.mDescriptionKey);
                                        }

                                        if (item.ObjectKeys == null)
                                        {
                                            item.ObjectKeys = new List<ResourceKeyInstanceFirst>();
                                        }

                                        // Identical key construction to the other branches, so
                                        // merged items hold keys of the same shape.
                                        ResourceKeyInstanceFirst key = new ResourceKeyInstanceFirst(pi.FullInstance, pi.mType, pi.mGroup);
                                        if (item.ObjectKeys.IndexOf(key) == -1)
                                        {
                                            item.ObjectKeys.Add(key);
                                        }
                                    }
                                }
                                break;

                            case MtxCatalogResourceType.MTX_BUNDLE:
                                // Bundle entries pass the acceptance list but are dropped here
                                // without their data being read.
                                continue;

                            case MtxCatalogResourceType.FEATURED_LOOK:
                                {
                                    // Featured looks count as CAS content, so they follow the cas
                                    // flag.
                                    if (!cas) continue;

                                    using (Stream stream = p.OpenResource(pi))
                                    {
                                        // PackID is preset to -1. If the directory lookup below
                                        // throws, this is the value the new item receives.
                                        CASFeaturedLookEx resource = new CASFeaturedLookEx(stream) { PackID = (GamePackID)(-1) };
                                        // The entry type is passed, so IndexSource.Type is set for
                                        // looks, unlike CAS parts.
                                        resource.IndexSource = new IndexSource(source, pi.FullInstance, pi.mGroup, pi.mType);

                                        // Get the FeaturedLook's Pack ID from the name of the package's parent directory
                                        try
                                        {
                                            // The pack name is the last folder of the package
                                            // path. For D:\Game\Data\Foo\ClientFullBuild0.package,
                                            // GetDirectoryName gives D:\Game\Data\Foo and
                                            // GetFileNameWithoutExtension then returns Foo.
                                            string packName = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(source.Source));

                                            // Client packages should use the name "BASE"
                                            if (packName.Equals("Client", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                // A package in a folder named Client, in any letter
                                                // case, is looked up as BASE instead.
                                                packName = "BASE";
                                            }

                                            // Attempt to determine the actual pack ID from the package name
                                            resource.PackID = Sims4.Common.Pack.GetPackID(packName ?? "");
                                        }
                                        catch
                                        {
                                            // no-op
                                        }

                                        // Any exception from the path parsing or the pack lookup
                                        // is swallowed, leaving PackID at -1. Featured looks share
                                        // cas_lookup with CAS parts, so a look and a part with the
                                        // same prototype ID merge into one item.
                                        MtxItem item;
                                        if (!cas_lookup.TryGetValue(resource.CatalogGroup, out item))
                                        {
                                            // The pack ID stored on the item is the folder-derived
                                            // one, or -1, not anything read from the look data
                                            // itself.
                                            item = new MtxItem((GamePackIDEx)resource.PackID, (short)resource.PackFlags, resource.CatalogGroup);
                                            cas_lookup[resource.CatalogGroup] = item;
                                            cas_items.Add(item);
                                            // Looks carry name and description keys directly,
                                            // rather than through a title field or a product
                                            // section.
                                            item.NameKey = new LocalizationKey(resource.NameKey);
                                            item.DescriptionKey = new LocalizationKey(resource.DescriptionKey);
                                        }

                                        // Same remap rule as the other branches, applied to the
                                        // look's prototype-based group.
                                        if (item.RemapId == 0 && item.CatalogGroupId > uint.MaxValue && remap.TryGetValue(item.CatalogGroupId, out uint id))
                                        {
                                            item.RemapId = id;
                                        }
                                        // Non-zero look keys fill gaps left by an earlier CAS part
                                        // or look in the same group.
                                        if (item.NameKey.IsEmpty && resource.NameKey != 0)
                                        {
                                            item.NameKey = new LocalizationKey(resource.NameKey);
                                        }
                                        if (item.DescriptionKey.IsEmpty && resource.DescriptionKey != 0)
                                        {
                                            item.DescriptionKey = new LocalizationKey(resource.DescriptionKey);
                                        }

                                        if (item.ObjectKeys == null)
                                        {
                                            item.ObjectKeys = new List<ResourceKeyInstanceFirst>();
                                        }

                                        // Keys from parts and looks go into one list when they
                                        // share a group, so one item can hold several resource
                                        // types.
                                        ResourceKeyInstanceFirst key = new ResourceKeyInstanceFirst(pi.FullInstance, pi.mType, pi.mGroup);
                                        if (item.ObjectKeys.IndexOf(key) == -1)
                                        {
                                            item.ObjectKeys.Add(key);
                                        }
                                    }
                                }
                                break;

                            // Every accepted type not handled above arrives here, from BLOCK
                            // through WINDOW_SET, and is parsed as a BuildPartEx.
                            default:
                                {
                                    // Build entries are skipped before any bytes are read when
                                    // Build is disabled.
                                    if (!build) continue;

                                    using (Stream stream = p.OpenResource(pi))
                                    {
                                        // The IndexSource goes into the constructor because
                                        // catalog group parsing later switches on its Type and may
                                        // fall back to its Id.
                                        var resource = new BuildPartEx(stream, new IndexSource(source, pi.FullInstance, pi.mGroup, pi.mType));

                                        MtxItem item;
                                        // Reading CatalogGroup triggers the lazy swatch-group
                                        // parse. When a parser applies, the result is cached, so
                                        // the later reads in this block do not parse again.
                                        if (!build_lookup.TryGetValue(resource.CatalogGroup, out item))
                                        {
                                            // The group passed to MtxItem is the parsed swatch
                                            // group or the entry's instance ID, whichever
                                            // CatalogGroup produced.
                                            item = new MtxItem((GamePackIDEx)resource.PackID, (short)resource.PackFlags, resource.CatalogGroup);
                                            build_lookup[resource.CatalogGroup] = item;
                                            build_items.Add(item);
                                            // Build parts take name and description from their
                                            // product section, as buy objects do.
                                            item.NameKey = new LocalizationKey(resource.Product.mNameKey);
                                            item.DescriptionKey = new LocalizationKey(resource.Product.mDescriptionKey);
                                        }

                                        // Swatch groups are 64-bit, so build items can pass the
                                        // uint.MaxValue test and receive a remap ID.
                                        if (item.RemapId == 0 && item.CatalogGroupId > uint.MaxValue && remap.TryGetValue(item.CatalogGroupId, out uint id))
                                        {
                                            item.RemapId = id;
                                        }
                                        if (item.NameKey.IsEmpty && resource.Product.mNameKey != 0)
                                        {
                                            item.NameKey = new LocalizationKey(resource.Product.mNameKey);
                                        }
                                        if (item.DescriptionKey.IsEmpty && resource.Product.mDescriptionKey != 0)
                                        {
                                            item.DescriptionKey = new LocalizationKey(resource.Product.mDescriptionKey);
                                        }

                                        if (item.ObjectKeys == null)
                                        {
                                            item.ObjectKeys = new List<ResourceKeyInstanceFirst>();
                                        }

                                        // Entries that share a swatch group collect all their keys
                                        // on one item.
                                        ResourceKeyInstanceFirst key = new ResourceKeyInstanceFirst(pi.FullInstance, pi.mType, pi.mGroup);
                                        if (item.ObjectKeys.IndexOf(key) == -1)
                                        {
                                            item.ObjectKeys.Add(key);
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            // Lastly, sort everything
            var comparer = new MtxItemComparer();
            // Sorting waits until every package has been read, so items created in any package are
            // ordered together by MtxItemComparer.
            cas_items.Sort(comparer);
            buy_items.Sort(comparer);
            build_items.Sort(comparer);

            // Determine the game version
            if (!MtxCatalogUtilities.TryGetGameVersionFromDefaultINI(out string gameVersion))
            {
                gameVersion = "0.0.0.0";
            }

            var catalog = new MtxCatalog(0, 0, 0);

            // A disabled category gets a collection built through the overload taking an integer
            // instead of a list. No scanned items are attached, yet all three catalog properties
            // are still assigned and never left null.
            if (cas)
            {
                // The sorted list itself is handed to the collection together with the detected
                // game version.
                catalog.CreateASim = new MtxItemCollection(0, cas_items, gameVersion);
            }
            else
            {
                catalog.CreateASim = new MtxItemCollection(0, 0, gameVersion);
            }

            if (buy)
            {
                catalog.BuyMode = new MtxItemCollection(0, buy_items, gameVersion);
            }
            else
            {
                catalog.BuyMode = new MtxItemCollection(0, 0, gameVersion);
            }

            if (build)
            {
                catalog.BuildMode = new MtxItemCollection(0, build_items, gameVersion);
            }
            else
            {
                catalog.BuildMode = new MtxItemCollection(0, 0, gameVersion);
            }

            return catalog;
        }

        /// <summary>
        /// Applies the remap table to an existing catalog. It returns the number of items updated
        /// across all three collections plus the number of groups updated in CatalogGroups. Unlike
        /// BuildInternal, no uint.MaxValue test is made here. Only entries whose RemapId is still 0
        /// change, and every table value is non-zero, so a second run returns 0.
        /// </summary>
        public int RemapCatalog(MtxCatalog catalog)
        {
            // A fresh table is built for each call, as in BuildInternal.
            var remap = GetRemapList();

            return
                RemapItems(catalog.CreateASim, remap) +
                RemapItems(catalog.BuyMode, remap) +
                RemapItems(catalog.BuildMode, remap) +
                RemapGroups(catalog.CatalogGroups, remap);
        }

        /// <summary>
        /// Counts only items that received an ID during this call. Items that already carry one, or
        /// whose group is missing from the table, are left alone.
        /// </summary>
        private int RemapItems(MtxItemCollection collection, Dictionary<ulong, uint> remapList)
        {
            int count = 0;
            foreach (var item in collection.Items)
            {
                if (item.RemapId == 0 && remapList.TryGetValue(item.CatalogGroupId, out uint id))
                {
                    item.RemapId = id;
                    if (item.Group != null && item.Group.RemapId != 0)
                    {
                        item.Group.RemapId = id;
                    }
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Each newly matched group passes its ID down to member items that have none. Those items
        /// are not added to the count, which reflects groups only.
        /// </summary>
        private int RemapGroups(MtxGroupCollection collection, Dictionary<ulong, uint> remapList)
        {
            int count = 0;
            foreach (var group in collection.Groups)
            {
                if (group.RemapId == 0 && remapList.TryGetValue(group.CatalogGroupId, out uint id))
                {
                    group.RemapId = id;
                    count++;

                    // Member items that already carry a remap ID keep it, even when it differs
                    // from the group's new ID.
                    foreach (var item in group.Items.Items)
                    {
                        if (item.RemapId == 0)
                        {
                            item.RemapId = id;
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Builds a new dictionary on every call, mapping catalog group IDs to uint remap IDs. Keys
        /// must be unique: the collection initializer calls Add, which throws ArgumentException on
        /// a repeated key. Values may repeat, so many groups share one remap ID; several entries,
        /// for example, map to 66150.
        /// </summary>
        private Dictionary<ulong, uint> GetRemapList()
        {
            return new Dictionary<ulong, uint>
            {
                { 18174945866913649961, 65076 },
                { 4395281208392334954, 65078 },
                { 12245757211982367173, 65080 },
                { 4285629205532181831, 65081 },
                { 14642708866559943879, 65082 },
                { 10946902925003231448, 65083 },
                { 6022612934541231126, 65084 },
                { 9793507127028431698, 65085 },
                { 16961388424142589198, 65086 },
                { 1679581735644938174, 65087 },
                { 7363321237410022527, 65088 },
                { 12002253897023885542, 65089 },
                { 3949380029705127168, 65090 },
                { 10734023378259989171, 65091 },
                { 4910205048240080647, 65092 },
                { 10782864579693684047, 65093 },
                { 4466895900954393869, 65094 },
                { 2318237009886932093, 65095 },
                { 10099166048971729108, 65096 },
                { 10881945078232920547, 65097 },
                { 18216175688985633631, 65200 },
                { 1425767696313096065, 65202 },
                { 2398987168027566011, 65204 },
                { 2649604505461897331, 65205 },
                { 15019289570243216854, 65262 },
                { 7819568905855803729, 65304 },
                { 5533445545424476553, 65306 },
                { 1482768044504910479, 65351 },
                { 11815854254967113026, 65353 },
                { 17254649983535890210, 65484 },
                { 237381242142619515, 65486 },
                { 14342849185222587232, 65606 },
                { 8486729934221202998, 65606 },
                { 9251976803019330584, 65608 },
                { 13480933442959403094, 65608 },
                { 1502141903254090132, 65624 },
                { 7536666800345389170, 65624 },
                { 13472567992605400593, 65685 },
                { 6831484754915850626, 65794 },
                { 17267095175407526920, 65795 },
                { 1624310230969556852, 65797 },
                { 9183819925379139524, 65798 },
                { 15822885974942625712, 65827 },
                { 12464541221139462032, 65827 },
                { 7967043553384413432, 65827 },
                { 8885070034825861080, 65827 },
                { 6513834324634986664, 65832 },
                { 13460673858770090697, 65834 },
                { 1480832726547377077, 65836 },
                { 5501224629119129685, 65837 },
                { 1568504001105038293, 65838 },
                { 2537308862244908637, 65839 },
                { 3236787420998971215, 65853 },
                { 395801526158514341, 65855 },
                { 6533694767927324852, 66134 },
                { 12098039156334699325, 66139 },
                { 15873027621016797291, 66139 },
                { 8848368676074357210, 66142 },
                { 4809365760938490304, 66142 },
                { 11945944073678534194, 66144 },
                { 4174839774953242476, 66144 },
                { 9550519146983842055, 66146 },
                { 9657381032195736521, 66148 },
                { 2903537544379982620, 66150 },
                { 11795945742297641970, 66150 },
                { 5523278443936893786, 66150 },
                { 18302661351225518146, 66150 },
                { 532661207408166526, 66150 },
                { 14378174637199456725, 66150 },
                { 643878042078396919, 66150 },
                { 5573717252157105564, 66150 },
                { 7989770817555392193, 66150 },
                { 9366832622167910886, 66150 },
                { 800636236632204363, 66150 },
                { 13859976240194385691, 66150 },
                { 7136918461346867298, 66150 },
                { 6464666422014296489, 66150 },
                { 11283876455399626610, 66150 },
                { 1152528751395164623, 66154 },
                { 6452061677817227080, 66155 },
                { 2533840496079130982, 66156 },
                { 16822179452594267559, 66207 },
                { 6922215020688142163, 66207 },
                { 16623144613070006755, 66304 },
                { 236656229677171961, 66458 },
                { 2809229187847910473, 66460 },
                { 15807517831374852155, 66462 },
                { 2937340243872202008, 66464 },
                { 15310051531915596638, 66472 },
                { 1004071254876936097, 66480 },
                { 901089632627124493, 66488 },
                { 6827306354962606655, 66817 },
                { 6585908522249520018, 67234 },
                { 2130425054086597213, 67401 },
                { 2806198051092799649, 67401 },
                { 4065581540878141957, 67401 },
                { 4579303487074190701, 67401 },
                { 6087089109983128174, 67401 },
                { 7717696949601916906, 67401 },
                { 8765930472048614745, 67401 },
                { 8873149863839911701, 67401 },
                { 10029696542324500324, 67401 },
                { 11992854190479667030, 67401 },
                { 15842196746261220781, 67401 },
                { 16881471843116312199, 67401 },
                { 919027775496773243, 67555 },
                { 10124026772940477163, 67555 },
                { 17247589684338532552, 68305 },
                { 11928486066130093083, 69518 },
                { 3683446399305733253, 71058 },
                { 7926623156019340295, 71385 },
                { 4961301534720176435, 71409 },
                { 17772032483772690621, 71456 },
                { 14985948723470119787, 71518 },
                { 7578850786087671815, 71904 },
                { 6934020431591679655, 71906 },
                { 13410732043929111023, 71950 },
                { 9749730255388904094, 72185 },
                { 4334242530430183875, 72187 },
                { 5375817345943206559, 72189 },
                { 7891937680718010276, 72191 },
                { 4343300336196071258, 73532 },
                { 9267687399653224878, 73533 },
                { 5548034986610992604, 73534 },
                { 57237714311958290, 73751 },
                { 17823262654876775513, 73762 },
                { 7913629276522805254, 73764 },
                { 3557326640636548478, 73836 },
                { 5956973780260869422, 73836 },
                { 3563398618203864121, 74317 },
                { 620892490011781881, 74651 },
                { 670504744393779752, 74651 },
                { 956866622601128395, 74651 },
                { 2531628705531125140, 74651 },
                { 5399319521356792063, 74651 },
                { 6748846889626313459, 74651 },
                { 9659390166659677202, 74651 },
                { 10467750817805150777, 74651 },
                { 10485684844583972905, 74651 },
                { 12388675995035282777, 74651 },
                { 12616381081970168737, 74651 },
                { 12619278409853496115, 74651 },
                { 15020771304128892624, 74651 },
                { 15748705871848685764, 74651 },
                { 16136445909706506875, 74651 },
                { 16684801399500555392, 74651 },
                { 18043525989028385983, 74651 },
                { 18436160184220554755, 74651 },
                { 10712629545047472801, 75676 },
                { 11613342465290375416, 81856 },
                { 4512211924617807919, 81856 },
                { 13290118044131841294, 81856 },
                { 7788743769547900885, 81856 },
                { 386215734665880133, 81857 },
                { 3465061606927466846, 81857 },
                { 10752467336818846062, 81858 },
                { 13150792909463270792, 81858 },
                { 4429021144227938087, 81859 },
                { 10965793448348982321, 81859 },
                { 9382874297570915455, 83960 },
                { 6456127594686760692, 85167 },
                { 11592725948808459546, 85169 },
                { 3318044955752151026, 85171 },
                { 6733446825874760902, 85173 },
                { 4179608739055744310, 85175 },
                { 13030055612935868022, 85190 },
                { 8492928858407380308, 85894 },
                { 6805276507546033954, 85895 },
                { 13386767904433184761, 85896 },
                { 5852791420646013303, 85904 },
                { 13411726280967773074, 85904 },
                { 14142800944184545094, 85904 },
                { 6127543273837921357, 85904 },
                { 17558100910914178126, 86019 },
                { 11249542877431082194, 86026 },
                { 13656090905407577615, 86057 },
                { 10322859488858209240, 86057 },
                { 5246827980889859745, 86057 },
                { 1480193532235335634, 86057 },
                { 2758867776526612771, 86057 },
                { 17729131281729911607, 88387 },
                { 8296787283537213596, 88387 },
                { 16740814383146240714, 88889 },
                { 14308082794786306766, 88891 },
                { 11501580622978303750, 88893 },
                { 11851732468957331672, 89343 },
                { 16610810480702685851, 89343 },
                { 14231484106515150953, 89343 },
                { 2177581906941760228, 89343 },
                { 1267272674707250401, 89343 },
                { 10292168169710952930, 89343 },
                { 4011683005932456504, 89343 },
                { 13157083734555310536, 89402 },
                { 174747339542783394, 89427 },
                { 12262305343631439118, 89444 },
                { 18183484367670732307, 89453 },
                { 133089183574849093, 89454 },
                { 1172607134118592744, 89459 },
                { 776802983130523468, 89464 },
                { 5411905318105332588, 89472 },
                { 16046209329841747698, 89477 },
                { 1149428161130198421, 89507 },
                { 17810537737014719817, 89543 },
                { 1471676769918476172, 89545 },
                { 3961042404009665827, 89549 },
                { 17318581085492629601, 89557 },
                { 17493871254587553560, 91016 },
                { 15311805335089042506, 91330 },
                { 9943146598109512559, 91332 },
                { 9792797688279885281, 91363 },
                { 15625082835465494675, 91443 },
                { 11621141888322485880, 91544 },
                { 6000303680890794235, 91701 },
                { 6897205983227925079, 93387 },
                { 5360397778523974082, 93390 },
                { 13281174759774810881, 93391 },
                { 16957790118937832729, 93681 },
                { 4309091422836054750, 93738 },
                { 11460264974774377675, 93741 },
                { 16309379065136820651, 93747 },
                { 14946614384294344872, 93811 },
                { 3392358819497580089, 93964 },
                { 9080003964788189765, 94308 },
                { 8481676377163254535, 94406 },
                { 15455225042922959000, 94408 },
                { 6306424687875162345, 94410 },
                { 15876134762336291732, 94412 },
                { 10807132098089063851, 94414 },
                { 10635948968733579900, 94416 },
                { 17218672191103972850, 94424 },
                { 8902781777150603405, 94427 },
                { 3738086969938140958, 94428 },
                { 4682450365856799759, 94526 },
                { 6406784803505854283, 94538 },
                { 16886526953382327657, 94551 },
                { 16830594155164182342, 94639 },
                { 18019615214145301555, 94640 },
                { 5835127614863013400, 94641 },
                { 5009231714114719611, 94642 },
                { 8604290115796809915, 94643 },
                { 6511933438559777715, 94644 },
                { 10668456084956578798, 94645 },
                { 10944636803690126554, 94646 },
                { 14498304867927431026, 94647 },
                { 14387518809074680205, 95706 },
                { 7444680637611477055, 96553 },
                { 290325799325799228, 97200 },
                { 2967316171738916321, 97221 },
                { 3963677768581388027, 97221 },
                { 5127334889134442875, 97221 },
                { 7122050998724726707, 97221 },
                { 8402183552181667071, 97221 },
                { 9318386389412596139, 97221 },
                { 13386968667694540011, 97221 },
                { 13644436478028822267, 97221 },
                { 15144987389032941907, 97221 },
                { 17651690322126600371, 97221 },
                { 17811792058897736363, 97221 },
                { 18188814560379067651, 97221 },
                { 8953893571887745432, 97221 },
                { 9192300736896504128, 97221 },
                { 13202220370460922926, 97221 },
                { 4405464064803514534, 97221 },
                { 14067893215866325152, 97221 },
                { 519184348984147546, 97221 },
                { 16831544756532506340, 97221 },
                { 6997585377130180570, 97221 },
                { 8987326898547836677, 97222 },
                { 1568707933609846935, 97222 },
                { 14099594553172205719, 97222 },
                { 8441682618445016249, 97222 },
                { 8255971962490968280, 97313 },
                { 15128763913592198095, 97734 },
                { 10977154483632278391, 97756 },
                { 9904357246468912857, 98549 },
                { 8537218871182125706, 98822 },
                { 5515449647117285655, 98875 },
                { 584835676685599756, 100545 },
                { 3172172926776314899, 100545 },
                { 6374089424937734767, 100545 },
                { 7811001081578519179, 100545 },
                { 16788302713483807183, 100545 },
                { 17051996158904164815, 100545 },
                { 17107805059333973100, 100545 },
                { 18381956622589949523, 100545 },
                { 8309835236897547786, 101234 },
                { 6251541412110414589, 101287 },
                { 5535482520909491595, 101366 },
                { 5923927017000020520, 101375 },
                { 7078806444248762197, 101384 },
                { 13788523146487483320, 101521 },
                { 6428502688166896043, 101523 },
                { 6119642715412787829, 101527 },
                { 1187288451983889746, 101527 },
                { 15709072131672645601, 101527 },
                { 3398946786403235776, 101527 },
                { 11181789880513162927, 101527 },
                { 8717883326255543059, 101527 },
                { 15257934418089675354, 101527 },
                { 10495542700303501228, 101527 },
                { 2210699870662499884, 101527 },
                { 6593178179645504199, 101527 },
                { 4939675622713318503, 101527 },
                { 10774183917198374374, 101527 },
                { 8555657743876987837, 101527 },
                { 11017315984515996308, 101527 },
                { 11954345948267149647, 101527 },
                { 12326534693468432087, 101527 },
                { 2978242201367375663, 101527 },
                { 2570388839839301044, 101527 },
                { 13473629542466085050, 101527 },
                { 8698600962912331891, 101527 },
                { 870163547497559515, 101527 },
                { 7552187978387716059, 101527 },
                { 13763409921102314919, 101527 },
                { 2360046360685547823, 101527 },
                { 15650919569224061840, 101527 },
                { 10783111468776795801, 101527 },
                { 3384701617737148071, 101527 },
                { 12723239729442043374, 101527 },
                { 16281716443338401505, 101527 },
                { 3689644474811531104, 101527 },
                { 1513301805019826391, 101529 },
                { 5876121747400386390, 101531 },
                { 13100778931538457788, 101709 },
                { 6519079227560900783, 101712 },
                { 3096258168781280589, 101712 },
                { 10078374240078815397, 101742 },
                { 16611819478024508875, 101798 },
                { 14212987315051984929, 101909 },
                { 2720895760524595542, 101984 },
                { 13369543622418182315, 101987 },
                { 12060461267524979483, 101991 },
                { 17207837765721323947, 101993 },
                { 17648781726871494970, 101996 },
                { 13970390831623669131, 101997 },
                { 8573519113575539723, 102000 },
                { 8970079335321352362, 102001 },
                { 8746145627078825933, 102001 },
                { 14948743047957033218, 102001 },
                { 13301181956672915835, 102001 },
                { 2024805204616673640, 102001 },
                { 1889807170009522976, 102001 },
                { 13681054421532241640, 102001 },
                { 9934485003318288603, 102001 },
                { 4209967246047400677, 102001 },
                { 16625305162399625046, 102001 },
                { 3745454736448067824, 102001 },
                { 3507732465130157264, 102001 },
                { 81691715331307713, 102001 },
                { 4487642418740263900, 102001 },
                { 2882881284495530454, 102001 },
                { 7685024306136878583, 102001 },
                { 5476296300797463255, 102001 },
                { 6230439981549924904, 102001 },
                { 11434987480646688988, 102001 },
                { 10911611438266271045, 102001 },
                { 818843789150085475, 102001 },
                { 7560236915499868483, 102001 },
                { 9742148318655183892, 102001 },
                { 1671919374119610804, 102001 },
                { 9844644445669391504, 102001 },
                { 16936548959084368392, 102001 },
                { 5811016278914241799, 102001 },
                { 4742422658681853150, 102001 },
                { 9253141018209338864, 102001 },
                { 16036016243117648153, 102001 },
                { 15014470029831737083, 102004 },
                { 18350358666583242667, 102007 },
                { 7892505408725061275, 102009 },
                { 1777074281816987323, 102010 },
                { 2890057930846297451, 102013 },
                { 5843359941263891307, 102015 },
                { 14205013747222488843, 102017 },
                { 6915042651330821929, 102205 },
                { 6886608812121810201, 102208 },
                { 2763805112612840383, 102238 },
                { 17034072719378803586, 102251 },
                { 3192191724490246190, 102252 },
                { 3841297094127503850, 102268 },
                { 10985152307010649782, 102270 },
                { 4802271685289241888, 102467 },
                { 2998829214508717964, 102467 },
                { 6897569994503129542, 102467 },
                { 18051172080212733064, 102475 },
                { 14717751197157095641, 102475 },
                { 17300607638446826707, 102475 },
                { 4834517499661329323, 102475 },
                { 3065736296824949388, 102475 },
                { 6619420927859995832, 102477 },
                { 7984830129821906645, 102477 },
                { 15204898171282327331, 102477 },
                { 13130030610631545470, 102477 },
                { 1695291617963725798, 102477 },
                { 13992530801377513531, 102477 },
                { 9250459818170548751, 102477 },
                { 13042921005967054534, 102477 },
                { 16236046858016152908, 102477 },
                { 10372606415596828089, 102477 },
                { 7707794936057811363, 102477 },
                { 4280313419153325274, 102477 },
                { 14462548876678162500, 102477 },
                { 17996238828491237537, 102477 },
                { 14304659168466290675, 102477 },
                { 13056172153822441774, 102477 },
                { 3064453961031928924, 102518 },
                { 17448405658969942425, 102520 },
                { 17858154778508255013, 102562 },
                { 8550649463283948619, 102578 },
                { 8442267712530190458, 102591 },
                { 2683759590695202016, 102605 },
                { 12221873001603291837, 102608 },
                { 6181290620627923328, 102611 },
                { 10694849000632982677, 102820 },
                { 9841204873848843040, 102881 },
                { 2122623496871910205, 102930 },
                { 8056409891743145024, 102981 },
                { 3192428969291153336, 102994 },
                { 12224975752847518476, 103003 },
                { 10890725779697349894, 103263 },
                { 15936217644710466029, 103288 },
                { 1151660131774208144, 103294 },
                { 10837520727255737717, 103294 },
                { 3181928220557151155, 103294 },
                { 15160991976228736442, 103294 },
                { 12849461200329221313, 103294 },
                { 11663544186520525574, 103575 },
                { 14414588083162288616, 103575 },
                { 8163004419875305199, 103575 },
                { 15952821455249915991, 103575 },
                { 8908213526203126532, 103575 },
                { 9144960692463443309, 103575 },
                { 9982333583986856813, 103575 },
                { 6029319760108561925, 103575 },
                { 14641318139482027983, 103575 },
                { 17084150614902002022, 103575 },
                { 12096955955232340158, 103575 },
                { 2941414339369828431, 103575 },
                { 9615710872865786423, 103575 },
                { 15889323910966018878, 103575 },
                { 13467080471882671067, 103575 },
                { 16561808683324359571, 103575 },
                { 13895267839784291456, 103575 },
                { 17932578099754521459, 103575 },
                { 14748768480149508296, 103575 },
                { 12113470729877155511, 103575 },
                { 12316563745524593243, 103575 },
                { 8828987385477211449, 103575 },
                { 756965114635513599, 103575 },
                { 14122581074023727130, 103575 },
                { 8461104551851043201, 103575 },
                { 2897622154904225530, 103575 },
                { 11780819613993366543, 103575 },
                { 180704419636798903, 103575 },
                { 6925548546940570826, 103575 },
                { 13032262118111340956, 103575 },
                { 15837784761611791180, 103584 },
                { 15313694403599648156, 103646 },
                { 5451872592498521460, 103650 },
                { 8936478480721905804, 103736 },
                { 1104526827443110888, 103738 },
                { 2010917642515025632, 103991 },
                { 1666265305849589345, 104081 },
                { 15101707314407059524, 104156 },
                { 10585182031306332544, 104201 },
                { 16466718396761078232, 104423 },
                { 17723465847713809088, 104425 },
                { 9130107486697760611, 104427 },
                { 3313093517048144386, 104629 },
                { 1053093239377733673, 104716 },
                { 13863440744709810034, 104772 },
                { 3093260457531959549, 104784 },
                { 14688538483180118794, 104888 },
                { 16558722834300944579, 105136 },
                { 18142938274901594287, 105191 },
                { 18045527707877169420, 105191 },
                { 13199021713551087534, 105211 },
                { 6046395057286724999, 105223 },
                { 16273563755935423845, 105306 },
                { 10144808635878316045, 105375 },
                { 10949853038824597732, 105375 },
                { 14807843236972350426, 105375 },
                { 5187549848373907690, 105375 },
                { 4934742996521391790, 105375 },
                { 11746280440191788678, 105429 },
                { 1533201958438161502, 105450 },
                { 845630644715967436, 105654 },
                { 599865651669930567, 105669 },
                { 1916844522048474555, 105953 },
                { 14476380637228539658, 105956 },
                { 5748123394191235907, 105987 },
                { 3140568609259659016, 106074 },
                { 6737362918258782671, 106123 },
                { 1865865988569879889, 106133 },
                { 7643403844965647436, 106468 },
                { 12459015510591377565, 106492 },
                { 5620083455855923115, 106493 },
                { 8749117090680350615, 106495 },
                { 10950114601147563165, 106496 },
                { 1639665089735776853, 106497 },
                { 4649114937742051817, 106583 },
                { 10357077138541137167, 106636 },
                { 3474059531307352338, 106708 },
                { 14195042716128325856, 106922 },
                { 5123679861354308182, 106932 },
                { 996948602358431509, 106972 },
                { 7081697136622217448, 106984 },
                { 17340742833917555359, 107140 },
                { 18183070326401871115, 107144 },
                { 14278871670094173775, 107171 },
                { 7079067372352315833, 107172 },
                { 8151899291224755416, 107272 },
                { 12931500633494929078, 107274 },
                { 4054598498203528822, 107311 },
                { 11614180886317654565, 107353 },
                { 3688513251920473429, 107355 },
                { 258892202744147493, 107357 },
                { 11076369737919366546, 107389 },
                { 10212525895797851239, 107468 },
                { 11336591021833387225, 107469 },
                { 13757805925963945434, 107479 },
                { 16421350863943924055, 107502 },
                { 4243777895621857227, 107511 },
                { 16429588241899660565, 107532 },
                { 7956860544028851719, 107533 },
                { 13122508608481787942, 107534 },
                { 12049553086866943507, 107535 },
                { 13022440695542290711, 107536 },
                { 17467208510193996363, 107537 },
                { 18423977792032986974, 107538 },
                { 18064444633958718528, 107540 },
                { 6360763907577501872, 107553 },
                { 9302574560044770103, 107641 },
                { 14636701306601002109, 107642 },
                { 16987151792331558893, 107643 },
                { 4152301428346556351, 107644 },
                { 3369799032752583527, 107645 },
                { 459533154002702019, 107646 },
                { 14772728619568004270, 107734 },
                { 3456676309903685118, 107745 },
                { 13932501036116241958, 107752 },
                { 3628884764905596916, 107762 },
                { 9161571361230656448, 107763 },
                { 11889816201217721026, 107836 },
                { 10813797139275736074, 107848 },
                { 9112698795335001497, 107917 },
                { 17985220705929972217, 107918 },
                { 8154340813043418797, 107977 },
                { 5119730774275984415, 107979 },
                { 11835141102663932055, 107981 },
                { 12841948399208995599, 108110 },
                { 9834017445161208268, 108386 },
                { 5370952318284442168, 108508 },
                { 1370537074434055697, 108509 },
                { 8238587363293971495, 108519 },
                { 392790295156848233, 108520 },
                { 18359308031066201899, 108523 },
                { 12624748330125331529, 108524 },
                { 13658380782589191966, 108615 },
                { 16885005461300928452, 108755 },
                { 3046851856307053625, 108762 },
                { 1341157044553656121, 108913 },
                { 11609081576623560297, 108950 },
                { 9769280853892178518, 108953 },
                { 246716291230743595, 108965 },
                { 18269878471820095240, 109043 },
                { 11228717742299083065, 109056 },
                { 5596605872816458024, 109114 },
                { 15620170680793242133, 109114 },
                { 1573889072468375810, 109114 },
                { 18366793782452684039, 109114 },
                { 14591742244565033660, 109114 },
                { 15418232503472813833, 109114 },
                { 15798928398968047846, 109114 },
                { 5277982618648041019, 109114 },
                { 1045716672256140721, 109164 },
                { 1641942083703274320, 109169 },
                { 10346794935206450261, 109176 },
                { 16992646339787408661, 109215 },
                { 11604723704399981094, 109225 },
                { 18058441729277743970, 109936 },
                { 15461610494112458397, 109965 },
                { 12327942870680980361, 110042 },
                { 18215309232264124689, 110058 },
                { 18162659439965216988, 110059 },
                { 7960694167618683684, 110071 },
                { 2577466383917007907, 110277 },
                { 9982122815723470491, 110350 },
                { 2991622088768445589, 110352 },
                { 5184549058163144205, 110354 },
                { 3300374776599534385, 110356 },
                { 15290498724248270307, 110367 },
                { 14028245025839705504, 110442 },
                { 11317959977988890599, 110442 },
                { 12082756232930112182, 110442 },
                { 229743429749247316, 110442 },
                { 15868665977382180011, 110791 },
                { 3236379677561809001, 111008 },
                { 5008026157939596199, 111026 },
                { 8905132723074080193, 111300 },
                { 10386947819261836869, 111341 },
                { 3092348397844561183, 111369 },
                { 11106162428819427846, 114365 },
                { 16967202483899401532, 114370 },
                { 3110540555586515114, 114371 },
                { 13009187077535081368, 114372 },
                { 14298530876591256866, 114373 },
                { 16092744080938171880, 114661 },
                { 3186489053601893258, 114661 },
                { 16950522800593735963, 114661 },
                { 3726841326207938672, 117291 },
                { 13979467926424218157, 117291 },
                { 11058148513492311787, 117291 },
                { 14453529740979770317, 117291 },
                { 16349178171931372080, 117299 },
                { 13608358495631880940, 117299 },
                { 4717690143742700286, 117299 },
                { 1661027456624051486, 117299 },
            };
        }

        /// <summary>
        /// Merges catalog2 into catalog1 one collection at a time. catalog1 receives the result,
        /// and catalog2's collections lose every item that matched one in catalog1. A mismatch in
        /// catalog version stops the merge before anything changes.
        /// </summary>
        public void MergeWith(MtxCatalog catalog1, MtxCatalog catalog2)
        {
            if (catalog1.Version != catalog2.Version)
            {
                throw new InvalidDataException("Cannot merge catalogs with different versions.");
            }

            // The collections are merged in the order CreateASim, BuildMode, BuyMode. A collection
            // version mismatch therefore throws after any earlier collections have already been
            // merged.
            MergeCollections(catalog1.CreateASim, catalog2.CreateASim);
            MergeCollections(catalog1.BuildMode, catalog2.BuildMode);
            MergeCollections(catalog1.BuyMode, catalog2.BuyMode);
        }

        /// <summary>
        /// Matches items by CatalogGroupId. For each item of the first collection, every remaining
        /// item of the second is checked, and each match is folded into the first item and then
        /// removed from the second. Whatever remains in the second collection is appended as new,
        /// and the combined list is re-sorted.
        /// </summary>
        private void MergeCollections(MtxItemCollection collection1, MtxItemCollection collection2)
        {
            if (collection1.Version != collection2.Version)
            {
                throw new InvalidDataException();
            }

            if (collection1.GameVersion != collection2.GameVersion)
            {
                System.Version.TryParse(collection1.GameVersion, out System.Version v1);
                System.Version.TryParse(collection2.GameVersion, out System.Version v2);

                if (v2 > v1)
                {
                    collection1.GameVersion = collection2.GameVersion;
                }
            }

            // Items in collection1 are only updated in place here; new items are added after both
            // loops finish, so this loop never reaches them.
            for (int i = 0; i < collection1.Items.Count; i++)
            {
                var groupId = collection1.Items[i].CatalogGroupId;

                // Count is read on every pass, so the removals below shorten the inner loop as it
                // runs.
                for (int j = 0; j < collection2.Items.Count; j++)
                {
                    if (collection2.Items[j].CatalogGroupId == groupId)
                    {
                        var item1 = collection1.Items[i];
                        var item2 = collection2.Items[j];

                        // Descriptions only fill gaps: item1 keeps its own key and takes item2's
                        // only when its own is empty.
                        if (!item2.DescriptionKey.IsEmpty)
                        {
                            if (item1.DescriptionKey.IsEmpty)
                            {
                                item1.DescriptionKey = item2.DescriptionKey;
                            }
                        }
                        // Names follow the same gap-filling rule as descriptions.
                        if (!item2.NameKey.IsEmpty)
                        {
                            if (item1.NameKey.IsEmpty)
                            {
                                item1.NameKey = item2.NameKey;
                            }
                        }

                        if (item1.PackId != item2.PackId)
                        {
                            // Differing pack IDs resolve to the larger number; for example, 3
                            // against 7 gives 7. The result is converted through short and
                            // GamePackID back to GamePackIDEx.
                            item1.PackId = (GamePackIDEx)(GamePackID)(short)Math.Max((int)item1.PackId, (int)item2.PackId);
                        }

                        if (item1.RemapId != item2.RemapId)
                        {
                            // Unlike the other fields, a differing RemapId is always replaced by
                            // item2's value, even when item2's value is 0.
                            item1.RemapId = item2.RemapId;
                        }

                        // Except yields each of item2's keys that item1 lacks, once each, so
                        // appending them leaves item1 with both sets of keys.
                        var keyDiff = item2.ObjectKeys.Except(item1.ObjectKeys);
                        if (!keyDiff.FirstOrDefault().IsEmpty)
                        {
                            item1.ObjectKeys.AddRange(keyDiff);
                        }

                        // Removing at j and then decrementing j stops the loop from skipping the
                        // item that slides into position j. Because the match is removed, a later
                        // item in collection1 with the same group finds nothing left to merge.
                        collection2.Items.RemoveAt(j--);
                    }
                }
            }

            // The items left here are catalog groups that exist only in collection2; they are
            // added unchanged.
            if (collection2.Count > 0)
            {
                collection1.Items.AddRange(collection2.Items);
            }

            // The merged list is re-sorted with the same comparer BuildInternal uses, so appended
            // items end up in order.
            collection1.Items.Sort(new MtxItemComparer());
        }

        #endregion

        #region Public Enums

        /// <summary>
        /// Flags combined by the public build methods: CAS 1, Buy 2, Build 4, and All 7. Default
        /// (0) is treated the same as All by BuildCatalog and RebuildCatalog.
        /// </summary>
        [Flags]
        public enum Categories
        {
            Default = 0,
            CAS = 1 << 0,
            Buy = 1 << 1,
            Build = 1 << 2,
            All = CAS | Buy | Build
        };

        #endregion

        #region Helper Classes

        /// <summary>
        /// Wraps a package file path. The FEATURED_LOOK branch reads Source to find the pack folder
        /// name, and the hash code comes from the path string.
        /// </summary>
        [DebuggerDisplay("{Source}")]
        private class PackageSource
        {
            public PackageSource(string source)
            {
                this.Source = source;
            }

            public string Source { get; }

            public override bool Equals(object obj)
            {
                return this.Source.Equals(obj);
            }

            public override int GetHashCode()
            {
                return this.Source.GetHashCode();
            }
        }

        /// <summary>
        /// Identifies a package entry by type, group and instance, plus the package it came from.
        /// </summary>
        [DebuggerDisplay("{Type}-{Group}-{Id}")]
        private class IndexSource
        {
            /// <summary>
            /// Group and type default to 0, which is how the CAS branch creates its sources, with
            /// Type left at 0.
            /// </summary>
            public IndexSource(PackageSource packageSource, ulong id, uint group = 0, uint type = 0)
            {
                this.PackageSource = packageSource;
                this.Id = id;
                this.Group = group;
                this.Type = type;
            }

            public PackageSource PackageSource { get; }
            public uint Type { get; }
            public uint Group { get; }
            public ulong Id { get; }

            /// <summary>
            /// Equality compares type, group and instance only and ignores PackageSource, so the
            /// same key from two packages counts as equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is IndexSource index)
                {
                    return this.Type == index.Type && this.Id == index.Id && this.Group == index.Group;
                }
                // Any object that is not an IndexSource, including null, falls through to
                // reference equality, which cannot match.
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                // The XOR hash agrees with Equals but collides easily. For example, Id 5, Group 1,
                // Type 4 and Id 1, Group 1, Type 0 both hash to 0; Equals still tells them apart.
                return this.Id.GetHashCode() ^ this.Group.GetHashCode() ^ this.Type.GetHashCode();
            }
        }

        /// <summary>
        /// Adds an IndexSource slot to a CAS part and uses its prototype ID as the catalog group.
        /// </summary>
        [DebuggerDisplay("{Name}")]
        private class CASPartEx : PartDataResource
        {
            public CASPartEx(string filename) : base(filename)
            { }

            public CASPartEx(Stream stream) : base(stream)
            { }

            public IndexSource IndexSource { get; set; }

            /// <summary>
            /// A uint, so CAS part groups never exceed uint.MaxValue.
            /// </summary>
            public uint CatalogGroup => this.PrototypeId;
        }

        /// <summary>
        /// Exposes pack ID, pack flags and the 64-bit catalog group through shortcut properties
        /// over the Product and Object sections that the base class parses.
        /// </summary>
        private class BuyPartEx : CTProductObjectResource
        {
            public BuyPartEx(string filename) : base(filename)
            { }

            public BuyPartEx(Stream stream) : base(stream, null)
            { }

            public GamePackID PackID => this.Product.mPackID;
            public PackFlags PackFlags => this.Product.mPackFlags;
            /// <summary>
            /// The group comes from the object section's own field; buy objects involve no swatch
            /// parsing.
            /// </summary>
            public ulong CatalogGroup => this.Object.mCatalogGroup;

            public IndexSource IndexSource { get; set; }
        }

        /// <summary>
        /// Common shape of the build-side wrappers. Code can read pack data, catalog group and
        /// IndexSource through it without knowing which wrapper it holds.
        /// </summary>
        private interface IBuildPartEx
        {
            GamePackID PackID { get; }
            PackFlags PackFlags { get; }
            ulong CatalogGroup { get; }

            IndexSource IndexSource { get; set; }
        }

        /// <summary>
        /// Same properties as BuyPartEx, but this class also implements IBuildPartEx.
        /// </summary>
        private class BuildBuyPartEx : CTProductObjectResource, IBuildPartEx
        {
            public BuildBuyPartEx(string filename) : base(filename)
            { }

            public BuildBuyPartEx(Stream stream) : base(stream, null)
            { }

            public GamePackID PackID => this.Product.mPackID;
            public PackFlags PackFlags => this.Product.mPackFlags;
            public ulong CatalogGroup => this.Object.mCatalogGroup;

            public IndexSource IndexSource { get; set; }
        }

        /// <summary>
        /// Parses the shared product header through the base class, then keeps every remaining byte
        /// of the stream in extraData. The type-specific catalog group can then be parsed later,
        /// after the package stream is closed.
        /// </summary>
        private class BuildPartEx : CTProductBaseResource, IBuildPartEx
        {
            public BuildPartEx(Stream stream, IndexSource indexSource) : base(stream, null)
            {
                this.IndexSource = indexSource;
                // Must run after the base constructor has consumed its part, because it captures
                // everything from the current stream position to the end.
                ReadExtraData(stream);
            }

            /// <summary>
            /// Holds the trailing bytes that every From parser reads; ReadExtraData makes sure it
            /// is never null.
            /// </summary>
            private byte[] extraData;
            public byte[] ExtraData => extraData;

            public GamePackID PackID => this.Product.mPackID;
            public PackFlags PackFlags => this.Product.mPackFlags;
            /// <summary>
            /// Returns the cached swatch group when there is one; otherwise it parses once. When no
            /// parser applies, the instance ID is returned and nothing is cached, so each later
            /// access tries again.
            /// </summary>
            public ulong CatalogGroup
            {
                get
                {
                    if (swatchGrouping == null)
                    {
                        if (!ReadSwatchGrouping())
                        {
                            return this.IndexSource.Id;
                        }
                    }

                    return swatchGrouping.Value;
                }
            }

            /// <summary>
            /// Null means not parsed yet. Any value a switch parser returns, zero included, is
            /// cached.
            /// </summary>
            private ulong? swatchGrouping;

            public IndexSource IndexSource { get; set; }

            /// <summary>
            /// Copies from the current position to the end, reallocating the buffer after each
            /// read. If 1100 bytes remain and each read fills its request, the reads return 512,
            /// 512 and 76, and extraData grows to 512, 1024 and then 1100 bytes.
            /// </summary>
            private void ReadExtraData(Stream stream)
            {
                byte[] data = new byte[512];
                int read = 0;

                // Loops until Read returns 0, so short reads in the middle of the stream are
                // handled.
                while ((read = stream.Read(data, 0, 512)) > 0)
                {
                    if (extraData == null)
                    {
                        extraData = new byte[read];
                        Array.Copy(data, extraData, read);
                    }
                    else
                    {
                        var temp = new byte[extraData.Length + read];
                        extraData.CopyTo(temp, 0);
                        Array.Copy(data, 0, temp, extraData.Length, read);
                        extraData = temp;
                    }
                }

                // With nothing left in the stream, extraData becomes an empty array rather than
                // null.
                if (extraData == null)
                {
                    extraData = new byte[0];
                }
            }

            /// <summary>
            /// Dispatches on the entry type stored in IndexSource to the offset parser for that
            /// layout; each listed type caches its result and returns true. Other types go to
            /// FromUnknown, where only a non-zero result counts as found. A false return sends the
            /// caller back to the instance ID.
            /// </summary>
            private bool ReadSwatchGrouping()
            {
                if (this.IndexSource?.Type != 0)
                {
                    switch ((MtxCatalogResourceType)this.IndexSource.Type)
                    {
                        case MtxCatalogResourceType.FENCE:
                            swatchGrouping = this.FromFence();
                            return true;
                        case MtxCatalogResourceType.FLOOR_PATTERN:
                            swatchGrouping = this.FromFloor();
                            return true;
                        case MtxCatalogResourceType.FLOOR_TRIM:
                            swatchGrouping = this.FromFloorTrim();
                            return true;
                        case MtxCatalogResourceType.FOUNDATION:
                            swatchGrouping = this.FromFoundation();
                            return true;
                        case MtxCatalogResourceType.FRIEZE:
                            swatchGrouping = this.FromFrieze();
                            return true;
                        case MtxCatalogResourceType.FOUNTAIN_TRIM:
                            swatchGrouping = this.FromFountainTrim();
                            return true;
                        case MtxCatalogResourceType.POOL_TRIM:
                            swatchGrouping = this.FromPoolTrim();
                            return true;
                        case MtxCatalogResourceType.RAILING:
                            // Railings are read with the stair-rail layout.
                            swatchGrouping = this.FromStairRail();
                            return true;
                        case MtxCatalogResourceType.ROOF_PATTERN:
                            swatchGrouping = this.FromRoofPattern();
                            return true;
                        case MtxCatalogResourceType.ROOF_TRIM:
                            swatchGrouping = this.FromRoofTrim();
                            return true;
                        case MtxCatalogResourceType.CEILING_RAIL:
                            swatchGrouping = this.FromCeilingRail();
                            return true;
                        case MtxCatalogResourceType.STAIR:
                            swatchGrouping = this.FromStair();
                            return true;
                        case MtxCatalogResourceType.WALL_PATTERN:
                            swatchGrouping = this.FromWallPattern();
                            return true;
                        case MtxCatalogResourceType.MAGAZINE_COLLECTION:
                            // Magazine collections are read with the styled-room layout.
                            swatchGrouping = this.FromStyledRoom();
                            return true;
                        case MtxCatalogResourceType.COLUMN:
                            // Columns share the versioned object layout parsed by FromObject.
                            swatchGrouping = this.FromObject();
                            return true;
                    }
                }

                ulong id = FromUnknown((MtxCatalogResourceType)this.IndexSource.Type);
                if (id != 0)
                {
                    swatchGrouping = id;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Walks a versioned header to reach the catalog group. The fixed start is 4 bytes of
            /// size, 12 skipped bytes and a 4-byte fileVersion, which leaves the position at 20.
            /// The remaining fields depend on fileVersion, and their sizes are summed in seek
            /// before each move.
            /// </summary>
            private ulong FromObject()
            {
                using (var stream = new MemoryStream(extraData))
                using (var reader = new BinaryReader(stream))
                {
                    // struct size, unused
                    reader.ReadUInt32();

                    // skip instance and group
                    stream.Seek(4 + 8, SeekOrigin.Current);

                    // fileVersion
                    uint fileVersion = reader.ReadUInt32();

                    // Worked example, fileVersion 5 with 2 overrides: seek reaches 8, the position
                    // moves from 20 to 28 and the count byte takes it to 29. seek then becomes 8 +
                    // 1 + 29 = 38, and the group is read at offset 67. For fileVersion 1 there is
                    // no count byte: seek is 4 + 29 = 33 and the read starts at 53.
                    long seek = 0;

                    // basegamefiledatasize
                    seek += 4;

                    // Versions 1 and 2 never reach the count byte. Their accumulated seek carries
                    // straight into the final skip of 29.
                    if (fileVersion > 1)
                    {
                        // rotatableFlags
                        seek += 4;

                        if (fileVersion > 2)
                        {
                            // Version 3 alone has the two 4-byte masks, adding 8 bytes before the
                            // override count.
                            if (fileVersion < 4)
                            {
                                // colorChannelMask, effectChannelMask
                                seek += 8;
                            }

                            // go to the reader position
                            stream.Seek(seek, SeekOrigin.Current);

                            // materialVariantIndexOverride count
                            byte materialVariantOverrides = reader.ReadByte();

                            // reset seek
                            seek = 0;

                            // skip override IDs
                            if (materialVariantOverrides > 0 && fileVersion > 3)
                            {
                                // Override IDs are 4 bytes each, and only versions above 3 store
                                // them after the count byte.
                                seek += 4 * materialVariantOverrides;
                            }

                            // Versions above 4 add one extra byte before the fixed 29-byte gap.
                            if (fileVersion > 4)
                            {
                                seek++;    // randomLandscapeNightLightingState
                            }
                        }
                    }

                    // skip to refund condition
                    seek += 29;

                    // go to the reader position
                    stream.Seek(seek, SeekOrigin.Current);

                    // read the 64-bit CatalogGroup
                    return reader.ReadUInt64();
                }
            }

            /// <summary>
            /// Skips four variable-length lists, each a count byte followed by count entries of 18
            /// bytes. A fixed 112-byte block and a version-dependent gap come next. With counts 1,
            /// 0, 2, 0 and Version 12, the lists end at offset 58, the fixed block at 170, and the
            /// group is read from 179.
            /// </summary>
            private ulong FromFence()
            { 
                using (var stream = new MemoryStream(extraData))
                using (var reader = new BinaryReader(stream))
                {
                    int count = reader.ReadByte();
                    stream.Seek(count * 18, SeekOrigin.Current);

                    count = reader.ReadByte();
                    stream.Seek(count * 18, SeekOrigin.Current);

                    count = reader.ReadByte();
                    stream.Seek(count * 18, SeekOrigin.Current);

                    count = reader.ReadByte();
                    stream.Seek(count * 18, SeekOrigin.Current);

                    // Fixed block skipped in one step once the four lists have been passed.
                    stream.Seek(112, SeekOrigin.Current);

                    // Version is the resource's own Version property: below 10 the gap is 4 bytes,
                    // and from 10 on it is 9.
                    if (this.Version < 10)
                    {
                        stream.Seek(4, SeekOrigin.Current);
                    }
                    else
                    {
                        stream.Seek(9, SeekOrigin.Current);
                    }

                    return reader.ReadUInt64();
                }
            }

            /// <summary>
            /// Reads the last 8 bytes of extraData in the machine byte order that BitConverter
            /// uses; for a 40-byte buffer that means bytes 32 to 39. The buffer must hold at least
            /// 8 bytes for the index to be valid.
            /// </summary>
            private ulong FromFloor()
            {
                return BitConverter.ToUInt64(this.extraData, extraData.Length - 8);
            }

            private ulong FromFloorTrim()
            {
                return this.FromTrim();
            }

            /// <summary>
            /// The group sits at fixed offset 22. As with every fixed-offset parser here, extraData
            /// needs offset + 8 bytes, or ReadUInt64 throws EndOfStreamException.
            /// </summary>
            private ulong FromFoundation()
            {
                using (var stream = new MemoryStream(extraData))
                using (var reader = new BinaryReader(stream))
                {
                    stream.Seek(22, SeekOrigin.Current);
                    return reader.ReadUInt64();
                }
            }

            private ulong FromFrieze()
            {
                return this.FromTrim();
            }

            private ulong FromFountainTrim()
            {
                return this.FromTrim();
            }

            private ulong FromPoolTrim()
            {
                return this.FromTrim();
            }

            /// <summary>
            /// Two skips that add up to offset 132, where the group is read.
            /// </summary>
            private ulong FromStairRail()
            {
                using (var stream = new MemoryStream(this.extraData))
                using (var reader = new BinaryReader(stream))
                {
                    stream.Seek(128, SeekOrigin.Current);
                    stream.Seek(4, SeekOrigin.Current);
                    return reader.ReadUInt64();
                }
            }

            private ulong FromRoofPattern()
            {
                return this.FromPattern();
            }

            private ulong FromRoofTrim()
            {
                return this.FromTrim(true);
            }

            /// <summary>
            /// Ceiling rails share the fence layout, including its Version-dependent gap.
            /// </summary>
            private ulong FromCeilingRail()
            {
                return this.FromFence();
            }

            /// <summary>
            /// Three skips add up to offset 16 + 96 + 7 = 119 before the group.
            /// </summary>
            private ulong FromStair()
            {
                using (var stream = new MemoryStream(this.extraData))
                using (var reader = new BinaryReader(stream))
                {
                    stream.Seek(16, SeekOrigin.Current);
                    stream.Seek(96, SeekOrigin.Current);
                    stream.Seek(7, SeekOrigin.Current);
                    return reader.ReadUInt64();
                }
            }

            private ulong FromWallPattern()
            {
                return this.FromFloor();
            }

            /// <summary>
            /// The group sits at fixed offset 20.
            /// </summary>
            private ulong FromStyledRoom()
            {
                using (var stream = new MemoryStream(this.extraData))
                using (var reader = new BinaryReader(stream))
                {
                    stream.Seek(20, SeekOrigin.Current);
                    return reader.ReadUInt64();
                }
            }

            /// <summary>
            /// Trim layouts keep the group at offset 36, while the roof variant reads at 38. Floor,
            /// frieze, fountain, pool and roof trim all go through here.
            /// </summary>
            private ulong FromTrim(bool roof = false)
            {
                using (var stream = new MemoryStream(this.extraData))
                using (var reader = new BinaryReader(stream))
                {
                    if (roof)
                    {
                        stream.Seek(38, SeekOrigin.Current);
                    }
                    else
                    {
                        stream.Seek(36, SeekOrigin.Current);
                    }
                    return reader.ReadUInt64();
                }
            }

            /// <summary>
            /// Used by roof patterns: the group is read at offset 36, the same as non-roof trim.
            /// </summary>
            private ulong FromPattern()
            {
                using (var stream = new MemoryStream(this.extraData))
                using (var reader = new BinaryReader(stream))
                {
                    stream.Seek(36, SeekOrigin.Current);
                    return reader.ReadUInt64();
                }
            }

            /// <summary>
            /// Fallback for types with no offset parser. STYLE, WALL, BLOCK and TERRAIN_PAINT, and
            /// any type not listed, give 0, which ReadSwatchGrouping treats as not found.
            /// </summary>
            private ulong FromUnknown(MtxCatalogResourceType type)
            {
                switch (type)
                {
                    case MtxCatalogResourceType.STYLE:
                    case MtxCatalogResourceType.WALL:
                    case MtxCatalogResourceType.BLOCK:
                        break;
                    case MtxCatalogResourceType.WINDOW_SET:
                        // For a window set, the group is the instance of the product's first style
                        // key, used only when the set holds at least one key.
                        if (this.Product.mStyleKeySet.count > 0)
                            return this.Product.mStyleKeySet.key[0].Instance;
                        break;
                    case MtxCatalogResourceType.TERRAIN_PAINT:
                        break;
                }

                return 0;
            }
        }

        /// <summary>
        /// Adds an IndexSource slot to a featured look and uses its prototype ID as the catalog
        /// group. Its settable PackID is filled by the FEATURED_LOOK branch from the package's
        /// folder name.
        /// </summary>
        [DebuggerDisplay("{Name}")]
        private class CASFeaturedLookEx : CASFeaturedLook
        {
            public CASFeaturedLookEx(Stream stream) : base(stream)
            {
            }

            public IndexSource IndexSource { get; set; }
            public ulong CatalogGroup => this.PrototypeId;
            public GamePackID PackID { get; set; }
        }

        #endregion
    }
}
