/*
 * Declares the handler signature for item-checked events of a virtual list view.
 */
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public delegate void ListViewVirtualItemCheckedEventHandler(object sender, ListViewVirtualItemCheckedEventArgs e);

}
