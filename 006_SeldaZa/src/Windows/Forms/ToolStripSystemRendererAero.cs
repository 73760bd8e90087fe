/*
 * Draws menus and drop-downs with parts of the system's Menu visual-style theme, and falls back to
 * the base ToolStripSystemRenderer drawing whenever visual styles are unsupported. InitializeItem
 * adjusts item margins on major OS version 6, and the image-margin drawing later reads those
 * margins to trim the gutter. A single lazily created VisualStyleRenderer is shared by every
 * drawing method: each call retargets it with SetParameters to a Menu part and a state worked out
 * from the item, then draws. GetThemeMargins reads native margins for whatever part the shared
 * renderer currently holds, so its callers must set that part first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms
{
    public class ToolStripSystemRendererAero : ToolStripSystemRenderer
    {
        #region Variables

        /// <summary>
        /// Shared theme renderer, created on the first read of the Renderer property. Methods that
        /// use this field directly, without going through Renderer, depend on it having been
        /// created already.
        /// </summary>
        VisualStyleRenderer renderer;

        /// <summary>
        /// OS version cached by whichever Is* property is read first, so Environment.OSVersion is
        /// read only once per renderer.
        /// </summary>
        Version version;

        #endregion

        #region Properties

        bool IsVista
        {
            get
            {
                if (version == null)
                    version = Environment.OSVersion.Version;

                return (version.Major == 6 && version.Minor == 0);
            }
        }

        bool IsWin7
        {
            get
            {
                if (version == null)
                    version = Environment.OSVersion.Version;

                return (version.Major == 6 && version.Minor == 1);
            }
        }

        /// <summary>
        /// Matches any 6.x with a minor version of 2 or higher, so both 6.2 and 6.3 count.
        /// </summary>
        bool IsWin8
        {
            get
            {
                if (version == null)
                    version = Environment.OSVersion.Version;

                return (version.Major == 6 && version.Minor >= 2);
            }
        }
        bool IsWin10
        {
            get
            {
                if (version == null)
                    version = Environment.OSVersion.Version;

                return (version.Major == 10);
            }
        }

        /// <summary>
        /// True for every major version 6 release and false for anything else, including major
        /// version 10. InitializeItem does all of its margin work only when this is true.
        /// </summary>
        bool IsVistaOrNewer
        {
            get
            {
                if (version == null)
                    version = Environment.OSVersion.Version;

                return (version.Major == 6);
            }
        }

        /// <summary>
        /// The push-button element only gives the constructor something valid. Every drawing site
        /// calls SetParameters with a Menu part and state before it draws, which replaces that
        /// element.
        /// </summary>
        VisualStyleRenderer Renderer
        {
            get
            {
                if (renderer == null)
                    renderer = new VisualStyleRenderer(VisualStyleElement.Button.PushButton.Normal);

                return renderer;
            }
        }
        private void toolStrip_Layout(object sender, LayoutEventArgs e)
        {
        }
        private void toolStrip_ItemAdded(object sender, ToolStripItemEventArgs e)
        {
        }
        private void toolStrip_ItemRemoved(object sender, ToolStripItemEventArgs e)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads margin property marginType for the part and state the shared renderer currently
        /// holds, so SetParameters must have been called first. An HResult of 0 means success; any
        /// other result gives an all-zero Padding. The native struct stores left, right, top,
        /// bottom, while Padding's constructor takes left, top, right, bottom, hence the
        /// reordering.
        /// </summary>
        Padding GetThemeMargins(IDeviceContext dc, MarginTypes marginType)
        {
            try
            {
                NativeMethods.MARGINS margins;
                // The HDC is released in the finally block because a Graphics that has handed out
                // its HDC cannot draw until ReleaseHdc is called.
                IntPtr hdc = dc.GetHdc();
                int HResult = NativeMethods.GetThemeMargins(renderer.Handle, hdc, renderer.Part, renderer.State, (int)marginType, IntPtr.Zero, out margins);
                if (HResult == 0)
                {
                    return new Padding(margins.cxLeftWidth, margins.cyTopHeight, margins.cxRightWidth, margins.cyBottomHeight);
                }

                return new Padding(0);
            }
            finally
            {
                dc.ReleaseHdc();
            }
        }

        #endregion

        #region Overrides

        protected override void Initialize(ToolStrip toolStrip)
        {
            base.Initialize(toolStrip);
        }
        protected override void InitializeContentPanel(ToolStripContentPanel contentPanel)
        {
            base.InitializeContentPanel(contentPanel);
        }
        /// <summary>
        /// On major OS version 6 only, adds space around items so themed highlights don't touch.
        /// Separators get a 1-pixel top margin, and also a 1-pixel bottom margin below 6.2.
        /// Drop-down items get at least 1 pixel on the left and right, plus 1 on top for the first
        /// visible sibling and on the bottom for the last. Example: a first visible drop-down item
        /// with margin (0,0,0,0) ends up with Padding(1,1,1,0).
        /// </summary>
        protected override void InitializeItem(ToolStripItem item)
        {
            base.InitializeItem(item);

            // Early exit if we are within the Visual Studio designer.
            if (item.Site != null && item.Site.DesignMode)
                return;

            // Add some padding between individual visual elements.
            if (IsVistaOrNewer)
            {
                if (item is ToolStripSeparator)
                {
                    if (!IsWin8)
                    {
                        if (item.Margin != new Padding(0, 1, 0, 1))
                            item.Margin = new Padding(0, 1, 0, 1);
                    }
                    else
                    {
                        if (item.Margin != new Padding(0, 1, 0, 0))
                            item.Margin = new Padding(0, 1, 0, 0);
                    }
                }
                else if (item.IsOnDropDown)
                {
                    ToolStripItemCollection items;

                    // Siblings come from the owning menu item's DropDownItems, or from the owning
                    // strip's Items when there is no owner item. They decide whether this item
                    // counts as the first or last visible one.
                    if (item.OwnerItem != null)
                        items = ((ToolStripDropDownItem)item.OwnerItem).DropDownItems;
                    else
                        items = item.Owner.Items;

                    Padding p = item.Margin;

                    // Each side is raised by exactly 1 only when it is below 1, so a margin of 0
                    // becomes 1 and larger margins are left as they are.
                    if (p.Left < 1)
                        p.Left += 1;

                    if (p.Right < 1)
                        p.Right += 1;

                    if (GetFirstVisibleItem(items) == item && p.Top < 1)
                        p.Top += 1;

                    if (GetLastVisibleItem(items) == item && p.Bottom < 1)
                        p.Bottom += 1;

                    if (item.Margin != p)
                        item.Margin = p;

                    if (item is ToolStripMenuItem && ((ToolStripMenuItem)item).ShortcutKeys == Keys.None && string.IsNullOrEmpty(((ToolStripMenuItem)item).ShortcutKeyDisplayString))
                    {
                        // Suggest that the text renderer allow for extra room when calculating fitting text.
                        // This way we make sure there's room for the slightly bold texts to have room for highlighting.
                        ((ToolStripMenuItem)item).ShortcutKeyDisplayString = "   ";
                    }

                    // Recursion applies the same rules to every child of a drop-down item, and
                    // through it to deeper submenus.
                    if (item is ToolStripDropDownItem)
                    {
                        foreach (ToolStripItem dropDownItem in ((ToolStripDropDownItem)item).DropDownItems)
                            InitializeItem(dropDownItem);
                    }
                }
            }
        }
        protected override void InitializePanel(ToolStripPanel toolStripPanel)
        {
            base.InitializePanel(toolStripPanel);
        }
        /// <summary>
        /// Picks the popup-item part for items inside a drop-down and the bar-item part for
        /// top-level menu items, with the state from GetItemState. Reading Renderer here makes sure
        /// the shared renderer exists before the field is used a few lines later.
        /// </summary>
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            if (VisualStyleRenderer.IsSupported)
            {
                int partId = e.Item.IsOnDropDown ? (int)MenuVisualStyle.MenuParts.PopupItem : (int)MenuVisualStyle.MenuParts.BarItem;

                Renderer.SetParameters(MenuVisualStyle.MenuClass, partId, GetItemState(e.Item));

                Rectangle bounds = GetItemBackgroundRectangle(e.Item);
                // Trims one pixel from the left edge: bounds (0,0,120,22) become (1,0,119,22).
                bounds.X += 1;
                bounds.Width -= 1;

                // The same rectangle is passed as the clip, so the theme part cannot paint outside
                // the trimmed bounds.
                renderer.DrawBackground(e.Graphics, bounds, bounds);
            }
            else
                base.OnRenderMenuItemBackground(e);
        }
        /// <summary>
        /// Only items still at the default ControlText or MenuText colour take the theme text
        /// colour, so a custom ForeColor is kept. Text that differs from the item's own Text is
        /// treated as the shortcut string; when it matches the menu item's shortcut text it is
        /// moved 10 pixels right, or 10 left under right-to-left layout. The item's own text is
        /// moved 1 pixel left instead.
        /// </summary>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Visual styles text has more defined colors and supports Enabled and Pressed states.
            if (e.Item.ForeColor == SystemColors.ControlText || e.Item.ForeColor == SystemColors.MenuText)
            {
                if (VisualStyleRenderer.IsSupported)
                    e.TextColor = GetItemTextColor(e.Item);
            }

            if (e.Text != e.Item.Text)
            {
                // This is the shortcut text.
                ToolStripMenuItem menuItem = e.Item as ToolStripMenuItem;
                // GetItemShortcutText returns the string the menu item formats for its shortcut,
                // so only that exact string is shifted. Any other substituted text is drawn where
                // the base renderer puts it.
                if (menuItem.ShowShortcutKeys && e.Text == GetItemShortcutText(menuItem))
                {
                    Rectangle adjustedRect = e.TextRectangle;

                    if (menuItem.RightToLeft == RightToLeft.Yes)
                        adjustedRect.X -= 10;
                    else
                        adjustedRect.X += 10;

                    // Assign new rectangle.
                    e.TextRectangle = adjustedRect;
                }
            }
            else
            {
                Rectangle adjustedRect = e.TextRectangle;
                adjustedRect.X -= 1;

                // Assign new rectangle.
                e.TextRectangle = adjustedRect;
            }

            // Default rendering with Aero colors.
            base.OnRenderItemText(e);
        }
        /// <summary>
        /// Draws the themed check background as a square sized by the item height, then draws the
        /// check glyph centred inside it. Both use the normal or disabled state chosen from
        /// item.Enabled.
        /// </summary>
        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            if (VisualStyleRenderer.IsSupported)
            {
                Rectangle checkBounds = GetItemBackgroundRectangle(e.Item);
                checkBounds.Width -= 1;

                // Make the check background square, sized by the item height.
                checkBounds.Width = checkBounds.Height;

                // Under right-to-left layout the square is mirrored across the strip's client
                // width. With width 200, X 2 and size 22, the new X is 200 - 2 - 22 = 176.
                if (e.Item.RightToLeft == RightToLeft.Yes)
                    checkBounds = new Rectangle(e.ToolStrip.ClientSize.Width - checkBounds.X - checkBounds.Width, checkBounds.Y, checkBounds.Width, checkBounds.Height);

                renderer.SetParameters(MenuVisualStyle.MenuClass, (int)MenuVisualStyle.MenuParts.PopupCheckBackground, e.Item.Enabled ? (int)MenuVisualStyle.MenuPopupCheckBackgroundStates.Normal : (int)MenuVisualStyle.MenuPopupCheckBackgroundStates.Disabled);
                renderer.DrawBackground(e.Graphics, checkBounds);

                // Center the check mark inside the check background.
                Rectangle checkRectangle = e.ImageRectangle;
                // Centring example: check bounds (2,0,22,22) and a 16x16 image give X = 2 + 11 - 8
                // = 5 and Y = 0 + 11 - 8 = 3.
                checkRectangle.X = (checkBounds.X + (checkBounds.Width / 2)) - (checkRectangle.Width / 2);
                checkRectangle.Y = (checkBounds.Y + (checkBounds.Height / 2)) - (checkRectangle.Height / 2);
                renderer.SetParameters(MenuVisualStyle.MenuClass, (int)MenuVisualStyle.MenuParts.PopupCheck, e.Item.Enabled ? (int)MenuVisualStyle.MenuPopupCheckStates.CheckmarkNormal : (int)MenuVisualStyle.MenuPopupCheckStates.CheckmarkDisabled);
                renderer.DrawBackground(e.Graphics, checkRectangle);
            }
            else
                base.OnRenderItemCheck(e);
        }
        /// <summary>
        /// GetItemTextColor runs first. It sets the arrow colour to the theme text colour and,
        /// through Renderer, makes sure the shared renderer exists before the field is retargeted
        /// to the submenu-arrow part.
        /// </summary>
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            if (VisualStyleRenderer.IsSupported)
            {
                e.ArrowColor = GetItemTextColor(e.Item);
                renderer.SetParameters(MenuVisualStyle.MenuClass, (int)MenuVisualStyle.MenuParts.PopupSubmenu, e.Item.Enabled ? (int)MenuVisualStyle.MenuPopupSubmenuStates.Normal : (int)MenuVisualStyle.MenuPopupSubmenuStates.Disabled);
                renderer.DrawBackground(e.Graphics, e.ArrowRectangle);
            }
            else
                base.OnRenderArrow(e);
        }
        /// <summary>
        /// Only drop-down separators are themed; separators on other strips use the base drawing
        /// even when visual styles are available. The rectangle is in item coordinates, starting 4
        /// pixels left of the strip's display area and 4 pixels wider: display left 2 and width 150
        /// give (-2, 0, 154, item height).
        /// </summary>
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            if (VisualStyleRenderer.IsSupported && e.ToolStrip.IsDropDown)
            {
                Renderer.SetParameters(MenuVisualStyle.MenuClass, (int)MenuVisualStyle.MenuParts.PopupSeparator, 0);

                Rectangle bounds = new Rectangle(e.ToolStrip.DisplayRectangle.Left - 4, 0, e.ToolStrip.DisplayRectangle.Width + 4, e.Item.Height);
                renderer.DrawBackground(e.Graphics, bounds, bounds);
            }
            else
                base.OnRenderSeparator(e);
        }
        /// <summary>
        /// With visual styles, only drop-downs get a border, drawn from the popup-borders part.
        /// Other strips get no border from this method at all.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            if (VisualStyleRenderer.IsSupported)
            {
                Renderer.SetParameters(MenuVisualStyle.MenuClass, (int)MenuVisualStyle.MenuParts.PopupBorders, 0);

                /* Used to render the appropriate border for drop-downs. The default rendering will
                   cause minor graphical glitches over the separator, so we've got to avoid rendering
                   it there. Which means that we've got to substract that region before rendering
                   the border. We can do that by first setting the clipping region to be inside the
                   border, and then rendering the border with the region minus the border itself
                   (excluded above). Remember to re-assign the original clipping region afterwards. */
                if (e.ToolStrip.IsDropDown)
                {
                    // Saving the original clipping region before messing with the bounds.
                    System.Drawing.Region clipping = e.Graphics.Clip;

                    // Inflating by -1 shrinks each side by one pixel, for example (0,0,150,200) to
                    // (1,1,148,198). After the exclusion only a one-pixel ring along the edge can
                    // still be painted.
                    Rectangle innerBounds = e.ToolStrip.ClientRectangle;
                    innerBounds.Inflate(-1, -1);

                    // Exclude the inner bounds because they're going to be filled in anyway.
                    e.Graphics.ExcludeClip(innerBounds);
                    // The whole client rectangle is passed in, but the clip limits the output to
                    // that ring.
                    renderer.DrawBackground(e.Graphics, e.ToolStrip.ClientRectangle, e.AffectedBounds);

                    // Reassign clipping region.
                    e.Graphics.Clip = clipping;
                }
            }
            else
                base.OnRenderToolStripBorder(e);
        }
        /// <summary>
        /// Only MenuStrip backgrounds are painted: first the base background, then
        /// RebarBackgroundRenderer.DrawRebarBackground with the client rectangle and affected
        /// bounds. Tool strips of every other type get no background from this renderer.
        /// </summary>
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is MenuStrip)
            {
                base.OnRenderToolStripBackground(e);
                RebarBackgroundRenderer.DrawRebarBackground(e.Graphics, e.ToolStrip.ClientRectangle, e.AffectedBounds);
            }
        }
        /// <summary>
        /// For drop-downs, draws the popup gutter as a strip whose width is the theme part's true
        /// width, placed inside the image margin. Non-drop-down strips get nothing here when visual
        /// styles are available.
        /// </summary>
        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            if (VisualStyleRenderer.IsSupported)
            {
                if (e.ToolStrip.IsDropDown)
                {
                    // This is the standard icon margin, barely visible.
                    Renderer.SetParameters(MenuVisualStyle.MenuClass, (int)MenuVisualStyle.MenuParts.PopupGutter, 0);

                    // Must follow the SetParameters call above, because GetThemeMargins reads the
                    // renderer's current part and state.
                    Padding margins = GetThemeMargins(e.Graphics, MarginTypes.Sizing);
                    // Example: strip width 200, display width 170, sizing margins 2 and 2, and an
                    // affected width of 24 give 200 - 170 - 2 - 2 - 1 - 24 = 1.
                    int borderOffset = e.ToolStrip.Width - e.ToolStrip.DisplayRectangle.Width - margins.Left - margins.Right - 1 - e.AffectedBounds.Width;

                    Rectangle bounds = e.AffectedBounds;
                    // Shrinks the gutter by 2 pixels at both top and bottom (Y + 2, Height - 4).
                    bounds.Inflate(0, -2);

                    ToolStripItem itemFirst = GetFirstVisibleItem(e.ToolStrip);
                    ToolStripItem itemLast = GetLastVisibleItem(e.ToolStrip);

                    if (itemFirst != null)
                    {
                        // A first item with a positive top margin, such as one that InitializeItem
                        // raised to 1, moves the gutter down by one pixel and shortens it by one.
                        if (itemFirst.Margin.Top > 0)
                        {
                            bounds.Y += 1;
                            bounds.Height -= 1;
                        }
                    }

                    if (itemLast != null)
                    {
                        // Likewise, a positive bottom margin on the last visible item shortens the
                        // gutter by one pixel.
                        if (itemLast.Margin.Bottom > 0)
                        {
                            bounds.Height -= 1;
                        }
                    }

                    int width = renderer.GetPartSize(e.Graphics, ThemeSizeType.True).Width;
                    // Right to left: X starts at bounds.X minus borderOffset and then moves right
                    // by the gutter width. Left to right: X = bounds.Width + borderOffset - width,
                    // so with the numbers above and a 3-pixel gutter X is 24 + 1 - 3 = 22, and the
                    // gutter ends at 25.
                    if (e.ToolStrip.RightToLeft == RightToLeft.Yes)
                    {
                        bounds = new Rectangle(bounds.X - borderOffset, bounds.Y, width, bounds.Height);
                        bounds.X += width;
                    }
                    else
                        bounds = new Rectangle(bounds.Width + borderOffset - width, bounds.Y, width, bounds.Height);

                    renderer.DrawBackground(e.Graphics, bounds);
                }
            }
            else
                base.OnRenderImageMargin(e);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Theme property identifiers passed as the iPropId argument of GetThemeMargins.
        /// </summary>
        private enum MarginTypes
        {
            Sizing = 3601,
            Content = 3602,
            Caption = 3603
        }

        /* Helper class mostly defining Visual Styles. Ideally they'd be defined inside a
           separate file, but that didn't get us access to the parent class internals, so
           many of the methods and enums are defined inside here instead. */
        internal static class MenuVisualStyle
        {
            /// <summary>
            /// Theme class name used in every SetParameters call in this renderer.
            /// </summary>
            static readonly string menuClass = "Menu";
            public static string MenuClass
            {
                get { return menuClass; }
            }

            public enum MenuBarBackgroundStates
            {
                Active = 1,
                Inactive = 2
            }
            public enum MenuBarItemStates
            {
                Normal = 1,
                Hot = 2,
                Pushed = 3,
                Disabled = 4,
                DisabledHot = 5,
                DisabledPushed = 6
            }
            /// <summary>
            /// Part identifiers within the Menu class. The renderer casts them to int for
            /// SetParameters, for example PopupItem (14) for drop-down items and BarItem (8) for
            /// top-level ones.
            /// </summary>
            public enum MenuParts
            {
                BarBackground = 7,
                BarItem = 8,
                PopupBackground = 9,
                PopupBorders = 10,
                PopupCheck = 11,
                PopupCheckBackground = 12,
                PopupGutter = 13,
                PopupItem = 14,
                PopupSeparator = 15,
                PopupSubmenu = 16,
                SystemClose = 17,
                SystemMaximize = 18,
                SystemMinimize = 19,
                SystemRestore = 20
            }
            /// <summary>
            /// Here Disabled is 1 and Normal is 2, so OnRenderItemCheck selects these states by
            /// name from item.Enabled.
            /// </summary>
            public enum MenuPopupCheckBackgroundStates
            {
                Disabled = 1,
                Normal = 2,
                Bitmap = 3
            }
            public enum MenuPopupCheckStates
            {
                CheckmarkNormal = 1,
                CheckmarkDisabled = 2,
                BulletNormal = 3,
                BulletDisabled = 4
            }
            /// <summary>
            /// GetItemState yields these values for drop-down items: Normal 1 or Hot 2, plus 2 when
            /// disabled, which gives Disabled 3 or DisabledHot 4.
            /// </summary>
            public enum MenuPopupItemStates
            {
                Normal = 1,
                Hot = 2,
                Disabled = 3,
                DisabledHot = 4
            }
            public enum MenuPopupSubmenuStates
            {
                Normal = 1,
                Disabled = 2
            }
            public enum MenuSystemButtonStates
            {
                Normal = 1,
                Disabled = 2
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Starts from Hot (2) for a selected item and Normal (1) otherwise. For top-level items,
        /// Pressed replaces this with Pushed (3), and a disabled item adds 3, so Normal, Hot and
        /// Pushed become 4, 5 and 6. Drop-down items have no pushed state and add 2 when disabled;
        /// a selected, disabled drop-down item gives 2 + 2 = 4, DisabledHot.
        /// </summary>
        private static int GetItemState(ToolStripItem item)
        {
            // The following selection states are defined by the MenuBarItemStates enumeration.
            int state = item.Selected ? (int)MenuVisualStyle.MenuBarItemStates.Hot : (int)MenuVisualStyle.MenuBarItemStates.Normal;

            // Get the correct state offsets for the different menu items.
            if (item.IsOnDropDown)
            {
                if (!item.Enabled)
                    state = state + 2;
            }
            else
            {
                if (item.Pressed)
                    state = (int)MenuVisualStyle.MenuBarItemStates.Pushed;

                if (!item.Enabled)
                    state = state + 3;
            }

            return state;
        }
        /// <summary>
        /// Returns a rectangle in the item's own coordinates. Top-level items get their full size
        /// at (0,0). Drop-down items keep their height but take X and width from the content
        /// rectangle: bounds (0,40,180,22) with content X 3 and width 174 give (3,0,174,22).
        /// </summary>
        private static Rectangle GetItemBackgroundRectangle(ToolStripItem item)
        {
            if (!item.IsOnDropDown)
                return new Rectangle(Point.Empty, item.Bounds.Size);

            Rectangle itemClientRectangle = item.Bounds;
            itemClientRectangle.X = item.ContentRectangle.X;
            itemClientRectangle.Width = item.ContentRectangle.Width;
            itemClientRectangle.Y = 0;

            return itemClientRectangle;
        }
        /// <summary>
        /// Retargets the shared renderer to the item's Menu part and state, then reads that state's
        /// theme text colour. The renderer stays set to that part afterwards.
        /// </summary>
        private Color GetItemTextColor(ToolStripItem item)
        {
            int partId = item.IsOnDropDown ? (int)MenuVisualStyle.MenuParts.PopupItem : (int)MenuVisualStyle.MenuParts.BarItem;
            Renderer.SetParameters(MenuVisualStyle.MenuClass, partId, GetItemState(item));
            return renderer.GetColor(ColorProperty.TextColor);
        }
        private static ToolStripItem GetFirstVisibleItem(ToolStrip toolStrip)
        {
            return GetFirstVisibleItem(toolStrip.Items);
        }
        /// <summary>
        /// Scans forward and returns the first Available item. A null collection, an empty one, or
        /// one with no available item yields null; for [hidden, A, B] it returns A.
        /// </summary>
        private static ToolStripItem GetFirstVisibleItem(ToolStripItemCollection items)
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Available)
                        return items[i];
                }
            }

            return null;
        }
        private static ToolStripItem GetLastVisibleItem(ToolStrip toolStrip)
        {
            return GetLastVisibleItem(toolStrip.Items);
        }
        /// <summary>
        /// Same scan from the end: for [hidden, A, B] it returns B, and for [A, hidden] it returns
        /// A.
        /// </summary>
        private static ToolStripItem GetLastVisibleItem(ToolStripItemCollection items)
        {
            if (items != null)
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (items[i].Available)
                        return items[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Calls ToolStripMenuItem's GetShortcutText by name through ReflectionHelper, with no
        /// arguments, so OnRenderItemText can compare against the exact string the item formats.
        /// </summary>
        private static string GetItemShortcutText(ToolStripMenuItem menuItem)
        {
            return ReflectionHelper.CallMethod<string>(typeof(ToolStripMenuItem), "GetShortcutText", menuItem, new object[0]);
        }

        #endregion

        /* Below are unmanaged macros and structures supporting the rendering methods above.
           They hook into the uxtheme library. Since they're tiny, they're defined as internal
           classes at the bottom of this file instead of being added to separate files. */
        #region NativeMethods

        internal static class NativeMethods
        {
            [DllImport("uxtheme.dll")]
            public static extern int GetThemeMargins(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, int iPropId, IntPtr rect, out MARGINS pMargins);


            /// <summary>
            /// The field order left, right, top, bottom follows the native MARGINS layout that the
            /// out parameter is marshalled into. Reordering these fields would swap the values.
            /// </summary>
            public struct MARGINS
            {
                public int cxLeftWidth;
                public int cxRightWidth;
                public int cyTopHeight;
                public int cyBottomHeight;
            }
        }

        #endregion
    }
}
