using System;
using System.Windows.Forms;

namespace ImageViewer.Delayers
{
	/// <summary>
	/// Runs only the last action requested within the delay window. Earlier requests are dropped.
	/// </summary>
	class EventDelayer : IDisposable
	{
		Timer delayTimer;

		/// <summary>
		/// Use inside control's _MouseMove events to cause the event to
		/// ignore quick fire events and only act on the last one the
		/// mouse hovers over for more than [delay] milliseconds.
		/// </summary>
		/// <param name="delay">Delay time in milliseconds</param>
		/// <param name="action">A MethodInvoker function to process the hover safely</param>
		public void DelayEvent(int delay, MethodInvoker action)
		{
			// Stopping the pending timer keeps its tick from firing, so only the newest action
			// runs.
			if (delayTimer != null)
			{
				// There's already something waiting to happen.  Stop it.
				delayTimer.Stop();
			}

			// Create a new timer and hook it after [delay] milliseconds
			delayTimer = new Timer() { Interval = delay };
			delayTimer.Tick += new EventHandler(
				(o, e) =>
				{
					Timer t = o as Timer;
					// A tick already queued after a Stop is ignored, because Enabled is then
					// false.
					if (t.Enabled)
					{
						// The timer is stopped before the action runs, so each action fires at
						// most once.
						t.Stop();
						// ok. [delay] ms have passed.  Go do something
						action();
						t.Dispose();
					}
				});

			delayTimer.Start();
		}

		public void Stop()
		{
			if (delayTimer != null)
				delayTimer.Stop();
		}

		protected virtual void Dispose(bool disposing)
		{
			if (delayTimer != null && delayTimer.Enabled)
				delayTimer.Stop();

			if (disposing && delayTimer != null)
			{
				delayTimer.Dispose();
				delayTimer = null;
			}
		}

		#region IDisposable Membres

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
