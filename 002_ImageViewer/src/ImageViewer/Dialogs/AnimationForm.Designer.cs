namespace ImageViewer.Dialogs
{
    partial class AnimationForm
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnimationForm));
            this.imageBox = new SeldaZa.Windows.Forms.ImageBox();
            this.panel = new System.Windows.Forms.Panel();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.settingsPane = new System.Windows.Forms.TableLayoutPanel();
            this.chMode = new System.Windows.Forms.ComboBox();
            this.lbMode = new System.Windows.Forms.Label();
            this.lbIntervalMs = new System.Windows.Forms.Label();
            this.numInterval = new System.Windows.Forms.NumericUpDown();
            this.lbInterval = new System.Windows.Forms.Label();
            this.toolStrip = new System.Windows.Forms.StatusStrip();
            this.btnPlay = new System.Windows.Forms.ToolStripButton();
            this.btnPrev = new System.Windows.Forms.ToolStripButton();
            this.btnNext = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lbFrameCurrent = new System.Windows.Forms.ToolStripStatusLabel();
            this.lbFrameCount = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.imageBox)).BeginInit();
            this.panel.SuspendLayout();
            this.settingsPane.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numInterval)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageBox
            // 
            this.imageBox.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.imageBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageBox.Image = global::ImageViewer.Properties.Resources.icon_folder_large_gray_alpha;
            this.imageBox.Location = new System.Drawing.Point(0, 27);
            this.imageBox.Name = "imageBox";
            this.imageBox.Size = new System.Drawing.Size(512, 299);
            this.imageBox.Stretch = SeldaZa.Windows.Forms.ImageBoxStretchMode.Uniform;
            this.imageBox.StretchDirection = SeldaZa.Windows.Forms.ImageBoxStretchDirection.Both;
            this.imageBox.AnimationFrameChanged += new System.EventHandler(this.imageBox_AnimationFrameChanged);
            // 
            // panel
            // 
            this.panel.Controls.Add(this.hScrollBar1);
            this.panel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel.Location = new System.Drawing.Point(0, 326);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(512, 100);
            this.panel.TabIndex = 1;
            this.panel.Visible = false;
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBar1.Location = new System.Drawing.Point(0, 83);
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(512, 17);
            this.hScrollBar1.TabIndex = 1;
            // 
            // settingsPane
            // 
            this.settingsPane.AutoSize = true;
            this.settingsPane.ColumnCount = 3;
            this.settingsPane.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.settingsPane.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.settingsPane.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.settingsPane.Controls.Add(this.chMode, 0, 1);
            this.settingsPane.Controls.Add(this.lbMode, 0, 0);
            this.settingsPane.Controls.Add(this.lbIntervalMs, 2, 1);
            this.settingsPane.Controls.Add(this.numInterval, 1, 1);
            this.settingsPane.Controls.Add(this.lbInterval, 1, 0);
            this.settingsPane.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.settingsPane.Enabled = false;
            this.settingsPane.Location = new System.Drawing.Point(0, 426);
            this.settingsPane.Name = "settingsPane";
            this.settingsPane.RowCount = 2;
            this.settingsPane.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.settingsPane.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.settingsPane.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.settingsPane.Size = new System.Drawing.Size(512, 39);
            this.settingsPane.TabIndex = 2;
            // 
            // chMode
            // 
            this.chMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.chMode.Enabled = false;
            this.chMode.FormattingEnabled = true;
            this.chMode.Items.AddRange(new object[] {
            "Remplacer",
            "Cumulatif"});
            this.chMode.Location = new System.Drawing.Point(3, 15);
            this.chMode.Name = "chMode";
            this.chMode.Size = new System.Drawing.Size(111, 21);
            this.chMode.TabIndex = 1;
            // 
            // lbMode
            // 
            this.lbMode.AutoSize = true;
            this.lbMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbMode.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lbMode.Location = new System.Drawing.Point(3, 0);
            this.lbMode.Name = "lbMode";
            this.lbMode.Size = new System.Drawing.Size(29, 12);
            this.lbMode.TabIndex = 0;
            this.lbMode.Text = "Mode";
            // 
            // lbIntervalMs
            // 
            this.lbIntervalMs.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbIntervalMs.AutoSize = true;
            this.lbIntervalMs.Location = new System.Drawing.Point(177, 19);
            this.lbIntervalMs.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lbIntervalMs.Name = "lbIntervalMs";
            this.lbIntervalMs.Size = new System.Drawing.Size(20, 13);
            this.lbIntervalMs.TabIndex = 4;
            this.lbIntervalMs.Text = "ms";
            // 
            // numInterval
            // 
            this.numInterval.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.numInterval.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numInterval.Location = new System.Drawing.Point(120, 15);
            this.numInterval.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numInterval.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numInterval.Name = "numInterval";
            this.numInterval.Size = new System.Drawing.Size(54, 20);
            this.numInterval.TabIndex = 3;
            this.numInterval.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numInterval.ValueChanged += new System.EventHandler(this.numInterval_ValueChanged);
            // 
            // lbInterval
            // 
            this.lbInterval.AutoSize = true;
            this.settingsPane.SetColumnSpan(this.lbInterval, 2);
            this.lbInterval.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbInterval.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lbInterval.Location = new System.Drawing.Point(120, 0);
            this.lbInterval.Name = "lbInterval";
            this.lbInterval.Size = new System.Drawing.Size(31, 12);
            this.lbInterval.TabIndex = 2;
            this.lbInterval.Text = "Délais";
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolStrip.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnPlay,
            this.btnPrev,
            this.btnNext,
            this.toolStripSeparator1,
            this.btnSave,
            this.toolStripStatusLabel1,
            this.lbFrameCurrent,
            this.lbFrameCount});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(512, 27);
            this.toolStrip.SizingGrip = false;
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "statusStrip1";
            // 
            // btnPlay
            // 
            this.btnPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPlay.Enabled = false;
            this.btnPlay.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPlay.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPlay.Margin = new System.Windows.Forms.Padding(0);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Padding = new System.Windows.Forms.Padding(1, 0, 1, 3);
            this.btnPlay.Size = new System.Drawing.Size(28, 27);
            this.btnPlay.Text = "\uE102";
            this.btnPlay.ToolTipText = "Jouer l\'animation";
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // btnPrev
            // 
            this.btnPrev.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrev.Enabled = false;
            this.btnPrev.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPrev.Image = ((System.Drawing.Image)(resources.GetObject("btnPrev.Image")));
            this.btnPrev.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrev.Margin = new System.Windows.Forms.Padding(0);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Padding = new System.Windows.Forms.Padding(1, 0, 1, 3);
            this.btnPrev.Size = new System.Drawing.Size(28, 27);
            this.btnPrev.Text = "\uE100";
            this.btnPrev.ToolTipText = "Précédent";
            // 
            // btnNext
            // 
            this.btnNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnNext.Enabled = false;
            this.btnNext.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNext.Image = ((System.Drawing.Image)(resources.GetObject("btnNext.Image")));
            this.btnNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnNext.Margin = new System.Windows.Forms.Padding(0);
            this.btnNext.Name = "btnNext";
            this.btnNext.Padding = new System.Windows.Forms.Padding(1, 0, 1, 3);
            this.btnNext.Size = new System.Drawing.Size(28, 27);
            this.btnNext.Text = "\uE101";
            this.btnNext.ToolTipText = "Suivant";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 24);
            // 
            // btnSave
            // 
            this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSave.Enabled = false;
            this.btnSave.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSave.Margin = new System.Windows.Forms.Padding(0);
            this.btnSave.Name = "btnSave";
            this.btnSave.Padding = new System.Windows.Forms.Padding(1, 0, 1, 3);
            this.btnSave.Size = new System.Drawing.Size(28, 27);
            this.btnSave.Text = "\uE105";
            this.btnSave.ToolTipText = "Enregistrer l\'animation sous ...";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(340, 22);
            this.toolStripStatusLabel1.Spring = true;
            // 
            // lbFrameCurrent
            // 
            this.lbFrameCurrent.Name = "lbFrameCurrent";
            this.lbFrameCurrent.Size = new System.Drawing.Size(13, 22);
            this.lbFrameCurrent.Text = "1";
            // 
            // lbFrameCount
            // 
            this.lbFrameCount.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lbFrameCount.Margin = new System.Windows.Forms.Padding(-3, 3, 0, 2);
            this.lbFrameCount.Name = "lbFrameCount";
            this.lbFrameCount.Size = new System.Drawing.Size(29, 22);
            this.lbFrameCount.Text = "de 1";
            // 
            // AnimationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(512, 465);
            this.Controls.Add(this.imageBox);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.settingsPane);
            this.Controls.Add(this.toolStrip);
            this.Name = "AnimationForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Animation";
            ((System.ComponentModel.ISupportInitialize)(this.imageBox)).EndInit();
            this.panel.ResumeLayout(false);
            this.settingsPane.ResumeLayout(false);
            this.settingsPane.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numInterval)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private SeldaZa.Windows.Forms.ImageBox imageBox;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.TableLayoutPanel settingsPane;
        private System.Windows.Forms.Label lbInterval;
        private System.Windows.Forms.NumericUpDown numInterval;
        private System.Windows.Forms.Label lbIntervalMs;
        private System.Windows.Forms.StatusStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnPlay;
        private System.Windows.Forms.ToolStripButton btnPrev;
        private System.Windows.Forms.ToolStripButton btnNext;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel lbFrameCurrent;
        private System.Windows.Forms.ComboBox chMode;
        private System.Windows.Forms.Label lbMode;
        private System.Windows.Forms.ToolStripStatusLabel lbFrameCount;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnSave;
    }
}
