/*
 * Holds one set of interface colours. The active set is kept in the static CurrentTheme, and the
 * static CurrentThemeChanged event notifies listeners. A subclass such as the dark theme supplies
 * its values by overriding the virtual colour properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImageViewer.Themes
{
	class Theme
	{
		/// <summary>
		/// Le thème actuel.
		/// </summary>
		public static Theme CurrentTheme { get; set; }

		public string Name { get; protected set; }

		#region Couleurs

		public virtual Color MainColor { get; set; }

		public virtual Color WorkColor { get; set; }

		public virtual Color ForeColor { get; set; }

		public virtual Color EditToolColor { get; set; }

		public virtual Color EditColor { get; set; }

		public virtual Color SelectedColor { get; set; }

		public virtual Color ButtonHotColor { get; set; }

		public virtual Color AccentColor1 { get; set; }

		public virtual Color AccentColor2 { get; set; }

		public virtual Color StatusColor0 { get; set; }

		public virtual Color StatusColor1 { get; set; }

		public virtual Color StatusColor2 { get; set; }

		public virtual Color LinkNormalColor { get; set; }

		public virtual Color LinkHotColor { get; set; }

		public virtual Color LinkPressedColor { get; set; }

		public virtual Color LinkDisabledColor { get; set; }

		public virtual Color LinkVisitedColor { get; set; }

		/// <summary>
		/// The checker colours default to light gray and white smoke unless a theme sets them.
		/// </summary>
		Color checkerColor = Color.LightGray;

		public virtual Color CheckerColor
		{
			get { return checkerColor; }
			set { checkerColor = value; }
		}

		Color checkerBoardColor = Color.WhiteSmoke;

		public virtual Color CheckerBoardColor
		{
			get { return checkerBoardColor; }
			set { checkerBoardColor = value; }
		}

		#endregion


		public static event EventHandler CurrentThemeChanged;

		/// <summary>
		/// The event is raised with a null sender because it is static. Setting CurrentTheme does
		/// not call this method by itself.
		/// </summary>
		protected static void OnCurrentThemeChanged(EventArgs e)
		{
			if (CurrentThemeChanged != null)
				CurrentThemeChanged(null, e);
		}

		public object Tag { get; set; }
	}
}
