/*
 * Wraps user32 calls for WinForms controls: raw SendMessage, FindWindowEx and GetWindowLong
 * imports, plus Control-based overloads that wrap the window handle in a HandleRef so the control
 * stays reachable until the native call returns. FormUtility turns native client and window
 * rectangles into Rectangle values. MessageBoxes toggles a form's system-menu Close command and
 * plays message beeps, and TextBoxMargins reads and writes edit-control margins through
 * EM_GETMARGINS and EM_SETMARGINS. Reading control.Handle in these helpers creates the window
 * handle if it does not exist yet.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Unsafe native methods.
    /// </summary>
    public static class UnsafeNativeMethods
    {
        #region DLL Imports

        #region Static

        #region user32

        #region GetWindowLong
        [DllImport(USER32, CharSet = CharSet.Auto)]
        private static extern int GetWindowLong(IntPtr hWnd, int dwStyle);
        #endregion

        #region FindWindowEx
        /// <summary>
        /// Used to find the first child of the EDIT class inside a combo box; a null window title
        /// matches any title.
        /// </summary>
        [DllImport(USER32, CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, [MarshalAs(UnmanagedType.LPTStr)] String lpszClass, [MarshalAs(UnmanagedType.LPTStr)] String lpszWindow);

        [DllImport(USER32, CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindowEx(HandleRef hwndParent, IntPtr hwndChildAfter, [MarshalAs(UnmanagedType.LPTStr)] String lpszClass, [MarshalAs(UnmanagedType.LPTStr)] String lpszWindow);
        #endregion

        #region Send Message
        [DllImport(USER32, CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport(USER32, CharSet = CharSet.Auto)]
        public static extern int SendMessageItemCount(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport(USER32, CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport(USER32, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        [DllImport(USER32, CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);

        [DllImport(USER32, CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, [In, Out] ref NativeMethods.RECT lParam);

        [DllImport(USER32, CharSet = CharSet.Auto)]
        internal static extern int SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, ref Point lParam);

        /// <summary>
        /// Passes the control itself as the HandleRef wrapper, which keeps it alive for the
        /// duration of the call. A null control throws when its Handle is read.
        /// </summary>
        public static IntPtr SendMessage(Control control, int msg, IntPtr wParam, IntPtr lParam)
        {
            return SendMessage(new HandleRef(control, control.Handle), msg, wParam, lParam);
        }

        public static IntPtr SendMessage(Control control, int msg, int wParam, int lParam)
        {
            return SendMessage(new HandleRef(control, control.Handle), msg, wParam, lParam);
        }

        public static IntPtr SendMessage(Control control, int msg, int wParam, [In, Out] ref NativeMethods.RECT lParam)
        {
            return SendMessage(new HandleRef(control, control.Handle), msg, wParam, ref lParam);
        }
        #endregion

        #endregion

        #endregion

        #endregion

        #region Classes

        public static class FormUtility
        {
            #region GetClientRect
            [DllImport(USER32, CharSet = CharSet.Auto, ExactSpelling = true)]
            private static extern bool GetClientRect(HandleRef hWnd, [In, Out] ref NativeMethods.RECT rect);

            /// <summary>
            /// A null control gives Rectangle.Empty and false. Otherwise the rectangle is converted
            /// even when the call fails, so callers must check the return value. A client RECT of
            /// (0,0,300,200) becomes a 300x200 Rectangle at the origin.
            /// </summary>
            public static bool GetClientRect(Control control, out Rectangle rect)
            {
                if (control == null)
                {
                    rect = Rectangle.Empty;
                    return false;
                }

                NativeMethods.RECT value = new NativeMethods.RECT();

                bool result = GetClientRect(new HandleRef(control, control.Handle), ref value);

                rect = Rectangle.FromLTRB(value.Left, value.Top, value.Right, value.Bottom);

                return result;
            }

            /// <summary>
            /// Failure and a null control both yield Rectangle.Empty here, so the result alone
            /// cannot tell these two cases apart.
            /// </summary>
            public static Rectangle GetClientRect(Control control)
            {
                if (control != null)
                {
                    NativeMethods.RECT value = new NativeMethods.RECT();
                    if (GetClientRect(new HandleRef(control, control.Handle), ref value))
                        return Rectangle.FromLTRB(value.Left, value.Top, value.Right, value.Bottom);
                }

                return Rectangle.Empty;
            }
            #endregion

            #region GetWindowRect
            /// <summary>
            /// GetWindowRect gives the window's outer bounds in screen coordinates, unlike
            /// GetClientRect, whose left and top are always zero.
            /// </summary>
            [DllImport(USER32, CharSet = CharSet.Auto, ExactSpelling = true)]
            private static extern bool GetWindowRect(HandleRef hWnd, [In, Out] ref NativeMethods.RECT rect);

            public static bool GetWindowRect(Control control, out Rectangle rect)
            {
                if (control == null)
                {
                    rect = Rectangle.Empty;
                    return false;
                }

                NativeMethods.RECT value = new NativeMethods.RECT();

                bool result = GetWindowRect(new HandleRef(control, control.Handle), ref value);

                rect = Rectangle.FromLTRB(value.Left, value.Top, value.Right, value.Bottom);

                return result;
            }

            public static Rectangle GetWindowRect(Control control)
            {
                if (control != null)
                {
                    NativeMethods.RECT value = new NativeMethods.RECT();
                    if (GetWindowRect(new HandleRef(control, control.Handle), ref value))
                        return Rectangle.FromLTRB(value.Left, value.Top, value.Right, value.Bottom);
                }

                return Rectangle.Empty;
            }
            #endregion
        }

        public static class MessageBoxes
        {
            const int SC_CLOSE = 0xF060;
            const int MF_BYCOMMAND = 0x00000000;
            const int MF_GRAYED = 0x00000001;
            const int MF_ENABLED = 0x00000000;

            #region GetSystemMenu
            [DllImport(USER32, CharSet = CharSet.Auto)]
            static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
            #endregion

            #region EnableMenuItem
            [DllImport(USER32, CharSet = CharSet.Auto)]
            static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
            #endregion

            #region MessageBeep
            [DllImport(USER32, CharSet = CharSet.Auto)]
            static extern bool MessageBeep(uint type);
            #endregion

            #region Public Methods

            /// <summary>
            /// Grays or re-enables the Close command in the form's window menu, found by command ID
            /// with MF_BYCOMMAND. bRevert false returns the menu for changes rather than resetting
            /// it. Does nothing off Windows, and swallows any exception, including one raised by
            /// reading form.Handle.
            /// </summary>
            public static void EnableCloseButton(Form form, bool enable)
            {
                try
                {
                    if (!SeldaZaEnvironment.OSVersion.IsRunningOnWindows)
                        return;

                    EnableMenuItem(GetSystemMenu(form.Handle, false), SC_CLOSE, (uint)(enable ? MF_ENABLED : MF_GRAYED));
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// The MessageBoxIcon value is passed straight through as the beep type, and None falls
            /// back to 0, the default sound. Nothing plays when play is false or the platform check
            /// fails, and errors are swallowed.
            /// </summary>
            public static void PlayMessageBeep(bool play, MessageBoxIcon icon)
            {
                try
                {
                    if (!play || !SeldaZaEnvironment.OSVersion.IsRunningOnWindows)
                        return;

                    if (icon != MessageBoxIcon.None)
                        MessageBeep((uint)icon);
                    else
                        MessageBeep(0);
                }
                catch
                {
                }
            }

            #endregion
        }

        /// <summary>
        /// An edit control's margins are packed into one value: the left margin in the low 16 bits
        /// and the right margin in the high 16 bits. The constants below select and build those
        /// halves.
        /// </summary>
        public static class TextBoxMargins
        {
            const int WS_EX_RIGHT = 0x00001000;
            const int WS_EX_LEFT = 0x00000000;
            const int WS_EX_RTLREADING = 0x00002000;
            const int WS_EX_LTRREADING = 0x00000000;
            const int WS_EX_LEFTSCROLLBAR = 0x00004000;
            const int WS_EX_RIGHTSCROLLBAR = 0x00000000;

            const int EC_LEFTMARGIN = 0x0001;
            const int EC_RIGHTMARGIN = 0x0002;
            const int EC_USEFONTINFO = 0xffff;

            const int EM_SETMARGINS = 0x00D3;
            const int EM_GETMARGINS = 0x00D4;

            /// <summary>
            /// For right-to-left windows, dividing by 65536 takes the right margin from the high
            /// word; otherwise the low word holds the left margin. A reply of 0x00050003 gives 5
            /// for right-to-left and 3 otherwise.
            /// </summary>
            public static int GetTextMargin(Control c)
            {
                int origin = (int)SendMessage(c, EM_GETMARGINS, 0, 0);
                if (IsRightToLeft(c.Handle))
                    origin /= (EC_LEFTMARGIN << 16);
                else
                    origin &= EC_USEFONTINFO;

                return origin;
            }

            /// <summary>
            /// A null control, or one whose handle is zero, is ignored. Combo boxes and their
            /// subclasses are redirected to their child edit window; a combo without one yields a
            /// zero handle, and the private overload returns.
            /// </summary>
            public static void SetTextMargin(Control c, int margin)
            {
                if (c != null && !c.Handle.Equals(IntPtr.Zero))
                {
                    if (typeof(ComboBox).IsAssignableFrom(c.GetType()))
                        SetTextMargin(GetComboEditHandle(c.Handle), margin, TextMarginPosition.Auto);
                    else
                        SetTextMargin(c.Handle, margin, TextMarginPosition.Auto);
                }
            }

            public static void SetTextMargin(Control c, int margin, TextMarginPosition position)
            {
                if (c != null && !c.Handle.Equals(IntPtr.Zero))
                {
                    if (typeof(ComboBox).IsAssignableFrom(c.GetType()))
                        SetTextMargin(GetComboEditHandle(c.Handle), margin, position);
                    else
                        SetTextMargin(c.Handle, margin, position);
                }
            }

            private static void SetTextMargin(IntPtr handle, int margin)
            {
                SetTextMargin(handle, margin, TextMarginPosition.Auto);
            }

            /// <summary>
            /// Left and Right are used as their integer value for the message flag. Any other
            /// position picks the right margin for right-to-left windows and the left margin
            /// otherwise. The margin then goes into the matching half: a left margin of 4 stays
            /// 0x0004, while a right margin of 4 becomes 0x00040000.
            /// </summary>
            private static void SetTextMargin(IntPtr handle, int margin, TextMarginPosition position)
            {
                if (handle.Equals(IntPtr.Zero))
                    return;

                int valType = EC_LEFTMARGIN; // EC_LEFTMARGIN or EC_RIGHTMARGIN

                if (position == TextMarginPosition.Left || position == TextMarginPosition.Right)
                    valType = (int)position;
                else
                    valType = (IsRightToLeft(handle) == true) ? EC_RIGHTMARGIN : EC_LEFTMARGIN;

                // Masking keeps only the low word, so -1 becomes 0xFFFF, which is EC_USEFONTINFO.
                // Shifting -1 left by 16 puts 0xFFFF in the high word the same way.
                if (valType == EC_LEFTMARGIN)
                    margin &= EC_USEFONTINFO;
                else
                    margin <<= 16;

                SendMessage(handle, EM_SETMARGINS, valType, margin);
            }

            /// <summary>
            /// Passing -1 packs to EC_USEFONTINFO, so the edit control works out the margin from
            /// its font.
            /// </summary>
            private static void ResetTextMargin(Control c)
            {
                SetTextMargin(c, -1);
            }

            private static void ResetTextMargin(IntPtr handle)
            {
                SetTextMargin(handle, -1);
            }

            /// <summary>
            /// Reads the extended window style and treats right alignment, right-to-left reading
            /// order, or a left-side scroll bar as right-to-left.
            /// </summary>
            private static bool IsRightToLeft(IntPtr handle)
            {
                int window1 = GetWindowLong(handle, GWL_EXSTYLE);
                return ((window1 & WS_EX_RIGHT) == WS_EX_RIGHT || (window1 & WS_EX_RTLREADING) == WS_EX_RTLREADING || (window1 & WS_EX_LEFTSCROLLBAR) == WS_EX_LEFTSCROLLBAR);
            }

            /// <summary>
            /// Returns the first child window of class EDIT, or IntPtr.Zero when the combo box has
            /// none.
            /// </summary>
            public static IntPtr GetComboEditHandle(IntPtr handle)
            {
                return FindWindowEx(handle, IntPtr.Zero, "EDIT", null);
            }

            public static IntPtr GetComboEditHandle(Control control)
            {
                return GetComboEditHandle(control.Handle);
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Index passed to GetWindowLong to read the extended window style.
        /// </summary>
        const int GWL_EXSTYLE = -20;
        internal const string USER32 = "user32.dll";
        internal const string GDI32 = "gdi32.dll";
        internal const string KERNEL32 = "kernel32.dll";
        internal const string SHELL32 = "shell32.dll";

        #endregion
    }
}
