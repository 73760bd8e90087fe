using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ImageViewer.Tests
{
	public class MainFormTests
	{
		/// <summary>
		/// Starts the program through its own entry point (culture, settings, MainForm, message
		/// loop) and closes the main window once it is shown with its menus.
		/// </summary>
		[Fact]
		public void ProgramShowsMainWindowAndCloses()
		{
			MainForm shown = null;
			int menus = 0;
			EventHandler idle = (s, e) =>
			{
				var form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
				if (form == null || !form.Visible || shown != null)
					return;
				shown = form;
				menus = form.Menu.MenuItems.Count;
				form.Close();
			};
			Application.Idle += idle;
			try
			{
				typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
			}
			finally
			{
				Application.Idle -= idle;
			}
			Assert.NotNull(shown);
			Assert.True(menus >= 5);
			Assert.True(shown.IsDisposed);
		}
	}
}
