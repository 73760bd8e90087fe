using Sims4.GameData.Enums;
using System;

namespace Sims4.GameData.Resources
{
    public enum DataType : uint
    {
        Boolean, Char8, Int8, UInt8, Int16, UInt16, Int32, UInt32, Int64, UInt64, Float, String8, HashedString8,
        Object, Vector, Float2, Float3, Float4, TableSetReference, ResourceKey,
        LocalizationKey,
        Variant,
        // custom data type for data elements that are undefined
        Undefined
    };
}
