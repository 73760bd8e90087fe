/*
 * Subclasses one control's window so that WM_APPCOMMAND messages are raised as .NET events.
 * Assigning MonitoredControl attaches to the control's handle right away if it exists, or when
 * HandleCreated fires, and reattaches after the handle is recreated. Final destruction clears the
 * subscribers of all five events. For each message, WndProc decodes lParam into an
 * ApplicationCommandInfo and raises AnyCommandPressed first, then the one category event that
 * matches the command. Both events share one args object, so a Handled flag set earlier carries
 * through. A handled message gets result 1 and stops; any other message goes on to the control's
 * own window procedure.
 */
using System;
using System.Windows.Forms;
using System.Security.Permissions;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// Implements WM_APPCOMMAND message handling on a given Control or Form.
	/// </summary>
	public class ApplicationCommandsHandler : NativeWindow
	{
		/// <summary>
		/// The control whose window handle is subclassed; it is only changed through the
		/// MonitoredControl setter, which keeps the event hooks in step.
		/// </summary>
		Control mMonitoredControl;

		public ApplicationCommandsHandler(Control control)
		{
			this.MonitoredControl = control;
		}

		public ApplicationCommandsHandler(Form form)
		{
			this.MonitoredControl = form;
		}

		/// <summary>
		/// Nothing is monitored until MonitoredControl is assigned.
		/// </summary>
		public ApplicationCommandsHandler()
		{
		}

		public Control MonitoredControl
		{
			get
			{
				return this.mMonitoredControl;
			}
			set
			{
				// Assigning the same control again does nothing, so it neither re-hooks nor
				// reattaches.
				if (this.mMonitoredControl != value)
				{
					if (this.mMonitoredControl != null)
					{
						this.mMonitoredControl.HandleCreated -= this.OnHandleCreated;
						this.mMonitoredControl.HandleDestroyed -= this.OnHandleDestroyed;

						// Detaches from the old control's window before a new one is attached.
						this.ReleaseHandle();
					}

					this.mMonitoredControl = value;

					if (value != null)
					{
						// Removing before adding keeps each handler subscribed exactly once, even
						// if these handlers were already on the control.
						this.mMonitoredControl.HandleCreated -= this.OnHandleCreated;
						this.mMonitoredControl.HandleDestroyed -= this.OnHandleDestroyed;
						this.mMonitoredControl.HandleCreated += this.OnHandleCreated;
						this.mMonitoredControl.HandleDestroyed += this.OnHandleDestroyed;

						// If the handle does not exist yet, attaching waits for the HandleCreated
						// event.
						if (this.mMonitoredControl.IsHandleCreated)
						{
							this.AssignHandle(this.mMonitoredControl.Handle);
						}
					}
				}
			}
		}

		internal void OnHandleCreated(object sender, EventArgs e)
		{
			// Runs both on first creation and after a recreate; on a recreate, OnHandleDestroyed
			// released the old handle but kept the subscriptions.
			this.AssignHandle(((Control)sender).Handle);
		}

		/// <summary>
		/// Clears every subscriber and unhooks from the control, unless the handle is being
		/// recreated. Otherwise, a new handle of the same control is not attached until a
		/// different control is assigned first.
		/// </summary>
		internal void OnHandleDestroyed(object sender, EventArgs e)
		{
			if (((Control)sender).RecreatingHandle)
			{
				this.ReleaseHandle();

				return;
			}

			this.AnyCommandPressed = null;
			this.AudioCommandPressed = null;
			this.BrowserCommandPressed = null;
			this.MediaCommandPressed = null;
			this.LaunchCommandPressed = null;

			this.mMonitoredControl.HandleCreated -= this.OnHandleCreated;
			this.mMonitoredControl.HandleDestroyed -= this.OnHandleDestroyed;
			this.ReleaseHandle();
		}

		public event MonitorApplicationCommandEventHandler AnyCommandPressed;
		public event MonitorApplicationCommandEventHandler AudioCommandPressed;
		public event MonitorApplicationCommandEventHandler BrowserCommandPressed;
		public event MonitorApplicationCommandEventHandler MediaCommandPressed;
		public event MonitorApplicationCommandEventHandler LaunchCommandPressed;

		/// <summary>
		/// Each On*CommandPressed method returns true at once if Handled is already set. Otherwise
		/// it raises its event if it has subscribers and returns whatever Handled is afterwards;
		/// with no subscribers it returns false.
		/// </summary>
		private bool OnAnyCommandPressed(MonitorApplicationCommandEventArgs e)
		{
			if (e.Handled)
			{
				return true;
			}

			if (this.AnyCommandPressed != null)
			{
				this.AnyCommandPressed(this, e);

				return e.Handled;
			}

			return e.Handled;
		}

		private bool OnAudioCommandPressed(MonitorApplicationCommandEventArgs e)
		{
			if (e.Handled)
			{
				return true;
			}

			if (this.AudioCommandPressed != null)
			{
				this.AudioCommandPressed(this, e);

				return e.Handled;
			}

			return e.Handled;
		}

		private bool OnBrowserCommandPressed(MonitorApplicationCommandEventArgs e)
		{
			if (e.Handled)
			{
				return true;
			}

			if (this.BrowserCommandPressed != null)
			{
				this.BrowserCommandPressed(this, e);

				return e.Handled;
			}

			return e.Handled;
		}

		private bool OnMediaCommandPressed(MonitorApplicationCommandEventArgs e)
		{
			if (e.Handled)
			{
				return true;
			}

			if (this.MediaCommandPressed != null)
			{
				this.MediaCommandPressed(this, e);

				return e.Handled;
			}

			return e.Handled;
		}

		private bool OnLaunchCommandPressed(MonitorApplicationCommandEventArgs e)
		{
			if (e.Handled)
			{
				return true;
			}

			if (this.LaunchCommandPressed != null)
			{
				this.LaunchCommandPressed(this, e);

				return e.Handled;
			}

			return e.Handled;
		}

		/// <summary>
		/// Stored in m.Result when a handler marks the message handled.
		/// </summary>
		private static IntPtr intptrtrue = new IntPtr(1);
		private static IntPtr intptrfalse = new IntPtr(0);

		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		protected override void WndProc(ref Message m)
		{
			// WM_APPCOMMAND
			if (m.Msg == 0x0319)
			{
				ApplicationCommandInfo info = new ApplicationCommandInfo(m.LParam);

				MonitorApplicationCommandEventArgs args = new MonitorApplicationCommandEventArgs(info);

				// AnyCommandPressed gets first chance; if it sets Handled, no category event is
				// raised.
				if (this.OnAnyCommandPressed(args))
				{
					m.Result = ApplicationCommandsHandler.intptrtrue;

					return;
				}

				switch ((int)info.Command)
				{
					// Volume, bass and treble commands.
					case APPCOMMAND.VOLUME_MUTE:
					case APPCOMMAND.VOLUME_DOWN:
					case APPCOMMAND.VOLUME_UP:
					case APPCOMMAND.BASS_DOWN:
					case APPCOMMAND.BASS_BOOST:
					case APPCOMMAND.BASS_UP:
					case APPCOMMAND.TREBLE_DOWN:
					case APPCOMMAND.TREBLE_UP:
						if (this.OnAudioCommandPressed(args))
						{
							m.Result = ApplicationCommandsHandler.intptrtrue;

							return;
						}

						break;

					// Web browser commands, available on most keyboards.
					case APPCOMMAND.BROWSER_BACKWARD:
					case APPCOMMAND.BROWSER_FORWARD:
					case APPCOMMAND.BROWSER_REFRESH:
					case APPCOMMAND.BROWSER_STOP:
					case APPCOMMAND.BROWSER_SEARCH:
					case APPCOMMAND.BROWSER_FAVORITES:
					case APPCOMMAND.BROWSER_HOME:
						if (this.OnBrowserCommandPressed(args))
						{
							m.Result = ApplicationCommandsHandler.intptrtrue;

							return;
						}

						break;

					// Media commands.
					case APPCOMMAND.MEDIA_NEXTTRACK:
					case APPCOMMAND.MEDIA_PREVIOUSTRACK:
					case APPCOMMAND.MEDIA_STOP:
					case APPCOMMAND.MEDIA_PLAY_PAUSE:
					// LAUNCH_MEDIA_SELECT raises MediaCommandPressed, not LaunchCommandPressed.
					case APPCOMMAND.LAUNCH_MEDIA_SELECT:
						if (this.OnMediaCommandPressed(args))
						{
							m.Result = ApplicationCommandsHandler.intptrtrue;

							return;
						}

						break;

					// Launch commands.
					case APPCOMMAND.LAUNCH_MAIL:
					case APPCOMMAND.LAUNCH_APP1:
					case APPCOMMAND.LAUNCH_APP2:
						if (this.OnLaunchCommandPressed(args))
						{
							m.Result = ApplicationCommandsHandler.intptrtrue;

							return;
						}

						break;
					default:
						break;
				}

				// Commands no handler marked as handled, including those in no category, go to the
				// control's own window procedure.
				base.WndProc(ref m);
			}
			else
			{
				base.WndProc(ref m);
			}
		}
	}

	/// <summary>
	/// APPCOMMAND message information of the Windows message.
	/// </summary>
	public class ApplicationCommandInfo
	{
		ushort command;
		ushort devices;
		ushort keystate;

		public ApplicationCommandInfo(System.IntPtr intptr)
		{
			// Truncates to 32 bits so the same bit layout is read on 32- and 64-bit processes.
			int lParam = unchecked((int)intptr.ToInt64());
			// The low word is the key state.
			this.keystate = (ushort)(lParam);
			// Shifting left 4 drops the top nibble, and shifting right 20 keeps bits 16 to 27.
			// Example: lParam 0x10080000 gives 0x00800000 after the left shift, then 8.
			this.command = (ushort)((lParam << 4) >> 20);
			// Moves the top nibble into bits 12 to 15. Example: 0x10080000 gives 1, then 0x1000.
			this.devices = (ushort)((lParam >> 28) << 12);
		}

		/// <summary>
		/// Takes the three parts already separated; each is truncated to 16 bits.
		/// </summary>
		public ApplicationCommandInfo(int command, int devices, int keystate)
		{
			this.command = (ushort)command;
			this.devices = (ushort)devices;
			this.keystate = (ushort)keystate;
		}

		public ApplicationCommandInfo()
		{
		}

		public ApplicationCommand Command
		{
			get
			{
				return (ApplicationCommand)this.command;
			}
		}

		public ApplicationCommand Devices
		{
			get
			{
				return (ApplicationCommand)this.devices;
			}
		}

		public ApplicationVirtualKeyState KeyState
		{
			get
			{
				return (ApplicationVirtualKeyState)this.keystate;
			}
		}

		public override string ToString()
		{
			return string.Format("Command:{0}, Device:{1}, KeyState:{2}", this.Command, this.Devices, this.KeyState);
		}
	}
}
