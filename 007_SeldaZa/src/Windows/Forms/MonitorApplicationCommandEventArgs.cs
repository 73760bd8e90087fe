using System;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// Contains event data sent by the ApplicationCommandsHandler command events on
	/// the Control or Form on which handling is enabled.
	/// </summary>
	public class MonitorApplicationCommandEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the MonitorApplicationCommandEventArgs class.
		/// </summary>
		public MonitorApplicationCommandEventArgs(ApplicationCommandInfo info)
		{
			this.Commands = info;
		}

		public MonitorApplicationCommandEventArgs()
		{
		}

		public ApplicationCommandInfo Commands { get; private set; }

		/// <summary>
		/// Setting this to true stops the remaining command events for this message and makes the
		/// handler report the message as handled.
		/// </summary>
		public bool Handled { get; set; }
	}
}
