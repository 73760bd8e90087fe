using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Adds collapsible-group support to ListView by sending group messages straight to the native
    /// control, using the group's internal ID where it can be read.
    /// </summary>
    public static class ListViewGroupExtensions
    {
        private static PropertyInfo propID;

        /// <summary>
        /// Reads the non-public ID property of ListViewGroup by reflection and caches the
        /// PropertyInfo after the first lookup. It returns -1 when the property cannot be found,
        /// and callers then fall back to the group's index.
        /// </summary>
        private static int ListView_GetGroupID(ListViewGroup group)
        {
            if (propID == null)
            {
                // The lookup includes NonPublic because the property is not part of the public
                // ListViewGroup surface.
                propID = typeof(ListViewGroup).GetProperty("ID", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            }

            if (propID != null)
                return (int)propID.GetValue(group, null);

            return -1;
        }


        #region Public extension methods

        /// <remarks>
        /// Win6 or later and rendered themes is required
        /// </remarks>
        public static void ListView_SetGroupCollapsible(ListView listView, bool collapsible)
        {
            // Group state messages need major version 6 or later. On older systems the call does
            // nothing rather than sending a message the control may not understand.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                for (int g = 0; g < listView.Groups.Count; g++)
                {
                    int groupid = GetGroupID(listView.Groups[g]);

                    Natives.LVGROUP lg = new Natives.LVGROUP();
                    lg.mask = Natives.LVGF.STATE;
                    // Only the COLLAPSIBLE bit is in the mask, so collapsing a group with false
                    // leaves its other state bits, such as collapsed or hidden, untouched.
                    lg.stateMask = Natives.LVGS.COLLAPSIBLE;

                    if (collapsible)
                        lg.state = Natives.LVGS.COLLAPSIBLE;
                    else
                        lg.state = Natives.LVGS.NORMAL;

                    try
                    {
                        // With no readable ID the position in Groups is used instead. That matches
                        // only when the control numbered its groups from zero in insertion order.
                        if (groupid == -1)
                        {
                            groupid = g;
                        }

                        // Reading Handle creates the control's handle if it does not exist yet.
                        // Any failure is traced and the loop moves on to the next group, so one
                        // bad group does not stop the rest.
                        Natives.SendMessage(listView.Handle, Natives.LVM_SETGROUPINFO, groupid, lg);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
            }
        }

        public static ListViewGroupState ListView_GetGroupState(ListViewGroup listViewGroup, ListViewGroupState stateMask)
        {
            int groupId = GetGroupID(listViewGroup);
            if (groupId == -1)
            {
                groupId = listViewGroup.ListView.Groups.IndexOf(listViewGroup);
            }

            // The public enum values are cast straight to LVGS, so they must keep the same bit
            // values as the native flags (Collapsed 1, Hidden 2).
            return (ListViewGroupState)Natives.ListView_GetGroupState(listViewGroup.ListView.Handle, groupId, (Natives.LVGS)stateMask);
        }

        public static void ListView_SetGroupState(ListViewGroup listViewGroup, ListViewGroupState state)
        {
            // The state doubles as its own mask, so only the bits being set are touched. Passing
            // Normal (0) therefore changes nothing.
            ListView_SetGroupState(listViewGroup, state, state);
        }

        public static void ListView_SetGroupState(ListViewGroup listViewGroup, ListViewGroupState state, ListViewGroupState stateMask)
        {
            int groupId = GetGroupID(listViewGroup);
            if (groupId == -1)
            {
                groupId = listViewGroup.ListView.Groups.IndexOf(listViewGroup);
            }

            Natives.ListView_SetGroupState(listViewGroup.ListView.Handle, groupId, (Natives.LVGS)stateMask, (Natives.LVGS)state);
        }

        public static int GetGroupID(this ListViewGroup listViewGroup)
        {
            return ListView_GetGroupID(listViewGroup);
        }

        public static void SetCollapsible(this ListView listView, bool collapsible)
        {
            ListView_SetGroupCollapsible(listView, collapsible);
        }

        public static ListViewGroupState GetGroupState(this ListViewGroup listViewGroup, ListViewGroupState stateMask)
        {
            return ListView_GetGroupState(listViewGroup, stateMask);
        }

        public static void SetGroupState(this ListViewGroup listViewGroup, ListViewGroupState state)
        {
            ListView_SetGroupState(listViewGroup, state, state);
        }

        public static void SetGroupState(this ListViewGroup listViewGroup, ListViewGroupState state, ListViewGroupState stateMask)
        {
            ListView_SetGroupState(listViewGroup, state, stateMask);
        }

        public static void SetGroupState(this ListViewGroup listViewGroup, ListViewGroupState stateMask, bool enabled)
        {
            // A zero mask would touch no bits, so the message is skipped. With enabled false the
            // masked bits are cleared by sending state 0 under that mask.
            if ((int)stateMask != 0)
                ListView_SetGroupState(listViewGroup, enabled ? stateMask : default(ListViewGroupState), stateMask);
        }

        public static bool HasGroupStates(this ListViewGroup listViewGroup, ListViewGroupState stateMask)
        {
            ListViewGroupState state = ListView_GetGroupState(listViewGroup, stateMask);

            // True only when every bit in the mask is set. For an empty mask the result is true
            // whenever the native call returns 0.
            return state == stateMask;
        }

        public static bool HasGroupAnyStates(this ListViewGroup listViewGroup, ListViewGroupState stateMask)
        {
            ListViewGroupState state = ListView_GetGroupState(listViewGroup, stateMask);

            // True when at least one requested bit is set, or when the mask is empty and the state
            // equals it.
            return (state == stateMask) || ((int)stateMask != 0 && (int)state != 0);
        }

        /// <summary>
        /// Expects lParam to point to an LVGROUP, for example from a set-group-info message. It
        /// reports true only when the mask is exactly STATE, so a mask that mixes STATE with other
        /// flags gives false.
        /// </summary>
        public static bool ListView_GetIsGroupStateUpdate(IntPtr lParam)
        {
            Natives.LVGROUP lg = (Natives.LVGROUP)Marshal.PtrToStructure(lParam, typeof(Natives.LVGROUP));
            if (lg.mask == Natives.LVGF.STATE)
                return true;

            return false;
        }
        #endregion


        #region Native types and methods
        private static class Natives
        {
            #region enums

            [Flags]
            public enum LVGA
            {
                HEADER_LEFT = 1,
                HEADER_CENTER = 2,
                HEADER_RIGHT = 4,
                FOOTER_LEFT = 8,
                FOOTER_CENTER = 16,
                FOOTER_RIGHT = 32,
            }

            [Flags]
            public enum LVGF : int
            {
                NONE = 0x00000000,
                HEADER = 0x00000001,
                FOOTER = 0x00000002,
                STATE = 0x00000004,
                ALIGN = 0x00000008,
                GROUPID = 0x00000010,
                SUBTITLE = 0x00000100,
                TASK = 0x00000200,
                DESCRIPTIONTOP = 0x00000400,
                DESCRIPTIONBOTTOM = 0x00000800,
                TITLEIMAGE = 0x00001000,
                EXTENDEDIMAGE = 0x00002000,
                ITEMS = 0x00004000,
                SUBSET = 0x00008000,
                SUBSETITEMS = 0x00010000,
            }

            [Flags]
            public enum LVGS
            {
                NORMAL = 0x00000000,
                COLLAPSED = 0x00000001,
                HIDDEN = 0x00000002,
                NOHEADER = 0x00000004,
                COLLAPSIBLE = 0x00000008,
                FOCUSED = 0x00000010,
                SELECTED = 0x00000020,
                SUBSETED = 0x00000040,
                SUBSETLINKFOCUSED = 0x00000080
            }

            #endregion

            #region constants

            public const int LVM_FIRST = 0x1000;                // List messages
            public const int LVM_GETGROUPSTATE = LVM_FIRST + 92;
            public const int LVM_GETGROUPINFO = LVM_FIRST + 149;
            public const int LVM_SETGROUPINFO = LVM_FIRST + 147;

            #endregion

            #region structures

            /// <summary>
            /// Field order and the Unicode char set must match the native LVGROUP layout. cbSize
            /// tells the control which version of the structure it is being given.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public class LVGROUP
            {
                /// <summary>
                /// The size, in bytes, of the structure
                /// </summary>
                public int cbSize;
                /// <summary>
                /// A combination of bitmasks that indicate which of the other structure members contain valid data and hence should be applied to the control. Unused values that are included in mask may result in unexpected behavior
                /// </summary>
                public LVGF mask;
                /// <summary>
                /// Pointer to a null-terminated string containing the group's name that is displayed at the top of the group. The string can include simple HTML markups, when the markups are enabled by calling LVM_SETVIEW (or WM_CHANGEUISTATE if the caller is new). Only the underline markup for hyper links is allowed
                /// </summary>
                public IntPtr pszHeader;
                /// <summary>
                /// Length, in <c>UNICODE</c> characters, of pszHeader field 
                /// </summary>
                public int cchHeader;
                /// <summary>
                /// Pointer to a null-terminated string containing the group's footer. This is only applicable if the list-view is in the DefView. And the list-view is not using virtual messaging
                /// </summary>
                public IntPtr pszFooter = IntPtr.Zero;
                /// <summary>
                /// Length, in <c>UNICODE</c> characters, of pszFooter field
                /// </summary>
                public int cchFooter;
                /// <summary>
                /// If an application provides its own group ID, it can use it to identify the group and send messages to the control with the ID in the message parameters. If the application does not provide its own IDs, the ListView control provides group IDs that start at &quot;0&quot; and increase by one for each succeeding group
                /// </summary>
                public int iGroupId;
                /// <summary>
                /// Used with the state member to represent the group state bits that are valid for this message, and their current conditions. The only valid value is <see cref="LVGS.COLLAPSIBLE"/>
                /// </summary>
                /// <remarks>
                /// This member can be a combination of the following values: 
                /// <list type="bullet">
                /// <item><see cref="LVGS.COLLAPSED"/></item>
                /// <item><see cref="LVGS.COLLAPSIBLE"/></item>
                /// <item><see cref="LVGS.FOCUSED"/></item>
                /// <item><see cref="LVGS.HIDDEN"/></item>
                /// <item><see cref="LVGS.NOHEADER"/></item>
                /// <item><see cref="LVGS.NORMAL"/></item>
                /// <item><see cref="LVGS.SELECTED"/></item>
                /// <item><see cref="LVGS.SUBSETED"/></item>
                /// <item><see cref="LVGS.SUBSETLINKFOCUSED"/></item>
                /// </list>
                /// </remarks>
                public LVGS stateMask;
                /// <summary>
                /// Group state bits. If the <see cref="stateMask"/> member indicates that the state is valid for this operation, and its corresponding bit is set, the group is put into that state
                /// </summary>
                public LVGS state;
                /// <summary>
                /// Value that specifies the alignment of the header text of the group
                /// </summary>
                /// <remarks>
                /// This member can be a combination of the following values: 
                /// <list type="bullet">
                /// <item><see cref="LVGA.HEADER_CENTER"/></item>
                /// <item><see cref="LVGA.HEADER_LEFT"/></item>
                /// <item><see cref="LVGA.HEADER_RIGHT"/></item>
                /// </list>
                /// </remarks>
                public LVGA uAlign;

                public LVGROUP()
                {
                    if (Environment.OSVersion.Version.Major >= 6) // Is Vista Or Later?
                    {
                        this.cbSize = Marshal.SizeOf(typeof(Natives.LVGROUP));
                    }
                    else
                    {
                        // Before version 6 only the older, shorter structure is accepted. That is
                        // eight 32-bit-or-smaller fields plus two pointers, for example 32 + 2*8 =
                        // 48 bytes in a 64-bit process.
                        this.cbSize = 32 + 2 * UIntPtr.Size;
                    }
                }
            }

            #endregion

            #region methods

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, [In, Out] LVGROUP lParam);

            public static void ListView_SetGroupState(IntPtr hwnd, int dwGroupId, LVGS dwMask, LVGS dwState)
            {
                LVGROUP lg = new LVGROUP();
                lg.mask = LVGF.STATE;
                lg.stateMask = dwMask;
                lg.state = dwState;

                SendMessage(hwnd, LVM_SETGROUPINFO, dwGroupId, lg);
            }

            public static LVGS ListView_GetGroupState(IntPtr hwnd, int dwGroupId, LVGS dwMask)
            {
                // The mask is passed in lParam, and the returned value holds only the state bits
                // that were asked for.
                int g =  SendMessage(hwnd, LVM_GETGROUPSTATE, (int)dwGroupId, (int)dwMask); // ListView_GetGroupState

                return (LVGS)g;
            }

            #endregion
        }

        /// <summary>
        /// Values mirror the native LVGS bits because they are cast directly. None and Normal both
        /// mean no bits set.
        /// </summary>
        public enum ListViewGroupState
        {
            None = 0,
            Normal = 0,
            Collapsed = 1,
            Hidden = 2,
        }
        #endregion
    }
}
