/*
 * Drives MainForm through its private handlers and fields, reached by reflection, against packages
 * that StandInGame writes once into a temporary folder shared by the whole class. xUnit builds a
 * new instance, and so a new form, for each test. The constructor points GameEnvironment and
 * GameInfoBasic at that folder before MainForm is created, and gives each test its own output
 * folder as the save path. Modal dialogs are answered by a timer that finds each newly visible
 * form and runs the next scripted answer on it, so each handler that calls ShowDialog can return.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GameStandIn;
using ImageViewer.Components;
using ImageViewer.Controls;
using ImageViewer.Helpers;
using Sims4;
using Sims4.GameData;
using Sims4.GameSetup;
using Xunit;
using IndexEntry = Sims4.GameData.Package.IndexEntry;

namespace ImageViewer.Tests
{
	/// <summary>
	/// The main window's jobs, through MainForm's own handlers, on the stand-in's packages. Dialogs
	/// are answered by pressing their buttons as a user would.
	/// </summary>
	public class MainWindowTests : IDisposable
	{
		/// <summary>
		/// Static initializers run in textual order, so Root is assigned before Client and UserDir
		/// read it.
		/// </summary>
		static readonly string Root = WriteGame();
		static readonly string Client = Path.Combine(Root, "install", "Data", "Client");
		static readonly string UserDir = Path.Combine(Root, "Documents", "Electronic Arts", "The Sims 4");
		/// <summary>
		/// A fresh GUID-named folder per test instance keeps one test's converted and extracted
		/// files apart from another's.
		/// </summary>
		readonly string output = Directory.CreateDirectory(Path.Combine(Root, "out", Guid.NewGuid().ToString("N"))).FullName;
		readonly MainForm form;

		static string WriteGame()
		{
			string root = Path.Combine(Path.GetTempPath(), "iv-main-" + Guid.NewGuid().ToString("N"));
			StandInGame.WriteInstallation(Path.Combine(root, "install"));
			StandInGame.WriteUserFolder(Path.Combine(root, "Documents", "Electronic Arts", "The Sims 4"));
			return root;
		}

		public MainWindowTests()
		{
			// The environment and overrides are set before the form is constructed.
			GameEnvironment.Setup(new GameEnvironment.SetupParams { Documents = Path.Combine(Root, "Documents") });
			GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.rootDir, Path.Combine(Root, "install"));
			GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.localPath, "en_US");
			form = new MainForm();
			// Showing the form makes layout run, which FilterBarKeepsApplyInSightAtAnyWidth
			// measures.
			form.Show();
			// Store is a field of the form, so it can only be set after construction; the convert,
			// extract and animation tests expect their files in output.
			Store.LastSavePath = output;
		}

		public void Dispose()
		{
			form.Dispose();
		}

		#region Helpers

		object Call(string name, params object[] args) => CallOn(form, name, args);
		static object CallOn(object target, string name, params object[] args) =>
			target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(target, args);
		T Field<T>(string name) => Field<T>(form, name);
		static T Field<T>(object target, string name) =>
			(T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		/// <summary>
		/// Passes the menu item as sender, as WinForms does when a user clicks it.
		/// </summary>
		void Click(string handler, string item) => Call(handler, Field<MenuItem>(item), EventArgs.Empty);
		LibraryStore Store => Field<LibraryStore>("libStore");
		ListView Gallery => Field<ListView>("lvGallery");
		PreviewPane Preview => Field<PreviewPane>("previewPane");
		string Status => Field<ToolStripStatusLabel>("statusFileCount").Text;
		/// <summary>
		/// The tests treat gallery index i and Shown[i] as the same entry, since the gallery is a
		/// virtual list over this array.
		/// </summary>
		IndexEntry[] Shown => Store.DisplayedEntriesInternal;

		void Open(string path) => Assert.True((bool)Call("OpenFile", path));

		/// <summary>
		/// Replaces the whole selection, then calls SelectionChanged itself so the preview is
		/// current before the next assertion.
		/// </summary>
		void Select(params int[] indices)
		{
			Gallery.SelectedIndices.Clear();
			foreach (int i in indices)
				Gallery.SelectedIndices.Add(i);
			Call("SelectionChanged");
		}

		/// <summary>
		/// Returns -1 when no shown entry has the type and passes the optional test.
		/// </summary>
		int IndexOf(uint type, Func<IndexEntry, bool> also = null) =>
			Array.FindIndex(Shown, k => k.mType == type && (also == null || also(k)));

		/// <summary>A DDS with (ATI2) or without its mask in group 1.</summary>
		int Dds(bool ati) => IndexOf(StandInGame.DDS, k => k.mGroup == 0 && ati == Shown.Any(m => m.mGroup == 1 && m.FullInstance == k.FullInstance));

		/// <summary>
		/// Runs the action; each dialog it opens, in turn, gets the next answer.
		/// </summary>
		static void Answer(Action action, params Action<Form>[] answers)
		{
			// Forms already open, such as the main form, are recorded so they are never taken for
			// a dialog.
			var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			int next = 0;
			// A WinForms Timer ticks on the UI thread, also inside a modal dialog's message loop,
			// so action can block in ShowDialog while ticks answer it.
			using (var timer = new Timer { Interval = 50 })
			{
				timer.Tick += (s, e) =>
				{
					// Dropping hidden forms lets a form instance that is shown again be answered
					// again.
					seen.RemoveWhere(f => !f.Visible);
					// The last visible unrecorded form is taken, so a dialog opened from another
					// dialog is answered before its owner.
					Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
					// Dialogs beyond the scripted answers are left open.
					if (dialog == null || next >= answers.Length)
						return;
					seen.Add(dialog);
					// next is advanced before the answer runs, so an answer that opens further
					// dialogs, such as the animation one, sees the count already moved.
					answers[next++](dialog);
				};
				timer.Start();
				action();
			}
			// Fails when fewer dialogs appeared than answers were given; for Answer(act, a, b) the
			// first new dialog gets a and the second gets b.
			Assert.Equal(answers.Length, next);
		}

		/// <summary>
		/// Runs the optional setup on the dialog, then clicks the button whose text matches with
		/// mnemonic ampersands removed, so "&amp;Save" matches "Save"; First throws if there is
		/// none.
		/// </summary>
		static Action<Form> Press(string text, Action<Form> before = null) => f =>
		{
			before?.Invoke(f);
			All<Button>(f).First(b => b.Text.Replace("&", "") == text).PerformClick();
		};

		/// <summary>
		/// Depth-first walk that yields a parent before its children.
		/// </summary>
		static IEnumerable<T> All<T>(Control c) =>
			c.Controls.Cast<Control>().SelectMany(k => (k is T t ? new[] { t } : new T[0]).Concat(All<T>(k)));

		/// <summary>
		/// Argument 0 is the type, 1 the group and 2 the instance, so "0x{1:x8}!0x{2:x16}.0x{0:x8}"
		/// writes group, then instance, then type.
		/// </summary>
		static string Name(IndexEntry e, string format) => string.Format(format, e.mType, e.mGroup, e.FullInstance);

		#endregion

		[Fact]
		public void OpenShowsAThumbnailForEveryImageEntryAndTheCount()
		{
			// Runs on one game package and on the thumbnail cache from the user folder.
			foreach (string path in new[] { Path.Combine(Client, "ClientFullBuild0.package"), Path.Combine(UserDir, "localthumbcache.package") })
			{
				Open(path);
				int images;
				using (Package package = Package.Open(path))
					images = package.Entries.Count(k => ImageUtility.IsImage(k.mType));
				Assert.Equal(images, Gallery.VirtualListSize);
				Assert.Equal(images + " items found", Status);
				for (int i = 0; i < images; i++)
					Call("CreateItem", i);
				Assert.All(Enumerable.Range(0, images), i => Assert.NotNull(Field<Dictionary<int, Image>>("contentImageCache")[i]));
			}
		}

		[Fact]
		public void FileOpenAddsTheRecentFileWhichReopensDropsWhenGoneAndErases()
		{
			string path = Path.Combine(Client, "UI.package");
			Answer(() => Click("miOpenFile_Click", "miOpenFile"),
				Press("Open", f => All<ComboBox>(f).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path));
			var mru = Field<MRUManager>("mruManager");
			Assert.Equal(path, Store.PackageInternal.FileName);
			// LastOpenPath becomes the folder of the opened file.
			Assert.Equal(Client, Store.LastOpenPath);
			Assert.Equal(new[] { path }, mru.Items);

			// Never created, so clicking it in the recent list must drop it.
			string gone = Path.Combine(output, "gone.package");
			mru.AppendItems(gone);
			Call("miCloseFile_Click", (object)null, EventArgs.Empty);
			Call("MruManager_ItemClicked", mru, new MRUItemClickedEventArgs(gone));
			Assert.DoesNotContain(gone, mru.Items);
			Call("MruManager_ItemClicked", mru, new MRUItemClickedEventArgs(path));
			Assert.Equal(path, Store.PackageInternal.FileName);

			CallOn(mru, "MenuItemClear_Clicked", (object)null, EventArgs.Empty);
			Assert.Empty(mru.Items);
			// A batch naming one path twice keeps it once, at its last place.
			mru.LoadItems("a.package", "b.package", "A.package");
			Assert.Equal(new[] { "b.package", "A.package" }, mru.Items);
		}

		[Fact]
		public void CommonFilesOpenEachPackageTheThumbnailCacheAndMore()
		{
			var menu = Field<MenuItem>("miCommonFiles");
			// Separators and everything from index 14 on are skipped.
			foreach (MenuItem item in menu.MenuItems.Cast<MenuItem>().Where(k => k.Text != "-" && k.Index < 14))
			{
				Call("miOpenCommonFile_Click", item, EventArgs.Empty);
				// Index 12 opens the thumbnail cache in the user folder; every other item opens
				// Client/<menu text without ampersand>.package.
				string expected = item.Index == 12 ? Path.Combine(UserDir, "localthumbcache.package") : Path.Combine(Client, item.Text.Replace("&", "") + ".package");
				Assert.Equal(expected, Store.PackageInternal?.FileName);
				// Only the thumbnail cache allows editing.
				Assert.Equal(item.Index == 12, Field<bool>("STATE_allowEditPackage"));
			}
			// Index 14 shows the open dialog, which is cancelled; its initial folder must already
			// be Client.
			Answer(() => Call("miOpenCommonFile_Click", menu.MenuItems[14], EventArgs.Empty), Press("Cancel"));
			Assert.Equal(Client, Field<OpenFileDialog>("openPackageFileDialog").InitialDirectory);

			Call("miCloseFile_Click", (object)null, EventArgs.Empty);
			// Closing restores the bare title and empties the store, gallery and status.
			Assert.Equal(Field<string>("title"), form.Text);
			Assert.Null(Store.PackageInternal);
			Assert.Equal(0, Gallery.VirtualListSize);
			Assert.Equal("", Status);
		}

		[Fact]
		public void PreviewShowsTheEntryItsAtiImageColourAndZoom()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			// An ATI2 texture that has its mask in group 1.
			int ati = Dds(true);
			Select(ati);
			Assert.Equal(Name(Shown[ati], "0x{1:x8}!0x{2:x16}.0x{0:x8}"), Preview.ImageName);
			Assert.Equal("DDS [ATI2]", Preview.ImageFormat);
			Assert.Equal("256 x 256", Preview.ImageDimension);
			Assert.Equal("1", Preview.ImageCount);
			Assert.NotNull(Preview.ImageATI);

			var colours = Field<ComboBox>(Preview, "chBgColors");
			// Picking a background colour in the preview passes it on to the picture viewer.
			colours.SelectedItem = Color.Red;
			Assert.Equal(Color.Red, Field<global::SeldaZa.Windows.Forms.PictureViewer>(Preview, "pictureViewer").BoardColor);

			var viewer = Field<global::SeldaZa.Windows.Forms.PictureViewer>(Preview, "pictureViewer");
			Rectangle bounds = viewer.ImageBounds;
			Form zoom = null;
			string zoomed = null;
			// A left click at the image centre opens a zoom window; the answer scrolls one wheel
			// notch (delta 120), reads the title, which must end in a percentage, and closes it.
			Answer(() => CallOn(Preview, "pictureViewer_Click", viewer, new MouseEventArgs(MouseButtons.Left, 1, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2, 0)),
				f =>
				{
					zoom = f;
					All<global::SeldaZa.Windows.Forms.PictureViewer>(f).First().PerformMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 10, 10, 120));
					zoomed = f.Text;
					f.Close();
				});
			Assert.Equal("ImageViewerForm", zoom.GetType().Name);
			Assert.EndsWith("%", zoomed);

			Select(IndexOf(StandInGame.PNG));
			// A PNG has no ATI image.
			Assert.Null(Preview.ImageATI);
			bool repainted = false;
			// Clearing the image has to invalidate the viewer so it repaints.
			viewer.Invalidated += (s, e) => repainted = true;
			Preview.Image = null;
			Assert.True(repainted);
		}

		[Fact]
		public void PreviewOptionsMenuCopiesTheName()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			Select(0);
			var menu = Field<global::SeldaZa.Windows.Forms.ContextMenuEx>(Preview, "contextMenu1");
			// Run by the menu's own message loop (Mono's, where timers don't tick) while it is open.
			form.BeginInvoke((Action)delegate
			{
				// The queued delegate runs only once button1_Click shows the menu and its loop
				// pumps messages; Hide is non-public on ContextMenu, so it is reached by
				// reflection to let button1_Click return.
				Field<MenuItem>(Preview, "miCopyName").PerformClick();
				typeof(ContextMenu).GetMethod("Hide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, null);
			});
			CallOn(Preview, "button1_Click", (object)null, EventArgs.Empty);
			Assert.Equal(Name(Shown[0], "0x{1:x8}!0x{2:x16}.0x{0:x8}"), Clipboard.GetText());
			// Turning off name copying also disables the full-name item.
			Preview.IsCopyNameEnabled = false;
			Assert.False(Field<MenuItem>(Preview, "miCopyFullName").Enabled);
		}

		[Fact]
		public void FiltersKeepTheChosenSizeFormatTextureCountThenClear()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			int all = Shown.Length;
			var sizes = Field<ComboBox>("chImageSizeValues");
			var known = Field<Dictionary<IndexEntry, Size>>("imageSizes");
			var classes = new Dictionary<string, Func<Size, bool>>
			{
				["Large"] = s => s.Width >= 640 && s.Height >= 640,
				["Medium"] = s => s.Width >= 256 && s.Height >= 256 && s.Width < 640 && s.Height < 640,
				["Small"] = s => s.Width < 256 && s.Height < 256,
				["Icon"] = s => s.Width == s.Height && (s.Width == 32 || s.Width == 64 || s.Width == 128),
				["IconLarge"] = s => s == new Size(128, 128),
				["IconMedium"] = s => s == new Size(64, 64),
				["IconSmall"] = s => s == new Size(32, 32),
			};
			// Each size filter is applied in turn; only values with an entry in classes are
			// checked, and others are just applied.
			foreach (FilterItem item in sizes.Items)
			{
				sizes.SelectedItem = item;
				Call("btnApply_Click", (object)null, EventArgs.Empty);
				known = Field<Dictionary<IndexEntry, Size>>("imageSizes");
				// IconSize values get an "Icon" prefix, so a value whose text is Large maps to
				// "IconLarge" rather than to the general "Large" class.
				if (classes.TryGetValue((item.Value is Enums.IconSize ? "Icon" : "") + item.Value, out var fits))
				{
					Assert.NotEmpty(Shown);
					Assert.All(Shown, k => Assert.True(fits(known[k]), item.Text + ": " + known[k]));
				}
			}

			// Index 1 takes width and height from the two text boxes, so every shown entry must
			// then be exactly 1024 x 1024.
			sizes.SelectedIndex = 1;
			Field<TextBox>("textBox1").Text = "1024";
			Field<TextBox>("textBox2").Text = "1024";
			Call("btnApply_Click", (object)null, EventArgs.Empty);
			// known still holds the dictionary read after the last filter in the loop.
			Assert.All(Shown, k => Assert.Equal(new Size(1024, 1024), known[k]));

			Call("btnRemoveFilters_Click", (object)null, EventArgs.Empty);
			var formats = Field<ComboBox>("chImageFormatValues");
			formats.SelectedItem = formats.Items.Cast<FilterItem>().First(k => k.Name == "PNG");
			Call("btnApply_Click", (object)null, EventArgs.Empty);
			Assert.NotEmpty(Shown);
			Assert.All(Shown, k => Assert.Equal(Enums.ImageFormat.PNG, ImageUtility.GetImageFormat(k.mType)));

			formats.SelectedItem = formats.Items.Cast<FilterItem>().First(k => k.Name == "DDS");
			// With the DDS format and a minimum of 4 images, the shown entries in this data must
			// each hold exactly 4.
			Field<NumericUpDown>("txImageCountMin").Value = 4;
			Call("btnApply_Click", (object)null, EventArgs.Empty);
			Assert.NotEmpty(Shown);
			// Each shown entry's DDS is loaded from the package to count its images.
			Assert.All(Shown, k => Assert.Equal(4, Sims4.GameData.Resources.DDSFile.LoadFrom(Store.PackageInternal.OpenResource(k, false), true, 0).ImageCount));

			Call("btnRemoveFilters_Click", (object)null, EventArgs.Empty);
			Assert.Equal(all, Shown.Length);
			Assert.Equal(all + " items found", Status);
		}

		[Fact]
		public void FilterBarKeepsApplyInSightAtAnyWidth()
		{
			var container = Field<TableLayoutPanel>("filterContainer");
			var apply = Field<FlowLayoutPanel>("filterApplyLayout");
			// Keeps the first width, then narrows to 520 and widens to 1200; the Apply panel's
			// right edge must stay inside the container each time.
			foreach (int width in new[] { form.Width, 700, 520, 1200 })
			{
				form.Width = width;
				Assert.InRange(apply.Right, 0, container.Width);
			}
		}

		[Fact]
		public void ClearFiltersIsEnabledOnlyWhileAFilterIsSet()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			var clear = Field<Button>("btnRemoveFilters");
			// Applying with no filter chosen leaves Clear disabled.
			Call("btnApply_Click", (object)null, EventArgs.Empty);
			Assert.False(clear.Enabled);
			foreach (string name in new[] { "chImageSizeValues", "chImageFormatValues", "chImageTypeValues" })
				Field<ComboBox>(name).SelectedIndex = 1;
			Call("btnApply_Click", (object)null, EventArgs.Empty);
			Assert.True(clear.Enabled);
		}

		[Fact]
		public void ResourceIdIsReadAsDecimalOrHexAndAnythingElseFiltersNothing()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			int all = Shown.Length;
			// Uses the last shown entry's instance; several entries can share it, so the expected
			// count is withId, not one.
			ulong id = Shown[Shown.Length - 1].FullInstance;
			int withId = Shown.Count(k => k.FullInstance == id);
			var search = Field<global::SeldaZa.Windows.Forms.SearchTextBox>("searchTextBox1");
			// Hex with 0x and plain decimal both parse and filter; "-1", "12a" and "0xZZ" don't,
			// and then every entry stays.
			foreach (var (text, valid) in new[] { ("0x" + id.ToString("x"), true), (id.ToString(), true), ("-1", false), ("12a", false), ("0xZZ", false) })
			{
				search.Text = text;
				Call("btnApply_Click", (object)null, EventArgs.Empty);
				Assert.Equal(valid ? withId : all, Shown.Length);
			}
			search.Text = "0x" + id.ToString("x");
			Call("btnApply_Click", (object)null, EventArgs.Empty);
			// After a hex search the box is rewritten in upper case, padded to at least 8 digits,
			// so 0x1a becomes "0x0000001A".
			Assert.Equal("0x" + id.ToString("X8"), search.Text);
		}

		[Fact]
		public void FindCoversListsDdsOf270By380()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			Call("miFindCovers_Click", (object)null, EventArgs.Empty);
			var known = Field<Dictionary<IndexEntry, Size>>("imageSizes");
			Assert.NotEmpty(Shown);
			Assert.All(Shown, k => Assert.Equal(StandInGame.DDS, k.mType));
			// Covers are DDS entries exactly 270 wide and 379 to 381 high.
			Assert.All(Shown, k => Assert.True(known[k].Width == 270 && Math.Abs(known[k].Height - 380) <= 1));
		}

		[Fact]
		public void SelectAllThenCopyNameGivesOneLinePerEntry()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			Click("miEdit_ItemClick", "miEditSelectAll");
			Assert.Equal(Shown.Length, Gallery.SelectedIndices.Count);
			Click("miAction_ItemClicked", "miCopyName");
			// Names come in shown order, joined by Environment.NewLine.
			Assert.Equal(Shown.Select(k => Name(k, "0x{1:x8}!0x{2:x16}.0x{0:x8}")), Clipboard.GetText().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
		}

		[Fact]
		public void ConvertWritesOnePngOrOnePerEntryInAFolder()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			Select(0);
			// One selected entry gets a Save dialog, and the file name uses upper-case hex with an
			// underscore before the type.
			Answer(() => Click("miAction_ItemClicked", "miConvertToPng"), Press("Save"));
			string single = Path.Combine(output, Name(Shown[0], "0x{1:X8}!0x{2:X16}_0x{0:X8}") + ".png");
			using (var image = Image.FromFile(single))
				Assert.Equal(Preview.Image.Size, image.Size);

			int dds = Dds(false), png = IndexOf(StandInGame.PNG), rle = IndexOf(StandInGame.RLE2);
			Select(dds, png, rle);
			// Several entries get a folder dialog answered with OK, and each file is named in
			// lower case with a dot before the type.
			Answer(() => Click("miAction_ItemClicked", "miConvertToPng"), Press("OK"));
			foreach (int i in new[] { dds, png, rle })
				Assert.True(File.Exists(Path.Combine(output, Name(Shown[i], "0x{1:x8}!0x{2:x16}.0x{0:x8}") + ".png")), Name(Shown[i], "{0:x8}"));
		}

		[Fact]
		public void ConvertToSinglePngMergesTheAti2TextureWithItsMask()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			int ati = Dds(true), other = IndexOf(StandInGame.PNG);
			Select(ati, other);
			// Merging the ATI2 texture with its mask must leave at least one transparent pixel in
			// the top row of the PNG.
			Answer(() => Click("miAction_ItemClicked", "miConvertRestoreToPng"), Press("OK"));
			string merged = Path.Combine(output, Name(Shown[ati], "0x{1:x8}!0x{2:x16}.0x{0:x8}") + ".png");
			using (var image = (Bitmap)Image.FromFile(merged))
				Assert.Contains(Enumerable.Range(0, image.Width), x => image.GetPixel(x, 0).A == 0);
		}

		[Fact]
		public void ExtractWritesTheRawResourceWithItsExtension()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			int dds = Dds(false), png = IndexOf(StandInGame.PNG), rle = IndexOf(StandInGame.RLES);
			Select(dds, png, rle);
			Answer(() => Click("miAction_ItemClicked", "miExtract"), Press("OK"));
			// The RLES entry is written with the .rle extension; each file must equal the bytes
			// ExtractResource gives.
			foreach (var (i, ext) in new[] { (dds, ".dds"), (png, ".png"), (rle, ".rle") })
			{
				var bytes = new MemoryStream();
				Store.PackageInternal.ExtractResource(Shown[i], bytes);
				Assert.Equal(bytes.ToArray(), File.ReadAllBytes(Path.Combine(output, Name(Shown[i], "0x{1:x8}!0x{2:x16}.0x{0:x8}") + ext)));
			}

			Open(Path.Combine(Client, "UI.package"));
			int tga = IndexOf(StandInGame.TGA);
			Select(tga);
			// A single TGA goes through the Save dialog under the upper-case name.
			Answer(() => Click("miAction_ItemClicked", "miExtract"), Press("Save"));
			Assert.True(File.Exists(Path.Combine(output, Name(Shown[tga], "0x{1:X8}!0x{2:X16}_0x{0:X8}") + ".tga")));
		}

		[Fact]
		public void ThumbnailCacheSavesWithoutTheEntriesMarkedDeleted()
		{
			string cache = Path.Combine(output, "localthumbcache.package"), saved = Path.Combine(output, "saved", "localthumbcache.package");
			// The cache is copied into output so the shared file in the user folder is never
			// changed.
			File.Copy(Path.Combine(UserDir, "localthumbcache.package"), cache);
			Directory.CreateDirectory(Path.GetDirectoryName(saved));
			Open(cache);
			int all = Shown.Length;
			IndexEntry kept = Shown[1], dropped = Shown[2];
			Select(1, 2);
			// Marks entries 1 and 2 as deleted; entry 1 is then restored, so only entry 2 should
			// be missing after saving.
			Click("miEdit_ItemClick", "miDelete");
			Select(1);
			// The popup handler sets which items are enabled, so it is called before checking, as
			// opening the menu would.
			Call("miEdit_Popup", (object)null, EventArgs.Empty);
			Assert.True(Field<MenuItem>("miUnDelete").Enabled);
			Click("miEdit_ItemClick", "miUnDelete");
			Call("miFile_Popup", (object)null, EventArgs.Empty);
			Assert.True(Field<MenuItem>("miSave").Enabled);

			Answer(() => Click("miSaveAs_Click", "miSaveAs"),
				Press("Save", f => All<ComboBox>(f).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = saved));
			Assert.Equal(saved, Store.PackageInternal.FileName);
			// Saving drops exactly the one entry still marked.
			Assert.Equal(all - 1, Shown.Length);
			Assert.Contains(kept, Shown);
			Assert.DoesNotContain(Shown, k => k.FullInstance == dropped.FullInstance && k.mType == dropped.mType);
			// The saved file stays editable.
			Assert.True(Field<bool>("STATE_allowEditPackage"));
		}

		[Fact]
		public void ThemeDarkThenDefault()
		{
			var status = Field<StatusStrip>("statusStrip1");
			var label = Field<TextBox>(Preview, "lbNameValue");
			Color back = status.BackColor, fore = label.ForeColor;
			Click("miThemeDark_Click", "miThemeDark");
			Assert.IsType<Themes.ThemeDark>(Themes.Theme.CurrentTheme);
			Assert.True(Field<MenuItem>("miThemeDark").Checked);
			using (var bitmap = new Bitmap(40, 20))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					Call("MainMenuItem_DrawItem", Field<MenuItem>("miSearch"), new DrawItemEventArgs(g, form.Font, new Rectangle(0, 0, 40, 20), 3, DrawItemState.None));
				// The centre pixel must still be fully transparent after the draw.
				Assert.Equal(0, bitmap.GetPixel(20, 10).A);
			}
			Click("miThemeDefault_Click", "miThemeDefault");
			Assert.Null(Themes.Theme.CurrentTheme);
			Assert.True(Field<MenuItem>("miThemeDefault").Checked);
			Assert.Equal(back, status.BackColor);
			// Compared by ARGB because Color equality also compares whether a colour is named, so
			// equal values could still differ.
			Assert.Equal(fore.ToArgb(), label.ForeColor.ToArgb());
		}

		[Fact]
		public void LanguageChoiceIsKeptAndAsksToRestart()
		{
			var settings = Properties.Settings.Default;
			try
			{
				Field<MRUManager>("mruManager").LoadItems("a.package");
				Click("miThemeDark_Click", "miThemeDark");
				// Choosing French asks to restart; No keeps the process running.
				Answer(() => Click("miLangX_Click", "miLangFrench"), Press("No"));
				Assert.Equal("fr", settings.AppLang);
				Assert.True(Field<MenuItem>("miLangFrench").Checked);
				// Saved before the restart that Yes starts, as on close.
				settings.Reload();
				Assert.Equal("a.package", settings.MRU);
				Assert.Equal("Dark", settings.Theme);
			}
			finally
			{
				// Resets the language to automatic and clears the stored values so later tests
				// start from defaults.
				Themes.Theme.CurrentTheme = null;
				Answer(() => Click("miLangX_Click", "miLangAuto"), Press("No"));
				settings.MRU = settings.Theme = null;
				settings.Save();
			}
			// The automatic choice stores no language.
			Assert.Null(settings.AppLang);
		}

		[Fact]
		public void AboutOpensItsBox()
		{
			Form about = null;
			Answer(() => Click("miAbout_Click", "miAbout"), f => { about = f; Press("OK")(f); });
			Assert.IsType<AboutBox>(about);
		}

		[Fact]
		public void AnimationCutsTheImageIntoFramesPlaysAndSavesAGif()
		{
			Open(Path.Combine(Client, "ClientFullBuild0.package"));
			Select(Dds(false));
			Image[] frames = null;
			int interval = 0;
			Answer(() => Click("miAnimation_Click", "miAnimation"), Press("OK", f =>
			{
				var columns = Field<NumericUpDown>(f, "numColumns");
				columns.Text = "150";
				// Typing 150 is clamped to 100 columns, after which 4 columns are set.
				Assert.Equal(100, columns.Value);
				columns.Text = "4";
			}), f =>
			{
				frames = Field<Image[]>(f, "_frames");
				Field<NumericUpDown>(f, "numInterval").Value = 250;
				interval = Field<global::SeldaZa.Windows.Forms.ImageBox>(f, "imageBox").AnimationInterval;
				// The save dialog is answered by a nested Answer while this answer is still
				// running on the animation form.
				Answer(() => CallOn(f, "SaveAnimationNEW", "anim"),
					Press("Save", d => All<ComboBox>(d).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.Combine(output, "anim.gif")));
				f.Close();
			});
			Assert.Equal(4, frames.Length);
			// Four columns cut the image into four equal frames, so a 256-wide image would give
			// 64-wide frames.
			Assert.Equal(Preview.Image.Width / 4, frames[0].Width);
			// The interval set on the form reaches the image box.
			Assert.Equal(250, interval);
			using (Image gif = Image.FromFile(Path.Combine(output, "anim.gif")))
			{
				Assert.Equal(4, gif.GetFrameCount(System.Drawing.Imaging.FrameDimension.Time));
				// The GIF holds one frame per cut and takes the frame size.
				Assert.Equal(frames[0].Size, gif.Size);
			}
		}

		[Fact]
		public void QuitKeepsPathsRecentFilesAndTheme()
		{
			var settings = Properties.Settings.Default;
			try
			{
				Store.LastOpenPath = Client;
				Field<MRUManager>("mruManager").LoadItems("a.package", "b.package");
				Click("miThemeDark_Click", "miThemeDark");
				// Exiting writes the open and save paths, the recent list and the theme to the
				// settings.
				Click("miExitApp_Click", "miExitApp");
				Assert.Equal(Client, settings.LastOpenPath);
				Assert.Equal(output, settings.LastSavePath);
				// Recent files are stored as one string joined with semicolons.
				Assert.Equal("a.package;b.package", settings.MRU);
				Assert.Equal("Dark", settings.Theme);
			}
			finally
			{
				Themes.Theme.CurrentTheme = null;
				// Clears everything written so later tests start from defaults.
				settings.MRU = settings.Theme = settings.LastOpenPath = settings.LastSavePath = null;
				settings.Save();
			}
		}
	}
}
