using System;
using System.Drawing;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// Représente un élément de menu qui peut éventuellement afficher une image et une coche.
	/// </summary>
	public class MenuItemEx : MenuItem
	{
		/// <summary>
		/// Variable interne permettant de définir l'image affichée par l'élément de menu.
		/// </summary>
		private Image _image;

		/// <summary>
		/// Initialise une nouvelle instance de la classe MenuItemEx.
		/// </summary>
		public MenuItemEx()
		{
		}

		/// <summary>
		/// Initialise une nouvelle instance de la classe MenuItemEx.
		/// </summary>
		/// <param name="text"></param>
		public MenuItemEx(string text) : base(text)
		{
		}

		/// <summary>
		/// Initialise une nouvelle instance de la classe MenuItemEx.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="onClick"></param>
		public MenuItemEx(string text, System.EventHandler onClick) : base(text, onClick)
		{
		}

		/// <summary>
		/// Initialise une nouvelle instance de la classe MenuItemEx.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="items"></param>
		public MenuItemEx(string text, MenuItem[] items) : base(text, items)
		{
		}

		/// <summary>
		/// Initialise une nouvelle instance de la classe MenuItemEx.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="onClick"></param>
		/// <param name="shortcut"></param>
		public MenuItemEx(string text, System.EventHandler onClick, Shortcut shortcut) : base(text, onClick, shortcut)
		{
		}

		/// <summary>
		/// Initialise une nouvelle instance de la classe MenuItemEx.
		/// </summary>
		/// <param name="mergeType"></param>
		/// <param name="mergeOrder"></param>
		/// <param name="shortcut"></param>
		/// <param name="text"></param>
		/// <param name="onClick"></param>
		/// <param name="onPopup"></param>
		/// <param name="onSelect"></param>
		/// <param name="items"></param>
		public MenuItemEx(MenuMerge mergeType, int mergeOrder, Shortcut shortcut, string text,
			EventHandler onClick, EventHandler onPopup, EventHandler onSelect, MenuItem[] items)
			: base(mergeType, mergeOrder, shortcut, text, onClick, onPopup, onSelect, items) {}

		/// <summary>
		/// Représente l'image affichée dans l'élément de menu.
		/// </summary>
		public Image Image
		{
			get
			{
				return _image;
			}
			set
			{
				// References are compared, so assigning the same image again does nothing and
				// UpdateImage runs only on a real change. Null clears the image.
				if (value != _image)
				{
					// This class never disposes the image; the caller keeps ownership of it.
					_image = value;
					UpdateImage();
				}
			}
		}

		void UpdateImage()
		{
		}
	}
}
