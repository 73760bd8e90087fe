/*
 * Wraps a 32-bit key, where zero counts as empty. It prints either as its type name plus eight hex
 * digits or with a numeric format the caller gives.
 */
namespace Sims4.GameData.Component
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Data type of a database records' field
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public struct LocalizationKey
    {
        internal UInt32 mKey;

        public LocalizationKey(UInt32 key)
        {
            mKey = key;
        }

        public UInt32 Key
        {
            get { return mKey; }
            set { mKey = value; }
        }

        public bool IsEmpty
        {
            get { return mKey == 0; }
        }

        public override string ToString()
        {
            // The doubled braces print literally, so key 0x1A gives "LocalizationKey { 0x0000001A
            // }".
            return GetType().Name + String.Format(" {{ 0x{0:X8} }}", Key);
        }

        public string ToString(string format)
        {
            return mKey.ToString(format);
        }
    }
}
