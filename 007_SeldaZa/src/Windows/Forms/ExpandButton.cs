/*
 * A CheckBox subclass that paints as an expand/collapse toggle: a glyph square at the left and the
 * text beside it. Checked means expanded and shows TextExpanded; unchecked shows TextCollapsed. On
 * Metro-family systems the glyph is drawn as a chevron inside a circle; otherwise it is a resource
 * image picked from the ImageList by checked, hot and pressed state. Mouse, keyboard and focus
 * overrides keep the hot and pressed flags current and invalidate so OnPaint redraws. With
 * AutoSize, SetBoundsCore enlarges bounds for NewGlyphSize, which is computed from the font height
 * and DPI.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Security.Permissions;
using SeldaZa.Properties;
using SeldaZa;

namespace SeldaZa.Windows.Forms
{
	public class ExpandButton : CheckBox
	{
		#region Member Variables

		/// <summary>
		/// GlyphSize is the system check-box glyph measured in the constructor; NewGlyphSize is the
		/// square actually drawn. Layout uses the difference between the two.
		/// </summary>
		Size GlyphSize = new Size(20, 20);
		Size NewGlyphSize = new Size(20, 20);
		ImageList GlyphImageList = new ImageList
		{
			ImageSize = new Size(20, 20),
			ColorDepth = ColorDepth.Depth32Bit
		};

		bool isMetroFamily;
		bool hot;
		bool pressed;
		/// <summary>
		/// Set by CalcGlyphSize, so SetBoundsCore computes the glyph size only on the first
		/// auto-sized bounds change that finds it unset.
		/// </summary>
		bool STATE_GlyphSizeCalculated;
		#endregion

		#region Constructor

		public ExpandButton ()
		{
			InitializeComponent();
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);

			using (Graphics graphics = this.CreateGraphics())
			{
				GlyphSize = CheckBoxRenderer.GetGlyphSize(graphics, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
			}
			
			// The images are added only after this line, so they are stored at this size.
			GlyphImageList.ImageSize = NewGlyphSize;

			// On Metro-family systems the image list stays empty and DrawImageMetro is used
			// instead.
			if(SeldaZaEnvironment.OSVersion.IsMetroFamily)
			{
				this.isMetroFamily = true;
				return;
			}

			this.isMetroFamily = false;
			GlyphImageList.Images.Add("NormalDown", Resources.ButtonDown);
			GlyphImageList.Images.Add("NormalUp", Resources.ButtonUp);
			GlyphImageList.Images.Add("HotDown", Resources.ButtonDown_Hot);
			GlyphImageList.Images.Add("HotUp", Resources.ButtonUp_Hot);
			GlyphImageList.Images.Add("PressedDown", Resources.ButtonDown_Pressed);
			GlyphImageList.Images.Add("PressedUp", Resources.ButtonUp_Pressed);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Size = new System.Drawing.Size(75, 23);
			this.AutoSize = true;
			this.AutoCheck = true;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		protected override Size DefaultSize
		{
			get
			{
				return new Size(75, 23);
			}
		}
		#endregion

		#region Public Property
		string _textExpanded;
		[DefaultValue(null)]
		[Category("Appearance")]
		public string TextExpanded
		{
			get
			{
				return _textExpanded;
			}
			set
			{
				// A blank value is stored but leaves Text alone; it only replaces Text when the
				// button is currently checked, otherwise OnCheckedChanged applies it later.
				if (value != _textExpanded)
				{
					_textExpanded = value;
					if (!string.IsNullOrWhiteSpace(value) && this.Checked)
					{
						this.Text = value;
					}
				}
			}
		}

		string _textCollapsed;
		[DefaultValue(null)]
		[Category("Appearance")]
		public string TextCollapsed
		{
			get
			{
				return _textCollapsed;
			}
			set
			{
				// Mirrors TextExpanded, but applies to Text only while the button is unchecked.
				if (value != _textCollapsed)
				{
					_textCollapsed = value;
					if (!string.IsNullOrWhiteSpace(value) && !this.Checked)
					{
						this.Text = value;
					}
				}
			}
		}

		#endregion

		#region Public Method

		/// <summary>
		/// The designer persists the value only when it is non-blank.
		/// </summary>
		public bool ShouldSerializeTextCollapsed()
		{
			return !string.IsNullOrWhiteSpace(this.TextCollapsed);
		}

		public bool ShouldSerializeTextExpanded()
		{
			return !string.IsNullOrWhiteSpace(this.TextExpanded);
		}


		#endregion

		#region Other Event

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle clientRect = this.ClientRectangle;

			e.Graphics.FillRectangle(new SolidBrush(this.BackColor), clientRect);

			// The glyph occupies a NewGlyphSize square at the client area's top-left corner.
			clientRect = new Rectangle(clientRect.Left, clientRect.Top, NewGlyphSize.Width, NewGlyphSize.Height);

			if(this.isMetroFamily)
			{
				this.DrawImageMetro(e.Graphics, clientRect);
			}
			else
			{
				this.DrawImage(e.Graphics, clientRect);
			}

			clientRect = this.ClientRectangle;

			TextFormatFlags flags = TextFormatFlags.Default;

			switch (TextAlign)
			{
				case System.Drawing.ContentAlignment.BottomCenter:
					flags = TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
					break;
				case System.Drawing.ContentAlignment.BottomRight:
					flags = TextFormatFlags.Bottom | TextFormatFlags.Right;
					break;
				case System.Drawing.ContentAlignment.BottomLeft:
					flags = TextFormatFlags.Bottom;
					break;
				case System.Drawing.ContentAlignment.MiddleCenter:
					flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
					break;
				case System.Drawing.ContentAlignment.MiddleRight:
					flags = TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
					break;
				case System.Drawing.ContentAlignment.MiddleLeft:
					flags = TextFormatFlags.VerticalCenter;
					break;
				case System.Drawing.ContentAlignment.TopCenter:
					flags = TextFormatFlags.HorizontalCenter;
					break;
				case System.Drawing.ContentAlignment.TopRight:
					flags = TextFormatFlags.Right;
					break;
				case System.Drawing.ContentAlignment.TopLeft:
					flags = TextFormatFlags.Default;
					break;
				default:
					flags = TextFormatFlags.Default;
					break;
			}
			// The text area starts right after the glyph and is narrowed by the glyph growth
			// again. Example: a 100x24 client, NewGlyphSize 22 and GlyphSize 13 give X 22 and
			// width 100 - (22 + 9) = 69. The rectangle is moved up one pixel and takes Bottom as
			// its height.
			clientRect = new Rectangle(clientRect.Left + NewGlyphSize.Width, clientRect.Top - 1, clientRect.Right - (clientRect.Left + NewGlyphSize.Width + (NewGlyphSize.Width - GlyphSize.Width)), clientRect.Bottom);
			if (!this.UseMnemonic)
			{
				flags |= TextFormatFlags.NoPrefix;
			}
			if (!this.ShowKeyboardCues)
			{
				flags |= TextFormatFlags.HidePrefix;
			}
			// Example: a glyph width of 22 gives a 3-pixel gap between glyph and text, leaving X
			// 25 and width 66.
			int amount = NewGlyphSize.Width / 6;
			clientRect.X += amount;
			clientRect.Width -= amount;
			TextRenderer.DrawText(e.Graphics, this.Text, this.Font, clientRect, ForeColor, flags);
			if (this.Focused && this.ShowFocusCues)
			{
				// Draw focus rect according to text size
				Size sz = TextRenderer.MeasureText(e.Graphics, this.Text, this.Font,
											clientRect.Size, flags);

				if ((flags & TextFormatFlags.VerticalCenter) == TextFormatFlags.VerticalCenter)
				{
					// Centers the focus rectangle roughly on the measured text, 2 pixels taller
					// than it.
					clientRect = new Rectangle(clientRect.Left, clientRect.Top + (sz.Height - clientRect.Top) / 2 - 3,
																			sz.Width, sz.Height + 2);
				}

				if ((flags & TextFormatFlags.HorizontalCenter) == TextFormatFlags.HorizontalCenter)
				{
					clientRect = new Rectangle(clientRect.Left + (sz.Width - clientRect.Left) / 2, clientRect.Top,
																			sz.Width, sz.Height);
				}

				ControlPaint.DrawFocusRectangle(e.Graphics, new Rectangle(clientRect.Location, clientRect.Size));
			}
		}

		void DrawImageMetro(Graphics graphics, Rectangle bounds)
		{
			Color activeColor = Color.Gray;
			// Only the circle outline darkens when hot or pressed; the chevron is always filled
			// gray.
			if (this.hot || this.pressed)
			{
				activeColor = Color.Black;
			}

			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			// Centers the glyph vertically in the client height.
			int yDistance = (this.ClientSize.Height - bounds.Height) / 2;

			Rectangle circleBounds = bounds;
			circleBounds.Offset(0, yDistance);
			circleBounds.Height -= 2;
			circleBounds.Width -= 2;
			using(Pen pen = new Pen(activeColor, 1.0f))
			{
				graphics.DrawEllipse(pen, circleBounds);
			}
			
			// The chevron is laid out in 20-unit design space with its apex at the top, so it
			// points up when checked. Unchecked, the y = 6 - y flip moves the apex to 6 and the
			// arm ends to -1.5, so it points down.
			PointF[] points = new PointF[7];
			points[0] = new PointF(0, 0);
			points[1] = new PointF(5, 5);
			points[2] = new PointF(5, 7.5f);
			points[3] = new PointF(0, 2.5f);
			points[4] = new PointF(-5, 7.5f);
			points[5] = new PointF(-5, 5);
			points[6] = new PointF(0, 0);
			if(!this.Checked)
			{
				for(int i = 0; i < points.Length; i++)
				{
					points[i].Y *= -1;
					points[i].Y += 6;
				}
			}
			// Scales the design units to the glyph width; a width of 20 gives a factor of 1.
			float amount = bounds.Width / 20.0f;
			for (int i = 0; i < points.Length; i++)
			{
				points[i].X *= amount;
				points[i].Y *= amount;
			}


			float xOffset = points[2].X * 2.0f;
			float yOffset = (this.Checked ? points[2].Y + 2.5f * amount : points[0].Y);

			// With a factor of 1: (20 - 10) / 2 + 5 - 1 = 9, so the apex sits at x 9, the center
			// of the circle, which was shrunk by 2 pixels.
			xOffset = ((bounds.Width - xOffset) / 2) + points[2].X - (1 * amount);
			// Checked, this gives (20 - 10) / 2 = 5, so the apex sits at 5 and the arms reach
			// 12.5. Unchecked, (20 - 6) / 2 = 7, so the apex sits at 13.
			yOffset = ((bounds.Height - yOffset) / 2.0f);
			yOffset += yDistance;
			for (int i = 0; i < points.Length; i++)
			{
				points[i].X += xOffset;
				points[i].Y += yOffset;
			}

			using(System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
			{
				path.AddPolygon(points);
				graphics.FillPath(System.Drawing.Brushes.Gray, path);
			}
		}

		void DrawImage(Graphics graphics, Rectangle bounds)
		{
			string key;
			// Checked uses the Up images and unchecked the Down images; pressed takes priority
			// over hot.
			if(this.Checked)
			{
				if(!this.hot && !this.pressed)
				{
					key = "NormalUp";
				}
				else
				{
					key = (!this.pressed) ? "HotUp" : "PressedUp";
				}
			}
			else if(!this.hot && !this.pressed)
			{
				key = "NormalDown";
			}
			else
			{
				key = (!this.pressed) ? "HotDown" : "PressedDown";
			}

			graphics.DrawImageUnscaled(this.GlyphImageList.Images[key], bounds);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			// Runs before the base call raises FontChanged, so handlers see the new glyph size.
			CalcGlyphSize();
			base.OnFontChanged(e);
		}

		void CalcGlyphSize()
		{
			int height;
			
			using(Graphics graphics = this.CreateGraphics())
			{
				// Font height plus 7.25 pixels scaled by DPI. Example: a font height of 15 at 96
				// DPI gives 22; at 144 DPI, 15 + 10.875 truncates to 25.
				height = (int)(this.Font.Height + (7.25f * (graphics.DpiX / 96.0f)));
			}

			this.NewGlyphSize = new Size(height, height);
			this.STATE_GlyphSizeCalculated = true;
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (this.AutoSize)
			{
				if(!this.STATE_GlyphSizeCalculated)
				{
					this.CalcGlyphSize();
				}

				// Only size-related changes are adjusted; changes to location alone pass through
				// unchanged.
				switch (specified)
				{
					case BoundsSpecified.None:
					case BoundsSpecified.Width:
					case BoundsSpecified.Height:
					case BoundsSpecified.Size:
					case BoundsSpecified.All:
						int amount = NewGlyphSize.Width / 6;
						// Example: a glyph width of 22 gives amount 3 and extra height 3 - 0 = 3,
						// so the minimum height is 25.
						int expectedHeight = amount - (amount / 4);
						// Widens by the glyph growth plus the gap. Example: GlyphSize 13 and
						// NewGlyphSize 22 add 9 + 3 = 12.
						if (width >= GlyphSize.Width + amount)
						{
							if (specified == BoundsSpecified.None)
							{
								// A right-anchored control is shifted left by the glyph growth so
								// that its right edge stays put.
								if ((this.Anchor & AnchorStyles.Right) == AnchorStyles.Right)
									this.Left = x = x - (NewGlyphSize.Width - GlyphSize.Width);
							}

							width += (NewGlyphSize.Width - GlyphSize.Width) + amount;

						}
						if (height < NewGlyphSize.Height + expectedHeight)
						{
							if (specified == BoundsSpecified.None)
							{
								if ((this.Anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom)
									this.Top = y = y - (NewGlyphSize.Height - height);
							}
							height = NewGlyphSize.Height + expectedHeight;
						}

						// Size.Empty means no limit is set; these clamps run after the glyph
						// adjustments, so they have the final say.
						if (!this.MinimumSize.Equals(Size.Empty))
						{
							if (width < this.MinimumSize.Width)
								width = this.MinimumSize.Width;
							if (height < this.MinimumSize.Height)
								height = this.MinimumSize.Height;
						}

						if (!this.MaximumSize.Equals(Size.Empty))
						{
							if (width > this.MaximumSize.Width)
								width = this.MaximumSize.Width;
							if (height > this.MaximumSize.Height)
								height = this.MaximumSize.Height;
						}
						break;
				}
			}

			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override void OnMouseEnter(EventArgs eventargs)
		{
			this.hot = true;
			this.Invalidate();

			base.OnMouseEnter(eventargs);
		}

		protected override void OnEnter(EventArgs e)
		{
			// Gaining focus through the keyboard also shows the hot glyph, wherever the cursor is.
			this.hot = true;
			this.Invalidate();

			base.OnEnter(e);
		}

		protected override void OnMouseLeave(EventArgs eventargs)
		{
			// Whatever capture state applies, hot ends up true exactly when the cursor is inside
			// the client area.
			bool contain = this.ContainsCursor;
			
			if (!this.Capture && !contain)
			{
				this.hot = false;
			}
			
			if (contain)
			{
				this.hot = true;
			}
			else
			{
				this.hot = false;
			}

			this.Invalidate();
			
			base.OnMouseLeave(eventargs);
		}

		protected override void OnLeave(EventArgs e)
		{
			bool contain = this.ContainsCursor;

			if (!this.Capture && !contain)
			{
				this.hot = false;
			}

			if (contain)
			{
				this.hot = true;
			}
			else
			{
				this.hot = false;
			}

			this.Invalidate();

			base.OnLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			this.pressed = true;
			this.Invalidate();

			base.OnMouseDown(mevent);
		}

		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			bool contain = this.ContainsCursor;

			// Hot is only raised here; clearing it when the cursor is outside is left to
			// OnMouseLeave.
			this.pressed = false;

			if (contain)
			{
				this.hot = true;
			}

			this.Invalidate();

			base.OnMouseUp(mevent);

		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// KeyData must equal Space exactly, so Space held with a modifier does not show the
			// pressed glyph.
			if (e.KeyData == Keys.Space)
			{
				this.pressed = true;
				this.Invalidate();
			}

			base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs kevent)
		{
			bool contain = this.ContainsCursor;

			this.pressed = false;
			if (!this.Capture && !contain)
			{
				this.hot = false;
			}

			if (contain)
			{
				this.hot = true;
			}
			else
			{
				this.hot = false;
			}

			this.Invalidate();

			base.OnKeyUp(kevent);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			bool contain = ContainsCursor;

			// Losing focus ends any pressed look that a held Space key started.
			this.pressed = false;

			if (!this.Capture && !contain)
			{
				this.hot = false;
			}

			if (contain)
			{
				this.hot = true;
			}
			else
			{
				this.hot = false;
			}

			this.Invalidate();

			base.OnLostFocus(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			if (this.ContainsCursor)
			{
				this.hot = true;
			}
			else
			{
				this.hot = false;
			}
			this.Invalidate();

			base.OnGotFocus(e);
		}

		protected override void OnCheckedChanged(EventArgs e)
		{
			// Text is swapped before the base call raises CheckedChanged, so handlers see the new
			// Text. A blank text for the new state leaves the current Text unchanged.
			if (this.Checked)
			{
				if (!string.IsNullOrWhiteSpace(this.TextExpanded))
				{
					this.Text = this.TextExpanded;
				}
			}
			else
			{
				if (!string.IsNullOrWhiteSpace(this.TextCollapsed))
				{
					this.Text = this.TextCollapsed;
				}
			}

			base.OnCheckedChanged(e);
		}

		#endregion

		#region Private Method

		bool ContainsCursor
		{
			get
			{
				// Converts the screen cursor position to client coordinates before testing it
				// against the client area.
				return this.ClientRectangle.Contains(this.PointToClient(Cursor.Position));
			}
		}

		#endregion


	}
}
