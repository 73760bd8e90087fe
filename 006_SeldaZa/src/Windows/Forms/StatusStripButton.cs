using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Represents a button that can be placed on a StatusStrip. 
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
    public class StatusStripButton : ToolStripButton
    {
        /// <summary>
        /// Creates a new instance of the StatusStripButton class.
        /// </summary>
        public StatusStripButton() : base()
        {
        }

        /// <summary>
        /// Creates a new instance of the StatusStripButton class.
        /// </summary>
        /// <param name="text">The ToolStripItem.Text value for the new instance.</param>
        public StatusStripButton(string text)
            : base(text)
        {
        }

        /// <summary>
        /// Creates a new instance of the StatusStripButton class.
        /// </summary>
        /// <param name="image">The ToolStripItem.Image value for the new instance.</param>
        public StatusStripButton(Image image)
            : base(image)
        {
        }

        /// <summary>
        /// Creates a new instance of the StatusStripButton class.
        /// </summary>
        /// <param name="text">The ToolStripItem.Text value for the new instance.</param>
        /// <param name="image">The ToolStripItem.Image value for the new instance.</param>
        public StatusStripButton(string text, Image image)
            : base(text, image)
        {
        }

        /// <summary>
        /// Creates a new instance of the StatusStripButton class.
        /// </summary>
        /// <param name="text">The ToolStripItem.Text value for the new instance.</param>
        /// <param name="image">The ToolStripItem.Image value for the new instance.</param>
        /// <param name="onClick">The event handler invoked when the ToolStripItem.Click event fires.</param>
        public StatusStripButton(string text, Image image, EventHandler onClick)
            : base(text, image, onClick)
        {
        }

        /// <summary>
        /// Creates a new instance of the StatusStripButton class.
        /// </summary>
        /// <param name="text">The ToolStripItem.Text value for the new instance.</param>
        /// <param name="image">The ToolStripItem.Image value for the new instance.</param>
        /// <param name="onClick">The event handler invoked when the ToolStripItem.Click event fires.</param>
        /// <param name="name">The ToolStripItem.Name value for the new instance.</param>
        public StatusStripButton(string text, Image image, EventHandler onClick, string name)
            : base(text, image, onClick, name)
        {
        }
    }
}
