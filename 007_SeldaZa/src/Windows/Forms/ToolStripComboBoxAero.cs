/*
 * Combo box item whose parameterless constructor sets FlatStyle to System, with the property
 * redeclared so the designer treats System as its default and does not serialize it.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public class ToolStripComboBoxAero : ToolStripComboBox
    {
        public ToolStripComboBoxAero()
        {
            this.FlatStyle = FlatStyle.System;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ToolStripComboBoxAero(Control c)
            : base(c)
        {
        }
        public ToolStripComboBoxAero(string name) : base(name) { }

        [DefaultValue((FlatStyle.System))]
        public new FlatStyle FlatStyle { get { return base.FlatStyle; } set { base.FlatStyle = value; } }
    }
}
