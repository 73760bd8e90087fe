using System;
using System.Runtime.InteropServices;

namespace ImageViewer
{
	/// <summary>
	/// Win32 (user32/gdi32) calls used to theme the menus, repaint the window frame and place the
	/// recent-files tooltip.
	/// </summary>
	internal static class Standards
	{
		/// <summary>
		/// Flags of MENUINFO.fMask: which members SetMenuInfo applies.
		/// </summary>
		[Flags]
		public enum MIM : uint
		{
			MIM_BACKGROUND = 0x00000002,
			MIM_APPLYTOSUBMENUS = 0x80000000
		}

		/// <summary>
		/// Win32 MENUINFO; cbSize must hold its marshalled size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct MENUINFO
		{
			public uint cbSize;
			public MIM fMask;
			public uint dwStyle;
			public uint cyMax;
			public IntPtr hbrBack;
			public uint dwContextHelpID;
			public UIntPtr dwMenuData;
		}

		/// <summary>
		/// Win32 RECT, in screen coordinates for the calls below.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>Creates a GDI brush of the given COLORREF (0x00BBGGRR).</summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateSolidBrush(uint crColor);

		/// <summary>Removes a rectangle from the clip region of a device context.</summary>
		[DllImport("gdi32.dll")]
		public static extern int ExcludeClipRect(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool SetMenuInfo(IntPtr hmenu, ref MENUINFO lpcmi);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		/// <summary>Screen rectangle of the item at uItem in hMenu (hWnd may be zero).</summary>
		[DllImport("user32.dll")]
		public static extern bool GetMenuItemRect(IntPtr hWnd, IntPtr hMenu, int uItem, ref RECT lprcItem);

		[DllImport("user32.dll")]
		public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);
	}
}
