/*
 * A custom-painted, focusable choice control. It draws a themed list-view group header background,
 * an optional image, a one-line title in an enlarged font and a description below it. The image
 * comes either from the Image property or from an image list looked up by index or key, and
 * choosing one source clears the other. The nested indexer classes turn an index or key into a
 * list position against the owner's ImageList. A mouse press or a Return/Space press sets Checked
 * and raises CheckedChanged. The enlarged title font is static, shared by all instances, and
 * released when the last instance is disposed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using System.Drawing.Design;

namespace SeldaZa.Windows.Forms
{
	[Browsable(false), ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	internal class ChoiceButton : Control
	{
		/// <summary>
		/// Holds either an integer index or a string key, never both: each setter resets the other
		/// value and records the active mode in useIntegerIndex.
		/// </summary>
		internal class ImageListIndexer {
			string key = string.Empty;
			int index = -1;
			bool useIntegerIndex = true;

			private System.Windows.Forms.ImageList imageList;
			public virtual System.Windows.Forms.ImageList ImageList {
				get {
			
					return imageList;
				}
				set {
				
					imageList = value;
				}
			}

			public virtual string Key {
				get {
			
					return this.key;
				}
				set {
				
					this.index = -1;
					// A null key is stored as an empty string, so Key never returns null.
					this.key = ((value == null) ? string.Empty : value);
					this.useIntegerIndex = false;
				}
			}

			/// <summary>
			///  Gets or sets the index of the indexer.
			/// </summary>
			public virtual int Index {
				get {

					return this.index;
				}
				set {

					this.key = string.Empty;
					this.index = value;
					this.useIntegerIndex = true;
				}
			}

			/// <summary>
			/// In index mode the stored index is returned as is; in key mode the key is looked up
			/// with IndexOfKey, which gives -1 for an unknown key, and -1 is also returned when
			/// there is no list.
			/// </summary>
			public virtual int ActualIndex {
				get {
			
					if (this.useIntegerIndex) {
				
						return this.Index;
					}
					else {
				
						if (ImageList != null) {
					
							return ImageList.Images.IndexOfKey(Key);
						}
						else {
					
							return -1;
						}
					}
				}
			}
		}

		/// <summary>
		/// Always reads the list from the owning control; its ImageList setter ignores assignments,
		/// so the list cannot drift from the owner's.
		/// </summary>
		internal class ChoiceButtonImageIndexer : ChoiceButton.ImageListIndexer
		{
			/// <summary>
			/// A separate mode flag that the Key and Index overrides keep in step with the base
			/// setters.
			/// </summary>
			private bool useIntegerIndex = true;
			private ChoiceButton owner;

			public ChoiceButtonImageIndexer(ChoiceButton owner)
			{
				this.owner = owner;
			}

			public override System.Windows.Forms.ImageList ImageList
			{
				get
				{
					if (owner != null)
					{
						return owner.ImageList;
					}
					else
					{
						return null;
					}
				}
				set
				{
				}
			}

			public override string Key
			{
				get
				{
					return base.Key;
				}
				set
				{
					base.Key = value;
					this.useIntegerIndex = false;
				}
			}

			public override int Index
			{
				get
				{

					return base.Index;
				}
				set
				{

					base.Index = value;
					useIntegerIndex = true;
				}
			}

			/// <summary>
			/// In index mode an index past the end is clamped to the last image, e.g. Index 5 with
			/// 3 images resolves to 2.
			/// </summary>
			public override int ActualIndex
			{
				get
				{
					if (this.useIntegerIndex)
					{
						if (this.Index >= ImageList.Images.Count)
						{
							return ImageList.Images.Count - 1;
						}
						return this.Index;
					}
					else
					{
						if (ImageList != null)
						{
							return ImageList.Images.IndexOfKey(Key);
						}
						else
						{
							return -1;
						}
					}
				}
			}
		}
		/// <summary>
		/// Title colour used whenever no ForeColor has been assigned.
		/// </summary>
		private static readonly Color sInstructionTextColor = Color.FromArgb(0, 51, 153);

		/// <summary>
		/// Number of live instances; Dispose decrements it and releases the shared font when it
		/// reaches zero.
		/// </summary>
		private static int createdCount;

		/// <summary>
		/// Stays Color.Empty until ForeColor is assigned; the ForeColor getter and
		/// ShouldSerializeForeColor test that emptiness.
		/// </summary>
		Color foreColor;
		Image image;
		ChoiceButtonImageIndexer imageIndexer;
		ImageList imageList;
		string description;
		string text;
		/// <summary>
		/// checkedDown backs Checked, hotTracked is true while the mouse is over the control, and
		/// pressedDown is true between a press and its release.
		/// </summary>
		bool checkedDown;
		bool hotTracked;
		bool pressedDown;

		/// <summary>
		/// Cached pixel height of the title font; -1 means it has not been measured yet.
		/// </summary>
		private int instructionFontHeight = -1;
		private static Font sDefaultInstructionFont;

		public ChoiceButton()
		{
			createdCount++;

			// The control paints everything itself into a double buffer in OnPaint; Selectable
			// lets it take focus so the key handlers run.
			SetStyle(ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		/// <summary>
		/// Created lazily from the Font of whichever instance reads it first, 3 points larger (a
		/// 9pt font gives 12pt), and then reused by every instance.
		/// </summary>
		private Font DefaultInstructionFont
		{
			get
			{
				if (sDefaultInstructionFont == null)
				{
					sDefaultInstructionFont = new Font(this.Font.FontFamily, Font.Size + 3f, Font.Style);
				}

				return sDefaultInstructionFont;
			}
		}

		/// <summary>
		/// OnPaint insets its drawing area by this padding: 10 left, 8 top, 18 right, 8 bottom.
		/// </summary>
		protected override Padding DefaultPadding
		{
			get
			{
				return new Padding(10, 8, 18, 8);
			}
		}

		protected override Size DefaultSize
		{
			get
			{
				return new Size(300, 62);
			}
		}

		[Browsable(true), SettingsBindable(true), RefreshProperties(RefreshProperties.All), DefaultValue(false), Category("Appearance"), Bindable(true)]
		public bool Checked
		{
			get
			{
				return checkedDown;
			}
			set
			{
				// Only a real change repaints and raises CheckedChanged; assigning the current
				// value does nothing.
				if (checkedDown != value)
				{
					checkedDown = value;
					Invalidate();
					OnCheckedChanged(EventArgs.Empty);
				}
			}
		}

		public override Color ForeColor
		{
			get
			{
				// Until a colour is assigned, the fixed title colour is returned instead of the
				// inherited one.
				if (foreColor.IsEmpty)
				{
					return sInstructionTextColor;
				}
				else
				{
					return base.ForeColor;
				}
			}
			set
			{
				base.ForeColor = value;
				foreColor = value;
			}
		}

		[DefaultValue(BorderStyle.None), Category("Appearance")]
		public virtual BorderStyle BorderStyle
		{
			// Fixed at None; there is no setter.
			get
			{
				return BorderStyle.None;
			}
		}

		[Category("Appearance")]
		public Image Image
		{
			get
			{
				// With no direct image, the getter falls back to the list entry at ActualIndex, so
				// Image can be non-null while the image field is null.
				if (image == null && ImageList != null && ImageIndexer.ActualIndex >= 0)
				{
					return ImageList.Images[ImageIndexer.ActualIndex];
				}
				return this.image;
			}
			set
			{
				// Compares against the resolved getter, so assigning the image already shown from
				// the list counts as no change.
				if (this.Image != value)
				{
					this.image = value;
					// The field is assigned first; ImageIndex = -1 and ImageList = null leave it
					// in place because they clear image only for an index other than -1 or a
					// non-null list.
					if (value != null)
					{
						// clear out any imagelist we have set up...
						ImageIndex = -1;
						ImageList = null;
					}
					Invalidate();
				}
			}
		}

		[Category("CatAppearance"), DefaultValue(-1), TypeConverterAttribute(typeof(ImageIndexConverter)), Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor)), RefreshProperties(RefreshProperties.Repaint)]
		public int ImageIndex
		{
			get
			{
				// ImageIndexer creates itself on first access, so in practice this branch is not
				// reached.
				if (ImageIndexer == null)
				{
					return -1;
				}

				int index = ImageIndexer.Index;
				// Clamps to the last image, e.g. a stored index of 4 with 2 images reads as 1.
				if (ImageList != null && index >= ImageList.Images.Count)
				{
					return ImageList.Images.Count - 1;
				}
				return index;
			}
			set
			{
				// -1 means no list image; any lower value throws.
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException("ImageIndex");
				}

				// Compares against the clamped getter value, not the raw stored index.
				if (ImageIndex != value)
				{
					if (value != -1)
					{
						// Null this.image - this is an exclusive or operation.  Either you
						// draw via the image or via the imagelist
						this.image = null;
					}

					// Switches the indexer to index mode and clears any key.
					ImageIndexer.Index = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Created lazily and bound to this control, so its ImageList always follows this control's
		/// list.
		/// </summary>
		internal ChoiceButtonImageIndexer ImageIndexer
		{
			get
			{
				if (imageIndexer == null)
				{
					ChoiceButtonImageIndexer i = new ChoiceButtonImageIndexer(this);
					imageIndexer = i;
				}
				return imageIndexer;
			}
			set
			{
				imageIndexer = value;
			}
		}

		[DefaultValue(""), TypeConverterAttribute(typeof(ImageKeyConverter)), Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor)), RefreshProperties(RefreshProperties.Repaint), Category("Appearance")]
		public string ImageKey
		{
			get
			{
				if (ImageIndexer != null)
				{
					return ImageIndexer.Key;
				}
				return null;
			}
			set
			{
				// Any key change, even to empty, clears the direct image and switches the indexer
				// to key mode, discarding the index.
				if (ImageKey != value)
				{
					image = null;
					ImageIndexer.Key = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(null), RefreshProperties(RefreshProperties.Repaint), Category("Appearance")]
		public ImageList ImageList
		{
			get
			{
				return imageList;
			}
			set
			{
				// Delegates built from the same method and target compare equal, so the -= calls
				// below remove the handlers added when the old list was attached.
				if (imageList != value)
				{
					// wire events
					EventHandler recreateHandler = new EventHandler(ImageListRecreateHandle);
					EventHandler disposedHandler = new EventHandler(DetachImageList);

					// The local deliberately shadows the field to capture the list being replaced.
					ImageList imageList = ImageList;
					if (imageList != null)
					{
						// unhook events
						imageList.RecreateHandle -= recreateHandler;
						imageList.Disposed -= disposedHandler;
					}

					if (value != null)
					{
						// Null this.image - this is an exclusive or operation.  Either you
						// draw via the image or via the imagelist
						this.image = null;
					}
					this.imageList = value;
					if (value != null)
					{
						// A recreated list handle triggers a repaint; disposal of the list
						// detaches it through DetachImageList.
						value.RecreateHandle += recreateHandler;
						value.Disposed += disposedHandler;
					}
					Invalidate();
				}
			}
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			// Disposing the shared font here makes the next read rebuild it from the newly set
			// font.
			set
			{
				base.Font = value;

				if (sDefaultInstructionFont != null)
				{
					sDefaultInstructionFont.Dispose();
					sDefaultInstructionFont = null;
				}
			}
		}

		private Font InstructionFont
		{
			get
			{
				return DefaultInstructionFont;
			}
		}

		protected int InstructionFontHeight
		{
			get
			{
				// Measured once per instance from the shared title font.
				if (instructionFontHeight == -1)
				{
					instructionFontHeight = InstructionFont.Height;
				}

				return instructionFontHeight;
			}
		}

		[Localizable(true), Category("CatAppearance"), Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)), SettingsBindable(true)]
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				if (description != value)
				{
					description = value;
					Invalidate();
				}
			}
		}

		[Browsable(true), Localizable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)), SettingsBindable(true)]
		public override string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				// Kept in this control's own field; only a changed value causes a repaint.
				if (this.text != value)
				{
					this.text = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// True from a mouse or Return/Space press until its release; read-only.
		/// </summary>
		public virtual bool Pressed
		{
			get
			{
				return pressedDown;
			}
		}

		public event EventHandler CheckedChanged;

		protected virtual void OnCheckedChanged(EventArgs e)
		{
			if (CheckedChanged != null)
			{
				CheckedChanged(this, e);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The area is cleared to BackColor before the themed background is drawn over it.
			e.Graphics.Clear(BackColor);

			Rectangle clientArea = this.ClientRectangle;
			// Background state: disabled; hot with Checked or Focused gives HotPressed; hot alone
			// gives Hot; Checked or Focused without hover gives PressedDisabled; otherwise Normal.
			VisualStyleElement ve;

			// draw background
			if (!Enabled)
			{
				ve = VisualStyleElementEx.ListView.GroupHeader.Disabled;
			}
			else if (hotTracked)
			{
				if (Checked || Focused)
				{
					ve = VisualStyleElementEx.ListView.GroupHeader.HotPressed;
				}
				else
				{
					ve = VisualStyleElementEx.ListView.GroupHeader.Hot;
				}
			}
			else if (Checked || Focused)
			{
				ve = VisualStyleElementEx.ListView.GroupHeader.PressedDisabled;
			}
			else
			{
				ve = VisualStyleElementEx.ListView.GroupHeader.Normal;
			}

			VisualStyleRenderer vsr = new VisualStyleRenderer(ve);
			vsr.DrawBackground(e.Graphics, clientArea);

			// With the default 300x62 size and padding, the working area is X 10, Y 8, width 272,
			// height 46.
			Padding p = Padding;

			// this is how much working area we have to play with around the padding
			Rectangle workingArea = new Rectangle(clientArea.X + p.Left, clientArea.Y + p.Top,
				clientArea.Width - p.Horizontal, clientArea.Height - p.Vertical);
			if (image != null)
			{
				// show the client controlled image
				Size imageSize = image.Size;
				// The image sits 5px left of and 7px below the working-area corner, clipped to the
				// working-area size. The area then shifts right by the image width minus 2: a 32px
				// image moves X from 10 to 40 and width from 272 to 242.
				e.Graphics.DrawImage(image, new Rectangle(workingArea.X - 5, workingArea.Y + 7,
					 Math.Min(imageSize.Width, workingArea.Width),
					 Math.Min(imageSize.Height, workingArea.Height)));
				// adjust our working area from the image and padding
				workingArea.Width = Math.Max(workingArea.Width - (imageSize.Width - 5 + 3),0);
				workingArea.X = workingArea.X + imageSize.Width - 5 + 3;
			}
			else if (imageList != null && ImageIndexer.ActualIndex > -1)
			{
				// show the imagelist, out imagelist stops at control height
				Size imageSize = ImageList.ImageSize;
				// Same layout as the direct image, using the list's ImageSize and the resolved
				// index.
				imageList.Draw(e.Graphics, workingArea.X - 5, workingArea.Y + 7,
					Math.Min(imageSize.Width, workingArea.Width),
					Math.Min(imageSize.Height, workingArea.Height),
					ImageIndexer.ActualIndex);
				// adjust our working area from the image and padding
				workingArea.Width = Math.Max(workingArea.Width - (imageSize.Width - 5 + 3), 0);
				workingArea.X = workingArea.X + imageSize.Width - 5 + 3;
			}

			// Figure out the text area
			Rectangle instructionsRect;
			// The title is one line with an ellipsis, no taller than the title font or the padded
			// client height; with no title the band has zero height, so the description starts at
			// the top.
			if (!string.IsNullOrEmpty(this.Text))
			{
				instructionsRect = new Rectangle(workingArea.X, workingArea.Y, workingArea.Width,
					Math.Min(
						InstructionFontHeight,
						// make sure doesn't go outside the client area
						clientArea.Height - p.Vertical)
						);
				TextRenderer.DrawText(e.Graphics, this.Text, this.InstructionFont, instructionsRect,
					ForeColor,
					TextFormatFlags.SingleLine | TextFormatFlags.WordEllipsis | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding);
			}
			else
			{
				instructionsRect = new Rectangle(workingArea.X, workingArea.Y, workingArea.Width, 0);
			}

			// Figure out the description area
			if (!string.IsNullOrEmpty(Description))
			{
				// The description band starts at the title's bottom and is one FontHeight tall,
				// capped at the working-area bottom; it is drawn only if it begins above that
				// bottom.
				instructionsRect = Rectangle.FromLTRB(
					instructionsRect.X,
					instructionsRect.Bottom,
					instructionsRect.Right,
					// make sure doesn't go outside the working area
					Math.Min(instructionsRect.Bottom + (int)(FontHeight), workingArea.Bottom)
					);
				// don't draw non-visible items
				if (instructionsRect.Y < workingArea.Bottom)
				{
					TextRenderer.DrawText(e.Graphics, Description, this.Font, instructionsRect, ForeColor,
						TextFormatFlags.WordEllipsis | TextFormatFlags.PreserveGraphicsClipping |
						TextFormatFlags.NoPadding);
				}
			}

			// The base call raises Paint after the custom drawing.
			base.OnPaint(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// KeyData includes modifiers, so only an unmodified Return or Space counts; the press
			// marks the control pressed and checks it.
			if (e.KeyData == Keys.Return || e.KeyData == Keys.Space)
			{
				pressedDown = true;
				e.Handled = true;

				Checked = true;
			}
			base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e.KeyData == Keys.Return || e.KeyData == Keys.Space)
			{
				pressedDown = false;
				e.Handled = true;
				// The release suppresses KeyPress and raises Click itself.
				e.SuppressKeyPress = true;
				OnClick(EventArgs.Empty);
			}
			base.OnKeyUp(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A mouse press takes focus and sets Checked before the base handler runs.
			pressedDown = true;
			Select();
			Checked = true;
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			pressedDown = false;
			Invalidate();
			base.OnMouseUp(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			hotTracked = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			hotTracked = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Repaints only when focus cues are shown, since focus changes the background.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			// only invalidate if we are in keyboard mode
			if (this.ShowFocusCues)
			{
				Invalidate();
			}
			base.OnEnter(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			// only invalidate if we are in keyboard mode
			if (this.ShowFocusCues)
			{
				Invalidate();
			}
			base.OnLeave(e);
		}

		protected override void Dispose(bool disposing)
		{
			// The guard makes the cleanup and the count decrement run only on the first disposal.
			if (!IsDisposed)
			{
				if (disposing)
				{
					if (ImageList != null)
					{
						// unhook events
						ImageList.Disposed -= new EventHandler(DetachImageList);
						ImageList.RecreateHandle -= new EventHandler(ImageListRecreateHandle);
						// The field is assigned directly so that no Invalidate runs on a disposing
						// control.
						imageList = null; // dont call the prop cause it will trigger an invalidate...
					}

					if (this.Image != null)
					{
						this.image = null;
					}

					createdCount--;

					// After the last instance is disposed the shared font is released, and the
					// next instance to read it builds a new one.
					if (createdCount <= 0)
					{
						if (sDefaultInstructionFont != null)
						{
							sDefaultInstructionFont.Dispose();
							sDefaultInstructionFont = null;
						}
					}

					if (this.CheckedChanged != null)
					{
						// Drops all CheckedChanged subscribers.
						CheckedChanged = null;
					}
				}
			}
			base.Dispose(disposing);
		}

		private void ImageListRecreateHandle(object sender, EventArgs e)
		{
			// Repaints only if a window handle already exists.
			if (IsHandleCreated)
			{
				Invalidate();
			}
		}

		private void DetachImageList(object sender, EventArgs e)
		{
			// Goes through the ImageList setter, which unhooks the list's handlers and repaints.
			ImageList = null;
		}
		/// <summary>
		///  Deserialization routine -- resets image to null.
		/// </summary>
		private void ResetImage()
		{
			this.Image = null;
		}

		/// <summary>
		///  Serialization routine -- the image is serialized only when it was set directly.
		/// </summary>
		private bool ShouldSerializeImage()
		{
			return image != null;
		}

		bool ShouldSerializeForeColor()
		{
			// ForeColor is serialized only if it was explicitly assigned.
			return !foreColor.IsEmpty;
		}
	}
}
