/*
 * Finds resources in the game's package files by type, group and instance, and works out which
 * folders and files to search. GetGameDirectories builds the list of folders from the game setup
 * paths. GetPackageFiles turns those folders into package file paths, and the Find and FindAll
 * overloads walk those paths in order, reading each package's index. Index entries are cached per
 * file path, both whole and grouped by type. The cache dictionaries are either private to an
 * instance or shared through ResourceFinderCache, and they stay filled until ResetCache is called.
 * All searches are lazy iterators, so no folder or package is touched until the results are
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sims4.GameSetup;
using Sims4.Localization;

namespace Sims4.GameData.PackageHelper
{
    /// <summary>
    /// Provides utility functions to locate resource files in the registered packages directory and search through the location for specific resources.
    /// </summary>
    public class ResourceFinder3
    {
        /// <summary>
        /// Backing field for Default; stays null until Default is first read.
        /// </summary>
        private static ResourceFinder3 _default;

        /// <summary>
        /// Created on first access and reused afterwards; this shared instance uses the
        /// ResourceFinderCache dictionaries, so its cached indexes are shared with any other
        /// instance built with useDefaultCache.
        /// </summary>
        public static ResourceFinder3 Default => _default ?? (_default = new ResourceFinder3(true));

        /// <summary>
        /// Exposes the constant file pattern; GetPackageFiles uses "*.package" unless a caller
        /// passes this pattern in.
        /// </summary>
        public string DefaultPattern => defaultPattern;

        /// <summary>
        /// With useDefaultCache the instance takes the shared dictionaries from
        /// ResourceFinderCache; otherwise both cache fields stay null and the first search creates
        /// private ones.
        /// </summary>
        public ResourceFinder3(bool useDefaultCache = false)
        {
            if (useDefaultCache)
            {
                _useDefaultCache = true;

                // Both fields hold references to the shared dictionaries, so entries this instance
                // adds are visible to every other instance that uses the shared cache.
                cache = ResourceFinderCache.FileCache;
                cacheByType = ResourceFinderCache.FileCacheByType;
            }
        }
        
        private static string GetGameInstallDir()
        {
            return GameInfoBasic.Default.InstallDir;
        }

        private static string GetGameUserDir()
        {
            // Folder names are looked up with the English locale, so the same folder is returned
            // whatever the game's language is.
            return GameInfoBasic.Default.GetUserFolder(GameUserFolderName.saves, LocaleName.English);
        }

        private static string GetGameModsDir()
        {
            return GameInfoBasic.Default.GetUserFolder(GameUserFolderName.Mods, LocaleName.English);
        }

        #region GetLocations/Files

        /// <summary>
        /// Lazy iterator: the install and user folders are read at the first MoveNext, and a folder
        /// that EnumerateDirectories cannot find throws only then. The order of the results sets
        /// search priority, because the single-result Find methods stop at the first match.
        /// </summary>
        public static IEnumerable<string> GetGameDirectories(GameDirectories gameDirectories = GameDirectories.Default)
        {
            string installDir = GetGameInstallDir();
            string saveDir = GetGameUserDir();
            string modsDir = GetGameModsDir();

            // Default is tested by equality, not as a flag, and it yields Data/Client, the Delta
            // packs, the install-folder packs and Mods, but not the saves folder.
            if (gameDirectories == GameDirectories.Default)
            {
                yield return Path.Combine(installDir, "Data", "Client");

                // Subfolders of Delta whose names fit the ?P?? wildcard; a missing Delta folder
                // makes EnumerateDirectories throw.
                foreach (string directory in Directory.EnumerateDirectories(Path.Combine(installDir, "Delta"), "?P??"))
                {
                    yield return directory;
                }

                foreach (string directory in Directory.EnumerateDirectories(installDir, "?P??"))
                {
                    yield return directory;
                }

                yield return modsDir;
            }
            else
            {
                // Each flag adds its folders independently, and the results always come out in the
                // fixed order Common, Deltas, GamePacks, UserData, UserMods, whatever order the
                // flags were combined in.
                if ((gameDirectories & GameDirectories.Common) == GameDirectories.Common)
                {
                    yield return Path.Combine(installDir, "Data", "Client");
                }

                if ((gameDirectories & GameDirectories.Deltas) == GameDirectories.Deltas)
                {
                    foreach (string directory in Directory.EnumerateDirectories(Path.Combine(installDir, "Delta"),
                        "?P??"))
                    {
                        yield return directory;
                    }
                }

                if ((gameDirectories & GameDirectories.GamePacks) == GameDirectories.GamePacks)
                {
                    foreach (string directory in Directory.EnumerateDirectories(installDir, "?P??"))
                    {
                        yield return directory;
                    }
                }

                if ((gameDirectories & GameDirectories.UserData) == GameDirectories.UserData)
                {
                    yield return saveDir;
                }

                if ((gameDirectories & GameDirectories.UserMods) == GameDirectories.UserMods)
                {
                    yield return modsDir;
                }
            }
        }

        /// <summary>
        /// Flattens the folders into file paths, lazily and folder by folder, in the order the
        /// folders are given. With the default TopDirectoryOnly, packages in subfolders (for
        /// example nested Mods folders) are not returned.
        /// </summary>
        public static IEnumerable<string> GetPackageFiles(IEnumerable<string> paths, 
            SearchOption searchOption = SearchOption.TopDirectoryOnly,
            string searchPattern = "*.package")
        {
            foreach (string folder in paths)
            {
                foreach (string file in Directory.EnumerateFiles(folder, searchPattern, searchOption))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// Shortcut that feeds GetGameDirectories straight into the path-based overload; nothing is
        /// read until enumeration.
        /// </summary>
        public static IEnumerable<string> GetPackageFiles(GameDirectories gameDirectories = GameDirectories.Default, 
            SearchOption searchOption = SearchOption.TopDirectoryOnly,
            string searchPattern = "*.package")
        {
            return GetPackageFiles(GetGameDirectories(gameDirectories), searchOption, searchPattern);
        }

        #endregion

        #region Find

        /// <summary>
        /// Searches the Default set of folders; any of the three values may be null to leave that
        /// part unfiltered.
        /// </summary>
        public IEnumerable<ResourceReference> FindAll(uint? type, uint? group, ulong? instance)
        {
            IEnumerable<string> filenames = GetPackageFiles(GetGameDirectories());
            return FindAll(filenames, type, group, instance);
        }

        public IEnumerable<ResourceReference> FindAll(GameDirectories searchLocations, uint? type, uint? group, ulong? instance)
        {
            IEnumerable<string> filenames = GetPackageFiles(GetGameDirectories(searchLocations));
            return FindAll(filenames, type, group, instance);
        }

        /// <summary>
        /// A null argument leaves that key part unfiltered, for example type only returns every
        /// entry of that type in every file. Results come file by file in the given order, each
        /// tagged with its file name. Indexes are read once per path and then served from the
        /// cache.
        /// </summary>
        public IEnumerable<ResourceReference> FindAll(IEnumerable<string> filenames, uint? type, uint? group, ulong? instance)
        {
            bool byType = type != null;
            bool byGroup = group != null;
            bool byInstance = instance != null;

            // With all three null nothing is yielded, so a search cannot list every entry of every
            // package.
            if (byType || byGroup || byInstance)
            {
                // The zero placeholders are never compared, because each comparison below is
                // guarded by its flag.
                uint typeValue = byType ? (uint) type : 0u;
                uint groupValue = byGroup ? (uint) group : 0u;
                ulong instanceValue = byInstance ? (ulong) instance : 0uL;

                // Private caches are created on first use; shared ones are already set by the
                // constructor.
                if (cache == null)
                {
                    cache = new Dictionary<string, Package.IndexEntry[]>();
                }

                if (cacheByType == null)
                {
                    cacheByType = new Dictionary<string, Dictionary<uint, Package.IndexEntry[]>>();
                }

                foreach (string filename in filenames)
                {
                    Package.IndexEntry[] entries;
                    // With a type, the per-type grouping is used so only that type's entries are
                    // scanned; it is built from the full index cache, opening the package only if
                    // the file has never been read.
                    if (byType)
                    {
                        if (!cacheByType.TryGetValue(filename, out Dictionary<uint, Package.IndexEntry[]> cachedTypes))
                        {
                            if (!cache.TryGetValue(filename, out entries))
                            {
                                try
                                {
                                    using (Package package = Package.Open(filename))
                                    {
                                        cache[filename] = entries = package.Entries;
                                    }
                                }
                                catch
                                {
                                    // A file that fails to open is cached as null, so it is
                                    // skipped without reopening on later searches until ResetCache
                                    // is called.
                                    cache[filename] = entries = null;
                                    continue;
                                }
                            }

                            // The grouping leaves out empty and deleted entries; for a file cached
                            // as null it is itself null, and that null is stored so later searches
                            // skip the file too.
                            cacheByType[filename] = cachedTypes = entries?.Where(k => !k.IsEmpty && k.mnCompressionType != Package.CompressionType.DeletedRecord).GroupBy(k => k.mType, k => k).ToDictionary(k => k.Key, v => v.ToArray());
                        }

                        if (cachedTypes == null)
                        {
                            continue;
                        }
                        
                        // The file has no live entry of the requested type, so it contributes
                        // nothing.
                        if (!cachedTypes.TryGetValue(typeValue, out entries))
                        {
                            continue;
                        }
                    }
                    else if (!cache.TryGetValue(filename, out entries))
                    {
                        // Without a type the full cached index is used, including deleted and
                        // empty entries, which is why the filters below check both again.
                        try
                        {
                            using (Package package = Package.Open(filename))
                            {
                                cache[filename] = entries = package.Entries;
                            }
                        }
                        catch
                        {
                            cache[filename] = entries = null;
                            continue;
                        }
                    }

                    if (entries != null)
                    {
                        // With all three parts given, at most one entry per file is returned; when
                        // there is no match FirstOrDefault gives the default entry, which the
                        // IsEmpty check drops.
                        if (byType && byGroup && byInstance)
                        {
                            Package.IndexEntry entry = entries.FirstOrDefault(e => e.mnCompressionType != Package.CompressionType.DeletedRecord && e.mType == typeValue && e.mGroup == groupValue && e.FullInstance == instanceValue);
                            if (!entry.IsEmpty)
                            {
                                yield return new ResourceReference(entry, null, filename);
                            }
                        }
                        else
                        {
                            // Each term passes when its flag is off and otherwise needs an equal
                            // value: with group 5 and instance 9 given and no type, byType ==
                            // (byType && …) is false == false for every entry, so any type matches
                            // as long as mGroup is 5 and FullInstance is 9.
                            IEnumerable<Package.IndexEntry> findEntries = entries.Where(e => e.mnCompressionType != Package.CompressionType.DeletedRecord && (byType == (byType && e.mType == typeValue)) && (byGroup == (byGroup && e.mGroup == groupValue)) && (byInstance == (byInstance && e.FullInstance == instanceValue)));
                            foreach (Package.IndexEntry entry in findEntries)
                            {
                                if (!entry.IsEmpty)
                                {
                                    yield return new ResourceReference(entry, null, filename);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first match across the Default folders in search order, so Data/Client wins
        /// over Delta, packs and Mods; because FindAll is lazy, the files after the first hit are
        /// never opened.
        /// </summary>
        public ResourceReference Find(uint? type, uint? group, ulong? instance)
        {
            IEnumerable<string> filenames = GetPackageFiles(GetGameDirectories());
            return FindAll(filenames, type, group, instance).FirstOrDefault();
        }

        public ResourceReference Find(GameDirectories searchLocations, uint? type, uint? group, ulong? instance)
        {
            IEnumerable<string> filenames = GetPackageFiles(GetGameDirectories(searchLocations));
            return FindAll(filenames, type, group, instance).FirstOrDefault();
        }

        public ResourceReference Find(IEnumerable<string> filenames, uint? type, uint? group, ulong? instance)
        {
            return FindAll(filenames, type, group, instance).FirstOrDefault();
        }

        /// <summary>
        /// Searches the Default folders for several keys at once, returning each key at most once.
        /// </summary>
        public IEnumerable<ResourceReference> Find(params ResourceKey[] resourceKeys)
        {
            IEnumerable<string> filenames = GetPackageFiles(GetGameDirectories());
            return Find(filenames, resourceKeys);
        }

        public IEnumerable<ResourceReference> Find(GameDirectories searchLocations, params ResourceKey[] resourceKeys)
        {
            IEnumerable<string> filenames = GetPackageFiles(GetGameDirectories(searchLocations));
            return Find(filenames, resourceKeys);
        }

        /// <summary>
        /// Each key is reported only for the first file in search order that contains it. Found
        /// keys are removed from the working list and the scan ends once all are found. Null or
        /// empty keys yield nothing.
        /// </summary>
        public IEnumerable<ResourceReference> Find(IEnumerable<string> filenames, params ResourceKey[] resourceKeys)
        {
            if (resourceKeys == null || resourceKeys.Length == 0)
            {
                yield break;
            }

            if (cache == null)
            {
                cache = new Dictionary<string, Package.IndexEntry[]>();
            }

            if (cacheByType == null)
            {
                cacheByType = new Dictionary<string, Dictionary<uint, Package.IndexEntry[]>>();
            }

            // Works on a copy of the keys, so removing found keys leaves the caller's array
            // unchanged.
            int resourceKeysRemaining = resourceKeys.Length;
            List<ResourceKey> resourceKeysList = new List<ResourceKey>(resourceKeys);
            foreach (string filename in filenames)
            {
                Package.IndexEntry[] cachedEntries;
                // Reset for every file; consecutive keys of the same type reuse the previous type
                // lookup, so keys ordered by type need fewer dictionary lookups.
                uint previousType = 0;

                if (!cacheByType.TryGetValue(filename, out Dictionary<uint, Package.IndexEntry[]> cachedTypes))
                {
                    if (!cache.TryGetValue(filename, out cachedEntries))
                    {
                        try
                        {
                            using (Package package = Package.Open(filename))
                            {
                                cache[filename] = cachedEntries = package.Entries;
                            }
                        }
                        catch
                        {
                            cache[filename] = null;
                            continue;
                        }
                    }

                    cacheByType[filename] = cachedTypes = cachedEntries?.Where(k => !k.IsEmpty && k.mnCompressionType != Package.CompressionType.DeletedRecord).GroupBy(k => k.mType, k => k).ToDictionary(k => k.Key, v => v.ToArray());
                }
                else
                {
                    // On a cache hit there is no full index in hand; the type lookup below fills
                    // cachedEntries.
                    cachedEntries = null;
                }

                if (cachedTypes != null)
                {
                    for (int i = 0; i < resourceKeysRemaining; i++)
                    {
                        ResourceKey resourceKey = resourceKeysList[i];
                        // When the type lookup fails, TryGetValue leaves cachedEntries null, and
                        // the following keys of the same type skip the lookup and are passed over
                        // by the null check.
                        if (previousType != resourceKey.mType)
                        {
                            previousType = resourceKey.mType;
                            if (!cachedTypes.TryGetValue(resourceKey.mType, out cachedEntries))
                            {
                                continue;
                            }
                        }

                        if (cachedEntries != null)
                        {
                            Package.IndexEntry entry = cachedEntries.FirstOrDefault(e => e.mnCompressionType != Package.CompressionType.DeletedRecord && (e.mType == resourceKey.mType && e.mGroup == resourceKey.mGroup && e.FullInstance == resourceKey.mInstance));
                            if (!entry.IsEmpty)
                            {
                                // Removing at i and stepping i back makes the next pass look at
                                // the key that shifted into slot i; for keys [A, B, C] with A
                                // found, B moves to slot 0 and is tested next.
                                resourceKeysList.RemoveAt(i--);
                                resourceKeysRemaining--;
                                yield return new ResourceReference(entry, null, filename);
                            }
                        }
                    }
                }

                // All keys are found, so the remaining files are not opened or looked up.
                if (resourceKeysRemaining <= 0)
                {
                    break;
                }

                cachedEntries = null;
                cachedTypes = null;
            }
        }

        /// <summary>
        /// Looks up many instances of one type, each reported only in the first file in order that
        /// holds it; the scan stops early once all are found.
        /// </summary>
        public IEnumerable<ResourceReference> Find(IEnumerable<string> filenames, uint type, uint[] groups, params ulong[] instances)
        {
            // A zero type yields nothing at all rather than matching every type.
            if (type != 0)
            {
                // A null or empty instance list also ends the search at once.
                switch (instances)
                {
                    case null:
                        yield break;
                    case ulong[] rank1 when rank1.Length == 0:
                        yield break;
                }

                if (cache == null)
                {
                    cache = new Dictionary<string, Package.IndexEntry[]>();
                }

                if (cacheByType == null)
                {
                    cacheByType = new Dictionary<string, Dictionary<uint, Package.IndexEntry[]>>();
                }

                int instancesRemaining = instances.Length;
                var instancesList = new List<ulong>(instances);
                // A null or empty groups array means any group; otherwise an entry's group must be
                // one of the listed values.
                bool hasGroup = groups != null && groups.Length != 0;

                foreach (string filename in filenames)
                {
                    Package.IndexEntry[] cachedEntries;

                    if (!cacheByType.TryGetValue(filename, out Dictionary<uint, Package.IndexEntry[]> cachedTypes))
                    {
                        if (!cache.TryGetValue(filename, out cachedEntries))
                        {
                            try
                            {
                                using (Package package = Package.Open(filename))
                                {
                                    cache[filename] = cachedEntries = package.Entries;
                                }
                            }
                            catch
                            {
                                cache[filename] = null;
                                continue;
                            }
                        }

                        cacheByType[filename] = cachedTypes = cachedEntries?.Where(k => !k.IsEmpty && k.mnCompressionType != Package.CompressionType.DeletedRecord).GroupBy(k => k.mType, k => k).ToDictionary(k => k.Key, v => v.ToArray());
                    }
                    else
                    {
                        cachedEntries = null;
                    }

                    if (cachedTypes != null)
                    {
                        // Only the entries already grouped under this type are scanned, so files
                        // without the type cost a single dictionary lookup.
                        if (cachedTypes.TryGetValue(type, out cachedEntries))
                        {
                            // ReSharper disable once AssignNullToNotNullAttribute
                            if (cachedEntries != null && cachedEntries.Length != 0)
                            {
                                for (int i = 0; i < instancesRemaining; i++)
                                {
                                    // The lambda reads instancesList[i] while FirstOrDefault runs,
                                    // before the list is changed, so it always compares against
                                    // the current instance.
                                    Package.IndexEntry entry = cachedEntries.FirstOrDefault(e => e.mnCompressionType != Package.CompressionType.DeletedRecord && e.mType == type && (!hasGroup || Array.IndexOf(groups, e.mGroup) != -1) && e.FullInstance == instancesList[i]);
                                    if (!entry.IsEmpty)
                                    {
                                        instancesList.RemoveAt(i--);
                                        instancesRemaining--;

                                        yield return new ResourceReference(entry, null, filename);
                                    }
                                }

                                // Every instance has been found, so the loop over files stops
                                // here.
                                if (instancesRemaining <= 0)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    cachedEntries = null;
                }
            }
        }

        /// <summary>
        /// Searches the Default folders and reports every file holding each key, unlike Find, which
        /// reports each key only once.
        /// </summary>
        public IEnumerable<ResourceReference> FindAll(params ResourceKey[] resourceKeys)
        {
            IEnumerable<string> filenames = GetPackageFiles(GetGameDirectories());
            return FindAll(filenames, resourceKeys);
        }

        public IEnumerable<ResourceReference> FindAll(GameDirectories searchLocations, params ResourceKey[] resourceKeys)
        {
            IEnumerable<string> filenames = GetPackageFiles(GetGameDirectories(searchLocations));
            return FindAll(filenames, resourceKeys);
        }

        /// <summary>
        /// Nothing is removed as keys match, so a resource present in several packages, such as a
        /// base file and a mod override, is returned once per package in search order. Null or
        /// empty keys yield nothing.
        /// </summary>
        public IEnumerable<ResourceReference> FindAll(IEnumerable<string> filenames, params ResourceKey[] resourceKeys)
        {
            if (resourceKeys == null || resourceKeys.Length == 0)
            {
                yield break;
            }

            if (cache == null)
            {
                cache = new Dictionary<string, Package.IndexEntry[]>();
            }

            if (cacheByType == null)
            {
                cacheByType = new Dictionary<string, Dictionary<uint, Package.IndexEntry[]>>();
            }

            foreach (string filename in filenames)
            {
                Package.IndexEntry[] cachedEntries;
                uint previousType = 0;

                if (!cacheByType.TryGetValue(filename, out Dictionary<uint, Package.IndexEntry[]> cachedTypes))
                {
                    if (!cache.TryGetValue(filename, out cachedEntries))
                    {
                        try
                        {
                            using (Package package = Package.Open(filename))
                            {
                                cache[filename] = cachedEntries = package.Entries;
                            }
                        }
                        catch
                        {
                            cache[filename] = null;
                            continue;
                        }
                    }

                    cacheByType[filename] = cachedTypes = cachedEntries?.Where(k => !k.IsEmpty && k.mnCompressionType != Package.CompressionType.DeletedRecord).GroupBy(k => k.mType, k => k).ToDictionary(k => k.Key, v => v.ToArray());
                }
                else
                {
                    cachedEntries = null;
                }

                foreach (ResourceKey resourceKey in resourceKeys)
                {
                    // Empty keys are skipped and do not change previousType.
                    if (resourceKey.IsEmpty) continue;

                    if (previousType != resourceKey.mType)
                    {
                        previousType = resourceKey.mType;
                        if (cachedTypes == null || !cachedTypes.TryGetValue(resourceKey.mType, out cachedEntries))
                        {
                            continue;
                        }
                    }

                    if (cachedEntries != null)
                    {
                        Package.IndexEntry entry = cachedEntries.FirstOrDefault(e => e.mnCompressionType != Package.CompressionType.DeletedRecord && e.mType == resourceKey.mType && e.mGroup == resourceKey.mGroup && e.FullInstance == resourceKey.mInstance);
                        if (!entry.IsEmpty)
                        {
                            yield return new ResourceReference(entry, null, filename);
                        }
                    }
                }

                // Cleared so the next file starts with no type grouping or entries carried over.
                cachedEntries = null;
                cachedTypes = null;
            }
        }

        #endregion

        #region FindWithMask

        /// <summary>
        /// Searches the chosen folders; the key order of the arguments is swapped to match the
        /// overload below.
        /// </summary>
        public IEnumerable<ResourceReference> FindAllWithMask(GameDirectories searchLocations, ResourceKey resourceMask, params ResourceKey[] resourceKeys)
        {
            IEnumerable<string> filenames = GetPackageFiles(GetGameDirectories(searchLocations));
            return FindAllWithMask(filenames, resourceKeys, resourceMask);
        }

        /// <summary>
        /// Same search as FindAllWithMask with the mask given before the keys.
        /// </summary>
        public IEnumerable<ResourceReference> FindAllWithMaskNEW(IEnumerable<string> filenames, ResourceKey resourceMask, ResourceKey[] resourceKeys)
        {
            return FindAllWithMask(filenames, resourceKeys, resourceMask);
        }

        /// <summary>
        /// A mask field that is zero leaves that key part unfiltered, and a null mask compares all
        /// three; an all-zero mask yields nothing. Each package is opened anew with no cache, and
        /// an exception from Package.Open reaches the caller. Each matching entry is returned once
        /// for every key it matches.
        /// </summary>
        [Obsolete]
        public IEnumerable<ResourceReference> FindAllWithMask(IEnumerable<string> filenames, ResourceKey[] resourceKeys, ResourceKey resourceMask)
        {
            // For mask type 0 and group 1, byType is false and byGroup is true, so entries match
            // on group and instance regardless of type.
            bool byType = resourceMask == null || resourceMask.mType != 0;
            bool byGroup = resourceMask == null || resourceMask.mGroup != 0;
            bool byInstance = resourceMask == null || resourceMask.mInstance != 0;

            if (byType || byGroup || byInstance)
            {
                foreach (string filename in filenames)
                {
                    // The package is disposed when enumeration leaves this file, so the Package
                    // handed to each result is open only while the caller is still reading that
                    // file's results.
                    using (Package package = Package.Open(filename))
                    {
                        List<ResourceKey> foundList = new List<ResourceKey>(resourceKeys.Length);
                        foreach (Package.IndexEntry entry in package.Entries)
                        {
                            if (entry.mnCompressionType != Package.CompressionType.DeletedRecord)
                            {
                                foreach (ResourceKey resourceKey in resourceKeys)
                                {
                                    if (!foundList.Contains(resourceKey) && entry.mnCompressionType != Package.CompressionType.DeletedRecord && (!byType || entry.mType == resourceKey.mType) & (!byGroup || entry.mGroup == resourceKey.mGroup) & (!byInstance || entry.FullInstance == resourceKey.mInstance))
                                    {
                                        // Unlike the cached searches, the result carries the open
                                        // package rather than the file name.
                                        yield return new ResourceReference(entry, package);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the single key in an array so the masking rules above apply unchanged.
        /// </summary>
        [Obsolete]
        public IEnumerable<ResourceReference> FindAllWithMask(IEnumerable<string> filenames, ResourceKey resourceKey, ResourceKey resourceMask)
        {
            foreach (ResourceReference result in FindAllWithMask(filenames, new ResourceKey[] { resourceKey }, resourceMask))
            {
                yield return result;
            }
        }

        /// <summary>
        /// Returns the first masked match across the Default folders in search order.
        /// </summary>
        public ResourceReference FindWithMask(ResourceKey resourceKey, ResourceKey resourceMask)
        {
            IEnumerable<string> filenames = GetPackageFiles(GetGameDirectories());
            return FindWithMask(filenames, resourceKey, resourceMask);
        }

        /// <summary>
        /// Enumeration stops at the first match, so later packages are not opened.
        /// </summary>
        public ResourceReference FindWithMask(IEnumerable<string> filenames, ResourceKey resourceKey, ResourceKey resourceMask)
        {
            return FindAllWithMask(filenames, resourceKey, resourceMask).FirstOrDefault();
        }

        #endregion

        /// <summary>
        /// Shared mode resets the shared cache and then reads the dictionaries again, so this
        /// instance refers to whatever ResourceFinderCache holds afterwards. Private mode drops
        /// both dictionaries and the next search rebuilds them. Files that failed to open are tried
        /// again after a reset.
        /// </summary>
        public void ResetCache()
        {
            if (_useDefaultCache)
            {
                ResourceFinderCache.ResetCache();
                cache = ResourceFinderCache.FileCache;
                cacheByType = ResourceFinderCache.FileCacheByType;
            }
            else
            {
                cache = null;
                cacheByType = null;
            }
        }

        private bool _useDefaultCache;
        /// <summary>
        /// File path to the full index, including deleted and empty entries, or null when the file
        /// could not be opened; paths are compared as exact strings, so one file spelled two ways
        /// is read twice.
        /// </summary>
        private Dictionary<string, Package.IndexEntry[]> cache;
        /// <summary>
        /// File path to type to live entries of that type, with empty and deleted entries removed;
        /// null for a file whose index could not be read.
        /// </summary>
        private Dictionary<string, Dictionary<uint, Package.IndexEntry[]>> cacheByType;
        /// <summary>
        /// Client build package pattern, exposed through DefaultPattern.
        /// </summary>
        private const string defaultPattern = "Client*Build?.package";
    }
}
