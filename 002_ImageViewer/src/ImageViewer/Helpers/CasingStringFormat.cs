using System;

namespace ImageViewer.Helpers
{
	/// <summary>
	/// Implements a casing type format to be used inside String.Format
	/// because apparently .NET doesn't have a built-in formatter for this
	/// </summary>
	public class CasingStringFormat : IFormatProvider, ICustomFormatter
	{
		public object GetFormat(Type formatType)
		{
			if (formatType == typeof(ICustomFormatter))
			{
				return this;
			}
			return null;
		}

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			string result = arg == null ? string.Empty : arg.ToString();

			// A null format is treated as empty. The match ignores case, so "u" and "l" also work,
			// as in "{0:U}".
			switch ((format ?? string.Empty).ToUpper())
			{
				case "U":
					// ToUpper and ToLower use the current culture's casing rules.
					return result.ToUpper();

				case "L":
					return result.ToLower();

				default:
					return result;
			}
		}
	}
}
