/*
 * Backs ProgressDialog with the actual window: it pushes the wrapper's text, range and value onto
 * two labels, a progress bar and one button, and reports a button click back to the owning
 * ProgressDialog through HasUserCancelled. Each progress setter calls ChangeButtonText, so the
 * button switches between btnCancelText with DialogResult.Cancel and btnCloseText with
 * DialogResult.OK as the bar reaches its maximum. BeginUpdate and EndUpdate suspend and resume
 * layout around batches of changes, using a counter. The instruction row is painted with a cached
 * gradient brush that is freed in Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace SeldaZa.Windows.Forms
{
	internal partial class ProgressDialogForm : Form
	{
		#region Constructors

		public ProgressDialogForm(ProgressDialog owner)
		{
			// The owner is kept so button1_Click can set its HasUserCancelled.
			progressDialog = owner;
			InitializeComponent();

			// Replaces any designer icon with the icon of the running executable; ProgressDialog
			// sets its own Icon afterwards when one was given.
			this.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
		}

		#endregion

		#region DataMembers

		public static string DefaultInstruction
		{
			get { return "${titre}"; }
		}

		public static string DefaultContentText
		{
			get { return "Cette opération peut prendre quelques minutes. Votre écran est susceptible de scintiller au cours de l'évaluation."; }
		}

		private const string btnCancelText = "Annuler";
		private const string btnCloseText = "Fermer";
		private static Color[] colors = new Color[] { Color.FromArgb(255, 220, 229, 244), Color.FromArgb(255, 177, 169, 234), Color.FromArgb(255, 29, 54, 106) };

		private int beginUpdateCounter = 0;
		private Brush brInstruction = null;
		private Rectangle brInstructionBounds = Rectangle.Empty;
		private ProgressDialog progressDialog = null;
		private string cancelMsg = null;

		#endregion

		#region Properties

		public string Instruction
		{
			get { return instructionLabel.Text; }

			set
			{
				// Null or empty input falls back to DefaultInstruction instead of clearing the
				// label.
				if (String.IsNullOrEmpty(value))
					instructionLabel.Text = DefaultInstruction;
				else
					instructionLabel.Text = value;
			}
		}

		public string ContentText
		{
			get { return textLabel.Text; }

			set
			{
				if (String.IsNullOrEmpty(value))
					textLabel.Text = DefaultContentText;
				else
					textLabel.Text = value;
			}
		}

		public string CancelMessage
		{
			get { return cancelMsg; }

			set { cancelMsg = value; }
		}

		[System.ComponentModel.DefaultValue(true)]
		public bool CancelEnabled
		{
			get { return button1.Enabled; }

			set { button1.Enabled = value; }
		}

		[System.ComponentModel.DefaultValue(100)]
		public int ProgressMaximum
		{
			get { return progressBar1.Maximum; }

			set
			{
				if (value != progressBar1.Maximum)
				{
					progressBar1.Maximum = value;
					ChangeButtonText();
				}
			}
		}

		[System.ComponentModel.DefaultValue(0)]
		public int ProgressMinimum
		{
			get { return progressBar1.Minimum; }

			set
			{
				if (value != progressBar1.Minimum)
				{
					progressBar1.Minimum = value;
					ChangeButtonText();
				}
			}
		}

		[System.ComponentModel.DefaultValue(0)]
		public int ProgressValue
		{
			get { return progressBar1.Value; }

			set
			{
				// Clamps only from above: with Maximum 100, setting 150 stores 100; values below
				// Minimum go to the ProgressBar unchanged.
				int v = Math.Min(progressBar1.Maximum, value);

				if (v != progressBar1.Value)
				{
					progressBar1.Value = v;
					ChangeButtonText();
				}
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool UseMarqueeStyle
		{
			get { return progressBar1.Style == ProgressBarStyle.Marquee; }

			set
			{
				if (value)
					progressBar1.Style = ProgressBarStyle.Marquee;
				else
					progressBar1.Style = ProgressBarStyle.Blocks;
			}
		}

		#endregion

		#region Event members

		private void ChangeButtonText()
		{
			// With range 0..100 and value 100 the button becomes btnCloseText with an OK result;
			// the DialogResult check skips rewriting the text on every update.
			if (progressBar1.Value >= progressBar1.Maximum)
			{
				if (button1.DialogResult != System.Windows.Forms.DialogResult.OK)
				{
					button1.DialogResult = System.Windows.Forms.DialogResult.OK;
					button1.Text = btnCloseText;
				}
			}
			else if (button1.DialogResult != System.Windows.Forms.DialogResult.Cancel)
			{
				button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				button1.Text = btnCancelText;
			}
		}

		private void tableLayoutPanel1_Paint(object sender, PaintEventArgs e)
		{
			// Despite the names, top is the panel width and left the height of row 0 (44 in the
			// designer); together they size the band behind the instruction label.
			int top = tableLayoutPanel1.Width;
			int left = System.Convert.ToInt32(tableLayoutPanel1.RowStyles[0].Height);

			// The brush is rebuilt only when that size changes, disposing the old one first.
			if (brInstruction == null || brInstructionBounds.Width != top || brInstructionBounds.Height != left)
			{
				if (brInstruction != null) brInstruction.Dispose();

				brInstructionBounds = new Rectangle(0, 0, top, left);

				LinearGradientBrush b = new LinearGradientBrush(brInstructionBounds, colors[0], colors[2], LinearGradientMode.Horizontal);

				ColorBlend blend = new ColorBlend(3);
				blend.Colors = colors;
				// The three colors are placed at the left edge, the middle and the right edge.
				blend.Positions = new float[] { 0.0f, 0.5f, 1.0f };

				b.InterpolationColors = blend;

				brInstruction = b;
			}

			e.Graphics.FillRectangle(brInstruction, brInstructionBounds);
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// The cancel message replaces the content text only while progress is incomplete and
			// the message has non-blank text.
			if (!string.IsNullOrWhiteSpace(cancelMsg) && ProgressValue < ProgressMaximum)
				textLabel.Text = cancelMsg ?? "";
			// Runs even when the bar is full and the button reads as Close, so UserCancelled is
			// still raised.
			progressDialog.HasUserCancelled = true;
		}

		#endregion

		#region Methods

		public void BeginUpdate()
		{
			beginUpdateCounter++;

			// Only the outermost BeginUpdate suspends layout.
			if (beginUpdateCounter == 1)
			{
				SuspendLayout();
				tableLayoutPanel1.SuspendLayout();
			}
		}

		public void EndUpdate()
		{
			// An EndUpdate with the counter at zero does nothing.
			if (beginUpdateCounter > 0)
			{
				beginUpdateCounter--;

				tableLayoutPanel1.ResumeLayout();
				ResumeLayout();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && brInstruction != null)
			{
				brInstruction.Dispose();
				brInstruction = null;
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
