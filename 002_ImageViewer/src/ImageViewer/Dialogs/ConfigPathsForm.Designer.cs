namespace ImageViewer.Dialogs
{
    partial class ConfigPathsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox txInstallDir;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnSelectFolder;
        private System.Windows.Forms.Label lbInstruction;
        private System.Windows.Forms.Label lbDescription;
        private System.Windows.Forms.Label btInstallDir;
        private System.Windows.Forms.CheckBox checkAuto;
        private System.Windows.Forms.LinkLabel linkDefaultPaths;
        private SeldaZa.Windows.Forms.SelectFolderDialog selectFolderDialog;
        private System.Windows.Forms.ComboBox cbLocale;
        private System.Windows.Forms.Label lbLocale;
        private Sims4.Localization.LocaleInfo[] langs = new[] {
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.English),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Chinese_Traditional),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Czech),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Danish),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Dutch),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Finnish),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.French),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.German),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Italian),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Japanese),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Korean),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Norwegian),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Polish),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Portuguese_Brazil),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Russian),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Spanish),
            new Sims4.Localization.LocaleInfo(Sims4.Localization.LocaleCode.Swedish),
        };

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txInstallDir = new System.Windows.Forms.TextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnSelectFolder = new System.Windows.Forms.Button();
            this.lbInstruction = new System.Windows.Forms.Label();
            this.lbDescription = new System.Windows.Forms.Label();
            this.btInstallDir = new System.Windows.Forms.Label();
            this.checkAuto = new System.Windows.Forms.CheckBox();
            this.linkDefaultPaths = new System.Windows.Forms.LinkLabel();
            this.selectFolderDialog = new SeldaZa.Windows.Forms.SelectFolderDialog();
            this.cbLocale = new System.Windows.Forms.ComboBox();
            this.lbLocale = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txInstallDir
            // 
            this.txInstallDir.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.txInstallDir.Location = new System.Drawing.Point(12, 70);
            this.txInstallDir.Name = "txInstallDir";
            this.txInstallDir.ReadOnly = true;
            this.txInstallDir.Size = new System.Drawing.Size(356, 20);
            this.txInstallDir.TabIndex = 2;
            this.txInstallDir.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Validating);
            this.txInstallDir.Validated += new System.EventHandler(this.textBox_Validated);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(209, 163);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Annuler";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(128, 163);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnSelectFolder
            // 
            this.btnSelectFolder.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectFolder.Location = new System.Drawing.Point(374, 69);
            this.btnSelectFolder.Name = "btnSelectFolder";
            this.btnSelectFolder.Size = new System.Drawing.Size(26, 22);
            this.btnSelectFolder.TabIndex = 3;
            this.btnSelectFolder.Text = "...";
            this.btnSelectFolder.UseVisualStyleBackColor = true;
            this.btnSelectFolder.Click += new System.EventHandler(this.btnSelectFolder_Click);
            // 
            // lbInstruction
            // 
            this.lbInstruction.AutoSize = true;
            this.lbInstruction.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lbInstruction.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbInstruction.Location = new System.Drawing.Point(9, 9);
            this.lbInstruction.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.lbInstruction.Name = "lbInstruction";
            this.lbInstruction.Size = new System.Drawing.Size(261, 16);
            this.lbInstruction.TabIndex = 4;
            this.lbInstruction.Text = "Sélectionner le dossier d\'installation du jeu";
            // 
            // lbDescription
            // 
            this.lbDescription.AutoSize = true;
            this.lbDescription.Location = new System.Drawing.Point(9, 28);
            this.lbDescription.Name = "lbDescription";
            this.lbDescription.Size = new System.Drawing.Size(376, 26);
            this.lbDescription.TabIndex = 5;
            this.lbDescription.Text = "Le dossier d\'installation doit contenir un fichier nommé « Game\\Bin\\TS4.exe ».\r\n\r" +
    "\n";
            // 
            // btInstallDir
            // 
            this.btInstallDir.AutoSize = true;
            this.btInstallDir.ForeColor = System.Drawing.Color.Gray;
            this.btInstallDir.Location = new System.Drawing.Point(9, 54);
            this.btInstallDir.Name = "btInstallDir";
            this.btInstallDir.Size = new System.Drawing.Size(108, 13);
            this.btInstallDir.TabIndex = 6;
            this.btInstallDir.Text = "Dossier d\'installation :";
            // 
            // checkAuto
            // 
            this.checkAuto.AutoSize = true;
            this.checkAuto.Checked = true;
            this.checkAuto.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkAuto.Location = new System.Drawing.Point(12, 136);
            this.checkAuto.Name = "checkAuto";
            this.checkAuto.Size = new System.Drawing.Size(85, 17);
            this.checkAuto.TabIndex = 6;
            this.checkAuto.Text = "Automatique";
            this.checkAuto.UseVisualStyleBackColor = true;
            this.checkAuto.CheckedChanged += new System.EventHandler(this.checkAuto_CheckedChanged);
            // 
            // linkDefaultPaths
            // 
            this.linkDefaultPaths.AutoSize = true;
            this.linkDefaultPaths.Enabled = false;
            this.linkDefaultPaths.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.linkDefaultPaths.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.linkDefaultPaths.Location = new System.Drawing.Point(103, 137);
            this.linkDefaultPaths.Name = "linkDefaultPaths";
            this.linkDefaultPaths.Size = new System.Drawing.Size(39, 13);
            this.linkDefaultPaths.TabIndex = 7;
            this.linkDefaultPaths.TabStop = true;
            this.linkDefaultPaths.Text = "Défaut";
            this.linkDefaultPaths.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDefaultPaths_LinkClicked);
            // 
            // cbLocale
            // 
            this.cbLocale.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
            this.cbLocale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLocale.Enabled = false;
            this.cbLocale.FormattingEnabled = true;
            this.cbLocale.Location = new System.Drawing.Point(12, 109);
            this.cbLocale.Name = "cbLocale";
            this.cbLocale.Size = new System.Drawing.Size(356, 21);
            this.cbLocale.TabIndex = 5;
            this.cbLocale.SelectedIndexChanged += new System.EventHandler(this.cbLocale_SelectedIndexChanged);
            // 
            // lbLocale
            // 
            this.lbLocale.AutoSize = true;
            this.lbLocale.ForeColor = System.Drawing.Color.Gray;
            this.lbLocale.Location = new System.Drawing.Point(9, 93);
            this.lbLocale.Name = "lbLocale";
            this.lbLocale.Size = new System.Drawing.Size(197, 13);
            this.lbLocale.TabIndex = 4;
            this.lbLocale.Text = "Langue du jeu (requis par certains outils)";
            // 
            // ConfigPathsForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(412, 198);
            this.Controls.Add(this.lbLocale);
            this.Controls.Add(this.cbLocale);
            this.Controls.Add(this.linkDefaultPaths);
            this.Controls.Add(this.checkAuto);
            this.Controls.Add(this.btInstallDir);
            this.Controls.Add(this.lbDescription);
            this.Controls.Add(this.lbInstruction);
            this.Controls.Add(this.btnSelectFolder);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txInstallDir);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigPathsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configurer les chemins";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
