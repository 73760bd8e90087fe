/*
 * Holds a name and an image and shows them in a modal AnimationForm, which is built with this
 * object, returning the form's dialog result.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ImageViewer.Dialogs
{
    class AnimationDialog
    {       
        public DialogResult ShowDialog(IWin32Window owner)
        {
            var form = new AnimationForm(this);
            
            return form.ShowDialog(owner);
        }

        public string Name { get; set; }
        public Image Image { get; set; }
    }
}
