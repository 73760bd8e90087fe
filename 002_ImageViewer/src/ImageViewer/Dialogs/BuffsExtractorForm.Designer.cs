using System.Windows.Forms;

namespace ImageViewer.Dialogs
{
    public partial class BuffsExtractorForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Désigner de composants

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imLarge = new System.Windows.Forms.ImageList(this.components);
            this.imLineHeightFix = new System.Windows.Forms.ImageList(this.components);
            this.imSmall = new System.Windows.Forms.ImageList(this.components);
            this.cbDataTypes = new System.Windows.Forms.ComboBox();
            this.cbDataGroups = new System.Windows.Forms.ComboBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toDetailsMode = new System.Windows.Forms.ToolStripButton();
            this.toIconMode = new System.Windows.Forms.ToolStripButton();
            this.imLinHeightFixLarge = new System.Windows.Forms.ImageList(this.components);
            this.lvBuffItems = new SeldaZa.Windows.Forms.ListViewAeroNew();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.miSaveImageAs = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.miCopyName = new System.Windows.Forms.MenuItem();
            this.miCopyAll = new System.Windows.Forms.MenuItem();
            this.searchBox = new SeldaZa.Windows.Forms.SearchTextBox();
            this.lbItemCount = new System.Windows.Forms.Label();
            this.pnOptions = new System.Windows.Forms.Panel();
            this.pnTextFormatOptions = new System.Windows.Forms.FlowLayoutPanel();
            this.cbTextFormatEnabled = new System.Windows.Forms.CheckBox();
            this.cbTextFormatGeneric = new System.Windows.Forms.CheckBox();
            this.lbTextFormatCaption = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            this.pnOptions.SuspendLayout();
            this.pnTextFormatOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // imLarge
            // 
            this.imLarge.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imLarge.ImageSize = new System.Drawing.Size(128, 128);
            this.imLarge.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imLineHeightFix
            // 
            this.imLineHeightFix.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imLineHeightFix.ImageSize = new System.Drawing.Size(64, 70);
            this.imLineHeightFix.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imSmall
            // 
            this.imSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imSmall.ImageSize = new System.Drawing.Size(64, 64);
            this.imSmall.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // cbDataTypes
            // 
            this.cbDataTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDataTypes.FormattingEnabled = true;
            this.cbDataTypes.Items.AddRange(new object[] {
            "Buffs",
            "Traits",
            "Aspirations"});
            this.cbDataTypes.Location = new System.Drawing.Point(12, 12);
            this.cbDataTypes.Name = "cbDataTypes";
            this.cbDataTypes.Size = new System.Drawing.Size(121, 21);
            this.cbDataTypes.TabIndex = 1;
            this.cbDataTypes.SelectedIndexChanged += new System.EventHandler(this.cbDataTypes_SelectedIndexChanged);
            // 
            // cbDataGroups
            // 
            this.cbDataGroups.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDataGroups.Enabled = false;
            this.cbDataGroups.FormattingEnabled = true;
            this.cbDataGroups.Items.AddRange(new object[] {
            "Tous"});
            this.cbDataGroups.Location = new System.Drawing.Point(139, 12);
            this.cbDataGroups.Name = "cbDataGroups";
            this.cbDataGroups.Size = new System.Drawing.Size(121, 21);
            this.cbDataGroups.TabIndex = 2;
            this.cbDataGroups.SelectedIndexChanged += new System.EventHandler(this.cbDataGroups_SelectedIndexChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.toolStrip1.CanOverflow = false;
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toDetailsMode,
            this.toIconMode});
            this.toolStrip1.Location = new System.Drawing.Point(875, 10);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(49, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toDetailsMode
            // 
            this.toDetailsMode.Checked = true;
            this.toDetailsMode.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toDetailsMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toDetailsMode.Image = global::ImageViewer.Properties.Resources.TitleModeIcons_Gray2c;
            this.toDetailsMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toDetailsMode.Name = "toDetailsMode";
            this.toDetailsMode.Size = new System.Drawing.Size(23, 22);
            this.toDetailsMode.Text = "Détails";
            this.toDetailsMode.Click += new System.EventHandler(this.toDetailsMode_Click);
            // 
            // toIconMode
            // 
            this.toIconMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toIconMode.Image = global::ImageViewer.Properties.Resources.TitleModeIcons_Gray1;
            this.toIconMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toIconMode.Name = "toIconMode";
            this.toIconMode.Size = new System.Drawing.Size(23, 22);
            this.toIconMode.Text = "Grandes vignettes";
            this.toIconMode.Click += new System.EventHandler(this.toIconMode_Click);
            // 
            // imLinHeightFixLarge
            // 
            this.imLinHeightFixLarge.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imLinHeightFixLarge.ImageSize = new System.Drawing.Size(1, 128);
            this.imLinHeightFixLarge.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // lvBuffItems
            // 
            this.lvBuffItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvBuffItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader7});
            this.lvBuffItems.LargeImageList = this.imLarge;
            this.lvBuffItems.Location = new System.Drawing.Point(12, 39);
            this.lvBuffItems.Name = "lvBuffItems";
            this.lvBuffItems.ShowItemToolTips = true;
            this.lvBuffItems.Size = new System.Drawing.Size(912, 370);
            this.lvBuffItems.SmallImageList = this.imLineHeightFix;
            this.lvBuffItems.StateImageList = this.imSmall;
            this.lvBuffItems.TabIndex = 0;
            this.lvBuffItems.View = System.Windows.Forms.View.Details;
            this.lvBuffItems.VirtualMode = true;
            this.lvBuffItems.CacheVirtualItems += new System.Windows.Forms.CacheVirtualItemsEventHandler(this.listViewAeroNew1_CacheVirtualItems);
            this.lvBuffItems.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvBuffItems_ColumnClick);
            this.lvBuffItems.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.listViewAeroNew1_DrawItem);
            this.lvBuffItems.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listViewAeroNew1_RetrieveVirtualItem);
            this.lvBuffItems.SearchForVirtualItem += new System.Windows.Forms.SearchForVirtualItemEventHandler(this.listViewAeroNew1_SearchForVirtualItem);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Nom";
            this.columnHeader1.Width = 183;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Titre";
            this.columnHeader2.Width = 118;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Description";
            this.columnHeader3.Width = 229;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Effet";
            this.columnHeader4.Width = 54;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Note";
            this.columnHeader5.Width = 127;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Pack";
            this.columnHeader6.Width = 47;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Id";
            this.columnHeader7.Width = 128;
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miSaveImageAs,
            this.menuItem2,
            this.miCopyName,
            this.miCopyAll});
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // miSaveImageAs
            // 
            this.miSaveImageAs.Enabled = false;
            this.miSaveImageAs.Index = 0;
            this.miSaveImageAs.Text = "Enregistrer l\'image ...";
            this.miSaveImageAs.Click += new System.EventHandler(this.miSaveImageAs_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.Text = "-";
            // 
            // miCopyName
            // 
            this.miCopyName.Enabled = false;
            this.miCopyName.Index = 2;
            this.miCopyName.Text = "Copier le nom";
            this.miCopyName.Click += new System.EventHandler(this.miCopyName_Click);
            // 
            // miCopyAll
            // 
            this.miCopyAll.Enabled = false;
            this.miCopyAll.Index = 3;
            this.miCopyAll.Text = "Copier la sélection";
            this.miCopyAll.Click += new System.EventHandler(this.miCopyAll_Click);
            // 
            // searchBox
            // 
            this.searchBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchBox.AutoLaunchSearch = true;
            this.searchBox.Enabled = false;
            this.searchBox.Location = new System.Drawing.Point(669, 10);
            this.searchBox.Margin = new System.Windows.Forms.Padding(3, 3, 9, 3);
            this.searchBox.Name = "searchBox";
            this.searchBox.Size = new System.Drawing.Size(197, 23);
            this.searchBox.TabIndex = 4;
            this.searchBox.LaunchSearch += new System.EventHandler(this.searchBox_LaunchSearch);
            // 
            // lbItemCount
            // 
            this.lbItemCount.AutoSize = true;
            this.lbItemCount.Location = new System.Drawing.Point(266, 15);
            this.lbItemCount.Name = "lbItemCount";
            this.lbItemCount.Size = new System.Drawing.Size(86, 13);
            this.lbItemCount.TabIndex = 5;
            this.lbItemCount.Text = "0 élément trouvé";
            // 
            // pnOptions
            // 
            this.pnOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnOptions.Controls.Add(this.pnTextFormatOptions);
            this.pnOptions.Controls.Add(this.lbTextFormatCaption);
            this.pnOptions.Location = new System.Drawing.Point(12, 415);
            this.pnOptions.Name = "pnOptions";
            this.pnOptions.Size = new System.Drawing.Size(912, 34);
            this.pnOptions.TabIndex = 6;
            // 
            // pnTextFormatOptions
            // 
            this.pnTextFormatOptions.AutoSize = true;
            this.pnTextFormatOptions.Controls.Add(this.cbTextFormatEnabled);
            this.pnTextFormatOptions.Controls.Add(this.cbTextFormatGeneric);
            this.pnTextFormatOptions.Location = new System.Drawing.Point(0, 16);
            this.pnTextFormatOptions.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.pnTextFormatOptions.Name = "pnTextFormatOptions";
            this.pnTextFormatOptions.Size = new System.Drawing.Size(248, 17);
            this.pnTextFormatOptions.TabIndex = 1;
            // 
            // cbTextFormatEnabled
            // 
            this.cbTextFormatEnabled.AutoSize = true;
            this.cbTextFormatEnabled.Checked = true;
            this.cbTextFormatEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbTextFormatEnabled.Location = new System.Drawing.Point(3, 0);
            this.cbTextFormatEnabled.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.cbTextFormatEnabled.Name = "cbTextFormatEnabled";
            this.cbTextFormatEnabled.Size = new System.Drawing.Size(56, 17);
            this.cbTextFormatEnabled.TabIndex = 0;
            this.cbTextFormatEnabled.Text = "Activé";
            this.cbTextFormatEnabled.UseVisualStyleBackColor = false;
            this.cbTextFormatEnabled.CheckedChanged += new System.EventHandler(this.cbTextFormatEnabled_CheckedChanged);
            this.cbTextFormatEnabled.EnabledChanged += new System.EventHandler(this.cbTextFormatEnabled_EnabledChanged);
            // 
            // cbTextFormatGeneric
            // 
            this.cbTextFormatGeneric.AutoSize = true;
            this.cbTextFormatGeneric.Checked = true;
            this.cbTextFormatGeneric.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbTextFormatGeneric.Location = new System.Drawing.Point(65, 0);
            this.cbTextFormatGeneric.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.cbTextFormatGeneric.Name = "cbTextFormatGeneric";
            this.cbTextFormatGeneric.Size = new System.Drawing.Size(75, 17);
            this.cbTextFormatGeneric.TabIndex = 1;
            this.cbTextFormatGeneric.Text = "Générique";
            this.cbTextFormatGeneric.UseVisualStyleBackColor = false;
            this.cbTextFormatGeneric.CheckedChanged += new System.EventHandler(this.cbTextFormatEnabled_CheckedChanged);
            this.cbTextFormatGeneric.EnabledChanged += new System.EventHandler(this.cbTextFormatEnabled_EnabledChanged);
            // 
            // lbTextFormatCaption
            // 
            this.lbTextFormatCaption.AutoSize = true;
            this.lbTextFormatCaption.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lbTextFormatCaption.Location = new System.Drawing.Point(0, 0);
            this.lbTextFormatCaption.Name = "lbTextFormatCaption";
            this.lbTextFormatCaption.Size = new System.Drawing.Size(149, 13);
            this.lbTextFormatCaption.TabIndex = 0;
            this.lbTextFormatCaption.Text = "Options de formatage du texte";
            // 
            // BuffsExtractorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(936, 461);
            this.Controls.Add(this.pnOptions);
            this.Controls.Add(this.searchBox);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.cbDataGroups);
            this.Controls.Add(this.cbDataTypes);
            this.Controls.Add(this.lvBuffItems);
            this.Controls.Add(this.lbItemCount);
            this.MinimumSize = new System.Drawing.Size(600, 300);
            this.Name = "BuffsExtractorForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Extracteur d\'icônes";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnOptions.ResumeLayout(false);
            this.pnOptions.PerformLayout();
            this.pnTextFormatOptions.ResumeLayout(false);
            this.pnTextFormatOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private SeldaZa.Windows.Forms.ListViewAeroNew lvBuffItems;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ImageList imSmall;
        private System.Windows.Forms.ImageList imLineHeightFix;
        private System.Windows.Forms.ComboBox cbDataTypes;
        private System.Windows.Forms.ComboBox cbDataGroups;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toDetailsMode;
        private System.Windows.Forms.ToolStripButton toIconMode;
        private System.Windows.Forms.ImageList imLarge;
        private System.Windows.Forms.ImageList imLinHeightFixLarge;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem miSaveImageAs;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem miCopyName;
        private System.Windows.Forms.MenuItem miCopyAll;
        private SeldaZa.Windows.Forms.SearchTextBox searchBox;
        private System.Windows.Forms.Label lbItemCount;
        private System.Windows.Forms.Panel pnOptions;
        private System.Windows.Forms.FlowLayoutPanel pnTextFormatOptions;
        private System.Windows.Forms.CheckBox cbTextFormatEnabled;
        private System.Windows.Forms.CheckBox cbTextFormatGeneric;
        private System.Windows.Forms.Label lbTextFormatCaption;
    }
}
