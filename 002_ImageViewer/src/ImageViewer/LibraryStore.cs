/*
 * Holds the state that LibraryCommands shares with the rest of the viewer: the open package, the
 * displayed entries, the selected entry and its preview image, the deleted marks and the last
 * folders used. Each main value is both an internal field and a public property over that same
 * field.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ImageViewer
{
    class LibraryStore
    {
        internal Sims4.GameData.Package PackageInternal;
        internal System.Nullable<Sims4.GameData.Package.IndexEntry> SelectedEntryInternal;
        internal Sims4.GameData.Package.IndexEntry[] DisplayedEntriesInternal;
        /// <summary>
        /// Null until the first delete. LibraryCommands stores true for each marked entry and
        /// removes entries to unmark them.
        /// </summary>
        internal System.Collections.Generic.Dictionary<Sims4.GameData.Package.IndexEntry, bool> DeletedEntriesInternal;

        public string LastOpenPath { get; set; }
        public string LastSavePath { get; set; }

        public Sims4.GameData.Package Package
        {
            get
            {
                return PackageInternal;
            }
            set
            {
                PackageInternal = value;
            }
        }
        public Sims4.GameData.Package.IndexEntry? SelectedEntry
        {
            get
            {
                return SelectedEntryInternal;
            }
            set
            {
                SelectedEntryInternal = value;
            }
        }
        public Image SelectedEntryImage { get; set; }

        public Sims4.GameData.Package.IndexEntry[] DisplayedEntries
        {
            get { return DisplayedEntriesInternal; }
            set { DisplayedEntriesInternal = value; }
        }

        public Dictionary<Sims4.GameData.Package.IndexEntry, bool> DeletedEntries { get => DeletedEntriesInternal;
            set => DeletedEntriesInternal = value;
        }

        /// <summary>
        /// Disposes the package and clears the entry lists. The paths, SelectedEntry and
        /// SelectedEntryImage keep their values.
        /// </summary>
        public void Close()
        {
            if(PackageInternal!=null)
            {
                PackageInternal.Dispose();
                PackageInternal = null;
            }
            DisplayedEntriesInternal = null;
            DeletedEntriesInternal = null;
        }
        
    }
}
