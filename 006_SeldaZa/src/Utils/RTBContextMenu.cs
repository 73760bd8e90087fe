using System;
using System.Windows.Forms;
using SeldaZa.Windows.Forms;

namespace SeldaZa.Utils {
	/// <summary>
	/// RTBContextMenu class used to display the rich context menu on right-click
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class RTBContextMenuStrip : ContextMenuStrip, IRTBContexMenu {

		private TextBoxBase textBox;
		private RTBSearchDialog searchDialog;

		/// <summary>
		/// Constructor, takes a syntax textbox to associate the context menu
		/// </summary>
		/// <param name="textBox">The syntax textbox associated with the context menu</param>
		internal RTBContextMenuStrip(TextBoxBase textBox) {
			if (textBox == null) {
				throw new ArgumentNullException(nameof(textBox));
			}

			this.textBox = textBox;
			// Each menu owns its own search dialog bound to the same text box, so two menus on one
			// box do not share dialog state.
			this.searchDialog = new RTBSearchDialog(textBox);
		}

		public TextBoxBase TextBox => textBox;

		public RTBSearchDialog SearchDialog => searchDialog;

		protected override void Dispose(bool disposing) {
			// Only the references are dropped here; the dialog itself is not disposed by this
			// method.
			searchDialog = null;
			textBox = null;
			
			base.Dispose(disposing);
		}

	}

	/// <summary>
	/// Same contract as RTBContextMenuStrip, for the older ContextMenu API; both construct only
	/// from inside this assembly.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class RTBContextMenu : ContextMenu,  IRTBContexMenu {

		private TextBoxBase textBox;
		private RTBSearchDialog searchDialog;

		/// <summary>
		/// Constructor, takes a syntax textbox to associate the context menu
		/// </summary>
		/// <param name="textBox">The syntax textbox associated with the context menu</param>
		internal RTBContextMenu(TextBoxBase textBox) {
			if (textBox == null) {
				throw new ArgumentNullException("textBox");
			}

			this.textBox = textBox;
			this.searchDialog = new RTBSearchDialog(textBox);
		}

		public TextBoxBase TextBox => textBox;

		public RTBSearchDialog SearchDialog => searchDialog;

		protected override void Dispose(bool disposing) {
			searchDialog = null;
			textBox = null;
			
			base.Dispose(disposing);
		}
	}
}
