using System.Windows.Forms;

namespace ImageViewer {
	/// <summary>
	/// Help > About: the program's name, version, author and description beside its picture.
	/// </summary>
	internal partial class AboutBox : Form {

		public AboutBox() {
			InitializeComponent();
			UpdateLocale();
		}

		// localiser l'interface
		private void UpdateLocale() {
			this.Text = Strings.AppAbout;
			lbName.Text = Strings.AppName;
			lbVersion.Text = Strings.AppVersion;
			lbCreator.Text = Strings.AppCreator;
			lbDescription.Text = Strings.AppDesc;
			btnOk.Text = Strings.Cmd_Ok;
		}
	}
}
