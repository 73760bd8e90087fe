using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SeldaZa;

namespace System.Windows.Forms
{
    /// <summary>
    /// Provides various methods to modify control UI style.
    /// </summary>
    public static class StyleHelper
    {
        #region Constants and Fields

        /// <summary>
        /// Reflection lookups are cached on first use and not locked; two threads may both look
        /// them up, which yields the same member.
        /// </summary>
        private static System.Reflection.MethodInfo miGetStyle;
        private static System.Reflection.MethodInfo miSetStyle;
        private static System.Reflection.PropertyInfo piDoubleBuffered;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Enables the visual styles on the specified control.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="subclass">The subclass.</param>
        public static void SetWindowTheme(Control control, string subclass = "Explorer")
        {
            // Themes are applied only on Windows with a major version above 4; elsewhere the call
            // does nothing.
            if (SeldaZaEnvironment.OSVersion.IsRunningOnWindows && Environment.OSVersion.Version.Major > 4)
            {
                // Reading Handle creates the control's window if it has none yet; the HandleRef
                // keeps the control alive during the native call.
                NativeMethods.SetWindowTheme(new HandleRef(control, control.Handle), subclass, null);
            }
        }

        /// <summary>
        /// Gets the specified control style.
        /// </summary>
        /// <param name="control">The control which style is to be obtained.</param>
        /// <returns>An instance of <see cref="ControlStyles"/> enumeration that indicates the current style of the control.</returns>
        public static ControlStyles GetStyle(Control control)
        {
            if (miGetStyle == null)
            {
                // GetStyle and SetStyle on Control are protected, so they are reached by
                // reflection; if the lookup fails, the methods below do nothing.
                miGetStyle = typeof(Control).GetMethod("GetStyle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            }

            ControlStyles result = 0;

            if (miGetStyle != null)
            {
                // Tests each defined flag on its own and ORs together those that are set, so the
                // result holds only flags named in ControlStyles.
                foreach (ControlStyles style in Enum.GetValues(typeof(ControlStyles)))
                {
                    if ((bool)miGetStyle.Invoke(control, new object[] { style }) == true)
                    {
                        result |= style;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Enables or disables the specified style of the control.
        /// </summary>
        /// <param name="control">The control which style is to be changed.</param>
        /// <param name="style">The style.</param>
        /// <param name="enabled">Indicates if <paramref name="style"/> should be enabled or disabled.</param>
        /// <exception cref="ArgumentNullException"><paramref name="control"/> is <see langword="null"/>.</exception>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
        public static void SetStyle(Control control, ControlStyles style, bool enabled)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            if (miSetStyle == null)
            {
                miSetStyle = typeof(Control).GetMethod("SetStyle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            }

            if (miSetStyle != null)
            {
                // A null control would make Invoke throw, but the null check above prevents that
                // here.
                miSetStyle.Invoke(control, new object[] { style, enabled });
            }
        }

        /// <summary>
        /// Enables the specified style of the specified control or controls.
        /// </summary>
        /// <param name="style">The <see cref="ControlStyles"/> to set.</param>
        /// <param name="controls">The controls.</param>
        public static void SetStyle(ControlStyles style, params Control[] controls)
        {
            StyleHelper.SetStyle(style, true, controls);
        }

        /// <summary>
        /// Enables or disables in the specified control or controls the specified style.
        /// </summary>
        /// <param name="style">The style to enable or disable.</param>
        /// <param name="enabled">Indicates if <paramref name="style"/> should be disabled or enabled.</param>
        /// <param name="controls">The controls to be affected.</param>
        /// <exception cref="ArgumentNullException"><paramref name="controls"/> is <see langword="null"/>.</exception>
        public static void SetStyle(ControlStyles style, bool enabled, params Control[] controls)
        {
            if (controls == null)
            {
                throw new ArgumentNullException("controls");
            }

            if (miSetStyle == null)
            {
                miSetStyle = typeof(Control).GetMethod("SetStyle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            }

            if (miSetStyle != null)
            {
                // Null elements in controls are not checked; Invoke on a null target throws for an
                // instance method.
                foreach (Control control in controls)
                {
                    miSetStyle.Invoke(control, new object[] { style, enabled });
                }
            }
        }

        /// <summary>
        /// Enables the double buffering for the specified control.
        /// </summary>
        /// <param name="controls">The controls.</param>
        public static void EnableDoubleBuffering(params Control[] controls)
        {
            StyleHelper.EnableDoubleBuffering(true, controls);
        }

        /// <summary>
        /// Enables or disables the double buffering for the specified control.
        /// </summary>
        /// <param name="enabled">If set to <c>true</c> the appropriate styles are enabled, otherwise; they are disabled.</param>
        /// <param name="controls">The controls to be affected.</param>
        public static void EnableDoubleBuffering(bool enabled, params Control[] controls)
        {
            // Both flags are changed together, so painting is done in WM_PAINT into an off-screen
            // buffer, which together prevent flicker.
            StyleHelper.SetStyle(
                  ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint,
                  enabled,
                  controls);
        }


        /// <summary>
        /// Sets the <see cref="P:DoubleBuffered"/> property to <see langword="true"/> for the specified control or controls.
        /// </summary>
        /// <param name="controls">The controls.</param>
        public static void SetDoubleBuffered(params Control[] controls)
        {
            StyleHelper.SetDoubleBuffered(true, controls);
        }

        /// <summary>
        /// Sets the <see cref="P:DoubleBuffered"/> property to <see langword="true"/> or <see langword="false"/> for the specified control or controls.
        /// </summary>
        /// <param name="enabled">If set to <c>true</c> <see cref="P:DoubleBuffered"/> property will be set to the <see langword="true"/>, otherwise; <see langword="false"/>.</param>
        /// <param name="controls">The controls.</param>
        /// <exception cref="ArgumentNullException"><paramref name="controls"/> is <see langword="null"/>.</exception>
        public static void SetDoubleBuffered(bool enabled, params Control[] controls)
        {
            if (controls == null)
            {
                throw new ArgumentNullException("controls");
            }

            if (piDoubleBuffered == null)
            {
                // DoubleBuffered is protected on Control, so it is set by reflection; if not
                // found, nothing is changed.
                piDoubleBuffered = typeof(Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            }

            if (piDoubleBuffered != null)
            {
                foreach (Control control in controls)
                {
                    piDoubleBuffered.SetValue(control, enabled, null);
                }
            }
        }

        /// <summary>
        /// Enables selection behavior of the control or controls.
        /// </summary>
        /// <param name="controls">The controls.</param>
        public static void SetSelectable(params Control[] controls)
        {
            StyleHelper.SetStyle(ControlStyles.Selectable, controls);
        }

        /// <summary>
        /// Sets or disables selection behavior of the control or controls.
        /// </summary>
        /// <param name="enabled">If set to <c>true</c> selection behavior will be enabled for the <paramref name="controls"/>, otherwise; it will be disabled.</param>
        /// <param name="controls">The controls.</param>
        public static void SetSelectable(bool enabled, params Control[] controls)
        {
            StyleHelper.SetStyle(ControlStyles.Selectable, enabled, controls);
        }

        /// <summary>
        /// Sets the control in the User Interface (UI) state of user or keyboard cues, or both.
        /// </summary>
        /// <param name="control">The control to be affected.</param>
        /// <param name="enabled">If set to <c>true</c> control will be set to UI state of user or keyboard cues, otherwise; if set to <c>false</c> control will be cleared (hidden) of user or keyboard cues.</param>
        public static void SetShowFocusCues( Control control, bool enabled )
        {
            if (enabled)
            {
                // The wParam holds the action in its low word and the flags in its high word:
                // UIS_CLEAR (2) with UISF_HIDEFOCUS (1), so focus rectangles are shown.
                NativeMethods.SendMessage( new HandleRef( control, control.Handle ), NativeMethods.WM_CHANGEUISTATE, 2 + 0x10000, 0 );
            }
            else
            {
                // UIS_SET (1) with UISF_HIDEFOCUS hides focus rectangles.
                NativeMethods.SendMessage( new HandleRef( control, control.Handle ), NativeMethods.WM_CHANGEUISTATE, 1 + 0x10000, 0 );
            }
        }

        /// <summary>
        /// Sets the control in the User Interface (UI) state of user or keyboard cues, or both.
        /// </summary>
        /// <param name="control">The control to be affected.</param>
        /// <param name="enabled">If set to <c>true</c> control will be set to UI state of user or keyboard cues, otherwise; if set to <c>false</c> control will be cleared (hidden) of user or keyboard cues.</param>
        public static void SetShowKeyboardCues(Control control, bool enabled)
        {
            if (enabled)
            {
                // UIS_CLEAR with UISF_HIDEACCEL (2 in the high word, 0x20000) shows keyboard
                // accelerator underlines.
                NativeMethods.SendMessage( new HandleRef( control, control.Handle ), NativeMethods.WM_CHANGEUISTATE, 2 + 0x20000, 0 );
            }
            else
            {
                // UIS_SET with UISF_HIDEACCEL hides keyboard accelerator underlines.
                NativeMethods.SendMessage( new HandleRef( control, control.Handle ), NativeMethods.WM_CHANGEUISTATE, 1 + 0x20000, 0 );
            }
        }

        #endregion

        #region Methods

        private static class NativeMethods {
            /// <summary>
            /// Message that changes the UI state of a window and its children.
            /// </summary>
            internal const int WM_CHANGEUISTATE = 0x0127;

            // http://msdn.microsoft.com/en-us/library/windows/desktop/bb760430(v=vs.85).aspx
            internal const int UIS_SET = 1;
            internal const int UIS_CLEAR = 2;

            // http://msdn.microsoft.com/en-us/library/windows/desktop/bb760429(v=vs.85).aspx
            internal const short UISF_HIDEFOCUS = 0x1;
            internal const short UISF_HIDEACCEL = 0x2;
            internal const short UISF_ACTIVE = 0x4;

            [DllImport( "user32.dll" )]
            public static extern int SendMessage(HandleRef hWnd, int wMsg, int wParam, int lParam);

            /// <summary>
            /// Unicode entry point with an exact name; a null second string passes a null pointer
            /// to the call.
            /// </summary>
            [DllImport( "uxtheme.dll", CharSet = CharSet.Unicode, ExactSpelling = true )]
            public static extern int SetWindowTheme(HandleRef hwnd, [MarshalAs( UnmanagedType.LPWStr )] string pszSubAppName, [MarshalAs( UnmanagedType.LPWStr )] string pszSubIdList);
        }

        #endregion
    }
}
