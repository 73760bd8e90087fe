/*
 * Creates a fresh BuffsExtractorForm and shows it modally over the given owner.
 */
using System.Windows.Forms;

namespace ImageViewer.Dialogs {
    class BuffsExtractorDialog {

        public DialogResult ShowDialog(IWin32Window owner) {
            var form = new BuffsExtractorForm();
            return form.ShowDialog(owner);
        }
    }
}
