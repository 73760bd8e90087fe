/*
 * Carries the game path and locale between the saved settings and ConfigPathsForm: the constructor
 * fills detected defaults and any saved selections, and ShowDialog runs the form, which writes the
 * user's choices back into these properties when it closes.
 */
using System.Windows.Forms;
using static ImageViewer.Properties.Resources;

namespace ImageViewer.Dialogs {
    internal sealed class ConfigPathsDialog {
        public string DefaultPath { get; set; }
        public string SelectedPath { get; set; }
        public string DefaultLocale { get; set; }
        public string SelectedLocale { get; set; }
        public bool AutoDetected { get; set; }
        public DialogResult DialogResult { get; private set; }

        public ConfigPathsDialog() {

            // Defaults come from detection (a fresh instance, since Default carries the saved
            // path as an override); saved settings override them only when present.
            var detected = new Sims4.GameSetup.GameInfoBasic();
            DefaultPath = detected.InstallDir;
            DefaultLocale = detected.Locale;
            try {
                SelectedPath = Properties.Settings.Default.GamePath;
                SelectedLocale = Properties.Settings.Default.GameLang;
            } catch { }

            // Auto mode is assumed whenever no saved path is present, including when reading the
            // settings threw.
            AutoDetected = string.IsNullOrWhiteSpace(SelectedPath);
        }

        /// <summary>
        /// Returns true only for OK; the exact result stays in DialogResult.
        /// </summary>
        public bool ShowDialog(IWin32Window owner) {
            var form = new ConfigPathsForm(this);
            var result = form.ShowDialog(owner);
            DialogResult = result;

            return result == DialogResult.OK;
        }
    }
}
