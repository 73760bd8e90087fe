/*
 * Builds a modal choice dialog from a ChoiceDialog. The public constructor first runs the private
 * one, which creates the designer controls, switches to Segoe UI on newer Windows NT and localizes
 * the bottom buttons; it then replaces the placeholder button1 row with one ChoiceDlgButton per
 * item. Clicking an item button marks its ChoiceDialogItem checked, stores it as the dialog's
 * SelectedItem and closes with OK. Shared key handlers on the item buttons, the Cancel button and
 * the check box move focus between the item list and Cancel with Up and Down. BeginUpdate and
 * EndUpdate nest through a counter, so only the outermost pair suspends and resumes layout.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using SeldaZa.Utils;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// Représente la boîte de dialogue personnalisé.
	/// </summary>
	internal class ChoiceDlgForm : Form
	{
		/// <summary>
		/// La couleur des titres sur les boîtes de dialogue.
		/// </summary>
		private static readonly Color instructionColor = Color.FromArgb(0x00, 0x33, 0x99);

		/// <summary>
		/// Model the form is built from; it is null when the form has no items, and then only the
		/// placeholder button is shown.
		/// </summary>
		private readonly ChoiceDialog choiceDialog;
		/// <summary>
		/// Item buttons in row order, never empty: when there are no items it holds the placeholder
		/// button1. GetButton reads its first and last entries for arrow-key navigation.
		/// </summary>
		private readonly ChoiceDlgButton[] buttons;
		/// <summary>
		/// Nesting depth of BeginUpdate calls not yet matched by EndUpdate.
		/// </summary>
		private int updateCounter;
		private IContainer components = null;
		private Button btnCancel;
		private CheckBox checkBox1;
		private VistaDialogRenderer vistaDialogRenderer1;
		private TableLayoutPanel tableLayoutPanel1;
		private Label instructionText;
		private Label descriptionText;
		private Button ignoreBtn;
		private ChoiceDlgButton button1;

		public ChoiceDlgForm(ChoiceDialog choiceDialog) : this()
		{
			this.choiceDialog = choiceDialog;
			// With no model, button1 is the only choice; the private constructor already gave it a
			// ChoiceDialogItem Tag, so clicking it still works.
			if (choiceDialog == null)
			{
				buttons = new[] { button1 };
				return;
			}

			if (!string.IsNullOrEmpty(choiceDialog.Title))
				this.Text = choiceDialog.Title;

			SuspendLayout();
			tableLayoutPanel1.SuspendLayout();

			// A null Instruction keeps the designer text, an empty one hides the label, and any
			// other value replaces the text.
			if (choiceDialog.Instruction != null)
			{
				if (choiceDialog.Instruction == string.Empty)
				{
					instructionText.Visible = false;
				}
				else
				{
					instructionText.Text = choiceDialog.Instruction;
				}
			}

			// Description follows the same three-way rule as Instruction.
			if (choiceDialog.Description != null)
			{
				if (choiceDialog.Description == string.Empty)
				{
					descriptionText.Visible = false;
				}
				else
				{
					descriptionText.Text = choiceDialog.Description;
				}
			}

			if (choiceDialog.Items.Count > 0)
			{
				buttons = new ChoiceDlgButton[choiceDialog.Items.Count];

				// Row 2 holds the designer's placeholder, so its style and control are removed and
				// the items take rows 2, 3 and so on. For example, three items go to rows 2, 3 and
				// 4, under the instruction in row 0 and the description in row 1.
				tableLayoutPanel1.RowStyles.RemoveAt(2);
				tableLayoutPanel1.Controls.Remove(button1);

				int a = 0;
				foreach (ChoiceDialogItem item in choiceDialog.Items)
				{
					// Cleared so that, after the dialog closes, only the clicked item is checked.
					item.Checked = false;

					ChoiceDlgButton btn = new ChoiceDlgButton {
						AutoSize = true,
						Anchor = AnchorStyles.Left | AnchorStyles.Right,
						Text = item.Text,
						Description = item.Description,
						Tag = item
					};

					if (item.ObjectImage != null)
					{
						btn.Image = item.ObjectImage;
					}

					if (!string.IsNullOrWhiteSpace(item.Name))
					{
						btn.Name = item.Name;
					}

					if (!string.IsNullOrEmpty(item.ObjectName))
					{
						btn.ObjectName = item.ObjectName;
					}

					if (!string.IsNullOrEmpty(item.ObjectName))
					{
						btn.ObjectFilename = item.ObjectFormatedFilename;
					}

					if (!string.IsNullOrEmpty(item.ObjectDescription))
					{
						btn.ObjectDescription = item.ObjectDescription;
					}

					buttons[a] = btn;

					// The style is inserted at the same index as the control, so row styles stay
					// aligned with the buttons.
					tableLayoutPanel1.RowStyles.Insert(2 + a, new RowStyle());
					tableLayoutPanel1.Controls.Add(btn, 0, 2 + a);

					// These are the same handlers that InitializeComponent attaches to button1, so
					// generated buttons behave like the placeholder.
					btn.Click += buttons_Click;
					btn.PreviewKeyDown += buttons_PreviewKeyDown;
					btn.KeyDown += buttons_KeyDown;
					a++;
				}
			}
			else
			{
				buttons = new[] { button1 };
			}

			// Only true is copied, because the designer default is already unchecked; setting it
			// raises CheckedChanged, which writes the same value back.
			if (choiceDialog.MoreOptionChecked)
				checkBox1.Checked = choiceDialog.MoreOptionChecked;

			// The check box stays hidden unless the option is enabled and has text.
			if (choiceDialog.ShowMoreOption && choiceDialog.MoreOptionText != null)
			{
				checkBox1.Text = choiceDialog.MoreOptionText;
				checkBox1.Visible = true;
			}


			tableLayoutPanel1.ResumeLayout(true);
			ResumeLayout(true);
		}

		private readonly Localizations Localizations = new Localizations(new Dictionary<string, Dictionary<string, string>>
		{
			{ "fr-FR", new Dictionary<string, string>
			{
				{ "OK", "Ok" },
				{ "Ok", "Ok" },
				{ "Yes", "&Oui" },
				{ "No", "&Non" },
				{ "Cancel", "Annuler" },
				{ "Abort", "&Abandonner" },
				{ "Retry", "&Réessayer" },
				{ "Ignore", "&Ignorer" },
				{ "Show details", "&Détails" },
				{ "Copy message to Clipboard", "Copier le message dans le presse-papier" },
				{ "Capture entire dialog", "Capturer la fenêtre entière" },
				{ "Capture dialog", "Capturer la fenêtre" }
			} },
			{ "en-US", new Dictionary<string, string>
			{
				{ "OK", "OK" },
				{ "Ok", "OK" },
				{ "Yes", "&Yes" },
				{ "No", "&No" },
				{ "Cancel", "Cancel" },
				{ "Abort", "&Abort" },
				{ "Retry", "&Retry" },
				{ "Ignore", "&Ignore" },
				{ "Show details", "Show &details" },
				{ "Copy message to Clipboard", "Copy message to Clipboard" },
				{ "Capture entire dialog", "Capture entire dialog" },
				{ "Capture dialog", "Capture dialog" }
			} }
		});

		/// <summary>
		/// Initialise une nouvelle instance de la classe ChoiceDlgForm.
		/// </summary>
		private ChoiceDlgForm()
		{
			InitializeComponent();

			SuspendLayout();
			tableLayoutPanel1.SuspendLayout();

			instructionText.ForeColor = instructionColor;
			StartPosition = FormStartPosition.CenterParent;

			// On Windows NT with a major version above 5, the font becomes Segoe UI 0.75pt larger.
			// Scaling is set to None during the swap and then restored to Font.
			if (!DesignMode
				&& Environment.OSVersion.Platform == PlatformID.Win32NT
				&& Environment.OSVersion.Version.Major > 5
				&& !Font.Name.Contains("Segoe UI"))
			{
				AutoScaleMode = AutoScaleMode.None;
				Font = new Font("Segoe UI", Font.Size + 0.75f, Font.Style);
				AutoScaleMode = AutoScaleMode.Font;
			}

			// The instruction label is 3pt larger than the form font; OnFontChanged repeats this
			// whenever the font changes.
			instructionText.Font = new Font(Font.FontFamily, Font.Size + 3f, Font.Style);
			// Gives the placeholder a ChoiceDialogItem, because buttons_Click reads the item from
			// Tag.
			button1.Tag = new ChoiceDialogItem(button1.Description, button1.Text);
			tableLayoutPanel1.ResumeLayout(true);

			ignoreBtn.Text = Localizations.GetLocalization("Ignore");
			btnCancel.Text = Localizations.GetLocalization("Cancel");
			ResumeLayout(true);
		}

		/// <summary>
		/// A non-empty value made only of whitespace hides the label: "  " gives count 2, which
		/// equals Length, so the label is hidden, while "  a" stops at 2 &lt; 3 and stays visible.
		/// A null or empty value leaves visibility unchanged but is still assigned.
		/// </summary>
		public void SetInstruction(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				int count = 0;
				while (count < value.Length)
				{
					if (!char.IsWhiteSpace(value[count]))
					{
						break;
					}
					count++;
				}

				instructionText.Visible = count < value.Length;
			}

			instructionText.Text = value;
		}

		public void SetDescription(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				int count = 0;
				while (count < value.Length)
				{
					if (!char.IsWhiteSpace(value[count]))
					{
						break;
					}
					count++;
				}

				descriptionText.Visible = count < value.Length;
			}

			descriptionText.Text = value;
		}

		/// <summary>
		/// Chagement de la police dans la boîte de dialogue.
		/// </summary>
		/// <param name="e">EventArgs.</param>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			instructionText.Font = new Font(Font.FontFamily, Font.Size + 3f, Font.Style);
		}

		/// <summary>
		/// Manipule les touches Up et Down.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttons_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Marks as input keys exactly the arrow cases that buttons_KeyDown handles, so they
			// reach KeyDown instead of the form's default focus navigation. Up and Down between
			// middle items are not claimed and keep the default behaviour.
			if (e.KeyCode == Keys.Up)
			{
				if (sender == GetButton(0))
				{
					e.IsInputKey = true;
				}
				else if (sender == btnCancel || sender == checkBox1)
				{
					e.IsInputKey = true;
				}
			}
			else if (e.KeyCode == Keys.Down)
			{
				if (sender == GetButton(buttons.Length - 1))
				{
					e.IsInputKey = true;
				}
				else if (sender == btnCancel || sender == checkBox1)
				{
					e.IsInputKey = true;
				}
			}
			else if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
			{
				if (sender != btnCancel && sender != checkBox1)
				{
					e.IsInputKey = true;
				}
			}
		}

		/// <summary>
		/// Manipule les touches Up et Down.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttons_KeyDown(object sender, KeyEventArgs e)
		{
			// Up on the first item and Down on Cancel or the check box are swallowed, so focus
			// does not wrap. Down on the last item moves to Cancel, Up from Cancel or the check
			// box jumps to the last item, and Left or Right on an item is swallowed.
			if (e.KeyCode == Keys.Up)
			{
				if (sender == GetButton(0))
				{
					e.Handled = true;
					e.SuppressKeyPress = true;
				}
				else if (sender == btnCancel || sender == checkBox1)
				{
					e.Handled = true;
					GetButton(buttons.Length - 1).Select();
				}
			}
			else if (e.KeyCode == Keys.Down)
			{
				if (sender == GetButton(buttons.Length - 1))
				{
					e.Handled = true;
					btnCancel.Select();
				}
				else if (sender == btnCancel || sender == checkBox1)
				{
					e.Handled = true;
					e.SuppressKeyPress = true;
				}
			}
			else if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
			{
				if (sender != btnCancel && sender != checkBox1)
				{
					e.Handled = true;
					e.SuppressKeyPress = true;
				}
			}
		}

		/// <summary>
		/// Initialise DialogResult sur OK lorsqu'un bouton autre que buttonCancel est cliqué.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttons_Click(object sender, EventArgs e)
		{
			// Every clickable button, generated or placeholder, carries a ChoiceDialogItem in Tag.
			ChoiceDialogItem item = ((Control)sender).Tag as ChoiceDialogItem;
			item.Checked = true;
			if (choiceDialog != null)
				choiceDialog.SelectedItem = item;
			// The choice is reported through DialogResult OK; Cancel gets its result from
			// btnCancel.DialogResult.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Retourne le bouton à l'index spécifié.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		protected ChoiceDlgButton GetButton(int index)
		{
			// An index at or past the end gives null, which never equals a sender, so the
			// key-handler comparisons simply fail.
			if (buttons.Length == 0 || index >= buttons.Length)
				return null;

			return buttons[index];
		}

		/// <summary>
		/// Retourne la collection de boutons.
		/// </summary>
		/// <returns></returns>
		public ChoiceDlgButton[] GetButtons()
		{
			return buttons;
		}

		/// <summary>
		/// Incrémente le compteur pour empêcher les mises à jour de mise en forme.
		/// </summary>
		internal void BeginUpdate()
		{
			// Only the step from 0 to 1 suspends layout. For example, Begin, Begin, End, End
			// suspends on the first call and resumes on the last.
			updateCounter++;
			if (updateCounter == 1)
			{
				SuspendLayout();
				tableLayoutPanel1.SuspendLayout();
			}
		}

		/// <summary>
		/// Décrémente le compteur et autorise les mises à jour quand le compteur atteint 0.
		/// </summary>
		internal void EndUpdate()
		{
			// An EndUpdate without a matching BeginUpdate is ignored, so the counter never goes
			// below zero.
			if (updateCounter > 0)
			{
				updateCounter--;
				if (updateCounter == 0)
				{
					tableLayoutPanel1.ResumeLayout();
					ResumeLayout();
				}
			}
		}

		/// <summary>
		/// Reporte l'état de la case à cocher Plus ... dans la boîte de dialogue.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			// Keeps the model's option flag in step with the check box.
			choiceDialog.MoreOptionChecked = checkBox1.Checked;
		}

		/// <summary>
		/// Libère les ressources utilisées par la boîte de dialogue.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// components owns the renderer created in InitializeComponent.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Places the instruction, description and placeholder in table rows 0 to 2, and Cancel,
		/// the hidden Ignore button and the hidden check box along the bottom. AcceptButton and
		/// CancelButton are both btnCancel, so Enter and Escape default to cancelling.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			btnCancel = new Button();
			checkBox1 = new CheckBox();
			instructionText = new Label();
			descriptionText = new Label();
			tableLayoutPanel1 = new TableLayoutPanel();
			button1 = new ChoiceDlgButton();
			vistaDialogRenderer1 = new VistaDialogRenderer(components);
			ignoreBtn = new Button();
			tableLayoutPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// btnCancel
			// 
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.BackColor = SystemColors.Control;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(355, 158);
			btnCancel.Margin = new Padding(2);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 25);
			btnCancel.TabIndex = 0;
			btnCancel.Text = "Annuler";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.KeyDown += buttons_KeyDown;
			btnCancel.PreviewKeyDown += buttons_PreviewKeyDown;
			// 
			// checkBox1
			// 
			checkBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			checkBox1.AutoSize = true;
			checkBox1.BackColor = SystemColors.Control;
			checkBox1.Location = new Point(23, 158);
			checkBox1.Margin = new Padding(3, 2, 2, 2);
			checkBox1.Name = "checkBox1";
			checkBox1.Size = new Size(58, 17);
			checkBox1.TabIndex = 2;
			checkBox1.Text = "Plus ...";
			checkBox1.UseVisualStyleBackColor = false;
			checkBox1.Visible = false;
			checkBox1.CheckedChanged += checkBox1_CheckedChanged;
			checkBox1.KeyDown += buttons_KeyDown;
			checkBox1.PreviewKeyDown += buttons_PreviewKeyDown;
			// 
			// instructionText
			// 
			instructionText.AutoSize = true;
			instructionText.ForeColor = SystemColors.HotTrack;
			instructionText.Location = new Point(0, 3);
			instructionText.Margin = new Padding(0, 3, 0, 0);
			instructionText.Name = "instructionText";
			instructionText.Size = new Size(121, 13);
			instructionText.TabIndex = 0;
			instructionText.Text = "Sélectionnez une action";
			// 
			// descriptionText
			// 
			descriptionText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			descriptionText.AutoSize = true;
			descriptionText.Location = new Point(0, 18);
			descriptionText.Margin = new Padding(0, 2, 0, 2);
			descriptionText.Name = "descriptionText";
			descriptionText.Size = new Size(410, 26);
			descriptionText.TabIndex = 1;
			descriptionText.Text = "Cliquez sur l'action que vous souhaitez effectuer ou cliquez sur le bouton « Annuler » pour fermer cette fenêtre sans sélectionner d'option.";
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.ColumnCount = 1;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.Controls.Add(instructionText, 0, 0);
			tableLayoutPanel1.Controls.Add(descriptionText, 0, 1);
			tableLayoutPanel1.Controls.Add(button1, 0, 2);
			tableLayoutPanel1.Location = new Point(20, 8);
			tableLayoutPanel1.Margin = new Padding(0, 0, 0, 44);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 4;
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			tableLayoutPanel1.Size = new Size(410, 131);
			tableLayoutPanel1.TabIndex = 1;
			// 
			// button1
			// 
			button1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			button1.AutoSize = true;
			button1.Description = "Aucune action ne sera effectuée.";
			button1.Image = null;
			button1.Location = new Point(3, 49);
			button1.Name = "button1";
			button1.Size = new Size(404, 53);
			button1.TabIndex = 3;
			button1.Text = "Ne rien faire";
			button1.UseVisualStyleBackColor = true;
			button1.Click += buttons_Click;
			button1.KeyDown += buttons_KeyDown;
			button1.PreviewKeyDown += buttons_PreviewKeyDown;
			// 
			// vistaDialogRenderer1
			// 
			vistaDialogRenderer1.ButtonsPanelHeight = 41;
			vistaDialogRenderer1.ContainerControl = this;
			// 
			// ignoreBtn
			// 
			ignoreBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			ignoreBtn.BackColor = SystemColors.Control;
			ignoreBtn.DialogResult = DialogResult.Cancel;
			ignoreBtn.Enabled = false;
			ignoreBtn.Location = new Point(276, 158);
			ignoreBtn.Margin = new Padding(2);
			ignoreBtn.Name = "ignoreBtn";
			ignoreBtn.Size = new Size(75, 25);
			ignoreBtn.TabIndex = 3;
			ignoreBtn.Text = "Ignorer";
			ignoreBtn.UseVisualStyleBackColor = true;
			ignoreBtn.Visible = false;
			// 
			// ChoiceDlgForm
			// 
			AcceptButton = btnCancel;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			CancelButton = btnCancel;
			ClientSize = new Size(450, 191);
			Controls.Add(ignoreBtn);
			Controls.Add(checkBox1);
			Controls.Add(btnCancel);
			Controls.Add(tableLayoutPanel1);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Margin = new Padding(2);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ChoiceDlgForm";
			Padding = new Padding(20, 8, 20, 8);
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Sélectionnez une action";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
