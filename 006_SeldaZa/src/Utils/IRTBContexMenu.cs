/*
 * Exposes the text box and search dialog that a context menu works on, hidden from the property
 * browser.
 */
using System.ComponentModel;
using System.Windows.Forms;
using SeldaZa.Windows.Forms;

namespace SeldaZa.Utils
{
    [Browsable(false)]
    public interface IRTBContexMenu
    {
        // RichTextBox de base
        TextBoxBase TextBox { get; }
        
        RTBSearchDialog SearchDialog { get; }
    }
}
