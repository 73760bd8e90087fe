/*
 * Image actions for a text box, None 0, Clear 1 and Click 2, and an alignment whose zero value is
 * Left.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;


namespace SeldaZa.Windows.Forms
{
    [Flags]
    public enum GrayedTextBoxImageAction
    {
        None,
        Clear,
        Click
    }

    [Flags]
    public enum GrayedTextBoxImageAlign
    {
        Left,
        Right
    }
}
