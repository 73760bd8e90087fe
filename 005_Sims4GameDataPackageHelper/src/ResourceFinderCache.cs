using System.Collections.Generic;

namespace Sims4.GameData.PackageHelper
{
    /// <summary>
    /// Index caches shared by every ResourceFinder3 made with the default cache. FileCache maps a
    /// package path to its entries (null when the file failed to open); FileCacheByType maps it to
    /// its live entries grouped by type.
    /// </summary>
    public static class ResourceFinderCache
    {
        public static Dictionary<string, Package.IndexEntry[]> FileCache { get; private set; } = new Dictionary<string, Package.IndexEntry[]>();

        public static Dictionary<string, Dictionary<uint, Package.IndexEntry[]>> FileCacheByType { get; private set; } = new Dictionary<string, Dictionary<uint, Package.IndexEntry[]>>();

        /// <summary>
        /// Drops both caches; finders read the properties again afterwards.
        /// </summary>
        public static void ResetCache()
        {
            FileCache = new Dictionary<string, Package.IndexEntry[]>();
            FileCacheByType = new Dictionary<string, Dictionary<uint, Package.IndexEntry[]>>();
        }
    }
}
