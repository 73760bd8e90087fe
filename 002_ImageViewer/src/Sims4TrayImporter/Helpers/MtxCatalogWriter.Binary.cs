using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Sims4TrayImporter.PackData;

namespace Sims4TrayImporter.Helpers
{
    public sealed partial class MtxCatalogWriter
    {
        /// <summary>
        /// "MTXB" read as a little-endian uint. It opens the binary form, so MtxCatalogLoader can
        /// tell it from the text form.
        /// </summary>
        internal const uint BinaryMagic = 0x4258544D;

        /// <summary>
        /// Writes the fields of the text form in the same order: the index version and the pack
        /// table, then for the CAS, BUY and BUILD sections their version, count, game version,
        /// reserved value and items. Strings are length-prefixed UTF-8. The stream is left open.
        /// </summary>
        private void SaveBinary(Stream stream, List<MtxItem> casParts, List<MtxItem> buyParts, List<MtxItem> buildParts)
        {
            if (!MtxCatalogUtilities.TryGetGameVersionFromDefaultINI(out string gameVersion))
                gameVersion = "1.0.0.0";

            // The packs of the text form's Packs entry; a failure while listing them leaves the
            // table empty.
            var packs = new List<PackInfo>();
            try
            {
                packs.AddRange(PackInfo.GetPackInfos().Where(k => k.packName != null && k.packName.Length == 4 && (int)k.PackId != -1).OrderBy(k => k.packName));
            }
            catch { }

            using (var w = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                w.Write(BinaryMagic);
                w.Write(3);
                w.Write(packs.Count);
                foreach (var pack in packs)
                {
                    w.Write(pack.packName);
                    w.Write((int)pack.PackId);
                    w.Write(pack.ReleaseOrder);
                }

                foreach (var parts in new[] { casParts, buyParts, buildParts })
                {
                    w.Write((short)3);
                    w.Write(parts.Count);
                    w.Write(gameVersion);
                    w.Write(0);
                    foreach (MtxItem part in parts)
                    {
                        w.Write((short)part.PackId.Value);
                        w.Write(part.Reserved);
                        w.Write(part.CatalogGroupId);
                        w.Write(part.RemapId);
                        w.Write(part.NameKey.Key);
                        w.Write(part.DescriptionKey.Key);
                        w.Write(part.ObjectKeys?.Count ?? 0);
                        for (int i = 0; i < (part.ObjectKeys?.Count ?? 0); i++)
                        {
                            w.Write(part.ObjectKeys[i].Instance);
                            w.Write(part.ObjectKeys[i].Type);
                            w.Write(part.ObjectKeys[i].Group);
                        }
                    }
                }
            }
        }
    }
}
