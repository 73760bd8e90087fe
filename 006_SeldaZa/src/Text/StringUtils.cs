using System.Globalization;

namespace SeldaZa.Text {
	public static class StringUtils {

		/// <summary>
		/// Converts the first letter of the string to upper
		/// </summary>
		public static string FirstLetterToUpper(string s) {
			if (s == null) {
				return null;
			}

			// A single character goes through ToUpper, so "a" gives "A"; an empty string comes
			// back empty.
			if (s.Length > 1) {
				return $"{char.ToUpper(s[0])}{s.Substring(1)}";
			}
			return s.ToUpper();
		}

		/// <summary>
		/// Converts to title case
		/// </summary>
		public static string ToTitleCase(this string s) {
			TextInfo myTI = CultureInfo.CurrentCulture.TextInfo;
			// Lowering first makes all-caps words title-cased too, "HELLO WORLD" becomes "Hello
			// World"; a null string throws.
			return myTI.ToTitleCase(s.ToLower());
		}
	}
}
