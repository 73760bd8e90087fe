using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// This form searches text in a text box.
	/// </summary>
	[ToolboxItem(false)]
	internal partial class RTBSearchForm : Form
	{
		#region Fields (4)

		private RTBSearchDialog searchDialog;
		private TextBoxBase textBox;
		private Color selectionBackColorOverride = Color.Empty;
		private bool hideSelectionOverride;

		#endregion Fields 

		#region Constructors (1)

		/// <summary>
		/// Initializes a new instance of the <see cref="RTBSearchForm"/> class.
		/// </summary>
		/// <param name="searchDialog">The <see cref="RTBSearchDialog"/> to
		/// operate on.</param>
		public RTBSearchForm(RTBSearchDialog searchDialog)
		{
			if (searchDialog == null)
			{
				throw new ArgumentNullException("searchDialog");
			}
			InitializeComponent();

			this.searchDialog = searchDialog;
			this.textBox = searchDialog.TextBox;
			// The form closes itself when the searched text box is disposed or its visibility
			// changes.
			this.textBox.Disposed += new EventHandler(this.textBoxHandler);
			
			this.textBox.VisibleChanged += new EventHandler(this.textBoxHandler);
		}

		#endregion Constructors 

		#region Properties (5)


		/// <summary>
		/// Gets whether the search will be case insensitive.
		/// </summary>
		public bool IgnoreCase
		{
			get
			{
				return !cbMatchCase.Checked;
			}
		}

		/// <summary>
		/// Gets whether the search will be performed in reverse.
		/// </summary>
		public bool ReverseSearch
		{
			get
			{
				return (groupDirection.Visible && rbTop.Checked);
			}
		}

		/// <summary>
		/// Gets whether the search will loop to the other end of the document
		/// when it hits the end of the document.
		/// </summary>
		public bool LoopSearch
		{
			get
			{
				return cbLoop.Checked;
			}
		}

		/// <summary>
		/// Gets the value to search for.
		/// </summary>
		public string SearchValue
		{
			get { return textBox1.Text; }
		}

		/// <summary>
		/// Gets the TextBoxBase whose text is being searched.
		/// </summary>
		public TextBoxBase TextBox
		{
			get
			{
				return textBox;
			}
		}

		#endregion Properties 

		#region Methods (14)

		// Protected Methods (3) 

		/// <summary>
		/// Raises the Shown event.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> instance containing
		/// the event data.</param>
		protected override void OnShown(EventArgs e)
		{
			// The handlers are detached while the controls are loaded from the dialog, so these
			// initial values are not written back to it. They are then attached again.
			cbMatchCase.CheckedChanged -= new EventHandler(cbIgnoreCase_CheckedChanged);
			cbLoop.CheckedChanged -= new EventHandler(cbLoop_CheckedChanged);
			rbBottom.CheckedChanged -= new EventHandler(rbBottom_CheckedChanged);

			cbMatchCase.Checked = !searchDialog.IgnoreCase;
			cbLoop.Checked = searchDialog.Loop;
			rbTop.Checked = searchDialog.Reverse;
			textBox1.Text = searchDialog.SearchValue;

			cbMatchCase.CheckedChanged += new EventHandler(cbIgnoreCase_CheckedChanged);
			cbLoop.CheckedChanged += new EventHandler(cbLoop_CheckedChanged);
			rbBottom.CheckedChanged += new EventHandler(rbBottom_CheckedChanged);

			
			// Manually position the dialog.
			if (StartPosition == FormStartPosition.Manual && Owner != null)
			{
				// Center the dialog on the searched textbox
				Point ctrPt = Owner.PointToClient(textBox.PointToScreen(Point.Empty));
				
				// Centres the form over the text box in owner coordinates. For example, a 300 by
				// 100 box and a 385 by 141 form give an offset of (-42, -20) from the box origin.
				Size mySize = this.Size;
				Size parentSize = textBox.Size;
				Size location = new Size((parentSize.Width - mySize.Width) / 2, (parentSize.Height - mySize.Height) / 2);

				this.Location = Owner.PointToScreen(new Point(ctrPt.X + location.Width, ctrPt.Y + location.Height));
			}

			// The selection is kept visible while the form has focus, so that found matches stay
			// highlighted.
			if (textBox.HideSelection)
			{
				hideSelectionOverride = true;
				textBox.HideSelection = false;
			}

			base.OnShown(e);
		}

		/// <summary>
		/// Raises the Closing event.
		/// </summary>
		/// <param name="e">A <see cref="CancelEventArgs"/> that contains the
		/// event data.</param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Settings are restored only if closing was not cancelled. A null textBox means the
			// cancel button or the unregister step has already dealt with it.
			base.OnClosing(e);

			if (!e.Cancel && textBox != null)
			{
				if (hideSelectionOverride)
				{
					textBox.HideSelection = true;
				}

				if (!selectionBackColorOverride.IsEmpty)
				{
					(textBox as RichTextBox).SelectionBackColor = selectionBackColorOverride;
				}
			}
		}

		/// <summary>
		/// Overrides <see cref="Control.ProcessCmdKey"/>.
		/// </summary>
		/// <param name="msg">The window message.</param>
		/// <param name="keyData">The data for the key that was pressed.</param>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// The searchbox must have focus and a search button must be enabled.
			if (btnNext.Enabled && textBox1.Focused)
			{
				// Return and Shift+Return search only while the search box has focus and holds
				// text. The button used becomes the AcceptButton.
				if (keyData == Keys.Return)
				{
					// Search forward when the Return key is hit.
					btnNext.PerformClick();
					AcceptButton = btnNext;
					return true;
				}

				if (keyData == (Keys.Return | Keys.Shift))
				{
					// Search backwards when Shift+Return is hit.
					btnPrev.PerformClick();
					AcceptButton = btnPrev;
					return true;
				}
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}
		// Private Methods (11) 



		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			bool wasPrevEnabled = btnPrev.Enabled;
			// Both search buttons are enabled only when the search value is not empty.
			btnPrev.Enabled = btnNext.Enabled = (textBox1.TextLength > 0);
			if (btnPrev.Enabled != wasPrevEnabled)
			{
				// Set the accept button to the next button.
				AcceptButton = btnNext;
			}
		}

		private void btnPrev_Click(object sender, EventArgs e)
		{
			searchDialog.SearchValue = textBox1.Text;
			Find(true);
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			searchDialog.SearchValue = textBox1.Text;
			Find(false);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			if (textBox != null)
			{
				if (hideSelectionOverride)
				{
					textBox.HideSelection = true;
				}

				if (!selectionBackColorOverride.IsEmpty)
				{
					(textBox as RichTextBox).SelectionBackColor = selectionBackColorOverride;
				}
			}

			// null the textBox field so that OnClosing does not restore
			// the selection settings a second time
			UnregisterTextBox(textBox);
			Close();
		}

		private void textBoxHandler(object sender, EventArgs e)
		{
			// The box is unregistered before Close, so that Dispose finds no box left to unhook a
			// second time.
			UnregisterTextBox(sender as TextBoxBase);
			Close();
		}

		private void Find(bool reverse)
		{
			int index = -1;

			int start = textBox.SelectionStart;
			int len = textBox.SelectionLength;

			string s = textBox1.Text;

			// Steps over a selection that already matches the search value, using the same case
			// rule as the search itself.
			if (len == s.Length)
			{
				if (textBox.SelectedText.Equals(s, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
				{
					if (!reverse)
					{
						start += len;
					}
					else
					{
						start -= len;
					}
				}
			}

			index = FindText(s, start, reverse);

			if (LoopSearch)
			{
				if ((index == -1) || (index == start && textBox.SelectionLength == len))
				{
					// redo
					index = FindText(s, reverse ? textBox.TextLength : 0, reverse);
				}
			}

			// A miss while the selection still holds the value means the last occurrence was
			// already found; otherwise there is no match at all.
			if (index == -1)
			{
				// Indicate no matches.
				if (len == s.Length && textBox.SelectedText.Equals(s, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
				{
					label2.Text = String.Format(CultureInfo.CurrentCulture, "...dernière occurance trouvée !", 1);
				}
				else
				{
					label2.Text = "0 occurrence trouvée";
				}

				label2.Visible = true;
				return;
			}

			if (index == start)
				label2.Text = String.Format(CultureInfo.CurrentCulture, "...dernière occurance trouvée !", 1);
			else
				label2.Text = String.Format(CultureInfo.CurrentCulture, "{0} occurrence(s) trouvée(s)", 1);

			label2.Visible = true;
		}

		private int FindText(string s, int start, bool reverse)
		{
			int index = -1;
			if (textBox is RichTextBox)
			{
				RichTextBoxFinds findType = RichTextBoxFinds.None;
				if (!IgnoreCase) { findType |= RichTextBoxFinds.MatchCase; }
				if (start == -1) { start = textBox.SelectionStart; }

				int start2, end2;
				if (reverse)
				{
					start2 = 0;
					end2 = Math.Min(start + s.Length, textBox.TextLength);
					findType |= RichTextBoxFinds.Reverse;
				}
				else
				{
					start2 = start;
					end2 = textBox.TextLength;
				}

				index = (textBox as RichTextBox).Find(s, start2, end2, findType);
			}
			else
			{
				int last = Math.Min(start + s.Length, textBox.TextLength) - 1;
				if (reverse)
					index = last < 0 ? -1 : textBox.Text.LastIndexOf(s, last, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
				else
					index = textBox.Text.IndexOf(s, start, IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
				if (index != -1)
					textBox.Select(index, s.Length);
			}
			return index;
		}

		/// <summary>
		/// Detaches both handlers and clears the field; null is ignored.
		/// </summary>
		private void UnregisterTextBox(TextBoxBase textBox)
		{
			if (textBox != null)
			{
				textBox.VisibleChanged -= new EventHandler(this.textBoxHandler);
				textBox.Disposed -= new EventHandler(this.textBoxHandler);
				this.textBox = null;
			}
		}

        private void cbIgnoreCase_CheckedChanged(object sender, EventArgs e)
        {
			searchDialog.IgnoreCase = !cbMatchCase.Checked;
        }

        private void cbLoop_CheckedChanged(object sender, EventArgs e)
        {
			searchDialog.Loop = cbLoop.Checked;
        }

        private void rbBottom_CheckedChanged(object sender, EventArgs e)
        {
            // Direction is written back only while the direction group is visible.
            if(groupDirection.Visible)
			    searchDialog.Reverse = rbBottom.Checked;
        }
		#endregion Methods 
	}
}
