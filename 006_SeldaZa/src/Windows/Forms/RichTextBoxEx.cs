/*
 * Extends RichTextBox so that, when visual styles cover the non-client area and the border is
 * Fixed3D or FixedSingle, the classic client edge is dropped and a themed text-box border is
 * painted instead. WM_NCCALCSIZE shrinks the client area to the themed content rectangle and
 * stores the resulting border widths in borderRect. WM_NCPAINT then uses those widths to clip away
 * the client area and draw the themed background only in the border ring. After the first
 * assignment, the Text and SelectedText setters switch painting off around the change and then
 * force a full redraw that includes the frame. WM_THEMECHANGED calls UpdateStyles, so CreateParams
 * is evaluated again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using SeldaZa;
using SeldaZa.Drawing;

namespace SeldaZa.Windows.Forms
{
    public class RichTextBoxEx : RichTextBox
    {
        /// <summary>
        /// Flag values for the user32 RedrawWindow call; the setters combine ERASE, FRAME,
        /// INVALIDATE and ALLCHILDREN.
        /// </summary>
        public enum RedrawWindowFlags
        {
            RDW_INVALIDATE = 0x0001,
            RDW_INTERNALPAINT = 0x0002,
            RDW_ERASE = 0x0004,
            RDW_VALIDATE = 0x0008,
            RDW_NOINTERNALPAINT = 0x0010,
            RDW_NOERASE = 0x0020,
            RDW_NOCHILDREN = 0x0040,
            RDW_ALLCHILDREN = 0x0080,
            RDW_UPDATENOW = 0x0100,
            RDW_ERASENOW = 0x0200,
            RDW_FRAME = 0x0400,
            RDW_NOFRAME = 0x0800
        }

        /// <summary>
        /// WM_SETREDRAW with wParam 0 suspends painting and with 1 resumes it.
        /// </summary>
        private const int WM_SETREDRAW = 0xB;
        private const int WVR_HREDRAW = 0x0100;
        private const int WVR_VREDRAW = 0x0200;
        /// <summary>
        /// 0x0300, returned from WM_NCCALCSIZE to ask for the whole window to be redrawn when its
        /// size changes.
        /// </summary>
        private const int WVR_REDRAW = (WVR_HREDRAW | WVR_VREDRAW);
        private const int WS_EX_CLIENTEDGE = 0x00000200;
        private const int WM_NCCALCSIZE = 0x0083;
        private const int WM_NCPAINT = 0x0085;
        private const int WM_THEMECHANGED = 0x031A;
        /// <summary>
        /// Set once in the constructor; StateElements and Renderer exist only when it is true.
        /// </summary>
        private bool isVSEnabled;
        private bool _isTextSet;
        /// <summary>
        /// Holds border thicknesses on each side rather than coordinates; it is written by
        /// WmNccalcsize and read by WmNcpaint.
        /// </summary>
        private NativeMethods.RECT borderRect;
        private Dictionary<string, VisualStyleElement> StateElements;
        private VisualStyleRenderer Renderer;

        public override string Text
        {
            get { return base.Text; }
            set
            {
                // The first assignment goes straight through without reading Handle; later
                // assignments to a visible control are bracketed by redraw suspension.
                if (_isTextSet)
                {
                    if (Visible) SendMessage(Handle, WM_SETREDRAW, 0, 0);
                    base.Text = value;
                    if (Visible)
                    {
                        SendMessage(Handle, WM_SETREDRAW, 1, 0);
                        // RDW_FRAME also repaints the non-client area, so the themed border is
                        // redrawn together with the new text.
                        RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, RichTextBoxEx.RedrawWindowFlags.RDW_ERASE | RichTextBoxEx.RedrawWindowFlags.RDW_FRAME | RichTextBoxEx.RedrawWindowFlags.RDW_INVALIDATE | RichTextBoxEx.RedrawWindowFlags.RDW_ALLCHILDREN);
                    }
                }
                else
                {
                    base.Text = value;
                }

                if (!_isTextSet) _isTextSet = true;
            }
        }

        public override string SelectedText
        {
            get { return base.SelectedText; }
            set
            {
                // Shares _isTextSet with Text, so the first set of either property enables
                // suspension for both.
                if (_isTextSet)
                {
                    if (Visible) SendMessage(Handle, WM_SETREDRAW, 0, 0);
                    base.SelectedText = value;
                    if (Visible)
                    {
                        SendMessage(Handle, WM_SETREDRAW, 1, 0);
                        RedrawWindow(Handle, IntPtr.Zero, IntPtr.Zero, RichTextBoxEx.RedrawWindowFlags.RDW_ERASE | RichTextBoxEx.RedrawWindowFlags.RDW_FRAME | RichTextBoxEx.RedrawWindowFlags.RDW_INVALIDATE | RichTextBoxEx.RedrawWindowFlags.RDW_ALLCHILDREN);
                    }
                }
                else
                {
                    base.SelectedText = value;
                }

                if (!_isTextSet) _isTextSet = true;
            }
        }

        public RichTextBoxEx()
        {
            // Both conditions are required; otherwise the themed members stay null, and
            // RenderWithVisualStyles guards every use of them.
            if (Application.RenderWithVisualStyles && (Application.VisualStyleState & VisualStyleState.NonClientAreaEnabled) == VisualStyleState.NonClientAreaEnabled)
            {
                isVSEnabled = true;
                StateElements = new Dictionary<string, VisualStyleElement>()
                {
                    { "Normal", VisualStyleElement.TextBox.TextEdit.Normal },
                    { "Disabled", VisualStyleElement.TextBox.TextEdit.Disabled },
                    { "ReadOnly", VisualStyleElement.TextBox.TextEdit.ReadOnly },
                    { "Hot", VisualStyleElement.TextBox.TextEdit.Hot }
                };

                Renderer = new VisualStyleRenderer(VisualStyleElement.TextBox.TextEdit.Normal);
            }
            else
            {
                isVSEnabled = false;
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool RedrawWindow(IntPtr hWnd, IntPtr lpRectUpdate, IntPtr hrgnUpdate, RichTextBoxEx.RedrawWindowFlags flags);

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_NCPAINT:
                    WmNcpaint(ref m); break;
                case WM_NCCALCSIZE:
                    WmNccalcsize(ref m); break;
                case WM_THEMECHANGED:
                    UpdateStyles(); break;
                default:
                    base.WndProc(ref m); break;
            }
        }

        private void WmNccalcsize(ref Message m)
        {
            // The base computes the default layout first; it is overwritten only when a themed
            // border applies.
            base.WndProc(ref m);

            if (!RenderWithVisualStyles()) return;

            var res = default(NCCALCSIZE_PARAMS);
            NativeMethods.RECT clip;

            // With wParam zero, lParam points to a single RECT; otherwise it points to
            // NCCALCSIZE_PARAMS, whose first rectangle holds the proposed window rectangle on
            // entry and the client rectangle on return.
            if (m.WParam == IntPtr.Zero)
            {
                clip = (NativeMethods.RECT)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.RECT));
            }
            else
            {
                res = (NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(NCCALCSIZE_PARAMS));
                clip = res.rgrc0;
            }

            NativeMethods.RECT clientRect;
            using (var graphics = GraphicsUtils.FromHwnd(Handle, true))
            {
                // The checks run in the order Disabled, Hot (mouse over the client area),
                // ReadOnly, Normal, so a disabled read-only box uses Disabled.
                if (!Enabled)
                    Renderer.SetParameters(StateElements["Disabled"]);
                else if (ClientRectangle.Contains(PointToClient(MousePosition)))
                    Renderer.SetParameters(StateElements["Hot"]);
                else if (ReadOnly)
                    Renderer.SetParameters(StateElements["ReadOnly"]);
                else Renderer.SetParameters(StateElements["Normal"]);

                // Example: clip (0,0,100,24) with content (2,2,98,22) becomes (3,3,97,21) after
                // inflating, which gives borderRect widths of 3 on every side.
                var rect = Renderer.GetBackgroundContentRectangle(graphics, (Rectangle)clip);
                rect.Inflate(-1, -1);
                clientRect = (NativeMethods.RECT)rect;
                borderRect = new NativeMethods.RECT(clientRect.Left - clip.Left, clientRect.Top - clip.Top, clip.Right - clientRect.Right, clip.Bottom - clientRect.Bottom);
            }

            // The result is written back in the same layout that was read.
            if (m.WParam == IntPtr.Zero)
            {
                Marshal.StructureToPtr(clientRect, m.LParam, false);
            }
            else
            {
                res.rgrc0 = clientRect;
                Marshal.StructureToPtr(res, m.LParam, false);
            }

            m.Result = new IntPtr(WVR_REDRAW);
        }

        private void WmNcpaint(ref Message m)
        {
            // The base paints first, and the themed border is then drawn over it.
            base.WndProc(ref m);

            if (!RenderWithVisualStyles()) return;

            using (var graphics = GraphicsUtils.FromHwnd(Handle, true))
            {
                if (!Enabled)
                    Renderer.SetParameters(StateElements["Disabled"]);
                else if (ClientRectangle.Contains(PointToClient(MousePosition)))
                    Renderer.SetParameters(StateElements["Hot"]);
                else if (ReadOnly)
                    Renderer.SetParameters(StateElements["ReadOnly"]);
                else Renderer.SetParameters(StateElements["Normal"]);

                // Window-relative bounds; removing the client area leaves only the border ring,
                // e.g. 100x24 with widths of 3 excludes (3,3)-(97,21).
                var bounds = new Rectangle(Point.Empty, UnsafeNativeMethods.FormUtility.GetWindowRect(this).Size);
                var rect = Rectangle.FromLTRB(bounds.Left + borderRect.Left, bounds.Top + borderRect.Top, bounds.Right - borderRect.Right, bounds.Bottom - borderRect.Bottom);
                graphics.ExcludeClip(rect);
                // Partially transparent theme parts need the parent background underneath, or
                // their corners would keep stale pixels.
                if (Renderer.IsBackgroundPartiallyTransparent())
                    Renderer.DrawParentBackground(graphics, bounds, this);
                Renderer.DrawBackground(graphics, bounds);
            }

            m.Result = IntPtr.Zero;
        }

        private bool RenderWithVisualStyles()
        {
            // Themed borders apply only to the Fixed3D and FixedSingle styles; BorderStyle.None
            // keeps the default behavior.
            return (BorderStyle == BorderStyle.Fixed3D || BorderStyle == BorderStyle.FixedSingle) && isVSEnabled;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                var p = base.CreateParams;
                // The client edge is removed so that the classic edge does not take non-client
                // space next to the themed border; the bit is known to be set, so XOR clears it.
                if (RenderWithVisualStyles() && (p.ExStyle & WS_EX_CLIENTEDGE) == WS_EX_CLIENTEDGE)
                {
                    p.ExStyle ^= WS_EX_CLIENTEDGE;
                }
                return p;
            }
        }

        /// <summary>
        /// Mirrors the Win32 NCCALCSIZE_PARAMS layout: three rectangles and a window-position
        /// pointer; only rgrc0 is read and written here.
        /// </summary>
        private struct NCCALCSIZE_PARAMS
        {
            public NativeMethods.RECT rgrc0;
            public NativeMethods.RECT rgrc1;
            public NativeMethods.RECT rgrc2;
            public IntPtr lppos;
        }
    }
}
