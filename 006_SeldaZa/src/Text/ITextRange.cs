/*
 * Contract for a Start/End/Length span that reads, replaces or removes that span of a string
 * passed in, returning the result.
 */
namespace SeldaZa.Text
{
    public interface ITextRange
    {
        int Start { get; set; }
        int End { get; set; }
        int Length { get; set; }

        string GetText(string s);
        string SetText(string s, string value);
        string RemoveText(string s);
    }
}
