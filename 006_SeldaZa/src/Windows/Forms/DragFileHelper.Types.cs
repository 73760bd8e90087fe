/*
 * Handler for drop events, plus flags choosing which dragged kinds apply. All is 0x7, and Default
 * is zero with no kind set.
 */
using System;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public delegate void DragFileHelperDropEventHandler(object sender, DragFileHelperDropEventArgs e);

    [Flags]
    public enum DragFileKinds
    {
        Default = 0,
        File = 0x0001,
        Folder = 0x0002,
        Link = 0x0004,
        All = File | Folder | Link
    }
}
