namespace Sims4.GameData.Component
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Data type of a resource in a .package file that has the type at the end.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public struct ResourceKeyInverted
    {
        internal UInt64 mInstance;
        internal UInt32 mGroup;
        internal UInt32 mType;

        public static readonly ResourceKeyInverted Empty = new ResourceKeyInverted();

        public ResourceKeyInverted(UInt64 i, UInt32 g, UInt32 t)
        {
            this.mInstance = i;
            this.mGroup = g;
            this.mType = t;
        }

        public UInt64 Instance
        {
            get { return mInstance; }
            set { mInstance = value; }
        }

        public UInt32 Group
        {
            get { return mGroup; }
            set { mGroup = value; }
        }

        public UInt32 Type
        {
            get { return mType; }
            set { mType = value; }
        }

        public Boolean IsEmpty
        {
            get { return (mType == 0) && (mGroup == 0) && (mInstance == 0); }
        }

        public Boolean IsInverted
        {
            get { return true; }
        }

        public ResourceTypeTagName TagName
        {
            get { return (ResourceTypeTagName)mType; }
            set { mType = (uint)value; }
        }

        /// <summary>
        /// Both overloads map to the same constructor. Only the parameter order differs.
        /// </summary>
        public static ResourceKeyInverted Create(UInt32 type, UInt32 group, UInt64 instance)
        {
            return new ResourceKeyInverted(instance, group, type);
        }

        public static ResourceKeyInverted Create(UInt64 instance, UInt32 group, UInt32 type)
        {
            return new ResourceKeyInverted(instance, group, type);
        }

        #region Overrides

        public override int GetHashCode()
        {
            // Uses the same hash as ResourceKeyInstanceFirst, so converted keys hash alike.
            return (int)(((uint)(mInstance >> 32)) ^ ((uint)mInstance) ^ mType ^ mGroup);
        }

        public override Boolean Equals(Object obj)
        {
            var a = (ResourceKeyInverted)obj;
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

        #region Operators
        /// <summary>
        /// Equality check for keys.
        /// </summary>
        /// <param name="key1">Key to compare on left side of equation.</param>
        /// <param name="key2">Key to compare on right side of equation.</param>
        /// <returns></returns>
        public static bool operator ==(ResourceKeyInverted key1, ResourceKeyInverted key2)
        {
            // Boxed struct arguments are never the same reference, so equality always comes from
            // the field comparison.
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
        public static bool operator !=(ResourceKeyInverted key1, ResourceKeyInverted key2)
        {
            if (ReferenceEquals(key1, key2))
                return false;

            return key1.mType != key2.mType || key1.mGroup != key2.mGroup || key1.mInstance != key2.mInstance;
        }
        #endregion Operators
    }
}
