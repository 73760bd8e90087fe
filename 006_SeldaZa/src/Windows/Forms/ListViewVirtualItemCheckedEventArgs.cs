/*
 * Carries the row index and the new checked state for a checked-state change in a virtual list
 * view.
 */
using System;

namespace SeldaZa.Windows.Forms
{
    public class ListViewVirtualItemCheckedEventArgs
    {
        public ListViewVirtualItemCheckedEventArgs(int index, bool isChecked)
        {
            this.Index = index;
            this.IsChecked = isChecked;
        }

        public int Index { get; private set; }
        public bool IsChecked { get; private set; }
    }
}
