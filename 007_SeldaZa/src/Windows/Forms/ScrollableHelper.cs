using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SeldaZa.Windows.Forms
{
    public static class ScrollableHelper
    {
        // Scroll to the end of the text box.
        public static void ScrollToEnd(Control rtb)
        {
            // The WParam specifies the SBCommand. 
            // The LParam specifies the position if the  
            // SBCommand is SBThumbPosition or SBThumbTrack. 
            IntPtr WParam = new IntPtr((int)Native.SB_BOTTOM);
            // With WM_VSCROLL, a zero LParam targets the window's own standard scroll bar, not a
            // separate scroll-bar control.
            IntPtr LParam = new IntPtr(0);

            // Reading Handle creates the window if it does not exist yet. SendMessage returns only
            // after the control has scrolled.
            Native.SendMessage(rtb.Handle,
                (uint)Native.Message.WM_VSCROLL, WParam, LParam);

        }

        // Scroll to the top of the text box.
        public static void ScrollToStart( Control rtb)
        {
            IntPtr WParam = new IntPtr((int)Native.SB_TOP);
            IntPtr LParam = new IntPtr(0);

            Native.SendMessage(rtb.Handle,
                (uint)Native.Message.WM_VSCROLL, WParam, LParam);
        }

        // This message is sent to the form that contains  
        // controls that need to be synchronized.
        public static void Synchronize(Control control1, Control control2)
        {
            // Get the vertical scroll position of the other box.
            int pos = Native.GetScrollPos(control1.Handle,
                (int)Native.ScrollBarType.SbVert);

            // Calculate the value to pass in the WParam parameter.  
            pos = pos << 16;
            // The low word carries the command and the high word the position. For example,
            // position 120 gives 120 << 16 = 0x00780000, and OR 4 gives 0x00780004. Only positions
            // up to 65535 fit in the high word.
            uint WPARAM = (uint)((int)Native.ScrollBarCommands.SB_THUMBPOSITION | pos);

            // Only the vertical position is copied, in control1's scroll units. The rows line up
            // only when both controls share the same scroll range.
            Native.SendMessage(control2.Handle, 
                (uint)Native.Message.WM_VSCROLL, new IntPtr((Int64)WPARAM), 
                new IntPtr(0));
        }

        /// <summary>
        /// Copies both the horizontal and vertical offsets in pixels through the rich edit
        /// scroll-position messages. If control1 does not handle EM_GETSCROLLPOS, p stays
        /// Point.Empty and control2 is scrolled to its origin.
        /// </summary>
        public static void SynchronizeAnyDirection(Control control1, Control control2)
        {
            Point p = Point.Empty;

            Native.SendMessage(
                control1.Handle, Native.EM_GETSCROLLPOS, IntPtr.Zero, ref p);

            Native.SendMessage(
                control2.Handle, Native.EM_SETSCROLLPOS, IntPtr.Zero, ref p);
        }

        class Native
        {
            // This is the vertical scroll message for windows.
            internal const int WM_VSCROLL = 0x0115;

            // This value is one of the ScrollBarCommands constants.
            // It indicates that the user clicked the top of the 
            // scroll bar so the window should be scrolled to the top.
            internal const int SB_TOP = 6;

            // This value is one of the ScrollBarCommands constants. 
            // It indicates that the user clicked the bottom of the scrollbar 
            // so that the window should be scrolled to the bottom.
            internal const int SB_BOTTOM = 7;

            internal const uint WM_USER = 0x0400;

            /// <summary>
            /// WM_USER + 221 = 0x04DD and WM_USER + 222 = 0x04DE.
            /// </summary>
            internal const uint EM_GETSCROLLPOS = (WM_USER + 221);
            internal const uint EM_SETSCROLLPOS = (WM_USER + 222);


            // This enum helps us with the SendMessage's WParam parameter
            // I have only included the values we will use. There are others.
            // You can look at http://msdn.microsoft.com/en-us/library/
            // windows/desktop/bb787575.aspx for a full list.
            internal enum ScrollBarCommands : uint
            {
                SB_THUMBPOSITION = 4
            }

            // This enum helps us use the GetScrollPosition method
            internal enum ScrollBarType : uint
            {
                /// <summary>
                /// These values are the nBar argument of GetScrollPos. Only SbVert is used here.
                /// </summary>
                SbHorz = 0,
                SbVert = 1,
                SbCtl = 2,
                SbBoth = 3
            }

            // This enum helps define the message to send to SendMessage.
            // http://msdn.microsoft.com/en-us/library/windows/desktop/
            // bb787577(v=VS.85).aspx
            internal enum Message : uint
            {
                WM_VSCROLL = 0x0115
            }

            // Sends messages to a window for processing.
            // Message information can be found at: http://msdn.microsoft.com
            // /en-us/library/windows/desktop/ms644950(v=VS.85).aspx
            // hWnd -> handle to the windows whose window procedure will receive
            // the message.
            // Msg -> the message to be sent
            // wParam -> Additional message-specific information
            // IParm -> Additional message-specific information.
            [DllImport("User32.dll", CharSet = CharSet.Auto)]
            internal static extern IntPtr SendMessage(
                IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

            /// <summary>
            /// Passing the Point by ref marshals it as a pointer, so the target control can fill it
            /// in or read it.
            /// </summary>
            [DllImport("User32.dll", CharSet = CharSet.Auto)]
            internal static extern IntPtr SendMessage(
                IntPtr hWnd, UInt32 Msg, IntPtr wParam, 
                [In, Out]ref Point lParam);

            // Retrieves the current position of a scroll box.
            // http://msdn.microsoft.com/en-us/library/windows/desktop/
            // bb787583(v=VS.85).aspx
            [DllImport("User32.dll")]
            internal static extern int GetScrollPos(IntPtr hWnd, int nBar);
        }

    }
}
