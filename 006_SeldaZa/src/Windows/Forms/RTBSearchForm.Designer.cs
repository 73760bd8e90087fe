namespace SeldaZa.Windows.Forms {
    partial class RTBSearchForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            if (disposing && !IsDisposed) {
                UnregisterTextBox(textBox);
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.cbMatchCase = new System.Windows.Forms.CheckBox();
			this.groupDirection = new System.Windows.Forms.GroupBox();
			this.rbBottom = new System.Windows.Forms.RadioButton();
			this.rbTop = new System.Windows.Forms.RadioButton();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cbLoop = new System.Windows.Forms.CheckBox();
			this.btnPrev = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.vistaDialogRenderer1 = new SeldaZa.Windows.Forms.VistaDialogRenderer(this.components);
			this.groupDirection.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 17);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(69, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Rechercher :";
			// 
			// btnNext
			// 
			this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNext.BackColor = System.Drawing.SystemColors.Control;
			this.btnNext.Enabled = false;
			this.btnNext.Location = new System.Drawing.Point(244, 106);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(40, 25);
			this.btnNext.TabIndex = 7;
			this.btnNext.Text = ">>";
			this.toolTip1.SetToolTip(this.btnNext, "Recherche l\'occurence suivante (Entrée)");
			this.btnNext.UseVisualStyleBackColor = true;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(298, 106);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 25);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Annuler";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// cbMatchCase
			// 
			this.cbMatchCase.AutoSize = true;
			this.cbMatchCase.Location = new System.Drawing.Point(12, 45);
			this.cbMatchCase.Name = "cbMatchCase";
			this.cbMatchCase.Size = new System.Drawing.Size(112, 17);
			this.cbMatchCase.TabIndex = 2;
			this.cbMatchCase.Text = "Respecter la case";
			this.cbMatchCase.UseVisualStyleBackColor = true;
			// 
			// groupDirection
			// 
			this.groupDirection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.groupDirection.Controls.Add(this.rbBottom);
			this.groupDirection.Controls.Add(this.rbTop);
			this.groupDirection.Location = new System.Drawing.Point(263, 40);
			this.groupDirection.Name = "groupDirection";
			this.groupDirection.Size = new System.Drawing.Size(110, 46);
			this.groupDirection.TabIndex = 4;
			this.groupDirection.TabStop = false;
			this.groupDirection.Text = "Direction";
			this.groupDirection.Visible = false;
			// 
			// rbBottom
			// 
			this.rbBottom.AutoSize = true;
			this.rbBottom.Checked = true;
			this.rbBottom.Location = new System.Drawing.Point(60, 19);
			this.rbBottom.Name = "rbBottom";
			this.rbBottom.Size = new System.Drawing.Size(43, 17);
			this.rbBottom.TabIndex = 1;
			this.rbBottom.TabStop = true;
			this.rbBottom.Text = "Bas";
			this.rbBottom.UseVisualStyleBackColor = true;
			// 
			// rbTop
			// 
			this.rbTop.AutoSize = true;
			this.rbTop.Location = new System.Drawing.Point(6, 19);
			this.rbTop.Name = "rbTop";
			this.rbTop.Size = new System.Drawing.Size(48, 17);
			this.rbTop.TabIndex = 0;
			this.rbTop.Text = "Haut";
			this.rbTop.UseVisualStyleBackColor = true;
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(87, 14);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(286, 20);
			this.textBox1.TabIndex = 1;
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.SystemColors.Control;
			this.label2.Location = new System.Drawing.Point(9, 112);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(131, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "0 occurrence(s) trouvée(s)";
			this.label2.Visible = false;
			// 
			// cbLoop
			// 
			this.cbLoop.AutoSize = true;
			this.cbLoop.Location = new System.Drawing.Point(12, 68);
			this.cbLoop.Name = "cbLoop";
			this.cbLoop.Size = new System.Drawing.Size(62, 17);
			this.cbLoop.TabIndex = 3;
			this.cbLoop.Text = "Boucler";
			this.toolTip1.SetToolTip(this.cbLoop, "Si aucune occurrence n\'est trouvée, relance la \r\nrecherche depuis le début.");
			this.cbLoop.UseVisualStyleBackColor = true;
			// 
			// btnPrev
			// 
			this.btnPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrev.BackColor = System.Drawing.SystemColors.Control;
			this.btnPrev.Enabled = false;
			this.btnPrev.Location = new System.Drawing.Point(198, 106);
			this.btnPrev.Name = "btnPrev";
			this.btnPrev.Size = new System.Drawing.Size(40, 25);
			this.btnPrev.TabIndex = 6;
			this.btnPrev.Text = "<<";
			this.toolTip1.SetToolTip(this.btnPrev, "Recherche l\'occurence précédente (Entrée + Maj)");
			this.btnPrev.UseVisualStyleBackColor = true;
			this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
			// 
			// vistaDialogRenderer1
			// 
			this.vistaDialogRenderer1.ContainerControl = this;
			// 
			// RTBSearchForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(385, 141);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnPrev);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.groupDirection);
			this.Controls.Add(this.cbLoop);
			this.Controls.Add(this.cbMatchCase);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RTBSearchForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Rechercher";
			this.groupDirection.ResumeLayout(false);
			this.groupDirection.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox cbMatchCase;
        private System.Windows.Forms.GroupBox groupDirection;
        private System.Windows.Forms.RadioButton rbBottom;
        private System.Windows.Forms.RadioButton rbTop;
        private System.Windows.Forms.TextBox textBox1;
        private SeldaZa.Windows.Forms.VistaDialogRenderer vistaDialogRenderer1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cbLoop;
        private System.Windows.Forms.Button btnPrev;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
