/*
 * Works like TextRange but also carries an Index that its text methods never read; the span runs
 * from Start to an exclusive End, and each edit returns a new string.
 */
namespace SeldaZa.Text {
	public struct TextRangeIndexed : ITextRange {
		public TextRangeIndexed(int index, int start, int end) {
			this.Index = index;
			this.Start = start;
			this.End = end;
		}

		public int Index { get; set; }

		public int Start { get; set; }

		public int End { get; set; }

		public int Length {
			get { return this.End - this.Start; }
			set { this.End = this.Start + value; }
		}

		public bool IsEmpty => this.Length == 0;

		public string GetText(string s) {
			return s.Substring(this.Start, this.End - this.Start);
		}

		public string SetText(string s, string value) {
			// Removing and then inserting at Start lets the value's length differ: range 2 to 5 of
			// "abcdefg" with "X" gives "abXfg".
			return s.Remove(this.Start, this.Length).Insert(this.Start, value);
		}

		public string RemoveText(string s) {
			return s.Remove(this.Start, this.Length);
		}

		public static TextRangeIndexed FromStartEnd(int index, int start, int end) {
			return new TextRangeIndexed(index, start, end);
		}

		public static TextRangeIndexed FromStartLength(int index, int start, int length) {
			return new TextRangeIndexed(index, start, start + length);
		}
	}
}
