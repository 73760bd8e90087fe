using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using SeldaZa.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public class ReportProgressForm : Form
    {
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel footerLayout;
        private PictureBox footerIcon;
        private Label footerLabel;
        private PictureBox instructionIcon;
        private Label messageLabel;
        private TableLayoutPanel buttonLayout;
        private LinkLabelv3 expandedLabel;
        private Button btnCancel;
        private TableLayoutPanel pageLayout;
        private Label instructionLabel;
        private ProgressBar progressBar1;
        private ProgressBar progressBar2;
        private Timer marqueeTimer;
        private VistaDialogRenderer renderer = new VistaDialogRenderer();
        private ExpandButton expandButton1;

        public ReportProgressForm()
        {
            InitializeComponent();

            if (!instructionIcon.Visible)
            {
                pageLayout.ColumnStyles[0].Width = 0;
            }
            else
            {
                pageLayout.ColumnStyles[0].Width = instructionIcon.Width + instructionIcon.Padding.Horizontal;
            }

            StyleHelper.SetSelectable(false, pageLayout);
            StyleHelper.EnableDoubleBuffering(pageLayout);
        }

        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowCancel
        {
            get
            {
                return this.btnCancel.Enabled;
            }
            set
            {
                if (this.btnCancel.Enabled != value)
                {
                    this.btnCancel.Enabled = value;
                }
            }
        }

        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AllowToggleFooter
        {
            get
            {
                return this.expandButton1.Visible;
            }
            set
            {
                if (this.expandButton1.Visible != value)
                {
                    this.expandButton1.Visible = value;
                }
            }
        }

        [DefaultValue("{$expanded}")]
        public string ExpandedMessage
        {
            get
            {
                return this.expandedLabel.Text;
            }
            set
            {
                if (this.expandedLabel.Text != value)
                {
                    this.expandedLabel.Text = value;
                    this.expandedLabel.Visible = !string.IsNullOrEmpty(value);
                }
            }
        }

        [DefaultValue("{$footer}")]
        public string FooterMessage
        {
            get
            {
                return this.footerLabel.Text;
            }
            set
            {
                if (this.footerLabel.Text != value)
                {
                    this.footerLabel.Text = value;
                }
            }
        }

        [DefaultValue("Travail en cours")]
        public string Instruction
        {
            get
            {
                return this.instructionLabel.Text;
            }
            set
            {
                if (this.instructionLabel.Text != value)
                {
                    this.instructionLabel.Text = value;
                }
            }
        }

        [DefaultValue("{$content}")]
        public string Message
        {
            get
            {
                return this.messageLabel.Text;
            }
            set
            {
                if (this.messageLabel.Text != value)
                {
                    this.messageLabel.Text = value;
                }
            }
        }

        [DefaultValue(100)]
        [Category("Behavior")]
        public int ProgressMaximum
        {
            get
            {
                return this.progressBar1.Maximum;
            }
            set
            {
                if (this.progressBar1.Maximum != value)
                {
                    this.progressBar1.Maximum = value;
                }
            }
        }

        [DefaultValue(0)]
        [Category("Behavior")]
        public int ProgressMinimum
        {
            get
            {
                return this.progressBar1.Minimum;
            }
            set
            {
                if (this.progressBar1.Minimum != value)
                {
                    this.progressBar1.Minimum = value;
                }
            }
        }

        [DefaultValue(0)]
        [Category("Behavior")]
        public int ProgressValue
        {
            get
            {
                return this.progressBar1.Value;
            }
            set
            {
                if (this.progressBar1.Value != value)
                {
                    this.progressBar1.Value = value;
                }
            }
        }

        [DefaultValue(false)]
        [Category("Behavior")]
        public bool ShowFooter
        {
            get
            {
                return this.footerLayout.Visible;
            }
            set
            {
                if (this.footerLayout.Visible != value)
                {
                    this.footerLayout.Visible = value;
                }

                if (this.expandButton1.Checked != value)
                {
                    this.expandButton1.Checked = value;
                }
            }
        }

        [DefaultValue(true)]
        [Category("Behavior")]
        public bool ShowMarquee
        {
            get
            {

                return this.progressBar2.Visible;
            }
            set
            {
                if (this.progressBar2.Visible != value)
                {
                    this.progressBar2.Visible = value;

                    if (!value)
                    {
                        this.marqueeTimer.Stop();
                    }
                }
            }
        }

        public event EventHandler CancelReportClick;

        private void OnCancelReportClick()
        {
            if (CancelReportClick != null)
            {
                CancelReportClick(this, EventArgs.Empty);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.instructionLabel.Font = new Font(this.instructionLabel.Font.FontFamily, 11);

            FormCaptureToBitmapHelper.GenerateContext(this, this.pageLayout, new EventHandler(miCopyToClipboard_Click));

            #region SIZEGRIP REGION

            if (this.SizeGripStyle != SizeGripStyle.Hide)
            {
                if ((this.Modal && this.SizeGripStyle == SizeGripStyle.Auto) || this.SizeGripStyle == SizeGripStyle.Show)
                {
                    if ((this.FormBorderStyle == FormBorderStyle.Sizable || this.FormBorderStyle == FormBorderStyle.SizableToolWindow))
                    {
                        ExcludeSizeGripRegion();
                        this.pageLayout.Resize += new EventHandler(pageLayout_Resize);
                    }
                }

            }

            #endregion
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            if (this.ShowMarquee)
            {
                this.marqueeTimer.Start();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            OnCancelReportClick();
        }

        private void expandButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (this.footerLabel.Visible != this.expandButton1.Checked)
            {
                this.footerLayout.Visible = this.expandButton1.Checked;
            }
        }

        private void instructionIcon_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.instructionIcon.Visible)
            {
                pageLayout.ColumnStyles[0].Width = 0;
            }
            else
            {
                pageLayout.ColumnStyles[0].Width = instructionIcon.Width + instructionIcon.Padding.Horizontal;
            }
        }

        private void marqueeTimer_Tick(object sender, EventArgs e)
        {
            if (progressBar2.Value == progressBar2.Maximum)
            {
                progressBar2.Value = 0;
                return;
            }

            progressBar2.PerformStep();
        }

        private void miCopyToClipboard_Click(object sender, EventArgs e)
        {
            var clipText = new System.Text.StringBuilder();

            clipText.AppendFormat("Titre : {0}\r\n", this.Text);

            clipText.AppendFormat("Texte :\r\n{0}{1}{2}{3}\r\n",
                !string.IsNullOrEmpty(this.instructionLabel.Text) ? "    " + this.instructionLabel.Text.Replace("\n", "\r\n    ") + "\r\n\r\n" : string.Empty,
                !string.IsNullOrEmpty(this.messageLabel.Text) ? "    " + this.messageLabel.Text.Replace("\n", "\r\n    ") + "\r\n\r\n" : string.Empty,
                !string.IsNullOrEmpty(this.expandedLabel.Text) ? "    " + this.expandedLabel.Text.Replace("\n", "\r\n    ") : string.Empty,
                !string.IsNullOrEmpty(this.footerLabel.Text) ? "    " + this.footerLabel.Text.Replace("\n", "\r\n    ") : string.Empty);

            Clipboard.SetText(clipText.ToString());
        }

        private void pageLayout_Paint(object sender, PaintEventArgs e)
        {
            if (buttonLayout.Visible)
            {
                renderer.DrawBackground(e.Graphics, pageLayout.ClientRectangle, (pageLayout.ClientSize.Height - buttonLayout.Top) + 6);
            }

            if (footerLayout.Visible)
            {
                renderer.DrawFooterBackground(e.Graphics, Point.Add(footerLayout.Location, new Size(-footerLayout.Location.X, -9))
                                                        , Point.Add(footerLayout.Location, new Size(pageLayout.ClientSize.Width, -9)));
            }
        }

        private void pageLayout_Resize(object sender, EventArgs e)
        {
            ExcludeSizeGripRegion();
        }

        #region SIZEGRIP REGION

        private void ExcludeSizeGripRegion()
        {
            Rectangle rect = new Rectangle(Point.Subtract(new Point(ClientSize), new Size(0x0F, 0x0F)), new Size(0x0F, 0x0F));

            Region region = new Region(ClientRectangle);
            region.Exclude(rect);

            pageLayout.Region = region;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pageLayout = new System.Windows.Forms.TableLayoutPanel();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.footerLayout = new System.Windows.Forms.TableLayoutPanel();
            this.footerIcon = new System.Windows.Forms.PictureBox();
            this.footerLabel = new System.Windows.Forms.Label();
            this.instructionIcon = new System.Windows.Forms.PictureBox();
            this.instructionLabel = new System.Windows.Forms.Label();
            this.messageLabel = new System.Windows.Forms.Label();
            this.buttonLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.expandButton1 = new SeldaZa.Windows.Forms.ExpandButton();
            this.expandedLabel = new System.Windows.Forms.LinkLabelv3();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.marqueeTimer = new System.Windows.Forms.Timer(this.components);
            this.pageLayout.SuspendLayout();
            this.footerLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.footerIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.instructionIcon)).BeginInit();
            this.buttonLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pageLayout
            // 
            this.pageLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.pageLayout.AutoSize = true;
            this.pageLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pageLayout.BackColor = System.Drawing.SystemColors.Window;
            this.pageLayout.ColumnCount = 2;
            this.pageLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.pageLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pageLayout.Controls.Add(this.progressBar2, 1, 4);
            this.pageLayout.Controls.Add(this.footerLayout, 0, 6);
            this.pageLayout.Controls.Add(this.instructionIcon, 0, 0);
            this.pageLayout.Controls.Add(this.instructionLabel, 1, 0);
            this.pageLayout.Controls.Add(this.messageLabel, 1, 1);
            this.pageLayout.Controls.Add(this.buttonLayout, 0, 5);
            this.pageLayout.Controls.Add(this.expandedLabel, 1, 2);
            this.pageLayout.Controls.Add(this.progressBar1, 1, 3);
            this.pageLayout.Location = new System.Drawing.Point(0, 0);
            this.pageLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pageLayout.Name = "pageLayout";
            this.pageLayout.Padding = new System.Windows.Forms.Padding(10);
            this.pageLayout.RowCount = 7;
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pageLayout.Size = new System.Drawing.Size(418, 232);
            this.pageLayout.TabIndex = 7;
            this.pageLayout.Paint += new System.Windows.Forms.PaintEventHandler(this.pageLayout_Paint);
            // 
            // progressBar2
            // 
            this.progressBar2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar2.Location = new System.Drawing.Point(48, 131);
            this.progressBar2.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(357, 20);
            this.progressBar2.TabIndex = 11;
            // 
            // footerLayout
            // 
            this.footerLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.footerLayout.AutoSize = true;
            this.footerLayout.BackColor = System.Drawing.SystemColors.Control;
            this.footerLayout.ColumnCount = 2;
            this.pageLayout.SetColumnSpan(this.footerLayout, 2);
            this.footerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.footerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.footerLayout.Controls.Add(this.footerIcon, 0, 0);
            this.footerLayout.Controls.Add(this.footerLabel, 1, 0);
            this.footerLayout.Location = new System.Drawing.Point(10, 206);
            this.footerLayout.Margin = new System.Windows.Forms.Padding(0, 16, 0, 0);
            this.footerLayout.Name = "footerLayout";
            this.footerLayout.RowCount = 1;
            this.footerLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.footerLayout.Size = new System.Drawing.Size(398, 16);
            this.footerLayout.TabIndex = 9;
            this.footerLayout.Visible = false;
            // 
            // footerIcon
            // 
            this.footerIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.footerIcon.Location = new System.Drawing.Point(0, 0);
            this.footerIcon.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.footerIcon.Name = "footerIcon";
            this.footerIcon.Size = new System.Drawing.Size(16, 16);
            this.footerIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.footerIcon.TabIndex = 4;
            this.footerIcon.TabStop = false;
            // 
            // footerLabel
            // 
            this.footerLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.footerLabel.AutoSize = true;
            this.footerLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.footerLabel.Location = new System.Drawing.Point(22, 1);
            this.footerLabel.Name = "footerLabel";
            this.footerLabel.Size = new System.Drawing.Size(48, 13);
            this.footerLabel.TabIndex = 5;
            this.footerLabel.Text = "{$footer}";
            // 
            // instructionIcon
            // 
            this.instructionIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.instructionIcon.Location = new System.Drawing.Point(10, 10);
            this.instructionIcon.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.instructionIcon.Name = "instructionIcon";
            this.instructionIcon.Size = new System.Drawing.Size(32, 32);
            this.instructionIcon.TabIndex = 4;
            this.instructionIcon.TabStop = false;
            this.instructionIcon.Visible = false;
            this.instructionIcon.VisibleChanged += new System.EventHandler(this.instructionIcon_VisibleChanged);
            // 
            // instructionLabel
            // 
            this.instructionLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.instructionLabel.AutoSize = true;
            this.instructionLabel.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.instructionLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.instructionLabel.Location = new System.Drawing.Point(48, 19);
            this.instructionLabel.Name = "instructionLabel";
            this.instructionLabel.Size = new System.Drawing.Size(83, 13);
            this.instructionLabel.TabIndex = 5;
            this.instructionLabel.Text = "Travail en cours";
            // 
            // messageLabel
            // 
            this.messageLabel.AutoSize = true;
            this.messageLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.messageLabel.Location = new System.Drawing.Point(48, 52);
            this.messageLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(57, 13);
            this.messageLabel.TabIndex = 6;
            this.messageLabel.Text = "{$content}";
            // 
            // buttonLayout
            // 
            this.buttonLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonLayout.AutoSize = true;
            this.buttonLayout.BackColor = System.Drawing.SystemColors.Control;
            this.buttonLayout.ColumnCount = 3;
            this.pageLayout.SetColumnSpan(this.buttonLayout, 2);
            this.buttonLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.buttonLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonLayout.Controls.Add(this.btnCancel, 2, 0);
            this.buttonLayout.Controls.Add(this.expandButton1, 0, 0);
            this.buttonLayout.Location = new System.Drawing.Point(10, 167);
            this.buttonLayout.Margin = new System.Windows.Forms.Padding(0, 13, 0, 0);
            this.buttonLayout.Name = "buttonLayout";
            this.buttonLayout.RowCount = 1;
            this.buttonLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.buttonLayout.Size = new System.Drawing.Size(398, 23);
            this.buttonLayout.TabIndex = 7;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnCancel.Location = new System.Drawing.Point(323, 0);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Annuler";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // expandButton1
            // 
            this.expandButton1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.expandButton1.AutoSize = true;
            this.expandButton1.Location = new System.Drawing.Point(0, 3);
            this.expandButton1.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.expandButton1.Name = "expandButton1";
            this.expandButton1.Size = new System.Drawing.Size(65, 20);
            this.expandButton1.TabIndex = 2;
            this.expandButton1.Text = "Détails";
            this.expandButton1.UseVisualStyleBackColor = true;
            this.expandButton1.CheckedChanged += new System.EventHandler(this.expandButton1_CheckedChanged);
            // 
            // expandedLabel
            // 
            this.expandedLabel.AutoSize = true;
            this.expandedLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.expandedLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.expandedLabel.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.expandedLabel.Location = new System.Drawing.Point(48, 75);
            this.expandedLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.expandedLabel.Name = "expandedLabel";
            this.expandedLabel.Size = new System.Drawing.Size(68, 13);
            this.expandedLabel.TabIndex = 0;
            this.expandedLabel.Text = "{$expanded}";
            this.expandedLabel.Visible = false;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(48, 98);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(357, 20);
            this.progressBar1.TabIndex = 10;
            // 
            // marqueeTimer
            // 
            this.marqueeTimer.Tick += new System.EventHandler(this.marqueeTimer_Tick);
            // 
            // ReportProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(418, 232);
            this.ControlBox = false;
            this.Controls.Add(this.pageLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportProgressForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Veuillez patienter";
            this.pageLayout.ResumeLayout(false);
            this.pageLayout.PerformLayout();
            this.footerLayout.ResumeLayout(false);
            this.footerLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.footerIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.instructionIcon)).EndInit();
            this.buttonLayout.ResumeLayout(false);
            this.buttonLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
