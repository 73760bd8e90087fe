/*
 * Extends the WinForms ListView with an Explorer-style look. The constructor turns on full-row
 * select, keeps the selection visible, turns on owner draw and hides the focus cue. Once the
 * window exists, the control applies the Explorer theme and a tiled, fully transparent background
 * bitmap. On Windows, the control handles the native custom-draw notification to call
 * OnPaintBackground and OnPaint at the pre-paint and post-paint stages, and OnDrawItem lets the
 * native control draw items while adding a themed focus frame. Elsewhere, DrawDefaultItem paints
 * each item itself before DrawItem handlers run, and OnMouseDown corrects Shift+click range
 * selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// A list view with the Explorer look. With <see cref="OwnerDrawMode"/> on, the DrawItem handlers paint
    /// over items whose background, selection and text are drawn by the control.
    /// </summary>
    [ToolboxBitmap(typeof(ListView))]
    public class ListViewAeroNew : ListView
    {
        /// <summary>
        /// Read only by AlternateRowEnabled; changing it invalidates the control.
        /// </summary>
        private bool _alternateRows;
        /// <summary>
        /// Chooses between the Explorer theme and a reset theme in ApplyListViewThemeStyles; true
        /// by default.
        /// </summary>
        private bool _autoUpgradeEnabled = true;
        /// <summary>
        /// Items by default, which is why the constructor can set OwnerDraw to true directly.
        /// </summary>
        private ListViewAeroOwnerDrawMode _ownerDrawMode = ListViewAeroOwnerDrawMode.Items;

        #region NativeMethods

        /// <summary>
        /// Win32 interop: theme, list-view style and background-image messages, plus the
        /// custom-draw structures that CustomDraw reads through a pointer.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Gives a window a theme by sub-app name; ApplyListViewThemeStyles passes "Explorer"
            /// or an empty name.
            /// </summary>
            [DllImport("uxtheme.dll", CharSet = CharSet.Auto)]
            public static extern int SetWindowTheme(IntPtr hWnd, string subAppName, string subIdList);

            /// <summary>
            /// Values returned in m.Result from a custom-draw notification to tell the control what
            /// to do next.
            /// </summary>
            [Flags]
            public enum CustomDrawReturnFlags
            {
                DoDefault = 0x00, //CDRF_DODEFAULT
                NewFont = 0x02, //CDRF_NEWFONT
                SkipDefault = 0x04, //CDRF_SKIPDEFAULT
                DoErase = 0x08, //CDRF_DOERASE
                NotifyPostPaint = 0x10, //CDRF_NOTIFYPOSTPAINT
                NotifyItemDraw = 0x20, //CDRF_NOTIFYITEMDRAW
                NotifySubItemDraw = 0x20, //CDRF_NOTIFYSUBITEMDRAW
                NotifyPostErase = 0x40, //CDRF_NOTIFYPOSTERASE
                SkipPostPaint = 0x100, //CDRF_SKIPPOSTPAINT
            }

            /// <summary>
            /// The dwDrawStage values of NMCUSTOMDRAW; item and sub-item stages combine the Item or
            /// SubItem bit with a base stage.
            /// </summary>
            [Flags]
            public enum CustomDrawDrawStages
            {
                PrePaint = 0x00000001,
                PostPaint = 0x00000002,
                PreErase = 0x00000003,
                PostErase = 0x00000004,
                Item = 0x00010000,
                ItemPrePaint = (Item | PrePaint),
                ItemPostPaint = (Item | PostPaint),
                ItemPreErase = (Item | PreErase),
                ItemPostErase = (Item | PostErase),
                SubItem = 0x00020000,
                SubItemPrePaint = (SubItem | ItemPrePaint),
                SubItemPostPaint = (SubItem | ItemPostPaint),
                SubItemPreErase = (SubItem | ItemPreErase),
                SubItemPostErase = (SubItem | ItemPostErase),
            }

            /// <summary>
            /// Header shared by all notifications; WmNotify reads only this part to check the code
            /// before treating LParam as the larger custom-draw structure.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public struct NMHDR
            {
                public IntPtr hwndFrom;
                public IntPtr idFrom;
                public int code;

                public NMHDR(IntPtr hwndFrom, IntPtr idFrom, int code)
                {
                    this.hwndFrom = hwndFrom;
                    this.idFrom = idFrom;
                    this.code = code;
                }
            }

            /// <summary>
            /// Field order follows the native layout, since CustomDraw reads it directly from the
            /// message pointer.
            /// </summary>
            public struct NMCUSTOMDRAW
            {
                public NMHDR nmcd;
                public CustomDrawDrawStages dwDrawStage;
                public IntPtr hdc;
                public RECT rc;
                public IntPtr dwItemSpec;
                public int uItemState;
                public IntPtr lItemlParam;

                public NMCUSTOMDRAW(NMHDR nmcd, CustomDrawDrawStages dwDrawStage, IntPtr hdc, RECT rc, IntPtr dwItemSpec, int uItemState, IntPtr lItemlParam)
                {
                    this.nmcd = nmcd;
                    this.dwDrawStage = dwDrawStage;
                    this.hdc = hdc;
                    this.rc = rc;
                    this.dwItemSpec = dwItemSpec;
                    this.uItemState = uItemState;
                    this.lItemlParam = lItemlParam;
                }
            }

            /// <summary>
            /// Edges are stored, not a size: right and bottom are exclusive bounds, as in
            /// Rectangle.Right and Bottom.
            /// </summary>
            public struct RECT
            {
                public int left;
                public int top;
                public int right;
                public int bottom;

                public RECT(int left, int top, int right, int bottom)
                {
                    this.left = left;
                    this.top = top;
                    this.right = right;
                    this.bottom = bottom;
                }

                public RECT(Rectangle r)
                {
                    this.left = r.Left;
                    this.top = r.Top;
                    this.right = r.Right;
                    this.bottom = r.Bottom;
                }

                /// <summary>
                /// For example, FromXYWH(10, 20, 30, 40) gives left 10, top 20, right 40 and bottom
                /// 60.
                /// </summary>
                public static RECT FromXYWH(int x, int y, int width, int height)
                {
                    return new RECT(x, y, x + width, y + height);
                }

                /// <summary>
                /// Width and height come from the edges, so the rectangle 10, 20, 40, 60 has size
                /// 30 by 40.
                /// </summary>
                public Size Size
                {
                    get
                    {
                        return new Size(this.right - this.left, this.bottom - this.top);
                    }
                }
            }

            /// <summary>
            /// List-view custom-draw data; it starts with NMCUSTOMDRAW so a pointer to it also
            /// reaches the common fields through nmcd.
            /// </summary>
            public struct NMLVCUSTOMDRAW
            {
                public NMCUSTOMDRAW nmcd;

                public int clrText;
                public int clrTextBk;

                public int iSubItem;

                public uint dwItemType;

                public int clrFace;
                public int iIconEffect;
                public int iIconPhase;
                public int iPartId;
                public int iStateId;

                public RECT rcText;
                public uint uAlign;
            }

            private const int LVM_FIRST = 0x1000;

            //ListView Extended Styles.
            private const int LVM_GETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 55;
            private const int LVM_SETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 54;

            /// <summary>
            /// The reply to the get message carries the style bits in the return value, truncated
            /// to 32 bits and reinterpreted as unsigned so the top flag survives.
            /// </summary>
            public static ListViewExtendedStyles ListView_GetExtendedListViewStyle(ListView listView)
            {
                return (ListViewExtendedStyles)(uint)SendMessage(listView.Handle, LVM_GETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, IntPtr.Zero).ToInt32();
            }

            public static ListViewExtendedStyles ListView_GetExtendedListViewStyle(IntPtr hWnd)
            {
                return (ListViewExtendedStyles)(uint)SendMessage(hWnd, LVM_GETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, IntPtr.Zero).ToInt32();
            }

            /// <summary>
            /// Without a mask, wParam is zero; the mask overloads pass it in wParam to select which
            /// style bits change.
            /// </summary>
            public static void ListView_SetExtendedListViewStyle(ListView listView, ListViewExtendedStyles exStyle)
            {
                SendMessage(listView.Handle, LVM_SETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, new IntPtr((int)(uint)exStyle));
            }

            public static void ListView_SetExtendedListViewStyle(IntPtr hWnd, ListViewExtendedStyles exStyle)
            {
                SendMessage(hWnd, LVM_SETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, new IntPtr((int)(uint)exStyle));
            }

            public static void ListView_SetExtendedListViewStyle(ListView listView, ListViewExtendedStyles exStyle, int mask)
            {
                SendMessage(listView.Handle, LVM_SETEXTENDEDLISTVIEWSTYLE, new IntPtr(mask), new IntPtr((int)(uint)exStyle));
            }

            public static void ListView_SetExtendedListViewStyle(IntPtr hWnd, ListViewExtendedStyles exStyle, int mask)
            {
                // The styles go in lParam as a 32-bit value; the uint-to-int cast keeps the high
                // bit for ColumnOverflow.
                SendMessage(hWnd, LVM_SETEXTENDEDLISTVIEWSTYLE, new IntPtr(mask), new IntPtr((int)(uint)exStyle));
            }

            [Flags]
            public enum ListViewExtendedStyles : uint
            {
                Gridlines = 0x00000001,
                SubitemImages = 0x00000002,
                Checkboxes = 0x00000004,
                TrackSelect = 0x00000008,
                HeaderDragDrop = 0x00000010,
                FullrowSelect = 0x00000020,
                OneClickActivate = 0x00000040,
                TwoClickActivate = 0x00000080,
                FlatSB = 0x00000100,
                Regional = 0x00000200,
                Infotip = 0x00000400,
                UnderlineHot = 0x00000800,
                UnderlineCold = 0x00001000,
                MultiworkAreas = 0x00002000,
                LabelTip = 0x00004000,
                BorderSelect = 0x00008000,
                DoubleBuffer = 0x00010000,
                HideLabels = 0x00020000,
                SingleRow = 0x00040000,
                SnapToGrid = 0x00080000,
                SimpleSelect = 0x00100000,
                JustifyColumns = 0x00200000,
                TransparentBkgnd = 0x00400000,
                TransparentShadowText = 0x00800000,
                AutoAutoArrange = 0x01000000,
                HeaderInAllViews = 0x02000000,
                AutocheckSelect = 0x08000000,
                AutosizeColumns = 0x10000000,
                ColumnSnapPoints = 0x40000000,
                ColumnOverflow = 0x80000000,
            }

            /// <summary>
            /// Sent by ListView_HideFocusCue to change the keyboard focus and accelerator cues of
            /// the window.
            /// </summary>
            private const int WM_CHANGEUISTATE = 0x127;

            /// <summary>
            /// Sets the background image from an LVBKIMAGE passed in lParam; used by
            /// SetBackgroundImage.
            /// </summary>
            public const int LVM_SETBKIMAGE = LVM_FIRST + 138;

            /// <summary>
            /// Bits placed in the high word of the WM_CHANGEUISTATE wParam.
            /// </summary>
            [Flags]
            private enum UIStateFlags : ushort
            {
                HideFocus = 0x1,
                HideAccelerator = 0x2,
                Active = 0x4
            }

            /// <summary>
            /// Action placed in the low word of the WM_CHANGEUISTATE wParam.
            /// </summary>
            private enum UIState : ushort
            {
                Set = 1,
                Clear = 2,
                Initialize = 3
            }

            /// <summary>
            /// A class rather than a struct, so the SendMessage overload that takes it marshals it
            /// by reference as a pointer to the native structure.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public class LVBKIMAGE
            {
                #region Fields

                // Flags describing the source and the style of the background image.
                public int ulFlags;

                // A handle to the bitmap.
                public IntPtr hBmp = IntPtr.Zero;

                // The path of an image file.
                public string pszImage;

                // The size, in characters, of the buffer pointed to by the pszImage member. This is needed only if the structure is used in combination with the LVM_GETBKIMAGE message. Otherwise, set this member to zero.
                public int cchImageMax;

                //The horizontal offset factor. This structure member is ignored if the style LVBKIF_STYLE_TILE is used.
                public int xOffset;

                // The vertical offset in pixels. This is valid only when the list-view control is in report view. In list and icon views, the vertical offset is specified in the view.
                public int yOffset;

                #endregion

                #region Constructor

                public LVBKIMAGE()
                {
                }

                #endregion
            }

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

            /// <summary>
            /// Overload for LVM_SETBKIMAGE; HandleRef keeps the control alive until the call
            /// returns.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, LVBKIMAGE lParam);

            public static void ListView_HideFocusCue(IntPtr hWnd)
            {
                // Packs the flag into the high word and the action into the low word: (1 << 16) |
                // 1 = 0x10001, which sets the hide-focus state.
                SendMessage(hWnd, WM_CHANGEUISTATE, ((int)UIStateFlags.HideFocus << 16) | (int)UIState.Set, 0);
            }
        }

        #endregion NativeMethods

        /// <summary>
        /// Reading Handle in HideFocusCue creates the window if it does not exist yet, so
        /// OnHandleCreated, and with it the theme and the background image, already run inside this
        /// constructor.
        /// </summary>
        public ListViewAeroNew()
        {
            FullRowSelect = true;
            HideSelection = false;
            OwnerDraw = true;

            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            HideFocusCue();
        }

        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AutoUpgradeEnabled
        {
            get
            {
                return _autoUpgradeEnabled;
            }

            set
            {
                // Only a real change does anything; before the handle exists, the new value is
                // applied later by OnHandleCreated.
                if(_autoUpgradeEnabled != value)
                {
                    _autoUpgradeEnabled = value;

                    if(IsHandleCreated)
                    {
                        Invalidate();
                        // Reapplies the theme to the live window right after the repaint request.
                        ApplyListViewThemeStyles();
                    }
                }
            }
        }

        /// <summary>
        /// Which parts are owner-drawn: with <see cref="ListViewAeroOwnerDrawMode.Disabled"/> the DrawItem event is not raised.
        /// </summary>
        [DefaultValue(ListViewAeroOwnerDrawMode.Items)]
        [Category("Behavior")]
        public ListViewAeroOwnerDrawMode OwnerDrawMode
        {
            get
            {
                return _ownerDrawMode;
            }
            set
            {
                _ownerDrawMode = value;
                // Every mode but Disabled turns owner draw on, so OnDrawItem and the other draw
                // overrides run.
                OwnerDraw = value != ListViewAeroOwnerDrawMode.Disabled;
            }
        }

        /// <summary>
        /// The index of the first selected item, or -1; setting it selects and focuses only that item (-1 clears the selection).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
        {
            get
            {
                // Returns the lowest selected index held first in SelectedIndices, or -1 when
                // nothing is selected.
                return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1;
            }
            set
            {
                // The whole selection is cleared first, so any negative value leaves nothing
                // selected; a value at or above Items.Count makes the Items indexer throw after
                // the clear.
                SelectedIndices.Clear();
                if(value >= 0)
                {
                    ListViewItem item = Items[value];
                    item.Selected = true;
                    item.Focused = true;
                }
            }
        }

        [DefaultValue(false)]
        [Category("Appearance")]
        public bool AlternateRowEnabled
        {
            get
            {
                return _alternateRows;
            }
            set
            {
                if(_alternateRows != value)
                {
                    _alternateRows = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Hidden only to give the designer a default that matches the constructor, which sets it
        /// to true.
        /// </summary>
        [DefaultValue(true)]
        public new bool FullRowSelect
        {
            get
            {
                return base.FullRowSelect;
            }

            set
            {
                base.FullRowSelect = value;
            }
        }

        /// <summary>
        /// Hidden only to give the designer a default that matches the constructor, which sets it
        /// to false.
        /// </summary>
        [DefaultValue(false)]
        public new bool HideSelection
        {
            get
            {
                return base.HideSelection;
            }

            set
            {
                base.HideSelection = value;
            }
        }

        [DefaultValue(false)]
        public new bool UseCompatibleStateImageBehavior
        {
            get
            {
                return base.UseCompatibleStateImageBehavior;
            }

            set
            {
                base.UseCompatibleStateImageBehavior = value;
            }
        }

        /// <summary>
        /// Theme and background image need a native window, so they are applied here and again
        /// whenever the handle is recreated.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ApplyListViewThemeStyles();
            SetEmptyBackgroundImage();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Mono raises this before it selects. On Shift+click in an icon view it selects a
            // rectangle of the grid, and fails in a virtual list; so off Windows its anchor is
            // cleared, it selects the clicked item alone, and the range from the anchor to the
            // clicked item is selected after it, as the native control does.
            FieldInfo anchorField = typeof(ListView).GetField("selection_start", BindingFlags.Instance | BindingFlags.NonPublic);
            // Runs only off Windows, when the field was found by reflection, with multi-select on,
            // outside Details view, on a left click with Shift held.
            if(!IsNativeCustomDraw && anchorField != null && MultiSelect && View != View.Details
                && e.Button == MouseButtons.Left && (ModifierKeys & Keys.Shift) != 0)
            {
                ListViewItem anchor = anchorField.GetValue(this) as ListViewItem;
                ListViewItem clicked = GetItemAt(e.X, e.Y);
                if(anchor != null && clicked != null)
                {
                    // Clearing the anchor makes the base handler treat the click as a plain single
                    // selection.
                    anchorField.SetValue(this, null);
                    int first = Math.Min(anchor.Index, clicked.Index), last = Math.Max(anchor.Index, clicked.Index);
                    // Queued with BeginInvoke so the range is added after base.OnMouseDown has
                    // selected the clicked item; for anchor 7 and clicked item 2, indices 2
                    // through 7 end up selected.
                    BeginInvoke((MethodInvoker)delegate
                    {
                        for(int i = first; i <= last; i++)
                        {
                            SelectedIndices.Add(i);
                        }
                        // Restoring the anchor lets the next Shift+click extend from the same
                        // item.
                        anchorField.SetValue(this, anchor);
                    });
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        /// <summary>
        /// True only on Windows NT with a major version above 5; for example, 6.1 gives true and
        /// 5.1 gives false.
        /// </summary>
        private static bool IsModernOS
        {
            get
            {
                OperatingSystem osInfo = Environment.OSVersion;

                if(osInfo != null && osInfo.Platform == PlatformID.Win32NT && osInfo.Version.Major > 5)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Draws nothing, so no background is filled over the native drawing; CustomDraw still
        /// calls it at the pre-paint stage, where an override in a subclass can draw.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// CustomDraw also calls this at the post-paint stage, so Paint handlers draw on top of the
        /// items the native control has drawn.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// True where the native control draws the items through Win32 custom draw (Windows); elsewhere
        /// (Mono) this control draws the default parts itself before DrawItem.
        /// </summary>
        private static bool IsNativeCustomDraw
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>
        /// Draws what the native control draws for an item: background, selection and the texts.
        /// </summary>
        private void DrawDefaultItem(DrawListViewItemEventArgs e)
        {
            // A selection counts only while focused, or while unfocused when HideSelection is off.
            bool selected = e.Item.Selected && (Focused || !HideSelection);
            // Focused selection uses Highlight with HighlightText; unfocused selection uses the
            // Control color with the item's own fore color.
            Color backColor = selected ? (Focused ? SystemColors.Highlight : SystemColors.Control) : e.Item.BackColor;
            Color foreColor = selected && Focused ? SystemColors.HighlightText : e.Item.ForeColor;
            using(SolidBrush brush = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }

            if(View != View.Details)
            {
                // Outside Details view only the item's text is drawn, centered and word-wrapped
                // inside its label bounds.
                TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, e.Item.GetBounds(ItemBoundsPortion.Label), foreColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.Top | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
                return;
            }

            // Details: one text a column; the first one starts after the item's image, as natively.
            for(int i = 0; i < Columns.Count && i < e.Item.SubItems.Count; i++)
            {
                Rectangle bounds = e.Item.SubItems[i].Bounds;
                if(i == 0)
                {
                    Rectangle label = e.Item.GetBounds(ItemBoundsPortion.Label);
                    // The first column runs from the label's left edge to the column's right edge;
                    // Math.Max keeps the rectangle from inverting, so with a label at 20 and a
                    // column from 0 to 16, the right edge becomes 20 and the width 0.
                    bounds = Rectangle.FromLTRB(label.Left, bounds.Top, Math.Max(label.Left, bounds.Left + Columns[0].Width), bounds.Bottom);
                }
                TextRenderer.DrawText(e.Graphics, e.Item.SubItems[i].Text, e.Item.Font, bounds, foreColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            if(!IsNativeCustomDraw)
            {
                // No native drawing follows: draw the defaults first, then let DrawItem paint over them.
                DrawDefaultItem(e);
                e.DrawDefault = false;
                base.OnDrawItem(e);
                e.DrawDefault = false;
                return;
            }

            // Set before the handlers run, so a handler that sets it to false takes over the item
            // and skips the focus frame below.
            e.DrawDefault = true;
            base.OnDrawItem(e);

            if(!e.DrawDefault)
            {
                return;
            }

            // The frame is drawn only for the focused item.
            if((e.State & ListViewItemStates.Focused) == ListViewItemStates.Focused)
            {
                Rectangle bounds = e.Bounds;
                bool isSelected = e.Item.Selected;
                bool isHot = (e.State & ListViewItemStates.Hot) == ListViewItemStates.Hot;

                // For an item that is neither selected nor hot, the inside of the bounds is cut
                // out of the clip so the themed background below paints only a thin border. On
                // version 6.0 or 6.1, two inset rectangles are excluded: for bounds 0,0,100,20,
                // the excluded rectangles are 2,1,96,18 and 1,2,98,16.
                if(!isSelected && !isHot)
                {
                    Version windowsVersion = Environment.OSVersion.Version;
                    if(windowsVersion.Major == 6)
                    {
                        if(windowsVersion.Minor < 2)
                        {
                            bounds.Inflate(-2, -1);

                            e.Graphics.ExcludeClip(bounds);

                            bounds.Inflate(1, -1);
                            e.Graphics.ExcludeClip(bounds);

                            bounds.Inflate(1, 2);
                        }
                        else
                        {
                            // On version 6.2 or a later 6.x, one rectangle inset by a pixel on
                            // each side is excluded.
                            bounds.Inflate(-1, -1);
                            e.Graphics.ExcludeClip(bounds);
                        }
                    }
                }

                // Checked first because the renderer constructor throws for an element the current
                // theme does not define.
                if(VisualStyleRenderer.IsSupported && VisualStyleRenderer.IsElementDefined(VisualStyleElement.CreateElement("Explorer::ListView", 1, 3)))
                {
                    VisualStyleRenderer renderer = new VisualStyleRenderer("Explorer::ListView", 1, 3);
                    renderer.DrawBackground(e.Graphics, e.Bounds);

                    // The same part is drawn again with state 2 over the state 3 background, both
                    // limited by the clip set above.
                    renderer.SetParameters("Explorer::ListView", 1, 2);
                    renderer.DrawBackground(e.Graphics, e.Bounds);
                }
            }
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            // Without native drawing, OnDrawItem has already drawn the texts of all columns.
            e.DrawDefault = IsNativeCustomDraw;
            base.OnDrawSubItem(e);
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            // Headers are left to the native control unless a DrawColumnHeader handler sets this
            // to false.
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void WndProc(ref Message m)
        {
            // Base processing runs first, so m.Result already holds the base class's custom-draw
            // answer when WmNotify reads and extends it.
            if(m.Msg == 8270)
            {
                base.WndProc(ref m);
                WmNotify(ref m);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        private void WmNotify(ref Message m)
        {
            // GetLParam copies only the header out of the notification data in order to read its
            // code.
            NativeMethods.NMHDR header = (NativeMethods.NMHDR)m.GetLParam(typeof(NativeMethods.NMHDR));
            switch(header.code)
            {
                // Any other notification code is left as base.WndProc handled it.
                case -12: //NM_CUSTOMDRAW
                    CustomDraw(ref m);
                    break;

                default:
                    break;
            }
        }

        private unsafe void CustomDraw(ref Message m)
        {
            // Reads the notification in place through the pointer instead of copying it, because
            // at these stages only the stage and device context are needed.
            NativeMethods.NMLVCUSTOMDRAW* nmcustomdraw = (NativeMethods.NMLVCUSTOMDRAW*)(void*)m.LParam;
            NativeMethods.CustomDrawDrawStages stage = nmcustomdraw->nmcd.dwDrawStage;

            switch(stage)
            {
                case NativeMethods.CustomDrawDrawStages.PrePaint:
                    //Background paint
                    Graphics g = Graphics.FromHdcInternal(nmcustomdraw->nmcd.hdc);
                    try
                    {
                        // The Graphics wraps the control's own device context for this stage and
                        // is disposed right after the call.
                        this.OnPaintBackground(new PaintEventArgs(g, this.ClientRectangle));
                    }
                    finally
                    {
                        g.Dispose();
                    }

                    // ORs the flag into the base class's result instead of replacing it, so the
                    // base's own requests are kept and the control also sends the post-paint
                    // stage.
                    m.Result = (IntPtr)(m.Result.ToInt32() | (int)NativeMethods.CustomDrawReturnFlags.NotifyPostPaint);

                    break;

                case NativeMethods.CustomDrawDrawStages.PostPaint:
                    g = Graphics.FromHdcInternal(nmcustomdraw->nmcd.hdc);
                    try
                    {
                        this.OnPaint(new PaintEventArgs(g, this.ClientRectangle));
                    }
                    finally
                    {
                        g.Dispose();
                    }

                    // Replaces the result after OnPaint has drawn on the same device context.
                    m.Result = (IntPtr)(int)NativeMethods.CustomDrawReturnFlags.SkipPostPaint;

                    break;

                default:
                    break;
            }
        }

        private void HideFocusCue()
        {
            // Reading Handle creates the window if needed, which is why this works when called
            // from the constructor.
            NativeMethods.ListView_HideFocusCue(Handle);
        }

        private void ApplyListViewThemeStyles()
        {
            IntPtr handle = Handle;

#pragma warning disable S112
            // On older or non-NT systems the theme is left unchanged.
            if(IsModernOS)
#pragma warning restore S112
            {
                if(_autoUpgradeEnabled)
                {
                    NativeMethods.SetWindowTheme(handle, "Explorer", null);
                }
                else
                {
                    // Turning the option off resets the window theme by passing an empty name
                    // instead of "Explorer".
                    NativeMethods.SetWindowTheme(handle, "", null);
                }
            }
        }

        private void SetEmptyBackgroundImage()
        {
            // With no background image and an opaque back color, builds a 48 by 48 bitmap filled
            // with BackColor and then makes that color transparent, so every pixel is transparent.
            // Any other case sends the no-image setting.
            if(BackgroundImage == null && BackColor != Color.Transparent)
            {
                Bitmap bitmap = new Bitmap(48, 48);
                using(Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(BackColor);
                }

                bitmap.MakeTransparent(BackColor);
                SetBackgroundImage(bitmap);
            }
            else
            {
                SetBackgroundImage(null);
            }
        }

        private void SetBackgroundImage(Bitmap bitmap)
        {
            // Makes sure OLE is initialized on the current thread before the background image is
            // sent.
            Application.OleRequired();

            NativeMethods.LVBKIMAGE lvbkImage = new NativeMethods.LVBKIMAGE();
            lvbkImage.xOffset = 0;
            lvbkImage.yOffset = 0;

            if(bitmap != null)
            {
                // The bitmap is converted to a GDI handle, with Color.Transparent as its
                // background color; the two flags set here combine to 0x11.
                lvbkImage.hBmp = bitmap.GetHbitmap(Color.Transparent);
                lvbkImage.ulFlags = 0x1; // LVBKIF_SOURCE_HBITMAP
                lvbkImage.ulFlags |= 0x10; // LVBKIF_STYLE_TILE
            }
            else
            {
                lvbkImage.ulFlags = 0x0; // LVBKIF_SOURCE_NONE
            }

            // The LVBKIMAGE is marshaled to the native control for the call; Invalidate then
            // repaints with the new background.
            NativeMethods.SendMessage(new HandleRef(this, Handle), NativeMethods.LVM_SETBKIMAGE, 0, lvbkImage);
            Invalidate();
        }
    }
}
