/*
 * Reads an object product. After the shared header come a nested aural block, then placement,
 * slot, catalog and swatch data, and finally fallback keys for newer versions. Three version
 * numbers govern the layout: AuralMaterials and AuralProperties each read their own, and
 * CTProductObject uses the resource version passed down from Parse. Each level throws when its
 * version is above the highest it knows, so an unknown layout stops parsing instead of misreading
 * the fields after it.
 */
using System;
using System.IO;
using System.Text;
using Sims4.GameData.Component;

namespace Sims4.GameData.Resources
{

    public class CTProductObjectResource : CTProductBaseResource
    {
        /// <summary>
        /// A version word followed by exactly three 32-bit values; only versions 0 and 1 are
        /// accepted.
        /// </summary>
        public struct AuralMaterials
        {
            public uint version;
            public uint[] mAuralMaterials;          // get from Guid hash field in AuraDecayTable binary struct

            public void Load(Stream stream)
            {
                using (BinaryReader r = new BinaryReader(stream, Encoding.Unicode, true))
                    Load(r);
            }
            internal void Load(BinaryReader reader)
            {
                this.version = reader.ReadUInt32();
                if (this.version > 1)
                    throw new Exception("Unknown version of AuralMaterials detected. Please update the template.");
                this.mAuralMaterials = new uint[3];             // version 1  
                for (int i = 0; i < 3; i++)
                {
                    this.mAuralMaterials[i] = reader.ReadUInt32();
                }
            }
        }
        /// <summary>
        /// On disk this block starts with the nested AuralMaterials, then its own version (at most
        /// 5) and the quality value, then the fields that later versions add.
        /// </summary>
        public struct AuralProperties
        {
            public AuralMaterials materials;             // version 1 to 5
            public uint version;
            public uint mAuralQuality;
            public uint mAuralAmbientObject;            // null in all objects version 1 to 3   version 2+ (array of enum32 values with count)
            public ulong mAmbienceFileInstanceId;         // version 3   
            public bool isOverrideAmbience;             // version 3    
            public byte auralAmbientObjectCount;        // version 4 + when there is a AuralAmbientObject
            public uint[] secondaryAuralAmbientObject;  // version 4 +  
            public byte unknown;                        // version 5 + maybe byte and value 1
            public void Load(Stream stream)
            {
                using (BinaryReader r = new BinaryReader(stream, Encoding.Unicode, true))
                    Load(r);
            }
            internal void Load(BinaryReader reader)
            {
                // The materials block comes before this struct's own version, so it is read before
                // that version is known.
                this.materials = new AuralMaterials();
                this.materials.Load(reader);            // version 1 to 5 
                this.version = reader.ReadUInt32();
                if (this.version > 5)
                    throw new Exception("Unknown version (" + version + ") of AuralProperties detected. Please update the template.");
                this.mAuralQuality = reader.ReadUInt32();
                // Version 1 stops after the quality value; version 2 adds one 32-bit ambient
                // value.
                if (this.version > 1)                   // version 2+
                {
                    this.mAuralAmbientObject = reader.ReadUInt32();
                    if (this.version > 2)               // version 3 +
                    {
                        // Only version 3 stores a 64-bit id and a boolean (9 bytes); from version
                        // 4 a counted list takes their place.
                        if (this.version == 3)
                        {
                            this.mAmbienceFileInstanceId = reader.ReadUInt64();    // version 3 always zero
                            this.isOverrideAmbience = reader.ReadBoolean();    // version 3 always zero 
                        }
                        else
                        {
                            // The count is one byte, so the mask does not change it. A count of 2
                            // reads 8 more bytes, while a count of 0 leaves
                            // secondaryAuralAmbientObject null.
                            int count = reader.ReadByte();
                            this.auralAmbientObjectCount = (byte)(count & 0xff);              // version 4 + only when mAuralAmbientObject is not zero
                            if (count > 0)
                            {
                                this.secondaryAuralAmbientObject = new uint[this.auralAmbientObjectCount];  // secondary count value 
                                for (int i = 0; i < this.auralAmbientObjectCount; i++)
                                {
                                    this.secondaryAuralAmbientObject[i] = reader.ReadUInt32();
                                }
                            }
                            // Only version 5 reaches this trailing byte, because higher versions
                            // were rejected above.
                            if (this.version > 4)
                            {
                                this.unknown = reader.ReadByte();         // version 5 +
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The object-specific block; its layout depends on the version handed to Load, not on a
        /// version stored inside the block.
        /// </summary>
        public struct CTProductObject
        {
            public AuralProperties auralProperties;
            public uint unused0;
            public uint unused1_BuyCategoryData;
            public uint unused2_RoomCategory;
            public uint mPlacementFlagsHigh;
            public uint mPlacementFlagsLow;
            public ulong mSlotTypeSet;                    // version 1 everything in slot 1
            public byte mSlotDecoSize;                  // version 1 everything in slot 1
            public ulong mCatalogGroup;                   // version 1
            public byte mStateUsage;                    // version 2
            public SwatchColorSet mSwatchColors;        // version 9
            public uint mFenceHeight;                   // version 11 unsure for price instead       
            public bool mIsStackable;                   // version 12
            public bool mCanItemDepreciate;             // version 18     
            public ResourceKeyInstanceFirst mFallBackObjectKey;      // version 24
            public ResourceKeyInstanceFirst mFallBackObjectKey2;     // version 25

            public void Load(Stream stream, uint version)
            {
                using (BinaryReader r = new BinaryReader(stream, Encoding.Unicode, true))
                    Load(r, version);
            }
            internal void Load(BinaryReader reader, uint version)
            {
                // Versions above 26 throw before any byte is consumed, so the reader position is
                // unchanged on that failure.
                if (version > 26)
                    throw new Exception("Unknown version of CTProductObject detected. Please update the template.");
                this.auralProperties = new AuralProperties();
                this.auralProperties.Load(reader);      //version 1 - 5     
                this.unused0 = reader.ReadUInt32();
                this.unused1_BuyCategoryData = reader.ReadUInt32();
                this.unused2_RoomCategory = reader.ReadUInt32();
                this.mPlacementFlagsHigh = reader.ReadUInt32();
                this.mPlacementFlagsLow = reader.ReadUInt32();
                this.mSlotTypeSet = reader.ReadUInt64();                // version 1
                this.mSlotDecoSize = reader.ReadByte();               // version 1
                this.mCatalogGroup = reader.ReadUInt64();               // version 1
                this.mStateUsage = reader.ReadByte();               // version 2
                this.mSwatchColors = new SwatchColorSet();
                // A one-byte color count followed by that many 32-bit colors; zero colors gives an
                // empty array rather than null.
                this.mSwatchColors.usedColorCount = reader.ReadByte();        // version 9, the object can define zero colors
                this.mSwatchColors.rawData = new uint[this.mSwatchColors.usedColorCount];
                for (int i = 0; i < this.mSwatchColors.usedColorCount; i++)
                {
                    this.mSwatchColors.rawData[i] = reader.ReadUInt32();
                }
                this.mFenceHeight = reader.ReadUInt32();                // version 11
                // Each flag is one byte and reads as true for any nonzero value.
                this.mIsStackable = reader.ReadByte() > 0;               // version 12
                this.mCanItemDepreciate = reader.ReadByte() > 0;        // version 18
                // The fallback keys depend on version here: 25 reads one 16-byte key, 26 reads
                // two, and anything lower reads neither and leaves both at their defaults.
                if (version >= 25)
                {
                    this.mFallBackObjectKey = new ResourceKeyInstanceFirst(reader.ReadUInt64(), reader.ReadUInt32(), reader.ReadUInt32());  // version 24+
                    if (version > 25)
                    {
                        this.mFallBackObjectKey2 = new ResourceKeyInstanceFirst(reader.ReadUInt64(), reader.ReadUInt32(), reader.ReadUInt32());  // version 25+
                    }
                }
            }
        }

        /// <summary>
        /// Kept as a field so Parse can call Load on it in place; the Object property returns a
        /// copy of the struct, so loading through the property would be lost.
        /// </summary>
        private CTProductObject _object;
        public CTProductObject Object
        {
            get { return this._object; }
            set { this._object = value; }
        }

        public CTProductObjectResource(string filename) : base(filename) { }
        public CTProductObjectResource(Stream stream, CTProductBaseResource common = null) : base(stream, common) { }

        /// <summary>
        /// The header is read or copied first, then the object block is read from the current
        /// stream position using the resulting Version; when a common resource is given, that
        /// version comes from common.
        /// </summary>
        protected override void Parse(BinaryReader r, CTProductBaseResource common)
        {
            base.Parse(r, common);
            this._object.Load(r, this.Version);
        }

        
    }
}
