using System;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// Vista Dialog Renderer.
	/// </summary>
	///
	/// <remarks>
	/// The vista dialog renderer paints the background of the parent control.
	/// All child controls in an area defined by the ButtonsPanelHeight are
	/// rendered with the background color defined in ButtonsPanelColor,
	/// giving the impression of a button panel far from the host vista dialog
	/// style. It's advisable to parent only buttons in this panel area at
	/// the bottom of the target dialog.
	/// </remarks>
	///
	/// <example>
	/// This sample draws a vista dialog behavior on the parent form
	/// <code>
	/// using System;
	/// using System.Windows.Forms;
	/// using SeldaZa.Windows.Forms;
	///
	/// public class MyForm : Form
	/// {
	///		public MyForm() : base()
	///		{
	///			// Create a vista dialog renderer and attach it to the
	///			// parent form. From this point on, the target form will
	///			// be rendered using the defined panel height and panel
	///			// background color for buttons.
	///			VistaDialogRenderer renderer = new VistaDialogRenderer();
	///			renderer.ContainerControl = this;
	///			renderer.BackColor = Color.White;
	///			renderer.ButtonsPanelColor = SystemColors.Control;
	///			renderer.ButtonsPanelHeight = 30;
	///			renderer.ShowFooter = true;
	///			renderer.FooterHeight = 16;
	///		}
	/// }
	/// </code>
	/// </example>
	public class VistaDialogRenderer : System.ComponentModel.Component
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="VistaDialogRenderer"/> class.
		/// </summary>
		public VistaDialogRenderer()
		{
			mBackColor = sDefaultBackColor;
			mBackColorBrush = DefaultBackBrush;
			panelColor = sDefaultButtonsPanelColor;

			mFooterHeight = 32;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VistaDialogRenderer"/> class
		/// that is attached to an existing parent control
		/// </summary>
		public VistaDialogRenderer(ContainerControl parentControl) : this()
		{
			// The field is set directly because the ContainerControl setter would first uninit the
			// previous value, and there is none yet.
			mContainerControl = parentControl;
			InitContainerControl();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="VistaDialogRenderer"/> class
		/// that is attached to an existing control container, such as a Form.
		/// </summary>
		///
		/// <param name="container">
		/// Container that will hold this VistaDialogRenderer, probably Form
		/// </param>
		public VistaDialogRenderer(IContainer container): this()
		{
			// Adding to the container lets the container dispose this component together with its
			// owner.
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}
			container.Add(this);
		}

		#region General appearance

		/// <summary>
		/// Gets the default dialog background color
		/// </summary>
		public static Color DefaultBackColor
		{
			get { return sDefaultBackColor; }
		}

		/// <summary>
		/// Gets the default button panel background color
		/// </summary>
		public static Color DefaultButtonsPanelColor
		{
			get { return sDefaultButtonsPanelColor; }
		}

		/// <summary>
		/// Gets the static pen used to border the target button panel edges
		/// </summary>
		protected static Pen DefaultBorderDarkColorPen
		{
			get
			{
				if (sDefaultBorderDarkColorPen == null)
				{
					sDefaultBorderDarkColorPen = new Pen(DarkColor(
								VistaDialogRenderer.DefaultBackColor, 0.07f));
				}
				return sDefaultBorderDarkColorPen;
			}
		}

		/// <summary>
		/// Gets the static pen used to border the target button panel edges
		/// </summary>
		protected static Pen DefaultBorderLightColorPen
		{
			get
			{
				if (sDefaultBorderLightColorPen == null)
				{
					sDefaultBorderLightColorPen = new Pen(LightColor(
								VistaDialogRenderer.DefaultBackColor, 0.75f));
				}
				return sDefaultBorderLightColorPen;
			}
		}

		/// <summary>
		/// Gets or sets the dialog background color
		/// </summary>
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color BackColor
		{
			get
			{
				if (mBackColor.IsEmpty)
				{
					return DefaultBackColor;
				}
				return mBackColor;
			}
			set
			{
				if (mBackColor != value)
				{
					mBackColor = value;
					// Setting the brush to null disposes the old one unless it is shared. The
					// getter then rebuilds it from the new colour on demand.
					BackColorBrush = null;

					if (mContainerControl != null)
					 {
                         // The handler is detached while the host's colour is set. Without this,
                         // ControlBackColorHandler would fire for a change this setter already
                         // made. It is only attached once the handle exists, which matches this
                         // guard.
                         if (mContainerControl.IsHandleCreated)
						{
							mContainerControl.BackColorChanged -=
								new EventHandler(ControlBackColorHandler);
						}

						// An empty colour means "use the default", so the host gets
						// DefaultBackColor rather than Color.Empty.
						if (value.IsEmpty)
						{
							mContainerControl.BackColor = DefaultBackColor;
						}
						else
						{
							mContainerControl.BackColor = value;
						}
						Refresh();

                       
                       if (mContainerControl.IsHandleCreated)
						{
							mContainerControl.BackColorChanged +=
								new EventHandler(ControlBackColorHandler);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the background color of the buttons panel
		/// </summary>
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color ButtonsPanelColor
		{
			get
			{
				if (panelColor.IsEmpty)
				{
					return DefaultButtonsPanelColor;
				}
				return panelColor;
			}
			set
			{
				if (panelColor != value)
				{
					panelColor = value;
					// The border pens are derived from the panel colour, so they are dropped
					// together with the brush.
					ButtonsPanelColorBrush = null;
					BorderDarkColorPen = null;
					BorderLightColorPen = null;

					UpdateChildrenBackColor();
					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets the height of the button panel
		/// </summary>
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int ButtonsPanelHeight
		{
			get
			{
				// -1 means no explicit height, so the font-derived height is used.
				if (panelHeight == -1)
				{
					return ButtonsPanelHeightInternal;
				}
				return panelHeight;
			}
			set
			{
				if (panelHeight != value)
				{
					// Any negative value resets to the automatic height instead of being rejected.
					if (value < 0)
					{
						// invalid height -or- reset to default height
						value = -1;
					}
					panelHeight = value;

					UpdateChildrenBackColor();
					Refresh();
				}
			}
		}

		private int ButtonsPanelHeightInternal
		{
			get
			{
				// -1 means "not computed". The value is cached until the host's font changes, when
				// ControlFontHandler sets it back to -1.
				if (panelHeightInternal == -1)
				{
					if (ContainerControl != null)
					{
						// The strip height scales with the host's font. For example, a 12pt font
						// over the 8.25pt default gives percent ≈ 1.4545. With a Font.Height of
						// 19, that is (int)(19 + 43.6) = 62.
						float percent = ContainerControl.Font.Size /
							Control.DefaultFont.Size;
						panelHeightInternal = (int)(ContainerControl.Font.Height +
							percent * 30F);
					}
					else
					{
						// With no host, this is the default font height plus 30, for example 13 +
						// 30 = 43.
						panelHeightInternal = Control.DefaultFont.Height + 30;
					}
				}
				return panelHeightInternal;
			}
		}

		#endregion

		#region Host container control

		/// <summary>
		/// Gets or sets the parent control
		/// </summary>
		[Browsable(true)]
		[Category("Behavior")]
		public ContainerControl ContainerControl
		{
			get
			{
				return mContainerControl;
			}
			set
			{
				if (mContainerControl != value)
				{
					UninitContainerControl();
					mContainerControl = (ContainerControl)value;
					InitContainerControl();
				}
			}
		}

		/// <inheritdoc />
		[Browsable(false)]
		public override ISite Site
		{
			get
			{
				return(base.Site);
			}
			set
			{
				// The base Site is set first so that DesignMode and the designer services reflect
				// the new site. Removing the site detaches from the host.
				base.Site = value;
				if (value == null)
				{
					UninitContainerControl();
					return;
				}
				IDesignerHost designer =
					value.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (designer != null)
				{
					IComponent rootComponent = designer.RootComponent;
					if (rootComponent == mContainerControl)
					{
						// mContainerControl is RootComponent already
						return;
					}

					// In the designer, the renderer binds to the root form or control being
					// designed. This replaces any host set before.
					if (rootComponent is ContainerControl)
					{
						// reset mContainerControl even if we are setting it to
						// the same value as before because rootComponent is
						// different from what is currently stored in
						// mContainerControl
						UninitContainerControl();
						mContainerControl = rootComponent as ContainerControl;
						InitContainerControl();
						return;
					}
				}
				// When the site offers no designer host, or its root is not a ContainerControl,
				// the renderer is left with no host.
				UninitContainerControl();
				mContainerControl = null;
			}
		}

		/// <summary>
		/// Gets or sets whether the footer is shown
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ShowFooter
		{
			get
			{
				return mShowFooter;
			}
			set
			{
				if (mShowFooter != value)
				{
					mShowFooter = value;
					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets the height of the footer
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(32)]
		[RefreshProperties(RefreshProperties.All)]
		public int FooterHeight
		{
			get
			{
				return mFooterHeight;
			}
			set
			{
				if (mFooterHeight != value)
				{
					if (value < 0)
					{
						value = 32; // default height
					}
					mFooterHeight = value;
					if (mShowFooter)
					{
						Refresh();
					}
				}
			}
		}

		#endregion

		#region Drawing resources

		private Brush BackColorBrush
		{
			get
			{
				// When the colour is empty, the shared default brush is returned but not cached.
				// The field stays null and the shared brush is never stored where a setter might
				// dispose it.
				if (mBackColorBrush == null)
				{
					if (mBackColor.IsEmpty)
					{
						return DefaultBackBrush;
					}
					mBackColorBrush = new SolidBrush(mBackColor);
				}
				return mBackColorBrush;
			}
			set
			{
				if (mBackColorBrush != value)
				{
					if (mBackColorBrush != null)
					{
						if (mBackColorBrush != DefaultBackBrush)
						{
							// Do not do dispose desktop colors we may have references
							// in this library, but in not way of knowing if any host app
							// holds a reference or use them.
							SolidBrush brush =
								mBackColorBrush as SolidBrush;
							// System brushes are owned by the framework and may be in use
							// elsewhere. Only brushes this component created are disposed.
							if (brush == null ||
								! (brush.Color.IsSystemColor && brush ==
									SystemBrushes.FromSystemColor(brush.Color)))
							{
								mBackColorBrush.Dispose();
							}
						}
					}
					mBackColorBrush = value;
				}
			}
		}

		private Brush ButtonsPanelColorBrush
		{
			get
			{
				if (panelColorBrush == null)
				{
					if (panelColor.IsEmpty)
					{
						return DefaultButtonsPanelBrush;
					}
					panelColorBrush = new SolidBrush(panelColor);
				}
				return panelColorBrush;
			}
			set
			{
				if (panelColorBrush != value)
				{
					if (panelColorBrush != null)
					{
						if (panelColorBrush != DefaultButtonsPanelBrush)
						{
							// Dispose only what we created.
							SolidBrush brush =
								panelColorBrush as SolidBrush;
							if (brush == null ||
								! (brush.Color.IsSystemColor && brush ==
									SystemBrushes.FromSystemColor(brush.Color)))
							{
								panelColorBrush.Dispose();
							}
						}
					}
					panelColorBrush = value;
				}
			}
		}

		private Pen BorderDarkColorPen
		{
			get
			{
				if (mBorderDarkColorPen == null)
				{
					// An empty panel colour falls back to the shared static pens built from
					// DefaultBackColor.
					if (panelColor.IsEmpty)
					{
						return DefaultBorderDarkColorPen;
					}
					// The dark border is 7% of the way from the panel colour to black. For
					// example, 240 becomes (int)(240 × 0.93) = 223.
					mBorderDarkColorPen = new Pen(DarkColor(ButtonsPanelColor, 0.07F));
				}
				return mBorderDarkColorPen;
			}
			set
			{
					if (mBorderDarkColorPen != value)
				{
					if (mBorderDarkColorPen != null)
					{
						if (mBorderDarkColorPen != sDefaultBorderDarkColorPen)
						{
							// Do not do dispose standard colors we may have references
							// in this library, but in not way of knowing if any host app
							// holds a reference or use them.
							if (! (mBorderDarkColorPen.Color.IsSystemColor &&
								mBorderDarkColorPen == SystemPens.FromSystemColor(
									mBorderDarkColorPen.Color)))
							{
								mBorderDarkColorPen.Dispose();
							}
						}
					}
					mBorderDarkColorPen = value;
				}
			}
		}

		private Pen BorderLightColorPen
		{
			get
			{
				if (mBorderLightColorPen == null)
				{
					if (panelColor.IsEmpty)
					{
						return DefaultBorderLightColorPen;
					}
					// The light border is 75% of the way toward white. For example, 240 becomes
					// (int)(240 × 0.25 + 255 × 0.75) = 251.
					mBorderLightColorPen = new Pen(LightColor(ButtonsPanelColor, 0.75F));
				}
				return mBorderLightColorPen;
			}
			set
			{
				if (mBorderLightColorPen != value)
				{
					if (mBorderLightColorPen != null)
					{
						if (mBorderLightColorPen != sDefaultBorderLightColorPen)
						{
							// Do not do dispose standard colors we may have references
							// in this library, but in not way of knowing if any host app
							// holds a reference or use them.
							if (! (mBorderLightColorPen.Color.IsSystemColor &&
								mBorderLightColorPen == SystemPens.FromSystemColor(
									mBorderLightColorPen.Color)))
							{
								mBorderLightColorPen.Dispose();
							}
						}
					}
					mBorderLightColorPen = value;
				}
			}
		}

		#endregion

		#region Lifetime

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			// The guard makes repeated Dispose calls harmless. Fields are cleared even when
			// finalising, but managed objects are only touched when disposing is true.
			if (!this.isDisposed)
			{
				if (disposing)
				{
					// dispose the resources we own
					// (we did not create mContainerControl, so don't dispose it)
					if (mBackColorBrush != null)
					{
						if (mBackColorBrush != DefaultBackBrush)
						{
							try
							{
								mBackColorBrush.Dispose();
							}
							catch
							{
							}
						}
					}
					if (panelColorBrush != null)
					{
						if (mBackColorBrush != DefaultButtonsPanelBrush)
						{
							try
							{
								panelColorBrush.Dispose();
							}
							catch
							{
							}
						}
					}

					if (mBorderDarkColorPen != null)
					{
						if (mBorderDarkColorPen != sDefaultBorderDarkColorPen)
						{
							try
							{
								mBorderDarkColorPen.Dispose();
							}
							catch
							{
							}
						}
					}
					if (mBorderLightColorPen != null)
					{
						if (mBorderLightColorPen != sDefaultBorderLightColorPen)
						{
							try
							{
								mBorderLightColorPen.Dispose();
							}
							catch
							{
							}
						}
					}

					// Detaching restores the children's colours and unhooks events, but only while
					// the host is still alive. The host is not owned here and is never disposed.
					if (mContainerControl != null && !mContainerControl.IsDisposed)
					{
						UninitContainerControl();
					}
				}
				mContainerControl = null;
				mBackColorBrush = null;
				panelColorBrush = null;
				mBorderDarkColorPen = null;
				mBorderLightColorPen = null;
				this.isDisposed = true;
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Event handling

		private void InitContainerControl()
		{
			if (mContainerControl == null)
			{
				return;
			}
			// Styles and colours can only be applied once the window handle exists. Until then,
			// initialisation waits for HandleCreated and runs again from there.
			if (! mContainerControl.IsHandleCreated)
			{
				// do init when mContainerControl is ready
				mContainerControl.HandleCreated +=
					new EventHandler(ControlHandleCreatedHandler);
				return;
			}

			// set styles
			if (! this.DesignMode)
			{
				StyleHelper.SetStyle(
					ControlStyles.UserPaint |
					ControlStyles.ResizeRedraw |
					ControlStyles.AllPaintingInWmPaint |
					ControlStyles.OptimizedDoubleBuffer,
					true, mContainerControl);
			}

			mContainerControl.BackColor = BackColor;

			// attach event handlers
			mContainerControl.Disposed -=
				new EventHandler(ControlDisposedHandler);
			mContainerControl.Disposed +=
				new EventHandler(ControlDisposedHandler);
			// Each handler is removed before it is added. Because InitContainerControl can run
			// more than once for the same host, this keeps one subscription per event.
			mContainerControl.Paint -=
				new PaintEventHandler(ControlPaintHandler);
			mContainerControl.Paint +=
				new PaintEventHandler(ControlPaintHandler);
			mContainerControl.FontChanged -=
				new EventHandler(ControlFontHandler);
			mContainerControl.FontChanged +=
				new EventHandler(ControlFontHandler);
			mContainerControl.BackColorChanged -=
				new EventHandler(ControlBackColorHandler);
			mContainerControl.BackColorChanged +=
				new EventHandler(ControlBackColorHandler);
			mContainerControl.ControlAdded -=
				new ControlEventHandler(ControlChildAddedHandler);
			mContainerControl.ControlAdded +=
				new ControlEventHandler(ControlChildAddedHandler);
			mContainerControl.ControlRemoved -=
				new ControlEventHandler(ControlChildRemovedHandler);
			mContainerControl.ControlRemoved +=
				new ControlEventHandler(ControlChildRemovedHandler);

			// also watch child location so that we update BackColor as needed.
			foreach (Control child in mContainerControl.Controls)
			{
				child.LocationChanged -=
					new EventHandler(ChildLocationChangedHandler);
				child.LocationChanged +=
					new EventHandler(ChildLocationChangedHandler);
			}
			UpdateChildrenBackColor();
			Refresh();
		}

		private void UninitContainerControl()
		{
			// A disposed host cannot have its events or colours touched, so uninitialisation is
			// skipped for it.
			if (mContainerControl != null && !mContainerControl.IsDisposed)
			{
				// clear event handlers
				mContainerControl.Disposed -=
					new EventHandler(ControlDisposedHandler);
				mContainerControl.HandleCreated -=
					new EventHandler(ControlHandleCreatedHandler);

				// reset BackColor
				if (mContainerControl.BackColor == SystemColors.Window)
				{
					mContainerControl.BackColor = Control.DefaultBackColor;
				}

				mContainerControl.Paint -=
					new PaintEventHandler(ControlPaintHandler);
				mContainerControl.FontChanged -=
					new EventHandler(ControlFontHandler);
				mContainerControl.BackColorChanged -=
					new EventHandler(ControlBackColorHandler);
				mContainerControl.ControlAdded -=
					new ControlEventHandler(ControlChildAddedHandler);
				mContainerControl.ControlRemoved -=
					new ControlEventHandler(ControlChildRemovedHandler);

				foreach (Control child in mContainerControl.Controls)
				{
					child.LocationChanged -=
						new EventHandler(ChildLocationChangedHandler);
				}

				// restore visual background style
				ResetChildrenBackColor();
			}
		}

		private void ControlHandleCreatedHandler(object sender, EventArgs e)
		{
			// The subscription is one-shot. It is removed first so that a later handle recreation
			// does not initialise again through this path.
			mContainerControl.HandleCreated -=
				new EventHandler(ControlHandleCreatedHandler);
			InitContainerControl();
		}

		private void ControlDisposedHandler(object sender, System.EventArgs e)
		{
			UninitContainerControl();
			mContainerControl = null;
		}

		private void ControlBackColorHandler(object sender,
			System.EventArgs e)
		{
			// A colour set directly on the host becomes the renderer's colour. Cached drawing
			// resources are dropped so the next paint uses it.
			mBackColor = (sender as Control).BackColor;
			BackColorBrush = null;
			BorderDarkColorPen = null;
			BorderLightColorPen = null;
		}

		private void ControlPaintHandler(object sender, PaintEventArgs e)
		{
			if (mShowFooter && (mFooterHeight > 0))
			{
				// With a footer, the coloured strip grows by the footer height. The footer line is
				// drawn at its top edge. For example, bottom 300 and footer 32 give a line at y =
				// 268.
				Rectangle rect = mContainerControl.ClientRectangle;
				DrawBackground(e.Graphics, rect, ButtonsPanelHeight + mFooterHeight);
				DrawFooterBackground(e.Graphics, new Point(rect.X, rect.Bottom - mFooterHeight),
					new Point(rect.Right, rect.Bottom - mFooterHeight), false);
			}
			else
			{
				DrawBackground(e.Graphics,
					mContainerControl.ClientRectangle, ButtonsPanelHeight);
			}
		}

		private void ControlFontHandler(object sender, EventArgs e)
		{
			panelHeightInternal = -1;
			Refresh();
		}

		private void ControlChildAddedHandler(object sender,
			ControlEventArgs e)
		{
			if (e.Control != null)
			{
				if (e.Control.Top > ContainerControl.ClientSize.Height -
					ButtonsPanelHeight)
				{
					e.Control.LocationChanged -=
						new EventHandler(ChildLocationChangedHandler);
					e.Control.LocationChanged +=
						new EventHandler(ChildLocationChangedHandler);

					if (propRawBackColor == null)
					{
						// RawBackColor is a non-public Control property. It returns the colour set
						// on the control itself, and is empty when the control only inherits its
						// parent's colour. It is used to recolour only children that have no
						// colour of their own.
						propRawBackColor = typeof(Control).GetProperty(
							"RawBackColor",
							BindingFlags.NonPublic | BindingFlags.Instance);
					}

					// Set control BackColor only if RawBackColor is empty and control is in panel
					if (((Color)propRawBackColor.GetValue(e.Control, null)).IsEmpty)
					{
						e.Control.BackColor = this.ButtonsPanelColor;
					}
				}
			}
		}

		private void ControlChildRemovedHandler(object sender,
			ControlEventArgs e)
		{
			if (e.Control != null)
			{
				e.Control.LocationChanged -=
					new EventHandler(ChildLocationChangedHandler);
				// A control that is being disposed is also removed from its parent. Touching its
				// colour at that point is skipped.
				if (!e.Control.IsDisposed && !e.Control.Disposing)
				{
					if (propRawBackColor == null)
					{
						propRawBackColor = typeof(Control).GetProperty(
							"RawBackColor",
							BindingFlags.NonPublic | BindingFlags.Instance);
					}

					Color color = (Color)
						propRawBackColor.GetValue(e.Control, null);
					// Reset only when the stored colour equals the panel colour, which most likely
					// means this renderer assigned it. Any other explicit colour is left alone.
					if (!color.IsEmpty && color == ButtonsPanelColor)
					{
						e.Control.ResetBackColor();
					}
				}
			}
		}

		private void ChildLocationChangedHandler(object sender, EventArgs e)
		{
			Control child = sender as Control;
			// A Button with UseVisualStyleBackColor draws its own themed background, so it is
			// never recoloured.
			if (child != null && child is Button &&
				(child as Button).UseVisualStyleBackColor)
			{
				return;
			}

			Control control = sender as Control;
			if (propRawBackColor == null)
			{
				propRawBackColor = typeof(Control).GetProperty(
					"RawBackColor",
					BindingFlags.NonPublic | BindingFlags.Instance);
			}

			// The panel strip starts ButtonsPanelHeight pixels above the bottom of the client
			// area. For example, ClientSize.Height 300 and panel height 43 put a child inside the
			// strip when Top > 257. Only Top is tested, so a tall control that starts above the
			// line counts as outside.
			if (control.Top > ContainerControl.ClientSize.Height - ButtonsPanelHeight)
			{
				if (((Color)propRawBackColor.GetValue(control, null)).IsEmpty)
				{
					control.BackColor = ButtonsPanelColor;
				}
			}
			else
			{
				Color rawColor = (Color)
					propRawBackColor.GetValue(control, null);
				// A child moved out of the strip gets its inherited colour back, but only if it
				// was carrying exactly the panel colour.
				if (!rawColor.IsEmpty && rawColor == ButtonsPanelColor)
				{
					control.ResetBackColor();
				}
			}
		}

		#endregion

		public void DrawBackground(Graphics g, Rectangle bounds, int panelHeight)
		{
			// The top area is bounds minus the panel height, and the panel fills the remaining
			// band below it. A panel height larger than bounds leaves a negative top height and
			// nothing is filled there.
			bounds.Height -= panelHeight;
			g.FillRectangle(BackColorBrush, bounds);

			bounds.Offset(0, bounds.Height);
			bounds.Height = panelHeight;
			g.FillRectangle(ButtonsPanelColorBrush, bounds);

			// In the designer a fresh 11.5%-darker brush is used for the separator and disposed
			// right away. At run time the cached dark pen is used.
			if (this.DesignMode)
			{
				using (Brush brush = new SolidBrush(DarkColor(ButtonsPanelColor, 0.115F)))
				{
					g.FillRectangle(brush, 0, bounds.Y, bounds.Width, 1);
				}
			}
			else
			{
				g.DrawLine(BorderDarkColorPen, 0, bounds.Y, bounds.Width, bounds.Y);
			}
		}

		public void DrawFooterBackground(Graphics g, int top, int width)
		{
			DrawFooterBackground(g, new Point(0, top), new Point(width, top));
		}

		public void DrawFooterBackground(Graphics g, Point point1, Point point2)
		{
			DrawFooterBackground(g, point1, point2, false);
		}

		public void DrawFooterBackground(Graphics g, Point point1, Point point2,
			bool singleline)
		{
			if (DesignMode)
			{
				using (Brush brush = new SolidBrush(DarkColor(ButtonsPanelColor, 0.115F)))
				{
					g.FillRectangle(brush, point1.X, point1.Y, point1.X + point2.X, 1);
				}
				// Unless singleline is set, a light line one pixel below the dark one gives the
				// separator its two-tone edge.
				if (!singleline)
				{
					point1.Offset(0, 1);
					point2.Offset(0, 1);
					using (Brush brush = new SolidBrush(LightColor(ButtonsPanelColor, 0.75F)))
					{
						g.FillRectangle(brush, point1.X, point1.Y, point1.X + point2.X, 1);
					}
				}
			}
			else
			{
				g.DrawLine(BorderDarkColorPen, point1, point2);
				if (!singleline)
				{
					point1.Offset(0, 1);
					point2.Offset(0, 1);
					g.DrawLine(BorderLightColorPen, point1, point2);
				}
			}
		}

		protected void ResetChildrenBackColor()
		{
			if (propRawBackColor == null)
			{
				propRawBackColor = typeof(Control).GetProperty(
					"RawBackColor",
					BindingFlags.NonPublic | BindingFlags.Instance);
			}

			if (ContainerControl != null)
			{
				foreach (Control child in ContainerControl.Controls)
				{
                    Button prev = child as Button;
					if (prev == null || !prev.UseVisualStyleBackColor)
					{
						Color rawColor = (Color)
							propRawBackColor.GetValue(child, null);
						if (child.Top > ContainerControl.ClientSize.Height -
							ButtonsPanelHeight)
						{
							// we only reset our own colors
							if (rawColor == ButtonsPanelColor)
							{
								child.ResetBackColor();
							}
						}
						else if (!rawColor.IsEmpty && (rawColor ==
							ButtonsPanelColor || rawColor == BackColor))
						{
							// we only reset our own colors
							child.ResetBackColor();
						}
					}
				}
			}
		}

		protected void UpdateChildrenBackColor()
		{
			if (propRawBackColor == null)
			{
				propRawBackColor = typeof(Control).GetProperty(
					"RawBackColor",
					BindingFlags.NonPublic | BindingFlags.Instance);
			}

			if (ContainerControl != null)
			{
				if (ButtonsPanelColor != BackColor)
				{
					foreach (Control child in ContainerControl.Controls)
					{
						Button prev = child as Button;
						if (prev == null || !prev.UseVisualStyleBackColor)
						{
							Color rawColor = (Color)
								propRawBackColor.GetValue(child, null);
							// This uses the same strip test as the location handler. Children
							// inside the strip that have no colour of their own take the panel
							// colour.
							if (child.Top > ContainerControl.ClientSize.Height -
								ButtonsPanelHeight)
							{
								if (rawColor.IsEmpty)
								{
									child.BackColor = ButtonsPanelColor;
								}
							}
							else if (!rawColor.IsEmpty && (rawColor ==
								ButtonsPanelColor || rawColor == BackColor))
							{
								child.ResetBackColor();
							}
						}
					}
				}
				else
				{
					foreach (Control child in ContainerControl.Controls)
					{
						Button prev = child as Button;
						if (prev == null || !prev.UseVisualStyleBackColor)
						{
							Color rawColor = (Color)
								propRawBackColor.GetValue(child, null);
							if (child.Top > ContainerControl.ClientSize.Height -
								ButtonsPanelHeight)
							{
								if (rawColor == ButtonsPanelColor)
								{
									child.ResetBackColor();
								}
							}
							else if (!rawColor.IsEmpty && rawColor == ButtonsPanelColor)
							{
								child.ResetBackColor();
							}
						}
					}
				}
			}
		}

		protected void Refresh()
		{
			if (mContainerControl != null)
			{
				mContainerControl.Invalidate();
			}
		}

		#region Color functions

		/// <summary>
		/// Mixes two colors
		/// </summary>
		/// <param name="color1">First color to be mixed</param>
		/// <param name="color2">Second color to be mixed</param>
		/// <param name="percent">
		/// Percentage of how much of the target colors should match
		/// percent = 0 -> returns color1
		/// percent = 1 -> returns color2
		/// </param>
		/// <returns>
		/// Returns a Color somewhere in between color1 and color2
		/// </returns>
		private static Color MixColor(Color color1, Color color2, float percent)
		{
			// This is a linear blend per channel, including alpha. For example, R 200 and 0 at
			// percent 0.25 gives (int)(150) = 150. Casting truncates rather than rounds.
			float target = 1 - percent;

				return Color.FromArgb(
				(int)(color1.A * target + color2.A * percent),
				(int)(color1.R * target + color2.R * percent),
				(int)(color1.G * target + color2.G * percent),
				(int)(color1.B * target + color2.B * percent));
		}

		/// <summary>
		/// Darken a color
		/// </summary>
		/// <param name="color1">
		/// Color to be darkened
		/// </param>
		/// <param name="percent">
		/// Percentage of how much darker
		/// </param>
		/// <returns></returns>
		private static Color DarkColor(Color color1, float percent)
		{
			return MixColor(color1, Color.Black, percent);
		}

		/// <summary>
		/// Lightens a color
		/// </summary>
		/// <param name="color1">
		/// Color to be lightened
		/// </param>
		/// <param name="percent">
		/// Percentage of how much lighter
		/// </param>
		/// <returns></returns>
		private static Color LightColor(Color color1, float percent)
		{
			return MixColor(color1, Color.White, percent);
		}
		#endregion

		#region  DesignTime properties persistence helpers

		protected void ResetBackColor()
		{
			BackColor = Color.Empty;
		}

		private bool ShouldSerializeBackColor()
		{
			// A colour is only written to designer code when it is set and differs from the
			// default. An empty colour already means the default.
			return (!mBackColor.IsEmpty && mBackColor != DefaultBackColor);
		}

		protected void ResetButtonsPanelColor()
		{
			ButtonsPanelColor = Color.Empty;
		}

		private bool ShouldSerializeButtonsPanelColor()
		{
			return (!panelColor.IsEmpty && panelColor !=
				DefaultButtonsPanelColor);
		}

		protected void ResetButtonsPanelHeight()
		{
			// Resetting bypasses the setter, so children keep their colours. Only a repaint is
			// requested.
			if (panelHeight != -1)
			{
				panelHeight = -1;
				Refresh();
			}
		}

		private bool ShouldSerializeButtonsPanelHeight()
		{
			// -1 means automatic height, which is never serialised.
			return (panelHeight != -1);
		}

		#endregion

		private static readonly Color sDefaultBackColor = SystemColors.Window;
		private static readonly Color sDefaultButtonsPanelColor = SystemColors.Control;

		/// <summary>
		/// These are shared system brushes. The brush setters and Dispose compare against them so
		/// that they are never disposed.
		/// </summary>
		private static readonly Brush DefaultBackBrush =
			SystemBrushes.Window;
		private static readonly Brush DefaultButtonsPanelBrush =
			SystemBrushes.Control;

		private PropertyInfo propRawBackColor;

		/// <summary>
		/// These are created lazily from DefaultBackColor and shared by every instance. No instance
		/// disposes them.
		/// </summary>
		private static Pen sDefaultBorderDarkColorPen;
		private static Pen sDefaultBorderLightColorPen;

		/// <summary>
		/// Container form background color.
		/// </summary>
		private Color mBackColor;

		/// <summary>
		/// Buttons panel color.
		/// </summary>
		private Color panelColor;

		/// <summary>
		/// Brush used when painting the background. Brush color matches
		/// backColor when it's not set to Color.Empty, which default
		/// to the system back color.
		/// </summary>
		private Brush mBackColorBrush;
		/// <summary>
		/// Brush used to fill the buttons panel area.
		/// </summary>
		private Brush panelColorBrush;

		/// <summary>
		/// Pen used to paint the dark color border on buttons panel area.
		/// </summary>
		private Pen mBorderDarkColorPen;
		/// <summary>
		/// Pen used to paint the light color border on buttons panel area.
		/// </summary>
		private Pen mBorderLightColorPen;

		private int panelHeight = -1;
		private int panelHeightInternal = -1;

		private bool isDisposed = false;

		private ContainerControl mContainerControl = null;

		private int mFooterHeight;
		private bool mShowFooter;
	}
}
