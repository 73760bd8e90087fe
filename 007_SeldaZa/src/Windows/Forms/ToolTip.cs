/*
 * Defines tooltip placement options, a flags set choosing which tooltip parts get painted, and the
 * handler signature for draw events.
 */
using System;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public enum ToolTipDirection
    {
        Default,

        AboveLeft,

        AboveRight,

        BelowLeft,

        BelowRight,

        Left,

        Right,

        Top,

        Bottom
    }

    [Flags]
    public enum ToolTipPaintParts
    {
        None = 0x00000000,

        /// <summary>
        /// All is the OR of the five part bits, 0x1F, while None (0) selects no part.
        /// </summary>
        All = Background | Border | ContentTitle | ContentImage | ContentText,

        Background = 0x00000001,

        Border = 0x00000002,

        ContentTitle = 0x00000004,

        ContentImage = 0x00000008,

        ContentText = 0x00000010
    }

    public delegate void ToolTipDrawEventHandler(object sender, ToolTipDrawEventArgs e);
}
