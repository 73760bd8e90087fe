/*
 * Two byte output formats for the hex view builder, with None as the default.
 */
namespace SeldaZa.Text
{
    public enum HexViewBuilderBytesFormat
    {
        None,
        Code,
    }
}
