/*
 * Defines the dark palette. The constructor writes every colour through the base properties, and
 * the overrides make those values read-only by discarding any assignment, so the palette is fixed
 * once the theme is constructed.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ImageViewer.Themes
{
	class ThemeDark : Theme
	{
		public ThemeDark()
		{
			// CheckerColor and CheckerBoardColor are not overridden, so assigning them through
			// this works and they stay settable later, unlike the colours below.
			this.Name = "Dark";

			// Pour les images transparences, affichage de la grille
			this.CheckerColor = Color.DarkGray;
			this.CheckerBoardColor = Color.LightGray;

			// These assignments must go through base because this class's setters are empty.
			// Writing this.MainColor here would leave the value at Color.Empty.
			base.MainColor = Color.FromArgb(45, 45, 48);
			base.WorkColor = Color.FromArgb(28, 28, 28);
			base.ForeColor = Color.Gainsboro;
			base.EditToolColor = Color.FromArgb(51, 51, 55);
			base.EditColor = Color.FromArgb(37, 37, 38);
			base.SelectedColor = Color.FromArgb(0, 122, 204);
			base.ButtonHotColor = Color.FromArgb(62, 62, 64);
			base.AccentColor1 = Color.FromArgb(122, 193, 255);
			base.AccentColor2 = Color.FromArgb(55, 134, 212);

			base.StatusColor0 = Color.FromArgb(104, 33, 122);
			base.StatusColor1 = Color.FromArgb(0, 122, 204);
			base.StatusColor2 = Color.FromArgb(202, 81, 0);

			base.LinkNormalColor = Color.FromArgb(55, 134, 212);
			base.LinkDisabledColor = Color.FromArgb(108, 108, 110);
		}

		#region Couleurs

		public override Color MainColor
		{
			get { return base.MainColor; }
			// The empty setter silently ignores assignments after construction, here and in every
			// override below.
			set { }
		}

		public override Color WorkColor
		{
			get { return base.WorkColor; }
			set { }
		}

		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set { }
		}

		public override Color EditToolColor
		{
			get { return base.EditToolColor; }
			set { }
		}

		public override Color EditColor
		{
			get { return base.EditColor; }
			set { }
		}

		public override Color SelectedColor
		{
			get { return base.SelectedColor; }
			set { }
		}

		public override Color ButtonHotColor
		{
			get { return base.ButtonHotColor; }
			set { }
		}

		public override Color AccentColor1
		{
			get { return base.AccentColor1; }
			set { }
		}

		public override Color AccentColor2
		{
			get { return base.AccentColor2; }
			set { }
		}

		public override Color StatusColor0
		{
			get { return base.StatusColor0; }
			set { }
		}

		public override Color StatusColor1
		{
			get { return base.StatusColor1; }
			set { }
		}

		public override Color StatusColor2
		{
			get { return base.StatusColor2; }
			set { }
		}

		public override Color LinkNormalColor
		{
			get { return base.LinkNormalColor; }
			set { }
		}

		public override Color LinkHotColor
		{
			// The hot, pressed and visited link colours are never stored. They read
			// LinkNormalColor, so they always match it.
			get { return this.LinkNormalColor; }
			set { }
		}

		public override Color LinkPressedColor
		{
			get { return this.LinkNormalColor; }
			set { }
		}

		public override Color LinkDisabledColor
		{
			// Unlike those three, the disabled link colour keeps its own value set in the
			// constructor.
			get { return base.LinkDisabledColor; }
			set { }
		}

		public override Color LinkVisitedColor
		{
			get { return this.LinkNormalColor; }
			set { }
		}
		#endregion
	}
}
