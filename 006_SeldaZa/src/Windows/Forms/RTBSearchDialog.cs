using System;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// Dialog for searching text in a text box.
	/// </summary>
	public class RTBSearchDialog
	{
		private TextBoxBase textBox;
		private bool ignoreCase;
		private bool loop;
		private bool reverse;
		private string searchValue;

		/// <summary>
		/// Initializes a new instance of the RTBSearchDialog class.
		/// </summary>
		/// <param name="textBox">the RichTextBox.</param>
		public RTBSearchDialog(TextBoxBase textBox)
		{
			if (textBox == null)
			{
				throw new ArgumentNullException("textBox");
			}
			this.textBox = textBox;
		}

		/// <summary>
		/// Gets the TextBox this dialog operates on.
		/// </summary>
		public TextBoxBase TextBox
		{
			get
			{
				return textBox;
			}
		}

		/// <summary>
		/// Gets or sets whether the search is case-insensitive.
		/// </summary>
		public bool IgnoreCase
		{
			get
			{
				return ignoreCase;
			}
			set
			{
				ignoreCase = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the search operation will wrap around when it hits the end of the file.
		/// </summary>
		public bool Loop
		{
			get
			{
				return loop;
			}
			set
			{
				loop = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the dialog will search towards the beginning of the text.
		/// </summary>
		public bool Reverse
		{
			get
			{
				return reverse;
			}
			set
			{
				reverse = value;
			}
		}

		/// <summary>
		/// Gets or sets the search value that will be used when the dialog is opened.
		/// </summary>
		public string SearchValue
		{
			get
			{
				return searchValue;
			}
			set
			{
				searchValue = value;
			}
		}

		/// <summary>
		/// Shows a modeless search dialog for the selected text.
		/// If a search dialog is already open, it is focused.
		/// </summary>
		public void Show()
		{
			Show(null);
		}

		/// <summary>
		/// Shows a modeless search dialog with the specified owner
		/// for the selected text. If a search dialog is already open,
		/// it is focused.
		/// </summary>
		/// <param name="owner">The dialog's owner.</param>
		public void Show(IWin32Window owner)
		{
			// Only one search form exists per text box: if a form bound to the same box is already
			// open, it is focused and brought to the front instead of opening a second one.
			foreach (Form form in Application.OpenForms)
			{
				RTBSearchForm currentForm = form as RTBSearchForm;
				if (currentForm != null && currentForm.TextBox == TextBox)
				{
					// if found, focus the dialog, bring it to front. 
					currentForm.Focus();
					currentForm.BringToFront();
					return;
				}
			}
			// if not found, create and open a new form
			string selText = textBox.SelectedText;

			bool findSelection = false;
			if (!string.IsNullOrEmpty(selText))
			{
				findSelection = true;
			}

			if (findSelection)
			{
				// The seed value is the selection up to its first line break, tab or null
				// character. For example, "abc\r\ndef" gives "abc", and a selection that begins
				// with "\n" gives an empty string.
				int start = 0;

				// exclude other special chars
				for (start = 0; start < selText.Length; start++)
				{
					char c = selText[start];
					if (c == '\r' || c == '\n' || c == '\t' || c == '\0') { break; }

				}

				// start can be at most selText.Length, so the substring always stays in range.
				SearchValue = selText.Substring(0, Math.Min(start, selText.Length));
			}

			RTBSearchForm form2 = new RTBSearchForm(this);
			form2.Show(owner);
		}

		public static void Show(IWin32Window owner, RTBSearchDialog searchDialog)
		{
			foreach (Form form in Application.OpenForms)
			{
				RTBSearchForm currentForm = form as RTBSearchForm;
				if (currentForm != null && currentForm.TextBox == searchDialog.TextBox)
				{
					// if found, focus the dialog, bring it to front. 
					currentForm.Focus();
					currentForm.BringToFront();
					return;
				}
			}
			// if not found, create and open a new form

			RTBSearchForm searchForm = new RTBSearchForm(searchDialog);
			// An owner that is not a Form gets manual placement; the form then centres itself over
			// the text box when it is shown.
			if (owner != null && !(owner is Form))
			{
				searchForm.StartPosition = FormStartPosition.Manual;
			}
			searchForm.Show(owner);
		}

		public static void Show(IWin32Window owner, TextBoxBase textBox)
		{
			foreach (Form form in Application.OpenForms)
			{
				RTBSearchForm currentForm = form as RTBSearchForm;
				if (currentForm != null && currentForm.TextBox == textBox)
				{
					// if found, focus the dialog, bring it to front. 
					currentForm.Focus();
					currentForm.BringToFront();
					return;
				}
			}
			// if not found, create and open a new form

			RTBSearchForm searchForm = new RTBSearchForm(new RTBSearchDialog(textBox));
			if (owner != null && !(owner is Form))
			{
				searchForm.StartPosition = FormStartPosition.Manual;
			}
			searchForm.Show(owner);
		}

		/// <summary>
		/// A selection that already equals the search value is stepped over so the same match is
		/// not found again: a selection at 10 of length 3 moves start to 13 going forward, or to 7
		/// going backward.
		/// </summary>
		internal void Find(RTBSearchDialog searchDialog, bool reverse)
		{
			
			int index = -1;

			int start = searchDialog.TextBox.SelectionStart;
			int len = searchDialog.TextBox.SelectionLength;
			
			string s = searchDialog.searchValue;

			// Increment or Reduce start if already selected
			if (s.Length == 0) { return; }

			if (len == s.Length && searchDialog.TextBox.SelectedText == s)
			{
				if (!reverse)
				{
					start += len;
				}
				else
				{
					start = Math.Max(0, start - len);
				}
			}

			index = FindText(searchDialog, start, reverse);

			if (searchDialog.Loop)
			{
				// With looping on, a miss, or a hit at start with an unchanged selection length,
				// restarts the search from the far end: text length when reversed, 0 otherwise.
				if ((index == -1) || (index == start && searchDialog.TextBox.SelectionLength == len))
				{
					// redo
					index = FindText(searchDialog, reverse ? searchDialog.TextBox.TextLength : 0, reverse);
				}
			}
		}

		/// <summary>
		/// Returns the match index, or -1 when there is none. For a RichTextBox the range runs from
		/// start to the end of the text, or from 0 to start when reversed; a start of -1 means the
		/// current selection start.
		/// </summary>
		private int FindText(RTBSearchDialog searchDialog, int start, bool reverse)
		{
			int index = -1;

			TextBoxBase box = searchDialog.TextBox;
			string s = searchDialog.searchValue;

			if (box is RichTextBox)
			{
				RichTextBoxFinds findType = RichTextBoxFinds.None;
				if (!searchDialog.IgnoreCase) { findType |= RichTextBoxFinds.MatchCase; }
				if (start == -1) { start = box.SelectionStart; }

				int start2, end2;
				if (reverse)
				{
					start2 = 0;
					end2 = Math.Min(start + s.Length, box.TextLength);
					findType |= RichTextBoxFinds.Reverse;
				}
				else
				{
					start2 = start;
					end2 = box.TextLength;
				}

				index = (box as RichTextBox).Find(s, start2, end2, findType);
			}
			else
			{
				// Plain text boxes search from the start passed in and select the match, as
				// RichTextBox.Find does.
				int last = Math.Min(start + s.Length, box.TextLength) - 1;
				if (reverse)
					index = last < 0 ? -1 : box.Text.LastIndexOf(s, last, searchDialog.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
				else
					index = box.Text.IndexOf(s, start, searchDialog.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
				if (index != -1)
					box.Select(index, s.Length);
			}

			return index;
		}
	}
}
