/*
 * Shows a WinForms ContextMenu through the Win32 TrackPopupMenuEx call, so the caller learns which
 * item was picked and when the menu closed. Both public Show overloads build a set of flags:
 * right-button tracking, vertical priority and alignment bits. They hand these to ShowCore, which
 * checks the control, records it as the menu's source, raises Popup and runs the blocking menu
 * loop. ShowCore then maps the returned command ID back to a MenuItem by searching recursively
 * through a nonpublic MenuID property. TPM_RETURNCMD is added only while an ItemClicked handler is
 * attached, and that changes what the native return value means.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    public class ContextMenuEx : ContextMenu
    {
        #region PInvoke
        /// <summary>
        /// Win32 declarations for TrackPopupMenuEx; the enum values are the user32 TPM_* bits, and
        /// those equal to zero name the default choice of each pair (left, top, left button,
        /// horizontal).
        /// </summary>
        private static class NativeMethods
        {
            [StructLayout(LayoutKind.Sequential)]
            public class TPMPARAMS
            {
                /// <summary>
                /// ShowCore passes null instead of an instance of this class, so no exclusion
                /// rectangle is used.
                /// </summary>
                public int cbSize = Marshal.SizeOf(typeof(TPMPARAMS));
                public int rcExclude_left;
                public int rcExclude_top;
                public int rcExclude_right;
                public int rcExclude_bottom;
            }
            
            [DllImport("user32.dll", EntryPoint = "TrackPopupMenuEx", ExactSpelling = true, CharSet = CharSet.Auto)]
            [SuppressMessage("Microsoft.Interoperability", "CA1414:MarkBooleansAsMarshalAs", Justification = "Following the original definition.")]
            public static extern bool TrackPopupMenuEx(HandleRef hmenu, int fuFlags, int x, int y, HandleRef hwnd, TPMPARAMS tpm);
            /// <summary>
            /// Same entry point declared to return int, because with TPM_RETURNCMD the result is a
            /// menu item ID rather than a success flag; ShowCore calls this form.
            /// </summary>
            [DllImport("user32.dll", EntryPoint = "TrackPopupMenuEx", ExactSpelling = true, CharSet = CharSet.Auto)]
            public static extern int TrackPopupMenuEx_RetVal(HandleRef hmenu, int fuFlags, int x, int y, HandleRef hwnd, TPMPARAMS tpm);
            [Flags]
            public enum TrackPopupMenuFlags
            {
                TPM_CENTERALIGN = 4,
                TPM_LEFTALIGN = 0x0000,
                TPM_RIGHTALIGN = 8,
                TPM_BOTTOMALIGN = 32,
                TPM_TOPALIGN = 0x0000,
                TPM_VCENTERALIGN = 16,
                TPM_NONOTIFY = 128,
                TPM_RETURNCMD = 256,
                TPM_LEFTBUTTON = 0x0000,
                TPM_RIGHTBUTTON = 2,
                TPM_HORNEGANIMATION = 2048,
                TPM_HORPOSANIMATION = 1024,
                TPM_NOANIMATION = 16384,
                TPM_VERNEGANIMATION = 8192,
                TPM_VERPOSANIMATION = 4096,
                TPM_HORIZONTAL = 0x0000,     /* Horz alignment matters more */
                TPM_VERTICAL = 64,     /* Vert alignment matters more */
            }
        }

        #endregion

        public ContextMenuEx()
            : base()
        { }
        public ContextMenuEx(MenuItem[] menuItems)
            : base(menuItems)
        { }

        /// <summary>
        /// Attaching a handler changes how Show works: TPM_RETURNCMD is then requested, and the
        /// choice comes back as the call's return value instead of being sent to the window as a
        /// command message.
        /// </summary>
        public event ContextMenuExEventHandler ItemClicked;
        /// <summary>
        /// Raised only after ShowCore gets a nonzero result; a menu dismissed while TPM_RETURNCMD
        /// is set returns zero and does not raise it.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// The delegate is copied to a local so the null test and the call see the same value.
        /// </summary>
        protected void OnItemClicked(ContextMenuExItemClickedEventArgs e)
        {
            var eh = ItemClicked;
            eh?.Invoke(this, e);
        }

        protected void OnClosed(EventArgs e)
        {
            var eh = Closed;
            eh?.Invoke(this, e);
        }

        /// <summary>
        /// Right alignment puts the menu's left edge at pos.
        /// </summary>
        public bool Show(Control control, Point pos)
        {
            return this.Show(control, pos, LeftRightAlignment.Right);
        }

        /// <summary>
        /// Left adds TPM_RIGHTALIGN so the menu's right edge sits on pos and it opens leftward.
        /// Example: Left with a handler attached gives 2 | 64 | 8 | 256 = 330.
        /// </summary>
        public bool Show(Control control, Point pos, LeftRightAlignment alignment)
        {
            var flags = NativeMethods.TrackPopupMenuFlags.TPM_RIGHTBUTTON
                        | NativeMethods.TrackPopupMenuFlags.TPM_VERTICAL;

            if (alignment == LeftRightAlignment.Left)
            {
                flags |= NativeMethods.TrackPopupMenuFlags.TPM_RIGHTALIGN;
            }

            if (this.ItemClicked != null)
            {
                flags |= NativeMethods.TrackPopupMenuFlags.TPM_RETURNCMD;
            }

            return this.ShowCore(control, pos, flags);
        }

        /// <summary>
        /// DirectionToFlags supplies the alignment bits; AboveLeft gives 2 | 64 | 32 | 8 = 106
        /// before TPM_RETURNCMD is considered.
        /// </summary>
        public bool Show(Control control, Point pos, ToolStripDropDownDirection alignment)
        {
            var flags = NativeMethods.TrackPopupMenuFlags.TPM_RIGHTBUTTON
                        | NativeMethods.TrackPopupMenuFlags.TPM_VERTICAL;

            flags |= DirectionToFlags(alignment);

            if (this.ItemClicked != null)
            {
                flags |= NativeMethods.TrackPopupMenuFlags.TPM_RETURNCMD;
            }

            return this.ShowCore(control, pos, flags);
        }

        /// <summary>
        /// Returns true for a chosen item when TPM_RETURNCMD is set, the native success flag
        /// otherwise, and true on non-Windows platforms.
        /// </summary>
        private bool ShowCore(Control control, Point pos, NativeMethods.TrackPopupMenuFlags flags)
        {
            if (control == null)
                throw new ArgumentNullException(nameof(control));

            // A hidden control or one without a handle cannot own the popup; the message is the
            // framework's ContextMenuInvalidParent resource, read through ReflectionHelper.
            if (!control.IsHandleCreated || !control.Visible)
                throw new ArgumentException(ReflectionHelper.CallMethod<string>(ReflectionHelper.GetClass("SR", typeof(Control).Assembly, "System.Windows.Forms"), "GetString", null, new object[] { "ContextMenuInvalidParent" }), nameof(control));


            // Off Windows (Mono) the menu is no Win32 menu: the framework shows it, and the items
            // raise their own Click events.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                base.Show(control, pos, (flags & NativeMethods.TrackPopupMenuFlags.TPM_RIGHTALIGN) != 0 ? LeftRightAlignment.Left : LeftRightAlignment.Right);
                return true;
            }

            // Taken before the source is recorded; when control already holds this menu as its
            // ContextMenu, Collapse is not raised below.
            bool samecontrol = (control != null && control.ContextMenu == this);
            // Stores control in the base menu's sourceControl field before Popup fires, so Popup
            // handlers can read it.
            ReflectionHelper.SetFieldValue("sourceControl", this, control);

            OnPopup(EventArgs.Empty);
            // pos arrives in the control's client coordinates, but TrackPopupMenuEx takes screen
            // coordinates.
            pos = control.PointToScreen(pos);
            int menuID = NativeMethods.TrackPopupMenuEx_RetVal(
                    new HandleRef(this, this.Handle), (int)flags,
                    pos.X, pos.Y, new HandleRef(control, control.Handle), null
                );

            bool ret = menuID != 0;

            // Zero means the menu was dismissed (with TPM_RETURNCMD) or the call failed; then
            // neither ItemClicked, Collapse nor Closed is raised.
            if (menuID != 0)
            {
                if (this.ItemClicked != null)
                {
                    // item is null when no MenuItem carries this ID or MenuID cannot be read; the
                    // event still fires, and Index then reads -1.
                    MenuItem item = FindMenuItemByID(menuID);
                    this.OnItemClicked(new ContextMenuExItemClickedEventArgs(item));
                }
                if (!samecontrol)
                    OnCollapse(EventArgs.Empty);

                OnClosed(EventArgs.Empty);
            }

            return ret;
        }

        /// <summary>
        /// Left and top alignment are the zero values, so the result starts from them and later
        /// tests only OR in the right, bottom, vertical-center and center bits. Traces: BelowRight
        /// stays 0 (menu below and right of pos), AboveLeft gives 32 | 8 = 40, Left gives 8 | 16 =
        /// 24, Right gives 16, and Default gives 16 | 4 = 20, centered on pos both ways.
        /// </summary>
        private NativeMethods.TrackPopupMenuFlags DirectionToFlags(ToolStripDropDownDirection alignment)
        {
            var flags = NativeMethods.TrackPopupMenuFlags.TPM_LEFTALIGN;

            if (alignment == ToolStripDropDownDirection.AboveLeft || alignment == ToolStripDropDownDirection.AboveRight)
            {
                flags |= NativeMethods.TrackPopupMenuFlags.TPM_BOTTOMALIGN;
            }

            if (alignment == ToolStripDropDownDirection.BelowLeft || alignment == ToolStripDropDownDirection.BelowRight)
            {
                flags |= NativeMethods.TrackPopupMenuFlags.TPM_LEFTALIGN;
            }

            if (alignment == ToolStripDropDownDirection.AboveLeft
                || alignment == ToolStripDropDownDirection.BelowLeft
                || alignment == ToolStripDropDownDirection.Left)
            {
                flags |= NativeMethods.TrackPopupMenuFlags.TPM_RIGHTALIGN;
            }
            if (alignment == ToolStripDropDownDirection.BelowLeft || alignment == ToolStripDropDownDirection.BelowRight || alignment == ToolStripDropDownDirection.Right)
            {
                flags |= NativeMethods.TrackPopupMenuFlags.TPM_LEFTALIGN;
            }

            // Center vertical alignment.
            if (alignment == ToolStripDropDownDirection.Left || alignment == ToolStripDropDownDirection.Right || alignment == ToolStripDropDownDirection.Default)
            {
                flags |= NativeMethods.TrackPopupMenuFlags.TPM_VCENTERALIGN;
            }

            if (alignment == ToolStripDropDownDirection.Default)
            {
                flags |= NativeMethods.TrackPopupMenuFlags.TPM_CENTERALIGN;
            }

            return flags;
        }

        /// <summary>
        /// Reads the nonpublic MenuID property of MenuItem by reflection; if the property is not
        /// found, the lookup gives null instead of throwing.
        /// </summary>
        private MenuItem FindMenuItemByID(int menuID)
        {
            var prop = typeof(MenuItem).GetProperty("MenuID", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);

            if (prop == null)
            {
                return null;
            }

            return FindMenuItemByID(this, menuID, prop);
        }

        /// <summary>
        /// Depth-first: each item's ID is compared before its submenu is searched, and the first
        /// match ends the walk. For items A and B, where B has child B1, a search for B1's ID
        /// checks A, then B, then recurses into B and returns B1.
        /// </summary>
        private static MenuItem FindMenuItemByID(Menu menu, int menuID, PropertyInfo prop)
        {
            if (menu.IsParent)
            {
                MenuItem item = null;
                foreach (MenuItem it in menu.MenuItems)
                {
                    if ((int)prop.GetValue(it, null) == menuID)
                    {
                        item = it;
                        break;
                    }

                    if (it.IsParent)
                    {
                        item = FindMenuItemByID(it, menuID, prop);

                        if (item != null)
                        {
                            break;
                        }
                    }
                }

                return item;
            }

            return null;
        }
    }

    #region EventArgs

    public class ContextMenuExItemClickedEventArgs
    {
        public ContextMenuExItemClickedEventArgs(MenuItem menuitem)
        {
            MenuItem = menuitem;
        }

        public MenuItem MenuItem { get; }

        public int Index => MenuItem?.Index ?? -1;
    }

    #endregion
}
