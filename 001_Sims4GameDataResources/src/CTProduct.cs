/*
 * Reads the catalog product header that the build and buy resources share: a versioned block of
 * keys, price, style keys, pack data, tag indices and tooltip tags. Load(Stream) wraps the stream
 * in a reader and delegates to Load(BinaryReader), which the resource classes call directly so the
 * header is read at the same position as their own fields. Because this is a struct, it has to be
 * loaded through a field or a variable; loading a copy obtained through a property discards the
 * result.
 */
using System;
using System.IO;
using System.Text;
using Sims4.Common.Enums;
using Sims4.GameData.Component;

namespace Sims4.GameData.Resources
{
    public struct CTProduct
    {
        /// <summary>
        /// On disk each item is 6 bytes: the 16-bit tag, then the 32-bit value.
        /// </summary>
        public struct ObjectTooltipTagItem
        {
            public ushort mLocalizedStringTag;
            public uint mValue;
        }
        public struct ObjectTooltipTagItemArray
        {
            public uint count;
            public ObjectTooltipTagItem[] items;
        }
        /// <summary>
        /// value holds 32-bit entries even when the file stores 16-bit ones, so callers see one
        /// shape across versions; count mirrors the array length.
        /// </summary>
        public struct UINT32Array
        {
            public uint count;
            public uint[] value;
        }
        public uint versionCTProduct;                // version 1
        public uint mNameKey;                        // version 1
        public uint mDescriptionKey;                 // version 1
        public uint mSimoleonPrice;                  // version 1
        public ulong mThumbnailHash;                  // version 1
        public uint mDevCategoryFlags;               // version 1
        public ResourceKeyInstanceFirstArray mStyleKeySet;    // version 1
        public GamePackID mPackID;                   // version 10
        public PackFlags mPackFlags;                 // version 10
        public byte[] mReserved_set_to_0;            // version 10 
        public byte unused2;            // version 4  
        public byte unused3;            // version 7 only if unused2 is > 0
        public UINT32Array tagsIndex;               // version 11 - 18 increased from UInt16. 
        public ObjectTooltipTagItemArray mObjectTooltipTags;  // version 12
        public uint mGameplayLockedDescriptionKey;   // version 13
        public uint mGameplayUnlockedDescriptionKey; // version 14
        public ushort mSwatchColorsSortPriority;     // version 15
        public ulong mVariantThumbImageHash;          // version 19

        public void Load(Stream stream)
        {
            // leaveOpen keeps the caller's stream open; the Unicode encoding has no effect because
            // only numeric fields are read.
            using (BinaryReader r = new BinaryReader(stream, Encoding.Unicode, true))
                Load(r);
        }
        internal void Load(BinaryReader reader)
        {
            this.versionCTProduct = reader.ReadUInt32();       // version 1
            // Versions above 19 are rejected outright; the later-version fields below are still
            // read for every accepted version.
            if (this.versionCTProduct > 19)
                throw new Exception("Unknown version of CTProduct detected. Please update the template.");
            this.mNameKey = reader.ReadUInt32();               // version 1
            this.mDescriptionKey = reader.ReadUInt32();        // version 1
            this.mSimoleonPrice = reader.ReadUInt32();         // version 1
            this.mThumbnailHash = reader.ReadUInt64();          // version 1            
            this.mDevCategoryFlags = reader.ReadUInt32();      // version 1
            this.mStyleKeySet = new ResourceKeyInstanceFirstArray();                                              // version 1
            // The style key count is a single byte, so there are at most 255 keys of 16 bytes
            // each; C# evaluates constructor arguments left to right, which keeps the 64-bit part
            // read before the two 32-bit parts.
            this.mStyleKeySet.count = reader.ReadByte();
            this.mStyleKeySet.key = new ResourceKeyInstanceFirst[this.mStyleKeySet.count];
            for (int i = 0; i < this.mStyleKeySet.count; i++)
            {
                this.mStyleKeySet.key[i] = new ResourceKeyInstanceFirst(reader.ReadUInt64(), reader.ReadUInt32(), reader.ReadUInt32());          // version 1
            }
            // Versions 10 and up store 12 bytes here (a 16-bit pack id, a flags byte and nine
            // reserved bytes). Older versions store one byte and, only when it is nonzero, a
            // second one; for example, version 9 with a zero byte goes straight on to the tag
            // count.
            if (this.versionCTProduct >= 10)
            {
                this.mPackID = (GamePackID)reader.ReadInt16();              // version 10 guessing the type here. could be longer.                        
                this.mPackFlags = (PackFlags)reader.ReadByte();             // version 10 guessing the type here. could be longer.  
                this.mReserved_set_to_0 = reader.ReadBytes(9);              // version 10 guessing the type here. could be longer.    
            }
            else
            {
                this.unused2 = reader.ReadByte();                      // version 3 and 4
                if (this.unused2 > 0)
                    this.unused3 = reader.ReadByte();                  // version 6 and 7 condition unused2 > 0
            }
            // From version 11 each tag index is 4 bytes; before that each is 2 bytes and is
            // widened to 32 bits. A count of 5 therefore needs 20 or 10 bytes.
            if (this.versionCTProduct >= 11)
            {
                this.tagsIndex = new UINT32Array { count = reader.ReadUInt32() };          // version 11+
                EnsureAvailable(reader, this.tagsIndex.count, 4);
                this.tagsIndex.value = new uint[this.tagsIndex.count];
                for (int i = 0; i < this.tagsIndex.count; i++)
                {
                    this.tagsIndex.value[i] = reader.ReadUInt32();     // version 11 to 18 array of UINT32
                }
            }
            else
            {
                this.tagsIndex = new UINT32Array { count = reader.ReadUInt32() };          // version 5 and 9   
                EnsureAvailable(reader, this.tagsIndex.count, 2);
                this.tagsIndex.value = new uint[this.tagsIndex.count];
                for (int i = 0; i < this.tagsIndex.count; i++)
                {
                    this.tagsIndex.value[i] = reader.ReadUInt16();     // version 5 to 10 array of UINT16
                }
            }
            // The tooltip tag count is checked at 6 bytes per entry before allocation, so a
            // seekable stream with too few bytes fails before a large array is created.
            this.mObjectTooltipTags = new ObjectTooltipTagItemArray { count = reader.ReadUInt32() }; // version 12+
            EnsureAvailable(reader, this.mObjectTooltipTags.count, 6);
            this.mObjectTooltipTags.items = new ObjectTooltipTagItem[this.mObjectTooltipTags.count];
            for (int i = 0; i < this.mObjectTooltipTags.count; i++)
            {
                this.mObjectTooltipTags.items[i].mLocalizedStringTag = reader.ReadUInt16();
                this.mObjectTooltipTags.items[i].mValue = reader.ReadUInt32();
            }
            this.mGameplayLockedDescriptionKey = reader.ReadUInt32();    // version 13+
            this.mGameplayUnlockedDescriptionKey = reader.ReadUInt32();  // version 14+
            this.mSwatchColorsSortPriority = reader.ReadUInt16();        // version 15+
            this.mVariantThumbImageHash = reader.ReadUInt64();            // version 19+
        }
        /// <summary>
        /// Throws EndOfStreamException when a seekable stream cannot hold count elements of
        /// elementSize bytes; a count of zero or less and non-seekable streams are not checked.
        /// </summary>
        private static void EnsureAvailable(BinaryReader reader, long count, int elementSize)
        {
            Stream stream = reader.BaseStream;
            if (stream.CanSeek && count > 0 && count * elementSize > stream.Length - stream.Position)
                throw new EndOfStreamException();
        }
    }
}
