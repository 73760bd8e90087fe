using System.Windows;
using System.Windows.Forms;
using System;


namespace ImageViewer
{
	static class Program
	{
		/// <summary>
		/// Point d'entrée principal de l'application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Visual styles and text rendering must be set before any window is created, or
			// Windows Forms throws.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);



			// NOTE: On dirait que le resx n'est pas pris en compte, du coup, il faut utiliser CurrentCulture et CurrentUICulture.
			UpdateLocale();

			// The UI culture must be set before the form is built so its localized resources load
			// in the chosen language.
			Application.Run(new MainForm());
		}


		/// <summary>
		/// MAJ de la langue
		/// </summary>
		static void UpdateLocale()
		{
			// A settings read that throws, such as from an unreadable user config file, falls back
			// to automatic selection.
			string lang;
			try
			{
				lang = Properties.Settings.Default.AppLang;
			}
			catch
			{
				lang = null;
			}

			try
			{
				if (string.IsNullOrWhiteSpace(lang))
				{
					// auto
					if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant() != "fr")
						System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
				}
				else
				{
					// prefered lang
					System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentUICulture;
					// Only the two-letter code is compared. Any saved value other than "fr" ends
					// up as en-US.
					if (lang == ci.TwoLetterISOLanguageName.ToLowerInvariant())
						return;// pas la peine de changer

					System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(lang == "fr" ? "fr-FR" : "en-US");
				}
			}
			catch
			{
				System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
			}
		}
	}
}
