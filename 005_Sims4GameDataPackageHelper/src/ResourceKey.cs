using System;

namespace Sims4.GameData.PackageHelper
{
    /// <summary>
    /// Type, group and instance of a resource to look for with ResourceFinder3. A class, so that
    /// a null mask can stand for "compare every field".
    /// </summary>
    public class ResourceKey
    {
        internal uint mType;
        internal uint mGroup;
        internal ulong mInstance;

        public ResourceKey(uint type, uint group, ulong instance)
        {
            mType = type;
            mGroup = group;
            mInstance = instance;
        }

        public bool IsEmpty
        {
            get { return mType == 0 && mGroup == 0 && mInstance == 0; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ResourceKey;
            return other != null && other.mType == mType && other.mGroup == mGroup && other.mInstance == mInstance;
        }

        public override int GetHashCode()
        {
            return (int)(((uint)(mInstance >> 32)) ^ ((uint)mInstance) ^ mType ^ mGroup);
        }

        public override string ToString()
        {
            return Component.ResourceKeyFormater.ToString(mType, mGroup, mInstance, false);
        }

        public static explicit operator ResourceKey(Component.ResourceKey key)
        {
            return new ResourceKey(key.Type, key.Group, key.Instance);
        }
    }
}
