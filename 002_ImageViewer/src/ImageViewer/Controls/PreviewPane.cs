/*
 * Shows an image, and optionally a second one in a lower row, together with read-only text fields
 * for name, type, format, dimension and count, and raises events that its host handles to copy,
 * convert, restore or extract the image. Clicking inside an image opens it in an
 * ImageViewerDialog, and right-clicking offers a Save As item that raises ConvertImage or
 * RestoreImage depending on which viewer was clicked. A combo box of named colors sets the
 * viewers' background, where an alpha-zero choice falls back to the checkerboard colors kept in
 * DefaultCheckerColor and DefaultBoardColor. ApplyTheme and ResetTheme switch the options menu
 * between owner-drawn themed items, with a native menu background set through SetMenuInfo, and the
 * default system look.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using SeldaZa;
using SeldaZa.Drawing;
using SeldaZa.Windows.Forms;
using SeldaZa.IO;

using ImageViewer;
using ImageViewer.Themes;
using ImageViewer.Dialogs;
using System.Linq;

namespace ImageViewer.Controls
{
    public partial class PreviewPane : UserControl
    {
        /// <summary>
        /// Guards settheme and unsettheme so each native menu change runs only once per switch and
        /// repeated calls do nothing.
        /// </summary>
        bool STATE_themeset = false;

        /// <summary>
        /// Orders colors by alpha, then hue, saturation and brightness, so an alpha-zero color such
        /// as Transparent sorts ahead of every opaque one. For example, Red (hue 0) comes before
        /// Green (hue 120) when both are opaque.
        /// </summary>
        private class StandardColorComparer : IComparer<Color>, IComparer
        {
            public int Compare(object x, object y)
            {
                // Lets Array.Sort use this comparer on the object array that GetConstants returns.
                return Compare((Color)x, (Color)y);
            }

            public int Compare(Color color, Color color2)
            {
                try
                {
                    if (color.A < color2.A)
                        return -1;
                    else if (color.A > color2.A)
                        return 1;
                    else if (color.GetHue() < color2.GetHue())
                        return -1;
                    else if (color.GetHue() > color2.GetHue())
                        return 1;
                    else if (color.GetSaturation() < color2.GetSaturation())
                        return -1;
                    else if (color.GetSaturation() > color2.GetSaturation())
                        return 1;
                    else if (color.GetBrightness() < color2.GetBrightness())
                        return -1;
                    else if (color.GetBrightness() > color2.GetBrightness())
                        return 1;
                }
                catch { } // who knows what might happen
                // Reached when all four keys are equal, or when any exception is thrown; either
                // way the pair counts as equal.
                return 0;
            }
        }

        /// <summary>
        /// Width in pixels kept free at the left of each owner-drawn menu item; the text and
        /// separators are shifted right by this amount.
        /// </summary>
        int menuitem_margin = 24;
        /// <summary>
        /// Extra width in pixels added at the right of each measured menu item.
        /// </summary>
        int menuitem_right = 24;

        public PreviewPane()
        {
            InitializeComponent();

            // Captured from the viewer before InitColors and the selection below, because
            // selecting an alpha-zero color in chBgColors_SelectedIndexChanged reads these
            // defaults.
            DefaultCheckerColor = pictureViewer.CheckerColor;
            DefaultBoardColor = pictureViewer.BoardColor;

            // No second image exists yet, so this collapses the lower viewer row and disables the
            // single-PNG menu item.
            TogglePreview2();
            InitColors();

            if (chBgColors.Items.Count > 0)
            {
                // After sorting, index 0 is the lowest-alpha color, so the pane opens on the
                // checkerboard background.
                chBgColors.SelectedIndex = 0;
            }
            else
            {
                chBgColors.Enabled = false;
            }

            UpdateLocale();
        }

        void UpdateLocale()
        {
            // The designer texts are French, so they stay when the UI culture's native name starts
            // with "fr" (e.g. "français (France)"); any other culture takes the texts from
            // Strings.
            if (System.Globalization.CultureInfo.CurrentUICulture.NativeName.StartsWith("fr"))
                return;

            var fs = Strings.Field_Separator;
            lbName.Text = Strings.Name + fs;
            lbType.Text = Strings.Type + fs;
            lbFormat.Text = Strings.Format + fs;
            lbDimension.Text = Strings.Size + fs;
            lbCount.Text = Strings.Count + fs;

            miCopyName.Text = Strings.Cmd_CopyName;
            miCopyFullName.Text = Strings.Cmd_CopyFullName;
            miConvert.Text = Strings.ACTION_ConvertToPNG;
            miConvertATI.Text = Strings.Cmd_ConvertATI;
            miConvertDDS.Text = Strings.Cmd_ConvertToDDS;
            miExtract.Text = Strings.Cmd_Extract;
            miSaveImageAs.Text = Strings.Cmd_SaveAs;

            toolTip1.SetToolTip(btnOptions, Strings.Options);
            toolTip1.SetToolTip(chBgColors, Strings.bgcolor);
        }

        /// <summary>
        /// Only the viewers inside thumbsLayout and the buttons inside descLayout are restyled. It
        /// also replaces the default checker colors, which are read again the next time the
        /// background color selection changes.
        /// </summary>
        public void ApplyTheme()
        {
            var theme = Theme.CurrentTheme;

            BackColor = theme.WorkColor;

            var views = thumbsLayout.Controls.OfType<PictureViewer>();

            DefaultCheckerColor = theme.CheckerColor;
            DefaultBoardColor = theme.CheckerBoardColor;
            foreach (var pViewer in views)
            {
                pViewer.BackColor = theme.EditColor;
                pViewer.CheckerColor = theme.CheckerColor;
                pViewer.BoardColor = theme.CheckerBoardColor;
            }

            foreach (var btn in descLayout.Controls.OfType<Button>())
            {
                // btnOptions has an image but no text, so it takes the else branch and keeps its
                // flat, borderless look with only the hover and press colors changed.
                if (btn.Text != "")
                {
                    btn.BackColor = theme.MainColor;
                    btn.FlatStyle = FlatStyle.Flat;
                    btn.FlatAppearance.BorderColor = Color.DimGray;
                    btn.FlatAppearance.MouseDownBackColor = theme.SelectedColor;
                    btn.FlatAppearance.MouseOverBackColor = theme.ButtonHotColor;
                }
                else
                {
                    btn.FlatAppearance.BorderColor = Color.DimGray;
                    btn.FlatAppearance.MouseDownBackColor = theme.ButtonHotColor;
                    btn.FlatAppearance.MouseOverBackColor = theme.ButtonHotColor;
                }
            }

            settheme();

            // Turns on owner drawing for every item now; ContextMenu1_Popup repeats this each time
            // the menu opens.
            InitMenuItemsOwnerDraw(contextMenu1);
        }

        /// <summary>
        /// Undoes ApplyTheme's menu changes only; the colors set on the pane and viewers stay as
        /// they are.
        /// </summary>
        public void ResetTheme()
        {
            unsettheme();

            UninitMenuItemsOwnerDraw(contextMenu1);
        }

        /// <summary>
        /// Hidden from designer serialization, so they are set only at run time: from the viewer in
        /// the constructor or from the theme in ApplyTheme.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color DefaultCheckerColor { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color DefaultBoardColor { get; set; }

        #region Properties
        /// <summary>
        /// The main viewer's image. Setting a non-null image gives the viewer a hand cursor only
        /// while it still has the default cursor, so a custom cursor is kept; setting null clears
        /// the cursor.
        /// </summary>
        [DefaultValue(null)]
        public Image Image
        {
            get { return pictureViewer.Image; }
            set {
                this.pictureViewer.Image = value;
                if (value != null) {
                    if (this.pictureViewer.Cursor == Cursors.Default) {
                        this.pictureViewer.Cursor = SeldaZa.Windows.Forms.GlobalCursorFixer.NativeHand;
                    }
                }
                else {
                    this.pictureViewer.Cursor = null;
                }
            }
        }

        /// <summary>
        /// Same cursor rules as Image, for the lower viewer, and setting it also shows or hides the
        /// lower row through TogglePreview2.
        /// </summary>
        [DefaultValue(null)]
        public Image ImageATI
        {
            get { return pictureViewerATI.Image; }
            set
            {
                this.pictureViewerATI.Image = value;
                if (value != null) {
                    if (this.pictureViewerATI.Cursor == Cursors.Default) {
                        this.pictureViewerATI.Cursor = SeldaZa.Windows.Forms.GlobalCursorFixer.NativeHand;
                    }
                }
                else {
                    this.pictureViewerATI.Cursor = null;
                }
                TogglePreview2();
            }
        }

        public string ImageName
        {
            get { return lbNameValue.Text; }
            set { lbNameValue.Text = value; }
        }

        public string ImageType
        {
            get { return lbTypeValue.Text; }
            set { lbTypeValue.Text = value; }
        }

        public string ImageFormat
        {
            get { return lbFormatValue.Text; }
            set { lbFormatValue.Text = value; }
        }

        public string ImageDimension
        {
            get { return lbDimensionValue.Text; }
            set { lbDimensionValue.Text = value; }
        }

        public string ImageCount
        {
            get { return lbCountValue.Text; }
            set { lbCountValue.Text = value; }
        }

        /// <summary>
        /// Enables or disables both copy items and the options button together; the getter reports
        /// only the first copy item.
        /// </summary>
        public bool IsCopyNameEnabled
        {
            get { return miCopyName.Enabled; }
            set
            {
                miCopyName.Enabled = miCopyFullName.Enabled = value;
                btnOptions.Enabled = value;
            }
        }

        /// <summary>
        /// The single-PNG item can only be enabled when a second image exists: true with ImageATI
        /// set enables both items, true without ImageATI enables only miConvert, and false disables
        /// both.
        /// </summary>
        public bool IsConvertImageEnabled
        {
            get { return miConvert.Enabled; }
            set { miConvert.Enabled = value;
                    miConvertATI.Enabled = value ? ImageATI != null : value ;
            }
        }
        #endregion

        public void ImageInvalidate()
        {
            this.pictureViewer.Invalidate();
            this.pictureViewerATI.Invalidate();
        }

        /// <summary>
        /// Row 1 of thumbsLayout holds the lower viewer; with an image it gets half the height
        /// (50%), otherwise an absolute height of 0 so the main viewer fills the whole area. Layout
        /// is suspended so both row-style changes apply in one pass.
        /// </summary>
        void TogglePreview2()
        {
            thumbsLayout.SuspendLayout();
            if (pictureViewerATI.Image != null)
            {
                this.pictureViewerATI.Visible = true;
                thumbsLayout.RowStyles[1].SizeType = SizeType.Percent;
                thumbsLayout.RowStyles[1].Height = 50.0F;

                miConvertATI.Enabled = true;
            }
            else
            {
                this.pictureViewerATI.Visible = false;
                thumbsLayout.RowStyles[1].SizeType = SizeType.Absolute;
                thumbsLayout.RowStyles[1].Height = 0.0F;

                miConvertATI.Enabled = false;
            }
            thumbsLayout.ResumeLayout();
        }

        #region Event Handlers
        /// <summary>
        /// CopyImageName is raised by both copy items, ConvertImage by the convert item and by Save
        /// As on the main viewer, and RestoreImage by the single-PNG item and by Save As on the
        /// lower viewer.
        /// </summary>
        public event EventHandler CopyImageName;
        public event EventHandler ConvertImage;
        public event EventHandler RestoreImage;
        public event EventHandler ExtractImage;

        void OnCopyImageName(EventArgs e)
        {
            CopyImageName?.Invoke(this, e);
        }

        void OnConvertImage(EventArgs e)
        {
            ConvertImage?.Invoke(this, e);
        }

        void OnRestoreImage(EventArgs e)
        {
            RestoreImage?.Invoke(this, e);
        }

        void OnExtractImage(EventArgs e)
        {
            ExtractImage?.Invoke(this, e);
        }

        void btnCopyName_Click(object sender, EventArgs e)
        {
            OnCopyImageName(e);
        }

        void btnConvertImage_Click(object sender, EventArgs e)
        {
            OnConvertImage(e);
        }

        void btnRestoreImage_Click(object sender, EventArgs e)
        {
            OnRestoreImage(e);
        }

        /// <summary>
        /// Shared by both viewers, so the viewer comes from sender. The EventArgs are
        /// MouseEventArgs only for mouse clicks; other clicks return. Only a left click that lands
        /// inside the drawn image bounds opens the dialog, so clicks on the empty margin do
        /// nothing.
        /// </summary>
        void pictureViewer_Click(object sender, EventArgs e)
        {
            if (!(e is MouseEventArgs ee))
                return;

            if ((ee.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                var pv = sender as PictureViewer;
                if (pv.Image != null)
                {
                    if (pv.ImageBounds.Contains(ee.Location))
                    {
                        var ivd = new ImageViewerDialog() { Image = pv.Image };
                        ivd.ShowDialog(this);
                    }
                }
            }
        }

        /// <summary>
        /// The menu is shown on every right click, but Save As is enabled only when the viewer has
        /// an image and the click is inside its bounds. Passing the viewer to Show is what lets
        /// miSaveImageAs_Click find it again through SourceControl.
        /// </summary>
        private void pictureViewer_MouseUp(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
            {
                var pv = sender as PictureViewer;

                miSaveImageAs.Enabled = (pv.Image != null && pv.ImageBounds.Contains(e.Location));

                pictureSaveImageMenu.Show(pv, e.Location);
            }
        }
        #endregion

        /// <summary>
        /// Fills the background combo with the named Color values, sorted by StandardColorComparer.
        /// </summary>
        void InitColors()
        {
            var colors = GetConstants(typeof(Color));
            Array.Sort(colors, new StandardColorComparer());

            chBgColors.Items.AddRange(colors);
        }

        /// <summary>
        /// The mask combines FamANDAssem and Family, whose bits together equal Public, with Static,
        /// so only public static getters of type Color pass, like Color.Red. Static properties are
        /// read with a null target and no index arguments.
        /// </summary>
        private object[] GetConstants(Type enumType)
        {
            const MethodAttributes hasToBe = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Static;
            PropertyInfo[]          properties = enumType.GetProperties();
            ArrayList               list = new ArrayList();

            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo info = properties[i];
                if (info.PropertyType == typeof(Color))
                {
                    MethodInfo getMethod = info.GetGetMethod();
                    if ((getMethod != null) && ((getMethod.Attributes & hasToBe) == hasToBe))
                    {
                        object[] empty = null;
                        list.Add(info.GetValue(null, empty));
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Draws each entry as a swatch with a black border. Entries in the dropdown list get the
        /// state's background first (the highlight when selected) and are inset by one pixel so
        /// that background shows as a frame; the closed box's edit area uses the combo's own back
        /// color and is not inset.
        /// </summary>
        void chBgColors_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0) return;

            var cb = sender as ComboBox;

            if ((e.State & DrawItemState.ComboBoxEdit) == 0)
            {
                using (SolidBrush brush = new SolidBrush(e.BackColor))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(cb.BackColor))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }


            Rectangle rect = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
            if ((e.State & DrawItemState.ComboBoxEdit) == 0)
            {
                rect.Inflate(-1, -1);
            }
            Color col = (Color)cb.Items[e.Index];

            // Alpha-zero colors are shown as a white field with 4-pixel silver squares, clipped
            // one pixel inside the swatch so the squares stay clear of the border.
            if (col.A == 0)
            {
                Rectangle b = rect;

                b.Inflate(-1, -1);
                e.Graphics.SetClip(b);

                using (var bgBrush = new SolidBrush(Color.White))
                {
                    e.Graphics.FillRectangle(bgBrush, rect);
                }

                using (var checkerBrush = new SolidBrush(Color.Silver))
                {
                    Rectangle cb_rect = new Rectangle(b.X, b.Y, 4, 4);

                    // Each row steps 8 pixels, and every other row is offset by 4, so rows start
                    // at x = 0, 8, 16 and then 4, 12, 20 relative to the clip, forming a
                    // checkerboard.
                    for (int j = 0; cb_rect.Y < (b.Y + b.Height); )
                    {
                        while (cb_rect.X < (b.X + b.Width))
                        {
                            e.Graphics.FillRectangle(checkerBrush, cb_rect);
                            cb_rect.X += 8;
                        }
                        j++;
                        cb_rect.X = b.X + (j & 1) * 4;
                        cb_rect.Y += 4;
                    }
                }
                e.Graphics.ResetClip();
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(col))
                {
                    e.Graphics.FillRectangle(brush, rect);
                }
            }
            // DrawRectangle covers width + 1 by height + 1 pixels, so shrinking by one keeps the
            // border inside the item bounds.
            rect.Width -= 1;
            rect.Height -= 1;

            using (Pen pen = new Pen(Color.Black))
            {
                e.Graphics.DrawRectangle(pen, rect);
            }
        }

        void chBgColors_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // Adds 2 pixels to each entry, leaving room for the one-pixel inset on each side of a
            // list swatch.
            e.ItemHeight = chBgColors.ItemHeight + 2;
        }

        /// <summary>
        /// No selection is treated as Transparent. An alpha-zero color restores the default
        /// checkerboard colors on both viewers; any other color is set as both checker and board
        /// color, so the background is drawn as one solid color.
        /// </summary>
        void chBgColors_SelectedIndexChanged(object sender, EventArgs e)
        {
            Color selColor = (chBgColors.SelectedIndex == -1) ? Color.Transparent : (Color)chBgColors.SelectedItem;

            if (selColor.A == 0)
            {
                pictureViewer.ResetBoardColor();
                pictureViewer.ResetCheckerColor();

                pictureViewerATI.ResetBoardColor();
                pictureViewerATI.ResetCheckerColor();

                pictureViewer.BoardColor = DefaultBoardColor;
                pictureViewer.CheckerColor = DefaultCheckerColor;

                pictureViewerATI.BoardColor = DefaultBoardColor;
                pictureViewerATI.CheckerColor = DefaultCheckerColor;
            }
            else
            {
                pictureViewer.BoardColor = selColor;
                pictureViewer.CheckerColor = selColor;

                pictureViewerATI.BoardColor = selColor;
                pictureViewerATI.CheckerColor = selColor;
            }
        }

        /// <summary>
        /// Anchors the menu at the button's bottom-right corner and opens it below and to the left,
        /// so its right edge lines up with the button.
        /// </summary>
        void button1_Click(object sender, EventArgs e)
        {
            contextMenu1.Show(btnOptions
                , new Point(btnOptions.Width, btnOptions.Height)
                , ToolStripDropDownDirection.BelowLeft
            );
        }

        void miCopyName_Click(object sender, EventArgs e)
        {
            OnCopyImageName(e);
        }

        void miCopyFullName_Click(object sender, EventArgs e)
        {
            OnCopyImageName(e);
        }

        void miConvert_Click(object sender, EventArgs e)
        {
            OnConvertImage(e);
        }


        /// <summary>
        /// Raises RestoreImage, the same event as Save As on the lower viewer.
        /// </summary>
        void miConvertATI_Click(object sender, EventArgs e)
        {
            OnRestoreImage(e);
        }

        void miExtract_Click(object sender, EventArgs e)
        {
            OnExtractImage(e);
        }

        void miSaveImageAs_Click(object sender, EventArgs e)
        {
            // The item's parent is pictureSaveImageMenu, whose SourceControl is the viewer it was
            // shown over, so one handler serves both viewers.
            var pvs = (sender as MenuItem).Parent as ContextMenu;

            var ctl = pvs.SourceControl;
            if (ctl != null)
            {
                if (ctl == this.pictureViewer)
                    OnConvertImage(e);
                else if (ctl == this.pictureViewerATI)
                    OnRestoreImage(e);
            }
        }

        /// <summary>
        /// The value text boxes are borderless, so giving them the panel's back color makes them
        /// read as labels on that panel.
        /// </summary>
        private void descLayout_BackColorChanged(object sender, EventArgs e)
        {
            Color bkcolor = descLayout.BackColor;

            lbNameValue.BackColor = bkcolor;
            lbTypeValue.BackColor = bkcolor;
            lbFormatValue.BackColor = bkcolor;
            lbDimensionValue.BackColor = bkcolor;
            lbCountValue.BackColor = bkcolor;
        }

        private void topLayout_EnabledChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The channel check boxes are recolored whenever the panel's background changes, based on
        /// whether the panel is enabled.
        /// </summary>
        private void topLayout_BackColorChanged(object sender, EventArgs e)
        {
            UpdateCheckColors(channelsLayout.Enabled);
        }

        #region Override Methods
        /// <summary>
        /// Pushes the pane's fore color into the read-only value text boxes so they follow the pane
        /// like the labels do.
        /// </summary>
        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);

            lbNameValue.ForeColor = this.ForeColor;
            lbFormatValue.ForeColor = this.ForeColor;
            lbTypeValue.ForeColor = this.ForeColor;
            lbDimensionValue.ForeColor = this.ForeColor;
            lbCountValue.ForeColor = this.ForeColor;
        }
        #endregion

        /// <summary>
        /// When disabled, each channel color is mixed with the panel background. The amount is
        /// max(0.5, brightness) × 0.9, so it lies between 0.45 and 0.9: brightness 0.2 gives 0.45,
        /// a white background (brightness 1) gives 0.9.
        /// </summary>
        void UpdateCheckColors(bool enabled)
        {
            if (enabled)
            {
                checkRed.BackColor = Color.Red;
                checkGreen.BackColor = Color.Green;
                checkBlue.BackColor = Color.Blue;
                checkAlpha.BackColor = Color.DimGray;
            }
            else
            {
                Color backColor = channelsLayout.BackColor;
                float amount = Math.Max(0.5f, backColor.GetBrightness()) * 0.9f;

                checkRed.BackColor = ColorMixer.Mix(Color.Red, backColor, amount);
                checkGreen.BackColor = ColorMixer.Mix(Color.Green, backColor, amount);
                checkBlue.BackColor = ColorMixer.Mix(Color.Blue, backColor, amount);
                checkAlpha.BackColor = ColorMixer.Mix(Color.DimGray, backColor, amount);
            }
        }

        void settheme()
        {
            if (STATE_themeset)
                return; // no effect
            STATE_themeset = true;
            // Sets the native menu background to a solid brush in the theme's work color, applied
            // to submenus as well, so areas the owner-drawn items don't paint still match the
            // theme.
            Standards.MENUINFO mi = new Standards.MENUINFO();
            mi.cbSize = (uint)Marshal.SizeOf(typeof(Standards.MENUINFO));
            // ColorTranslator.ToOle gives the Win32 COLORREF form that CreateSolidBrush expects.
            mi.hbrBack = Standards.CreateSolidBrush((uint)ColorTranslator.ToOle(Theme.CurrentTheme.WorkColor));
            mi.fMask = Standards.MIM.MIM_BACKGROUND | Standards.MIM.MIM_APPLYTOSUBMENUS;
            // The Popup handler is removed twice before being added, so exactly one subscription
            // remains however many times it was attached before.
            var res = Standards.SetMenuInfo(contextMenu1.Handle, ref mi);
            (contextMenu1 as ContextMenu).Popup -= ContextMenu1_Popup;
            (contextMenu1 as ContextMenu).Popup -= ContextMenu1_Popup;
            (contextMenu1 as ContextMenu).Popup += ContextMenu1_Popup;

            if (res == false)
            {
                int err = Marshal.GetLastWin32Error();
            }
        }

        void unsettheme()
        {
            if (STATE_themeset == false)
                return;
            STATE_themeset = false;
            Standards.MENUINFO mi = new Standards.MENUINFO();
            mi.cbSize = (uint)Marshal.SizeOf(typeof(Standards.MENUINFO));
            // A zero brush handle with the background mask gives the menu back its default system
            // background.
            mi.hbrBack = IntPtr.Zero;
            mi.fMask = Standards.MIM.MIM_BACKGROUND | Standards.MIM.MIM_APPLYTOSUBMENUS;
            var res = Standards.SetMenuInfo(contextMenu1.Handle, ref mi);
            (contextMenu1 as ContextMenu).Popup -= ContextMenu1_Popup;
            (contextMenu1 as ContextMenu).Popup -= ContextMenu1_Popup;

            if (res == false)
            {
                int err = Marshal.GetLastWin32Error();
            }
        }

        /// <summary>
        /// Reapplies owner drawing each time the menu opens, so items that are not yet owner-drawn
        /// by then get the themed handlers too.
        /// </summary>
        void ContextMenu1_Popup(object sender, EventArgs e)
        {
            var theme = Theme.CurrentTheme;
            if (theme == null)
                return;

            InitMenuItemsOwnerDraw(sender as Menu);
        }

        /// <summary>
        /// Separators are 7 by 80 pixels. Other items are the text height plus 8, and the text
        /// width plus 8 + menuitem_margin + 8 + menuitem_right; e.g. text 100 pixels wide gives
        /// 164. A visible shortcut adds the width of its key text.
        /// </summary>
        void MenuItem_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            var theme = Theme.CurrentTheme;
            if (theme == null)
                return;

            var mi = sender as MenuItem;

            var size = TextRenderer.MeasureText(mi.Text, SystemFonts.MenuFont, Size.Empty, TextFormatFlags.NoPadding);

            if (mi.Text == "-")
            {
                e.ItemHeight = 7;
                e.ItemWidth = 80;
            }
            else
            {
                e.ItemHeight = size.Height + 4 + 4;
                e.ItemWidth = size.Width + 8 + menuitem_margin + 8 + menuitem_right;

                if (mi.ShowShortcut && mi.Shortcut != Shortcut.None)
                {
                    size = TextRenderer.MeasureText(new KeysConverter().ConvertToString((Keys)mi.Shortcut), SystemFonts.MenuFont, Size.Empty, TextFormatFlags.NoPadding);
                    e.ItemWidth += size.Width;
                }
            }
        }

        /// <summary>
        /// Fills the item with the theme's main color when selected and its work color otherwise,
        /// then draws text, submenu arrow and shortcut over that same color. Any exception while
        /// drawing is swallowed, so the item stays as far as it was painted.
        /// </summary>
        void MenuItem_DrawItem(object sender, DrawItemEventArgs e)
        {
            try
            {
                var theme = Theme.CurrentTheme;
                if (theme == null)
                    return;

                var rc = e.Bounds;
                rc.Inflate(2, 2);

                Color clr;
                if ((e.State & DrawItemState.Selected) != 0)
                {
                    clr = theme.MainColor;
                    using (var brush = new SolidBrush(clr))
                    {
                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                }
                else
                {
                    clr = theme.WorkColor;
                    using (var brush = new SolidBrush(clr))
                    {
                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                }

                rc.Inflate(-2, -2);

                var theMenu = sender as MenuItem;

                {
                    // A separator is a one-pixel line at mid-height: the vertical inset of half
                    // the height moves the top to the middle (height 7 gives an offset of 3), and
                    // it starts menuitem_margin pixels in from the left.
                    if (theMenu.Text == "-")
                    {
                        rc = e.Bounds;
                        rc.Inflate(-5, -rc.Height / 2);
                        rc.X += menuitem_margin;
                        rc.Width -= menuitem_margin;

                        using (var pen = new Pen(Color.FromArgb(50, 50, 50)))
                        {
                            e.Graphics.DrawLine(pen, rc.X, rc.Y, rc.Right, rc.Y);
                        }
                    }
                    else
                    {
                        // The text sits 4 pixels in from each edge plus menuitem_margin on the
                        // left, and is gray when the item is disabled.
                        rc = e.Bounds;
                        rc.Inflate(-4, -4);
                        rc.X += menuitem_margin;
                        rc.Width -= menuitem_margin;

                        var flags = TextFormatFlags.VerticalCenter;

                        // NoAccelerator means the keyboard cues are hidden, so the & prefix
                        // underline is hidden too.
                        if ((e.State & DrawItemState.NoAccelerator) == DrawItemState.NoAccelerator)
                        {
                            flags |= TextFormatFlags.HidePrefix;
                        }
                        TextRenderer.DrawText(e.Graphics, theMenu.Text, e.Font, rc, (e.State & DrawItemState.Disabled) != DrawItemState.Disabled ? theme.ForeColor : Color.Gray, clr, flags);
                    }

                    // Submenu arrows are drawn in the rightmost 12 pixels of the item.
                    if (theMenu.IsParent)
                    {
                        Rectangle bounds = e.Bounds;
                        bounds.X = bounds.Right - 12;
                        bounds.Width = 12;
                        ControlPaint.DrawMenuGlyph(e.Graphics
                            , bounds, MenuGlyph.Arrow, (e.State & DrawItemState.Disabled) != DrawItemState.Disabled ? theme.ForeColor : Color.Gray, clr);
                        // The arrow area is excluded from the clip region, so the system does not
                        // draw its own submenu arrow over the themed one.
                        // Handed back at once: unlike .NET's, Mono's Graphics keeps the DC busy when disposed.
                        IntPtr hdc = e.Graphics.GetHdc();
                        Standards.ExcludeClipRect(hdc, bounds.X, bounds.Y, bounds.Right, bounds.Bottom);
                        e.Graphics.ReleaseHdc(hdc);
                    }

                    // The shortcut text is right-aligned 4 + 8 pixels in from the item's right
                    // edge.
                    if (theMenu.ShowShortcut && theMenu.Shortcut != Shortcut.None)
                    {
                        var rcshortcut = e.Bounds;
                        rcshortcut.Inflate(-4, -4);
                        rcshortcut.Width -= 8;

                        var shortcutKey = new KeysConverter().ConvertToString((Keys)theMenu.Shortcut);
                        TextRenderer.DrawText(e.Graphics, shortcutKey, e.Font, rcshortcut, (e.State & DrawItemState.Disabled) != DrawItemState.Disabled ? theme.ForeColor : Color.Gray, clr, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Walks the whole menu tree. Each handler is removed before it is added so an item never
        /// holds two copies, and items that are already owner-drawn are left alone, which keeps
        /// repeated calls from ApplyTheme and Popup harmless.
        /// </summary>
        void InitMenuItemsOwnerDraw(Menu menu)
        {
            if (menu == null)
                return;

            for (int i = 0; i < menu.MenuItems.Count; i++)
            {
                MenuItem miSubMenu = menu.MenuItems[i];
                if (miSubMenu.OwnerDraw == false)
                {
                    miSubMenu.MeasureItem -= MenuItem_MeasureItem;
                    miSubMenu.MeasureItem += MenuItem_MeasureItem;

                    miSubMenu.DrawItem -= MenuItem_DrawItem;
                    miSubMenu.DrawItem += MenuItem_DrawItem;

                    miSubMenu.OwnerDraw = true;
                }

                InitMenuItemsOwnerDraw(miSubMenu);
            }
        }

        /// <summary>
        /// Mirrors InitMenuItemsOwnerDraw on the whole tree: only owner-drawn items are switched
        /// back and lose both handlers.
        /// </summary>
        void UninitMenuItemsOwnerDraw(Menu menu)
        {
            if (menu == null)
                return;

            for (int i = 0; i < menu.MenuItems.Count; i++)
            {
                MenuItem miSubMenu = menu.MenuItems[i];
                if (miSubMenu.OwnerDraw == true)
                {
                    miSubMenu.OwnerDraw = false;

                    miSubMenu.MeasureItem -= MenuItem_MeasureItem;
                    miSubMenu.DrawItem -= MenuItem_DrawItem;
                }

                UninitMenuItemsOwnerDraw(miSubMenu);
            }
        }
    }
}
