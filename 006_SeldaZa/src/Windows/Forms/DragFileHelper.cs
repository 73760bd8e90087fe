/*
 * Makes one WinForms control accept files dragged from the shell and filters them by extension and
 * by whether they are folders. Register hooks DragEnter, DragDrop and Disposed on the control and
 * turns AllowDrop on. DragEnter grants the Link effect when at least one dragged path passes the
 * filters. DragDrop raises Drop with every dropped path and leaves the filtering to
 * GetSelectedFiles. Allowed extensions sit in a list kept lowercase, dot-prefixed, free of
 * case-insensitive duplicates and sorted; an empty-string entry stands for files without an
 * extension, and an empty or null list lets every file through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace SeldaZa.Windows.Forms
{
    public class DragFileHelper
    {
        /// <summary>
        /// Null until types are registered or FileTypes is read; null and empty both make
        /// AllowAllFiles true.
        /// </summary>
        private List<string> _filetypes;
        
        #region ctor
        public DragFileHelper(Control control)
        {
            Register(control);
        }

        /// <summary>
        /// The chained constructor registers the control before any types are added.
        /// </summary>
        public DragFileHelper(Control control, params string[] filetypes)
            : this(control)
        {
            if (filetypes != null)
            {
                this.RegisterFileTypes(filetypes);
            }
        }

        public DragFileHelper(Control control, string[] filetypes, DragFileHelperDropEventHandler dropHandler)
            : this(control)
        {
            if (filetypes != null)
            {
                this.RegisterFileTypes(filetypes);
            }

            Drop = dropHandler;
        }
        #endregion

        /// <summary>
        /// Occurs when files are dropped into the registered control.
        /// </summary>
        public event DragFileHelperDropEventHandler Drop;

        /// <summary>
        /// Stays true while no type is registered, including after UnregisterFileTypes removes the
        /// last one, so removing every type opens the filter to all files.
        /// </summary>
        public bool AllowAllFiles => _filetypes == null || _filetypes.Count == 0;

        /// <summary>
        /// Only the Folder flag is read here, and the default value is treated as allowing folders.
        /// </summary>
        public DragFileKinds AllowedFileKinds { get; set; }
        /// <summary>
        /// When set, DragEnter refuses any drag that carries more than one path.
        /// </summary>
        public bool SingleFile { get; set; }
        /// <summary>
        /// Creates the list on first read, which keeps AllowAllFiles true because the list is
        /// empty; the returned wrapper is a read-only view of the live list.
        /// </summary>
        public IReadOnlyList<string> FileTypes
        {
            get
            {
                if (_filetypes == null)
                {
                    _filetypes = new List<string>();
                }

                return _filetypes.AsReadOnly();
            }
        }

        public Control CapturedControl { get; private set; }

        #region Control Handling
        /// <summary>
        /// Registering the control already held does nothing. A different control makes the old one
        /// lose its handlers and its AllowDrop, and null unregisters the current control.
        /// </summary>
        public void Register(Control control)
        {
            if (control != null)
            {
                if (this.CapturedControl != control)
                {
                    this.Unregister(this.CapturedControl); // Остановить обработкие предыдущего контрола (если таковой будет, вызов функции безопасен)

                    control.DragEnter += control_DragEnter;
                    control.DragDrop += control_DragDrop;
                    control.Disposed += control_Disposed;

                    control.AllowDrop = true;

                    this.CapturedControl = control;
                }
            }
            else if (this.CapturedControl != null)
            {
                Unregister();

            }
        }

        /// <summary>
        /// Passing false leaves AllowDrop as it is, as the Disposed handler needs.
        /// </summary>
        public void Unregister(bool resetAllowDrop = true)
        {
            this.Unregister(this.CapturedControl, resetAllowDrop);
        }

        private void Unregister(Control control, bool resetAllowDrop = true)
        {
            if (control != null)
            {
                control.DragEnter -= control_DragEnter;
                control.DragDrop -= control_DragDrop;
                control.Disposed -= control_Disposed;

                if (resetAllowDrop)
                {
                    control.AllowDrop = false;
                }

                this.CapturedControl = null;
            }
        }

        #endregion
        #region

        /// <summary>
        /// Each non-null entry falls into one of three cases. Blank text, or text made only of
        /// dots, becomes the empty entry. Text starting with a dot is stored lowercased unless an
        /// entry equal to it ignoring case already exists. Anything else, such as txt without a
        /// dot, is ignored. Example: '.TXT', 'txt' and '..' add '.txt' and ''.
        /// </summary>
        public void RegisterFileTypes(params string[] filetypes)
        {
            if (filetypes != null)
            {
                if (this._filetypes == null)
                {
                    this._filetypes = new List<string>(filetypes.Length);
                }

                for (int i = 0; i < filetypes.Length; i++)
                {
                    if (filetypes[i] != null)
                    {
                        if (string.IsNullOrWhiteSpace(filetypes[i]) || string.IsNullOrWhiteSpace(filetypes[i].TrimStart('.')))
                        {
                            if (!this._filetypes.Contains(""))
                            {
                                this._filetypes.Add("");
                            }
                        }
                        else if (filetypes[i][0] == '.' && !this._filetypes.Contains(filetypes[i], StringComparer.OrdinalIgnoreCase))
                        {
                            this._filetypes.Add(filetypes[i].ToLower());
                        }
                    }
                }

                // The list is re-sorted ignoring case after every change.
                this._filetypes.Sort(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Uses the same three cases as RegisterFileTypes; stored entries are lowercase, so
        /// removing the lowercased argument hits the entry that Contains matched.
        /// </summary>
        public void UnregisterFileTypes(params string[] filetypes)
        {
            if (filetypes != null)
            {
                if (this._filetypes == null || this._filetypes.Count == 0)
                {
                    return;
                }

                for (int i = 0; i < filetypes.Length; i++)
                {
                    if (filetypes[i] != null)
                    {
                        if (string.IsNullOrWhiteSpace(filetypes[i]) || string.IsNullOrWhiteSpace(filetypes[i].TrimStart('.')))
                        {
                            if (this._filetypes.Contains(""))
                            {
                                this._filetypes.Remove("");
                            }
                        }
                        else if (filetypes[i][0] == '.' && this._filetypes.Contains(filetypes[i], StringComparer.OrdinalIgnoreCase))
                        {
                            this._filetypes.Remove(filetypes[i].ToLower());
                        }
                    }
                }

                this._filetypes.Sort(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Compares an extension, dot included, with each entry ignoring case; '' matches only the
        /// empty entry. Null gives false even when all files are allowed.
        /// </summary>
        public bool CompareFileType(string filetype)
        {
            if (filetype != null)
            {
                if (this.AllowAllFiles)
                {
                    return true;
                }

                for (int i = 0; i < this._filetypes.Count; i++)
                {
                    if (string.Compare(this._filetypes[i], filetype, true) == 0)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Works like the one-argument form but reports the stored entry that matched: '' when all
        /// files are allowed, and null on no match.
        /// </summary>
        public bool CompareFileType(string filetype, out string extension)
        {
            if (filetype != null)
            {
                if (this.AllowAllFiles)
                {
                    extension = "";
                    return true;
                }

                for (int i = 0; i < this._filetypes.Count; i++)
                {
                    if (string.Compare(this._filetypes[i], filetype, true) == 0)
                    {
                        extension = this._filetypes[i];
                        return true;
                    }
                }
            }

            extension = null;
            return false;
        }


        /// <summary>
        /// A name passes when its Path.GetExtension result equals an entry, or when it ends with a
        /// non-empty entry, which lets multi-dot entries match. Example: with '.tar.gz' registered,
        /// 'a.tar.gz' has extension '.gz' but passes by its ending; 'README' has extension '' and
        /// passes only if the empty entry is registered.
        /// </summary>
        public bool CompareFileName(string filename)
        {
            if (filename != null)
            {
                string extension = Path.GetExtension(filename).ToLower();
                if (this.AllowAllFiles)
                {
                    return true;
                }

                for (int i = 0; i < this._filetypes.Count; i++)
                {
                    if (string.Compare(this._filetypes[i], extension, true) == 0 
                        || (this._filetypes[i] != "" && filename.EndsWith(this._filetypes[i], StringComparison.InvariantCultureIgnoreCase))
                        )
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same test as CompareFileName(string), but it also reports the entry that matched.
        /// </summary>
        public bool CompareFileName(string filename, out string extension)
        {
            if (filename != null)
            {
                string extensionFile = Path.GetExtension(filename).ToLower();
                if (this.AllowAllFiles)
                {
                    extension = "";
                    return true;
                }

                for (int i = 0; i < this._filetypes.Count; i++)
                {
                    if (string.Compare(this._filetypes[i], extensionFile, true) == 0)
                    {
                        extension = this._filetypes[i];
                        return true;
                    }

                    if (_filetypes[i] != "" && filename.EndsWith(_filetypes[i], StringComparison.InvariantCultureIgnoreCase))
                    {
                        extension = this._filetypes[i];
                        return true;
                    }
                }
            }

            extension = null;
            return false;
        }

        /// <summary>
        /// Keeps, in input order, the full paths whose file-name part passes CompareFileName; null
        /// input gives an empty array.
        /// </summary>
        public string[] GetSelectedFiles(string[] files)
        {
            if (files == null)
            {
                return new string[0];
            }

            List<string> res = new List<string>(files.Length);
            foreach (string file in files)
            {
                if (this.CompareFileName(Path.GetFileName(file)))
                {
                    res.Add(file);
                }
            }

            return res.ToArray();
        }

        /// <summary>
        /// Deferred: each path is tested only as the result is enumerated, against the types
        /// registered at that moment.
        /// </summary>
        public IEnumerable<string> EnumerateSelectedFiles(string[] files)
        {
            foreach (string file in files)
            {
                if (this.CompareFileName(Path.GetFileName(file)))
                {
                    yield return file;
                }
            }
        }

        #endregion

        #region Control Events Handlers
        /// <summary>
        /// Acts only when the source allows every effect or at least Link; the effect starts at
        /// None, so every early return refuses the drop.
        /// </summary>
        void control_DragEnter(object sender, DragEventArgs e)
        {
            if (((e.AllowedEffect & DragDropEffects.All) == DragDropEffects.All) || ((e.AllowedEffect & DragDropEffects.Link) == DragDropEffects.Link))
            {
                e.Effect = DragDropEffects.None;

                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {

                    // AllowedFileKinds left at its default allows folders; otherwise the Folder
                    // flag decides.
                    bool allowFolders = (this.AllowedFileKinds == default(DragFileKinds))
                                                ? true
                                                : ((this.AllowedFileKinds & DragFileKinds.Folder) == DragFileKinds.Folder);
                    string[] ss;

                    if (this.SingleFile)
                    {
                        ss = e.Data.GetData(DataFormats.FileDrop) as string[];
                        if (ss.Length > 1)
                        {
                            return;
                        }

                        // A single folder is rejected when folders are not allowed.
                        if (this.AllowedFileKinds != default(DragFileKinds)
                            && ((new FileInfo(ss[0]).Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                            && !allowFolders)
                            return;
                    }
                    else
                    {
                        ss = null;
                    }


                    // With no type filter the drag is accepted here, so the folder check below is
                    // not reached for multi-file drags.
                    if (this.AllowAllFiles)
                    {
                        e.Effect = DragDropEffects.Link;
                        return;
                    }

                    if (!this.SingleFile && ss == null)
                    {
                        ss = (string[])e.Data.GetData(DataFormats.FileDrop);
                    }

                    // One acceptable path is enough: the first allowed folder or the first
                    // matching file grants Link for the whole drag. FileInfo.Attributes carries
                    // the Directory bit for folder paths.
                    foreach (string x in ss)
                    {
                        if ((new FileInfo(x).Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                        {
                            if (!allowFolders) continue;

                            e.Effect = DragDropEffects.Link;
                            return;
                        }

                        if (this.CompareFileName(Path.GetFileName(x)))
                        {
                            e.Effect = DragDropEffects.Link;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every dropped path is passed on unfiltered, and handlers call GetSelectedFiles on the
        /// event data to apply the registered types. The form that holds the control is then
        /// brought to the front.
        /// </summary>
        void control_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            e.Effect = DragDropEffects.None;

            this.OnDrop(new DragFileHelperDropEventArgs(this, files));
            Form frm = this.CapturedControl as Form ?? this.CapturedControl.FindForm();

            if (frm != null)
            {
                frm.BringToFront();
            }
        }

        /// <summary>
        /// The control is being disposed, so its AllowDrop is left alone and any exception from
        /// unhooking is swallowed; CapturedControl is cleared in either case.
        /// </summary>
        private void control_Disposed(object sender, EventArgs e)
        {
            try
            {
                this.Unregister(false);
            }
            catch { }
            this.CapturedControl = null;
        }
        #endregion

        /// <summary>
        /// The delegate is copied to a local so the null test and the call see the same value.
        /// </summary>
        protected void OnDrop(DragFileHelperDropEventArgs e)
        {
            var eh = Drop;
            eh?.Invoke(this, e);
        }
    }
}
