/*
 * Paints ToolStrip, MenuStrip, StatusStrip and drop-down menus with the system renderer as a base,
 * and adds visual-style and hand-drawn effects on top. Most overrides first check
 * IsVistaOverrideOrNewer; when it is false they hand the event straight to the base renderer. When
 * it is true, drop-down items get gradient highlight boxes, custom check marks, gutter lines and
 * separator lines. Top-level MenuStrip items are painted with the themed toolbar button element
 * through a shared per-thread VisualStyleRenderer. Each caller sets that renderer's parameters
 * before drawing with it. InitializeItem and ValidateItemInit keep drop-down item margins and
 * shortcut text in a fixed layout.
 */
using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// The three public flags are read during painting. DrawBorders controls the bottom and right
    /// lines on plain tool strips. DrawMenuBackground controls the rebar fill behind a MenuStrip.
    /// AlwaysUseVistaMenuRenderer forces the custom drop-down painting on any Win32NT system,
    /// whatever its version.
    /// </summary>
    [Obsolete("Use ToolStripSystemRendererAero")]
    public class ToolStripNativeSystemRenderer : ToolStripSystemRenderer
    {
        #region Ctor

        /// <summary>
        /// Runs the parameterless constructor first and then stores the border flag, so a renderer
        /// built this way starts with borders on or off as requested.
        /// </summary>
        public ToolStripNativeSystemRenderer( bool renderBorders )
            : this( )
        {
            kDrawBorders = renderBorders;
        }

        public ToolStripNativeSystemRenderer( )
        {
            // Looks up two non-public ToolStripItem fields through reflection. The results go into
            // static fields, so every new instance overwrites the values the previous instance
            // stored.
            sfiState = typeof( ToolStripItem ).GetField( "state", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance );
            sfiStateSelected = typeof( ToolStripItem ).GetField( "stateSelected", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance );
        }

        #endregion

        #region " Private static members "

        /// <summary>
        /// ThreadStatic gives each UI thread its own themed renderer. Because SetParameters changes
        /// this object, a renderer cannot be shared across threads without the element settings of
        /// one paint call leaking into another.
        /// </summary>
        [ThreadStatic]
        private static VisualStyleRenderer sStyleRenderer;

        /// <summary>
        /// Also per thread: the Renderer property hands out at most one default instance for each
        /// thread that asks for it.
        /// </summary>
        [ThreadStatic]
        private static ToolStripNativeSystemRenderer sToolStripRenderer;

        /// <summary>
        /// Nullable so that "not computed yet" can be told apart from a cached false. It is filled
        /// once per process by the IsVistaOrNewer property.
        /// </summary>
        private static bool? sIsVistaOrNewer;
        private static bool? sIsWindows8OrNewer;
        /// <summary>
        /// Written by every constructor and not read anywhere else in this class.
        /// </summary>
        private static FieldInfo sfiState;
        private static FieldInfo sfiStateSelected;

        #endregion

        #region " Public Static Members "

        /// <summary>
        /// Lazily creates the default instance the first time the current thread asks for it. Later
        /// calls on the same thread return that same object, which has all flags false.
        /// </summary>
        public static ToolStripNativeSystemRenderer Renderer
        {
            get
            {
                if ( sToolStripRenderer == null )
                {
                    sToolStripRenderer = new ToolStripNativeSystemRenderer( );
                }
                return sToolStripRenderer;
            }
        }

        /// <summary>
        /// Returns null whenever the application is not rendering with visual styles, and drops any
        /// cached renderer at that moment. It also returns null when the theme lacks the normal
        /// toolbar button element. Callers test this property for null before drawing. Because a
        /// non-null result means sStyleRenderer has just been set, they can then use the field
        /// directly.
        /// </summary>
        private static VisualStyleRenderer StyleRenderer
        {
            get
            {
                if ( Application.RenderWithVisualStyles )
                {
                    // A renderer is built only once per thread and only while the element is
                    // defined. After that it is reused, with its element changed through
                    // SetParameters.
                    if ( sStyleRenderer == null && VisualStyleRenderer.IsElementDefined( VisualStyleElement.ToolBar.Button.Normal ) )
                    {
                        sStyleRenderer = new VisualStyleRenderer( VisualStyleElement.ToolBar.Button.Normal );
                    }
                }
                else
                {
                    sStyleRenderer = null;
                }
                return sStyleRenderer;
            }
        }

        #endregion

        #region " Private Members "

        private bool kAlwaysUseVistaMenuRenderer;
        private bool kDrawBorders;
        private bool kDrawMenuBackground;

        #endregion

        #region " Public Properties "

        [DefaultValue( false )]
        public bool DrawBorders
        {
            get
            {
                return kDrawBorders;
            }
            set
            {
                if ( kDrawBorders != value )
                {
                    kDrawBorders = value;
                }
            }
        }

        [DefaultValue( false )]
        public bool DrawMenuBackground
        {
            get
            {
                return kDrawMenuBackground;
            }
            set
            {
                kDrawMenuBackground = value;
            }
        }

        [DefaultValue( false )]
        public bool AlwaysUseVistaMenuRenderer
        {
            get
            {
                return kAlwaysUseVistaMenuRenderer;
            }
            set
            {
                kAlwaysUseVistaMenuRenderer = value;
            }
        }

        #endregion

        #region " Private Properties "

        /// <summary>
        /// Checks that the platform is Win32NT with a major version of 6 or higher; any other
        /// platform gives false. The result is cached for the life of the process, so later changes
        /// to Environment.OSVersion are not seen.
        /// </summary>
        private static bool IsVistaOrNewer
        {
            get
            {
                if ( !sIsVistaOrNewer.HasValue )
                {
                    OperatingSystem osVersion = Environment.OSVersion;

                    if ( osVersion.Platform == PlatformID.Win32NT )
                    {
                        sIsVistaOrNewer = osVersion.Version.Major >= 6;
                    }
                    else
                    {
                        sIsVistaOrNewer = false;
                    }
                }
                return sIsVistaOrNewer.Value;
            }
        }

        /// <summary>
        /// This is the gate for every custom drop-down path. On a Win32NT platform it returns true
        /// when AlwaysUseVistaMenuRenderer is set, and otherwise it returns the version check. On
        /// any other platform it returns false even if the override flag is set.
        /// </summary>
        private bool IsVistaOverrideOrNewer
        {
            get
            {
                if ( Environment.OSVersion.Platform == PlatformID.Win32NT )
                {
                    if ( kAlwaysUseVistaMenuRenderer )
                    {
                        return kAlwaysUseVistaMenuRenderer;
                    }

                    return IsVistaOrNewer;
                }

                return false;
            }
        }

        /// <summary>
        /// Checks for a major version above 6, or major 6 with a minor version above 1. For
        /// example, 6.1 gives false while 6.2 and 10.0 give true. The result is cached the same way
        /// as IsVistaOrNewer, and it decides whether highlight boxes get rounded corners.
        /// </summary>
        private bool IsWindows8OrNewer
        {
            get
            {
                if ( !sIsWindows8OrNewer.HasValue )
                {
                    OperatingSystem osVersion = Environment.OSVersion;

                    if ( osVersion.Platform == PlatformID.Win32NT )
                    {
                        var version = osVersion.Version;
                        sIsWindows8OrNewer = version.Major > 6 || version.Major == 6 && version.Minor > 1;
                    }
                    else
                    {
                        sIsWindows8OrNewer = false;
                    }
                }
                return sIsWindows8OrNewer.Value;
            }
        }

        #endregion

        #region " Render Override Members "

        /// <summary>
        /// On the custom path, submenu and overflow arrows are forced to the item's ForeColor
        /// before the base renderer draws them.
        /// </summary>
        protected override void OnRenderArrow( ToolStripArrowRenderEventArgs e )
        {
            if ( IsVistaOverrideOrNewer && e.ArrowColor != e.Item.ForeColor )
            {
                e.ArrowColor = e.Item.ForeColor;
            }

            base.OnRenderArrow( e );
        }

        /// <summary>
        /// Top-level items, and every item when the custom path is off, keep the base check
        /// rendering. Drop-down ToolStripMenuItems are drawn only when Checked, with the rectangle
        /// shifted one pixel right and passed to DrawMenuItemCheckInternal. Drop-down items of
        /// other types fall back to the base.
        /// </summary>
        protected override void OnRenderItemCheck( ToolStripItemImageRenderEventArgs e )
        {
            if ( !IsVistaOverrideOrNewer || !e.Item.IsOnDropDown )
            {
                base.OnRenderItemCheck( e );
                return;
            }

            var targetItem = e.Item as ToolStripMenuItem;

            if ( targetItem != null )
            {
                if ( targetItem.Checked )
                {
                    Rectangle checkRectangle = e.ImageRectangle;
                    checkRectangle.Offset( 1, 0 );

                    var renderEventArgs =
                        new ToolStripItemImageRenderEventArgs(
                            e.Graphics,
                            e.Item,
                            e.Image,
                            checkRectangle );
                    DrawMenuItemCheckInternal( renderEventArgs );
                }
            }
            else
            {
                base.OnRenderItemCheck( e );
            }
        }

        /// <summary>
        /// Drop-down menu item images are moved one pixel right, the same shift the check area
        /// gets, before the base renderer draws them. Other drop-down item types use the original
        /// rectangle.
        /// </summary>
        protected override void OnRenderItemImage( ToolStripItemImageRenderEventArgs e )
        {
            if ( !IsVistaOverrideOrNewer || !e.Item.IsOnDropDown )
            {
                base.OnRenderItemCheck( e );
                return;
            }

            var targetItem = e.Item as ToolStripMenuItem;

            if ( targetItem != null )
            {
                Rectangle checkRectangle = e.ImageRectangle;
                checkRectangle.Offset( 1, 0 );

                var renderEventArgs =
                    new ToolStripItemImageRenderEventArgs(
                        e.Graphics,
                        e.Item,
                        e.Image,
                        checkRectangle );

                base.OnRenderItemImage( renderEventArgs );
            }
            else
            {
                base.OnRenderItemImage( e );
            }
        }

        protected override void OnRenderItemText( ToolStripItemTextRenderEventArgs e )
        {
            if ( !IsVistaOverrideOrNewer )
            {
                base.OnRenderItemText( e );
                return;
            }

            // Every drop-down item's text is drawn in its own ForeColor, whether the item is
            // selected or not, replacing the color the base renderer chose.
            if ( e.Item.IsOnDropDown )
            {
                if ( e.Item.Selected )
                {
                    e.TextColor = e.Item.ForeColor;
                }
                else if ( e.TextColor != e.Item.ForeColor )
                {
                    e.TextColor = e.Item.ForeColor;
                }
            }
            else if ( e.ToolStrip is MenuStrip && StyleRenderer != null )
            {
                // The switch maps GetItemState to the matching toolbar button element. Any state
                // it does not list, including Normal, falls back to the normal element.
                var toolBarState = GetItemState( e.Item );
                switch ( toolBarState )
                {
                    case ToolBarState.Checked:
                        sStyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.Checked );
                        break;
                    case ToolBarState.Disabled:
                        sStyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.Disabled );
                        break;
                    case ToolBarState.Hot:
                        sStyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.Hot );
                        break;
                    case ToolBarState.HotChecked:
                        sStyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.HotChecked );
                        break;
                    case ToolBarState.Pressed:
                        sStyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.Pressed );
                        break;
                    default:
                        sStyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.Normal );
                        break;
                }

                // The theme's text color for the selected element is read right after
                // SetParameters. The order matters because the shared renderer still holds
                // whatever element the previous caller set.
                Color bc = sStyleRenderer.GetColor( ColorProperty.TextColor );
                TextRenderer.DrawText(
                    e.Graphics,
                    e.Text,
                    e.TextFont,
                    e.TextRectangle,
                    bc,
                    e.TextFormat );
            }
            else
            {
                base.OnRenderItemText( e );
            }
        }

        protected override void OnRenderMenuItemBackground( ToolStripItemRenderEventArgs e )
        {
            if ( !IsVistaOverrideOrNewer )
            {
                base.OnRenderMenuItemBackground( e );
                return;
            }

            // Menu items on a MenuStrip get a themed toolbar button background covering their
            // whole size from (0,0). Items on any other owner, such as drop-downs, get the custom
            // gradient background instead.
            if ( e.Item.Owner is MenuStrip )
            {
                if ( e.Item is ToolStripMenuItem && StyleRenderer != null )
                {
                    ToolBarState toolBarState = GetItemState( e.Item );

                    switch ( toolBarState )
                    {
                        case ToolBarState.Checked:
                            StyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.Checked );
                            break;
                        case ToolBarState.Disabled:
                            StyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.Disabled );
                            break;
                        case ToolBarState.Hot:
                            StyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.Hot );
                            break;
                        case ToolBarState.HotChecked:
                            StyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.HotChecked );
                            break;
                        case ToolBarState.Pressed:
                            StyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.Pressed );
                            break;
                        default:
                            StyleRenderer.SetParameters( VisualStyleElement.ToolBar.Button.Normal );
                            break;
                    }

                    // StyleRenderer returned non-null just above, so sStyleRenderer already holds
                    // the renderer that was just configured.
                    sStyleRenderer.DrawBackground(
                        e.Graphics,
                        new Rectangle( Point.Empty, e.Item.Size ) );
                }
                else
                {
                    base.OnRenderMenuItemBackground( e );
                }
            }
            else
            {
                DrawMenuItemBackgroundInternal( e );
            }

            // Runs after painting on the custom path, so margins and shortcut text are corrected
            // again every time a menu item's background is drawn.
            ValidateItemInit( e.Item );
        }

        protected override void OnRenderSeparator( ToolStripSeparatorRenderEventArgs e )
        {
            if ( !IsVistaOverrideOrNewer )
            {
                base.OnRenderSeparator( e );
                return;
            }

            if ( e.Item.IsOnDropDown )
            {
                // Dimensions of the separator line: it starts three pixels left of the owner's
                // left padding, ends two pixels before the right edge, and sits at half the item
                // height. For example, owner padding 30 and an item of 200x7 give a line from
                // (27,3) to (198,3).
                Rectangle bounds = new Rectangle( Point.Empty, e.Item.Size );
                int conOffset = e.Item.Owner.Padding.Left - 3;
                int width = e.Item.Width - 2;
                int height = e.Item.Height / 2;

                // A separator's event args go to the item overload, which returns early for main
                // menus. Otherwise it draws the gutter only when the separator reports itself
                // selected.
                DrawMenuItemImageBackgroundInternal(
                    e,
                    bounds,
                    ( e.ToolStrip is MenuStrip ) || e.ToolStrip.GetType( ) == typeof( ToolStrip ) );

                Version sv = Environment.OSVersion.Version;
                // Only the minor version is compared here, so any 6.x system with a minor version
                // of 3 or more gets a single ScrollBar-colored line. Every other version gets a
                // light line with a brighter line one pixel below it.
                if ( sv.Major == 6 && sv.Minor >= 3 )
                {
                    e.Graphics.DrawLine(
                        SystemPens.ScrollBar,
                        new Point( conOffset, height ),
                        new Point( width, height ) );
                }
                else
                {
                    e.Graphics.DrawLine(
                        SystemPens.ControlLight,
                        new Point( conOffset, height ),
                        new Point( width, height ) );

                    e.Graphics.DrawLine(
                        SystemPens.ControlLightLight,
                        new Point( conOffset, height + 1 ),
                        new Point( width, height + 1 ) );
                }
            }
            else
            {
                base.OnRenderSeparator( e );
            }
        }

        protected override void OnRenderToolStripBackground( ToolStripRenderEventArgs e )
        {
            // Status strips are filled with the themed status bar element across the affected
            // bounds, and the base background is not drawn. Every other strip gets the base
            // background first, then the gutter or the rebar fill drawn over it.
            if ( e.ToolStrip is StatusStrip && StyleRenderer != null )
            {
                StyleRenderer.SetParameters( VisualStyleElement.Status.Bar.Normal );
                sStyleRenderer.DrawBackground( e.Graphics, e.AffectedBounds );
            }
            else
            {
                base.OnRenderToolStripBackground( e );

                // Here e is plain ToolStripRenderEventArgs, so the strip overload is chosen. On
                // drop-downs it draws the unselected gutter line down the whole strip.
                DrawMenuItemImageBackgroundInternal(
                    e,
                    e.AffectedBounds,
                    ( e.ToolStrip is MenuStrip ) || e.ToolStrip.GetType( ) == typeof( ToolStrip ) );
            }
        }

        protected override void OnRenderToolStripBorder( ToolStripRenderEventArgs e )
        {
            ToolStrip ts = e.ToolStrip;
            Graphics g = e.Graphics;
            Rectangle bounds = e.ToolStrip.ClientRectangle;
            ToolStripDropDown dropDown;

            if ( ts is StatusStrip )
            {
                base.OnRenderToolStripBorder( e );
                return;
            }
            else if ( ts is ToolStripDropDown )
            {
                dropDown = ts as ToolStripDropDown;
                // The drop-down branch splits three ways. Shadowed drop-downs with visual styles
                // get a thin dark outline on older systems, or the base border plus two inset
                // 2-pixel rectangles on the custom path. All others get a raised 3D border.
                if ( dropDown.DropShadowEnabled && ToolStripManager.VisualStylesEnabled )
                {
                    if ( !IsVistaOverrideOrNewer )
                    {
                        // Graphics.DrawRectangle covers one pixel beyond Width and Height, so the
                        // client rectangle is shrunk by one to keep the outline inside it.
                        bounds.Width--;
                        bounds.Height--;
                        e.Graphics.DrawRectangle( new Pen( SystemColors.ControlDark ), bounds );
                        return;
                    }

                    base.OnRenderToolStripBorder( e );

                    // The affected bounds are inset by 2 pixels on each side. A solid menu-colored
                    // frame is drawn first, and then a translucent light frame with alpha 96 is
                    // laid over the same path.
                    Rectangle borderBounds = e.AffectedBounds;
                    borderBounds.Inflate( -2, -2 );

                    using ( Pen pen = new Pen( SystemBrushes.Menu, 2f ) )
                    {
                        e.Graphics.DrawRectangle( pen, borderBounds );
                    }

                    using ( Pen pen = new Pen( Color.FromArgb( 96, SystemColors.ControlLightLight ), 2f ) )
                    {
                        e.Graphics.DrawRectangle( pen, borderBounds );
                    }
                }
                else
                {
                    ControlPaint.DrawBorder3D( e.Graphics, bounds, Border3DStyle.Raised );
                }
            }
            else if ( ToolStripManager.VisualStylesEnabled )
            {
                // With visual styles on, plain strips get edge lines only when DrawBorders is set.
                // The bottom pair is skipped when the strip touches the bottom of a ToolStripPanel
                // parent, and the right pair is drawn only while the overflow button is hidden.
                if ( this.DrawBorders )
                {
                    if ( !( e.ToolStrip.Parent is ToolStripPanel ) || ( e.ToolStrip.Bottom != e.ToolStrip.Parent.Height ) )
                    {
                        e.Graphics.DrawLine( SystemPens.ButtonHighlight, 0, bounds.Bottom - 1, bounds.Width, bounds.Bottom - 1 );
                        e.Graphics.DrawLine( SystemPens.InactiveBorder, 0, bounds.Bottom - 2, bounds.Width, bounds.Bottom - 2 );
                    }

                    if ( !e.ToolStrip.OverflowButton.Visible )
                    {
                        e.Graphics.DrawLine( SystemPens.ButtonHighlight, bounds.Width - 1, 0, bounds.Width - 1, bounds.Bottom - 1 );
                        e.Graphics.DrawLine( SystemPens.InactiveBorder, bounds.Width - 2, 0, bounds.Width - 2, bounds.Bottom - 2 );
                    }
                }
            }
            else
            {
                // Without visual styles the bottom edge lines are always drawn, using ButtonShadow
                // in place of InactiveBorder. The right edge still depends on the overflow button
                // being hidden.
                e.Graphics.DrawLine( SystemPens.ButtonHighlight, 0, bounds.Bottom - 1, bounds.Width, bounds.Bottom - 1 );
                e.Graphics.DrawLine( SystemPens.ButtonShadow, 0, bounds.Bottom - 2, bounds.Width, bounds.Bottom - 2 );

                if ( !e.ToolStrip.OverflowButton.Visible )
                {
                    e.Graphics.DrawLine( SystemPens.ButtonHighlight, bounds.Width - 1, 0, bounds.Width - 1, bounds.Bottom - 1 );
                    e.Graphics.DrawLine( SystemPens.ButtonShadow, bounds.Width - 2, 0, bounds.Width - 2, bounds.Bottom - 2 );
                }
            }
        }

        protected override void OnRenderToolStripStatusLabelBackground( ToolStripItemRenderEventArgs e )
        {
            // The label's own background image or color is painted first, so the border drawing
            // below lands on top of it.
            RenderLabelInternal( e );
            ToolStripStatusLabel item = e.Item as ToolStripStatusLabel;
            // The base renderer is used when styles are unavailable, when every side is set, or
            // when top or bottom is set. HasFlag(All) is true only if all four side flags are
            // present. What remains is a label whose border sides are some mix of Left and Right
            // only, including none.
            if ( !ToolStripManager.VisualStylesEnabled || StyleRenderer == null
                 || item.BorderSides.HasFlag( ToolStripStatusLabelBorderSides.All )
                 || ( ( item.BorderSides & ( ToolStripStatusLabelBorderSides.Bottom | ToolStripStatusLabelBorderSides.Top ) ) != ToolStripStatusLabelBorderSides.None ) )
            {
                base.OnRenderToolStripStatusLabelBackground( e );
            }
            else
            {
                StyleRenderer.SetParameters( VisualStyleElement.Status.Pane.Normal );
                if ( item.BorderSides.HasFlag( ToolStripStatusLabelBorderSides.Left ) )
                {
                    // Each requested side gets a 2-pixel-wide strip of the themed status pane
                    // element, covering the full label height at that edge. With no sides set,
                    // nothing is drawn.
                    StyleRenderer.DrawBackground( e.Graphics, new Rectangle( 0, 0, 2, item.Height ) );
                }

                if ( item.BorderSides.HasFlag( ToolStripStatusLabelBorderSides.Right ) )
                {
                    StyleRenderer.DrawBackground( e.Graphics, new Rectangle( item.Width - 2, 0, 2, item.Height ) );
                }
            }
        }

        protected override void OnRenderToolStripPanelBackground( ToolStripPanelRenderEventArgs e )
        {
            // When the rebar band element is available, the whole panel is filled with it and the
            // event is marked handled. Otherwise this override draws nothing and does not call the
            // base renderer.
            if ( !e.Handled && ToolStripManager.VisualStylesEnabled && VisualStyleRenderer.IsElementDefined( VisualStyleElement.Rebar.Band.Normal ) )
            {
                RebarBackgroundRenderer.DrawRebarBackground( e.Graphics, e.ToolStripPanel.ClientRectangle );
                e.Handled = true;
            }
        }

        protected override void OnRenderStatusStripSizingGrip( ToolStripRenderEventArgs e )
        {
            if ( IsVistaOverrideOrNewer && StyleRenderer != null )
            {
                StyleRenderer.SetParameters( VisualStyleElement.Status.Gripper.Normal );
                // The gripper's natural width comes from the theme, and the grip is right-aligned
                // within the affected bounds. It keeps the full bounds height.
                Size visualStyleSize = sStyleRenderer.GetPartSize( e.Graphics, e.AffectedBounds, ThemeSizeType.Draw );
                Rectangle styleRectangle = new Rectangle( e.AffectedBounds.Right - visualStyleSize.Width, e.AffectedBounds.Y, visualStyleSize.Width, e.AffectedBounds.Height );
                sStyleRenderer.DrawBackground( e.Graphics, styleRectangle );
            }
            else
            {
                base.OnRenderStatusStripSizingGrip( e );
            }
        }

        /// <summary>
        /// The base renderer initializes the item first. On the custom path, items that sit in a
        /// drop-down are then laid out together with their sibling collection, and top-level
        /// drop-down items are laid out together with their own children.
        /// </summary>
        protected override void InitializeItem( ToolStripItem item )
        {
            base.InitializeItem( item );

            if ( !IsVistaOverrideOrNewer )
            {
                return;
            }

            if ( item.Owner.IsDropDown || ( item.OwnerItem != null && item.OwnerItem.IsOnDropDown ) )
            {
                // When an owner item exists, the cast assumes it is a ToolStripDropDownItem.
                ToolStripItemCollection items = item.OwnerItem != null ? ( item.OwnerItem as ToolStripDropDownItem ).DropDownItems : item.Owner.Items;
                // The collection passed in is the item's siblings: either the owner item's
                // drop-down list or the owner strip's items.
                InitializeItemsInternal( item, items );
            }
            else if ( item is ToolStripDropDownItem )
            {
                InitializeItemsInternal( item, ( ( ToolStripDropDownItem ) item ).DropDownItems );
            }
        }

        /// <summary>
        /// Works in two passes. First, an item that is not yet in the collection gets a margin of
        /// its own: top and bottom 1 for a drop-down separator, and for a drop-down menu item top 1
        /// when the collection is empty or bottom 1 only otherwise. The loop then resets every
        /// member's margin by position and recurses into each menu item's drop-down, passing a null
        /// item so that only the loop runs there.
        /// </summary>
        private void InitializeItemsInternal( ToolStripItem item, ToolStripItemCollection items )
        {
            if ( item != null && items.IndexOf( item ) == -1 )
            {
                if ( item is ToolStripSeparator )
                {
                    if ( item.IsOnDropDown )
                    {
                        item.Margin = new Padding( 0, 1, 0, 1 );
                    }
                }
                else if ( item is ToolStripMenuItem && item.IsOnDropDown )
                {
                    if ( items.Count == 0 )
                    {
                        item.Margin = new Padding( 0, 1, 0, 1 );
                    }
                    else
                    {
                        item.Margin = new Padding( 0, 0, 0, 1 );
                    }

                    if ( item is ToolStripMenuItem )
                    {
                        ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                        if ( menuItem.ShortcutKeys == Keys.None && string.IsNullOrEmpty( menuItem.ShortcutKeyDisplayString ) )
                        {
                            // A menu item with no shortcut keys and no display text is given three
                            // spaces. After this, every such item carries non-empty shortcut text.
                            menuItem.ShortcutKeyDisplayString = "   ";
                        }

                        this.InitializeItemsInternal( null, menuItem.DropDownItems );
                    }
                }
            }

            int itemIndex;
            foreach ( ToolStripItem menuItem in items )
            {
                if ( menuItem is ToolStripSeparator )
                {
                    // Separators always get one pixel above and one below, whatever their
                    // position.
                    menuItem.Margin = new Padding( 0, 1, 0, 1 );
                }
                else
                {
                    itemIndex = items.IndexOf( menuItem );
                    // Position rule: the first item gets top 1, the last gets bottom 1, and middle
                    // items get 0. For example, three items end up as (0,1,0,0), (0,0,0,0) and
                    // (0,0,0,1). A single item is both first and last and gets (0,1,0,1).
                    if ( itemIndex == 0 )
                    {
                        menuItem.Margin = new Padding( 0, 1, 0, items.IndexOf( menuItem ) == items.Count - 1 ? 1 : 0 );
                    }
                    else if ( itemIndex == items.Count - 1 )
                    {
                        menuItem.Margin = new Padding( 0, 0, 0, 1 );
                    }
                    else
                    {
                        menuItem.Margin = new Padding( 0, 0, 0, 0 );
                    }

                    if ( menuItem is ToolStripMenuItem )
                    {
                        ToolStripMenuItem mnuItem = menuItem as ToolStripMenuItem;
                        if ( mnuItem.ShortcutKeys == Keys.None && string.IsNullOrEmpty( mnuItem.ShortcutKeyDisplayString ) )
                        {
                            mnuItem.ShortcutKeyDisplayString = "   ";
                        }

                        this.InitializeItemsInternal( null, mnuItem.DropDownItems );
                    }
                }
            }
        }

        private void ValidateItemInit( ToolStripItem item )
        {
            if ( !IsVistaOverrideOrNewer )
            {
                return;
            }

            // Only ToolStripDropDownItem instances are checked, so the separator branch inside
            // ValidateItemInitInternal is reached only for items that are both.
            if ( item is ToolStripDropDownItem )
            {
                this.ValidateItemInitInternal( item );
            }
        }

        /// <summary>
        /// Each Margin is reassigned only when it differs from the target value. The rule here
        /// depends on whether the menu item has drop-down children: none gives (0,1,0,1), and some
        /// gives (0,0,0,1). The position-based rule in InitializeItemsInternal is not used.
        /// </summary>
        private void ValidateItemInitInternal( ToolStripItem item )
        {
            if ( item is ToolStripSeparator )
            {
                if ( item.IsOnDropDown && item.Margin != new Padding( 0, 1, 0, 1 ) )
                {
                    item.Margin = new Padding( 0, 1, 0, 1 );
                    return;
                }
            }
            else if ( item is ToolStripMenuItem && item.IsOnDropDown )
            {
                if ( ( item as ToolStripDropDownItem ).DropDownItems.Count == 0 )
                {
                    if ( item.Margin != new Padding( 0, 1, 0, 1 ) )
                    {
                        item.Margin = new Padding( 0, 1, 0, 1 );
                    }
                }
                else if ( item.Margin != new Padding( 0, 0, 0, 1 ) )
                {
                    item.Margin = new Padding( 0, 0, 0, 1 );
                }

                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                if ( menuItem != null
                     && menuItem.ShortcutKeys == Keys.None
                     && string.IsNullOrEmpty( menuItem.ShortcutKeyDisplayString )
                     && menuItem.ShortcutKeyDisplayString != "   " )
                {
                    menuItem.ShortcutKeyDisplayString = "   ";
                    return;
                }
            }
        }

        /// <summary>
        /// Draws the background for drop-down items. A zero left padding first narrows the bounds
        /// by 2 pixels on each side. The gutter overload is then drawn, and selected items get a
        /// gradient box with an inner and an outer outline.
        /// </summary>
        private void DrawMenuItemBackgroundInternal( ToolStripItemRenderEventArgs e )
        {
            bool selected = e.Item.Selected;
            bool isMainMenu = ( e.ToolStrip is MenuStrip ) || e.ToolStrip.GetType( ) == typeof( ToolStrip );
            Rectangle bounds = new Rectangle( Point.Empty, e.Item.Size );

            if ( e.Item.Padding.Left == 0 )
            {
                bounds.Inflate( -2, 0 );
            }

            // The event args type selects the item overload. It returns at once for main menus and
            // draws the gutter only while the item is selected.
            DrawMenuItemImageBackgroundInternal( e, bounds, isMainMenu );

            if ( selected )
            {
                SmoothingMode previousSmoothingMode = e.Graphics.SmoothingMode;
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

                // Bounds trace with Padding.Left 0 and an item of 200x22. The start is
                // (0,0,200,22), the first inflate gives (2,0,196,22), and the inflate here gives
                // (4,1,192,20), widened by 1 to 193. With positive left padding the width also
                // loses the item's horizontal padding and margin.
                if ( e.Item.Padding.Left > 0 )
                {
                    bounds.Inflate( -2, -1 );
                    bounds.Width += 1;
                    bounds.Width -= ( e.Item.Padding.Horizontal + e.Item.Margin.Horizontal );
                }
                else
                {
                    bounds.Inflate( -2, -1 );
                    bounds.Width += 1;
                }
                // This flag holds e.Item.Enabled. It chooses between the MenuHighlight look and
                // the GrayText look, and decides whether the white inner outline is drawn.
                bool layoutRightToLeft = e.Item.Enabled;

                // Radius 0 draws square corners on IsWindows8OrNewer systems; older systems get
                // 2-pixel rounded corners.
                int radius = IsWindows8OrNewer ? 0 : 2;

                using ( GraphicsPath path = SeldaZa.Drawing.GraphicsPathUtils.RoundedRectangle.Create( bounds, radius, true ) )
                {
                    using ( Brush brush = new LinearGradientBrush( bounds, Color.FromArgb( layoutRightToLeft ? 100 : 33, Color.White ), Color.FromArgb( 20, layoutRightToLeft ? SystemColors.MenuHighlight : SystemColors.GrayText ), LinearGradientMode.Vertical ) )
                    {
                        e.Graphics.FillPath( brush, path );
                    }

                    if ( layoutRightToLeft )
                    {
                        using ( Pen pen = new Pen( Color.FromArgb( 46, Color.White ) ) )
                        {
                            e.Graphics.DrawPath( pen, path );
                        }
                    }
                }

                // The box is grown by one pixel on each side for the outer outline, which gives
                // (3,0,195,22) in the example above. The previous smoothing mode is restored
                // afterwards so later drawing on the same Graphics is unaffected.
                bounds.Inflate( 1, 1 );
                using ( GraphicsPath path = SeldaZa.Drawing.GraphicsPathUtils.RoundedRectangle.Create( bounds, radius, true ) )
                {
                    using ( Pen pen = new Pen( Color.FromArgb( layoutRightToLeft ? 92 : 66, layoutRightToLeft ? SystemColors.MenuHighlight : SystemColors.GrayText ) ) )
                    {
                        e.Graphics.DrawPath( pen, path );
                    }
                }
                e.Graphics.SmoothingMode = previousSmoothingMode;
            }
        }

        /// <summary>
        /// The check area is a square sized from the item height, not from the image rectangle, and
        /// it is offset 3 pixels right. For height 22 the square is (3,0,22,22). It shrinks to
        /// (4,1,20,20) for the filled box and the white outline, then returns to full size for the
        /// outer outline.
        /// </summary>
        private void DrawMenuItemCheckInternal( ToolStripItemImageRenderEventArgs e )
        {
            bool _Checked = ( e.Item as ToolStripMenuItem ).Checked;
            CheckState checkState = ( e.Item as ToolStripMenuItem ).CheckState;

            Rectangle bounds = new Rectangle( 0, 0, e.Item.Height, e.Item.Height );
            bounds.Offset( 3, 0 );

            if ( _Checked )
            {
                SmoothingMode previousSmoothingMode = e.Graphics.SmoothingMode;
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

                bounds.Inflate( -1, -1 );
                using ( GraphicsPath path = SeldaZa.Drawing.GraphicsPathUtils.RoundedRectangle.Create( bounds, 2, true ) )
                {
                    using ( Brush brush = new LinearGradientBrush( bounds, Color.FromArgb( 33, Color.White ), Color.FromArgb( 33, e.Item.Enabled ? SystemColors.MenuHighlight : SystemColors.GrayText ), LinearGradientMode.Vertical ) )
                    {
                        e.Graphics.FillPath( brush, path );
                    }
                    using ( Pen pen = new Pen( Color.FromArgb( 46, Color.White ) ) )
                    {
                        e.Graphics.DrawPath( pen, path );
                    }
                }

                bounds.Inflate( 1, 1 );
                using ( GraphicsPath path = SeldaZa.Drawing.GraphicsPathUtils.RoundedRectangle.Create( bounds, 2, true ) )
                {
                    using ( Pen pen = new Pen( Color.FromArgb( 92, e.Item.Enabled ? SystemColors.MenuHighlight : SystemColors.GrayText ) ) )
                    {
                        e.Graphics.DrawPath( pen, path );
                    }
                }

                if ( checkState == CheckState.Checked )
                {
                    int boxSize = 16;
                    Rectangle boxRect = new Rectangle( 0, 0, boxSize, boxSize );
                    using ( GraphicsPath tick = new GraphicsPath( ) )
                    {
                        tick.AddPolygon( new[]
                        {
                            new Point(0, 5),
                            new Point(1, 6),
                            new Point(3, 7),
                            new Point(8, 1),
                            new Point(9, 0),
                            new Point(9, 1),
                            new Point(8, 2),
                            new Point(3, 11),
                            new Point(0, 7)
                        } );

                        Matrix matrix = new Matrix( );
                        // The tick polygon spans 10x12 units from the origin and is moved into the
                        // square. For the 22-pixel square this gives x = 3 + ((22-7)>>1) - 1 = 9
                        // and y = 0 + ((22-11)>>1) - 1 = 4.
                        matrix.Translate( bounds.Left + ( ( bounds.Width - 7 ) >> 1 ) - 1, bounds.Top + ( ( bounds.Height - 11 ) >> 1 ) - 1 );
                        tick.Transform( matrix );
                        using ( SolidBrush brush = new SolidBrush( e.Item.Enabled ? Color.DarkBlue : SystemColors.GrayText ) )
                        {
                            e.Graphics.FillPath( brush, tick );
                        }
                    }
                }
                else if ( checkState == CheckState.Indeterminate )
                {
                    using ( GraphicsPath dot = new GraphicsPath( ) )
                    {
                        int boxSize = 7;
                        Rectangle boxRect = new Rectangle( 0, 0, boxSize, boxSize );
                        // The 7-pixel dot is centered in the square. For (3,0,22,22) it becomes
                        // (10,7,7,7): a solid ellipse first, then a path gradient that puts a
                        // light highlight centered at (14.5, 9).
                        boxRect.Offset( bounds.Left + ( ( bounds.Width - boxSize ) >> 1 ), bounds.Top + ( ( bounds.Height - boxSize ) >> 1 ) );
                        dot.AddEllipse( boxRect );
                        using ( SolidBrush brush = new SolidBrush( e.Item.Enabled ? Color.DarkBlue : SystemColors.GrayText ) )
                        {
                            e.Graphics.FillEllipse( brush, boxRect );
                        }
                        using ( Brush brush = new PathGradientBrush( dot )
                        {
                            CenterColor = Color.FromArgb( 196, Color.White ),
                            CenterPoint = new PointF( boxRect.Left + 4.5f, boxRect.Top + 2 ),
                            FocusScales = new PointF( 0.33f, 0.33f ),
                            SurroundColors = new[] { e.Item.Enabled ? Color.DarkBlue : SystemColors.GrayText }
                        } )
                        {
                            e.Graphics.FillPath( brush, dot );
                        }
                    }
                }
                e.Graphics.SmoothingMode = previousSmoothingMode;
            }
        }

        /// <summary>
        /// The strip overload is used for whole-strip backgrounds. On main menus it draws at most
        /// the rebar fill, and only when DrawMenuBackground is set, the strip is a MenuStrip and
        /// the rebar band element exists. On other strips it insets bounds wider than 4 pixels by
        /// (2,1) and draws the unselected gutter.
        /// </summary>
        private void DrawMenuItemImageBackgroundInternal( ToolStripRenderEventArgs e, Rectangle bounds, bool isMainMenu )
        {
            if ( isMainMenu )
            {
                if ( this.kDrawMenuBackground && e.ToolStrip is MenuStrip && ToolStripManager.VisualStylesEnabled && VisualStyleRenderer.IsElementDefined( VisualStyleElement.Rebar.Band.Normal ) )
                {
                    RebarBackgroundRenderer.DrawRebarBackground( e.Graphics, e.ToolStrip.ClientRectangle );
                }

                return;
            }

            if ( bounds.Width > 4 )
            {
                bounds.Inflate( -2, -1 );
            }

            this.DrawMenuItemImageBackgroundInternal( e.Graphics, e.ToolStrip, bounds, false );
        }

        private void DrawMenuItemImageBackgroundInternal( ToolStripItemRenderEventArgs e, Rectangle bounds, bool isMainMenu )
        {
            if ( isMainMenu )
            {
                return;
            }

            if ( e.Item.Selected )
            {
                this.DrawMenuItemImageBackgroundInternal( e.Graphics, e.ToolStrip, bounds, e.Item.Selected );
            }
        }

        /// <summary>
        /// The gutter x position is the strip's left margin plus left padding minus 5. Nothing is
        /// drawn unless that value is above 2. For example, Padding.Left 30 with Margin.Left 0
        /// gives 25. Lines end at bounds.Height - 1, measured from y 0 and not from bounds.Top.
        /// </summary>
        private void DrawMenuItemImageBackgroundInternal( Graphics g, ToolStrip toolStrip, Rectangle bounds, bool selected )
        {
            int subHeight = 1;
            int conOffset = toolStrip.Margin.Left + toolStrip.Padding.Left - 5;

            if ( conOffset > 2 )
            {
                // A selected item gets a single 2-pixel half-transparent Control-colored line one
                // pixel right of the offset. An unselected item gets the version-dependent single
                // or double line, the same choice as the separator drawing.
                if ( selected )
                {
                    using ( Pen pen = new Pen( Color.FromArgb( 128, SystemColors.Control ), 2f ) )
                    {
                        g.DrawLine( pen, new Point( bounds.Left + conOffset + 1, bounds.Top ), new Point( bounds.Left + conOffset + 1, bounds.Height - subHeight ) );
                    }
                }
                else
                {
                    Version sv = Environment.OSVersion.Version;
                    if ( sv.Major == 6 && sv.Minor >= 3 )
                    {
                        g.DrawLine( SystemPens.ScrollBar, new Point( bounds.Left + conOffset + 1, bounds.Top ), new Point( bounds.Left + conOffset + 1, bounds.Height - subHeight ) );
                    }
                    else
                    {
                        g.DrawLine( SystemPens.ControlLight, new Point( bounds.Left + conOffset, bounds.Top ), new Point( bounds.Left + conOffset, bounds.Height - subHeight ) );
                        g.DrawLine( SystemPens.ControlLightLight, new Point( bounds.Left + conOffset + 1, bounds.Top ), new Point( bounds.Left + conOffset + 1, bounds.Height - subHeight ) );
                    }
                }
            }
        }

        private static ToolBarState GetItemState( ToolStripItem item )
        {
            return GetToolBarState( item );
        }

        /// <summary>
        /// Later checks override earlier ones. Disabled is set first, but a checked ToolStripButton
        /// still becomes Checked (or HotChecked while selected), and a pressed item becomes
        /// Pressed. Hot needs the item to be enabled, selected, not pressed and not a checked
        /// button. Menu items are never ToolStripButtons, so they never reach the checked states.
        /// </summary>
        private static ToolBarState GetToolBarState( ToolStripItem item )
        {
            ToolBarState state = ToolBarState.Normal;
            if ( item != null )
            {
                if ( !item.Enabled )
                {
                    state = ToolBarState.Disabled;
                }

                if ( item is ToolStripButton && ( ( ToolStripButton ) item ).Checked )
                {
                    state = item.Selected ? ToolBarState.HotChecked : ToolBarState.Checked;
                }
                else if ( item.Pressed )
                {
                    state = ToolBarState.Pressed;
                }
                else if ( item.Enabled && item.Selected )
                {
                    // And not pressed, obviously.
                    state = ToolBarState.Hot;
                }
            }
            return state;
        }

        private static void FillBackground( Graphics g, Rectangle bounds, Color backColor )
        {
            // System colors use the SystemBrushes cache, which owns its brushes, so they are not
            // disposed here. Any other color gets a new SolidBrush, which is disposed after the
            // fill.
            if ( backColor.IsSystemColor )
            {
                g.FillRectangle( SystemBrushes.FromSystemColor( backColor ), bounds );
            }
            else
            {
                using ( Brush brush = new SolidBrush( backColor ) )
                {
                    g.FillRectangle( brush, bounds );
                }
            }
        }

        private static void RenderLabelInternal( ToolStripItemRenderEventArgs e )
        {
            ToolStripItem item = e.Item;
            Graphics g = e.Graphics;
            // Fills the item's content rectangle. A background image takes priority. Otherwise a
            // fill is made only when no themed renderer is available or the back color is not the
            // known Control color, so a default-colored label on a themed system is left unfilled.
            Rectangle bounds = item.ContentRectangle;
            if ( item.BackgroundImage != null )
            {
                ControlPaintImport.DrawBackgroundImage( g, item.BackgroundImage, item.BackColor, item.BackgroundImageLayout, bounds, bounds );
            }
            else if ( StyleRenderer == null || ( item.BackColor != Color.FromKnownColor( KnownColor.Control ) ) )
            {
                FillBackground( g, bounds, item.BackColor );
            }
        }

        #endregion
    }
}
