/*
 * A modal dialog of choices. It holds a title, a tag and a list of ChoiceItem entries, and shows
 * them through a ChoiceDialogForm built from this object. The result of the dialog is read back
 * from the items' Selected flags.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
	// Replacement for ChoiceDialog with a simpler, less featureful implemenation
	// which provides a more consistent layout across a wider range of operating systems
	public class ChoiceDialogLite
	{
		/// <summary>
		/// Created on first access through Items, so Items never returns null.
		/// </summary>
		List<ChoiceItem> items;
		string title;
		object userData;

		public List<ChoiceItem> Items
		{
			get
			{
				if (items == null)
				{
					items = new List<ChoiceItem>();
				}
				return items;
			}
		}

		/// <summary>
		/// Index of the first selected item; -1 when the list is empty or nothing is selected; if
		/// several items are selected, the lowest index wins.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				for (int i = 0; i < Items.Count; ++i)
				{
					if (items[i].Selected)
						return i;
				}
				return -1;
			}
		}

		/// <summary>
		/// Follows the same rule as SelectedIndex but returns the item, or null.
		/// </summary>
		public ChoiceItem SelectedItem
		{
			get
			{
				foreach (ChoiceItem item in Items)
				{
					if (item.Selected)
						return item;
				}
				return null;
			}
		}

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
			}
		}

		public object Tag
		{
			get
			{
				return userData;
			}
			set
			{
				userData = value;
			}
		}

		public DialogResult ShowDialog(IWin32Window owner)
		{
			DialogResult result;
			// The form is disposed once it closes, so its result is stored before the using block
			// ends.
			using (ChoiceDialogForm dialog = new ChoiceDialogForm(this))
			{
				result = dialog.ShowDialog(owner);
			}
			return result;
		}
	}

	// A single option shown by ChoiceDialogLite
	public class ChoiceItem
	{
		string text;
		string desc;
		bool selected;
		object userData;

		/// <summary>
		/// The shorter constructors pass a null description and leave the item unselected.
		/// </summary>
		public ChoiceItem(string text, string description, bool selected)
		{
			this.text = text;
			this.desc = description;
			this.selected = selected;
		}

		public ChoiceItem(string text, string description) : this(text, description, false)
		{
		}

		public ChoiceItem(string text) : this(text, null, false)
		{
		}

		public ChoiceItem()
		{
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		public string Description
		{
			get
			{
				return desc;
			}
			set
			{
				desc = value;
			}
		}

		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
			}
		}

		public object Tag
		{
			get
			{
				return userData;
			}
			set
			{
				userData = value;
			}
		}
	}
}
