namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// The Win32 window messages that <see cref="TreeViewAero"/> handles.
    /// </summary>
    internal enum Msgs
    {
        WM_HSCROLL = 0x0114,
        WM_VSCROLL = 0x0115,
        WM_LBUTTONDOWN = 0x0201,
        OCM_NOTIFY = 0x204E
    }
}
