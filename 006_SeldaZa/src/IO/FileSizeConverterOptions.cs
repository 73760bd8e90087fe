/*
 * Formatting flags combined with bitwise OR. Default joins TrimTrailingZero with
 * ThousandDelimiter, giving the value 5.
 */
using System;


namespace SeldaZa.IO
{
    [Flags]
    public enum FileSizeConverterOptions
    {
        None = 0,
        TrimTrailingZero = 1,
        NoDecimal = 2,
        SingleDecimal = 32, 
        ThousandDelimiter = 4,
        Default = TrimTrailingZero | ThousandDelimiter,  
        DontUseWinMode = 16
    }
}
