using System;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// What a layout item is: a static area, or a button that reacts to the mouse.
    /// </summary>
    public enum ContentLayoutItemType
    {
        Static,
        Button
    }

    /// <summary>
    /// The mouse state of a button item.
    /// </summary>
    [Flags]
    public enum ContentLayoutItemState
    {
        None = 0,
        HotLight = 1
    }
}
