/*
 * Lets the user choose the game install folder and language, either as detected defaults (auto) or
 * as a manual choice, and copies the outcome into the shared ConfigPathsDialog on close. Every
 * path change ends in ValidateChildren: the Validating handler checks for Game\Bin\TS4.exe and
 * toggles an orange highlight, then the Validated handler enables or disables OK. STATE_ready
 * stays false until the constructor has filled the controls, so handlers raised during setup do
 * nothing. STATE_selectFolder stops the auto checkbox handler from swapping values while a folder
 * pick is applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SeldaZa.Windows.Forms; 
using Sims4.GameSetup;
using Sims4.Localization;
using static ImageViewer.Properties.Resources;

namespace ImageViewer.Dialogs {
    internal partial class ConfigPathsForm : Form {

        bool STATE_ready = false;
        bool STATE_selectFolder = false;
        /// <summary>
        /// Set by a folder pick or a language change; with auto off, OK needs it before it can be
        /// enabled.
        /// </summary>
        bool STATE_dirty = false;
        ConfigPathsDialog dialog;

        public ConfigPathsForm(ConfigPathsDialog dialog) {
            InitializeComponent();

            // Applies the translation of the form texts after the initialization
            UpdateLocale();

            this.lbInstruction.ForeColor = Color.FromArgb(-16750900);

            this.dialog = dialog;
            cbLocale.Items.AddRange(langs);
            cbLocale.DisplayMember = "DisplayShortName";

            if (dialog.AutoDetected) {
                this.txInstallDir.Text = dialog.DefaultPath;
                this.cbLocale.SelectedIndex = GetLocaleIndex(dialog.DefaultLocale);                
            } else {
                txInstallDir.Text = string.IsNullOrWhiteSpace(dialog.SelectedPath)
                    ? dialog.DefaultPath
                    : dialog.SelectedPath;
                cbLocale.SelectedIndex = GetLocaleIndex(
                    string.IsNullOrWhiteSpace(dialog.SelectedLocale)
                        ? dialog.DefaultLocale
                        : dialog.SelectedLocale);
            }
            // If this changes the designer's checked state, the handler only toggles read-only and
            // enabled states, because STATE_ready is still false.
            this.checkAuto.Checked = dialog.AutoDetected;

            STATE_ready = true;
            // On this first check OK stays disabled even for a valid path, since STATE_dirty is
            // false and the checkbox still equals AutoDetected.
            this.ValidateChildren(ValidationConstraints.Selectable);

        }



        /// <summary>
        /// Compares only the text before the first '-' or '_' with each entry's two-letter language
        /// name, so "ab-CD" is matched as "ab". A null or unmatched name returns defaultIndex,
        /// entry 0.
        /// </summary>
        int GetLocaleIndex(string localeName, int defaultIndex = 00) {
            // Only the language part before '-' or '_' is compared
            localeName = (localeName ?? "").Split(new[] { '-', '_' })[0];
            var i = Array.IndexOf(langs, langs.FirstOrDefault(l => l.Culture.TwoLetterISOLanguageName == localeName));
            if (i != -1) return i;
            return defaultIndex;
        }

        void UpdateLocale() {
            this.Text = Strings.FILE_ConfigPaths;

            lbInstruction.Text = Strings.Path_Instruction;
            lbDescription.Text = Strings.Path_Description;
            btInstallDir.Text = Strings.Path_InstallDir;
            lbLocale.Text = Strings.Path_Locale;
            checkAuto.Text = Strings.Path_Auto;
            linkDefaultPaths.Text = Strings.Cmd_Default;
            btnOk.Text = Strings.Cmd_Ok;
            btnCancel.Text = Strings.Cmd_Cancel;
        }

        /// <summary>
        /// Runs on every close, Cancel included, so the dialog's properties change regardless; a
        /// negative selection falls back to entry 0.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e) {
            base.OnFormClosed(e);
            dialog.AutoDetected = checkAuto.Checked;
            dialog.SelectedPath = txInstallDir.Text;
            dialog.SelectedLocale = langs[cbLocale.SelectedIndex < 0 ? 0 : cbLocale.SelectedIndex].Name;
        }

        /// <summary>
        /// The picker starts at the selected path, else the default, else none. A successful pick
        /// turns auto off, stores the path in both the text box and the dialog, and marks the form
        /// dirty.
        /// </summary>
        void btnSelectFolder_Click(object sender, EventArgs e) {
            STATE_selectFolder = true;
            try {
                try {
                    this.selectFolderDialog.InitialDirectory = !string.IsNullOrWhiteSpace(dialog.SelectedPath)
                        ? dialog.SelectedPath
                        : !string.IsNullOrWhiteSpace(dialog.DefaultPath)
                        ? dialog.DefaultPath
                        : null;
                    this.selectFolderDialog.SelectedPath = null;
                } catch {
                }
                this.selectFolderDialog.RestoreDirectory = true;
                if (selectFolderDialog.ShowDialog(this) == DialogResult.OK) {
                    // STATE_selectFolder is set, so the handler only toggles control states and
                    // does not overwrite the new pick with a saved path.
                    checkAuto.Checked = false;
                    txInstallDir.Text = dialog.SelectedPath = selectFolderDialog.SelectedPath;
                    STATE_dirty = true;
                    this.ValidateChildren(ValidationConstraints.Selectable);
                }
            } catch { } finally {
                STATE_selectFolder = false;
            }
        }

        /// <summary>
        /// Turning auto on first stores the current path and language in the dialog, so turning it
        /// off again restores them; blank stored values fall back to the defaults.
        /// </summary>
        void checkAuto_CheckedChanged(object sender, EventArgs e) {
            var state = checkAuto.Checked;
            this.txInstallDir.ReadOnly = state;
            this.cbLocale.Enabled = !state;
            this.linkDefaultPaths.Enabled = !state;
            if (STATE_ready && !STATE_selectFolder) {
                if (state) {
                    dialog.SelectedPath = txInstallDir.Text;
                    txInstallDir.Text = dialog.DefaultPath;
                    dialog.SelectedLocale = langs[cbLocale.SelectedIndex < 0 ? 0 : cbLocale.SelectedIndex].Name;
                    cbLocale.SelectedIndex = GetLocaleIndex(dialog.DefaultLocale);
                } else {
                    txInstallDir.Text = string.IsNullOrWhiteSpace(dialog.SelectedPath)
                        ? dialog.DefaultPath
                        : dialog.SelectedPath;
                    cbLocale.SelectedIndex = GetLocaleIndex(
                        string.IsNullOrWhiteSpace(dialog.SelectedLocale)
                            ? dialog.DefaultLocale
                            : dialog.SelectedLocale);
                }
                this.ValidateChildren(ValidationConstraints.Selectable);
            }
        }

        /// <summary>
        /// Null until the first check after setup; while null, the Validated handler leaves OK
        /// unchanged.
        /// </summary>
        bool? isPathValid;

        /// <summary>
        /// Detaching the paint handler first means an invalid path attaches it exactly once and a
        /// valid path removes the highlight.
        /// </summary>
        void textBox_Validating(object sender, CancelEventArgs e) {
            if (!STATE_ready) return;

            if (Directory.Exists(txInstallDir.Text) && File.Exists(Path.Combine(txInstallDir.Text, "Game", "Bin", "TS4.exe"))) {
                this.isPathValid = true;
                this.Paint -= ConfigPathsForm_Paint;
                this.Refresh();
            } else {
                this.isPathValid = false;
                this.Paint -= ConfigPathsForm_Paint;
                this.Paint += ConfigPathsForm_Paint;
                this.Refresh();
            }
        }

        void textBox_Validated(object sender, EventArgs e) {
            // `STATE_ready` equals `false` means that ops of the controls should be skipped
            // for some reason.
            if (!STATE_ready) return;

            // The classic folder browser (off Windows) refuses SelectedPath once an initial
            // directory is set; btnSelectFolder_Click sets both again before showing.
            selectFolderDialog.InitialDirectory = txInstallDir.Text;

            if (isPathValid.HasValue) {
                if (isPathValid.Value) {
                    // E.g. loaded in auto mode and the user unchecks it: AutoDetected true,
                    // Checked false, so OK is enabled even if nothing else changed.
                    this.btnOk.Enabled = (!checkAuto.Checked && STATE_dirty) || (dialog.AutoDetected != checkAuto.Checked);
                    this.ActiveControl = this.btnOk;
                } else {
                    this.btnOk.Enabled = false;
                    this.ActiveControl = this.btnCancel;
                }
                this.UpdateDefaultButton();
            }
        }

        /// <summary>
        /// Fills a rectangle 2 pixels larger on each side than the text box, on the form behind it,
        /// so it shows as an orange border.
        /// </summary>
        void ConfigPathsForm_Paint(object sender, PaintEventArgs e) {
            var rect = txInstallDir.Bounds;
            rect.Inflate(2, 2);
            e.Graphics.FillRectangle(Brushes.Orange, rect);
        }

        /// <summary>
        /// Clearing SelectedPath makes the folder picker start from the default path; this click
        /// alone does not set STATE_dirty.
        /// </summary>
        void linkDefaultPaths_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            dialog.SelectedPath = null;
            txInstallDir.Text = dialog.DefaultPath;
            this.ValidateChildren(ValidationConstraints.Selectable);
        }

        /// <summary>
        /// After setup, index changes made by the auto checkbox handler also reach here and mark
        /// the form dirty.
        /// </summary>
        void cbLocale_SelectedIndexChanged(object sender, EventArgs e) {
            if (!STATE_ready) return;
            this.STATE_dirty = true;
            // Enables OK only with a valid path; any language change counts as a change.
            this.btnOk.Enabled = isPathValid == true;
            if (this.btnOk.Enabled) this.ActiveControl = this.btnOk;
        }

    }
}
