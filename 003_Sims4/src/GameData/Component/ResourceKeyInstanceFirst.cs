namespace Sims4.GameData.Component
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Data type of a resource in a .package file.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public struct ResourceKeyInstanceFirst
    {
        internal UInt64 mInstance;
        internal UInt32 mType;
        internal UInt32 mGroup;

        public static readonly ResourceKeyInstanceFirst Empty = new ResourceKeyInstanceFirst();

        public ResourceKeyInstanceFirst(UInt64 i, UInt32 t, UInt32 g)
        {
            this.mInstance = i;
            this.mType = t;
            this.mGroup = g;
        }

        public UInt64 Instance
        {
            get
            {
                return mInstance;
            }
        }

        public UInt32 Type
        {
            get
            {
                return mType;
            }
        }

        public UInt32 Group
        {
            get
            {
                return mGroup;
            }
        }

        public Boolean IsEmpty
        {
            get { return (mInstance == 0) && (mType == 0) && (mGroup == 0); }
        }

        public Boolean IsInverted
        {
            // Always true for this layout, even though the key stores the instance first and is
            // not the type-last ResourceKeyInverted.
            get { return true; }
        }

        public ResourceTypeTagName TagName
        {
            get { return (ResourceTypeTagName)mType; }
            set { mType = (UInt32)value; }
        }

        public static ResourceKeyInstanceFirst Create(UInt64 instance, UInt32 type, UInt32 group)
        {
            return new ResourceKeyInstanceFirst(instance, type, group);
        }

        /// <summary>
        /// Argument order decides which overload is picked. Mixing up (instance, type, group) and
        /// (type, group, instance) swaps fields without any error.
        /// </summary>
        public static ResourceKeyInstanceFirst Create(UInt32 type, UInt32 group, UInt64 instance)
        {
            return new ResourceKeyInstanceFirst(instance, type, group);
        }

        /// <summary>
        /// Reads the words as instance low, instance high, type, group. {1, 2, 3} gives instance
        /// 0x0000000200000001, type 3 and group 0. With two words, the second one is the type, not
        /// the high half of the instance.
        /// </summary>
        public static ResourceKeyInstanceFirst Create(params UInt32[] array)
        {
            if (array == null)
                return Empty;

            var count = array.Length;

            if (count > 2)
                return new ResourceKeyInstanceFirst(((UInt64)array[1] << 32) | ((UInt64)array[0]), array[2], (uint)(count > 3 ? array[3] : 0));

            if (count > 1)
                return new ResourceKeyInstanceFirst((UInt64)array[0], array[1], 0);

            if (count > 0)
                return new ResourceKeyInstanceFirst((UInt64)array[0], 0, 0);

            return Empty;
        }

        #region Overrides

        public override int GetHashCode()
        {
            // XORs both halves of the instance with type and group. Keys whose differences cancel
            // out end up with the same hash.
            return (int)(((uint)(mInstance >> 32)) ^ ((uint)mInstance) ^ mType ^ mGroup);
        }

        public override Boolean Equals(Object obj)
        {
            // Throws when obj is null or of another type.
            var a = (ResourceKeyInstanceFirst)obj;
            return a.mType == mType && a.mInstance == mInstance && a.mGroup == mGroup;
        }

        public override String ToString()
        {
            return ResourceKeyFormater.ToString(mType, mGroup, mInstance, false);
        }

        public string ToString(bool gitFormat)
        {
            return ResourceKeyFormater.ToString(mType, mGroup, mInstance, gitFormat);
        }

        #endregion Overrides

        #region Conversion, Operators

        /// <summary>
        /// Equality check for keys.
        /// </summary>
        /// <param name="key1">Key to compare on left side of equation.</param>
        /// <param name="key2">Key to compare on right side of equation.</param>
        /// <returns></returns>
        public static bool operator ==(ResourceKeyInstanceFirst key1, ResourceKeyInstanceFirst key2)
        {
            // On structs this is always false, because each argument is boxed separately. The
            // field comparison below decides the result.
            if (ReferenceEquals(key1, key2))
                return true;

            return key1.mType == key2.mType && key1.mGroup == key2.mGroup && key1.mInstance == key2.mInstance;
        }

        /// <summary>
        /// Inequality check for keys.
        /// </summary>
        /// <param name="key1">Key to compare on left side of equation.</param>
        /// <param name="key2">Key to compare on right side of equation.</param>
        /// <returns></returns>
        public static bool operator !=(ResourceKeyInstanceFirst key1, ResourceKeyInstanceFirst key2)
        {
            if (ReferenceEquals(key1, key2))
                return false;

            return key1.mType != key2.mType || key1.mGroup != key2.mGroup || key1.mInstance != key2.mInstance;
        }

        /// <summary>
        /// Implicit conversion from ResourceKey to ResourceKeyInstanceFirst.
        /// </summary>
        /// <param name="resourceKey">information to convert.</param>
        /// <returns></returns>
        public static implicit operator ResourceKeyInstanceFirst(ResourceKey resourceKey)
        {
            return new ResourceKeyInstanceFirst(resourceKey.mInstance, resourceKey.mType, resourceKey.mGroup);
        }

        /// <summary>
        /// Implicit conversion from ResourceKeyInstanceFirst to ResourceKey.
        /// </summary>
        /// <param name="resourceKey">information to convert.</param>
        /// <returns></returns>
        public static implicit operator ResourceKey(ResourceKeyInstanceFirst resourceKey)
        {
            return new ResourceKey(resourceKey.mType, resourceKey.mGroup, resourceKey.mInstance);
        }

        /// <summary>
        /// Implicit conversion from ResourceKeyInverted to ResourceKeyInstanceFirst.
        /// </summary>
        /// <param name="resourceKey">information to convert.</param>
        /// <returns></returns>
        public static implicit operator ResourceKeyInstanceFirst(ResourceKeyInverted resourceKey)
        {
            return new ResourceKeyInstanceFirst(resourceKey.mInstance, resourceKey.mType, resourceKey.mGroup);
        }

        /// <summary>
        /// Implicit conversion from ResourceKeyInstanceFirst to ResourceKeyInverted.
        /// </summary>
        /// <param name="resourceKey">information to convert.</param>
        /// <returns></returns>
        public static implicit operator ResourceKeyInverted(ResourceKeyInstanceFirst resourceKey)
        {
            // ResourceKeyInverted's constructor takes group before type, so the order here is
            // deliberate.
            return new ResourceKeyInverted(resourceKey.mInstance, resourceKey.mGroup, resourceKey.mType);
        }
        #endregion Conversion, Operators
    }
}
