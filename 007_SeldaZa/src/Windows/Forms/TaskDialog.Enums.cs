/*
 * Holds the enums for task dialogs: combinable button flags, internal icon codes, progress bar
 * states and result codes.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Each button has its own bit, so sets combine with |; Ok | Cancel gives 0x0009.
    /// </summary>
    [Flags]
    public enum TaskDialogCommonButtons
    {
        None = 0,
        Ok = 0x0001,
        Yes = 0x0002,
        No = 0x0004,
        Cancel = 0x0008,
        Retry = 0x0010,
        Close = 0x0020
    }

    internal enum TaskDialogIcon
    {
        None = 0,
        Error = unchecked((int)0xFFFE),
        Information = unchecked((int)0xFFFD),
        Shield = unchecked((int)0xFFFC),
        Warning = unchecked((int)0xFFFF)
    }

    public enum TaskDialogProgressBarState
    {
        Normal = 1,
        Error = 2,
        Paused = 3
    }

    /// <summary>
    /// Values are not in declaration order, so compare or cast by value, not by position.
    /// </summary>
    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Yes = 6,
        No = 7,
        Cancel = 2,
        Retry = 4,
        Close = 8,
        Ignore = 5
    }
}
