using Sims4.GameSetup;
using Sims4.Runtime.Handlers;
using System;
using System.IO;
using System.Reflection;

namespace Sims4
{
	/// <summary>
	/// Represents the <see cref="Sims4.GameEnvironment"/> object
	/// </summary>
	public static class GameEnvironment
	{
		/// <summary>
		/// Loaded once in the static constructor and never replaced; null when no platform assembly
		/// or handler type could be found.
		/// </summary>
		private static readonly IGameEnvironmentHandler _handler;
		private static string _docsOverride;
		private static bool? _is64bitOverride;

		static GameEnvironment()
		{
			if (_handler == null)
			{
				_handler = GetHandler();
			}
		}

		/// <summary>
		/// Gets the OS platform of the client.
		/// </summary>
		public static GamePlatform OSPlatform
		{
			get { return GamePlatform.OSPlatform; }
		}

		/// <summary>
		/// Gets the OS platform identifier of the client.
		/// </summary>
		public static GamePlatformID Platform
		{
			get { return GamePlatform.OSPlatform.Platform; }
		}

		/// <summary>
		/// Gets whether the client should run in 64-bit mode.
		/// </summary>
		/// <remarks>
		/// If <c>true</c> only use 64-bit code in the client.
		/// </remarks>
		public static bool Is64Bit
		{
			// An explicit value from Setup wins, even false on a 64-bit OS; null falls back to the
			// OS bitness.
			get { return _is64bitOverride ?? Environment.Is64BitOperatingSystem; }
		}

		/// <summary>
		/// Gets whether the OS can support 64-bit processes.
		/// </summary>
		/// <remarks>
		/// If <c>true</c> and Is64Bit is <c>false</c> the client will be in 32-bit mode because of the setup parameters.
		/// </remarks>
		public static bool Support64Bit
		{
			get { return Environment.Is64BitOperatingSystem; }
		}

		/// <summary>
		/// Gets the physical file path for the user's Documents directory.
		/// </summary>
		/// <remarks>
		/// Implementations of <see cref="IGameEnvironmentHandler"/> may change the behavior of this function.
		/// </remarks>
		/// <returns>The physical file path for the user's Documents directory.</returns>
		public static string GetDocumentsFolder()
		{
			// Precedence is override, then the loaded handler, then the built-in per-platform
			// default.
			if (_docsOverride == null)
			{
				if (_handler != null)
				{
					return _handler.GetDocumentsFolder();
				}
				else if (Platform == GamePlatformID.Windows)
				{
					return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}
				else if (Platform == GamePlatformID.MacOS)
				{
					// On macOS the personal folder is the home directory, so the Documents
					// subfolder is appended.
					return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Documents");
				}
				else
				{
					// Other platforms without a handler get an empty string, not null, so callers
					// must check for empty.
					return "";
				}
			}
			else
			{
				return _docsOverride;
			}
		}

		/// <summary>
		/// Sets up client environment services.
		/// </summary>
		/// <param name="setupParams">
		/// A structure that contains setup parameters that will be applied to the environment.
		/// </param>
		public static void Setup(SetupParams setupParams)
		{
			// Blank or whitespace-only paths are stored as null so they fall through to the
			// handler or platform default instead of becoming an override.
			if (string.IsNullOrWhiteSpace(setupParams.Documents))
			{
				setupParams.Documents = null;
			}

			_docsOverride = setupParams.Documents;
			// A null Is64Bit clears any earlier override rather than keeping it.
			_is64bitOverride = setupParams.Is64Bit;
		}

		/// <summary>
		/// Resets all custom game environment settings back to system defaults.
		/// </summary>
		public static void Reset()
		{
			_docsOverride = null;
			_is64bitOverride = null;
		}

		private static string GetPlatformName(GamePlatformID platform, bool noArchitecture = false)
		{
			// Only identifiers 0 to 5 are accepted; anything else throws before the switch.
			if ((int)platform < 0 || (int)platform > 5)
				throw new ArgumentOutOfRangeException("platform", platform, "Unsupported platform identifier.");

			switch (platform)
			{
				case GamePlatformID.Windows:
					return "Win";
				case GamePlatformID.MacOS:
					// The noArchitecture form is used for the namespace, so a 64-bit macOS process
					// loads assembly Sims4.Common.MacOS64 but looks up type
					// Sims4.Common.MacOS.GameEnvironmentHandler.
					return (noArchitecture || !Environment.Is64BitProcess) ? "MacOS" : "MacOS64";
				default:
					return platform.ToString();
			}
		}


		private static IGameEnvironmentHandler GetHandler()
		{
			try
			{
				GamePlatformID platformId = GamePlatform.OSPlatform.Platform;
				AssemblyName platformAssemblyName = new AssemblyName("Sims4.Common." + GetPlatformName(platformId, false));
				// The platform assembly must carry the same version as this assembly or the load
				// fails.
				platformAssemblyName.Version = Assembly.GetExecutingAssembly().GetName().Version;

				Assembly platformAssembly = Assembly.Load(platformAssemblyName);
				if (platformAssembly != null)
				{
					Type handlerType = platformAssembly.GetType(string.Format("Sims4.Common.{0}.{1}", GetPlatformName(platformId, true), "GameEnvironmentHandler"), false);
					if (handlerType != null)
					{
						// The true argument allows a non-public parameterless constructor.
						return (IGameEnvironmentHandler)Activator.CreateInstance(handlerType, true);
					}
				}
			}
			catch { }

			return null;
		}

		/// <summary>
		/// Contains the parameters applied by <see cref="Setup"/>.
		/// </summary>
		public struct SetupParams
		{
			/// <summary>
			/// Gets or sets the Documents directory override.
			/// </summary>
			public string Documents
			{
				get;
				set;
			}

			/// <summary>
			/// Gets or sets the 64-bit mode override.
			/// </summary>
			public bool? Is64Bit
			{
				get;
				set;
			}
		}
	}
}
