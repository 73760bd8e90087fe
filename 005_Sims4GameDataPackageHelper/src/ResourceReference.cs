using System.IO;

namespace Sims4.GameData.PackageHelper
{
    /// <summary>
    /// One hit of a ResourceFinder3 search: the index entry and the package that holds it, given
    /// either as an open package or as the package's file name.
    /// </summary>
    public class ResourceReference
    {
        private readonly Package package;
        private readonly string filename;

        public ResourceReference(Package.IndexEntry entry, Package package, string filename)
        {
            this.Entry = entry;
            this.package = package;
            this.filename = filename ?? package?.FileName;
            this.Source = new ResourceSource { Path = this.filename };
        }

        public ResourceReference(Package.IndexEntry entry, Package package) : this(entry, package, null)
        {
        }

        public Package.IndexEntry Entry { get; }

        /// <summary>
        /// Where the resource was found.
        /// </summary>
        public ResourceSource Source { get; }

        /// <summary>
        /// Reads the resource, decompressed. The package given to the constructor must still be
        /// open; without one the package file is opened by name.
        /// </summary>
        public Stream GetResource()
        {
            if (package != null)
                return package.OpenResource(Entry);
            return Package.ExtractResource(filename, Entry);
        }

        /// <summary>
        /// The package file a resource was found in.
        /// </summary>
        public class ResourceSource
        {
            public string Path;
        }
    }
}
