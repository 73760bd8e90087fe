using System;
using System.Windows.Forms;

namespace ImageViewer.Dialogs {
	/// <summary>
	/// Asks for the number of columns and rows (1 to 100) that cut the image into animation
	/// frames, and writes them back to its dialog on OK.
	/// </summary>
	internal partial class AnimationSettingsForm : Form {

		AnimationSettingsDialog _dlg;

		public AnimationSettingsForm(AnimationSettingsDialog dialog) {
			_dlg = dialog;
			InitializeComponent();
			UpdateLocale();

			numColumns.Value = _dlg.Columns;
			numRows.Value = _dlg.Rows;
		}

		// localiser l'interface
		private void UpdateLocale() {
			lbColumns.Text = Strings.Anim_Columns;
			lbRows.Text = Strings.Anim_Rows;
			btnOk.Text = Strings.Cmd_Ok;
			btnCancel.Text = Strings.Cmd_Cancel;
		}

		private void btnOk_Click(object sender, EventArgs e) {
			_dlg.Columns = ShownValue(numColumns);
			_dlg.Rows = ShownValue(numRows);
		}

		// The number the box shows, within its range: after clamping a value, Mono's box can keep
		// that value while another number is typed.
		static int ShownValue(NumericUpDown box) {
			decimal value;
			return (int) (decimal.TryParse(box.Text, out value) ? Math.Max(box.Minimum, Math.Min(box.Maximum, value)) : box.Value);
		}
	}
}
