/*
 * Holds a span of a string as a start offset and an exclusive end, and reads, replaces or removes
 * that span, returning a new string each time.
 */
namespace SeldaZa.Text {
	public struct TextRange : ITextRange {

		public TextRange(int start, int end) {
			this.Start = start;
			this.End = end;
		}

		public int Start { get; set; }
		
		public int End { get; set; }

		public int Length { 
			get { return this.End - this.Start; }
			// Setting Length moves End and keeps Start: Start 4 and length 3 give End 7.
			set { this.End = this.Start + value; }
		}

		public bool IsEmpty => this.Length == 0;

		public string GetText(string s) {
			return s.Substring(this.Start, this.End - this.Start);
		}

		public string SetText(string s, string value) {
			return s.Remove(this.Start, this.Length).Insert(this.Start, value);
		}

		public string RemoveText(string s) {
			return s.Remove(this.Start, this.Length);
		}

		public static TextRange FromStartEnd(int start, int end) {
			return new TextRange(start, end);
		}

		public static TextRange FromStartLength(int start, int length) {
			return new TextRange(start, start + length);
		}
	}
}
