/*
 * Drives the main window's menu handlers against an installation that StandInGame writes into a
 * temp folder. It checks the settings dialog, the pack extractor, the icon extractor and the
 * refusal shown without an installation, then tests install validation, pack naming, localized
 * text lookup and text-token formatting directly. StandInFolder is a class fixture, so the folder
 * is written once for the whole class and deleted after it. UseInstallation overrides the install
 * folder and locale on GameInfoBasic.Default, and each test that sets them clears them with null
 * afterwards. RunHandler pumps the windows a handler opens and hands each one to a check. Get, Set
 * and Call reach private members by reflection, so the member names in strings must match the
 * program's members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using GameStandIn;
using ImageViewer.Controls;
using ImageViewer.Helpers;
using Sims4;
using Sims4.Common.Enums;
using Sims4.GameData.Enums;
using Sims4.GameSetup;
using Sims4.Localization;
using Xunit;

namespace ImageViewer.Tests.Extractors
{
	/// <summary>The stand-in installation and user folder, written once into a temp folder.</summary>
	public sealed class StandInFolder : IDisposable
	{
		/// <summary>
		/// GetRandomFileName gives each run its own folder, so runs don't share files.
		/// </summary>
		public readonly string Root = Path.Combine(Path.GetTempPath(), "standin-" + Path.GetRandomFileName());
		public string Install => Path.Combine(Root, "install");

		public StandInFolder()
		{
			StandInGame.WriteInstallation(Install);
			// The documents folder is pointed at Root, and the user folder is then written at the
			// matching path beneath it.
			GameEnvironment.Setup(new GameEnvironment.SetupParams { Documents = Root });
			StandInGame.WriteUserFolder(Path.Combine(Root, "Electronic Arts", "The Sims 4"));
		}

		public void Dispose()
		{
			// Reset undoes Setup before the folder is deleted, so no later setup keeps a path into
			// a folder that is gone.
			GameEnvironment.Reset();
			Directory.Delete(Root, true);
		}
	}

	/// <summary>
	/// The jobs that read a game installation, started from the main window's menu handlers on the
	/// stand-in installation, then the rules they rest on.
	/// </summary>
	public class ExtractorTests : IClassFixture<StandInFolder>
	{
		private readonly StandInFolder game;

		public ExtractorTests(StandInFolder game)
		{
			this.game = game;
		}

		[Fact]
		public void SettingsValidateTheFolderAndOkAppliesPathAndLanguageNowAndAtTheNextStart()
		{
			// These are nullable so that a check that never ran leaves null, and null fails both
			// Assert.False and Assert.True.
			bool? okOnInvalid = null, okOnValid = null;
			var shown = RunHandler("miConfigPaths_Click", form =>
			{
				Get<CheckBox>(form, "checkAuto").Checked = false;
				var path = Get<TextBox>(form, "txInstallDir");
				// Root holds only the install subfolder and is not an installation itself, so Ok
				// must be disabled there. The Install path must then enable it.
				path.Text = game.Root;
				// Validation is forced after each text change because the Ok state is read on the
				// very next line.
				form.ValidateChildren(ValidationConstraints.Selectable);
				okOnInvalid = Get<Button>(form, "btnOk").Enabled;
				path.Text = game.Install;
				form.ValidateChildren(ValidationConstraints.Selectable);
				okOnValid = Get<Button>(form, "btnOk").Enabled;
				// Index 6 of the locale list must be fr-FR, which the asserts below check in both
				// the settings and GameInfoBasic.
				Get<ComboBox>(form, "cbLocale").SelectedIndex = 6;
				Get<Button>(form, "btnOk").PerformClick();
				return true;
			});
			try
			{
				Assert.Equal(new[] { "ConfigPathsForm" }, shown);
				Assert.False(okOnInvalid);
				Assert.True(okOnValid);
				Assert.Equal(game.Install, Get<string>(Settings, "GamePath"));
				Assert.Equal("fr-FR", Get<string>(Settings, "GameLang"));
				Assert.Equal(game.Install, GameInfoBasic.Default.InstallDir);
				Assert.Equal("fr-FR", GameInfoBasic.Default.Locale);
				// The next start applies both again.
				UseInstallation(null);
				new MainForm().Dispose();
				Assert.Equal(game.Install, GameInfoBasic.Default.InstallDir);
				Assert.Equal("fr-FR", GameInfoBasic.Default.Locale);
			}
			finally
			{
				// The saved settings are emptied in finally so that other tests and later runs
				// don't start with this folder and locale.
				Set(Settings, "GamePath", "");
				Set(Settings, "GameLang", "");
				UseInstallation(null);
			}
		}

		[Fact]
		public void PackExtractorListsSortsAndDetailsThePacks()
		{
			UseInstallation(game.Install);
			string copied = null;
			var shown = RunHandler("miPacksExtractor_Click", form =>
			{
				var list = Get<ListView>(form, "lvPacks");
				// Code turns each title into a pack code. Unsorted, the list is Base, EP01, SP01,
				// GP01, and every item's first icon must be 32x32.
				Assert.Equal(new[] { "Base", "EP01", "SP01", "GP01" }, list.Items.Cast<ListViewItem>().Select(k => Code(k.Text)));
				Assert.All(list.Items.Cast<ListViewItem>(), k => Assert.Equal(new Size(32, 32), Get<Image[]>(k.Tag, "Icons")[0].Size));
				Get<CheckBox>(form, "checkSort").Checked = true;
				Get<CheckBox>(form, "checkSortDescending").Checked = true;
				// Descending sort must give the exact reverse of the unsorted order.
				Assert.Equal(new[] { "GP01", "SP01", "EP01", "Base" }, list.Items.Cast<ListViewItem>().Select(k => Code(k.Text)));

				// The base game first: three worlds and two store links, one under the other.
				list.Items[3].Selected = true;
				// SelectionChanged is called directly so the details are refreshed before they are
				// read.
				Call(form, "SelectionChanged");
				LinkLabel url1 = Get<LinkLabel>(form, "lbPackUrl1"), url2 = Get<LinkLabel>(form, "lbPackUrl2");
				Assert.Equal(url1.Left, url2.Left);
				Assert.True(url2.Top > url1.Top);
				list.SelectedItems.Clear();
				// In descending order, index 2 is EP01, the expansion.
				list.Items[2].Selected = true;
				Call(form, "SelectionChanged");
				Assert.Equal("Stand-in Expansion", Get<Label>(form, "lbPackTitle").Text);
				Assert.Equal(Text("Pack_EXPANSION"), Get<Label>(form, "lbPackType").Text);
				// The ID label shows the numeric pack ID, two spaces, then the code in
				// parentheses.
				Assert.Equal((int)GamePackID.EP01 + "  (EP01)", Get<Label>(form, "lbPackID").Text);
				Assert.Equal("1", Get<Label>(form, "lbPackOrder").Text);
				Assert.Equal("https://www.thesims.com/store/stand-in-expansion", Get<LinkLabel>(form, "lbPackUrl1").Text);
				Assert.Equal(new[] { 32, 64, 128, 64 }, new[] { "imageBox1", "imageBox2", "imageBox3", "imageBox4" }.Select(k => Get<global::SeldaZa.Windows.Forms.ImageBox>(form, k).Image.Width));
				// Only visible world controls are taken, and the two names of EP01 are compared
				// sorted, so the order in which they are laid out doesn't matter.
				var worlds = Get<Panel>(form, "worldLayout").Controls.OfType<WorldControl>().Where(k => k.Visible).ToArray();
				Assert.Equal(new[] { "Harbour Town", "Island Camp" }, worlds.Select(k => k.WorldName).OrderBy(k => k));
				Assert.All(worlds, k => Assert.Equal(64, k.WorldOverlayImageFrames.Length));
				Assert.All(worlds, k => Assert.Equal(new Size(512, 256), k.WorldImage.Size));
				// The clipboard text is read inside the check while the form is still open, and it
				// is asserted after RunHandler returns.
				Call(form, "miCopyToClipboard_Click", null, EventArgs.Empty);
				copied = Clipboard.GetText();
				return true;
			});
			UseInstallation(null);
			Assert.Equal(new[] { "PacksExtractorForm" }, shown);
			Assert.Contains("ID: " + (int)GamePackID.EP01 + "  (EP01)", copied);
			// The carriage returns are removed so the comparison doesn't depend on line endings.
			// The text must end with each world's name followed by its description.
			Assert.EndsWith("Harbour Town\nA town by the sea.\nIsland Camp\nA camp to visit.\n", copied.Replace("\r", ""));
		}

		[Fact]
		public void PackReaderReadsThePackTuningOfTheInstallation()
		{
			UseInstallation(game.Install);
			try
			{
				// Extra packs and packs with a negative release order are filtered out, which
				// leaves the four packs of the installation.
				var packs = new Sims4TrayImporter.PackData.PackReader().PackInfos.Where(k => !k.IsExtra && k.ReleaseOrder >= 0).ToArray();
				Assert.Equal(new[] { "Base", "EP01", "SP01", "GP01" }, packs.Select(k => k.PackName));
				Assert.Equal(new[] { 0, 1, 2, 3 }, packs.Select(k => k.ReleaseOrder));
				Assert.Equal(GamePackType.EXPANSION, packs[1].PackType);
				Assert.Equal(2, packs[1].RegionList.Count);
			}
			finally
			{
				UseInstallation(null);
			}
		}

		[Fact]
		public void IconExtractorListsFiltersSearchesSortsAndFormats()
		{
			UseInstallation(game.Install);
			var shown = RunHandler("miBuffsExtractor_Click", form =>
			{
				// Returning false until ready is set makes RunHandler try this check again on a
				// later idle pass.
				if (!Get<bool>(form, "ready"))
					return false;
				Assert.Equal(new[] { "Buff_EP01_Focused", "Buff_EP01_Inspired", "Buff_StandIn_Happy", "Buff_StandIn_Tense" }, Column(form, "Name"));
				Assert.Equal(new[] { "EP01", "EP01", "Base", "Base" }, Column(form, "Pack"));
				Assert.Equal(new[] { "Focused", "Sea Breeze", "Feeling Good", "Deadline" }, Column(form, "DisplayName"));
				// CreateItem builds the row for index 2, Buff_StandIn_Happy: its third subitem is
				// the description, and it also caches a 64x64 image for that index.
				var row = (ListViewItem)Call(form, "CreateItem", 2);
				Assert.Equal("This Sim feels his best.", row.SubItems[2].Text);
				Assert.Equal(new Size(64, 64), Get<Dictionary<int, Image>>(form, "contentImageCache")[2].Size);
				// With generic text off, tokens become placeholders such as <SIMFIRSTNAME>. With
				// formatting off as well, the raw tokens come through unchanged.
				Get<CheckBox>(form, "cbTextFormatGeneric").Checked = false;
				Assert.Equal("<SIMFIRSTNAME> feels his best.", ((ListViewItem)Call(form, "CreateItem", 2)).SubItems[2].Text);
				Get<CheckBox>(form, "cbTextFormatEnabled").Checked = false;
				Assert.Equal("{0.SimFirstName} feels {M0.his}{F0.her} best.", ((ListViewItem)Call(form, "CreateItem", 2)).SubItems[2].Text);

				var groups = Get<ComboBox>(form, "cbDataGroups");
				// Index 0 is the "All" group, so groups 1 to Count−1 are selected in turn and
				// their rows counted. The counts are compared sorted, so the order of the groups
				// doesn't matter.
				var counts = Enumerable.Range(1, groups.Items.Count - 1).Select(i => { groups.SelectedIndex = i; return Column(form, "Name").Length; }).ToArray();
				Assert.Equal(new[] { 1, 1, 2 }, counts.OrderBy(k => k));
				groups.SelectedIndex = 0;
				Call(form, "FilterContentByText", "sea");
				Assert.Equal(new[] { "Buff_EP01_Inspired" }, Column(form, "Name"));
				// An empty filter brings back every row before the sort test.
				Call(form, "FilterContentByText", "");
				var lv = Get<ListView>(form, "lvBuffItems");
				// The first click on column 1 sorts display names ascending, and a second click
				// reverses the order so that Sea Breeze comes first.
				Call(form, "lvBuffItems_ColumnClick", lv, new ColumnClickEventArgs(1));
				Assert.Equal(new[] { "Deadline", "Feeling Good", "Focused", "Sea Breeze" }, Column(form, "DisplayName"));
				Call(form, "lvBuffItems_ColumnClick", lv, new ColumnClickEventArgs(1));
				Assert.Equal("Sea Breeze", Column(form, "DisplayName")[0]);

				// Type 1 lists traits, and its own groups replace the buff groups, with the
				// localized "All" text first.
				Get<ComboBox>(form, "cbDataTypes").SelectedIndex = 1;
				Assert.Equal(new[] { "trait_EP01_Explorer", "trait_GP01_Camper", "trait_StandIn_Cheerful", "trait_StandIn_Walker" }, Column(form, "Name"));
				Assert.Equal(new[] { Text("All"), "Personality", "GamePlay", "WalkStyle" }, groups.Items.Cast<object>().Select(k => k.ToString()));
				// Icon mode makes CreateItem cache 128x128 images instead of 64x64, and
				// ExtractFinalImage returns the same size.
				Call(form, "toIconMode_Click", null, EventArgs.Empty);
				Call(form, "CreateItem", 0);
				Assert.Equal(new Size(128, 128), Get<Dictionary<int, Image>>(form, "contentImageCache")[0].Size);
				var items = Get<IList>(form, "displayedItems");
				Assert.Equal(new Size(128, 128), ((Image)Call(form, "ExtractFinalImage", 0, items[0], false)).Size);
				// Type 2 lists aspirations, and the group filter is disabled for it.
				Get<ComboBox>(form, "cbDataTypes").SelectedIndex = 2;
				Assert.Equal(new[] { "Aspiration_EP01_Traveller", "Aspiration_StandIn_Painter" }, Column(form, "Name"));
				Assert.False(groups.Enabled);
				return true;
			});
			UseInstallation(null);
			Assert.Equal(new[] { "BuffsExtractorForm" }, shown);
		}

		[Fact]
		public void ToolsRefuseWithAMessageWithoutAnInstallation()
		{
			// Root exists but is not an installation, so both tools must show a message box
			// instead of their own window.
			UseInstallation(game.Root);
			try
			{
				var shown = RunHandler("miPacksExtractor_Click", form => true).Concat(RunHandler("miBuffsExtractor_Click", form => true));
				Assert.Equal(new[] { "MessageBoxForm", "MessageBoxForm" }, shown);
			}
			finally
			{
				UseInstallation(null);
			}
		}

		[Fact]
		public void InstallationNeedsTheClientPackagesAndTheGameExe()
		{
			var info = new GameInfoBasic();
			// An exe path is checked relative to the folder: an existing one passes and a missing
			// one fails. The Data subfolder, null and the Demo product are all rejected for this
			// folder.
			Assert.True(info.IsValidInstallDir(game.Install, "Game/Bin/TS4.exe"));
			Assert.False(info.IsValidInstallDir(game.Install, "Game/Bin/Missing.exe"));
			Assert.False(info.IsValidInstallDir(Path.Combine(game.Install, "Data")));
			Assert.False(info.IsValidInstallDir(null));
			Assert.False(new GameInfoBasic(GameInfoProduct.Demo).IsValidInstallDir(game.Install));
		}

		[Fact]
		public void PacksAreNamedByReleaseOrderWithinTheirType()
		{
			using (var form = NewForm("PacksExtractorForm"))
			{
				// Each tuple holds a pack ID, its type and its release order.
				var packs = new[] { (GamePackID.EP02, GamePackType.EXPANSION, 1), (GamePackID.EP01, GamePackType.EXPANSION, 2), (GamePackID.Base, GamePackType.BASE, 0),
					(GamePackID.GP01, GamePackType.GAME, -1), (GamePackID.SP01, GamePackType.STUFF, 3), (GamePackID.FP01, GamePackType.FREE, 4) }.Select(k =>
				{
					// PackInfo is a non-public nested type of the form, so it is created by
					// reflection with non-public constructors allowed.
					var pack = Activator.CreateInstance(form.GetType().GetNestedType("PackInfo", BindingFlags.NonPublic), true);
					Set(pack, "PackId", k.Item1);
					Set(pack, "PackType", k.Item2);
					Set(pack, "ReleaseOrder", k.Item3);
					return pack;
				}).ToArray();
				// A List of PackInfo is built by reflection because the type can't be named in
				// this code.
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(packs[0].GetType()));
				foreach (var pack in packs)
					list.Add(pack);
				Call(form, "SetPackIdNames", list, new List<int>());
				// Expansions are renamed by release order within their type: EP02, with order 1,
				// becomes EP01, and EP01, with order 2, becomes EP02. Base becomes BASE, and the
				// others keep their own codes, including GP01 with order −1.
				Assert.Equal(new[] { "EP01", "EP02", "BASE", "GP01", "SP01", "FP01" }, packs.Select(k => Get<string>(k, "PackIdName")));
				// From " 0x1, 0x2 --- 1, 2, " only the part after --- is kept. It is split on
				// commas and trimmed, and the empty trailing item is dropped.
				Assert.Equal(new[] { "1", "2" }, (string[])Call(form, "ExtractCDATA", " 0x1, 0x2 --- 1, 2, "));
			}
		}

		[Fact]
		public void PackTextsFollowTheUiCultureThenTheGameLocale()
		{
			// The UI culture is saved so that the finally block can restore it for the other
			// tests.
			var culture = CultureInfo.CurrentUICulture;
			GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.Locale, "en_US");
			using (var form = NewForm("PacksExtractorForm"))
			{
				try
				{
					// The cache is filled directly, so no package is read.
					Set(form, "stringsCache", new Dictionary<LocaleCode, Dictionary<uint, string>>
					{
						[LocaleCode.English] = new Dictionary<uint, string> { [1] = "Hello", [2] = "Only English" },
						[LocaleCode.French] = new Dictionary<uint, string> { [1] = "Bonjour" },
					});
					// With a French UI, French wins. A key missing in French falls back to
					// English, the game locale set above, and an unknown key gives an empty
					// string. With a German UI there is no table, so English is used.
					CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("fr-FR");
					Assert.Equal("Bonjour", Call(form, "GetLocalizedString", 1u));
					Assert.Equal("Only English", Call(form, "GetLocalizedString", 2u));
					Assert.Equal("", Call(form, "GetLocalizedString", 3u));
					CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
					Assert.Equal("Hello", Call(form, "GetLocalizedString", 1u));
				}
				finally
				{
					CultureInfo.CurrentUICulture = culture;
					GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.Locale, null);
				}
			}
		}

		[Fact]
		public void GameTextTokensFollowGenderNumberAndLanguage()
		{
			GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.Locale, "en_US");
			try
			{
				// M0 and F0 pick text by the gender of argument 0, S0 and P0 pick singular or
				// plural, and a ! prefix negates the test. A male gets "He left with a bag." and a
				// female additionally gets " alone".
				const string text = "{M0.He}{F0.She} left{!S0. them all}{!M0. alone} with a {S0.bag}{P0.bags}.";
				Assert.Equal("He left with a bag.", StringTableFormater.Format(text, new object[] { new StringTableFormater.SimInfo(SimGender.Male, SimAge.YoungAdult) }, true));
				Assert.Equal("She left alone with a bag.", StringTableFormater.Format(text, new object[] { new StringTableFormater.SimInfo(SimGender.Female, SimAge.YoungAdult) }, true));
				// The enAn modifier puts the English article before the object name. {0.Count} has
				// no value here, so it becomes <COUNT>.
				Assert.Equal("Take an apple and <COUNT>.", StringTableFormater.Format("Take {0.ObjectName|enAn} and {0.Count}.", new object[] { new StringTableFormater.ObjInfo("apple|F") }, true));
				// With no arguments and generic text on, the sim tokens become generic words.
				Assert.Equal("This Sim waves. This household", StringTableFormater.Format("{0.SimFirstName} waves. {0.SimName}", null, true));
				Assert.Equal("<SIMFIRSTNAME> waves", StringTableFormater.Format("{0.SimFirstName} waves", null, false));
				// {1.Number} refers to a second argument, but only one is passed, so it falls back
				// to the placeholder.
				Assert.Equal("<NUMBER>", StringTableFormater.Format("{1.Number}", new object[] { 5 }, true));
				// The V flag in "apple|FV" makes {V0.} true and selects "an". "pear|F" lacks the
				// flag and takes "a".
				Assert.Equal("an apple, a pear", StringTableFormater.Format("{V0.an }{!V0.a }{0.ObjectName}, {V1.an }{!V1.a }{1.ObjectName}", new object[] { new StringTableFormater.ObjInfo("apple|FV"), new StringTableFormater.ObjInfo("pear|F") }, true));
				// Without arguments {V0.} is false, so "a" is chosen.
				Assert.Equal("a x", StringTableFormater.Format("{V0.an }{!V0.a }x", null, true));
			}
			finally
			{
				GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.Locale, null);
			}
		}

		#region Helpers

		/// <summary>
		/// Settings.Default is reached by reflection, with no compile-time reference to the
		/// settings type.
		/// </summary>
		private static readonly object Settings = typeof(MainForm).Assembly.GetType("ImageViewer.Properties.Settings").GetProperty("Default").GetValue(null);

		/// <summary>A text of the program's string resources.</summary>
		private static string Text(string name)
		{
			// Both public and non-public static properties are searched, so the lookup works
			// whichever access the resource class has.
			return (string)typeof(MainForm).Assembly.GetType("ImageViewer.Strings").GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
		}

		/// <summary>Points the program at an installation folder (null: back to the registry).</summary>
		private static void UseInstallation(string installDir)
		{
			// Whenever a folder is set, en_US is forced as the locale so that the expected texts
			// are English. Passing null clears both overrides.
			GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.InstallDir, installDir);
			GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.Locale, installDir == null ? null : "en_US");
		}

		/// <summary>
		/// Runs a menu handler of the main window; each window it shows is handed to check once
		/// idle (again until check returns true), then closed unless it closed itself. Returns the
		/// type names of the windows shown.
		/// </summary>
		private static List<string> RunHandler(string handler, Func<Form, bool> check)
		{
			// If the handler shows a modal window, Idle fires inside that window's message loop.
			// The 100 ms timer keeps messages arriving, so Idle fires again and again without any
			// input.
			var shown = new List<string>();
			Exception error = null;
			// busy blocks reentry, because a check that pumps messages, such as a PerformClick
			// that closes a dialog, can raise Idle while it is still running.
			bool busy = false;
			var clock = Stopwatch.StartNew();
			using (var main = new MainForm())
			using (var tick = new Timer { Interval = 100, Enabled = true })
			{
				EventHandler idle = (s, e) =>
				{
					// The last visible open form other than the main window is taken as the window
					// just shown.
					var form = Application.OpenForms.Cast<Form>().LastOrDefault(k => k != main && k.Visible);
					if (form == null || busy)
						return;
					busy = true;
					try
					{
						// After 60 seconds the form is recorded and closed anyway, so a check that
						// keeps returning false can't hang the test.
						if (check(form) || clock.Elapsed.TotalSeconds > 60)
							shown.Add(form.GetType().Name);
						else
							return;
					}
					catch (Exception e2)
					{
						// The exception is kept and rethrown after the handler returns, instead of
						// escaping into the message loop from inside Idle.
						error = e2;
					}
					finally
					{
						busy = false;
					}
					// A form that has set a DialogResult or hidden itself is left alone. Any other
					// form is closed so that the handler can return.
					if (form.Visible && form.DialogResult == DialogResult.None)
						form.Close();
				};
				Application.Idle += idle;
				try
				{
					Call(main, handler, null, EventArgs.Empty);
				}
				finally
				{
					// The Idle hook is removed even when the handler throws, so later tests don't
					// receive stray checks.
					Application.Idle -= idle;
				}
			}
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
			return shown;
		}

		private static Form NewForm(string name)
		{
			// Passing true allows a dialog whose constructor is non-public to be created.
			return (Form)Activator.CreateInstance(typeof(MainForm).Assembly.GetType("ImageViewer.Dialogs." + name), true);
		}

		private static string Code(string title)
		{
			return title.Contains("Expansion") ? "EP01" : title.Contains("Stuff") ? "SP01" : title.Contains("Game Pack") ? "GP01" : "Base";
		}

		private static string[] Column(Form form, string name)
		{
			// Reads one member from each displayed row, in the list's current order after
			// filtering and sorting.
			return Get<IList>(form, "displayedItems").Cast<object>().Select(k => Get<object>(k, name).ToString()).ToArray();
		}

		private static T Get<T>(object target, string name)
		{
			// Walks up the base types with DeclaredOnly, so private members declared in a base
			// class are found as well.
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				var field = type.GetField(name, flags);
				if (field != null)
					return (T)field.GetValue(target);
				var property = type.GetProperty(name, flags);
				if (property != null)
					return (T)property.GetValue(target);
			}
			throw new MissingMemberException(target.GetType().Name, name);
		}

		private static void Set(object target, string name, object value)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			// Unlike Get, Set looks only at the object's own type, so private members inherited
			// from a base class are not reached.
			var field = target.GetType().GetField(name, flags);
			if (field != null)
				field.SetValue(target, value);
			else
				target.GetType().GetProperty(name, flags).SetValue(target, value);
		}

		private static object Call(object target, string name, params object[] args)
		{
			var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.First(k => k.Name == name && k.GetParameters().Length == args.Length);
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				// Throw rethrows the inner exception with its own stack, so a failed assert shows
				// its real cause. The plain throw after it is never reached.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		#endregion
	}
}
