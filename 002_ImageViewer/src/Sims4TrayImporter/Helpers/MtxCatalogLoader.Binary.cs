using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Sims4.Common;
using Sims4.Common.Enums;
using Sims4.GameData.Component;

namespace Sims4TrayImporter.Helpers
{
    public sealed partial class MtxCatalogLoader
    {
        /// <summary>
        /// Reads the binary form that MtxCatalogWriter writes. A stream that does not open with its
        /// magic is parsed as text, from where it stood.
        /// </summary>
        public MtxCatalog Load(Stream stream)
        {
            long start = stream.Position;
            using (var r = new BinaryReader(stream, Encoding.UTF8, true))
            {
                if (stream.Length - start < 4 || r.ReadUInt32() != MtxCatalogWriter.BinaryMagic)
                {
                    stream.Position = start;
                    return LoadFromText(stream);
                }

                var catalog = new MtxCatalog(r.ReadInt32(), 0, 0);

                // Items store their pack id, so the table is keyed by id. As in the text form,
                // packs with a positive id are registered.
                var packs = new Dictionary<short, PackData>();
                for (int i = r.ReadInt32(); i > 0; i--)
                {
                    var pack = new PackData { name = r.ReadString(), id = r.ReadInt32(), order = r.ReadInt32() };
                    packs[(short)pack.id] = pack;
                }
                Pack.Update(packs.Values.Where(k => k.id > 0).Select(k => new GamePackIDEx { Name = k.name, Value = (GamePackID)(short)k.id, Order = k.order }));

                var sections = new MtxItemCollection[3];
                for (int s = 0; s < sections.Length; s++)
                {
                    short version = r.ReadInt16();
                    int count = r.ReadInt32();
                    sections[s] = new MtxItemCollection(version, count, r.ReadString());
                    r.ReadInt32(); // Reserved

                    for (int i = 0; i < count; i++)
                    {
                        short id = r.ReadInt16();
                        var item = new MtxItem(packs.TryGetValue(id, out PackData pack) ? new GamePackIDEx { Name = pack.name, Value = (GamePackID)id, Order = pack.order } : (GamePackID)id, r.ReadInt16(), r.ReadUInt64())
                        {
                            RemapId = r.ReadUInt32(),
                            NameKey = new LocalizationKey(r.ReadUInt32()),
                            DescriptionKey = new LocalizationKey(r.ReadUInt32())
                        };

                        // An item without object keys reads back with null, as in the text form.
                        int keyCount = r.ReadInt32();
                        if (keyCount > 0)
                            item.ObjectKeys = new List<ResourceKeyInstanceFirst>(keyCount);
                        for (int k = 0; k < keyCount; k++)
                            item.ObjectKeys.Add(new ResourceKeyInstanceFirst(r.ReadUInt64(), r.ReadUInt32(), r.ReadUInt32()));

                        sections[s].Items.Add(item);
                    }
                }

                catalog.CreateASim = sections[0];
                catalog.BuyMode = sections[1];
                catalog.BuildMode = sections[2];

                // The groups are rebuilt from the items' catalog group ids.
                catalog.CatalogGroups = new MtxGroupCollection();
                foreach (var collection in catalog.All)
                    RecreateGroups(collection, catalog.CatalogGroups);

                return catalog;
            }
        }
    }
}
