using System;
using System.Globalization;

namespace ImageViewer.Helpers
{
	public static class CurrencyUtility
	{
		/// <summary>
		/// Retourne le montant formaté à partir de la culture indiquée (ou CurrentCulture par défaut).
		/// </summary>
		/// <param name="value">Valeur</param>
		/// <param name="culture">Culture (si null, CurrentCulture)</param>
		/// <param name="hide_symbol">Indique s'il faut retourner une valeur sans le symbole monétaire</param>
		/// <returns></returns>
		public static string ToSimoleon(long value, CultureInfo culture = null, bool hide_symbol = false)
		{
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			// C0 rounds to whole units, and the culture's currency symbol is replaced with §. For
			// example, 1234 in en-US gives "§1,234", and fr-FR gives "1 234 §". Trim removes the
			// space left when the symbol is hidden.
			return value.ToString("C0", culture).Replace(culture.NumberFormat.CurrencySymbol, hide_symbol ? "" : "§").Trim();
		}

		public static string ToSimoleon(ulong value, CultureInfo culture = null, bool hide_symbol = false)
		{
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			return value.ToString("C0", culture).Replace(culture.NumberFormat.CurrencySymbol, hide_symbol ? "" : "§").Trim();
		}

		public static string ToSimoleon(decimal value, CultureInfo culture = null, bool hide_symbol = false)
		{
			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			return value.ToString("C0", culture).Replace(culture.NumberFormat.CurrencySymbol, hide_symbol ? "" : "§").Trim();
		}


		/// <summary>
		/// Conversion valeur en string retournée par les fonctionsXXXToString en decimal.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static decimal FromSimoleon(string value)
		{
			// Parsing uses the current culture, so the text must have been formatted with that
			// same culture.
			return Decimal.Parse(value.Replace("§", ""));
		}
	}
}
