using System;
using System.Windows.Forms;
using System.Drawing;

namespace SeldaZa.Windows.Forms
{
	partial class ProgressDialogForm
	{
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Code généré par le Concepteur Windows Form

		VistaDialogRenderer vistaDialogRenderer1;
		private TableLayoutPanel tableLayoutPanel1;
		private Label instructionLabel;
		private ProgressBar progressBar1;
		private Button button1;
		private Label textLabel;

		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			progressBar1 = new ProgressBar();
			button1 = new Button();
			tableLayoutPanel1 = new TableLayoutPanel();
			instructionLabel = new Label();
			textLabel = new Label();
			vistaDialogRenderer1 = new VistaDialogRenderer(components);
			tableLayoutPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// progressBar1
			// 
			progressBar1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			progressBar1.Location = new System.Drawing.Point(20, 94);
			progressBar1.Margin = new Padding(20, 5, 20, 5);
			progressBar1.Name = "progressBar1";
			progressBar1.Size = new System.Drawing.Size(362, 18);
			progressBar1.TabIndex = 2;
			// 
			// button1
			// 
			button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			button1.BackColor = SystemColors.Control;
			button1.DialogResult = DialogResult.Cancel;
			button1.Location = new System.Drawing.Point(307, 140);
			button1.Margin = new Padding(3, 0, 3, 0);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 1;
			button1.Text = btnCancelText; // Annuler
			button1.UseCompatibleTextRendering = true;
			button1.UseVisualStyleBackColor = false;
			button1.Click += new EventHandler(button1_Click);
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
									| AnchorStyles.Left)
									| AnchorStyles.Right)));
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel1.ColumnCount = 1;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.Controls.Add(instructionLabel, 0, 0);
			tableLayoutPanel1.Controls.Add(progressBar1, 0, 2);
			tableLayoutPanel1.Controls.Add(textLabel, 0, 1);
			tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel1.Margin = new Padding(0, 0, 0, 32);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 3;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 44F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.Size = new System.Drawing.Size(402, 117);
			tableLayoutPanel1.TabIndex = 0;
			tableLayoutPanel1.Paint += new PaintEventHandler(tableLayoutPanel1_Paint);
			// 
			// instructionLabel
			// 
			instructionLabel.Anchor = ((AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right));
			instructionLabel.AutoEllipsis = true;
			instructionLabel.AutoSize = true;
			instructionLabel.BackColor = Color.Transparent;
			instructionLabel.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			instructionLabel.Location = new System.Drawing.Point(20, 8);
			instructionLabel.Margin = new Padding(20, 0, 20, 0);
			instructionLabel.Name = "instructionLabel";
			instructionLabel.Size = new System.Drawing.Size(362, 27);
			instructionLabel.TabIndex = 0;
			instructionLabel.Text = DefaultInstruction;
			instructionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			instructionLabel.UseCompatibleTextRendering = true;
			// 
			// textLabel
			// 
			textLabel.AutoSize = true;
			textLabel.Location = new System.Drawing.Point(20, 49);
			textLabel.Margin = new Padding(20, 5, 20, 3);
			textLabel.Name = "textLabel";
			textLabel.Size = new System.Drawing.Size(356, 37);
			textLabel.TabIndex = 1;
			textLabel.Text = DefaultContentText;
			textLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			textLabel.UseCompatibleTextRendering = true;
			// 
			// vistaDialogRenderer1
			// 
			vistaDialogRenderer1.ButtonsPanelHeight = 43;
			vistaDialogRenderer1.ContainerControl = this;
			// 
			// ProgressDialogForm
			// 
			AcceptButton = button1;
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			CancelButton = button1;
			ClientSize = new System.Drawing.Size(402, 172);
			Controls.Add(tableLayoutPanel1);
			Controls.Add(button1);
			Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ProgressDialogForm";
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Hide;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Indice de performance Windows";
			TopMost = true;
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();

		}

		#endregion
	}
}
