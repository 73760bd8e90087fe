using System.Drawing;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// One choice of a ChoiceDialog. Its form shows it as a ChoiceDlgButton and checks the item
    /// whose button is clicked. The Object members describe the object the choice acts on, such
    /// as a file, shown under the description.
    /// </summary>
    public class ChoiceDialogItem
    {
        public ChoiceDialogItem(string description, string text)
        {
            Description = description;
            Text = text;
        }

        public string Name { get; set; }

        /// <summary>
        /// The title of the button.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The line under the title.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// True only for the item chosen when the dialog last closed.
        /// </summary>
        public bool Checked { get; set; }

        public string ObjectName { get; set; }

        public string ObjectFormatedFilename { get; set; }

        public string ObjectDescription { get; set; }

        /// <summary>
        /// Drawn at the left of the button.
        /// </summary>
        public Image ObjectImage { get; set; }
    }
}
