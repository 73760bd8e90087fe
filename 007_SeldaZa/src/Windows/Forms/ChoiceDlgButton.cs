using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// The button of one ChoiceDialogItem: a ChoiceButton that also shows the name, file name and
	/// description of the object the choice acts on, one line each under the description.
	/// </summary>
	[Browsable(false), ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	internal class ChoiceDlgButton : ChoiceButton
	{
		string objectName;
		string objectFilename;
		string objectDescription;

		public string ObjectName
		{
			get { return objectName; }
			set { objectName = value; Invalidate(); }
		}

		public string ObjectFilename
		{
			get { return objectFilename; }
			set { objectFilename = value; Invalidate(); }
		}

		public string ObjectDescription
		{
			get { return objectDescription; }
			set { objectDescription = value; Invalidate(); }
		}

		/// <summary>
		/// The background is always drawn with the visual style; this is kept for the designer
		/// code that sets it on buttons.
		/// </summary>
		[DefaultValue(true)]
		public bool UseVisualStyleBackColor { get; set; } = true;

		private IEnumerable<string> ObjectLines
		{
			get
			{
				foreach (string line in new[] { objectName, objectFilename, objectDescription })
				{
					if (!string.IsNullOrEmpty(line))
						yield return line;
				}
			}
		}

		/// <summary>
		/// Height of the title and description lines that the base class draws.
		/// </summary>
		private int TextTop
		{
			get
			{
				return Padding.Top + (string.IsNullOrEmpty(Text) ? 0 : InstructionFontHeight)
					+ (string.IsNullOrEmpty(Description) ? 0 : FontHeight);
			}
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			Size size = base.GetPreferredSize(proposedSize);
			int lines = new List<string>(ObjectLines).Count;
			if (lines > 0)
				size.Height = System.Math.Max(size.Height, TextTop + lines * FontHeight + Padding.Bottom);
			return size;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// The lines start where the base class starts the title: after the padding and the
			// image with its 3 pixel gap, the image being drawn 5 pixels into the padding.
			int left = Padding.Left + (Image != null ? Image.Width - 5 + 3 : 0);
			Rectangle line = new Rectangle(left, TextTop, System.Math.Max(ClientSize.Width - Padding.Right - left, 0), FontHeight);
			foreach (string text in ObjectLines)
			{
				if (line.Bottom > ClientSize.Height - Padding.Bottom)
					break;
				TextRenderer.DrawText(e.Graphics, text, Font, line, ForeColor,
					TextFormatFlags.SingleLine | TextFormatFlags.PathEllipsis | TextFormatFlags.NoPadding);
				line.Y += FontHeight;
			}
		}
	}
}
