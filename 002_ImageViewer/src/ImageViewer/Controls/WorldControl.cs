namespace ImageViewer.Controls
{
    using Themes;
    using global::ImageViewer.Properties;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using SeldaZa.Windows.Forms;

    /// <summary>
    /// World (UI) control
    /// </summary>
    public class WorldControl : UserControl
    {
        private int _worldIndex;
        private IContainer components;
        private Panel worldLayout;
        private Label lbWorldDesc;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label lbWorldName;
        private Label lbWorldIsDestination;
        private ImageBox imWorldImage;
        private ToolTip toolTip1;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorldControl"/> class.
        /// </summary>
        public WorldControl()
        {
            this.InitializeComponent();

            // Runs after InitializeComponent so the child controls exist. The theme overrides the
            // designer colours when a theme is set.
            this.UpdateLocale();
            this.ApplyTheme();

            // The name is drawn one point larger than the control's font while keeping its style.
            this.lbWorldName.Font = new Font("Segoe UI", Font.Size + 1F, Font.Style);
        }

        #region "Control locale"

        /// <summary>
        /// Updates the control locale
        /// </summary>
        private void UpdateLocale()
        {
            toolTip1.SetToolTip(this.imWorldImage, Strings.Hint_RighClickToSave);
        }

        /// <summary>
        /// Applies the theme.
        /// </summary>
        private void ApplyTheme()
        {
            var theme = Theme.CurrentTheme;
            // With no current theme, the designer colours remain.
            if (theme != null)
            {
                this.worldLayout.BackColor = theme.WorkColor;
                this.lbWorldIsDestination.ForeColor = theme.AccentColor2;
            }
        }

        #endregion

        #region "World properties"

        /// <summary>
        /// Gets or sets a value indicating whether this WorldControl is auto scroll.        
        /// </summary>
        [DefaultValue(false)]
        public override bool AutoScroll { get => base.AutoScroll; set => base.AutoScroll = value; }

        /// <summary>
        /// Gets or sets a value indicating whether this WorldControl is auto size.
        /// </summary>
        [DefaultValue(false)]
        public override bool AutoSize { get => base.AutoSize; set => base.AutoSize = value; }

        /// <summary>
        /// Gets or sets the index for this world control.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        [DefaultValue(0)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int WorldIndex { get { return _worldIndex; } set { _worldIndex = value; } }

        /// <summary>
        /// Gets or sets the world image.
        /// </summary>
        /// <value>
        /// The world image.
        /// </value>
        [DefaultValue(null)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image WorldImage { get { return this.imWorldImage.Image; } set { this.imWorldImage.Image = value; } }

        /// <summary>
        /// Gets or sets the world overlay images.
        /// </summary>
        /// <value>
        /// The world overlay images.
        /// </value>
        [DefaultValue(null)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image[] WorldOverlayImageFrames { get { return this.imWorldImage.AnimatedImageFrames; } set { this.imWorldImage.AnimatedImageFrames = value; } }

        /// <summary>
        /// Gets or sets the name of the world.
        /// </summary>
        /// <value>
        /// The name of the world.
        /// </value>
        [DefaultValue("{$MondeNom}")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string WorldName { get { return this.lbWorldName.Text; } set { this.lbWorldName.Text = value; } }

        /// <summary>
        /// Gets or sets the world description.
        /// </summary>
        /// <value>
        /// The world description.
        /// </value>
        [DefaultValue("{$MondeDesc}")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string WorldDesc { get { return this.lbWorldDesc.Text; } set { this.lbWorldDesc.Text = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a destination world.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this world is the destination world; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool WorldIsDestination { get { return this.lbWorldIsDestination.Visible; } set { this.lbWorldIsDestination.Visible = value; } }

        /// <summary>
        /// Gets or sets the world image context menu.
        /// </summary>
        /// <value>
        /// The world image context menu.
        /// </value>
        [DefaultValue(null)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ContextMenu WorldImageContextMenu
        {
            // Delegates to the image box so that right-clicks on the picture open this menu, as
            // the tooltip hint advertises.
            get
            {
                return this.imWorldImage.ContextMenu;
            }
            set
            {
                this.imWorldImage.ContextMenu = value;
            }
        }

        #endregion

        #region "World control"

        /// <summary>
        /// Resets the world.
        /// </summary>
        public void WorldReset()
        {
            // The animation is stopped before its frames are cleared so it never runs on a null
            // frame set.
            this.imWorldImage.StopAnimation();

            // Clearing the background as well removes the placeholder folder icon, leaving the
            // image area blank.
            this.imWorldImage.BackgroundImage = null;
            this.imWorldImage.Image = null;
            this.imWorldImage.AnimatedImageFrames = null;

            this.lbWorldName.Text = null;
            this.lbWorldDesc.Text = null;
            // After a reset the marker is hidden, matching the designer default and the
            // DefaultValue of false.
            this.lbWorldIsDestination.Visible = false;
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void StartAnimation()
        {
            this.imWorldImage.StartAnimation();
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void StopAnimation()
        {
            this.imWorldImage.StopAnimation();
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region "Component Designer generated code"

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.worldLayout = new Panel();
            this.lbWorldDesc = new Label();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.lbWorldName = new Label();
            this.lbWorldIsDestination = new Label();
            this.imWorldImage = new ImageBox();
            this.toolTip1 = new ToolTip(this.components);
            this.worldLayout.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)this.imWorldImage).BeginInit();
            this.SuspendLayout();
            // 
            // worldLayout
            // 
            this.worldLayout.Controls.Add(this.lbWorldDesc);
            this.worldLayout.Controls.Add(this.flowLayoutPanel1);
            this.worldLayout.Controls.Add(this.imWorldImage);
            this.worldLayout.Dock = DockStyle.Top;
            this.worldLayout.Location = new Point(0, 0);
            this.worldLayout.Margin = new Padding(0);
            this.worldLayout.Name = "worldLayout";
            this.worldLayout.Padding = new Padding(4);
            this.worldLayout.Size = new Size(530, 200);
            this.worldLayout.TabIndex = 0;
            // 
            // lbWorldDesc
            // 
            this.lbWorldDesc.Dock = DockStyle.Fill;
            this.lbWorldDesc.Location = new Point(196, 17);
            this.lbWorldDesc.Name = "lbWorldDesc";
            this.lbWorldDesc.Padding = new Padding(3, 6, 0, 6);
            this.lbWorldDesc.Size = new Size(330, 179);
            this.lbWorldDesc.TabIndex = 3;
            this.lbWorldDesc.Text = "{$MondeDesc}";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.lbWorldName);
            this.flowLayoutPanel1.Controls.Add(this.lbWorldIsDestination);
            this.flowLayoutPanel1.Dock = DockStyle.Top;
            this.flowLayoutPanel1.Location = new Point(196, 4);
            this.flowLayoutPanel1.Margin = new Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(330, 13);
            this.flowLayoutPanel1.TabIndex = 5;
            // 
            // lbWorldName
            // 
            this.lbWorldName.AutoSize = true;
            this.lbWorldName.Location = new Point(3, 0);
            this.lbWorldName.Name = "lbWorldName";
            this.lbWorldName.Size = new Size(76, 13);
            this.lbWorldName.TabIndex = 2;
            this.lbWorldName.Text = "{$MondeNom}";
            // 
            // lbWorldIsDestination
            // 
            this.lbWorldIsDestination.Anchor = AnchorStyles.Left;
            this.lbWorldIsDestination.AutoSize = true;
            this.lbWorldIsDestination.ForeColor = SystemColors.ControlDarkDark;
            this.lbWorldIsDestination.Location = new Point(82, 0);
            this.lbWorldIsDestination.Margin = new Padding(0, 0, 3, 0);
            this.lbWorldIsDestination.Name = "lbWorldIsDestination";
            this.lbWorldIsDestination.Size = new Size(66, 13);
            this.lbWorldIsDestination.TabIndex = 4;
            this.lbWorldIsDestination.Text = "(Destination)";
            this.lbWorldIsDestination.Visible = false;
            // 
            // imWorldImage
            // 
            this.imWorldImage.AnimationInterval = 120;
            this.imWorldImage.BackgroundImage = Resources.icon_folder_large_gray_alpha;
            this.imWorldImage.BackgroundStretch = ImageBoxStretchMode.Uniform;
            this.imWorldImage.Dock = DockStyle.Left;
            this.imWorldImage.Location = new Point(4, 4);
            this.imWorldImage.Name = "imWorldImage";
            this.imWorldImage.Size = new Size(192, 192);
            this.imWorldImage.Stretch = ImageBoxStretchMode.Uniform;
            this.imWorldImage.Tag = "Layered";
            // 
            // WorldControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.worldLayout);
            this.Name = "WorldControl";
            this.Size = new Size(530, 200);
            this.worldLayout.ResumeLayout(false);
            this.worldLayout.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((ISupportInitialize)this.imWorldImage).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
