/*
 * Three column alignment choices for a hex view, with None as the default value.
 */
namespace SeldaZa.Text
{
    public enum HexViewAlignColumn
    {
        None,
        All,
        Separate
    }
}
