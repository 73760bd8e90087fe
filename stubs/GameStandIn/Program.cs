// Stand-in for the game's installer (see README): writes a stand-in installation folder and the
// user folder, and registers the installation as the installer does.
using System;
using System.IO;

namespace GameStandIn
{
	static class Program
	{
		/// <summary>
		/// GameStandIn.exe &lt;folder&gt; [locale]: writes the installation into &lt;folder&gt;/install, the
		/// user folder into Documents/Electronic Arts/&lt;the game's folder name for the locale&gt;, and
		/// registers Install Dir and Locale (default en_US).
		/// </summary>
		static int Main(string[] args)
		{
			if (args.Length < 1 || args.Length > 2)
			{
				Console.Error.WriteLine("Usage: GameStandIn.exe <folder> [locale, e.g. en_US or fr_FR]");
				return 1;
			}
			string installDir = Path.Combine(Path.GetFullPath(args[0]), "install");
			string locale = args.Length > 1 ? args[1] : "en_US";
			string userDir = StandInGame.GetUserFolder(locale);
			StandInGame.WriteInstallation(installDir);
			StandInGame.WriteUserFolder(userDir);
			Console.WriteLine("Installation: " + installDir);
			Console.WriteLine("User folder:  " + userDir);
			try
			{
				StandInGame.Register(installDir, locale);
			}
			catch (Exception e) when (e is UnauthorizedAccessException || e is IOException || e is System.Security.SecurityException)
			{
				Console.Error.WriteLine("Not registered (" + e.Message + "); set the game folder in File > Settings instead.");
				return 2;
			}
			Console.WriteLine("Registered:   HKLM\\SOFTWARE\\Maxis\\The Sims 4: Install Dir, Locale = " + locale);
			return 0;
		}
	}
}
