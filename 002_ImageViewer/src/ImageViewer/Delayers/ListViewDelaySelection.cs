using System;
using System.Windows.Forms;

namespace ImageViewer.Delayers
{
	class ListViewDelaySelection : IDisposable
	{
		#region life cycle
		Timer timer;
		ListView _lv;
		Action _action;

		/// <summary>
		/// Constructor. The action parameter defines what to do once the selection has changed and is stable.
		/// </summary>
		/// <param name="lv">The ListView associated to this object</param>
		/// <param name="action">The action to do after the selection is stable</param>
		public ListViewDelaySelection(ListView lv, Action action = null)
		{
			if (lv == null)
				throw new ArgumentNullException();

			_lv = lv;
			_action = action;

			// Disposal follows the list view's lifetime, which releases the timer and the
			// references held here.
			lv.Disposed += new EventHandler(listview_Disposed);
			lv.SelectedIndexChanged += new EventHandler(listview_SelectedIndexChanged);
		}

		/// <summary>
		/// The ListView object associated wtih this object.
		/// Read only.
		/// </summary>
		public ListView ListView
		{
			get
			{
				return _lv;
			}
		}

		/// <summary>
		/// Equivalent of <see cref="ListView.SelectedIndexChanged"/>
		/// except it triggers only when the selection is stable.
		/// </summary>
		public event EventHandler SelectionChanged;

		void OnSelectionChanged(EventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}
		#endregion

		void listview_SelectedIndexChanged(object sender, EventArgs e)
		{
			StartDelay();
		}

		void listview_Disposed(object sender, EventArgs e)
		{
			Dispose();// !
		}

		void StartDelay()
		{
			if (timer == null)
			{
				// Every selection change restarts the 150 ms window. SelectionChanged fires only
				// after 150 ms with no further change.
				timer = new Timer() { Interval = 150 /* ms */ };
				timer.Tick += new EventHandler(delayedSelection_Tick);
			}
			else
			{
				timer.Stop();
			}
			timer.Start();
		}

		void StopDelay()
		{
			if (timer != null)
				timer.Stop();
		}

		void delayedSelection_Tick(object sender, EventArgs e)
		{
			// Exceptions thrown by SelectionChanged handlers or by the action are swallowed here.
			try
			{
				Timer tmr = sender as Timer;
				// Ticks that arrive after StopDelay are ignored.
				if (tmr.Enabled)
				{
					StopDelay();
					// check that listview is not disposing
					if (_lv != null && !_lv.Disposing && !_lv.IsDisposed)
					{
						OnSelectionChanged(EventArgs.Empty);
						if (_action != null)
							_action();
					}
				}
			}
			catch
			{ }
		}

		protected virtual void Dispose(bool disposing)
		{
			if (timer != null && timer.Enabled)
				timer.Dispose();

			if (disposing)
			{
				if (timer != null)
				{
					timer.Dispose();
					timer = null;
				}
				_lv = null;
				_action = null;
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
