namespace ImageViewer.Dialogs
{
    partial class ImageViewerForm
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">True si les ressources managées doivent être supprimées ; sinon, false.</param>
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
            this.pictureViewer1 = new SeldaZa.Windows.Forms.PictureViewer();
            this.SuspendLayout();
            // 
            // pictureViewer1
            // 
            this.pictureViewer1.BackColor = System.Drawing.Color.Gray;
            this.pictureViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureViewer1.Location = new System.Drawing.Point(0, 0);
            this.pictureViewer1.Name = "pictureViewer1";
            this.pictureViewer1.Size = new System.Drawing.Size(584, 461);
            this.pictureViewer1.SizeModeOption = SeldaZa.Windows.Forms.PictureViewerSizeModeOption.IsFit;
            // 
            // ImageViewerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gray;
            this.ClientSize = new System.Drawing.Size(584, 461);
            this.Controls.Add(this.pictureViewer1);
            this.MinimumSize = new System.Drawing.Size(500, 500);
            this.Name = "ImageViewerForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Image";
            this.ResumeLayout(false);

        }

        #endregion

        private SeldaZa.Windows.Forms.PictureViewer pictureViewer1;
    }
}
