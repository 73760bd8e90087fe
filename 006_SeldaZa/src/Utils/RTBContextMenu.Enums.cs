/*
 * Flag sets that choose which context menu commands and display options apply. Cancel is an alias
 * of UndoRedo, and Default and None are zero, meaning no flag is set.
 */
using System;
using System.Windows.Forms;
using SeldaZa.Windows.Forms;

namespace SeldaZa.Utils
{
    [Flags]
    public enum RTBContextMenuCommands
    {
        Default = 0,
        UndoRedo = 1,
        Cancel = UndoRedo,
        Cut = 2,
        Copy = 4,
        Paste = 8,
        Delete = 16,
        SelectAll = 32,
        Search = 64,
        SearchPrevNext = 128,
        Replace = 256,
        
        /// <summary>
        /// Grouped values are unions of the flags above. StandardCommands is 1|2|4|8|16|32 = 63,
        /// SearchCommands is 64|128|256 = 448, and ReadOnlyCommands is 4|32 = 36.
        /// </summary>
        StandardCommands = UndoRedo | Cut | Copy | Paste | Delete | SelectAll,
        SearchCommands = Search | SearchPrevNext | Replace,
        
        ReadOnlyCommands = Copy | SelectAll,
    }

    [Flags]
    public enum RTBContextMenuOptions
    {
        None = 0,
        ShowIcons = 1,
        HideShortcuts = 4
    }
}
