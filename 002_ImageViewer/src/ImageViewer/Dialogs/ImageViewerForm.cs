/*
 * ImageViewerDialog keeps an Image and shows it in a modal ImageViewerForm. The form displays it
 * in a picture viewer whose colors come from the current theme. The window title shows the zoom
 * percentage and is refreshed whenever the viewer's scale changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SeldaZa.Windows.Forms;
using ImageViewer.Themes;

namespace ImageViewer.Dialogs
{
    internal class ImageViewerDialog
    {
        public Image Image { get; set; }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            var form = new ImageViewerForm(this);
            return form.ShowDialog(owner);
        }
    }

    internal partial class ImageViewerForm : Form
    {
        private ImageViewerDialog dialog;

        public ImageViewerForm(ImageViewerDialog dialog)
        {
            // InitializeComponent creates pictureViewer1 and must run first. The title, theme and
            // image steps below all touch it.
            InitializeComponent();

            this.dialog = dialog;
            this.Text = string.Format(Strings.Preview_Format, "100");
            this.SetCurrentScale();
            ApplyTheme();
            this.pictureViewer1.Image = dialog.Image;
            this.pictureViewer1.ImageScaleChanged += PictureViewer1_ImageScaleChanged;
        }

        private void PictureViewer1_ImageScaleChanged(object sender, EventArgs e)
        {
            SetCurrentScale();
        }

        private void SetCurrentScale()
        {
            // At scale 1 in NoZoom mode the title reads Preview_Auto; any other scale shows the
            // percentage truncated to an integer. For example, a scale of 0.756 shows 75.
            if (this.pictureViewer1.CurrentImageScale == 1d)
            {
                if (this.pictureViewer1.CurrentSizeMode == PictureViewerSizeMode.NoZoom)
                {
                    this.Text = Strings.Preview_Auto;
                }
                else
                {
                    this.Text = string.Format(Strings.Preview_Format, (int)(this.pictureViewer1.CurrentImageScale * 100));
                }
            }
            else
            {
                this.Text = string.Format(Strings.Preview_Format, (int)(this.pictureViewer1.CurrentImageScale * 100));
            }
        }

        private void ApplyTheme()
        {
            var theme = Theme.CurrentTheme;
            // With no current theme, the designer's gray background stays and the checker colors
            // keep the viewer's own defaults.
            if (theme != null)
            {
                this.pictureViewer1.BackColor = theme.EditColor;
                this.pictureViewer1.CheckerColor = theme.CheckerColor;
                this.pictureViewer1.BoardColor = theme.CheckerBoardColor;
            }
        }
    }
}
