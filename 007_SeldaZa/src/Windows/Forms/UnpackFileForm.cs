/*
 * Shows progress while archive files are extracted. It displays the source archive, the
 * destination folder, the current file name and a progress bar. The constructor fills these
 * through properties that update the labels only when a value changes. Paths are quoted and
 * shortened to fit their labels. When Progress reaches Maximum, the button turns from cancel to
 * close. The close box is disabled while the form is in use.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SeldaZa.IO;
namespace SeldaZa.Windows.Forms
{
    public partial class UnpackFileForm : Form
    {
        private string mCurrentFileName;
        private string mDestFolder;
        /// <summary>
        /// Starts true, matching DefaultValue, but every constructor sets it false.
        /// </summary>
        private bool mCloseBox = true;
        private string mSourcePath;

        /// <summary>
        /// Paints the form background in OnPaint.
        /// </summary>
        VistaDialogRenderer vistarenderer = new VistaDialogRenderer();

        /// <summary>
        /// Initializes a new instance of the <see cref="UnpackFileForm"/> class.
        /// </summary>
        public UnpackFileForm(string caption, string source, string dest, int filecount) : base()
        {
            // Must come first, because the property setters below write into the labels and
            // progress bar it creates.
            InitializeComponent();

            // A null caption keeps the designer text and window title.
            if (caption != null) Instruction = caption;

            SourcePath = source;
            DestFolder = dest;
            CurrentFileName = "...";
            Maximum = filecount;
            CloseBox = false;
            // On Windows the image comes from DirectoryInfoExtensions.GetDefaultIcon(true)
            // converted to a bitmap; elsewhere the bundled 32x32 folder image is used.
            pictureBox1.Image = SeldaZaEnvironment.OSVersion.IsRunningOnWindows ? (Image)DirectoryInfoExtensions.GetDefaultIcon(true).ToBitmap() : SeldaZa.Properties.Resources.Folder_32x32;
        }

        /// <summary>
        /// Used when no caption is given.
        /// </summary>
        public UnpackFileForm(string source, string dest, int filecount) : this(null, source, dest, filecount) { }

        /// <summary>
        /// Fills the labels with "..." and sets the maximum to 0, so no progress value above 0 is
        /// accepted until Maximum is set.
        /// </summary>
        public UnpackFileForm() : this(null, "...", "...", 0)
        { }
        #region Properties

        [Browsable(true)]
        [DefaultValue(true)]
        public bool CloseBox
        {
            get
            {
                return mCloseBox;
            }
            set
            {
                mCloseBox = value;
                // Stores the flag and passes it on to the window's close button, so the button
                // tracks this property.
                UnsafeNativeMethods.MessageBoxes.EnableCloseButton(this, value);
            }
        }

        public string Instruction
        {
            get
            {
                return this.lInstruction.Text;
            }
            set
            {
                if (this.lInstruction.Text!=value)
                {
                    this.lInstruction.Text = value;

                    // The window title always ends in "...". For example "Extraction" gives the
                    // title "Extraction...", while the label keeps "Extraction".
                    if (value.EndsWith("...")==false) value+="...";

                    if (this.Text != value)
                    {
                        this.Text = value;
                    }
                }
            }
        }

        public string Message
        {
            get
            {
                return this.lMessage.Text;
            }
            set
            {
                if (this.lMessage.Text != value)
                {
                    this.lMessage.Text = value;
                }
            }
        }

        public string SourcePath
        {
            get
            {
                return mSourcePath;
            }
            set
            {
                if (mSourcePath != value)
                {
                    mSourcePath = value;
                    // The quoted path is shortened from the label's width and font at the time of
                    // assignment; the text is not recomputed if the label later resizes.
                    lSourcePath.Text = PathTools.CompactPath("'" + value + "'", lSourcePath.Width, lSourcePath.Font);
                }
            }
        }

        public string DestFolder
        {
            get
            {
                return mDestFolder;
            }
            set
            {
                if (mDestFolder != value)
                {
                    mDestFolder = value;
                    lDestination.Text = PathTools.CompactPath("'" + value + "'", lDestination.Width, lDestination.Font);
                }
            }
        }

        public string CurrentFileNameTitle
        {
            get
            {
                return lFileNameTitle.Text;
            }
            set
            {
                if (lFileNameTitle.Text != value)
                {
                    lFileNameTitle.Text = value;
                }
            }
        }

        public string CurrentFileName
        {
            get
            {
                return mCurrentFileName;
            }
            set
            {
                if (mCurrentFileName != value)
                {
                    mCurrentFileName = value;
                    // Null or empty values skip shortening, so both display as two quote marks
                    // ('').
                    lFileName.Text = !string.IsNullOrEmpty(value) ? PathTools.CompactPath("'" + value + "'", lFileName.Width, lFileName.Font) : "'"+value+"'";
                }
            }
        }

        public int Maximum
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

        public int Progress
        {
            get
            {
                return this.progressBar1.Value;
            }
            set
            {
                // Values above Maximum are ignored. Assigning the current value does nothing,
                // including the button text update.
                if (this.progressBar1.Value != value && value<=this.progressBar1.Maximum)
                {
                    this.progressBar1.Value = value;

                    // With Maximum 10, a value of 10 changes the button to "Fermer", and any lower
                    // value restores "Annuler". With Maximum 0 the value check fails, so the
                    // button stays "Annuler".
                    if (value > 0 && value == this.progressBar1.Maximum)
                    {
                        if (this.bCancel.Text != "Fermer")
                        {
                            this.bCancel.Text = "Fermer";
                        }
                    }
                    else
                    {
                        if (this.bCancel.Text != "Annuler")
                        {
                            this.bCancel.Text = "Annuler";
                        }
                    }
                }
            }
        }
        #endregion Properties
        #region Form Events overrides

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // Runs after the base painting and draws the renderer's background over the whole
            // client area.
            vistarenderer.DrawBackground(e.Graphics, this.ClientRectangle, 48);
        }

        #endregion Form Events overrides

        #region EventHandlers

        private void  bCancel_Click(System.Object sender, System.EventArgs e)
        {
            // A modal form is closed by the button's DialogResult.Cancel from the designer, so
            // only a modeless form needs an explicit Close.
            if (!this.Modal) this.Close();
        }

        #endregion EventHandlers
    }
}
