using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Principal;
using System.ComponentModel;
using SeldaZa.Drawing;
using System.Drawing;

namespace SeldaZa.Windows.Forms
{
	public static class UACHelper
	{
		#region Constants

		/// <summary>
		/// This tag marks images added by this helper, so removal never touches images set
		/// elsewhere.
		/// </summary>
		private const string tag = "UAC_ElevationRequiredState";

		#endregion

		#region Variables

		/// <summary>
		/// One bitmap is shared by every marked button, so it must not be disposed through any
		/// single button.
		/// </summary>
		private static Image shieldImage;

		#endregion

		#region Methodes

		/// <summary>
		/// Gets a value indicating whether the current user is a local administrator.
		/// </summary>
		/// <returns>true if the current user is an administrator; false otherwise.</returns>
		public static bool IsAdministrator()
		{
			// Under UAC a filtered token reports false here until the process runs elevated.
			WindowsPrincipal wp = new WindowsPrincipal(WindowsIdentity.GetCurrent());
			return wp.IsInRole(WindowsBuiltInRole.Administrator);
		}

		/// <summary>
		/// Sets the elevation required state.
		/// </summary>
		/// <param name="buttons">The buttons.</param>
		public static void SetButtonElevationRequiredState(params Button[] buttons)
		{
			// Non-administrators get the shield and administrators have it removed, so one call
			// covers both states.
			if (!IsAdministrator())
			{
				if (shieldImage == null)
				{
					using (Icon icon = SystemIconsTool.GetShieldIcon(SystemIconsTool.IconSize.Small))
					{
						Bitmap map = icon.ToBitmap();
						map.Tag = tag;
						shieldImage = map;
					}
				}
				foreach (Button button in buttons)
				{
					// Buttons that already show an image are left as they are; repeated calls add
					// nothing.
					if (button.Image == null)
					{
						button.SuspendLayout();
						button.Image = shieldImage;
						button.TextImageRelation = TextImageRelation.ImageBeforeText;
						button.ImageAlign = ContentAlignment.MiddleCenter;
						button.TextAlign = ContentAlignment.MiddleRight;

						// FlatStyle.System lets the OS draw the button and does not show Image.
						if (button.FlatStyle == FlatStyle.System)
						{
							button.FlatStyle = FlatStyle.Standard;
						}
						Padding p = button.Padding;
						// The extra 2 px is undone by the matching removal code below.
						button.Padding = new Padding(p.Left + 2, p.Top, p.Right, p.Bottom);
						button.ResumeLayout(true);
					}
				}
			}
			else
			{
				foreach (Button button in buttons)
				{
					if (button.Image != null && tag.Equals(button.Image.Tag as string))
					{
						button.SuspendLayout();
						button.Image = null;
						button.TextImageRelation = TextImageRelation.Overlay;
						button.ImageAlign = ContentAlignment.MiddleCenter;
						button.TextAlign = ContentAlignment.MiddleCenter;
						Padding p = button.Padding;
						button.Padding = new Padding(p.Left - 2, p.Top, p.Right, p.Bottom);
						button.ResumeLayout(true);
					}
				}
			}
		}

		/// <summary>
		/// Removes the elevation required state.
		/// </summary>
		/// <param name="buttons">The buttons.</param>
		public static void RemoveButtonElevationRequiredState(params Button[] buttons)
		{
			foreach (Button button in buttons)
			{
				if (button.Image != null && tag.Equals(button.Image.Tag as string))
				{
					button.SuspendLayout();
					button.Image = null;
					button.TextImageRelation = TextImageRelation.Overlay;
					button.ImageAlign = ContentAlignment.MiddleCenter;
					button.TextAlign = ContentAlignment.MiddleCenter;
					Padding p = button.Padding;
					button.Padding = new Padding(p.Left - 2, p.Top, p.Right, p.Bottom);
					button.ResumeLayout(true);
				}
			}
		}

		/// <summary>
		/// Buttons the can apply elevation required state.
		/// </summary>
		/// <param name="button">The button.</param>
		/// <returns>true if the elevation required state can be apply</returns>
		public static bool ButtonCanApplyElevationRequiredState(Button button)
		{
			if (button.Image == null)
			{
				return true;
			}
			if (button.Image.Tag as string == tag)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Buttons the has elevation required state.
		/// </summary>
		/// <param name="button">The button.</param>
		/// <returns></returns>
		public static bool ButtonHasElevationRequiredState(Button button)
		{
			return button.Image != null && button.Image.Tag as string == tag;
		}

		/// <summary>
		/// Restarts the elevated.
		/// </summary>
		public static void RestartElevated(bool exitCurrent = true)
		{
			// An already elevated process neither restarts nor exits.
			if (!IsAdministrator())
			{
				ProcessStartInfo startInfo = new ProcessStartInfo(Application.ExecutablePath);
				// The runas verb makes the shell show the UAC elevation prompt.
				startInfo.Verb = "runas";

				try
				{
					Process p = Process.Start(startInfo);
					System.Threading.Thread.Sleep(200);
					p.WaitForInputIdle();
					System.Threading.Thread.Sleep(200);
					// The current process keeps running while a debugger is attached.
					if (exitCurrent && !Debugger.IsAttached)
					{
						Application.Exit();
					}
				}
				catch (Win32Exception ex)
				{
					// Error 1223 means the user cancelled the prompt. It is ignored and the
					// current process continues; any other error is rethrown.
					if (ex.NativeErrorCode != 1223)
					{
						throw;
					}
				}
			}
		}

		#endregion
	}
}
