/*
 * Turns one image into animation frames and exports them as an animated GIF. The constructor takes
 * the image from the AnimationDialog. OnShown then asks an AnimationSettingsDialog for a column
 * and row count, builds frames with AnimatedImage.CreateFromImage and gives them to the ImageBox,
 * whose frame changes update the counter label. Play toggles the ImageBox animation at the
 * numInterval delay. Save writes the frames either through the GDI+ multi-frame encoder or, under
 * Mono, by joining single-frame GIFs with WriteGifFrame. _frames and _frame_empty are set only in
 * OnShown, which is also the only place that enables play and save.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ImageQuantization;
using ImageViewer.Themes;
using ImageViewer.Properties;

namespace ImageViewer.Dialogs {
	internal partial class AnimationForm : Form {

		AnimationDialog _dlg;
		/// <summary>
		/// The unsliced image from the dialog; OnShown slices it only if it is not null.
		/// </summary>
		Image _image;

		public AnimationForm(AnimationDialog dialog) {
			_dlg = dialog;
			InitializeComponent();

            chMode.SelectedIndex = 0;
			// appliquer l'image de dlg à la imagebox
			imageBox.Image = _image = _dlg.Image;
			// Without an image the toolbar and settings stay disabled, so nothing can be played or
			// saved.
			if(imageBox.Image != null)
            {
                imageBox.AnimatedImageFrames = new Image[] { _dlg.Image };
                toolStrip.Enabled = true;
                settingsPane.Enabled = true;
            }
            else
            {
                toolStrip.Enabled = false;
                settingsPane.Enabled = false;
            }



			UpdateLocale(); // nécessaire de localiser AVANT l'application du thème
			ApplyTheme();
		}



		// localiser l'interface
		private void UpdateLocale() {

			// Set before the early return so that OnShown can format the frame count in every
			// culture.
			_countFormater = Strings.Anim_ofX;

			if(System.Globalization.CultureInfo.CurrentUICulture.NativeName.StartsWith("fr"))
				return; // inutile de changer en français, c'est tout fait en français

			btnPlay.Text = Strings.Anim_Play;
			btnPrev.Text = Strings.Anim_Prev;
			btnNext.Text = Strings.Anim_Next;
			btnSave.Text = Strings.Anim_Save;

			lbMode.Text = Strings.Anim_Mode;
			lbInterval.Text = Strings.Anim_Interval;

			lbFrameCount.Text = string.Format(_countFormater, 1);

		}

		// appliquer le thème courant à l'interface
		private void ApplyTheme() {
			Theme theme = Theme.CurrentTheme;
			// With no current theme the designer colours are kept.
			if(theme is null)
				return;

			BackColor = theme.MainColor;
			ForeColor = theme.ForeColor;

			imageBox.BackColor = theme.WorkColor;
			toolStrip.BackColor = theme.MainColor;
			toolStrip.ForeColor = theme.ForeColor;

			numInterval.BackColor = theme.MainColor;
			numInterval.ForeColor = theme.ForeColor;
		}

		/// <summary>
		/// The settings are asked for once the form is visible; cancelling closes the form.
		/// </summary>
		protected override void OnShown(EventArgs e) {
			base.OnShown(e);

			var db = new AnimationSettingsDialog();
			if(db.ShowDialog(this) == DialogResult.OK) {

                // Slicing happens only for more than one cell: the defaults of 5 columns by 1 row
                // give 5 frames, while 1 by 1 keeps the single image.
                if (_image != null && ( db.Columns * db.Rows > 1) )
                {
                    var anim = new AnimatedImage();
                    var frames = anim.CreateFromImage(_image, db.Columns, db.Rows);
                    var iconRef = frames[0]?.Size ?? new Size();
                    // A blank bitmap the size of the first frame, kept as _frame_empty for
                    // btnPlay_Click.
                    var iconBrop = new Bitmap(iconRef.Width, iconRef.Height);
                    imageBox.Image = (frames.Length) > 0 ? frames[0] : iconBrop;
                    imageBox.AnimatedImageFrames = frames;
                    imageBox.AnimationInterval = (int)numInterval.Value;
                    _frames = frames;
                    _frame_empty = iconBrop;

                    btnPlay.Enabled = true;
                    btnSave.Enabled = true;

                    // Never shows fewer than one frame, even for an empty frame array.
                    lbFrameCount.Text = string.Format(_countFormater, Math.Max(frames.Length, 1));
                }

			} else {
				Close();
			}
		}

		private void numInterval_ValueChanged(object sender, EventArgs e) {
			imageBox.AnimationInterval = (int)numInterval.Value;
		}

		private void btnPlay_Click(object sender, EventArgs e) {
			btnPlay.Checked = btnPlay.Checked == false; // invert
			if(btnPlay.Checked) {
				// Before playback starts, the static Image is swapped for the blank bitmap from
				// OnShown.
				if (imageBox.Image != _frame_empty)
				{
					imageBox.Image = _frame_empty;
				}
				btnPlay.Text = "\uE103";
				imageBox.StartAnimation();
			} else {
				btnPlay.Text = "\uE102";
				imageBox.StopAnimation();
			}
		}

		private void imageBox_AnimationFrameChanged(object sender, EventArgs e) {
			// AnimationFrameIndex counts from 0, while the label counts from 1.
			lbFrameCurrent.Text = (imageBox.AnimationFrameIndex + 1).ToString();
		}

		/// <summary>
		/// A null filename falls back to "animation"; nothing is written if the save dialog is
		/// cancelled.
		/// </summary>
		private void SaveAnimationNEW(string filename)
		{
			var dialog = new SaveFileDialog {
				FileName = filename ?? "animation",
				Filter = "GIF Image|*.gif"
			};
			if(dialog.ShowDialog(this) == DialogResult.OK) {
				int length = _frames.Length;
				// GIF delays are in hundredths of a second: 100 ms gives 10 and the 10 ms minimum
				// gives 1, and the floor of 1 keeps the delay from being 0.
				int delay = Math.Max(1, (int) numInterval.Value / 10);
				var gifCodecInfo = GetEncoder(ImageFormat.Gif);
				var paramsFirst = new EncoderParameters(1);
				paramsFirst.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long) EncoderValue.MultiFrame);
				var paramsMiddle = new EncoderParameters(1);
				paramsMiddle.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long) EncoderValue.FrameDimensionTime);
				var paramsLast = new EncoderParameters(1);
				paramsLast.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long) EncoderValue.Flush);

				// delay must be set as PropertyTagFrameDelay and PropertyTagLoopCount
				var propDelay = (PropertyItem) FormatterServices.GetUninitializedObject(typeof(PropertyItem));
				propDelay.Id = 0x5100; // PropertyTagFrameDelay
				propDelay.Type = 4; // PropertyTagTypeLong
				// One 32-bit delay per frame, so 5 frames need 20 bytes, each filled with the same
				// value.
				propDelay.Len = length * 4;
				propDelay.Value = new byte[length * 4];
				byte[] delayData = BitConverter.GetBytes((uint) delay);
				for(int i = 0; i < length; i++) {
					Array.Copy(delayData, 0, propDelay.Value, i * 4, 4);
				}

				var propLoop = (PropertyItem) FormatterServices.GetUninitializedObject(typeof(PropertyItem));
				propLoop.Id = 0x5101; // PropertyTagLoopCount
				propLoop.Type = 3; // PropertyTagTypeShort
				propLoop.Len = 1;
				propLoop.Value = BitConverter.GetBytes((ushort) 0); // 0 = infinite


				// Mono's libgdiplus saves single-frame GIFs only (no SaveAdd, no SetPropertyItem on
				// a bitmap), so there each frame is saved alone and joined by WriteGifFrame.
				bool monoGdiPlus = Type.GetType("Mono.Runtime") != null;
				using(var stream = new FileStream(dialog.FileName, FileMode.Create)) {
					// Every frame is drawn onto a canvas the size of the first frame.
					var size = _frames[0].Size;
					bool first = true;
					Bitmap master = null;
					foreach(Image frame in _frames) {
						// quantize
						Bitmap quant;
						// Painting over white on a 32bpp canvas removes transparency before
						// OctreeQuantizer reduces the colours.
						using(Bitmap quant0 = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppPArgb)) {
							using(Graphics g = Graphics.FromImage(quant0)) {
								g.Clear(Color.White);
								Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);
								g.DrawImage(frame, rect, rect, GraphicsUnit.Pixel);
							}
							Quantizer q = new OctreeQuantizer(255, 8);
							quant = q.Quantize(quant0);
						}
						if(monoGdiPlus) {
							WriteGifFrame(stream, quant, delay, first);
							first = false;
							continue;
						}
						// GDI+ needs this order: the first frame carries the delay and loop
						// properties and is saved with MultiFrame, the next frames are added with
						// FrameDimensionTime, and a final Flush closes the file.
						if(first) {
							master = quant;
							master.SetPropertyItem(propDelay);
							master.SetPropertyItem(propLoop);
							master.Save(stream, gifCodecInfo, paramsFirst);
							first = false;
						} else {
							master.SaveAdd(quant, paramsMiddle);
						}
					}
					// encoder flush
					if(monoGdiPlus)
						stream.WriteByte(0x3B); // GIF trailer
					else
						master.SaveAdd(paramsLast);
				}
			}

		}





		/// <summary>
		/// Appends <paramref name="frame"/>, saved as a single-frame GIF, to the animated GIF being
		/// written: the first frame also writes the header and the endless-loop extension; each
		/// frame gets its delay and its own colour table.
		/// </summary>
		private static void WriteGifFrame(Stream output, Image frame, int delay, bool first) {
			byte[] gif;
			using(var ms = new MemoryStream()) {
				frame.Save(ms, ImageFormat.Gif);
				gif = ms.ToArray();
			}
			// Byte 10 of a GIF is the packed field of the logical screen descriptor.
			int flags = gif[10];
			// When the global colour table flag is set, the table holds 3 bytes times 2^(n+1)
			// entries; for n = 7 that gives 3 << 8 = 768 bytes.
			int tableLength = (flags & 0x80) != 0 ? 3 << ((flags & 7) + 1) : 0;
			if(first) {
				output.Write(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 }, 0, 6); // GIF89a
				output.Write(gif, 6, 4); // width, height
				// Packed field, background index and aspect ratio all 0, so there is no global
				// table and each frame carries its own.
				output.Write(new byte[] { 0, 0, 0 }, 0, 3); // no global colour table
				byte[] loop = { 0x21, 0xFF, 11, (byte) 'N', (byte) 'E', (byte) 'T', (byte) 'S', (byte) 'C', (byte) 'A', (byte) 'P', (byte) 'E', (byte) '2', (byte) '.', (byte) '0', 3, 1, 0, 0, 0 };
				output.Write(loop, 0, loop.Length);
			}
			// Skips the frame's own extensions up to its image descriptor.
			int pos = 13 + tableLength;
			// Each extension starts with 0x21; after its label come sub-blocks, each led by a
			// length byte, until a 0 terminator.
			while(gif[pos] == 0x21) {
				pos += 2;
				while(gif[pos] != 0)
					pos += gif[pos] + 1;
				pos++;
			}
			// Graphic control extension with the delay as a little-endian 16-bit value.
			byte[] control = { 0x21, 0xF9, 4, 0, (byte) delay, (byte) (delay >> 8), 0, 0 };
			output.Write(control, 0, control.Length);
			// The image separator, position and size; the packed byte at pos + 9 is handled
			// separately.
			output.Write(gif, pos, 9);
			if((gif[pos + 9] & 0x80) != 0) {
				output.WriteByte(gif[pos + 9]);
			} else {
				// The global colour table becomes the frame's local one.
				output.WriteByte((byte) ((gif[pos + 9] & 0x40) | 0x80 | (flags & 7)));
				output.Write(gif, 13, tableLength);
			}
			// The image data, without the file's trailer.
			output.Write(gif, pos + 10, gif.Length - pos - 11);
		}

		/// <summary>
		/// Returns the first codec whose FormatID matches the format, or null if none does.
		/// </summary>
		private ImageCodecInfo GetEncoder(ImageFormat format) {
			ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
			foreach(ImageCodecInfo codec in codecs)
				if(codec.FormatID == format.Guid)
					return codec;
			return null;
		}

		private void btnSave_Click(object sender, EventArgs e) {
			SaveAnimationNEW(_dlg.Name);
		}

        /// <summary>
        /// Set only when OnShown slices the image, and read by the save path.
        /// </summary>
        private Image[] _frames;
        private Image _frame_empty;
        /// <summary>
        /// Format string from Strings.Anim_ofX, filled with the total frame count.
        /// </summary>
        private string _countFormater;
    }
}
