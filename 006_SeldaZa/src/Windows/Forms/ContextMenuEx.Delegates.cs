/*
 * Declares the handler signature for item-click events of the extended context menu.
 */
namespace SeldaZa.Windows.Forms
{
    public delegate void ContextMenuExEventHandler(object sender, ContextMenuExItemClickedEventArgs e);
}
