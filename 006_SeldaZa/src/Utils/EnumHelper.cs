using System;

namespace SeldaZa.Utils
{
    /// <summary>
    /// 枚举帮助
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// 确定所提供的值是否在minValue与maxValue之间
        /// </summary>
        /// <param name="enumType">枚举</param>
        /// <param name="value">需要检查的int值</param>
        /// <param name="minValue">值最小的枚举</param>
        /// <param name="maxValue">值最大的枚举</param>
        /// <param name="throwOnError">为true时，如果该值无效则引发异常</param>
        public static bool IsEnumValid(Type enumType, int value, int minValue, int maxValue, bool throwOnError)
        {
            // The bounds are inclusive. For example, with min 0 and max 3, the values 0 and 3 are
            // valid and 4 is not.
            bool valid = IsEnumValid(value, minValue, maxValue);
            if (!valid && throwOnError)
            { throw new System.ComponentModel.InvalidEnumArgumentException("value", value, enumType); }
            return valid;
        }

        /// <summary>
        /// 确定所提供的值是否在minValue与maxValue之间
        /// </summary>
        /// <param name="value">需要检查的枚举</param>
        /// <param name="minValue">值最小的枚举</param>
        /// <param name="maxValue">值最大的枚举</param>
        public static bool IsEnumValid(int value, int minValue, int maxValue)
        {
            // If minValue is greater than maxValue, no value is ever valid.
            return value >= minValue && value <= maxValue;
        }

        /// <summary>
        /// 确定所提供的值是否在minValue与maxValue之间
        /// </summary>
        /// <param name="value">需要检查的枚举</param>
        /// <param name="minValue">值最小的枚举</param>
        /// <param name="maxValue">值最大的枚举</param>
        public static bool IsEnumValid(Enum value, int minValue, int maxValue)
        {
            // Convert.ToInt32 throws OverflowException for a long or ulong based enum value
            // outside the int range.
            return IsEnumValid(Convert.ToInt32(value), minValue, maxValue);
        }

        /// <summary>
        /// 确定所提供的值是否在minValue与maxValue之间
        /// </summary>
        /// <param name="value">需要检查的枚举</param>
        /// <param name="minValue">值最小的枚举</param>
        /// <param name="maxValue">值最大的枚举</param>
        public static bool IsEnumValid(Enum value, Enum minValue, Enum maxValue)
        {
            // All three enums are compared as ints. They need not be the same enum type.
            return IsEnumValid(Convert.ToInt32(value), Convert.ToInt32(minValue), Convert.ToInt32(maxValue));
        }

        /// <summary>
        /// 确定所提供的值是否在minValue与maxValue之间
        /// </summary>
        /// <param name="value">需要检查的枚举</param>
        /// <param name="minValue">值最小的枚举</param>
        /// <param name="maxValue">值最大的枚举</param>
        /// <param name="throwOnError">为true时，如果该值无效则引发异常</param>
        public static bool IsEnumValid(Enum value, int minValue, int maxValue, bool throwOnError)
        {
            bool valid = IsEnumValid(Convert.ToInt32(value), minValue, maxValue);
            if (!valid && throwOnError)
            { throw new System.ComponentModel.InvalidEnumArgumentException("value", Convert.ToInt32(value), value.GetType()); }
            return valid;
        }

        /// <summary>
        /// 确定所提供的值是否在minValue与maxValue之间
        /// </summary>
        /// <param name="value">需要检查的枚举</param>
        /// <param name="minValue">值最小的枚举</param>
        /// <param name="maxValue">值最大的枚举</param>
        /// <param name="throwOnError">为true时，如果该值无效则引发异常</param>
        public static bool IsEnumValid(Enum value, Enum minValue, Enum maxValue, bool throwOnError)
        {
            bool valid = IsEnumValid(Convert.ToInt32(value), Convert.ToInt32(minValue), Convert.ToInt32(maxValue));
            if (!valid && throwOnError)
            { throw new System.ComponentModel.InvalidEnumArgumentException("value", Convert.ToInt32(value), value.GetType()); }
            return valid;
        }
    }
}
