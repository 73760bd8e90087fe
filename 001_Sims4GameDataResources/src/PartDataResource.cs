/*
 * Parses a binary part-definition resource of format versions 26 through 42 into read-only values.
 * Both constructors hand off to Load, so an instance is fully read when it is built. Load first
 * jumps ahead by the header's size field to read a table of resource keys, then returns and reads
 * the body field by field; later versions add fields or widen existing ones. Many properties keep
 * only a single byte, which is used as an index into that key table when the property is read.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using Sims4.GameData.Enums;
using Sims4.GameData.Component;
using Sims4.Common.Enums;

namespace Sims4.GameData.Resources
{
    /// <summary>
    /// Decoded values live in private fields. The public properties return them unchanged, except
    /// the key getters, which look up keyTable.key by the stored byte.
    /// </summary>
    public class PartDataResource
    {
        /// <summary>
        /// Reads from the stream's current position. The stream must allow Seek and setting
        /// Position, and it is left open afterwards.
        /// </summary>
        public PartDataResource(Stream stream)
        {
            Load(stream);
        }

        /// <summary>
        /// Opens the file read-only and closes it when parsing ends, including when parsing throws.
        /// </summary>
        public PartDataResource(string filename)
        {
            Load(filename);
        }

        #region - Helper classes and structs

        /// <summary>
        /// Read from a single byte, so each of the eight bits has a named member, and several can
        /// be set at once.
        /// </summary>
        [Flags]
        public enum ParmFlags : byte
        {
            none = 0,
            not_used_was_DefaultForBodyType = 1,
            DefaultThumbnailPart = 2,
            AllowForCASRandom = 4,
            ShowInUI = 8,
            ShowInSimInfoPanel = 16,
            ShowInCasDemo = 32,
            AllowForLiveRandom = 64,
            RestrictOppositeGender = 128
        }

        /// <summary>
        /// Only the low three bits have meanings; the other five are placeholder members.
        /// </summary>
        [Flags]
        public enum ParmFlags2 : byte
        {
            none = 0,
            RestrictOppositeFrame = 1,
            DefaultForBodyTypeMale = 2,
            DefaultForBodyTypeFemale = 4,
            not_used_1 = 8,
            not_used_2 = 0x10,
            not_used_3 = 0x20,
            not_used_4 = 0x40,
            not_used_5 = 0x80,

            /// <summary>
            /// Union of the five placeholder bits: 0x08 + 0x10 + 0x20 + 0x40 + 0x80 = 0xF8. Masking
            /// with its complement keeps only the three named bits.
            /// </summary>
            not_used = 0xF8
        }

        /// <summary>
        /// Ages take bits 0 to 6 and genders bits 12 and 13, and a value can combine several of
        /// each. For example, Age_Adult | Gender_Female = 0x20 | 0x2000 = 0x00002020.
        /// </summary>
        [Flags]
        public enum AgeGenderFlags : uint
        {
            none  = 0,
            Age_Baby = 0x00000001,
            Age_Toddler = 0x00000002,
            Age_Child = 0x00000004,
            Age_Teen = 0x00000008,
            Age_YoungAdult = 0x00000010,
            Age_Adult = 0x00000020,
            Age_Elder = 0x00000040,
            reserved_1_1 = 0x00000080,
            reserved_1_2 = 0x00000100,
            reserved_1_3 = 0x00000200,
            reserved_1_4 = 0x00000400,
            reserved_1_5 = 0x00000800,
            /// <summary>
            /// Union of bits 7 to 11: 0x80 + 0x100 + 0x200 + 0x400 + 0x800 = 0xF80.
            /// </summary>
            reserved_1  = 0x00000F80,
            Gender_Male = 0x00001000,
            Gender_Female = 0x00002000,
            reserved_2_1 = 0x00004000,
            reserved_2_2 = 0x00008000,
            reserved_2_3 = 0x00010000,
            reserved_2_4 = 0x00020000,
            reserved_2_5 = 0x00040000,
            reserved_2_6 = 0x00080000,
            reserved_2_7 = 0x00100000,
            reserved_2_8 = 0x00200000,
            reserved_2_9 = 0x00400000,
            reserved_2_10 = 0x00800000,
            reserved_2_11 = 0x01000000,
            reserved_2_12 = 0x02000000,
            reserved_2_13 = 0x04000000,
            reserved_2_14 = 0x08000000,
            reserved_2_15 = 0x10000000,
            reserved_2_16 = 0x20000000,
            reserved_2_17 = 0x40000000,
            reserved_2_18 = 0x80000000,
            reserved_2 = 0xFFFFF000
        }

        /// <summary>
        /// Only the top two bits are named. Any other bits present in the file survive the cast as
        /// unnamed values.
        /// </summary>
        [Flags]
        public enum OccultBitField : uint
        {
            none = 0x00000000,
            Alien = 0x40000000,
            Human = 0x80000000
        }

        /// <summary>
        /// Version from the header, not exposed. The parsing steps test the local copy u instead.
        /// </summary>
        private uint version;
        /// <summary>
        /// Byte distance from the end of this field to the key table. Load uses it once to seek
        /// there.
        /// </summary>
        private uint dataSize;

        /// <summary>
        /// Table of 16-byte keys that the byte-sized key fields index into. Replacing it through
        /// the setter changes what every key getter returns.
        /// </summary>
        private ResourceKeyInvertedArray keyTable;
        public ResourceKeyInvertedArray KeyTable { get { return keyTable; } set { keyTable = value; } }

        /// <summary>
        /// Count read from the file. When it is zero, Presets stays null rather than an empty
        /// array.
        /// </summary>
        private uint numPresets;

        private Preset[] mPresets;
        public Preset[] Presets { get { return mPresets; } }

        public struct Preset
        {
            /// <summary>
            /// Filled from a 32-bit read in Load, so the upper 32 bits are always zero.
            /// </summary>
            public ulong mComplateId;
            public byte numParams;
            public PresetParam[] mParams;
        }

        /// <summary>
        /// Decides how many bytes follow a parameter's type byte: 4 for TYPE_UINT32, TYPE_FLOAT and
        /// TYPE_REF, and 16 for TYPE_RESKEY.
        /// </summary>
        public enum eType : int
        {
            TYPE_UINT32 = 1,
            TYPE_FLOAT = 2,
            TYPE_RESKEY = 3,
            TYPE_REF = 4
        }

        public struct PresetParam
        {
            public uint paramNameId;
            public eType paramType;
            /// <summary>
            /// Holds a boxed uint, float or ResourceKeyInverted, chosen by paramType. It stays null
            /// when the type byte matches none of the enum members.
            /// </summary>
            public object val;
        }

        /// <summary>
        /// Length-prefixed UTF-16 text. sizeLow and sizeHigh hold the byte count in a 7-bit
        /// continuation form, and text holds half that many chars.
        /// </summary>
        public struct ManagedString
        {
            public byte sizeLow;
            public byte sizeHigh;
            public char[] text;

            public override string ToString()
            {
                return new String(text);
            }
        }

        [DebuggerDisplay("[{category}] {tagValue}")]
        public struct Tag32
        {
            public TagCategory category;

            public Tag tagValue;
        }

        [DebuggerDisplay("count: {tagCount}")]
        public struct TagMultimap32
        {
            /// <summary>
            /// Equals tags.Length after loading, because the array is allocated from the same count
            /// read from the file.
            /// </summary>
            public uint tagCount;

            public Tag32[] tags;
        }

        #endregion

        private ManagedString mName;
        public string Name { get { return mName.ToString(); } }

        private float mDisplayIndex;
        public float DisplayIndex { get { return mDisplayIndex; } }

        private ushort mSecondaryDisplayIndex;
        public ushort SecondaryDisplayIndex { get { return mSecondaryDisplayIndex; } }

        private uint mPrototypeId;
        public uint PrototypeId { get { return mPrototypeId; } }

        private uint mAuralMaterialHash;
        public uint AuralMaterialHash { get { return mAuralMaterialHash; } }

        private ParmFlags mPartFlags1;
        private ParmFlags2 mPartFlags2;
        /// <summary>
        /// All three are 64-bit values. Before version 41, ExcludePartFlags2 is absent and stays
        /// zero. Before version 36, ExcludeModifierRegionFlags comes from a 32-bit field widened to
        /// 64 bits.
        /// </summary>
        private ulong mExcludePartFlags1;
        private ulong mExcludePartFlags2;
        private ulong mExcludeModifierRegionFlags;
        public ParmFlags PartFlags { get { return mPartFlags1; } }
        public ParmFlags2 PartFlags2 { get { return mPartFlags2; } }
        public ulong ExcludePartFlags { get { return mExcludePartFlags1; } }
        public ulong ExcludePartFlags2 { get { return mExcludePartFlags2; } }
        public ulong ExcludeModifierRegionFlags { get { return mExcludeModifierRegionFlags; } }

        private TagMultimap32 mTags;
        public TagMultimap32 Tags { get { return mTags; } }

        private uint mDepricated_SimoleonPrice;
        public uint Depricated_SimoleonPrice { get { return mDepricated_SimoleonPrice; } }

        private uint mPartTitleKey;
        private uint mPartDescKey;
        /// <summary>
        /// Both return the raw 32-bit keys as stored; no lookup happens here.
        /// </summary>
        public uint Title { get { return mPartTitleKey; } }
        public uint Description { get { return mPartDescKey; } }

        private byte mbUniqueTextureSpace;
        public byte bUniqueTextureSpace { get { return mbUniqueTextureSpace; } }

        private Sims4.GameData.Enums.BodyType mBodyType;
        public Sims4.GameData.Enums.BodyType BodyType { get { return mBodyType; } }

        private int mBodySubType;
        public int BodySubType { get { return mBodySubType; } }

        private AgeGenderFlags mAgeGender;
        public AgeGenderFlags AgeAndGender { get { return mAgeGender; } }

        /// <summary>
        /// Present only from version 32 and zero before that; it is not exposed.
        /// </summary>
        private uint reserved_set_to_1;

        /// <summary>
        /// Pack fields exist only from version 34. Older files carry one or two filler bytes
        /// instead, and these fields keep their defaults.
        /// </summary>
        private GamePackID mPackID;
        private PackFlags mPackFlags;
        /// <summary>
        /// The nine bytes after the pack flags. Null for versions below 34.
        /// </summary>
        private byte[] mReserved_set_to_0;
        public GamePackID PackID { get { return mPackID; } }
        public PackFlags PackFlags { get { return mPackFlags; } }

        /// <summary>
        /// Stored only for versions below 34 and not exposed.
        /// </summary>
        private byte unused2;
        private byte unused3;

        private SwatchColorSet mSwatchColors;
        public SwatchColorSet SwatchColors { get { return mSwatchColors; } }

        /// <summary>
        /// Index into keyTable.key. The getter throws IndexOutOfRangeException unless the stored
        /// byte is below the key table's count.
        /// </summary>
        private byte mBuffResKey;
        public ResourceKeyInverted BuffResKey { get { return keyTable.key[mBuffResKey]; } }

        private byte mVariantThumbKey;
        public ResourceKeyInverted VariantThumbnailKey { get { return keyTable.key[mVariantThumbKey]; } }

        private ulong mVoiceEffectHash;
        public ulong VoiceEffectHash { get { return mVoiceEffectHash; } }

        /// <summary>
        /// Every file that loads has zero or 3 here, because any other nonzero count makes Load
        /// throw. Before version 30 it stays zero.
        /// </summary>
        private byte mUsedMaterialCount;
        public byte UsedMaterialCount { get { return mUsedMaterialCount; } }

        public struct MaterialSet
        {
            public uint upperBodyHash;
            public uint lowerBodyHash;
            public uint shoesHash;
        }
        /// <summary>
        /// Filled only when UsedMaterialCount is 3; otherwise all three hashes stay zero.
        /// </summary>
        private MaterialSet mAuralMaterialSet;
        public MaterialSet AuralMaterialSet { get { return mAuralMaterialSet; } }

        /// <summary>
        /// Read from version 31. OppositeGenderPart is read from version 38 and FallbackPart from
        /// version 39, and each stays zero in older files.
        /// </summary>
        private OccultBitField mHideForOccultFlags;
        public OccultBitField HideForOccultFlags { get { return mHideForOccultFlags; } }
        private ulong mOppositeGenderPart;
        public ulong OppositeGenderPart { get { return mOppositeGenderPart; } }
        private ulong mFallbackPart;
        public ulong FallbackPart { get { return mFallbackPart; } }

        private byte mNakedKey;
        public ResourceKeyInverted NakedKey { get { return keyTable.key[mNakedKey]; } }

        private byte mParentKey;
        public ResourceKeyInverted ParentKey { get { return keyTable.key[mParentKey]; } }

        private int mSortLayer;
        public int SortLayer { get { return mSortLayer; } }

        /// <summary>
        /// One byte, so a part has at most 255 levels. When the count is zero, mLODs is an empty
        /// array, not null.
        /// </summary>
        private byte numLODs;
        public struct LOD
        {
            public byte level;
            /// <summary>
            /// Four bytes stored as read. Nothing in this class interprets them.
            /// </summary>
            public uint unused;

            public byte numAssets;
            /// <summary>
            /// Each asset takes 12 bytes: three 32-bit integers read in the order sorting,
            /// specLevel, castShadow.
            /// </summary>
            public LODAsset[] assets;

            public byte numLodKeys;
            /// <summary>
            /// Raw bytes read as they are; numLodKeys is the count from the file.
            /// </summary>
            public byte[] lodKey;
        }
        private LOD[] mLODs;
        public LOD[] LODs { get { return mLODs; } }

        public struct LODAsset
        {
            public int sorting;
            public int specLevel;
            public int castShadow;
        }

        private byte numSlotKeys;
        /// <summary>
        /// BinaryReader.ReadBytes returns fewer bytes than requested if the stream ends early. The
        /// array length therefore shows what was actually read.
        /// </summary>
        private byte[] mSlotKey;
        public byte[] SlotKey { get { return mSlotKey; } }

        private byte mDiffuseKey;
        public ResourceKeyInverted DiffuseKey { get { return keyTable.key[mDiffuseKey]; } }

        private byte mShadowKey;
        public ResourceKeyInverted ShadowKey { get { return keyTable.key[mShadowKey]; } }

        private byte mCompositionMethod;
        public byte CompositionMethod { get { return mCompositionMethod; } }

        private byte mRegionMapKey;
        public ResourceKeyInverted RegionMapKey { get { return keyTable.key[mRegionMapKey]; } }

        private byte nOverrides;
        /// <summary>
        /// Each override takes 5 bytes on disk: a region byte followed by a 32-bit float.
        /// </summary>
        public struct Override
        {
            public byte region;
            public float layer;
        }
        private Override[] mRegionLayerOverrides;
        public Override[] RegionLayerOverrides { get { return mRegionLayerOverrides; } }

        private byte mNormalMapKey;
        public ResourceKeyInverted NormalMapKey { get { return keyTable.key[mNormalMapKey]; } }

        private byte mSpecularMapKey;
        public ResourceKeyInverted SpecularMapKey { get { return keyTable.key[mSpecularMapKey]; } }

        /// <summary>
        /// Present from version 27; EmissionMapKey is present from version 29. Both stay zero in
        /// older files, so the emission getter then returns keyTable entry 0.
        /// </summary>
        private int mNormalUVBodyType;
        public int NormalUVBodyType { get { return mNormalUVBodyType; } }

        private byte mEmissionMapKey;
        public ResourceKeyInverted EmissionMapKey { get { return keyTable.key[mEmissionMapKey]; } }

        /// <summary>
        /// This index and KeyTable2_v42 appear only in version 42. In older files the index stays
        /// zero and the second table stays null.
        /// </summary>
        private byte mBasePositionDeformerKey;
        public ResourceKeyInverted BasePositionDeformerKey { get { return keyTable.key[mBasePositionDeformerKey]; } }

        private ResourceKeyInvertedArray keyTable2_v42;
        public ResourceKeyInvertedArray KeyTable2_v42 { get { return keyTable2_v42; } }

        private void Load(string filename)
        {
            using (FileStream streamIn = File.OpenRead(filename))
                Load(streamIn);
        }

        /// <summary>
        /// Rejects a negative count. On a seekable stream it also rejects a count whose minimum
        /// total size runs past the end: for example, 10 tags at 6 bytes need 60 bytes, so with 50
        /// bytes left it throws. entrySize is the smallest an entry can be, so passing does not
        /// prove the entries fit. On a stream that cannot seek, only the sign is checked.
        /// </summary>
        private static void CheckCount(Stream stream, long count, int entrySize)
        {
            if (count < 0 || (stream.CanSeek && count * entrySize > stream.Length - stream.Position))
                throw new InvalidDataException("Entry count (" + count + ") exceeds the remaining data of PartDataResource.");
        }

        private void Load(Stream stream)
        {
            // leaveOpen is true, so disposing the reader leaves the caller's stream open. The
            // encoding plays no part, because the name is decoded by hand.
            using (BinaryReader r = new BinaryReader(stream, Encoding.Unicode, true))
            {
                uint u = r.ReadUInt32();
                // Accepts versions 26 to 42 inclusive. Every later version test relies on this
                // range.
                if ((u < 26) || (u > 42))
                    throw new InvalidDataException("Unknown version (" + u + ") of PartDataResource detected.");
                version = u;

                dataSize = r.ReadUInt32();
                // Remembers where the body starts, jumps dataSize bytes ahead to the key table and
                // returns after reading it. This needs a seekable stream.
                long pos = stream.Position;
                stream.Seek(dataSize, SeekOrigin.Current);

                keyTable = new ResourceKeyInvertedArray();
                // Each key is 16 bytes: a 64-bit value and then two 32-bit values. C# evaluates
                // the constructor arguments left to right, so they bind in file order.
                keyTable.count = r.ReadByte();
                keyTable.key = new ResourceKeyInverted[keyTable.count];
                for (int i = 0; i < keyTable.key.Length; i++)
                {
                    keyTable.key[i] = new ResourceKeyInverted(r.ReadUInt64(), r.ReadUInt32(), r.ReadUInt32());
                }
                // Returns to the body, so the remaining reads start just after the dataSize field.
                stream.Position = pos;

                numPresets = r.ReadUInt32();
                // 5 bytes is the smallest preset: a 4-byte id plus a parameter count, with no
                // parameters.
                CheckCount(stream, numPresets, 5);
                if (numPresets > 0)
                {
                    mPresets = new Preset[numPresets];
                    for (int i = 0; i < mPresets.Length; i++)
                    {
                        mPresets[i] = new Preset();
                        mPresets[i].mComplateId = r.ReadUInt32();
                        mPresets[i].numParams = r.ReadByte();
                        mPresets[i].mParams = new PresetParam[mPresets[i].numParams];

                        for (int j = 0; j < mPresets[i].mParams.Length; j++)
                        {
                            mPresets[i].mParams[j].paramNameId = r.ReadUInt32();
                            // The type byte sets the size of the value. A type byte that matches
                            // no case reads nothing more, so the next parameter starts at the
                            // following byte.
                            mPresets[i].mParams[j].paramType = (eType)r.ReadByte();
                            switch (mPresets[i].mParams[j].paramType)
                            {
                                case eType.TYPE_UINT32:
                                case eType.TYPE_REF:
                                    mPresets[i].mParams[j].val = r.ReadUInt32();
                                    break;
                                case eType.TYPE_FLOAT:
                                    mPresets[i].mParams[j].val = r.ReadSingle();
                                    break;
                                case eType.TYPE_RESKEY:
                                    // Same 16-byte layout as the key table entries.
                                    mPresets[i].mParams[j].val = new ResourceKeyInverted(r.ReadUInt64(), r.ReadUInt32(), r.ReadUInt32());
                                    break;
                            }
                        }
                    }
                }

                mName = new ManagedString();
                // A first byte above 127 signals that a second byte follows. For example, bytes
                // 0x90 0x01 give (1 << 7) | (0x90 & 127) = 128 + 16 = 144 bytes, or 72 chars. A
                // first byte of 127 or less is the whole length.
                mName.sizeLow = r.ReadByte();
                int textlength = mName.sizeLow;
                if (mName.sizeLow > 127)
                {
                    mName.sizeHigh = r.ReadByte();
                    textlength = (mName.sizeHigh << 7) | (mName.sizeLow & 127);
                }
                // Halving turns the byte count into a count of two-byte units.
                mName.text = new char[textlength >> 1];
                for (int i = 0; i < mName.text.Length; i++)
                {
                    byte[] temp = r.ReadBytes(2);
                    // Each unit is stored high byte first. Swapping the pair before
                    // BitConverter.ToChar puts the high byte where a little-endian host expects
                    // it.
                    mName.text[i] = BitConverter.ToChar(new byte[] { temp[1], temp[0] }, 0);
                }

                mDisplayIndex = r.ReadSingle();
                mSecondaryDisplayIndex = r.ReadUInt16();
                mPrototypeId = r.ReadUInt32();
                mAuralMaterialHash = r.ReadUInt32();
                mPartFlags1 = (ParmFlags)r.ReadByte();

                // Version 39 and later add a second flag byte; older files leave PartFlags2 as
                // none.
                if (u >= 39)
                    mPartFlags2 = (ParmFlags2)r.ReadByte();

                mExcludePartFlags1 = r.ReadUInt64();
                if (u >= 41)
                    mExcludePartFlags2 = r.ReadUInt64();

                mExcludeModifierRegionFlags = u >= 36 ? r.ReadUInt64() : r.ReadUInt32();

                // From version 37 each tag value is 32 bits wide, 6 bytes per tag. Earlier
                // versions store 16-bit values, 4 bytes per tag, and cast them to Tag.
                if (u >= 37)
                {
                    mTags.tagCount = r.ReadUInt32();
                    CheckCount(stream, mTags.tagCount, 6);
                    mTags.tags = new Tag32[mTags.tagCount];
                    for (int i = 0; i < mTags.tagCount; i++)
                    {
                        mTags.tags[i].category = (TagCategory)r.ReadUInt16();
                        mTags.tags[i].tagValue = (Tag)r.ReadUInt32();
                    }
                }
                else
                {
                    mTags.tagCount = r.ReadUInt32();
                    CheckCount(stream, mTags.tagCount, 4);
                    mTags.tags = new Tag32[mTags.tagCount];
                    for (int i = 0; i < mTags.tagCount; i++)
                    {
                        mTags.tags[i].category = (TagCategory)r.ReadUInt16();
                        mTags.tags[i].tagValue = (Tag)(r.ReadUInt16());
                    }
                }

                mDepricated_SimoleonPrice = r.ReadUInt32();
                mPartTitleKey = r.ReadUInt32();
                mPartDescKey = r.ReadUInt32();
                mbUniqueTextureSpace = r.ReadByte();
                mBodyType = (BodyType)r.ReadInt32();
                mBodySubType = r.ReadInt32();
                mAgeGender = (AgeGenderFlags)r.ReadUInt32();

                if (u >= 32)
                    reserved_set_to_1 = r.ReadUInt32();

                if (u >= 34)
                {
                    mPackID = (GamePackID)r.ReadInt16();
                    mPackFlags = (PackFlags)r.ReadByte();
                    // From version 34 this block is 12 bytes in all: two for the pack id, one for
                    // the flags and nine reserved.
                    mReserved_set_to_0 = r.ReadBytes(9);
                }
                else
                {
                    unused2 = r.ReadByte();
                    // Below version 34, the second filler byte exists only when the first is
                    // nonzero.
                    if (unused2 > 0)
                        unused3 = r.ReadByte();
                }

                mSwatchColors = new SwatchColorSet();
                // A count byte, then one 32-bit value per color, so there are at most 255 colors.
                mSwatchColors.usedColorCount = r.ReadByte();
                mSwatchColors.rawData = new uint[mSwatchColors.usedColorCount];
                for (int i = 0; i < mSwatchColors.usedColorCount; i++)
                {
                    mSwatchColors.rawData[i] = r.ReadUInt32();
                }

                mBuffResKey = r.ReadByte();
                mVariantThumbKey = r.ReadByte();

                // The fields from here to the fallback part nest by version: 28 adds the voice
                // effect hash, 30 the material count, 31 the occult flags, 38 the opposite-gender
                // part and 39 the fallback part. A version-29 file therefore reads only the hash.
                if (u >= 28)
                {
                    mVoiceEffectHash = r.ReadUInt64();
                    if (u >= 30)
                    {
                        mUsedMaterialCount = r.ReadByte();
                        if (mUsedMaterialCount > 0)
                        {
                            // Unlike the other format errors, this throws a plain Exception, so a
                            // handler that catches only InvalidDataException will not catch it.
                            if (mUsedMaterialCount != 3)
                                throw new Exception("Unexpected number of Aural Material Set Hashes.");

                            mAuralMaterialSet.upperBodyHash = r.ReadUInt32();
                            mAuralMaterialSet.lowerBodyHash = r.ReadUInt32();
                            mAuralMaterialSet.shoesHash = r.ReadUInt32();
                        }

                        if (u >= 31)
                        {
                            mHideForOccultFlags = (OccultBitField)r.ReadUInt32();

                            if (u >= 38)
                            {
                                mOppositeGenderPart = r.ReadUInt64();

                                if (u >= 39)
                                    mFallbackPart = r.ReadUInt64();
                            }
                        }
                    }
                }

                mNakedKey = r.ReadByte();
                mParentKey = r.ReadByte();

                mSortLayer = r.ReadInt32();

                numLODs = r.ReadByte();
                mLODs = new LOD[numLODs];
                if (numLODs > 0)
                {
                    for (int i = 0; i < numLODs; i++)
                    {
                        mLODs[i].level = r.ReadByte();
                        mLODs[i].unused = r.ReadUInt32();
                        mLODs[i].numAssets = r.ReadByte();
                        mLODs[i].assets = new LODAsset[mLODs[i].numAssets];
                        for (int j = 0; j < mLODs[i].numAssets; j++)
                        {
                            mLODs[i].assets[j].sorting = r.ReadInt32();
                            mLODs[i].assets[j].specLevel = r.ReadInt32();
                            mLODs[i].assets[j].castShadow = r.ReadInt32();
                        }
                        mLODs[i].numLodKeys = r.ReadByte();
                        mLODs[i].lodKey = r.ReadBytes(mLODs[i].numLodKeys);
                    }
                }

                numSlotKeys = r.ReadByte();
                mSlotKey = r.ReadBytes(numSlotKeys);

                mDiffuseKey = r.ReadByte();
                mShadowKey = r.ReadByte();
                mCompositionMethod = r.ReadByte();
                mRegionMapKey = r.ReadByte();
                nOverrides = r.ReadByte();
                mRegionLayerOverrides = new Override[nOverrides];
                if (nOverrides > 0)
                {
                    for (int i = 0; i < nOverrides; i++)
                    {
                        mRegionLayerOverrides[i].region = r.ReadByte();
                        mRegionLayerOverrides[i].layer = r.ReadSingle();
                    }
                }

                mNormalMapKey = r.ReadByte();
                mSpecularMapKey = r.ReadByte();

                if (u >= 27)
                {
                    mNormalUVBodyType = r.ReadInt32();

                    if (u >= 29)
                    {
                        mEmissionMapKey = r.ReadByte();
                    }
                }
                // Given the range check, u > 41 means exactly version 42.
                if (u > 41)
                {
                    mBasePositionDeformerKey = r.ReadByte();
                    // Unlike the first table, this one is read inline in the body: a count byte,
                    // then 16 bytes per key.
                    keyTable2_v42 = new ResourceKeyInvertedArray(r.ReadByte());
                    // The byte counter cannot wrap, because it is compared against a byte count of
                    // at most 255 and stops before passing it.
                    for (byte i = 0; i < keyTable2_v42.count; i++)
                    {
                        keyTable2_v42.key[i] = new ResourceKeyInverted(r.ReadUInt64(), r.ReadUInt32(), r.ReadUInt32());
                    }
                }
            }
        }
    }
}
