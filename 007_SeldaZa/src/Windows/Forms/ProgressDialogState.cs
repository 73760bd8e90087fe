/*
 * Lists three states; Stopped comes first and is 0, so it is the default value.
 */
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public enum ProgressDialogState
    {
        Stopped,

        Running,

        Paused
    }
}
