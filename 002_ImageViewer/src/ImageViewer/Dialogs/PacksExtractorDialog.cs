/*
 * Opens a new PacksExtractorForm modally over the given owner and returns its DialogResult.
 */
namespace ImageViewer.Dialogs
{
    internal class PacksExtractorDialog
    {
        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner)
        {
            var form = new PacksExtractorForm();
            return form.ShowDialog(owner);
        }
    }
}
