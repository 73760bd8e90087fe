/*
 * Attaches a three-item context menu to a control: copy its text to the clipboard, or save a
 * screenshot of the whole window or of the client area only. The menu's Tag holds the target
 * control, so the shared static click handlers find it through the clicked item's Owner.Tag. Two
 * public entry points choose the image format, one from the save dialog's selected filter and one
 * from the file extension. Both end in a private overload that renders with DrawToBitmap and saves
 * with the encoder matching the format.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using SeldaZa.Properties;


namespace SeldaZa.Windows.Forms
{
    public class FormCaptureToBitmapHelper
    {
        public static void GenerateContext(Control control, Control contextOwner,
            EventHandler customCopyToClipboardClicked)
        {
            // A new menu is built on each call and replaces any ContextMenuStrip already on the
            // receiving control.
            ContextMenuStrip cms = new ContextMenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem();
            ToolStripMenuItem exitMenu = new ToolStripMenuItem();
            ToolStripMenuItem testMenu = new ToolStripMenuItem();

            cms.Items.AddRange(new ToolStripItem[] {
            fileMenu, exitMenu, testMenu});
            cms.Name = "formCaptureContextMenuStrip";
            cms.RenderMode = ToolStripRenderMode.System;
            // Storing the target here lets the handlers reach it even when the menu is hosted on
            // contextOwner instead.
            cms.Tag = control;

            //
            // fileMenu
            //
            fileMenu.Image = Resources.Copy_16x16;
            fileMenu.Name = "miCopyToClipboard";
            fileMenu.ShowShortcutKeys=false;
            fileMenu.Text = "Copier le message dans le presse-papier";
            // A custom handler replaces the default clipboard copy; it is not added alongside it.
            if (customCopyToClipboardClicked != null)
                fileMenu.Click += customCopyToClipboardClicked;
            else
                fileMenu.Click += new EventHandler(miCopyToClipboard_Click);

            exitMenu.Name = "miFullDialogShot";
            exitMenu.Text = "Capturer la fenêtre entière";
            exitMenu.Click += new EventHandler(miFullDialogShot_Click);
            //
            // testMenu
            //
            testMenu.Name = "miDialogShot";
            testMenu.ShowShortcutKeys = false;
            testMenu.Text = "Capturer la fenêtre";
            testMenu.Click += new EventHandler(miDialogShot_Click);

            // contextOwner wins when it is non-null, so the right-click can live on a different
            // control than the one captured.
            if (contextOwner != null)
                contextOwner.ContextMenuStrip = cms;
            else
                control.ContextMenuStrip = cms;
        }


        /// <summary>
        /// Same as the full overload with no separate context owner.
        /// </summary>
        public static void GenerateContext(Control control, 
            EventHandler customCopyToClipboardClicked)
        {
            GenerateContext(control,null,customCopyToClipboardClicked);
        }

        /// <summary>
        /// Default menu: hosted on the control itself, with the built-in text copy.
        /// </summary>
        public static void GenerateContext(Control control)
        {
            GenerateContext(control,null,null);
        }


        static void miCopyToClipboard_Click(object sender, EventArgs e)
        {
            ToolStripItem mi = sender as ToolStripItem;
            // Owner is the ContextMenuStrip built in GenerateContext, whose Tag holds the captured
            // control.
            Control con = mi.Owner.Tag as Control;
            StringBuilder sb = new StringBuilder();
            // Only the control's Text is copied, with a label prefix and a CRLF line ending.
            sb.AppendFormat("Texte : {0}\r\n", con.Text );


            Clipboard.SetText(sb.ToString());
        }

        static void miDialogShot_Click(object sender, EventArgs e)
        {
            ToolStripItem mi = sender as ToolStripItem;
            Control con = mi.Owner.Tag as Control;
            CaptureDialogToFile(con, false );
        }

        static void miFullDialogShot_Click(object sender, EventArgs e)
        {
            ToolStripItem mi = sender as ToolStripItem;
            Control con = mi.Owner.Tag as Control;
            CaptureDialogToFile(con, true );
        }

        public static void CaptureDialogToFile(Control control,bool frame )
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory =
               Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            sfd.DefaultExt = ".png";
            sfd.FileName = "dialogCapture";
            sfd.ValidateNames = true;
            sfd.Filter = "Image Bitmap|*.bmp|Image Jpeg|*.jpg|Image Png|*.png|Image Gif|*.gif";
            // FilterIndex is 1-based, so 3 preselects the PNG entry.
            sfd.FilterIndex = 3;

            if (sfd.ShowDialog(control) == DialogResult.OK)
            {
                ImageFormat format = ImageFormat.Png;
                // The format follows the filter left selected, not the typed extension. Example:
                // choosing index 2 with the name "a.png" saves JPEG data.
                switch (sfd.FilterIndex)
                {
                    case 1:
                        format = ImageFormat.Bmp;
                        break;
                    case 2:
                        format = ImageFormat.Jpeg;
                        break;
                    case 3:
                        format = ImageFormat.Png;
                        break;
                    case 4:
                        format = ImageFormat.Gif;
                        break;
                    default:
                        format = ImageFormat.Png;
                        break;
                }

                CaptureDialogToFile(control,frame, sfd.FileName, format);
            }
        }

        public static void CaptureDialogToFile(Control control, bool frame, string filename)
        {
            ImageFormat format = ImageFormat.Png;

            // Lowercasing makes ".PNG" match. A missing or unknown extension gives an empty or
            // unmatched string and falls through to PNG.
            string ext = Path.GetExtension(filename).ToLower();
            switch ( ext )
            {
                case ".bmp":
                    format = ImageFormat.Bmp;
                    break;
                case ".jpg":
                case ".jpeg":
                    format = ImageFormat.Jpeg;
                    break;
                case ".gif":
                    format = ImageFormat.Gif;
                    break;
                case ".png":
                default:
                    format = ImageFormat.Png;
                    break;
            }


            CaptureDialogToFile(control,frame, filename, format);
        }

        static void CaptureDialogToFile(Control control, bool frame, 
            string filename, ImageFormat imgformat )
        {
            // The single quality parameter (93) is passed to whichever encoder is used, not only
            // JPEG.
            System.Drawing.Imaging.Encoder ImageEncoder = System.Drawing.Imaging.Encoder.Quality;
            EncoderParameters ImageEncoderParameters = 
                new EncoderParameters(1);
            ImageEncoderParameters.Param[0] =
                new EncoderParameter(ImageEncoder, 93L);

            // bmp holds the whole control at its full Size, frame included.
            using (Bitmap bmp = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(
                    bmp, new Rectangle(Point.Empty, control.Size));

                if ( frame == false )
                {
                    // The offset is control.Location mapped through PointToClient. Drawing bmp at
                    // that point in a client-sized bitmap keeps only what overlaps the client
                    // rectangle.
                    Point location = control.PointToClient(control.Location);
                    Bitmap b2 = new Bitmap(
                        control.ClientSize.Width, control.ClientSize.Height);


                    try
                    {
                        using (Graphics g = Graphics.FromImage(b2))
                        {
                            g.DrawImageUnscaled(bmp,location);
                        }
                        b2.Save(filename,GetEncoder(imgformat),ImageEncoderParameters);
                    }
                    finally
                    {
                        // b2 is disposed in finally so it is released even if Save throws.
                        if (b2 != null)
                            b2.Dispose();
                    }
                }
                else
                {
                    bmp.Save(filename, GetEncoder(imgformat), ImageEncoderParameters);
                }
            }
        }

        /// <summary>
        /// Finds the codec whose FormatID equals the format's Guid, and returns null when none
        /// matches.
        /// </summary>
        static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
