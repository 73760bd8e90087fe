/*
 * Shows one image in a PictureViewer, with a toolbar along the bottom, and paints an information
 * column (name, type, thumbnail, pixel format, dimensions, byte size) to its right when the
 * control is wide enough. An image comes in through the Image property, the two LoadImageFrom
 * overloads or the BrowseImage event, and each of these paths runs OnImageChanged, which rebuilds
 * the cached size, thumbnail and display strings and resyncs the size toggle button. The
 * showInfoPanel bit field is shared by OnShowInfoPanelChanged, OnResize and OnPaint: bit 0x1 means
 * the column is requested, and bit 0x2 means the current width leaves room for it. Toolbar clicks,
 * zoom menu items and PictureViewer events keep the zoom label, the checked menu item and the
 * fit/full-size toggle in step with the viewer's SizeMode and ImageScale. Labels come from
 * ApplyLocalization, which lays LocalizationStrings over built-in English or French defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using SeldaZa.IO;
using SeldaZa_ = SeldaZa;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// User control that stacks pictureViewer1 over panel1, which is docked to the bottom and holds
    /// the toolbar; the information column is drawn directly on the control's own surface, in the
    /// strip the viewer leaves free on the right.
    /// </summary>
    public class ImageViewer : System.Windows.Forms.UserControl
    {
        // Constants
        private static string defaultLocalizations = "Change the size of the display|Window|Next image|Previous image|Fit to window|Full size";
        /// <summary>
        /// Both tables hold six pipe-separated labels in a fixed order: zoom button, fit menu item,
        /// next, previous, fit toggle text, full-size toggle text. ApplyLocalization indexes them
        /// by position, so a new label must be appended to both tables in the same slot.
        /// </summary>
        private static string frenchLocalizations = "Modifier la taille de l'affichage|Fenêtre|Image suivante|Image précédente|Ajuster à la fenêtre|Taille réelle";

        #region Private Members

        // Images for user interface
        private Image[] bgimages = null;
        /// <summary>
        /// Fallback picture for the thumbnail slot, extracted lazily from imageres.dll on the first
        /// paint without a thumbnail and reused on later paints.
        /// </summary>
        private Image defaultImage = null;

        // Variables pour les informations sur les images
        private Image image = null;
        /// <summary>
        /// Shrunk copy of the image, bounded by the width of the information column and 90 px high;
        /// it is cleared when the image is removed or the column is hidden.
        /// </summary>
        private Image thumb = null;
        /// <summary>
        /// Placeholder when no name is known; OnImageChanged and the stream loader put this same
        /// text back.
        /// </summary>
        private string filename = "Sans-nom";
        /// <summary>
        /// The FileName setter compares against this exact text to decide whether the type should
        /// still be derived from the file extension.
        /// </summary>
        private string fileType = "Inconnu";
        /// <summary>
        /// Pixel format text built in OnImageChanged, for example "24 bits Rgb".
        /// </summary>
        private string imageDepth = "--";
        /// <summary>
        /// Native dimensions formatted as "width x height".
        /// </summary>
        private string imageRes = "--";
        /// <summary>
        /// Raw byte count; fileSize holds the same value as text and is the one that gets painted.
        /// </summary>
        private int fileLength = 0;
        private string fileSize = "--";

        /// <summary>
        /// Row labels drawn in gray in OnPaint; CreateColumnLayout measures all three to size the
        /// label column, so the values column starts after the widest one.
        /// </summary>
        private string[] columns = new string[] { "Pixels :", "Dimensions :", "Taille :" };

        //Variables pour affichage
        private Rectangle columnLayout = Rectangle.Empty;
        /// <summary>
        /// Both layouts are cached relative to the left edge of the information column and reset to
        /// Empty on a font change, which makes the next paint measure them again.
        /// </summary>
        private Rectangle valueLayout = Rectangle.Empty;
        /// <summary>
        /// Bit 0x1 = column requested (the public ShowInfoPanel); bit 0x2 = column actually laid
        /// out because the width allowed it. It starts as requested but not laid out until a resize
        /// or toggle checks the width.
        /// </summary>
        private short showInfoPanel = 0x1;
        /// <summary>
        /// Width taken from the viewer for the column; the column only appears when the client
        /// width is at least 100 plus this value, i.e. 260 px, so the picture keeps at least 100
        /// px.
        /// </summary>
        private int infoPanelWidth = 160;
        /// <summary>
        /// Native image size, compared with pictureViewer1.ImageSize to tell whether Fit mode is
        /// already showing the image at its own size.
        /// </summary>
        private Size cachedImageSize;
        private bool allowinfopanel = true;
        private bool allowrotation = true;
        private bool allowbrowse = false;
        /// <summary>
        /// Records which label the size toggle currently carries, so ApplyLocalization can relabel
        /// it without switching it to the other state.
        /// </summary>
        private bool isToggleFitMode = false;
        /// <summary>
        /// Toggle text for the fit state (slot 4 of the localization table); the button's Text is
        /// compared against this to skip redundant updates.
        /// </summary>
        private string toggletextfit;
        /// <summary>
        /// Toggle text for the full-size state (slot 5 of the localization table).
        /// </summary>
        private string toggletextfull;

        // Info : App is loading an image (FromFile & FromStream)
        private bool loading = false;

        /// <summary>
        /// Pipe-separated overrides set through LocalizationStrings; empty or missing slots keep
        /// the built-in text.
        /// </summary>
        private string localizationStrings;

        #endregion

        #region Constructor, Destructor & Initializer

        /// <summary>
        ///   Classe de base pour un moteur de visualisation et d'edition d'image
        /// </summary>
        public ImageViewer()
        {
            // Required for Windows Form Designer support
            this.InitializeComponent();

            // Renderer is created before layout is suspended but only assigned to the toolbar
            // after the labels are applied.
            ToolStripRenderer r = new ToolStripSystemRendererAero();

            this.SuspendLayout();

            // Must run before ToggleSizeButton below, because the toggle logic compares the button
            // text against toggletextfit and toggletextfull, which are set here.
            ApplyLocalization();

            this.imageToolStrip.Renderer = r;
            // First centering uses panel1's width; it is recomputed below from the control's
            // client width after the font may have changed.
            this.imageToolStrip.Left = (this.panel1.ClientSize.Width - this.imageToolStrip.Width) / 2;
            this.imageToolStrip.DefaultDropDownDirection = ToolStripDropDownDirection.AboveRight;

            // Enable double-buffering
            StyleHelper.EnableDoubleBuffering(this.panel1);

            // On NT-based Windows with major version 6 or higher the font becomes Segoe UI, one
            // point larger than the inherited size.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6)
                this.Font = new Font("Segoe UI", this.Font.Size + 1, this.Font.Style);

            //Read Size of controls
            Size size = this.ClientSize;
            // Centers the toolbar; for example a 468 px client and a 216 px toolbar give a left of
            // (468 - 216) / 2 = 126.
            imageToolStrip.Left = (size.Width - this.imageToolStrip.Width) / 2;
            // The viewer fills everything above the toolbar strip.
            this.pictureViewer1.Height = size.Height - this.imageToolStrip.Height;
            this.pictureViewer1.Top = 0;

            // Passing true sets up the no-image state: if the viewer is in Fit mode, the toggle
            // gets the fit label and is disabled.
            this.ToggleSizeButton(true);
            this.ResumeLayout(false);
            this.PerformLayout();

            //No custom toolstrip background on Windows 8 and later
            if (SeldaZa_.SeldaZaEnvironment.OSVersion.Platform == SeldaZa_.SeldaZaEnvironment.OSVersion.OSPlatform.Windows &&
                SeldaZa_.SeldaZaEnvironment.OSVersion.CompareVersion(SeldaZa_.SeldaZaEnvironment.OSVersion.Windows8Version) >= 0)
                this.imageToolStrip.Paint -= this.imageToolStrip_Paint;
        }

        #endregion
        #region Public Properties

        /// <summary>
        ///   Obtient ou définit une valeur permettant de déterminer que l'utilisateur peut naviguer dans les images
        /// </summary>
        [DefaultValue(false)]
        public bool AllowBrowse
        {
            get { return this.allowbrowse; }
            set
            {
                // Only visibility changes here; whether the buttons are enabled is decided later
                // by OnBrowseImage and OnUpdateBrowseState.
                if (value != this.allowbrowse)
                {
                    this.allowbrowse = value;
                    this.toolBrowsePrev.Visible = value;
                    this.toolBrowseNext.Visible = value;
                }
            }
        }

        /// <summary>
        ///   Obtient ou définit une valeur permettant de déterminer que l'utilisateur peut afficher le volet d'informations
        /// </summary>
        [DefaultValue(true)]
        public bool AllowInfoPanel
        {
            get { return this.allowinfopanel; }
            set
            {
                if (value != this.allowinfopanel)
                {
                    this.allowinfopanel = value;
                    this.toolToggleDisplayInfo.Visible = value;
                    // Turning permission off also hides a shown column; the ShowInfoPanel setter
                    // does the reverse and turns permission back on when asked to show.
                    if (!value && this.ShowInfoPanel)
                        this.ShowInfoPanel = false;
                }
            }
        }

        /// <summary>
        ///   Obtient ou définit une valeur permettant de déterminer que l'utilisateur peut pivoter l'image
        /// </summary>
        [DefaultValue(true)]
        public bool AllowRotation
        {
            get { return this.allowrotation; }
            set
            {
                if (value != this.allowrotation)
                {
                    this.allowrotation = value;
                    // Only visibility is toggled; the buttons start disabled.
                    this.toolRotateLeft.Visible = value;
                    this.toolRotateRight.Visible = value;
                }
            }
        }

        /// <summary>
        ///   Obtient ou définit le nom du fichier dont l'image est issue
        /// </summary>
        [DefaultValue("")]
        public string FileName
        {
            get { return this.filename; }
            set
            {
                // Stores only the bare name, so "C:\pics\cat.png" becomes "cat" and the getter
                // never returns the path or extension.
                this.filename = Path.GetFileNameWithoutExtension(value);
                // The extension is used only while the type is still the placeholder, i.e. when
                // OnImageChanged could not identify the image's RawFormat.
                if (this.fileType == "Inconnu")
                    this.fileType = SeldaZa.ExplorerShellHelper.FileInfoExtensions.GetDefaultFileType(Path.GetExtension(value));

                // While a load is in progress the repaint is left to the loader's finally block,
                // so the control repaints once.
                if (!this.loading) this.Invalidate();
            }
        }


        /// <summary>
        ///   Obtient ou définit la taille du fichier dont l'image est issue
        /// </summary>
        [DefaultValue(0)]
        public int FileSize
        {
            get { return this.fileLength; }
            set
            {
                // Setting the same count again neither reformats nor repaints.
                if (value != this.fileLength)
                {
                    this.fileLength = value;
                    // Formatted with an automatically chosen unit; this text is what OnPaint
                    // shows.
                    this.fileSize = SeldaZa_.IO.FileSizeConverter.ToString((long)value, FileSizeConverter.ByteUnit.Auto);
                    if (!this.loading) this.Invalidate();
                }
            }
        }


        /// <summary>
        ///   Obtient ou définit l'image a afficher
        /// </summary>
        [DefaultValue(null)]
        public Image Image
        {
            get { return this.image; }
            set
            {
                // Callers who set FileName or FileSize should do so after this, because
                // OnImageChanged resets the name to the placeholder and the size to "--".
                this.image = value;
                this.pictureViewer1.Image = value;
                this.OnImageChanged(EventArgs.Empty);
                // A fresh args object is raised so a handler can report the new position (first,
                // last, middle) and the browse buttons follow it.
                this.OnUpdateBrowseState(new ImageViewerBrowseEventArgs());
            }
        }

        /// <summary>
        ///   Obtient ou définit une valeur indiquant si le control doit afficher le volet de previsualisation
        /// </summary>
        [DefaultValue(true)]
        public bool ShowInfoPanel
        {
            // Reads bit 0x1 only; the column may still be hidden for lack of width (bit 0x2 clear)
            // while this returns true.
            get { return (showInfoPanel & 0x1) != 0; }
            set
            {
                if (value != ((showInfoPanel & 0x1) != 0))
                {
                    // Writing 1 or 0 also clears bit 0x2; OnShowInfoPanelChanged then works out
                    // again whether the width allows the column.
                    this.showInfoPanel = (short)(value ? 1 : 0);

                    if (value)
                        this.AllowInfoPanel = true;

                    this.OnShowInfoPanelChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        ///   Obtient ou définit la couleur de fond de la zone d'affichage de l'image
        /// </summary>
        [DefaultValue(typeof(Color), "AppWorkspace")]
        public Color WorkspaceBackColor
        {
            // Pass-through to the viewer; nothing is stored on this control.
            get { return this.pictureViewer1.BackColor; }
            set { this.pictureViewer1.BackColor = value; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        ///   Met à jour les informations affichées lorsque l'image change.
        /// </summary>
        /// <param name="e">Les arguments de l'evenement</param>
        protected virtual void OnImageChanged(EventArgs e)
        {
            // A null image resets every field to its placeholder and disables the toolbar panel.
            if (this.image != null)
            {
                // Cached so later size-mode checks do not have to query the Image object again.
                this.cachedImageSize = this.image.Size;
                this.panel1.Enabled = true;

                // The thumbnail is only built while the column is requested;
                // OnShowInfoPanelChanged builds it when the column is shown later.
                if ((this.showInfoPanel & 0x1) == 0x1)
                {
                    // Width is the strip beside the viewer, e.g. 468 - 308 = 160, so the thumbnail
                    // is shrunk to fit within 160 x 90.
                    Size thumbSize = new Size(this.ClientSize.Width - this.pictureViewer1.Width, 90);
                    this.thumb = SeldaZa.Drawing.ImageTools.GetScaledImage(this.image, thumbSize, SeldaZa.Drawing.ImageScaleMode.Shrink, InterpolationMode.High);
                }

                // The name is reset even for a new image; LoadImageFrom sets FileName after
                // assigning Image for this reason.
                this.filename = "Sans-nom";
                string test;
                // The file type is derived from the image's own format: the format is turned into
                // an extension and the shell helper supplies the type text. In-memory bitmaps and
                // formats not listed keep the placeholder, which lets the FileName setter fill it
                // in from an extension afterwards.
                if (this.image.RawFormat.Equals(ImageFormat.Bmp))
                    test = SeldaZa.ExplorerShellHelper.FileInfoExtensions.GetDefaultFileType(".bmp");
                else if (this.image.RawFormat.Equals(ImageFormat.Emf))
                    test = SeldaZa.ExplorerShellHelper.FileInfoExtensions.GetDefaultFileType(".emf");
                else if (this.image.RawFormat.Equals(ImageFormat.Exif))
                    test = SeldaZa.ExplorerShellHelper.FileInfoExtensions.GetDefaultFileType(".exif");
                else if (this.image.RawFormat.Equals(ImageFormat.Gif))
                    test = SeldaZa.ExplorerShellHelper.FileInfoExtensions.GetDefaultFileType(".gif");
                else if (this.image.RawFormat.Equals(ImageFormat.Icon))
                    test = SeldaZa.ExplorerShellHelper.FileInfoExtensions.GetDefaultFileType(".ico");
                else if (this.image.RawFormat.Equals(ImageFormat.Jpeg))
                    test = SeldaZa.ExplorerShellHelper.FileInfoExtensions.GetDefaultFileType(".jpg");
                else if (this.image.RawFormat.Equals(ImageFormat.MemoryBmp))
                    test = "Inconnu";
                else if (this.image.RawFormat.Equals(ImageFormat.Png))
                    test = SeldaZa.ExplorerShellHelper.FileInfoExtensions.GetDefaultFileType(".png");
                else if (this.image.RawFormat.Equals(ImageFormat.Tiff))
                    test = SeldaZa.ExplorerShellHelper.FileInfoExtensions.GetDefaultFileType(".tiff");
                else if (this.image.RawFormat.Equals(ImageFormat.Wmf))
                    test = SeldaZa.ExplorerShellHelper.FileInfoExtensions.GetDefaultFileType(".wmf");
                else
                    test = "Inconnu";
                this.fileType = test;
                // The enum name is rewritten for display, e.g. Format24bppRgb becomes "24 bits
                // Rgb" and Format8bppIndexed becomes "8 bits Indexé".
                this.imageDepth = this.image.PixelFormat.ToString().Replace("Format", string.Empty).Replace("bpp", " bits ").Replace("Indexed", "Indexé");
                // For example a 1920 by 1080 image gives "1920 x 1080".
                this.imageRes = this.cachedImageSize.Width.ToString() + " x " + this.cachedImageSize.Height.ToString();
                // The size is unknown until a loader or the FileSize setter supplies it after this
                // method returns.
                this.fileSize = "--";

                // With an image present the toggle is reevaluated against the new native size.
                this.ToggleSizeButton(false);
            }
            else
            {
                this.cachedImageSize = Size.Empty;
                this.panel1.Enabled = false;
                this.thumb = null;

                this.filename = "Sans-nom";
                this.fileType = "Inconnu";
                this.imageDepth = "--";
                this.imageRes = "--";
                this.fileLength = 0;
                this.fileSize = "--";

                // Without an image, true puts the toggle into its disabled fit state.
                this.ToggleSizeButton(true);
            }

            // Suppressed during LoadImageFrom, which invalidates once when it finishes.
            if (!this.loading) this.Invalidate();
        }

        /// <summary>
        ///   Affiche ou masque le volet d'informations.
        /// </summary>
        /// <param name="e">Les arguments de l'evenement</param>
        protected virtual void OnShowInfoPanelChanged(EventArgs e)
        {
            // Runs both when the column is requested and when it is dismissed; only the requested
            // branch checks the width.
            if ((this.showInfoPanel & 0x1) == 0x1)
            {
                // The button's icon and text are swapped to offer the opposite action; the text
                // swap only affects labels containing the French words being replaced.
                this.toolToggleDisplayInfo.Image = ImageViewerResources.picview_PropHide2;
                this.toolToggleDisplayInfo.Text = this.toolToggleDisplayInfo.Text.Replace("Masquer", "Afficher");
                Size size = this.ClientSize;
                // With infoPanelWidth 160 the column needs a client width of at least 260 px.
                if (size.Width >= (100 + this.infoPanelWidth))
                {
                    // Marks the column as laid out; OnResize reads this bit to detect when the
                    // width crosses the threshold.
                    this.showInfoPanel |= (0x2);
                    this.pictureViewer1.Width = size.Width - this.infoPanelWidth;

                    // A thumbnail is built here if OnImageChanged skipped it because the column
                    // was hidden; here it is made 6 px narrower than the column.
                    if (this.thumb == null && this.image != null)
                    {
                        Size thumbSize = new Size(size.Width - this.pictureViewer1.Width - 6, 90);
                        this.thumb = SeldaZa.Drawing.ImageTools.GetScaledImage(this.image, thumbSize, SeldaZa.Drawing.ImageScaleMode.Shrink, InterpolationMode.High);
                    }
                }
                else
                {
                    // Too narrow: bit 0x2 is cleared and the viewer takes the whole width, but bit
                    // 0x1 stays set so OnResize can bring the column back once the control widens.
                    this.showInfoPanel &= unchecked((short)(~(0x2)));
                    this.pictureViewer1.Width = size.Width;
                    return;
                }
            }
            else
            {
                this.toolToggleDisplayInfo.Image = ImageViewerResources.picview_PropShow2;
                Size size = this.ClientSize;
                this.pictureViewer1.Width = size.Width;
                this.toolToggleDisplayInfo.Text = this.toolToggleDisplayInfo.Text.Replace("Afficher", "Masquer");
                // The thumbnail is dropped while hidden and rebuilt on the next show.
                this.thumb = null;

            }
        }

        /// <summary>
        ///   Dessine le volet d'informations sur l'image.
        /// </summary>
        /// <param name="e">Les arguments de l'evenement</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Nothing of the column is painted unless it is requested.
            if ((this.showInfoPanel & 0x1) == 0x1)
            {
                // The whole surface is cleared with the control's back color before the column is
                // drawn.
                e.Graphics.Clear(this.BackColor);
                // The column starts at the viewer's right edge, with 8 px margins top and bottom
                // and 4 px on each side after the inflate.
                int left = this.pictureViewer1.Width;
                int top = 8;
                Size size = this.ClientSize;
                Rectangle infopanelLayout = Rectangle.FromLTRB(left, top, size.Width, size.Height - 8);
                infopanelLayout.Inflate(-4, 0);

                // Shared format: one line per string, no ampersand prefixes, and overlong text
                // trimmed with an ellipsis.
                using (StringFormat singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim = new StringFormat(StringFormatFlags.NoWrap)
                { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near, HotkeyPrefix = HotkeyPrefix.None, Trimming = StringTrimming.EllipsisCharacter })
                {
                    Font f = this.Font;
                    using (Brush fig = new SolidBrush(this.ForeColor))
                    {
                        // The name is drawn 2 points larger than the control font.
                        using (Font f2 = new Font(f.FontFamily, this.Font.Size + 2, f.Style))
                        {
                            e.Graphics.DrawString(this.filename, f2, fig, infopanelLayout, singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);
                            // Moves down by the larger font's point size, truncated, plus 13 px;
                            // an 11 pt name gives 24 px.
                            infopanelLayout.Y += (int)f2.Size + 13;
                        }

                        e.Graphics.DrawString(this.fileType, f, fig, infopanelLayout, singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);

                        // One line below the type, the box is narrowed by 3 px more per side for
                        // the thumbnail.
                        infopanelLayout.Y += f.Height;
                        infopanelLayout.Inflate(-3, 0);

                        //Draw Thumb                
                        if (this.thumb != null)
                            e.Graphics.DrawImageCentered(this.thumb, new Rectangle(infopanelLayout.X, infopanelLayout.Y + 11, infopanelLayout.Width, 90));
                        else
                        {
                            // If the icon cannot be extracted the field stays null, so extraction
                            // is tried again on the next paint.
                            if (defaultImage == null)
                            {
                                using (Icon x = SeldaZa.Drawing.IconTools.ExtractIcon(Environment.ExpandEnvironmentVariables(@"%systemroot%\system32\imageres.dll"), -72, 128, 128))
                                    this.defaultImage = x != null ? x.ToBitmap() : null;
                            }
                            if (this.defaultImage != null)
                                e.Graphics.DrawImageCentered(this.defaultImage, new Rectangle(infopanelLayout.X, infopanelLayout.Y + 11, infopanelLayout.Width, 90));
                        }

                        // Moves past the 11 px gap and the 90 px picture box, then restores the
                        // horizontal inset.
                        infopanelLayout.Y += 95;
                        infopanelLayout.Inflate(3, 0);

                        //Column layout
                        if (columnLayout.IsEmpty || this.valueLayout.IsEmpty)
                            this.CreateColumnLayout(e.Graphics);

                        // The cached layouts are relative, so adding the current X places them
                        // correctly whatever the viewer's width is now.
                        Rectangle columnPanelLayout = Rectangle.FromLTRB(infopanelLayout.X, infopanelLayout.Y, infopanelLayout.X + columnLayout.Right, infopanelLayout.Bottom);
                        Rectangle valuePanelLayout = Rectangle.FromLTRB(infopanelLayout.X + valueLayout.X, infopanelLayout.Y, infopanelLayout.Right, infopanelLayout.Bottom);

                        // Each row sits f.Height + 1 px below the previous; the first step also
                        // leaves one blank line under the thumbnail.
                        columnPanelLayout.Y += (f.Height + 1);
                        valuePanelLayout.Y += (f.Height + 1);
                        // Labels are gray and values use the control's fore color.
                        e.Graphics.DrawString(columns[0], f, SystemBrushes.GrayText, columnPanelLayout, singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);
                        e.Graphics.DrawString(this.imageDepth, f, fig, valuePanelLayout, singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);

                        columnPanelLayout.Y += (f.Height + 1);
                        valuePanelLayout.Y += (f.Height + 1);
                        e.Graphics.DrawString(columns[1], f, SystemBrushes.GrayText, columnPanelLayout, singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);
                        e.Graphics.DrawString(this.imageRes, f, fig, valuePanelLayout, singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);

                        columnPanelLayout.Y += (f.Height + 1);
                        valuePanelLayout.Y += (f.Height + 1);
                        e.Graphics.DrawString(columns[2], f, SystemBrushes.GrayText, columnPanelLayout, singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);
                        e.Graphics.DrawString(fileSize, f, fig, valuePanelLayout, singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);
                    }
                }
            }
        }

        /// <summary>
        ///   Ajuste la largeur de la zone d'affichage et du volet d'informations.
        /// </summary>
        /// <param name="e">Les arguments de l'evenement</param>

        protected override void OnResize(EventArgs e)
        {
            // Layout is adjusted before base.OnResize, so the viewer width is already right when
            // anchoring and the Resize handlers run.
            Size size = this.ClientSize;

            if ((this.showInfoPanel & 0x1) == 0x1)
            {
                // Column requested but not laid out: it is shown as soon as the width reaches the
                // threshold; e.g. growing to 300 px gives a 140 px viewer.
                if ((this.showInfoPanel & 0x2) == 0)
                {
                    if (size.Width >= (100 + this.infoPanelWidth))
                    {
                        this.showInfoPanel |= (0x2);
                        this.pictureViewer1.Width = size.Width - this.infoPanelWidth;
                    }
                }
                else if (size.Width < (100 + this.infoPanelWidth))
                {
                    this.showInfoPanel &= unchecked((short)(~(0x2)));
                    this.pictureViewer1.Width = size.Width;
                }
            }

            // Clamped to 0 so a control narrower than the toolbar keeps the toolbar's left part
            // visible.
            this.imageToolStrip.Left = Math.Max(0, (size.Width - this.imageToolStrip.Width) / 2);

            base.OnResize(e);

            // The column is repainted at its new size; the thumbnail keeps the size it was built
            // at.
            if ((this.showInfoPanel & 0x1) == 0x1)
                this.Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            // Forces CreateColumnLayout to measure the labels again with the new font on the next
            // paint.
            this.columnLayout = Rectangle.Empty;
            this.valueLayout = Rectangle.Empty;
            base.OnFontChanged(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only the Windows key-down message is handled; other keys and messages go to the base
            // class.
            if (msg.Msg == 0x100)
            {
                switch (keyData)
                {
                    // Arrow keys raise browsing whether or not the browse buttons are visible or
                    // enabled; the mouse side buttons check Enabled first.
                    case Keys.Left:
                        this.OnBrowseImage(new ImageViewerBrowseImageEventArgs(ImageViewerBrowseDirection.Previous, ImageViewerBrowseState.Infinit));
                        return true;
                    case Keys.Right:
                        this.OnBrowseImage(new ImageViewerBrowseImageEventArgs(ImageViewerBrowseDirection.Next, ImageViewerBrowseState.Infinit));
                        return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Public Events

        /// <summary>
        ///   Se produit lorsque l'utilisateur navigue vers une autre image.
        /// </summary>
        public event ImageViewerBrowseImageEventHandler BrowseImage;

        /// <summary>
        ///   Se produit lorsque l'état de navigation doit être mis à jour.
        /// </summary>
        public event ImageViewerBrowseEventHandler UpdateBrowseState;

        private void OnBrowseImage(ImageViewerBrowseImageEventArgs e)
        {
            // Without a subscriber nothing changes: no image swap and no button update.
            ImageViewerBrowseImageEventHandler handler = this.BrowseImage;
            if (handler != null) handler(this, e); else return;

            // A handler cancels by setting Cancel; otherwise e.Image replaces the current image
            // directly, without raising UpdateBrowseState as the Image setter would.
            if (!e.Cancel)
            {
                this.image = e.Image;
                this.pictureViewer1.Image = e.Image;
                this.OnImageChanged(EventArgs.Empty);

                // A null image with a finite state is treated as undefined, which disables both
                // buttons; Infinit keeps both enabled even with no image.
                if (e.State != ImageViewerBrowseState.Infinit && e.Image == null)
                    e.State = ImageViewerBrowseState.Undefinned;

                // First disables Previous, Last disables Next, Middle and Infinit enable both, and
                // any other state disables both.
                switch (e.State)
                {
                    case ImageViewerBrowseState.First:
                        this.toolBrowsePrev.Enabled = false;
                        this.toolBrowseNext.Enabled = true;
                        break;
                    case ImageViewerBrowseState.Last:
                        this.toolBrowsePrev.Enabled = true;
                        this.toolBrowseNext.Enabled = false;
                        break;
                    case ImageViewerBrowseState.Middle:
                    case ImageViewerBrowseState.Infinit:
                        this.toolBrowsePrev.Enabled = true;
                        this.toolBrowseNext.Enabled = true;
                        break;
                    default:
                        this.toolBrowsePrev.Enabled = false;
                        this.toolBrowseNext.Enabled = false;
                        break;
                }
            }
        }

        private void OnUpdateBrowseState(ImageViewerBrowseEventArgs e)
        {
            ImageViewerBrowseEventHandler handler = this.UpdateBrowseState;
            // Unlike OnBrowseImage, the buttons are updated even without a subscriber, from the
            // state the args were created with.
            if (handler != null) handler(this, e);

            if (!e.Cancel)
            {
                switch (e.State)
                {
                    case ImageViewerBrowseState.First:
                        this.toolBrowsePrev.Enabled = false;
                        this.toolBrowseNext.Enabled = true;
                        break;
                    case ImageViewerBrowseState.Last:
                        this.toolBrowsePrev.Enabled = true;
                        this.toolBrowseNext.Enabled = false;
                        break;
                    case ImageViewerBrowseState.Middle:
                    case ImageViewerBrowseState.Infinit:
                        this.toolBrowsePrev.Enabled = true;
                        this.toolBrowseNext.Enabled = true;
                        break;
                    default:
                        this.toolBrowsePrev.Enabled = false;
                        this.toolBrowseNext.Enabled = false;
                        break;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///   Permet de charger une image depuis l'espace disque
        /// </summary>
        /// <param name="filename">Le nom du fichier contenant une image</param>
        public void LoadImageFrom(string filename)
        {
            try
            {
                // A missing file clears the image instead of throwing.
                if (System.IO.File.Exists(filename))
                {
                    // The flag stops the Image and FileName setters from invalidating part way
                    // through; the finally block clears it and repaints once.
                    this.loading = true;
                    Image img = Image.FromFile(filename);
                    // Image is assigned before FileName because OnImageChanged resets the name to
                    // the placeholder.
                    this.Image = img;
                    this.FileName = filename;
                    // Size fields are written directly, skipping the FileSize setter and its
                    // repaint.
                    this.fileLength = (int)new FileInfo(filename).Length;
                    this.fileSize = FileSizeConverter.ToString(this.fileLength, FileSizeConverter.ByteUnit.Auto);
                    this.loading = false;
                }
                else
                    this.Image = null;
            }
            catch (Exception e) { throw e; }
            finally
            {
                this.loading = false;
                this.Invalidate();
            }
        }

        /// <summary>
        ///   Permet de charger une image depuis un Stream.
        /// </summary>
        /// <param name="stream">Le flux contenant une image</param>
        /// <param name="name">Le nom à afficher pour l'image</param>
        public void LoadImageFrom(System.IO.Stream stream, string name)
        {
            try
            {
                // A null stream clears the image instead of throwing.
                if (stream != null)
                {
                    this.loading = true;
                    Image image = Image.FromStream(stream);
                    this.Image = image;
                    // A blank name falls back to the placeholder; any other name still has its
                    // directory and extension stripped by the FileName setter.
                    this.FileName = !string.IsNullOrWhiteSpace(name) ? name : "Sans-nom";
                    // The byte count is read from the stream's Length.
                    this.fileLength = (int)stream.Length;
                    this.fileSize = FileSizeConverter.ToString(this.fileLength, FileSizeConverter.ByteUnit.Auto);
                }
                else
                    this.Image = null;
            }
            catch (Exception e) { throw e; }
            finally
            {
                this.loading = false;
                this.Invalidate();
            }
        }

        private void CreateColumnLayout(Graphics graphics)
        {
            Font f = this.Font;
            // The rectangle matches the column OnPaint uses, inset 4 px horizontally and 8 px
            // vertically.
            int left = this.pictureViewer1.Width;
            int top = 0;
            Size size = this.ClientSize;
            Rectangle layout = Rectangle.FromLTRB(left, top, size.Width, size.Height);
            layout.Inflate(-4, -8);

            using (StringFormat singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim = new StringFormat(StringFormatFlags.NoWrap)
            { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near, HotkeyPrefix = HotkeyPrefix.None, Trimming = StringTrimming.EllipsisCharacter })
            {
                // Each label is measured on its own by setting one character range that covers the
                // whole string.
                singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim.SetMeasurableCharacterRanges(
                    new CharacterRange[] { new CharacterRange(0, this.columns[0].Length) });
                Region[] sizeRegions1 = graphics.MeasureCharacterRanges(this.columns[0], f, layout,
                    singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);
                singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim.SetMeasurableCharacterRanges(
                    new CharacterRange[] { new CharacterRange(0, this.columns[1].Length) });
                Region[] sizeRegions2 = graphics.MeasureCharacterRanges(this.columns[1], f, layout,
                    singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);
                singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim.SetMeasurableCharacterRanges(
                    new CharacterRange[] { new CharacterRange(0, this.columns[2].Length) });
                Region[] sizeRegions3 = graphics.MeasureCharacterRanges(this.columns[2], f, layout,
                    singleline_NonCenter_WrapOff_NoClip_NoPrefix_Trim);

                RectangleF sizeRegion;
                // The widest of the three bounding boxes is kept; heights are not used.
                RectangleF sizeFig = sizeRegions1[0].GetBounds(graphics);
                sizeRegion = sizeRegions2[0].GetBounds(graphics);
                if (sizeRegion.Width > sizeFig.Width)
                    sizeFig = sizeRegion;
                sizeRegion = sizeRegions3[0].GetBounds(graphics);
                if (sizeRegion.Width > sizeFig.Width)
                    sizeFig = sizeRegion;

                // An 8 px gap separates the labels from the values.
                sizeFig.Width += 8;

                // Stored relative to the column's left edge; e.g. a 308 px viewer with layout.X at
                // 312 gives X = 4, and a 60 px widest label gives width 68, so values start at 72.
                this.columnLayout = new Rectangle(layout.X - this.pictureViewer1.Width, layout.Y, (int)sizeFig.Width, layout.Height);
                // Values run from the label column's right edge to the inset right edge of the
                // column, again as offsets.
                this.valueLayout = Rectangle.FromLTRB(columnLayout.Right, layout.Y, layout.X - this.pictureViewer1.Width + layout.Width, layout.Bottom);
            }
        }

        private void ToggleSizeButton(bool disabled = false)
        {
            // In Fit mode with an image, if the viewer's ImageSize equals the native size the
            // image already shows at its own size, so the toggle shows the fit label and is
            // disabled; otherwise it offers full size and is enabled.
            if (this.pictureViewer1.SizeMode == PictureViewerSizeMode.Fit)
            {
                if (this.image != null)
                {
                    if (this.pictureViewer1.ImageSize == this.cachedImageSize)
                    {
                        this.isToggleFitMode = true;
                        this.toolToggleDisplaySize.Image = SeldaZa.Windows.Forms.ImageViewerResources.picview_Fit;
                        this.toolToggleDisplaySize.ToolTipText = this.toolToggleDisplaySize.Text = this.toggletextfit;
                        if (this.toolToggleDisplaySize.Enabled)
                            this.toolToggleDisplaySize.Enabled = false;
                    }
                    else
                    {
                        this.isToggleFitMode = false;
                        this.toolToggleDisplaySize.Image = SeldaZa.Windows.Forms.ImageViewerResources.picview_RealSize;
                        this.toolToggleDisplaySize.ToolTipText = this.toolToggleDisplaySize.Text = this.toggletextfull;
                        if (!this.toolToggleDisplaySize.Enabled)
                            this.toolToggleDisplaySize.Enabled = true;
                    }
                    // Any Fit-mode outcome leaves the zoom menu on the Fit item with the level
                    // label at a disabled "100 %".
                    this.ResetZoomLevelState(true);
                    return;
                }
                else if (disabled)
                {
                    if (toolToggleDisplaySize.Text != this.toggletextfit)
                    {
                        this.isToggleFitMode = true;
                        this.toolToggleDisplaySize.Image = SeldaZa.Windows.Forms.ImageViewerResources.picview_Fit;
                        this.toolToggleDisplaySize.ToolTipText = this.toolToggleDisplaySize.Text = this.toggletextfit;
                    }
                    this.toolToggleDisplaySize.Enabled = false;
                    this.ResetZoomLevelState(true);
                    return;
                }
            }
            else
            {
                // In Center or Zoom mode the toggle offers fit; the zoom menu is reset to Fit only
                // outside Zoom mode.
                this.SetSizeButtonState(this.pictureViewer1.SizeMode != PictureViewerSizeMode.Zoom);
                if (this.pictureViewer1.SizeMode != PictureViewerSizeMode.Zoom)
                    this.ResetZoomLevelState(true);
            }
        }

        /// <summary>
        /// Sets the toggle's label and enabled state; the text comparisons avoid reassigning the
        /// icon and text when they are already right.
        /// </summary>
        private void SetSizeButtonState(bool autoSize)
        {
            if (this.image != null)
            {
                // Fit mode showing the native size leaves nothing to toggle, so the button is
                // disabled.
                if (this.pictureViewer1.SizeMode == PictureViewerSizeMode.Fit && this.pictureViewer1.ImageSize == this.cachedImageSize)
                {
                    if (toolToggleDisplaySize.Text != this.toggletextfit)
                    {
                        this.isToggleFitMode = true;
                        this.toolToggleDisplaySize.Image = SeldaZa.Windows.Forms.ImageViewerResources.picview_Fit;
                        this.toolToggleDisplaySize.ToolTipText = this.toolToggleDisplaySize.Text = this.toggletextfit;
                    }
                    this.toolToggleDisplaySize.Enabled = false;
                }
                else
                {
                    // autoSize true gives the fit label, false the full-size label; the button is
                    // enabled either way.
                    if (autoSize)
                    {
                        if (toolToggleDisplaySize.Text != this.toggletextfit)
                        {
                            this.isToggleFitMode = true;
                            this.toolToggleDisplaySize.Image = SeldaZa.Windows.Forms.ImageViewerResources.picview_Fit;
                            this.toolToggleDisplaySize.ToolTipText = this.toolToggleDisplaySize.Text = this.toggletextfit;
                        }
                    }
                    else if (toolToggleDisplaySize.Text != this.toggletextfull)
                    {
                        this.isToggleFitMode = false;
                        this.toolToggleDisplaySize.Image = SeldaZa.Windows.Forms.ImageViewerResources.picview_RealSize;
                        this.toolToggleDisplaySize.ToolTipText = this.toolToggleDisplaySize.Text = this.toggletextfull;
                    }
                    this.toolToggleDisplaySize.Enabled = true;
                }
            }
            else
            {
                // No image: fit label, disabled.
                if (toolToggleDisplaySize.Text != this.toggletextfit)
                {
                    this.isToggleFitMode = true;
                    this.toolToggleDisplaySize.Image = SeldaZa.Windows.Forms.ImageViewerResources.picview_Fit;
                    this.toolToggleDisplaySize.ToolTipText = this.toolToggleDisplaySize.Text = this.toggletextfit;
                }
                this.toolToggleDisplaySize.Enabled = false;
            }
        }

        private void ResetZoomLevelState(bool autoSize)
        {
            // autoSize selects the Fit item, otherwise the 100 % item.
            ToolStripMenuItem toCheck = autoSize ? this.miZoomFit : this.miZoom100;

            this.toolZoomLevel.Text = "100 %";
            this.toolZoomLevel.Enabled = false;

            // Separators fail the cast and are skipped; every other checked item is unchecked so
            // at most the target stays checked.
            for (int i = 0; i < this.toolZoomIn.DropDownItems.Count; i++)
            {
                ToolStripMenuItem item = this.toolZoomIn.DropDownItems[i] as ToolStripMenuItem;
                if (item != null && item != toCheck && item.Checked)
                    item.Checked = false;
            }

            if (!toCheck.Checked)
                toCheck.Checked = true;

        }

        private void pictureViewer1_MouseClick(object sender, MouseEventArgs e)
        {
            // Mouse side buttons browse only when the matching toolbar button is enabled, so they
            // follow the same limits as the toolbar.
            if (e.Button == MouseButtons.XButton1)
            {
                if (this.toolBrowsePrev.Enabled)
                    this.OnBrowseImage(new ImageViewerBrowseImageEventArgs(ImageViewerBrowseDirection.Previous, ImageViewerBrowseState.Infinit));
            }
            else if (e.Button == MouseButtons.XButton2)
            {
                if (this.toolBrowseNext.Enabled)
                    this.OnBrowseImage(new ImageViewerBrowseImageEventArgs(ImageViewerBrowseDirection.Next, ImageViewerBrowseState.Infinit));
            }
        }

        #endregion
        #region Handles

        private void imageToolStrip_Paint(object sender, PaintEventArgs e)
        {
            // Skin images are loaded on the first paint; the constructor detaches this handler on
            // Windows 8 and later.
            if (this.bgimages == null)
            {
                this.bgimages = new Image[3];
                this.bgimages[0] = SeldaZa.Windows.Forms.ImageViewerResources.picview_BgLeft;
                this.bgimages[1] = SeldaZa.Windows.Forms.ImageViewerResources.picview_Bg;
                this.bgimages[2] = SeldaZa.Windows.Forms.ImageViewerResources.picview_BgRight;
            }

            ToolStrip ctrl = sender as ToolStrip;

            // Left cap at x 0, right cap at width minus 18, and the middle piece stretched across
            // the 18 to width minus 18 span, rows 1 to 34.
            e.Graphics.DrawImage(bgimages[0], 0, 1);

            using (var imgAttr = new ImageAttributes())
            {
                // Flip tiling keeps the stretched middle piece from blending with transparent
                // pixels at its edges.
                imgAttr.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                e.Graphics.DrawImage(bgimages[1],
                                     Rectangle.FromLTRB(18, 1, ctrl.ClientSize.Width - 18, 34),
                                     0, 0, bgimages[1].Width, bgimages[1].Height, GraphicsUnit.Pixel, imgAttr);
            }

            e.Graphics.DrawImage(bgimages[2], ctrl.ClientSize.Width - 18, 1);
        }

        private void imageToolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == toolToggleDisplaySize)
            {
                // Fit switches to Center (actual size) and detaches the size handler; Center or
                // Zoom switch back to Fit and reattach it.
                switch (this.pictureViewer1.SizeMode)
                {
                    case PictureViewerSizeMode.Fit:
                        this.pictureViewer1.SizeChanged -= pictureViewer1_SizeChanged;
                        this.pictureViewer1.SizeMode = PictureViewerSizeMode.Center;
                        break;
                    case PictureViewerSizeMode.Center:
                    case PictureViewerSizeMode.Zoom:
                        // Detaching first keeps the handler subscribed once, however many times
                        // Fit is re-entered.
                        this.pictureViewer1.SizeChanged -= pictureViewer1_SizeChanged;
                        this.pictureViewer1.SizeChanged += pictureViewer1_SizeChanged;
                        this.pictureViewer1.SizeMode = PictureViewerSizeMode.Fit;
                        break;
                }
                // Called with the default false, so with no image in Fit mode the toggle is left
                // as it is.
                this.ToggleSizeButton();
            }
            else if (e.ClickedItem == toolToggleDisplayInfo)
                this.ShowInfoPanel = !this.ShowInfoPanel;
            else if (e.ClickedItem == toolBrowsePrev)
                this.OnBrowseImage(new ImageViewerBrowseImageEventArgs(ImageViewerBrowseDirection.Previous, ImageViewerBrowseState.Infinit));
            else if (e.ClickedItem == toolBrowseNext)
                this.OnBrowseImage(new ImageViewerBrowseImageEventArgs(ImageViewerBrowseDirection.Next, ImageViewerBrowseState.Infinit));
        }


        private void imageToolStrip_EnabledChanged(object sender, EventArgs e)
        {
            // true when there is an image and the toolbar became disabled.
            this.ToggleSizeButton(this.image != null && !this.imageToolStrip.Enabled);
        }

        private void toolZoomIn_ButtonClick(object sender, EventArgs e)
        {
            // From Fit, the first press jumps to 100 % through the menu item's click path.
            if (this.miZoomFit.Checked)
            {
                this.miZoomFit.Checked = false;
                this.miZoom100.PerformClick();
                return;
            }

            ToolStripMenuItem item;
            // Items run from 500 % down to 10 %, so the item before the checked one is the next
            // larger zoom; e.g. 50 % at index 5 clicks index 4, 100 %. At 500 % (index 0) nothing
            // happens, and with nothing checked the loop does nothing.
            for (int i = 0; i < this.toolZoomIn.DropDownItems.Count; i++)
            {
                item = this.toolZoomIn.DropDownItems[i] as ToolStripMenuItem;
                if (item != null && item.Checked)
                {
                    if (i == 0)
                        return;
                    this.toolZoomIn.DropDownItems[i - 1].PerformClick();
                    return;
                }
            }
        }

        private void toolZoomIn_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The menu is closed before the viewer is changed.
            this.toolZoomIn.DropDown.Hide();

            ToolStripMenuItem curr = e.ClickedItem as ToolStripMenuItem;
            // Separators and the item already checked are ignored, so picking the current zoom
            // again does nothing.
            if (curr == null || curr.Checked) return;

            ToolStripMenuItem item;
            for (int i = 0; i < this.toolZoomIn.DropDownItems.Count; i++)
            {
                item = this.toolZoomIn.DropDownItems[i] as ToolStripMenuItem;
                if (item != null && item != curr && item.Checked)
                    item.Checked = false;
            }
            curr.Checked = true;

            // Fit shows a disabled "100 %" label and offers full size on the toggle, unless the
            // image already fits at its own size.
            if (curr == miZoomFit)
            {
                this.pictureViewer1.SizeMode = PictureViewerSizeMode.Fit;
                this.toolZoomLevel.Text = "100 %";
                this.toolZoomLevel.Enabled = false;
                this.SetSizeButtonState(false);
            }
            else
            {
                // "25 %" becomes "25", then 0.25; text that does not parse falls back to 1.
                string percentage = curr.Text.TrimEnd('%').TrimEnd();

                float scale = 1F;
                try
                {
                    if (float.TryParse(percentage, out scale))
                        scale = scale / 100F;
                    else
                        scale = 1F;
                }
                catch { scale = 1F; }

                this.pictureViewer1.ImageScale = scale;

                // Exactly 100 % uses Center mode rather than Zoom, so the image is shown at its
                // own size.
                if (scale == 1)
                    this.pictureViewer1.SizeMode = PictureViewerSizeMode.Center;
                else
                    this.pictureViewer1.SizeMode = PictureViewerSizeMode.Zoom;

                // For example 2.0 shows "200 %" and enables the label.
                this.toolZoomLevel.Text = (scale * 100).ToString() + " %";
                this.toolZoomLevel.Enabled = true;
                this.SetSizeButtonState(true);
            }
        }

        private void pictureViewer1_SizeChanged(object sender, EventArgs e)
        {
            // While in Fit mode, resizing the viewer can change whether the image fits at its own
            // size, so the toggle is reevaluated.
            this.ToggleSizeButton(false);
        }

        private void pictureViewer1_ImageScaleChanged(object sender, EventArgs e)
        {
            // Only reacts in Zoom mode; the label is rounded to whole percent, e.g. 0.5 gives "50
            // %".
            if (this.pictureViewer1.SizeMode == PictureViewerSizeMode.Zoom)
            {
                string text = Math.Round((this.pictureViewer1.ImageScale * 100), 0).ToString() + " %";
                this.toolZoomLevel.Text = text;

                ToolStripMenuItem curr = null;
                ToolStripMenuItem item;
                for (int i = 0; i < this.toolZoomIn.DropDownItems.Count; i++)
                {
                    item = this.toolZoomIn.DropDownItems[i] as ToolStripMenuItem;
                    if (item != null)
                    {
                        // The first item whose text equals the label is checked and all others
                        // unchecked; a scale such as 0.333 ("33 %") matches no item, so none stays
                        // checked.
                        if (curr == null && item.Text == text)
                            curr = item;

                        if (item != curr && item.Checked)
                            item.Checked = false;
                    }
                }

                if (curr != null)
                    curr.Checked = true;
            }
        }

        private void pictureViewer1_SizeModeChanged(object sender, EventArgs e)
        {
            // Entering Zoom shows the scale rounded to two decimals, e.g. 1.2345 gives "123.45 %",
            // and checks a matching item if one exists.
            if (this.pictureViewer1.SizeMode == PictureViewerSizeMode.Zoom)
            {
                string curr = Math.Round((this.pictureViewer1.ImageScale * 100), 2).ToString() + " %";
                this.toolZoomLevel.Text = curr;
                this.toolZoomLevel.Enabled = true;

                ToolStripMenuItem item = null;
                for (int i = 0; i < this.toolZoomIn.DropDownItems.Count; i++)
                {
                    ToolStripMenuItem next = this.toolZoomIn.DropDownItems[i] as ToolStripMenuItem;
                    if (next != null)
                    {
                        if (item == null && next.Text == curr)
                            item = next;

                        if (next != item && next.Checked)
                            next.Checked = false;
                    }
                }

                if (item != null)
                    item.Checked = true;

                // In Zoom mode the toggle offers fit.
                this.SetSizeButtonState(true);
            }
            else
                this.pictureViewer1.ImageScale = 1;
        }
        #endregion

        #region Localization string stuff
        /// <summary>
        /// Localizable lets the designer store a different override string for each culture.
        /// </summary>
        [DefaultValue("")]
        [Localizable(true)]
        public string LocalizationStrings
        {
            get { return this.localizationStrings; }
            set
            {
                // Relabels immediately, but only when the text actually changes.
                if (value != this.localizationStrings)
                {
                    this.localizationStrings = value;
                    this.ApplyLocalization();
                }
            }
        }

        private void ApplyLocalization()
        {
            // French table when the UI language is "fr", otherwise English; Split returns new
            // arrays, so the overrides below never alter the static strings.
            string[] items = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ?
                frenchLocalizations.Split('|') : defaultLocalizations.Split('|');

            if (!string.IsNullOrWhiteSpace(this.localizationStrings))
            {
                string[] customItems = this.localizationStrings.Split('|');
                // Overrides are matched by position; e.g. "Zoom||Suivant" replaces slot 0 and slot
                // 2, keeps slot 1, and any slots past the sixth are ignored.
                for (int i = 0; i < customItems.Length && i < items.Length; i++)
                    if (!string.IsNullOrWhiteSpace(customItems[i]))
                        items[i] = customItems[i];
            }

            this.toolZoomIn.ToolTipText = this.toolZoomIn.Text = items[0];
            this.miZoomFit.Text = items[1];
            this.toolBrowseNext.ToolTipText = this.toolBrowseNext.Text = items[2];
            this.toolBrowsePrev.ToolTipText = this.toolBrowsePrev.Text = items[3];
            this.toggletextfit = items[4];
            this.toggletextfull = items[5];
            // The toggle keeps its current state and only gets that state's new text.
            this.toolToggleDisplaySize.ToolTipText = this.toolToggleDisplaySize.Text =
                                        isToggleFitMode ? this.toggletextfit : this.toggletextfull;
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ToolStrip imageToolStrip;
        private System.Windows.Forms.ToolStripButton toolToggleDisplaySize;
        private System.Windows.Forms.ToolStripButton toolBrowsePrev;
        /// <summary>
        /// Hidden and disabled; nothing in this class reacts to it.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolFullscreen;
        private System.Windows.Forms.ToolStripButton toolBrowseNext;
        private System.Windows.Forms.ToolStripButton toolRotateLeft;
        private System.Windows.Forms.ToolStripButton toolRotateRight;
        private System.Windows.Forms.ToolStripSeparator toolSeparator1;
        /// <summary>
        /// Hidden and disabled; nothing in this class reacts to it.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolBrowseDelete;
        /// <summary>
        /// Split button whose drop-down holds zoom items from 500 % down to 10 %, a separator and
        /// Fit; toolZoomIn_ButtonClick relies on this order.
        /// </summary>
        private System.Windows.Forms.ToolStripSplitButton toolZoomIn;
        /// <summary>
        /// Shows the current zoom percentage; enabled only in Zoom and Center modes.
        /// </summary>
        private System.Windows.Forms.ToolStripLabel toolZoomLevel;
        private System.Windows.Forms.ToolStripMenuItem miZoom500;
        private System.Windows.Forms.ToolStripMenuItem miZoom400;
        private System.Windows.Forms.ToolStripMenuItem miZoom300;
        private System.Windows.Forms.ToolStripMenuItem miZoom200;
        private System.Windows.Forms.ToolStripMenuItem miZoom100;
        private System.Windows.Forms.ToolStripMenuItem miZoom50;
        private System.Windows.Forms.ToolStripMenuItem miZoom25;
        private System.Windows.Forms.ToolStripMenuItem miZoom10;
        private System.Windows.Forms.ToolStripSeparator miZoomSeparator1;
        private System.Windows.Forms.ToolStripMenuItem miZoomFit;
        /// <summary>
        /// Docked at the bottom, hosts the toolbar, and is enabled only while an image is loaded.
        /// </summary>
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Hidden; zooming out is done through the split button's menu.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolZoomOut;
        private System.Windows.Forms.ToolStripButton toolToggleDisplayInfo;
        /// <summary>
        /// Anchored on all sides; the code also sets its width so the information column fits
        /// beside it.
        /// </summary>
        private PictureViewer pictureViewer1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageViewer));
            this.imageToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolZoomOut = new System.Windows.Forms.ToolStripButton();
            this.toolZoomIn = new System.Windows.Forms.ToolStripSplitButton();
            this.miZoom500 = new System.Windows.Forms.ToolStripMenuItem();
            this.miZoom400 = new System.Windows.Forms.ToolStripMenuItem();
            this.miZoom300 = new System.Windows.Forms.ToolStripMenuItem();
            this.miZoom200 = new System.Windows.Forms.ToolStripMenuItem();
            this.miZoom100 = new System.Windows.Forms.ToolStripMenuItem();
            this.miZoom50 = new System.Windows.Forms.ToolStripMenuItem();
            this.miZoom25 = new System.Windows.Forms.ToolStripMenuItem();
            this.miZoom10 = new System.Windows.Forms.ToolStripMenuItem();
            this.miZoomSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miZoomFit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolZoomLevel = new System.Windows.Forms.ToolStripLabel();
            this.toolToggleDisplaySize = new System.Windows.Forms.ToolStripButton();
            this.toolBrowsePrev = new System.Windows.Forms.ToolStripButton();
            this.toolFullscreen = new System.Windows.Forms.ToolStripButton();
            this.toolBrowseNext = new System.Windows.Forms.ToolStripButton();
            this.toolRotateLeft = new System.Windows.Forms.ToolStripButton();
            this.toolRotateRight = new System.Windows.Forms.ToolStripButton();
            this.toolToggleDisplayInfo = new System.Windows.Forms.ToolStripButton();
            this.toolSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolBrowseDelete = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureViewer1 = new SeldaZa.Windows.Forms.PictureViewer();
            this.imageToolStrip.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageToolStrip
            // 
            this.imageToolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.imageToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.imageToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.imageToolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.imageToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolZoomOut,
            this.toolZoomIn,
            this.toolZoomLevel,
            this.toolToggleDisplaySize,
            this.toolBrowsePrev,
            this.toolFullscreen,
            this.toolBrowseNext,
            this.toolRotateLeft,
            this.toolRotateRight,
            this.toolToggleDisplayInfo,
            this.toolSeparator1,
            this.toolBrowseDelete});
            this.imageToolStrip.Location = new System.Drawing.Point(31, 0);
            this.imageToolStrip.Name = "imageToolStrip";
            this.imageToolStrip.Padding = new System.Windows.Forms.Padding(11, 2, 11, 2);
            this.imageToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.imageToolStrip.Size = new System.Drawing.Size(216, 35);
            this.imageToolStrip.TabIndex = 10;
            this.imageToolStrip.Text = "toolStrip2";
            this.imageToolStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.imageToolStrip_ItemClicked);
            this.imageToolStrip.EnabledChanged += new System.EventHandler(this.imageToolStrip_EnabledChanged);
            this.imageToolStrip.Paint += new System.Windows.Forms.PaintEventHandler(this.imageToolStrip_Paint);
            // 
            // toolZoomOut
            // 
            this.toolZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("toolZoomOut.Image")));
            this.toolZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolZoomOut.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolZoomOut.Name = "toolZoomOut";
            this.toolZoomOut.Padding = new System.Windows.Forms.Padding(2, 2, 2, 1);
            this.toolZoomOut.Size = new System.Drawing.Size(28, 27);
            this.toolZoomOut.Text = "Réduire la taille de l\'affichage";
            this.toolZoomOut.Visible = false;
            // 
            // toolZoomIn
            // 
            this.toolZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolZoomIn.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miZoom500,
            this.miZoom400,
            this.miZoom300,
            this.miZoom200,
            this.miZoom100,
            this.miZoom50,
            this.miZoom25,
            this.miZoom10,
            this.miZoomSeparator1,
            this.miZoomFit});
            this.toolZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("toolZoomIn.Image")));
            this.toolZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolZoomIn.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolZoomIn.Name = "toolZoomIn";
            this.toolZoomIn.Padding = new System.Windows.Forms.Padding(2, 2, 2, 1);
            this.toolZoomIn.Size = new System.Drawing.Size(40, 27);
            this.toolZoomIn.Text = "Modifier la taille de l\'affichage";
            this.toolZoomIn.ButtonClick += new System.EventHandler(this.toolZoomIn_ButtonClick);
            this.toolZoomIn.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolZoomIn_DropDownItemClicked);
            // 
            // miZoom500
            // 
            this.miZoom500.Name = "miZoom500";
            this.miZoom500.ShowShortcutKeys = false;
            this.miZoom500.Size = new System.Drawing.Size(106, 22);
            this.miZoom500.Text = "500 %";
            // 
            // miZoom400
            // 
            this.miZoom400.Name = "miZoom400";
            this.miZoom400.ShowShortcutKeys = false;
            this.miZoom400.Size = new System.Drawing.Size(106, 22);
            this.miZoom400.Text = "400 %";
            // 
            // miZoom300
            // 
            this.miZoom300.Name = "miZoom300";
            this.miZoom300.ShowShortcutKeys = false;
            this.miZoom300.Size = new System.Drawing.Size(106, 22);
            this.miZoom300.Text = "300 %";
            // 
            // miZoom200
            // 
            this.miZoom200.Name = "miZoom200";
            this.miZoom200.ShowShortcutKeys = false;
            this.miZoom200.Size = new System.Drawing.Size(106, 22);
            this.miZoom200.Text = "200 %";
            // 
            // miZoom100
            // 
            this.miZoom100.Name = "miZoom100";
            this.miZoom100.ShowShortcutKeys = false;
            this.miZoom100.Size = new System.Drawing.Size(106, 22);
            this.miZoom100.Text = "100 %";
            // 
            // miZoom50
            // 
            this.miZoom50.Name = "miZoom50";
            this.miZoom50.ShowShortcutKeys = false;
            this.miZoom50.Size = new System.Drawing.Size(106, 22);
            this.miZoom50.Text = "50 %";
            // 
            // miZoom25
            // 
            this.miZoom25.Name = "miZoom25";
            this.miZoom25.ShowShortcutKeys = false;
            this.miZoom25.Size = new System.Drawing.Size(106, 22);
            this.miZoom25.Text = "25 %";
            // 
            // miZoom10
            // 
            this.miZoom10.Name = "miZoom10";
            this.miZoom10.ShowShortcutKeys = false;
            this.miZoom10.Size = new System.Drawing.Size(106, 22);
            this.miZoom10.Text = "10 %";
            // 
            // miZoomSeparator1
            // 
            this.miZoomSeparator1.Name = "miZoomSeparator1";
            this.miZoomSeparator1.Size = new System.Drawing.Size(103, 6);
            // 
            // miZoomFit
            // 
            this.miZoomFit.Checked = true;
            this.miZoomFit.CheckState = System.Windows.Forms.CheckState.Checked;
            this.miZoomFit.Name = "miZoomFit";
            this.miZoomFit.ShowShortcutKeys = false;
            this.miZoomFit.Size = new System.Drawing.Size(106, 22);
            this.miZoomFit.Text = "Fenêtre";
            // 
            // toolZoomLevel
            // 
            this.toolZoomLevel.Enabled = false;
            this.toolZoomLevel.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.toolZoomLevel.Name = "toolZoomLevel";
            this.toolZoomLevel.Size = new System.Drawing.Size(38, 27);
            this.toolZoomLevel.Text = "100 %";
            // 
            // toolToggleDisplaySize
            // 
            this.toolToggleDisplaySize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolToggleDisplaySize.Image = ((System.Drawing.Image)(resources.GetObject("toolToggleDisplaySize.Image")));
            this.toolToggleDisplaySize.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolToggleDisplaySize.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolToggleDisplaySize.Name = "toolToggleDisplaySize";
            this.toolToggleDisplaySize.Padding = new System.Windows.Forms.Padding(2, 2, 2, 1);
            this.toolToggleDisplaySize.Size = new System.Drawing.Size(28, 27);
            this.toolToggleDisplaySize.Text = "Taille réelle";
            // 
            // toolBrowsePrev
            // 
            this.toolBrowsePrev.AutoToolTip = false;
            this.toolBrowsePrev.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBrowsePrev.Enabled = false;
            this.toolBrowsePrev.Image = ((System.Drawing.Image)(resources.GetObject("toolBrowsePrev.Image")));
            this.toolBrowsePrev.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBrowsePrev.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolBrowsePrev.Name = "toolBrowsePrev";
            this.toolBrowsePrev.Padding = new System.Windows.Forms.Padding(5, 2, 5, 1);
            this.toolBrowsePrev.Size = new System.Drawing.Size(34, 27);
            this.toolBrowsePrev.Text = "Image précédente";
            this.toolBrowsePrev.ToolTipText = "Image précédente";
            this.toolBrowsePrev.Visible = false;
            // 
            // toolFullscreen
            // 
            this.toolFullscreen.AutoToolTip = false;
            this.toolFullscreen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolFullscreen.Enabled = false;
            this.toolFullscreen.Image = ((System.Drawing.Image)(resources.GetObject("toolFullscreen.Image")));
            this.toolFullscreen.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolFullscreen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolFullscreen.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolFullscreen.Name = "toolFullscreen";
            this.toolFullscreen.Padding = new System.Windows.Forms.Padding(4, 2, 4, 0);
            this.toolFullscreen.Size = new System.Drawing.Size(36, 27);
            this.toolFullscreen.Text = "Affichage plein-écran";
            this.toolFullscreen.Visible = false;
            // 
            // toolBrowseNext
            // 
            this.toolBrowseNext.AutoToolTip = false;
            this.toolBrowseNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBrowseNext.Enabled = false;
            this.toolBrowseNext.Image = ((System.Drawing.Image)(resources.GetObject("toolBrowseNext.Image")));
            this.toolBrowseNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBrowseNext.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolBrowseNext.Name = "toolBrowseNext";
            this.toolBrowseNext.Padding = new System.Windows.Forms.Padding(5, 2, 5, 1);
            this.toolBrowseNext.Size = new System.Drawing.Size(34, 27);
            this.toolBrowseNext.Text = "Image suivante";
            this.toolBrowseNext.ToolTipText = "Image suivante";
            this.toolBrowseNext.Visible = false;
            // 
            // toolRotateLeft
            // 
            this.toolRotateLeft.AutoToolTip = false;
            this.toolRotateLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolRotateLeft.Enabled = false;
            this.toolRotateLeft.Image = ((System.Drawing.Image)(resources.GetObject("toolRotateLeft.Image")));
            this.toolRotateLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolRotateLeft.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolRotateLeft.Name = "toolRotateLeft";
            this.toolRotateLeft.Padding = new System.Windows.Forms.Padding(2, 2, 2, 1);
            this.toolRotateLeft.Size = new System.Drawing.Size(28, 27);
            this.toolRotateLeft.Text = "Pivoter vers la gauche";
            // 
            // toolRotateRight
            // 
            this.toolRotateRight.AutoToolTip = false;
            this.toolRotateRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolRotateRight.Enabled = false;
            this.toolRotateRight.Image = ((System.Drawing.Image)(resources.GetObject("toolRotateRight.Image")));
            this.toolRotateRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolRotateRight.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolRotateRight.Name = "toolRotateRight";
            this.toolRotateRight.Padding = new System.Windows.Forms.Padding(2, 2, 2, 1);
            this.toolRotateRight.Size = new System.Drawing.Size(28, 27);
            this.toolRotateRight.Text = "Pivoter vers la droite";
            // 
            // toolToggleDisplayInfo
            // 
            this.toolToggleDisplayInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolToggleDisplayInfo.Image = ((System.Drawing.Image)(resources.GetObject("toolToggleDisplayInfo.Image")));
            this.toolToggleDisplayInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolToggleDisplayInfo.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolToggleDisplayInfo.Name = "toolToggleDisplayInfo";
            this.toolToggleDisplayInfo.Padding = new System.Windows.Forms.Padding(2, 2, 2, 1);
            this.toolToggleDisplayInfo.Size = new System.Drawing.Size(28, 27);
            this.toolToggleDisplayInfo.Text = "Masquer le volet de prévisualisation";
            // 
            // toolSeparator1
            // 
            this.toolSeparator1.AutoSize = false;
            this.toolSeparator1.Name = "toolSeparator1";
            this.toolSeparator1.Size = new System.Drawing.Size(6, 22);
            this.toolSeparator1.Visible = false;
            // 
            // toolBrowseDelete
            // 
            this.toolBrowseDelete.AutoToolTip = false;
            this.toolBrowseDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBrowseDelete.Enabled = false;
            this.toolBrowseDelete.Image = ((System.Drawing.Image)(resources.GetObject("toolBrowseDelete.Image")));
            this.toolBrowseDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBrowseDelete.Margin = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.toolBrowseDelete.Name = "toolBrowseDelete";
            this.toolBrowseDelete.Padding = new System.Windows.Forms.Padding(2, 2, 2, 1);
            this.toolBrowseDelete.Size = new System.Drawing.Size(28, 27);
            this.toolBrowseDelete.Text = "Supprimer";
            this.toolBrowseDelete.Visible = false;
            // 
            // panel1
            // 
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this.imageToolStrip);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Enabled = false;
            this.panel1.Location = new System.Drawing.Point(0, 324);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(468, 35);
            this.panel1.TabIndex = 12;
            // 
            // pictureViewer1
            // 
            this.pictureViewer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureViewer1.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.pictureViewer1.Location = new System.Drawing.Point(0, 0);
            this.pictureViewer1.Name = "pictureViewer1";
            this.pictureViewer1.NoImageSize = new System.Drawing.Size(80, 80);
            this.pictureViewer1.Size = new System.Drawing.Size(324, 324);
            this.pictureViewer1.ImageScaleChanged += new System.EventHandler(this.pictureViewer1_ImageScaleChanged);
            this.pictureViewer1.SizeModeChanged += new System.EventHandler(this.pictureViewer1_SizeModeChanged);
            this.pictureViewer1.SizeChanged += new System.EventHandler(this.pictureViewer1_SizeChanged);
            this.pictureViewer1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureViewer1_MouseClick);
            // 
            // ImageViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureViewer1);
            this.Controls.Add(this.panel1);
            this.Name = "ImageViewer";
            this.Size = new System.Drawing.Size(468, 359);
            this.imageToolStrip.ResumeLayout(false);
            this.imageToolStrip.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
