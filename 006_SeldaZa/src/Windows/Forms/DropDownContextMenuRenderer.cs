/*
 * Restyles WinForms drop-down menus and context menus on top of the system renderer when the OS is
 * Windows NT 6.0 or later, or on any NT system when AlwaysUseVistaMenuRenderer is set.
 * InitializeItem sets margins and placeholder shortcut text on each item collection as items are
 * initialized. The render overrides then paint their own selection highlights, check marks,
 * separators, an image-column divider line and a border, handing everything else to the base
 * renderer. The OS version checks are computed once and cached in static nullable fields. The
 * divider and border painting skip MenuStrip and plain ToolStrip owners.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SeldaZa.Drawing;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// Custom der Vista renderer for menues except the main menu of a window.
	/// </summary>
	[Obsolete("Use ToolStripSystemRendererAero")]
	public class DropDownContextMenuRenderer : ToolStripSystemRenderer
	{
		#region Variables

		/// <summary>
		/// Holds the shared instance that the Renderer getter creates on its first read.
		/// </summary>
		private static DropDownContextMenuRenderer sRenderer;
		/// <summary>
		/// Stays null until IsVistaOrNewer is first read, then keeps that result for the rest of
		/// the process.
		/// </summary>
		private static bool? sIsVistaOrNewer = null;
		private static bool? sIsWindows8OrNewer = null;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DropDownContextMenuRenderer"/> class.
		/// </summary>
		public DropDownContextMenuRenderer()
			: base()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a value indicating if the operating system is Windows Vista or newer.
		/// </summary>
		private static bool IsVistaOrNewer
		{
			get
			{
				// The version test runs only on the first call; every later call returns the
				// cached value.
				if (!sIsVistaOrNewer.HasValue)
				{
					OperatingSystem os = Environment.OSVersion;
					if (os.Platform == PlatformID.Win32NT)
					{
						// Major version 6 covers Vista and later NT releases, so 6.0 and 6.1 give
						// true and 5.1 gives false.
						sIsVistaOrNewer = (os.Version.Major >= 6);
					}
					else
					{
						// Non-NT platforms are cached as false, so they never take the custom
						// paths unless the override applies.
						sIsVistaOrNewer = false;
					}
				}
				return sIsVistaOrNewer.Value;
			}
		}

		/// <summary>
		/// Gets a value indicating the Vista override or Vista or newer render.
		/// </summary>
		/// <value>
		///   <c>true</c> if [is vista override or newer]; otherwise, <c>false</c>.
		/// </value>
		private bool IsVistaOverrideOrNewer
		{
			get
			{
				// The override only counts on NT, and when it applies the returned value is always
				// true; elsewhere the result falls back to IsVistaOrNewer.
				if (Environment.OSVersion.Platform == PlatformID.Win32NT && this.AlwaysUseVistaMenuRenderer)
				{
					return this.AlwaysUseVistaMenuRenderer;
				}
				return IsVistaOrNewer;
			}
		}

		/// <summary>
		/// Gets a value indicating the Windows 8 or newer render.
		/// </summary>
		/// <value>
		///   <c>true</c> if [is windows 8 or newer]; otherwise, <c>false</c>.
		/// </value>
		private bool IsWindows8OrNewer
		{
			get
			{
				if (!sIsWindows8OrNewer.HasValue)
				{
					OperatingSystem os = Environment.OSVersion;
					if (os.Platform == PlatformID.Win32NT)
					{
						Version v = os.Version;
						// Anything above 6.1 counts, so 6.1 gives false while 6.2 and 10.0 give
						// true.
						sIsWindows8OrNewer = v.Major > 6 || (v.Major >= 6 && v.Minor > 1);
					}
					else
					{
						sIsWindows8OrNewer = false;
					}
				}
				return sIsWindows8OrNewer.Value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if always uses the Vista render methodes.
		/// </summary>
		/// <value>
		///   <c>true</c> if [always use vista menu renderer]; otherwise, <c>false</c>.
		/// </value>
		[DefaultValue(false)]
		public bool AlwaysUseVistaMenuRenderer { get; set; }

		/// <summary>
		/// Vista dropdowncontextmenu renderer.
		/// </summary>
		public static DropDownContextMenuRenderer Renderer
		{
			get
			{
				if (sRenderer == null)
				{
					sRenderer = new DropDownContextMenuRenderer();
				}
				return sRenderer;
			}
		}

		#endregion

		#region Override Methodes

		protected override void InitializeItem(ToolStripItem item)
		{
			// The base initialization runs first, and then items get the custom layout only in
			// Vista mode.
			base.InitializeItem(item);

			if (!this.IsVistaOverrideOrNewer)
				return;

			// For an item on a drop-down, the sibling collection is its owner item's
			// DropDownItems, or the owner's Items if there is no owner item; a top-level drop-down
			// item passes its own children instead.
			if (item.Owner.IsDropDown || (item.OwnerItem != null && item.OwnerItem.IsOnDropDown))
			{
				ToolStripItemCollection items = item.OwnerItem != null
					? ((item.OwnerItem as ToolStripDropDownItem).DropDownItems)
					: item.Owner.Items;
				this.InitializeItemsInternal(item, items);
			}
			else if (item is ToolStripDropDownItem)
			{
				this.InitializeItemsInternal(item, (item as ToolStripDropDownItem).DropDownItems);
			}
		}

		private void InitializeItemsInternal(ToolStripItem item, ToolStripItemCollection items)
		{
			// An item that is not yet in the collection gets a margin based on where it will land.
			// The loop below then resets the margins of every item already in the collection.
			if (item != null && items.IndexOf(item) == -1)
			{
				if (item is ToolStripSeparator)
				{
					if (item.IsOnDropDown)
					{
						item.Margin = new Padding(0, 1, 0, 1);
					}
				}
				else if (item is ToolStripMenuItem && item.IsOnDropDown)
				{
					// An empty collection means this item will be first, so it also gets a 1px top
					// margin.
					if (items.Count == 0)
					{
						item.Margin = new Padding(0, 1, 0, 1);
					}
					else
					{
						item.Margin = new Padding(0, 0, 0, 1);
					}
					if (item is ToolStripMenuItem)
					{
						ToolStripMenuItem tsi = item as ToolStripMenuItem;
						if (tsi.ShortcutKeys == Keys.None && string.IsNullOrEmpty(tsi.ShortcutKeyDisplayString))
						{
							// The three-space placeholder is set only when there is neither a
							// shortcut nor a display string, so existing shortcut text is never
							// overwritten.
							tsi.ShortcutKeyDisplayString = "   ";
						}
						// Passing null skips the single-item block and only normalizes the
						// submenu's items, recursively down the whole tree.
						this.InitializeItemsInternal(null, tsi.DropDownItems);
					}
				}
			}

			// Separators get 1px above and below. Other items get 1px on top if first and 1px at
			// the bottom if last, so three items end up with (top 1, bottom 0), (0, 0) and (0, 1).
			foreach (ToolStripItem i in items)
			{
				if (i is ToolStripSeparator)
				{
					i.Margin = new Padding(0, 1, 0, 1);
				}
				else
				{
					int idx = items.IndexOf(i);

					if (idx == 0)
					{
						// In a one-item collection the first item is also the last, so it gets
						// both the top and the bottom pixel.
						i.Margin = new Padding(0, 1, 0, items.IndexOf(i) == items.Count - 1 ? 1 : 0);
					}
					else if (idx == items.Count - 1)
					{
						i.Margin = new Padding(0, 0, 0, 1);
					}
					else
					{
						i.Margin = new Padding(0, 0, 0, 0);
					}

					if (i is ToolStripMenuItem)
					{
						ToolStripMenuItem tsi = i as ToolStripMenuItem;
						if (tsi.ShortcutKeys == Keys.None && string.IsNullOrEmpty(tsi.ShortcutKeyDisplayString))
						{
							tsi.ShortcutKeyDisplayString = "   ";
						}
						this.InitializeItemsInternal(null, tsi.DropDownItems);
					}
				}
			}
		}

		protected override void Initialize(ToolStrip toolStrip)
		{
			base.Initialize(toolStrip);
		}

		protected override void InitializeContentPanel(ToolStripContentPanel contentPanel)
		{
			base.InitializeContentPanel(contentPanel);
		}

		protected override void InitializePanel(ToolStripPanel toolStripPanel)
		{
			base.InitializePanel(toolStripPanel);
		}

		protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
		{
			if (this.IsVistaOverrideOrNewer)
			{
				// Submenu arrows take the item's ForeColor so they match the item's text color.
				if (e.ArrowColor != e.Item.ForeColor)
				{
					e.ArrowColor = e.Item.ForeColor;
				}
			}

			base.OnRenderArrow(e);
		}

		protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
		{
			// Custom check drawing applies only to drop-down items in Vista mode; all other items
			// use the system check.
			if (!this.IsVistaOverrideOrNewer || !e.Item.IsOnDropDown)
			{
				base.OnRenderItemCheck(e);
				return;
			}

			ToolStripMenuItem tsmi = e.Item as ToolStripMenuItem;
			if (tsmi != null)
			{
				if (tsmi.Checked)
				{
					// The rectangle is shifted 1px right, the same shift OnRenderItemImage applies
					// to images.
					Rectangle r = new Rectangle(e.ImageRectangle.X, e.ImageRectangle.Y, e.ImageRectangle.Width, e.ImageRectangle.Height);
					r.Offset(1, 0);
					ToolStripItemImageRenderEventArgs x = new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, e.Image, r);
					this.DrawMenuItemCheckInternal(x);
				}
				// Unchecked menu items draw nothing here, and the base check is skipped as well.
				return;
			}

			base.OnRenderItemCheck(e);
		}

		protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
		{
			if (!this.IsVistaOverrideOrNewer || !e.Item.IsOnDropDown)
			{
				base.OnRenderItemCheck(e);
				return;
			}

			if (e.Item is ToolStripMenuItem)
			{
				// Rectangle is a struct, so the offset moves only this local copy and not
				// e.ImageRectangle.
				Rectangle r = e.ImageRectangle;
				r.Offset(1, 0);
				ToolStripItemImageRenderEventArgs x = new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, e.Image, r);
				base.OnRenderItemImage(x);
			}
			else
			{
				base.OnRenderItemImage(e);
			}
		}

		protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
		{
			if (!this.IsVistaOverrideOrNewer)
			{
				base.OnRenderItemText(e);
				return;
			}

			if (e.Item.IsOnDropDown)
			{
				// On drop-downs the text always ends up in the item's ForeColor, whether or not
				// the item is selected.
				if (e.Item.Selected)
				{
					e.TextColor = e.Item.ForeColor;
				}
				else if (e.TextColor != e.Item.ForeColor)
				{
					e.TextColor = e.Item.ForeColor;
				}
			}

			base.OnRenderItemText(e);
		}

		protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
		{
			if (!this.IsVistaOverrideOrNewer)
			{
				base.OnRenderMenuItemBackground(e);
				return;
			}
			// Items on a MenuStrip, such as a window's menu bar, keep the system background.
			if (e.Item.Owner is MenuStrip)
			{
				base.OnRenderMenuItemBackground(e);
				return;
			}

			this.DrawMenuItemBackgroundInternal(e);
		}

		protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
		{
			if (!this.IsVistaOverrideOrNewer)
			{
				base.OnRenderSeparator(e);
				return;
			}

			if (e.Item.IsOnDropDown)
			{
				Rectangle r = new Rectangle(Point.Empty, e.Item.Size);
				// The etched line runs from 3px left of the owner's left padding to 2px short of
				// the item's right edge. With a height of 9 it sits at y = 4, with its lighter
				// twin at y = 5.
				int left = e.Item.Owner.Padding.Left - 3;
				int right = e.Item.Width - 2;
				int y = e.Item.Height / 2;

				// The image-column divider is painted before the separator line so the separator
				// is drawn over it.
				this.DrawMenuItemImageBackgroundInternal(e, r, (e.ToolStrip is MenuStrip || e.ToolStrip.GetType() == typeof(ToolStrip)));

				e.Graphics.DrawLine(SystemPens.ControlLight, new Point(left, y), new Point(right, y));
				e.Graphics.DrawLine(SystemPens.ControlLightLight, new Point(left, y + 1), new Point(right, y + 1));
			}
			else
			{
				base.OnRenderSeparator(e);
			}
		}

		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			base.OnRenderToolStripBackground(e);

			// The divider runs over the base background on every call, whether or not Vista mode
			// is on; it is skipped only for MenuStrip and plain ToolStrip owners.
			this.DrawMenuItemImageBackgroundInternal(e, e.AffectedBounds, (e.ToolStrip is MenuStrip || e.ToolStrip.GetType() == typeof(ToolStrip)));
		}

		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
			base.OnRenderToolStripBorder(e);
			if (!this.IsVistaOverrideOrNewer || e.ToolStrip is MenuStrip || e.ToolStrip.GetType() == typeof(ToolStrip))
				return;

			Rectangle r = e.AffectedBounds;
			// The rectangle is shrunk 2px on each side. A menu-colored 2px frame is drawn first,
			// then a translucent highlight with alpha 96 over the same frame.
			r.Inflate(-2, -2);
			using (Pen pen = new Pen(SystemBrushes.Menu, 2))
			{
				e.Graphics.DrawRectangle(pen, r);
			}
			using (Pen pen = new Pen(Color.FromArgb(96, SystemColors.ControlLightLight), 2))
			{
				e.Graphics.DrawRectangle(pen, r);
			}
		}

		#endregion

		#region Methodes

		private void DrawMenuItemBackgroundInternal(ToolStripItemRenderEventArgs e)
		{
			bool isSelected = e.Item.Selected;
			bool isMainMenu = (e.ToolStrip is MenuStrip || e.ToolStrip.GetType() == typeof(ToolStrip));
			Rectangle r = new Rectangle(Point.Empty, e.Item.Size);

			// Items without left padding are narrowed by 2px on each side before painting.
			if (e.Item.Padding.Left == 0)
				r.Inflate(-2, 0);

			// Through the item overload, the divider is drawn only when the item is selected.
			this.DrawMenuItemImageBackgroundInternal(e, r, isMainMenu);

			if (isSelected)
			{
				// The caller's smoothing mode is saved here and restored after the highlight is
				// drawn.
				SmoothingMode sm = e.Graphics.SmoothingMode;
				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

				if (e.Item.Padding.Left > 0)
				{
					// For padded items the width also loses padding and margin. With a width of
					// 120, padding 2+2 and no margin: 120 - 4 + 1 - 4 = 113.
					r.Inflate(-2, -1);
					r.Width += 1;
					r.Width = r.Width - (e.Item.Padding.Horizontal + e.Item.Margin.Horizontal);
				}
				else
				{
					r.Inflate(-2, -1);
					r.Width += 1;
				}

				bool isEnabled = e.Item.Enabled;
				// Windows 8 and later get square corners; earlier versions get a 2px radius.
				int rad = this.IsWindows8OrNewer ? 0 : 2;
				using (GraphicsPath gp = GraphicsPathUtils.RoundedRectangle.Create(r, rad, true))
				{
					// The fill is a vertical gradient from translucent white to a faint highlight
					// color. Disabled items use a weaker white and GrayText, and only enabled
					// items get the inner white outline.
					using (Brush brush = new LinearGradientBrush(r,
						Color.FromArgb(isEnabled ? 100 : 33, Color.White),
						Color.FromArgb(20, isEnabled ? SystemColors.MenuHighlight : SystemColors.GrayText), LinearGradientMode.Vertical))
					{
						e.Graphics.FillPath(brush, gp);
					}
					if (isEnabled)
					{
						using (Pen pen = new Pen(Color.FromArgb(46, Color.White)))
						{
							e.Graphics.DrawPath(pen, gp);
						}
					}
				}
				// The outer border is drawn 1px larger than the fill on every side.
				r.Inflate(1, 1);
				using (GraphicsPath gp = GraphicsPathUtils.RoundedRectangle.Create(r, rad, true))
				using (Pen pen = new Pen(Color.FromArgb(isEnabled ? 92 : 66, isEnabled ? SystemColors.MenuHighlight : SystemColors.GrayText)))
				{
					e.Graphics.DrawPath(pen, gp);
				}

				e.Graphics.SmoothingMode = sm;
			}
		}

		private void DrawMenuItemCheckInternal(ToolStripItemImageRenderEventArgs e)
		{
			bool isChecked = (e.Item as ToolStripMenuItem).Checked;
			CheckState checkedState = (e.Item as ToolStripMenuItem).CheckState;

			// The check area is a fixed box 20px wide at x = 3, as tall as the item, whatever
			// rectangle the caller passed in.
			Rectangle r = new Rectangle(0, 0, 20, e.Item.Height);
			r.Offset(3, 0);

			if (isChecked)
			{
				SmoothingMode sm = e.Graphics.SmoothingMode;
				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				r.Inflate(-1, -1);

				bool isEnabled = e.Item.Enabled;
				using (GraphicsPath gp = GraphicsPathUtils.RoundedRectangle.Create(r, 2, true))
				{
					using (Brush brush = new LinearGradientBrush(r,
						Color.FromArgb(isEnabled ? 100 : 33, Color.White),
						Color.FromArgb(20, isEnabled ? SystemColors.MenuHighlight : SystemColors.GrayText), LinearGradientMode.Vertical))
					{
						e.Graphics.FillPath(brush, gp);
					}
					if (isEnabled)
					{
						using (Pen pen = new Pen(Color.FromArgb(46, Color.White)))
						{
							e.Graphics.DrawPath(pen, gp);
						}
					}
				}
				r.Inflate(1, 1);
				using (GraphicsPath gp = GraphicsPathUtils.RoundedRectangle.Create(r, 2, true))
				using (Pen pen = new Pen(Color.FromArgb(isEnabled ? 92 : 66, isEnabled ? SystemColors.MenuHighlight : SystemColors.GrayText)))
				{
					e.Graphics.DrawPath(pen, gp);
				}

				if (checkedState == CheckState.Checked)
				{
					using (GraphicsPath gp = new GraphicsPath())
					{
						gp.AddPolygon(new Point[]{
							new Point(0, 5),
							new Point(1, 6),
							new Point(3, 7),
							new Point(8, 1),
							new Point(9, 0),
							new Point(9, 1),
							new Point(8, 2),
							new Point(3, 11),
							new Point(0, 7),
						});
						Matrix matrix = new Matrix();
						// This centers the check mark path in r. For r = (3, 0, 20, 22): x = 3 +
						// (13 >> 1) - 1 = 8 and y = 0 + (11 >> 1) - 1 = 4.
						matrix.Translate(r.Left + ((r.Width - 7) >> 1) - 1, r.Top + ((r.Height - 11) >> 1) - 1);
						gp.Transform(matrix);
						using (SolidBrush sb = new SolidBrush(e.Item.Enabled ? Color.DarkBlue : SystemColors.GrayText))
						{
							e.Graphics.FillPath(sb, gp);
						}
					}
				}
				else if (checkedState == CheckState.Indeterminate)
				{
					using (GraphicsPath gp = new GraphicsPath())
					{
						// The indeterminate state gets a centered 7px dot: a solid fill first,
						// then a white path-gradient highlight whose center sits near the dot's
						// top.
						int siz = 7;
						Rectangle b = new Rectangle(0, 0, siz, siz);
						b.Offset(r.Left + ((r.Width - siz) >> 1), r.Top + ((r.Height - siz) >> 1));
						gp.AddEllipse(b);
						using (SolidBrush sb = new SolidBrush(e.Item.Enabled ? Color.DarkBlue : SystemColors.GrayText))
						{
							e.Graphics.FillEllipse(sb, b);
						}
						using (PathGradientBrush pgb = new PathGradientBrush(gp)
						{
							CenterColor = Color.FromArgb(196, Color.White),
							CenterPoint = new PointF(b.Left + 4.5f, b.Top + 2),
							FocusScales = new PointF(0.33f, 0.33f),
							SurroundColors = new Color[] { e.Item.Enabled ? Color.DarkBlue : SystemColors.GrayText },
						})
						{
							e.Graphics.FillPath(pgb, gp);
						}
					}
				}
				e.Graphics.SmoothingMode = sm;
			}
		}

		private void DrawMenuItemImageBackgroundInternal(ToolStripRenderEventArgs e, Rectangle bounds, bool isMainMenu)
		{
			if (isMainMenu)
				return;

			// Bounds 4px wide or narrower are not shrunk. This overload always draws the
			// unselected divider style.
			if (bounds.Width > 4)
				bounds.Inflate(-2, -1);

			this.DrawMenuItemImageBackgroundInternal(e.Graphics, e.ToolStrip, bounds, false);
		}

		private void DrawMenuItemImageBackgroundInternal(ToolStripItemRenderEventArgs e, Rectangle bounds, bool isMainMenu)
		{
			if (isMainMenu)
				return;

			// Unselected items get no divider from this overload.
			if (e.Item.Selected)
				this.DrawMenuItemImageBackgroundInternal(e.Graphics, e.ToolStrip, bounds, e.Item.Selected);
		}

		private void DrawMenuItemImageBackgroundInternal(Graphics g, ToolStrip toolStrip, Rectangle bounds, bool selected)
		{
			int bottomMargin = 1;
			// The divider's x position comes from the strip's left margin plus left padding, minus
			// 5. With no margin and a left padding of 30 it lands at 25. A result of 2 or less
			// draws nothing.
			int leftPos = toolStrip.Margin.Left + toolStrip.Padding.Left - 5;
			if (leftPos > 2)
			{
				if (selected)
				{
					// A selected item gets a single 2px half-transparent line. An unselected one
					// gets two 1px lines, darker then lighter, both ending at bounds.Height minus
					// 1.
					using (Pen pen = new Pen(Color.FromArgb(128, SystemColors.Control), 2))
						g.DrawLine(pen, new Point(bounds.Left + leftPos + 1, bounds.Top), new Point(bounds.Left + leftPos + 1, bounds.Height - bottomMargin));
				}
				else
				{
					g.DrawLine(SystemPens.ControlLight, new Point(bounds.Left + leftPos, bounds.Top), new Point(bounds.Left + leftPos, bounds.Height - bottomMargin));
					g.DrawLine(SystemPens.ControlLightLight, new Point(bounds.Left + leftPos + 1, bounds.Top), new Point(bounds.Left + leftPos + 1, bounds.Height - bottomMargin));
				}
			}
		}

		#endregion
	}
}
