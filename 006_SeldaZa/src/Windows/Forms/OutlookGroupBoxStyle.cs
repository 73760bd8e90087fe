/*
 * Two group box styles, where Outlook is 0 and therefore the default value.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms
{
    public enum OutlookGroupBoxStyle
    {
        Outlook,
        Group     
    }
}
