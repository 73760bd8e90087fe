/*
 * Detaches a form's accept button and reattaches it once: Reset saves AcceptButton into the
 * caller's variable, clears it on the form and lowers the flag; Restore, only while the flag is
 * down, raises it and reattaches, selects and focuses any saved button.
 */
using System.Linq;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public class AcceptButtonFixHelper
    {
        public static IButtonControl Reset(Form f, ref IButtonControl acceptbutton, ref bool fix)
        {
            fix = false;
            acceptbutton = f.AcceptButton;
            f.AcceptButton = null;
            return acceptbutton;
        }

        public static void Restore(Form f, ref IButtonControl acceptbutton, ref bool fix)
        {
            if (!fix)
            {
                fix = true;
                if (acceptbutton != null)
                {
                    f.AcceptButton = acceptbutton;
                    var c = acceptbutton as Control;
                    c.Select(); c.Focus();
                }
            }
        }
    }
}
