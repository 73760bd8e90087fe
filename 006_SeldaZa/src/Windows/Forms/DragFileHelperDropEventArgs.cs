/*
 * Carries the paths of one drop from DragFileHelper to Drop handlers; when the helper builds it,
 * handlers can filter those paths by the helper's registered types.
 */
using System.Collections.Generic;
using System;

namespace SeldaZa.Windows.Forms
{
    public class DragFileHelperDropEventArgs
    {
        string[] _files;
        internal DragFileHelperDropEventArgs(DragFileHelper helper, string[] files)
        {
            this.Helper = helper;
            this._files = files;
        }

        /// <summary>
        /// Built without a helper, so GetSelectedFiles and EnumerateSelectedFiles throw
        /// NotSupportedException.
        /// </summary>
        public DragFileHelperDropEventArgs(params string[] files)
        {
            this._files = files;
        }

        private DragFileHelper Helper { get; set; }

        /// <summary>
        /// Never null: a null array reads as an empty one.
        /// </summary>
        public string[] Files
        {
            get
            {
                if (this._files == null)
                {
                    return new string[0];
                }

                return this._files;
            }
        }

        public string[] GetSelectedFiles()
        {
            if (this.Helper == null)
            {
                throw new NotSupportedException();
            }

            return this.Helper.GetSelectedFiles(this.Files);
        }

        public IEnumerable<string> EnumerateSelectedFiles()
        {
            if (this.Helper == null)
            {
                throw new NotSupportedException();
            }

            return this.Helper.EnumerateSelectedFiles(this.Files);
        }
    }
}
