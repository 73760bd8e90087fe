using System;
using System.IO;
using Sims4.GameSetup;

namespace Sims4TrayImporter.Helpers
{
    internal static class MtxCatalogUtilities
    {
        /// <summary>
        /// Reads the gameversion entry that follows the [Version] heading of the installation's
        /// Game/Bin/Default.ini. Returns false when the folder, the file or the entry cannot be
        /// read.
        /// </summary>
        public static bool TryGetGameVersionFromDefaultINI(out string gameVersion)
        {
            gameVersion = null;
            try
            {
                string text = File.ReadAllText(Path.Combine(GameInfoBasic.Default.InstallDir, "Game", "Bin", "Default.ini"));
                int idxSections = text.IndexOf("[Version]", StringComparison.InvariantCultureIgnoreCase);
                int idxVersion = text.IndexOf("gameversion", idxSections, StringComparison.InvariantCultureIgnoreCase);

                if (idxVersion == -1)
                    return false;

                int idxEnd = idxVersion + "gameversion".Length;
                for (; (text[idxEnd] != '\r') && (text[idxEnd] != '\n'); ++idxEnd) ;

                gameVersion = text.Substring(idxVersion, idxEnd - idxVersion).Split('=')[1].Trim();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
