/*
 * Wraps an MRUPlugin for editing; each Show call builds a new MRUPluginEditorForm from this object
 * and shows it modally, and a null owner leaves the form without an owner window.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SeldaZa.Windows.Forms
{
  internal class MRUPluginEditorDialog
  {
    private MRUPlugin mruPlugin;

    public MRUPluginEditorDialog(MRUPlugin mruPlugin)
    {
      this.mruPlugin = mruPlugin ?? throw new ArgumentNullException("mruPlugin");
    }

    public MRUPlugin MRU
    {
      get { return mruPlugin; }
    }

    public void Show()
    {
      Show(null);
    }

    public void Show(IWin32Window owner)
    {
      MRUPluginEditorForm dlg = new MRUPluginEditorForm(this);
      dlg.ShowDialog(owner);
    }
  }
}
