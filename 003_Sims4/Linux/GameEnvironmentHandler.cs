using Sims4.Runtime.Handlers;
using System;

namespace Sims4.Common.Linux
{
	/// <summary>
	/// The Linux handler that <see cref="Sims4.GameEnvironment"/> loads from the platform assembly
	/// Sims4.Common.Linux.
	/// </summary>
	internal class GameEnvironmentHandler : IGameEnvironmentHandler
	{
		/// <summary>
		/// Gets the user's Documents folder, as the platform names it.
		/// </summary>
		public string GetDocumentsFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
		}
	}
}
