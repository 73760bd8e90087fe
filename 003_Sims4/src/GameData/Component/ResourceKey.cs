/*
 * Holds the type, group and instance of a resource as one value. The constructor sets all three;
 * the read-only properties expose them. Equality and the hash both use every part, and text comes
 * from ResourceKeyFormater.
 */
namespace Sims4.GameData.Component
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Data type of a resource in a .package file, in type, group, instance order.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public struct ResourceKey
    {
        /// <summary>
        /// Internal, so code in the same assembly can read and change the parts directly.
        /// </summary>
        internal UInt32 mType;
        internal UInt32 mGroup;
        internal UInt64 mInstance;

        public ResourceKey(UInt32 type, UInt32 group, UInt64 instance)
        {
            this.mType = type;
            this.mGroup = group;
            this.mInstance = instance;
        }

        public UInt32 Type
        {
            get { return mType; }
        }

        public UInt32 Group
        {
            get { return mGroup; }
        }

        public UInt64 Instance
        {
            get { return mInstance; }
        }

        /// <summary>
        /// True only when all three parts are zero, so a key with just an instance set is not
        /// empty.
        /// </summary>
        public Boolean IsEmpty
        {
            get { return (mType == 0) && (mGroup == 0) && (mInstance == 0); }
        }

        #region Overrides

        /// <summary>
        /// Example: instance 0x0000000100000002, type 4, group 0 gives 1 ^ 2 ^ 4 ^ 0 = 7.
        /// </summary>
        public override int GetHashCode()
        {
            // Same hash as ResourceKeyInstanceFirst, so converted keys hash alike.
            return (int)(((uint)(mInstance >> 32)) ^ ((uint)mInstance) ^ mType ^ mGroup);
        }

        public override Boolean Equals(Object obj)
        {
            // A boxed PackageHelper.ResourceKey is another type, so it never equals this struct,
            // even with the same parts.
            return obj is ResourceKey && this == (ResourceKey)obj;
        }

        public override String ToString()
        {
            return ResourceKeyFormater.ToString(mType, mGroup, mInstance, false);
        }

        /// <summary>
        /// True gives the upper-case dash-separated form; false gives the 0x-prefixed form that
        /// ToString() returns.
        /// </summary>
        public string ToString(bool gitFormat)
        {
            return ResourceKeyFormater.ToString(mType, mGroup, mInstance, gitFormat);
        }

        #endregion Overrides

        #region Operators

        public static bool operator ==(ResourceKey key1, ResourceKey key2)
        {
            return key1.mType == key2.mType && key1.mGroup == key2.mGroup && key1.mInstance == key2.mInstance;
        }

        public static bool operator !=(ResourceKey key1, ResourceKey key2)
        {
            return !(key1 == key2);
        }

        #endregion Operators
    }
}
