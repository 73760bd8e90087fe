using System;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.ComponentModel;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// Shows a progress-bar-dialog during a lengthy operation.
	/// </summary>
	public class ProgressDialog
	{
		#region DataMembers

		private Icon icon = null;
		private string title = null;
		private string instruction = null;
		private string description = null;
		private string cancelMsg = null;
		private int progressMin = 0;
		private int progressMax = 100;
		private int progressValue = 0;
		private bool cancelEnabled = true;
		private bool closeOnCompleted = false;
		private bool visible = false;
		private bool showIcon = true;
		private bool showInTaskbar = false;
		private bool hasUserCancelled = false;
		private bool useMarqueeStyle = false;
		private object userData = null;

		private Timer closeTimer = null;
		private bool userClosePending = false;

		private ProgressDialogForm form = null;

		#endregion

		#region DelegateDefinitions

		/// <summary>
		/// Worker threads marshal property changes through this delegate with BeginInvoke, which
		/// returns at once, so a setter never waits for the UI thread.
		/// </summary>
		private delegate void PropertyChangedDelegate(ProgressDialogForm f, object v);
		private delegate void ProgressChangedDelegate(ProgressDialogForm f, int min, int max, int value);

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the Form icon of the progress dialog.
		/// </summary>
		public Icon Icon
		{
			get { return icon; }

			set { 
				icon = value;

				if (form != null)
				{
					if (form.InvokeRequired)
					{
						// A cross-thread call may not touch the control directly, so the change is
						// queued on the form's thread; the field was already updated above, so the
						// getter sees the new value at once.
						PropertyChangedDelegate d = delegate(ProgressDialogForm f, object v) { f.Icon = v as Icon; };

						form.BeginInvoke(d, new object[] { form, icon });
					}
					else
						form.Icon = icon;
				}
			}
		}

		/// <summary>
		/// Gets or sets the Form title of the progress dialog.
		/// </summary>
		public String Title
		{
			get { return title; }

			set
			{
				title = value;

				if (form != null)
				{
					if (form.InvokeRequired)
					{
						PropertyChangedDelegate d = delegate(ProgressDialogForm f, object v) { f.Text = v as string; };

						form.BeginInvoke(d, new object[] { form, title });
					}
					else
						form.Text = title;
				}
			}
		}

		/// <summary>
		/// Gets or sets the instruction text of the progress dialog.
		/// </summary>
		public String Instruction
		{
			get { return instruction; }

			set
			{
				instruction = value;

				if (form != null)
				{
					if (form.InvokeRequired)
					{
						PropertyChangedDelegate d = delegate(ProgressDialogForm f, object v) { f.Instruction = v as string; };

						form.BeginInvoke(d, new object[] { form, instruction });
					}
					else
						form.Instruction = instruction;
				}
			}
		}

		/// <summary>
		/// Gets or sets the content text of the progress dialog.
		/// </summary>
		public String Description
		{
			get { return description; }

			set
			{
				description = value;

				if (form != null)
				{
					if (form.InvokeRequired)
					{
						PropertyChangedDelegate d = delegate(ProgressDialogForm f, object v) { f.ContentText = v as string; };

						form.BeginInvoke(d, new object[] { form, description });
					}
					else
						form.ContentText = description;
				}
			}
		}

		/// <summary>
		/// Gets or sets the cancellation message of the progress dialog.
		/// </summary>
		public String CancelMessage
		{
			get { return cancelMsg; }

			set
			{
				cancelMsg = value;

				if (form != null)
				{
					if (form.InvokeRequired)
					{
						PropertyChangedDelegate d = delegate(ProgressDialogForm f, object v) { f.CancelMessage = v as string; };

						form.BeginInvoke(d, new object[] { form, cancelMsg });
					}
					else
						form.CancelMessage = cancelMsg;
				}
			}
		}

		/// <summary>
		/// Gets or sets the upper bound of the progress bar range.
		/// The default is 100.
		/// </summary>
		[System.ComponentModel.DefaultValue(100)]
		public int Maximum
		{
			get { return progressMax; }

			set
			{
				// Minimum must stay at or below Maximum; the check runs before the field changes,
				// so a rejected value leaves the range as it was.
				if (value < progressMin)
					throw new ArgumentOutOfRangeException();

				if (value != progressMax)
				{
					progressMax = value;

					// Pull the current value down into the new range, e.g. value 80 with Maximum
					// lowered to 50 gives 50.
					if (progressValue > progressMax)
						progressValue = progressMax;

					if (form != null)
					{
						if (form.InvokeRequired)
						{
							PropertyChangedDelegate d = delegate(ProgressDialogForm f, object v) { f.ProgressMaximum = (int)v; };

							form.BeginInvoke(d, new object[] { form, progressMax });
						}
						else
							form.ProgressMaximum = progressMax;
					}

					// A new Maximum may make the current value count as complete, so auto-close is
					// checked again here.
					StartCloseTimer();
				}
			}
		}

		/// <summary>
		/// Gets or sets the lower bound of the progress bar range.
		/// The default is 0.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		public int Minimum
		{
			get { return progressMin; }

			set
			{
				if (value > progressMax)
					throw new ArgumentOutOfRangeException();

				if (value != progressMin)
				{
					progressMin = value;

					// Push the current value up into the new range, e.g. value 5 with Minimum
					// raised to 10 gives 10.
					if (progressValue < progressMin)
						progressValue = progressMin;

					if (form != null)
					{
						if (form.InvokeRequired)
						{
							PropertyChangedDelegate d = delegate(ProgressDialogForm f, object v) { f.ProgressMinimum = (int)v; };

							form.BeginInvoke(d, new object[] { form, progressMin });
						}
						else
							form.ProgressMinimum = progressMin;
					}

					StartCloseTimer();
				}
			}
		}

		/// <summary>
		/// Gets or sets the current value for the progress dialog.
		/// The default is 0.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		public int Value
		{
			get { return progressValue; }

			set
			{
				// Only the upper bound is clamped here: 150 with Maximum 100 stores 100, while a
				// value below Minimum is passed through unchanged.
				int v = Math.Min(value, progressMax);

				if (v != progressValue)
				{
					progressValue = v;

					if (form != null)
					{
						if (form.InvokeRequired)
						{
							PropertyChangedDelegate d = delegate(ProgressDialogForm f, object o) { f.ProgressValue = (int)o; };

							form.BeginInvoke(d, new object[] { form, progressValue });
						}
						else
							form.ProgressValue = progressValue;
					}

					StartCloseTimer();
				}
			}
		}

		/// <summary>
		/// Gets or sets the whether the dialog has a cancel-button.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public bool CancelEnabled
		{
			get { return cancelEnabled; }
			set
			{
				cancelEnabled = value;

				// This setter and the other plain flag setters below write to the form directly,
				// so they must be called on the UI thread.
				if (form != null)
					form.CancelEnabled = cancelEnabled;
			}
		}

		/// <summary>
		/// Gets or sets the value that says whether the progress dialog will 
		/// automatically be closed after the progress reached the 100%.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool CloseOnCompleted
		{
			get { return closeOnCompleted; }

			set
			{
				closeOnCompleted = value;

				// Turning the flag on while already at Maximum starts the one-second close
				// countdown at once; turning it off drops any pending close.
				if (value) StartCloseTimer();
				else ResetCloseTimer();
			}
		}

		/// <summary>
		/// Gets the value that indicates whether the form is being displayed.
		/// </summary>
		public bool Visible
		{
			// The form reference is cleared when the window closes, so both conditions are needed
			// for true.
			get { return form != null && visible; }
		}

		/// <summary>
		/// Gets or sets the value that indicates whether an icon should be shown at the title.
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		public bool ShowIcon
		{
			get { return showIcon; }

			set
			{
				if (value != showIcon)
				{
					showIcon = value;

					if (form != null)
						form.ShowIcon = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates whether a taskbar button should be shown.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool ShowInTaskbar
		{
			get { return showInTaskbar; }

			set
			{
				if (value != showInTaskbar)
				{
					showInTaskbar = value;

					if (form != null)
						form.ShowInTaskbar = value;
				}
			}
		}

		/// <summary>
		/// Gets the value that indicates whether the user has canceled the progress dialog.
		/// </summary>
		public bool HasUserCancelled
		{
			get { return hasUserCancelled; }
			internal set
			{
				hasUserCancelled = value;
				// Only the transition to true raises UserCancelled; setting false clears the flag
				// silently.
				if (value) OnUserCancelled();
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates whether the progress indicator should play the "Marquee" style animation.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool UseMarqueeStyle
		{
			get { return useMarqueeStyle; }

			set
			{
				useMarqueeStyle = value;

				if (form != null)
					form.UseMarqueeStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets user-defined data associated with the progress dialog.
		/// </summary>
		public object Tag
		{
			get { return userData; }

			set { userData = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Closes the dialog immediately.
		/// </summary>
		public void Close()
		{
			if (form != null)
				form.Close();
		}

		/// <summary>
		/// Closes the dialog after the specified delay.
		/// </summary>
		/// <param name="delay">The time in milisecons to wait before closing the dialog.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// 'delay' cannot be negative.
		/// </exception>
		public void Close(int delay)
		{
			if (delay < 0) throw new ArgumentOutOfRangeException("delay", "Delay could not be negative.");

			if (form != null)
			{
				// Any pending auto-close or earlier delayed close is dropped before the new
				// request.
				StopCloseTimer();

				if (delay == 0)
					form.Close();
				else
					StartUserCloseTimer(delay);
			}
		}

		/// <summary>
		/// Shows the progress dialog as a non-modal window.
		/// </summary>
		public void ShowDialog()
		{
			// Show a non-modal dialog.
			ShowDialog(null);
		}

		/// <summary>
		/// Shows the progress dialog with a specified owner window.
		/// </summary>
		/// <param name="owner">An implementation of IWin32Window that will own this progress dialog.</param>
		/// <returns>One of the System.Windows.Forms.DialogResult values.</returns>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			// Only one window per instance; a second call while one is open does nothing and
			// returns None.
			if (form != null)
				return DialogResult.None;

			form = new ProgressDialogForm(this);
			// Layout is suspended while all the stored settings are copied, so the form lays out
			// once at EndUpdate.
			form.BeginUpdate();

			// Initialize default values.
			hasUserCancelled = false;

			if (icon != null)
				form.Icon = icon;

			form.ShowIcon = showIcon;
			form.ShowInTaskbar = showInTaskbar;

			// Empty strings are skipped here, so the form keeps its defaults from
			// InitializeComponent.
			if (!String.IsNullOrEmpty(title))
				form.Text = title;

			if (!String.IsNullOrEmpty(instruction))
				form.Instruction = instruction;

			if (!String.IsNullOrEmpty(description))
				form.ContentText = description;

			form.CancelMessage = cancelMsg;

			// Maximum goes before Minimum and Value, so the bar never sees a minimum above its
			// maximum while the new range is applied.
			form.ProgressMaximum = progressMax;
			form.ProgressMinimum = progressMin;
			form.ProgressValue = progressValue;
			form.UseMarqueeStyle = useMarqueeStyle;

			form.CancelEnabled = cancelEnabled;
			form.EndUpdate();

			// Add event-handlers.
			form.Shown += form_Shown;
			form.FormClosed += form_FormClosed;

			// Set before showing, because the modal ShowDialog below does not return until the
			// window is closed.
			visible = true;

			// Display the form.
			if (owner != null)
			{
				DialogResult result = form.ShowDialog(owner);
				// FormClosed has already cleared these by now; clearing again keeps the state
				// consistent for the modal path.
				form = null;

				visible = false;

				return result;
			}
			else // Non-modal
			{
				// Non-modal path: returns at once, and the result is not known until the Closed
				// event.
				form.Show();
				return DialogResult.None;
			}
		}

		/// <summary>
		/// Sets minimum, maximum and current values for the progress bar at once.
		/// </summary>
		/// <param name="min">The minumum value.</param>
		/// <param name="max">The maximum value.</param>
		/// <param name="value">The current value.</param>
		public void SetProgress(int min, int max, int value)
		{
			if (min < 0) throw new ArgumentOutOfRangeException("min");
			if (max < min) throw new ArgumentOutOfRangeException("max");
			// A negative value starts at min, e.g. SetProgress(10, 100, -1) gives 10.
			if (value < 0) value = min;

			progressMin = min;
			progressMax = max;
			// Over the top is clamped to max, e.g. SetProgress(0, 100, 250) gives 100.
			progressValue = value = Math.Min(value, max);

			if (form != null)
			{
				if (form.InvokeRequired)
				{
					ProgressChangedDelegate d = delegate(ProgressDialogForm f, int minimum, int maximum, int v) 
				{
					f.ProgressMinimum = minimum;
					f.ProgressMaximum = maximum;
					f.ProgressValue = v;
				};

					// The three values are applied together on the UI thread, so the bar never
					// shows a mixed state. Unlike the single setters, this method never re-checks
					// auto-close.
					form.BeginInvoke(d, new object[] { form, min, max, progressValue });
				}
				else
				{
					form.ProgressMinimum = min;
					form.ProgressMaximum = max;
					form.ProgressValue = progressValue;
				}
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Occurs when the progress dialog is closed.
		/// </summary>
		public event FormClosedEventHandler Closed;

		/// <summary>
		/// Occurs when the progress dialog is shown.
		/// </summary>
		public event EventHandler Shown;

		/// <summary>
		/// Occurs when the user closes the progress dialog by pressing the 'Cancel' button or System.Windows.Forms.Keys.Escape key
		/// </summary>
		public event EventHandler UserCancelled;

		private void OnClosed(FormClosedEventArgs e)
		{
			if (Closed != null)
				Closed(this, e);
		}

		private void OnShown()
		{
			if (Shown != null)
				Shown(this, EventArgs.Empty);
		}

		private void OnUserCancelled()
		{
			if (UserCancelled != null)
				UserCancelled(this, EventArgs.Empty);
		}

		#endregion

		#region Private members

		private void StartCloseTimer()
		{
			ProgressDialogForm f = form;
			if (f != null && f.InvokeRequired)
			{
				f.BeginInvoke(new MethodInvoker(StartCloseTimer));
				return;
			}

			// Auto-close needs all three: the flag set, the window shown, and the value at or past
			// Maximum. Otherwise any pending timer is torn down.
			if (closeOnCompleted && visible && progressValue >= Maximum)
			{
				if (closeTimer == null)
				{
					// The timer is created on first need and disposed at every reset, so each
					// countdown starts fresh.
					closeTimer = new Timer() { Interval = 1000 };
					closeTimer.Tick += closeTimer_Tick;
				}
				// The one-second delay lets the finished bar be seen before the window closes.
				closeTimer.Start();
			}
			else if (!userClosePending)
				StopCloseTimer();
		}

		private void StartUserCloseTimer(int delay)
		{
			if (visible)
			{
				if (closeTimer == null)
				{
					// The interval is only taken when a timer is created here; Close(int) always
					// stops the old timer first, so the new delay applies.
					closeTimer = new Timer() { Interval = delay };
					closeTimer.Tick += userCloseTimer_Tick;
					userClosePending = true;
				}
				closeTimer.Start();
			}
			else
				StopCloseTimer();
		}

		private void StopCloseTimer()
		{
			ResetCloseTimer();
		}

		/// <summary>
		/// Both handlers are unhooked because one timer field serves auto-close and delayed close;
		/// the field is nulled so the next start builds a new timer.
		/// </summary>
		private void ResetCloseTimer()
		{
			if (closeTimer != null)
			{
				try
				{
					closeTimer.Tick -= closeTimer_Tick;
					closeTimer.Tick -= userCloseTimer_Tick;
					closeTimer.Stop();
				}
				catch { }
				closeTimer.Dispose();
				closeTimer = null;
				userClosePending = false;
			}
		}

		private void closeTimer_Tick(object sender, EventArgs e)
		{
			// The timer fires once; the condition is checked again because the value or flag may
			// have changed during the delay.
			ResetCloseTimer();

			if (visible && closeOnCompleted && progressValue >= Maximum)
			{
				if (form != null && !form.IsDisposed)
					form.DialogResult = hasUserCancelled || progressValue < progressMax ? DialogResult.Cancel : DialogResult.OK;

				if (form != null && !form.IsDisposed)
					form.Close();
			}
		}

		private void userCloseTimer_Tick(object sender, EventArgs e)
		{
			ResetCloseTimer();

			if (visible && form != null && !form.IsDisposed)
			{
				form.DialogResult = hasUserCancelled || progressValue < progressMax ? DialogResult.Cancel : DialogResult.OK;

				if (form != null && !form.IsDisposed)
					form.Close();
			}
		}

		void form_FormClosed(object sender, FormClosedEventArgs e)
		{
			ResetCloseTimer();
			visible = false;
			// Clearing the reference lets ShowDialog open a new window on this instance later.
			form = null;
			OnClosed(e);
		}

		void form_Shown(object sender, EventArgs e)
		{
			visible = true;
			OnShown();
		}

		[Browsable(false)]
		private Boolean ShouldSerializeIcon()
		{
			return icon != null;
		}

		[Browsable(false)]
		private Boolean ShouldSerializeTitle()
		{
			return !String.IsNullOrEmpty(title);
		}

		[Browsable(false)]
		private Boolean ShouldSerializeInstruction()
		{
			return !String.IsNullOrEmpty(instruction);
		}

		[Browsable(false)]
		private Boolean ShouldSerializeDescription()
		{
			return !String.IsNullOrEmpty(description);
		}

		[Browsable(false)]
		private Boolean ShouldSerializeCancelMessage()
		{
			return !String.IsNullOrEmpty(cancelMsg);
		}

		[Browsable(false)]
		private Boolean ShouldSerializeTag()
		{
			return userData != null;
		}

		#endregion
	}
}
