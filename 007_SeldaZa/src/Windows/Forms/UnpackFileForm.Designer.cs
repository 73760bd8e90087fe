namespace SeldaZa.Windows.Forms
{
    partial class UnpackFileForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label lSourceTitle;
        private System.Windows.Forms.Label lSourcePath;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Label lFileName;
        private System.Windows.Forms.Label lDestTitle;
        private System.Windows.Forms.Label lDestination;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lFileNameTitle;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lMessage;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lInstruction;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lSourceTitle = new System.Windows.Forms.Label();
            this.lSourcePath = new System.Windows.Forms.Label();
            this.bCancel = new System.Windows.Forms.Button();
            this.lFileName = new System.Windows.Forms.Label();
            this.lDestTitle = new System.Windows.Forms.Label();
            this.lDestination = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lMessage = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lInstruction = new System.Windows.Forms.Label();
            this.lFileNameTitle = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.progressBar1, 3);
            this.progressBar1.Location = new System.Drawing.Point(3, 64);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(408, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // lSourceTitle
            // 
            this.lSourceTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lSourceTitle.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.lSourceTitle, 2);
            this.lSourceTitle.Location = new System.Drawing.Point(3, 97);
            this.lSourceTitle.Margin = new System.Windows.Forms.Padding(3, 10, 0, 3);
            this.lSourceTitle.MinimumSize = new System.Drawing.Size(40, 0);
            this.lSourceTitle.Name = "lSourceTitle";
            this.lSourceTitle.Size = new System.Drawing.Size(40, 13);
            this.lSourceTitle.TabIndex = 1;
            this.lSourceTitle.Text = "De";
            this.lSourceTitle.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lSourcePath
            // 
            this.lSourcePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lSourcePath.Location = new System.Drawing.Point(43, 97);
            this.lSourcePath.Margin = new System.Windows.Forms.Padding(0, 10, 0, 3);
            this.lSourcePath.Name = "lSourcePath";
            this.lSourcePath.Size = new System.Drawing.Size(371, 13);
            this.lSourcePath.TabIndex = 2;
            this.lSourcePath.Text = "'<archive>'";
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(345, 167);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "Annuler";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // lFileName
            // 
            this.lFileName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lFileName.Location = new System.Drawing.Point(74, 5);
            this.lFileName.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lFileName.Name = "lFileName";
            this.lFileName.Size = new System.Drawing.Size(253, 13);
            this.lFileName.TabIndex = 4;
            this.lFileName.Text = "'<filename>'";
            // 
            // lDestTitle
            // 
            this.lDestTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lDestTitle.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.lDestTitle, 2);
            this.lDestTitle.Location = new System.Drawing.Point(3, 113);
            this.lDestTitle.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lDestTitle.MinimumSize = new System.Drawing.Size(40, 0);
            this.lDestTitle.Name = "lDestTitle";
            this.lDestTitle.Size = new System.Drawing.Size(40, 13);
            this.lDestTitle.TabIndex = 5;
            this.lDestTitle.Text = "vers";
            this.lDestTitle.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lDestination
            // 
            this.lDestination.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lDestination.Location = new System.Drawing.Point(43, 113);
            this.lDestination.Margin = new System.Windows.Forms.Padding(0);
            this.lDestination.Name = "lDestination";
            this.lDestination.Size = new System.Drawing.Size(371, 13);
            this.lDestination.TabIndex = 6;
            this.lDestination.Text = "'<destination>'";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Window;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lMessage, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lSourceTitle, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.lDestTitle, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.lDestination, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.lSourcePath, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.progressBar1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lInstruction, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(9, 13);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 20);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(413, 131);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // lMessage
            // 
            this.lMessage.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.lMessage, 3);
            this.lMessage.Location = new System.Drawing.Point(3, 48);
            this.lMessage.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.lMessage.Name = "lMessage";
            this.lMessage.Size = new System.Drawing.Size(212, 13);
            this.lMessage.TabIndex = 12;
            this.lMessage.Text = "Les fichiers sont en cours d'extraction ...";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.pictureBox1.Location = new System.Drawing.Point(3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 10;
            this.pictureBox1.TabStop = false;
            // 
            // lInstruction
            // 
            this.lInstruction.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lInstruction.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.lInstruction, 2);
            this.lInstruction.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lInstruction.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lInstruction.Location = new System.Drawing.Point(41, 9);
            this.lInstruction.Name = "lInstruction";
            this.lInstruction.Size = new System.Drawing.Size(75, 20);
            this.lInstruction.TabIndex = 11;
            this.lInstruction.Text = "Extraction";
            // 
            // lFileNameTitle
            // 
            this.lFileNameTitle.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lFileNameTitle.AutoSize = true;
            this.lFileNameTitle.Location = new System.Drawing.Point(0, 5);
            this.lFileNameTitle.Margin = new System.Windows.Forms.Padding(0);
            this.lFileNameTitle.Name = "lFileNameTitle";
            this.lFileNameTitle.Size = new System.Drawing.Size(74, 13);
            this.lFileNameTitle.TabIndex = 8;
            this.lFileNameTitle.Text = "Extraction de";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.lFileNameTitle, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.lFileName, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(9, 167);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(330, 23);
            this.tableLayoutPanel2.TabIndex = 9;
            // 
            // UnpackFileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(432, 202);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UnpackFileForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Extraction...";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
