using System.Windows.Forms;
using ImageViewer.Properties;

namespace ImageViewer.Dialogs {
	/// <summary>
	/// Permet d'afficher la boite de dialogue pour choisir le découpage de l'image en colonnes et lignes de l'animation
	/// </summary>
	class AnimationSettingsDialog {
		
		/// <summary>
		/// Nombre de colonnes saisi dans l'interface
		/// </summary>
		private int _columns = 8;
		
		/// <summary>
		/// Nombre de lignes saisi dans l'interface
		/// </summary>
		private int _rows = 1;

		/// <summary>
		/// Constructeur du panel de dialogue d'animation
		/// </summary>
		public AnimationSettingsDialog() {
			// These replace the field initialisers, so the dialog starts at 5 columns by 1 row.
			Columns = 5;
			Rows = 1;
		}

		/// <summary>
		/// Getter du nombre de colonnes choisi en mode animation
		/// </summary>
		public int Columns {
			get => _columns;
			// Values are clamped to 1..100, so a grid never has zero or negative cells.
			set => _columns = Constraints(value);
		}

		/// <summary>
		/// Getter du nombre de rows choisi en mode animation
		/// </summary>
		public int Rows {
			get => _rows;
			set => _rows = Constraints(value);
		}

		/// <summary>
		/// Fixe les limitation d'input du mode animation
		/// </summary>
		private int Constraints(int value, int min = 1, int max = 100) {
			if(value > max)
				return max;
			return value < min ? min : value;
		}

		public DialogResult ShowDialog(IWin32Window owner) {
			var formAnim = new AnimationSettingsForm(this);
			return formAnim.ShowDialog(owner);
		}

	}
}
