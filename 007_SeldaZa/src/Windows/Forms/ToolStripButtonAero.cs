/*
 * Adds no behavior to ToolStripButton: each constructor passes its arguments to the matching base
 * constructor, and the attribute makes the button available in the designer for tool strips and
 * status strips.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SeldaZa.Windows.Forms
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripButtonAero : ToolStripButton
    {
        public ToolStripButtonAero() { }
        public ToolStripButtonAero(Image image) : base(image) { }
        public ToolStripButtonAero(string text) : base(text) { }
        public ToolStripButtonAero(string text, Image image) : base(text, image) { }
        public ToolStripButtonAero(string text, Image image, EventHandler onClick) : base(text, image, onClick) { }
        public ToolStripButtonAero(string text, Image image, EventHandler onClick, string name) : base(text, image, onClick, name) { }
    }
}
