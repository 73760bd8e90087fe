namespace ImageViewer.Controls
{
    partial class PreviewPane
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rootLayout = new System.Windows.Forms.TableLayoutPanel();
            this.descLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lbCountValue = new System.Windows.Forms.TextBox();
            this.lbName = new System.Windows.Forms.Label();
            this.lbNameValue = new System.Windows.Forms.TextBox();
            this.lbType = new System.Windows.Forms.Label();
            this.lbTypeValue = new System.Windows.Forms.TextBox();
            this.lbDimension = new System.Windows.Forms.Label();
            this.lbDimensionValue = new System.Windows.Forms.TextBox();
            this.lbFormat = new System.Windows.Forms.Label();
            this.lbFormatValue = new System.Windows.Forms.TextBox();
            this.btnOptions = new System.Windows.Forms.Button();
            this.lbCount = new System.Windows.Forms.Label();
            this.pictureViewer = new SeldaZa.Windows.Forms.PictureViewer();
            this.pictureViewerATI = new SeldaZa.Windows.Forms.PictureViewer();
            this.settingsLayout = new System.Windows.Forms.TableLayoutPanel();
            this.channelsLayout = new System.Windows.Forms.FlowLayoutPanel();
            this.checkRed = new System.Windows.Forms.CheckBox();
            this.checkGreen = new System.Windows.Forms.CheckBox();
            this.checkBlue = new System.Windows.Forms.CheckBox();
            this.checkAlpha = new System.Windows.Forms.CheckBox();
            this.chBgColors = new System.Windows.Forms.ComboBox();
            this.contextMenu1 = new SeldaZa.Windows.Forms.ContextMenuEx();
            this.miCopyName = new System.Windows.Forms.MenuItem();
            this.miCopyFullName = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.miConvert = new System.Windows.Forms.MenuItem();
            this.miConvertATI = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.miConvertDDS = new System.Windows.Forms.MenuItem();
            this.miExtract = new System.Windows.Forms.MenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.thumbsLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pictureSaveImageMenu = new System.Windows.Forms.ContextMenu();
            this.miSaveImageAs = new System.Windows.Forms.MenuItem();
            this.rootLayout.SuspendLayout();
            this.descLayout.SuspendLayout();
            this.settingsLayout.SuspendLayout();
            this.channelsLayout.SuspendLayout();
            this.thumbsLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // rootLayout
            // 
            this.rootLayout.AutoSize = true;
            this.rootLayout.ColumnCount = 1;
            this.rootLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.rootLayout.Controls.Add(this.descLayout, 0, 0);
            this.rootLayout.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.rootLayout.Location = new System.Drawing.Point(0, 319);
            this.rootLayout.Name = "rootLayout";
            this.rootLayout.RowCount = 1;
            this.rootLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.rootLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 131F));
            this.rootLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 131F));
            this.rootLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 131F));
            this.rootLayout.Size = new System.Drawing.Size(269, 131);
            this.rootLayout.TabIndex = 0;
            // 
            // descLayout
            // 
            this.descLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.descLayout.AutoSize = true;
            this.descLayout.ColumnCount = 4;
            this.descLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.descLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.descLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.descLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.descLayout.Controls.Add(this.lbCountValue, 1, 6);
            this.descLayout.Controls.Add(this.lbName, 0, 1);
            this.descLayout.Controls.Add(this.lbNameValue, 1, 1);
            this.descLayout.Controls.Add(this.lbType, 0, 3);
            this.descLayout.Controls.Add(this.lbTypeValue, 1, 3);
            this.descLayout.Controls.Add(this.lbDimension, 0, 5);
            this.descLayout.Controls.Add(this.lbDimensionValue, 1, 5);
            this.descLayout.Controls.Add(this.lbFormat, 0, 4);
            this.descLayout.Controls.Add(this.lbFormatValue, 1, 4);
            this.descLayout.Controls.Add(this.btnOptions, 3, 0);
            this.descLayout.Controls.Add(this.lbCount, 0, 6);
            this.descLayout.Location = new System.Drawing.Point(3, 3);
            this.descLayout.Name = "descLayout";
            this.descLayout.RowCount = 8;
            this.descLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.descLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.descLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.descLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.descLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.descLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.descLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.descLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.descLayout.Size = new System.Drawing.Size(263, 125);
            this.descLayout.TabIndex = 2;
            this.descLayout.BackColorChanged += new System.EventHandler(this.descLayout_BackColorChanged);
            // 
            // lbCountValue
            // 
            this.lbCountValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbCountValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.descLayout.SetColumnSpan(this.lbCountValue, 2);
            this.lbCountValue.Location = new System.Drawing.Point(74, 89);
            this.lbCountValue.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.lbCountValue.Name = "lbCountValue";
            this.lbCountValue.ReadOnly = true;
            this.lbCountValue.Size = new System.Drawing.Size(156, 13);
            this.lbCountValue.TabIndex = 16;
            this.lbCountValue.Text = "--";
            this.lbCountValue.WordWrap = false;
            // 
            // lbName
            // 
            this.lbName.AutoSize = true;
            this.lbName.Location = new System.Drawing.Point(3, 8);
            this.lbName.Margin = new System.Windows.Forms.Padding(3);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(35, 13);
            this.lbName.TabIndex = 1;
            this.lbName.Text = "Nom :";
            // 
            // lbNameValue
            // 
            this.lbNameValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbNameValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.descLayout.SetColumnSpan(this.lbNameValue, 2);
            this.lbNameValue.Location = new System.Drawing.Point(74, 8);
            this.lbNameValue.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.lbNameValue.Name = "lbNameValue";
            this.lbNameValue.ReadOnly = true;
            this.lbNameValue.Size = new System.Drawing.Size(159, 13);
            this.lbNameValue.TabIndex = 2;
            this.lbNameValue.Text = "--";
            this.lbNameValue.WordWrap = false;
            // 
            // lbType
            // 
            this.lbType.AutoSize = true;
            this.lbType.Location = new System.Drawing.Point(3, 32);
            this.lbType.Margin = new System.Windows.Forms.Padding(3);
            this.lbType.Name = "lbType";
            this.lbType.Size = new System.Drawing.Size(37, 13);
            this.lbType.TabIndex = 3;
            this.lbType.Text = "Type :";
            // 
            // lbTypeValue
            // 
            this.lbTypeValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbTypeValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.descLayout.SetColumnSpan(this.lbTypeValue, 2);
            this.lbTypeValue.Location = new System.Drawing.Point(74, 32);
            this.lbTypeValue.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.lbTypeValue.Name = "lbTypeValue";
            this.lbTypeValue.ReadOnly = true;
            this.lbTypeValue.Size = new System.Drawing.Size(156, 13);
            this.lbTypeValue.TabIndex = 4;
            this.lbTypeValue.Text = "--";
            this.lbTypeValue.WordWrap = false;
            // 
            // lbDimension
            // 
            this.lbDimension.AutoSize = true;
            this.lbDimension.Location = new System.Drawing.Point(3, 70);
            this.lbDimension.Margin = new System.Windows.Forms.Padding(3);
            this.lbDimension.Name = "lbDimension";
            this.lbDimension.Size = new System.Drawing.Size(62, 13);
            this.lbDimension.TabIndex = 7;
            this.lbDimension.Text = "Dimension :";
            // 
            // lbDimensionValue
            // 
            this.lbDimensionValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbDimensionValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.descLayout.SetColumnSpan(this.lbDimensionValue, 2);
            this.lbDimensionValue.Location = new System.Drawing.Point(74, 70);
            this.lbDimensionValue.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.lbDimensionValue.Name = "lbDimensionValue";
            this.lbDimensionValue.ReadOnly = true;
            this.lbDimensionValue.Size = new System.Drawing.Size(156, 13);
            this.lbDimensionValue.TabIndex = 8;
            this.lbDimensionValue.Text = "--";
            this.lbDimensionValue.WordWrap = false;
            // 
            // lbFormat
            // 
            this.lbFormat.AutoSize = true;
            this.lbFormat.Location = new System.Drawing.Point(3, 51);
            this.lbFormat.Margin = new System.Windows.Forms.Padding(3);
            this.lbFormat.Name = "lbFormat";
            this.lbFormat.Size = new System.Drawing.Size(39, 13);
            this.lbFormat.TabIndex = 5;
            this.lbFormat.Text = "Format";
            // 
            // lbFormatValue
            // 
            this.lbFormatValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbFormatValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.descLayout.SetColumnSpan(this.lbFormatValue, 2);
            this.lbFormatValue.Location = new System.Drawing.Point(74, 51);
            this.lbFormatValue.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.lbFormatValue.Name = "lbFormatValue";
            this.lbFormatValue.ReadOnly = true;
            this.lbFormatValue.Size = new System.Drawing.Size(156, 13);
            this.lbFormatValue.TabIndex = 6;
            this.lbFormatValue.Text = "--";
            this.lbFormatValue.WordWrap = false;
            // 
            // btnOptions
            // 
            this.btnOptions.AutoSize = true;
            this.btnOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnOptions.Enabled = false;
            this.btnOptions.FlatAppearance.BorderSize = 0;
            this.btnOptions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOptions.Image = global::ImageViewer.Properties.Resources.menu_16;
            this.btnOptions.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnOptions.Location = new System.Drawing.Point(239, 3);
            this.btnOptions.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.btnOptions.MinimumSize = new System.Drawing.Size(24, 23);
            this.btnOptions.Name = "btnOptions";
            this.descLayout.SetRowSpan(this.btnOptions, 3);
            this.btnOptions.Size = new System.Drawing.Size(24, 23);
            this.btnOptions.TabIndex = 14;
            this.toolTip1.SetToolTip(this.btnOptions, "Options");
            this.btnOptions.UseVisualStyleBackColor = true;
            this.btnOptions.Click += new System.EventHandler(this.button1_Click);
            // 
            // lbCount
            // 
            this.lbCount.AutoSize = true;
            this.lbCount.Location = new System.Drawing.Point(3, 89);
            this.lbCount.Margin = new System.Windows.Forms.Padding(3);
            this.lbCount.Name = "lbCount";
            this.lbCount.Size = new System.Drawing.Size(50, 13);
            this.lbCount.TabIndex = 15;
            this.lbCount.Text = "Nombre :";
            // 
            // pictureViewer
            // 
            this.pictureViewer.BackColor = System.Drawing.Color.Silver;
            this.pictureViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureViewer.Location = new System.Drawing.Point(0, 0);
            this.pictureViewer.Margin = new System.Windows.Forms.Padding(0);
            this.pictureViewer.Name = "pictureViewer";
            this.pictureViewer.SizeModeOption = SeldaZa.Windows.Forms.PictureViewerSizeModeOption.CenterImage;
            this.pictureViewer.Size = new System.Drawing.Size(269, 146);
            this.pictureViewer.Click += new System.EventHandler(this.pictureViewer_Click);
            this.pictureViewer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureViewer_MouseUp);
            // 
            // pictureViewerATI
            // 
            this.pictureViewerATI.BackColor = System.Drawing.Color.Silver;
            this.pictureViewerATI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureViewerATI.Location = new System.Drawing.Point(0, 146);
            this.pictureViewerATI.Margin = new System.Windows.Forms.Padding(0);
            this.pictureViewerATI.Name = "pictureViewerATI";
            this.pictureViewerATI.SizeModeOption = SeldaZa.Windows.Forms.PictureViewerSizeModeOption.CenterImage;
            this.pictureViewerATI.Size = new System.Drawing.Size(269, 146);
            this.pictureViewerATI.Click += new System.EventHandler(this.pictureViewer_Click);
            this.pictureViewerATI.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureViewer_MouseUp);
            // 
            // settingsLayout
            // 
            this.settingsLayout.ColumnCount = 2;
            this.settingsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this.settingsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.settingsLayout.Controls.Add(this.channelsLayout, 0, 0);
            this.settingsLayout.Controls.Add(this.chBgColors, 1, 0);
            this.settingsLayout.Dock = System.Windows.Forms.DockStyle.Top;
            this.settingsLayout.Location = new System.Drawing.Point(0, 0);
            this.settingsLayout.Margin = new System.Windows.Forms.Padding(0);
            this.settingsLayout.Name = "settingsLayout";
            this.settingsLayout.RowCount = 1;
            this.settingsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.settingsLayout.Size = new System.Drawing.Size(269, 27);
            this.settingsLayout.TabIndex = 1;
            // 
            // channelsLayout
            // 
            this.channelsLayout.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.channelsLayout.AutoSize = true;
            this.channelsLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.channelsLayout.Controls.Add(this.checkRed);
            this.channelsLayout.Controls.Add(this.checkGreen);
            this.channelsLayout.Controls.Add(this.checkBlue);
            this.channelsLayout.Controls.Add(this.checkAlpha);
            this.channelsLayout.Enabled = false;
            this.channelsLayout.Location = new System.Drawing.Point(0, 3);
            this.channelsLayout.Margin = new System.Windows.Forms.Padding(0);
            this.channelsLayout.Name = "channelsLayout";
            this.channelsLayout.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.channelsLayout.Size = new System.Drawing.Size(98, 21);
            this.channelsLayout.TabIndex = 4;
            this.channelsLayout.BackColorChanged += new System.EventHandler(this.topLayout_BackColorChanged);
            this.channelsLayout.EnabledChanged += new System.EventHandler(this.topLayout_EnabledChanged);
            // 
            // checkRed
            // 
            this.checkRed.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkRed.AutoSize = true;
            this.checkRed.BackColor = System.Drawing.Color.Red;
            this.checkRed.Checked = true;
            this.checkRed.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkRed.ForeColor = System.Drawing.Color.Red;
            this.checkRed.Location = new System.Drawing.Point(6, 3);
            this.checkRed.Name = "checkRed";
            this.checkRed.Padding = new System.Windows.Forms.Padding(2, 1, 0, 0);
            this.checkRed.Size = new System.Drawing.Size(17, 15);
            this.checkRed.TabIndex = 1;
            this.checkRed.Tag = "R";
            this.toolTip1.SetToolTip(this.checkRed, "Red");
            this.checkRed.UseVisualStyleBackColor = false;
            // 
            // checkGreen
            // 
            this.checkGreen.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkGreen.AutoSize = true;
            this.checkGreen.BackColor = System.Drawing.Color.Green;
            this.checkGreen.Checked = true;
            this.checkGreen.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkGreen.ForeColor = System.Drawing.Color.Green;
            this.checkGreen.Location = new System.Drawing.Point(29, 3);
            this.checkGreen.Name = "checkGreen";
            this.checkGreen.Padding = new System.Windows.Forms.Padding(2, 1, 0, 0);
            this.checkGreen.Size = new System.Drawing.Size(17, 15);
            this.checkGreen.TabIndex = 2;
            this.checkGreen.Tag = "G";
            this.toolTip1.SetToolTip(this.checkGreen, "Green");
            this.checkGreen.UseVisualStyleBackColor = false;
            // 
            // checkBlue
            // 
            this.checkBlue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkBlue.AutoSize = true;
            this.checkBlue.BackColor = System.Drawing.Color.Blue;
            this.checkBlue.Checked = true;
            this.checkBlue.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBlue.ForeColor = System.Drawing.Color.Blue;
            this.checkBlue.Location = new System.Drawing.Point(52, 3);
            this.checkBlue.Name = "checkBlue";
            this.checkBlue.Padding = new System.Windows.Forms.Padding(2, 1, 0, 0);
            this.checkBlue.Size = new System.Drawing.Size(17, 15);
            this.checkBlue.TabIndex = 3;
            this.checkBlue.Tag = "B";
            this.toolTip1.SetToolTip(this.checkBlue, "Blue");
            this.checkBlue.UseVisualStyleBackColor = false;
            // 
            // checkAlpha
            // 
            this.checkAlpha.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkAlpha.AutoSize = true;
            this.checkAlpha.BackColor = System.Drawing.Color.DimGray;
            this.checkAlpha.Checked = true;
            this.checkAlpha.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkAlpha.Location = new System.Drawing.Point(75, 3);
            this.checkAlpha.Name = "checkAlpha";
            this.checkAlpha.Padding = new System.Windows.Forms.Padding(2, 1, 0, 0);
            this.checkAlpha.Size = new System.Drawing.Size(17, 15);
            this.checkAlpha.TabIndex = 4;
            this.checkAlpha.Tag = "A";
            this.toolTip1.SetToolTip(this.checkAlpha, "Alpha");
            this.checkAlpha.UseVisualStyleBackColor = false;
            // 
            // chBgColors
            // 
            this.chBgColors.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.chBgColors.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.chBgColors.DropDownHeight = 200;
            this.chBgColors.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.chBgColors.IntegralHeight = false;
            this.chBgColors.Location = new System.Drawing.Point(222, 3);
            this.chBgColors.Name = "chBgColors";
            this.chBgColors.Size = new System.Drawing.Size(44, 21);
            this.chBgColors.TabIndex = 0;
            this.toolTip1.SetToolTip(this.chBgColors, "Couleur d'arrière-plan");
            this.chBgColors.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.chBgColors_DrawItem);
            this.chBgColors.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.chBgColors_MeasureItem);
            this.chBgColors.SelectedIndexChanged += new System.EventHandler(this.chBgColors_SelectedIndexChanged);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miCopyName,
            this.miCopyFullName,
            this.menuItem3,
            this.miConvert,
            this.miConvertATI,
            this.menuItem6,
            this.miConvertDDS,
            this.miExtract});
            // 
            // miCopyName
            // 
            this.miCopyName.Index = 0;
            this.miCopyName.Text = "Copier le nom";
            this.miCopyName.Click += new System.EventHandler(this.miCopyName_Click);
            // 
            // miCopyFullName
            // 
            this.miCopyFullName.Index = 1;
            this.miCopyFullName.Text = "Copier le nom complet";
            this.miCopyFullName.Visible = false;
            this.miCopyFullName.Click += new System.EventHandler(this.miCopyFullName_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.Text = "-";
            // 
            // miConvert
            // 
            this.miConvert.Index = 3;
            this.miConvert.Text = "Convertir en PNG";
            this.miConvert.Click += new System.EventHandler(this.miConvert_Click);
            // 
            // miConvertATI
            // 
            this.miConvertATI.Enabled = false;
            this.miConvertATI.Index = 4;
            this.miConvertATI.Text = "Convertir en un seul PNG";
            this.miConvertATI.Click += new System.EventHandler(this.miConvertATI_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 5;
            this.menuItem6.Text = "-";
            // 
            // miConvertDDS
            // 
            this.miConvertDDS.Enabled = false;
            this.miConvertDDS.Index = 6;
            this.miConvertDDS.Text = "Convertir en DDS";
            this.miConvertDDS.Visible = false;
            // 
            // miExtract
            // 
            this.miExtract.Index = 7;
            this.miExtract.Text = "Extraire";
            this.miExtract.Click += new System.EventHandler(this.miExtract_Click);
            // 
            // thumbsLayout
            // 
            this.thumbsLayout.ColumnCount = 1;
            this.thumbsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.thumbsLayout.Controls.Add(this.pictureViewerATI, 0, 1);
            this.thumbsLayout.Controls.Add(this.pictureViewer, 0, 0);
            this.thumbsLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.thumbsLayout.Location = new System.Drawing.Point(0, 27);
            this.thumbsLayout.Name = "thumbsLayout";
            this.thumbsLayout.RowCount = 2;
            this.thumbsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.thumbsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.thumbsLayout.Size = new System.Drawing.Size(269, 292);
            this.thumbsLayout.TabIndex = 2;
            // 
            // pictureSaveImageMenu
            // 
            this.pictureSaveImageMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miSaveImageAs});
            // 
            // miSaveImageAs
            // 
            this.miSaveImageAs.Index = 0;
            this.miSaveImageAs.Text = "Enregistrer sous ...";
            this.miSaveImageAs.Click += new System.EventHandler(this.miSaveImageAs_Click);
            // 
            // PreviewPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.thumbsLayout);
            this.Controls.Add(this.rootLayout);
            this.Controls.Add(this.settingsLayout);
            this.Name = "PreviewPane";
            this.Size = new System.Drawing.Size(269, 450);
            this.rootLayout.ResumeLayout(false);
            this.rootLayout.PerformLayout();
            this.descLayout.ResumeLayout(false);
            this.descLayout.PerformLayout();
            this.settingsLayout.ResumeLayout(false);
            this.settingsLayout.PerformLayout();
            this.channelsLayout.ResumeLayout(false);
            this.channelsLayout.PerformLayout();
            this.thumbsLayout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel rootLayout;
        private System.Windows.Forms.TableLayoutPanel descLayout;
        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.TextBox lbNameValue;
        private System.Windows.Forms.Label lbType;
        private System.Windows.Forms.TextBox lbTypeValue;
        private System.Windows.Forms.Label lbDimension;
        private System.Windows.Forms.TextBox lbDimensionValue;
        private SeldaZa.Windows.Forms.PictureViewer pictureViewer;
        private System.Windows.Forms.FlowLayoutPanel channelsLayout;
        private System.Windows.Forms.CheckBox checkRed;
        private System.Windows.Forms.CheckBox checkGreen;
        private System.Windows.Forms.CheckBox checkBlue;
        private System.Windows.Forms.CheckBox checkAlpha;
        private System.Windows.Forms.ComboBox chBgColors;
        private SeldaZa.Windows.Forms.PictureViewer pictureViewerATI;
        private System.Windows.Forms.Label lbFormat;
        private System.Windows.Forms.TextBox lbFormatValue;
        private SeldaZa.Windows.Forms.ContextMenuEx contextMenu1;
        private System.Windows.Forms.MenuItem miCopyName;
        private System.Windows.Forms.MenuItem miCopyFullName;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem miConvert;
        private System.Windows.Forms.MenuItem miConvertATI;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem miConvertDDS;
        private System.Windows.Forms.MenuItem miExtract;
        private System.Windows.Forms.TextBox lbCountValue;
        private System.Windows.Forms.Label lbCount;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel settingsLayout;
        private System.Windows.Forms.TableLayoutPanel thumbsLayout;
        private System.Windows.Forms.Button btnOptions;
        private System.Windows.Forms.ContextMenu pictureSaveImageMenu;
        private System.Windows.Forms.MenuItem miSaveImageAs;
    }
}
