/*
 * Declares the Win32 APPCOMMAND_* ids as integer constants and mirrors them in the
 * ApplicationCommand enum with equal values, so a raw command id converts to the enum by a plain
 * cast. ApplicationVirtualKeyState holds the MK_* key and button bits that come with a command,
 * and the delegate gives the signature of events that carry MonitorApplicationCommandEventArgs.
 */
using System;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// The Win32 APPCOMMAND_* command ids of WM_APPCOMMAND.
	/// </summary>
	public static class APPCOMMAND
	{
		/// <summary>
		/// The ids run without gaps from 1 to 23, which leaves 0 free for ApplicationCommand.None.
		/// </summary>
		public const int BROWSER_BACKWARD = 1;
		public const int BROWSER_FORWARD = 2;
		public const int BROWSER_REFRESH = 3;
		public const int BROWSER_STOP = 4;
		public const int BROWSER_SEARCH = 5;
		public const int BROWSER_FAVORITES = 6;
		public const int BROWSER_HOME = 7;
		public const int VOLUME_MUTE = 8;
		public const int VOLUME_DOWN = 9;
		public const int VOLUME_UP = 10;
		public const int MEDIA_NEXTTRACK = 11;
		public const int MEDIA_PREVIOUSTRACK = 12;
		public const int MEDIA_STOP = 13;
		public const int MEDIA_PLAY_PAUSE = 14;
		public const int LAUNCH_MAIL = 15;
		public const int LAUNCH_MEDIA_SELECT = 16;
		public const int LAUNCH_APP1 = 17;
		public const int LAUNCH_APP2 = 18;
		public const int BASS_DOWN = 19;
		public const int BASS_BOOST = 20;
		public const int BASS_UP = 21;
		public const int TREBLE_DOWN = 22;
		public const int TREBLE_UP = 23;
	}

	/// <summary>
	/// The commands of WM_APPCOMMAND that the handler sorts into events.
	/// </summary>
	public enum ApplicationCommand
	{
		/// <summary>
		/// None matches no constant; every other member equals its APPCOMMAND value, so for example
		/// an id of 14 casts straight to MediaPlayPause.
		/// </summary>
		None = 0,
		BrowserBackward = APPCOMMAND.BROWSER_BACKWARD,
		BrowserForward = APPCOMMAND.BROWSER_FORWARD,
		BrowserRefresh = APPCOMMAND.BROWSER_REFRESH,
		BrowserStop = APPCOMMAND.BROWSER_STOP,
		BrowserSearch = APPCOMMAND.BROWSER_SEARCH,
		BrowserFavorites = APPCOMMAND.BROWSER_FAVORITES,
		BrowserHome = APPCOMMAND.BROWSER_HOME,
		VolumeMute = APPCOMMAND.VOLUME_MUTE,
		VolumeDown = APPCOMMAND.VOLUME_DOWN,
		VolumeUp = APPCOMMAND.VOLUME_UP,
		MediaNexttrack = APPCOMMAND.MEDIA_NEXTTRACK,
		MediaPrevioustrack = APPCOMMAND.MEDIA_PREVIOUSTRACK,
		MediaStop = APPCOMMAND.MEDIA_STOP,
		MediaPlayPause = APPCOMMAND.MEDIA_PLAY_PAUSE,
		LaunchMail = APPCOMMAND.LAUNCH_MAIL,
		LaunchMediaSelect = APPCOMMAND.LAUNCH_MEDIA_SELECT,
		LaunchApp1 = APPCOMMAND.LAUNCH_APP1,
		LaunchApp2 = APPCOMMAND.LAUNCH_APP2,
		BassDown = APPCOMMAND.BASS_DOWN,
		BassBoost = APPCOMMAND.BASS_BOOST,
		BassUp = APPCOMMAND.BASS_UP,
		TrebleDown = APPCOMMAND.TREBLE_DOWN,
		TrebleUp = APPCOMMAND.TREBLE_UP,
	}

	/// <summary>
	/// The keys and mouse buttons held down with a command (Win32 MK_* flags).
	/// </summary>
	[Flags]
	public enum ApplicationVirtualKeyState
	{
		/// <summary>
		/// Each member is a single bit, so several can be held at once: Shift with the left button
		/// is 0x4 | 0x1 = 0x5.
		/// </summary>
		None = 0,
		LeftButton = 0x1,
		RightButton = 0x2,
		Shift = 0x4,
		Control = 0x8,
		MiddleButton = 0x10,
		XButton1 = 0x20,
		XButton2 = 0x40,
	}

	public delegate void MonitorApplicationCommandEventHandler(object sender, MonitorApplicationCommandEventArgs e);
}
