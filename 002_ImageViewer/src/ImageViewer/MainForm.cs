/*
 * Main window of a package image browser: it opens a package, filters its image entries by
 * identifier, format, type, pixel size and texture count, shows them as thumbnails in a virtual
 * list and previews the selected one, and for an editable package it can mark entries deleted and
 * write the package again without them. OpenFile and ApplyFilters both rebuild
 * libStore.DisplayedEntriesInternal through LoadContent and FilterImageSize. The list's virtual
 * indices are positions in that array, so CreateItem, the draw handler and contentImageCache all
 * depend on it, and every rebuild empties the caches first. Selection changes reach LoadPreview
 * through a 150 ms EventDelayer. The dark theme recolours the controls and switches the menus to
 * owner drawing, which keeps measured sizes in three caches that ApplyTheme clears. Settings are
 * read in the constructor and written by SaveSettings when the window closes or the language
 * changes.
 */
using ImageViewer.Components;
using ImageViewer.Controls;
using ImageViewer.Delayers;
using ImageViewer.Dialogs;
using ImageViewer.Drawing;
using ImageViewer.Enums;
using ImageViewer.Helpers;
using ImageViewer.Themes;
using Sims4.GameData;
using Sims4.GameData.IO;
using Sims4.GameData.Resources;
using Sims4.GameSetup;
using Sims4.UserData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SeldaZa.Drawing;
using SeldaZa.Imaging;
using SeldaZa.IOShell;
using IndexEntry = Sims4.GameData.Package.IndexEntry;
using ListViewItem = System.Windows.Forms.ListViewItem;
using Strings = ImageViewer.Strings;

namespace ImageViewer
{
    public class MainForm : Form
    {
      /// <summary>
      /// False until the constructor has finished. The size and format combo handlers return early
      /// while it is false, and the format handler also clears it while it refills the type list.
      /// </summary>
      private bool isReady;

      /// <summary>
      /// Per-item measurement record: the text that was last measured and the item's final size.
      /// CalcMenuItemSizes widens these records so every item of a popup has one width. Null until
      /// InitCalcCache runs, and dropped again by ClearCalcCache.
      /// </summary>
      private System.Collections.Generic.Dictionary<System.Windows.Forms.Menu, MainForm.MenuItemCacheInfo> _menuitemMeasureCache;
      /// <summary>
      /// Measured text sizes keyed by item text. They are stored before CalcTextSize adds its
      /// padding, except for separators, so the cached branch of CalcMenuItemSizes adds the same
      /// padding again.
      /// </summary>
      private System.Collections.Generic.Dictionary<string, System.Drawing.Size> _menuitemMeasureTextCache;
      /// <summary>
      /// Measured shortcut sizes keyed by the text that KeysConverter produces, such as one string
      /// per distinct shortcut.
      /// </summary>
      private System.Collections.Generic.Dictionary<string, System.Drawing.Size> _menuitemMeasureShortcutCache;
      private string title;
      /// <summary>
      /// Two composite formats for the window title: the first takes the title and file name, the
      /// second also takes the folder. OpenFile picks the second whenever the file name is not
      /// empty.
      /// </summary>
      private string format_title;
      private string format_title2;
      /// <summary>
      /// A singular and a plural format joined by '|'. OpenFile and ApplyFilters split on the first
      /// '|' and use the plural part only for counts above one.
      /// </summary>
      private string format_filecount;
      /// <summary>
      /// True while settheme has set the menu background brushes. It makes settheme and unsettheme
      /// do nothing when called twice in a row.
      /// </summary>
      private bool STATE_themeset;
      /// <summary>
      /// Width of the left column that MenuItem_DrawItem keeps for check marks and radio dots. It
      /// is added to every popup item's width and to the text and separator offsets.
      /// </summary>
      private int menuitem_margin;
      /// <summary>
      /// Width kept on the right of popup items; CalcTextSize adds it to each measured width.
      /// </summary>
      private int menuitem_right;
      private LibraryStore libStore;
      private LibraryCommands libCommands;
      private DDSLoader ddsLoader;
      /// <summary>
      /// Display index of the entry that is currently previewed, or -1 when nothing is previewed.
      /// SelectionChanged compares against it to skip reloading the same preview.
      /// </summary>
      private int selectedIndex;
      /// <summary>
      /// Debounces list selection events so the preview loads once after the user stops changing
      /// the selection.
      /// </summary>
      private EventDelayer dispatchSelection;
      private FilterManager filterManager;
      private MRUManager mruManager;
      /// <summary>
      /// True only while SelectAll runs. CreateItem then builds list items without decoding
      /// thumbnails.
      /// </summary>
      private bool STATE_selectAllItemsEvent;
      /// <summary>
      /// Nesting counter. CreateItem decodes thumbnails only while it is zero. Code that reads many
      /// list items raises it for that span and lowers it afterwards, clamping at zero.
      /// </summary>
      private int STATE_skipCacheImages;
      /// <summary>
      /// Thumbnails larger than this in either dimension are scaled down to fit it.
      /// </summary>
      private Size thumbnailSize;
      /// <summary>
      /// Set on open by AllowEditPackage. Delete and undelete stay disabled while it is false.
      /// </summary>
      private bool STATE_allowEditPackage;
      /// <summary>
      /// Whether any entry is marked deleted. It is recomputed after each delete or undelete, and
      /// miFile_Popup uses it to enable saving.
      /// </summary>
      private bool STATE_containsDELETED;
      /// <summary>
      /// Set by the find-covers tool. While it is set, SetFilterDetails widens the custom height by
      /// one pixel each way and LoadContent sorts with CustomSorter. Apply and Remove filters clear
      /// it.
      /// </summary>
      private bool STATE_findCovers;
      /// <summary>
      /// Recycle-bin overlay, loaded from resources on first use by DrawDeletedState.
      /// </summary>
      private Image recycleBitmap;
      /// <summary>
      /// Thumbnails keyed by display index. A null value means an attempt was made and gave no
      /// image, so it is not retried. The dictionary is replaced whenever the displayed entry array
      /// changes, because the indices then refer to other entries.
      /// </summary>
      private Dictionary<int, Image> contentImageCache;
      /// <summary>
      /// ListViewItems for the window of indices that starts at firstItem, filled by
      /// listViewAeroNew1_CacheVirtualItems.
      /// </summary>
      private ListViewItem[] lvcontentCache;
      private int firstItem;
      /// <summary>
      /// Width of the first column in the owner-drawn type combo. It is -1 until
      /// chImageTypeValues_DrawItem first calls CalcColumnWidth.
      /// </summary>
      private int columnWidth;
      /// <summary>
      /// Keyed by a 64-bit value; it is emptied together with the thumbnail cache on every open and
      /// every filter change.
      /// </summary>
      private Dictionary<ulong, Image> _restoredImageCache;
      /// <summary>
      /// Pixel size and texture count per entry, read from resource headers by FilterImageSize.
      /// They are kept across filter changes and set to null on open, because their keys belong to
      /// one package.
      /// </summary>
      private Dictionary<IndexEntry, Size> imageSizes;
      private Dictionary<IndexEntry, int> imageCounts;
      /// <summary>
      /// Replaced at the start of each FilterImageSize call.
      /// </summary>
      private Dictionary<ImageViewer.Enums.ImageFormat, int> formatCounter;

      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.MainMenu mainMenu;
      private MenuItem miFile;
      private MenuItem miOpenFile;
      private MenuItem miCloseFile;
      private MenuItem menuItem4;
      private MenuItem miExitApp;
      private StatusStrip statusStrip1;
      /// <summary>
      /// Runs in virtual mode. Items come from RetrieveVirtualItem and CacheVirtualItems, and
      /// thumbnails are painted in DrawItem from contentImageCache.
      /// </summary>
      private SeldaZa.Windows.Forms.ListViewAeroNew lvGallery;
      private ImageList imageList1;
      private OpenFileDialog openPackageFileDialog;
      private ToolStripStatusLabel statusFileCount;
      private SaveFileDialog saveImageFileDialog;
      private SeldaZa.Windows.Forms.SplitContainerEx splitContainerEx1;
      private MenuItem miCommonFiles;
      private MenuItem miClientDeltaBuild0;
      private MenuItem miClientDeltaBuild6;
      private MenuItem miClientDeltaBuild7;
      private MenuItem miClientDeltaBuild8;
      private MenuItem menuItem5;
      private MenuItem miClientFullBuild0;
      private MenuItem miClientFullBuild6;
      private MenuItem miClientFullBuild7;
      private MenuItem miClientFullBuild8;
      private PreviewPane previewPane;
      private FlowLayoutPanel filterContainerLayout;
      /// <summary>
      /// After InitImageSizeMenu it holds the ImageSize FilterItems followed by the IconSize ones.
      /// Code tells them apart by their generic FilterItem type.
      /// </summary>
      private ComboBox chImageSizeValues;
      private ComboBox chImageFormatValues;
      private MenuItem miEdit;
      private MenuItem miEditSelectAll;
      private MenuItem miView;
      private MenuItem miAction;
      private MenuItem miCopyName;
      private MenuItem miConvertToPng;
      private MenuItem menuItem8;
      private MenuItem miExtract;
      private MenuItem miHelp;
      private MenuItem miConvertRestoreToPng;
      private MenuItem miMRU;
      private MenuItem menuItem13;
      /// <summary>
      /// Owner drawn: each non-default item shows its first ten characters in a column and the rest
      /// after it.
      /// </summary>
      private ComboBox chImageTypeValues;
      private Button btnApply;
      private FlowLayoutPanel imageSizeLayout;
      private FlowLayoutPanel imageFormatLayout;
      private FlowLayoutPanel imageTypeLayout;
      private SeldaZa.Windows.Forms.SearchTextBox searchTextBox1;
      private MenuItem miSearch;
      private MenuItem miImageSize;
      private MenuItem miImageFormat;
      private MenuItem miImageType;
      private MenuItem miSaveAs;
      private MenuItem miSave;
      private MenuItem menuItem14;
      private MenuItem menuItem15;
      private MenuItem miMoreFiles;
      private MenuItem menuItem7;
      private MenuItem miUnDelete;
      private MenuItem miDelete;
      private SaveFileDialog savePackageFileDialog;
      private MenuItem miUI;
      private MenuItem menuItem12;
      private MenuItem miTheme;
      private MenuItem miThemeDefault;
      private MenuItem miThemeDark;
      private Panel rootLayout;
      private ToolStripStatusLabel statusReady;
      private MenuItem miAbout;
      private SaveFileDialog saveFileDialog;
      private SeldaZa.Windows.Forms.ImageBox imageFormatLabel;
      private SeldaZa.Windows.Forms.ImageBox imageSizeLabel;
      private SeldaZa.Windows.Forms.ImageBox imageTypeLabel;
      private ToolTip toolTip1;
      private ContextMenu lvContextMenu;
      private MenuItem miItemName;
      private MenuItem miItemNameSep;
      private MenuItem miContextCopyName;
      private MenuItem miContextConvert;
      private MenuItem miContextRestore;
      private MenuItem menuItem23;
      private MenuItem miContextUndelete;
      private MenuItem miContextDelete;
      private MenuItem menuItem11;
      private MenuItem miContextSelectAll;
      private MenuItem menuItem26;
      private MenuItem miContextExtract;
      private MenuItem miLocalThumbCache;
      private MenuItem menuItem2;
      private MenuItem miTools;
      private MenuItem miPacksExtractor;
      /// <summary>
      /// Width and height fields shown in place of chImageSizeValues when the custom size is
      /// chosen.
      /// </summary>
      private FlowLayoutPanel layoutImageCustomSize;
      private TextBox textBox1;
      private Label label1;
      private TextBox textBox2;
      private Button btnRemoveImageCustomSize;
      private MenuItem miFindCovers;
      private MenuItem menuItem1;
      private FlowLayoutPanel filterApplyLayout;
      private Button btnRemoveFilters;
      private TableLayoutPanel filterContainer;
      private MenuItem menuItem6;
      private MenuItem miConfigPaths;
      private MenuItem miBuffsExtractor;
      private MenuItem miLanguage;
      private MenuItem miLangFrench;
      private MenuItem miLangEng;
      private MenuItem miLangAuto;
      private MenuItem menuItem9;
      private MenuItem menuItem3;
      private MenuItem miAnimation;
      private FlowLayoutPanel imageCountLayout;
      /// <summary>
      /// A minimum of zero turns the texture count filter off (see SetFilterDetails).
      /// </summary>
      private NumericUpDown txImageCountMin;
      private Label imageCountLabel;
      private Label label2;
      private Label label3;
      private NumericUpDown txImageCountMax;

      /// <summary>
      /// The construction order matters. Controls must exist before the settings and filter lists
      /// are applied, and isReady is set only once the combos are filled.
      /// </summary>
      public MainForm()
      {
        // French defaults. UpdateLocale replaces them with resource strings unless the UI culture
        // is French.
        this.title = "Visionneuse d'image";
        this.format_title = "{0} - ({1})";
        this.format_title2 = "{0} - ({1} - [{2}])";
        // With this format, counts 0 and 1 use "{0} élément trouvé", while 5 uses "{0} éléments
        // trouvés" and shows "5 éléments trouvés".
        this.format_filecount = "{0} élément trouvé|{0} éléments trouvés";
        this.menuitem_margin = 24;
        this.menuitem_right = 24;
        this.selectedIndex = -1;
        this.dispatchSelection = new EventDelayer();
        this.thumbnailSize = new Size(151, 110);
        this.columnWidth = -1;
        // Every later line uses controls that only exist after this call.
        this.InitializeComponent();
        // Overrides the detected game folder with the saved one, but only when that directory
        // still exists. Any error while reading settings is ignored and detection stays as it was.
        try
        {
          string gamePath = ImageViewer.Properties.Settings.Default.GamePath;
          if (!string.IsNullOrWhiteSpace(gamePath) && Directory.Exists(gamePath))
            GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.rootDir, gamePath);
          // The game language saved with it in File > Settings.
          string gameLang = ImageViewer.Properties.Settings.Default.GameLang;
          if (!string.IsNullOrWhiteSpace(gameLang))
            GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.localPath, gameLang);
        }
        catch
        {
        }
        // Uses the executable's own icon as the window icon.
        this.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
        // These selections target the designer's placeholder strings; InitImageSizeMenu and
        // InitImageFormatMenu replace the items and select again further down.
        this.chImageSizeValues.SelectedIndex = 0;
        this.chImageFormatValues.SelectedIndex = 0;
        this.libStore = new LibraryStore();
        // The commands work on the same list and store as this form, so they act on whatever the
        // gallery has selected.
        this.libCommands = new LibraryCommands(this.lvGallery, this.libStore);
        this.filterManager = new FilterManager();
        this.filterManager.FilterChanged += new FilterChangedEventHandler(this.FilterManager_FilterChanged);
        // The filter menus read filterManager, so they must follow its creation.
        this.InitImageSizeMenu();
        this.InitImageFormatMenu();
        this.InitImageTypeMenu();
        // Drops the designer's entries. MRUManager then fills the submenu itself, using the three
        // labels for the empty state, Clear and Edit.
        this.miMRU.MenuItems.Clear();
        this.mruManager = new MRUManager(this.miMRU, new string[3]
        {
          "vide",
          "Effacer",
          "Éditer"
        });
        this.mruManager.ItemClicked += new MRUItemClickedEventHandler(this.MruManager_ItemClicked);
        // Restores the last folders and the recent files. SaveSettings writes the list joined with
        // ';', and empty pieces are dropped here. Failures leave the defaults in place.
        try
        {
          this.libStore.LastOpenPath = ImageViewer.Properties.Settings.Default.LastOpenPath;
          this.libStore.LastSavePath = ImageViewer.Properties.Settings.Default.LastSavePath;
          this.mruManager.LoadItems((ImageViewer.Properties.Settings.Default.MRU ?? "").Split(new char[1]
          {
            ';'
          }, StringSplitOptions.RemoveEmptyEntries));
        }
        catch
        {
        }
        this.UpdateLanguagesMenu();
        // With a French UI culture this returns at once and keeps the French texts.
        this.UpdateLocale(false);
        // From here on, the size and format combo handlers react to changes.
        this.isReady = true;
        // Lightening amount for the filter icons: ten times the darkness of the background, capped
        // at 1. A background with brightness 0.96 gives 0.4, and a dark one with brightness 0.2
        // gives 8, capped to 1, which turns black icons white.
        Color backColor = this.filterContainer.BackColor;
        float amount = 10f * (1f - backColor.GetBrightness());
        if ((double) amount > 1.0)
          amount = 1f;
        this.imageSizeLabel.Image = this.ImageBlackToWhite(ImageViewer.Properties.Resources.imagesize, amount);
        this.imageFormatLabel.Image = this.ImageBlackToWhite(ImageViewer.Properties.Resources.imageformat2, amount);
        this.imageTypeLabel.Image = this.ImageBlackToWhite(ImageViewer.Properties.Resources.imagetype, amount);
      }

      /// <summary>
      /// Swaps the French designer texts for resource strings. The combo texts change through the
      /// FilterItem objects the combos already hold, so no item needs to be replaced.
      /// </summary>
      private void UpdateLocale(bool skipCheck = false)
      {
        // The native name of a French culture starts with "fr", so the French texts stay when
        // skipCheck is false.
        if (!skipCheck && System.Globalization.CultureInfo.CurrentUICulture.NativeName.StartsWith("fr"))
          return;
        this.Text = this.title = Strings.AppName;
        this.format_filecount = Strings.Status_XItemsFound;
        this.miFile.Text = Strings.menu_FILE;
        this.miEdit.Text = Strings.menu_EDIT;
        this.miSearch.Text = Strings.menu_SEARCH;
        this.miView.Text = Strings.menu_VIEW;
        this.miTools.Text = Strings.menu_TOOLS;
        this.miHelp.Text = Strings.menu_HELP;
        this.miOpenFile.Text = Strings.FILE_Open;
        this.miMRU.Text = Strings.FILE_Recents;
        this.miSaveAs.Text = Strings.FILE_SaveAs;
        this.miSave.Text = Strings.FILE_Save;
        this.miCloseFile.Text = Strings.FILE_Close;
        this.miCommonFiles.Text = Strings.FILE_Commons;
        this.miExitApp.Text = Strings.FILE_Exit;
        this.miConfigPaths.Text = Strings.FILE_ConfigPaths;
        this.miLanguage.Text = Strings.FILE_Language;
        this.miMoreFiles.Text = Strings.More;
        this.miEditSelectAll.Text = Strings.EDIT_SelectAll;
        this.miUnDelete.Text = Strings.EDIT_Cancel;
        this.miDelete.Text = Strings.EDIT_Delete;
        this.miTheme.Text = Strings.VIEW_Theme;
        this.miThemeDefault.Text = Strings.Theme_Default;
        this.miThemeDark.Text = Strings.Theme_Dark;
        this.miCopyName.Text = Strings.Cmd_CopyName;
        this.miConvertToPng.Text = Strings.ACTION_ConvertToPNG;
        this.miConvertRestoreToPng.Text = Strings.ACTION_ConvertATIToPNG;
        this.miExtract.Text = Strings.Cmd_Extract;
        this.miPacksExtractor.Text = Strings.TOOLS_ExtractPacks;
        this.miBuffsExtractor.Text = Strings.TOOLS_ExtractBuffs;
        this.miFindCovers.Text = Strings.TOOLS_FindCovers;
        this.miAbout.Text = Strings.HELP_About;
        this.searchTextBox1.PlaceholderText = Strings.IDHint;
        this.toolTip1.SetToolTip(this.imageSizeLabel, Strings.SEARCH_Size);
        this.toolTip1.SetToolTip(this.imageFormatLabel, Strings.SEARCH_Format);
        this.toolTip1.SetToolTip(this.imageTypeLabel, Strings.SEARCH_Type);
        this.toolTip1.SetToolTip(this.imageCountLabel, Strings.SEARCH_TextureCount);
        this.toolTip1.SetToolTip(this.btnRemoveImageCustomSize, Strings.Hint_RemoveCustomSize);
        this.toolTip1.SetToolTip(this.btnRemoveFilters, Strings.Hint_RemoveFilters);
        // These FilterItems are the combo items themselves. Changing Text inside Begin/EndUpdate
        // repaints them at once. Note that this drops the "Icon" prefix that InitImageSizeMenu
        // added.
        this.chImageSizeValues.BeginUpdate();
        this.filterManager.ImageSizes[0].Text = Strings.ImageSize0;
        this.filterManager.ImageSizes[1].Text = Strings.ImageSize8;
        this.filterManager.ImageSizes[2].Text = Strings.ImageSize1;
        this.filterManager.ImageSizes[3].Text = Strings.ImageSize2;
        this.filterManager.ImageSizes[4].Text = Strings.ImageSize3;
        this.filterManager.ImageSizes[5].Text = Strings.ImageSize4;
        this.filterManager.IconSizes[0].Text = Strings.ImageSize0;
        this.filterManager.IconSizes[1].Text = Strings.ImageSize5;
        this.filterManager.IconSizes[2].Text = Strings.ImageSize6;
        this.filterManager.IconSizes[3].Text = Strings.ImageSize7;
        this.chImageSizeValues.EndUpdate();
        this.chImageFormatValues.BeginUpdate();
        this.filterManager.ImageFormats[0].Text = Strings.All;
        this.chImageFormatValues.EndUpdate();
        this.chImageTypeValues.BeginUpdate();
        this.filterManager.ImageTypes[0].Text = Strings.All;
        this.chImageTypeValues.EndUpdate();
        this.btnApply.Text = Strings.Cmd_Apply;
        this.statusReady.Text = Strings.State_Ready;
        // Same three roles as in the constructor: empty, clear and edit.
        this.mruManager.UpdateLocale(new string[3]
        {
          Strings.Recents_empty,
          Strings.Recents_Clear,
          Strings.Recents_Edit
        });
        // The dialog filters use resource strings because they are shown to the user.
        this.saveImageFileDialog.Filter = Strings.Filter_PNGImages;
        this.openPackageFileDialog.Filter = Strings.Filter_Packages;
        this.savePackageFileDialog.Filter = Strings.Filter_Packages;
        this.miContextCopyName.Text = Strings.Cmd_CopyName;
        this.miContextConvert.Text = Strings.Cmd_Convert;
        this.miContextRestore.Text = Strings.Cmd_Restore;
        this.miContextUndelete.Text = Strings.EDIT_Cancel;
        this.miContextDelete.Text = Strings.EDIT_Delete;
        this.miContextSelectAll.Text = Strings.Cmd_SelectAll;
        this.miContextExtract.Text = Strings.Cmd_Extract;
      }

      /// <summary>
      /// Switches to the dark theme: recolours the form and controls, turns on owner drawing for
      /// the main menu, and sets the menu background brushes.
      /// </summary>
      private void ApplyTheme()
      {
        // Already dark, so nothing to do; this also keeps settheme from running twice.
        if (Theme.CurrentTheme is ThemeDark)
          return;
        this.miThemeDefault.Checked = false;
        this.miThemeDark.Checked = true;
        // The theme is set before anything below reads Theme.CurrentTheme, including the
        // owner-draw handlers.
        Theme.CurrentTheme = new ThemeDark();
        this.rootLayout.Padding = new Padding(6, 4, 6, 6);
        Theme currentTheme = Theme.CurrentTheme;
        this.BackColor = currentTheme.MainColor;
        // The status bar colour follows the file state: StatusColor1 once a package is shown with
        // its count, otherwise StatusColor0, as in OpenFile and miCloseFile_Click.
        if (!string.IsNullOrWhiteSpace(this.statusFileCount.Text))
          this.statusStrip1.BackColor = Theme.CurrentTheme.StatusColor1;
        else
          this.statusStrip1.BackColor = currentTheme.StatusColor0;
        this.statusStrip1.ForeColor = Color.White;
        this.statusStrip1.SizingGrip = false;
        this.ForeColor = currentTheme.ForeColor;
        this.splitContainerEx1.SplitterColor = currentTheme.MainColor;
        this.splitContainerEx1.BackColor = currentTheme.MainColor;
        this.splitContainerEx1.Panel1.BackColor = currentTheme.WorkColor;
        this.splitContainerEx1.Panel2.BackColor = currentTheme.WorkColor;
        this.filterContainer.BackColor = currentTheme.MainColor;
        this.lvGallery.BackColor = currentTheme.WorkColor;
        this.chImageFormatValues.BackColor = currentTheme.EditToolColor;
        this.chImageFormatValues.ForeColor = currentTheme.ForeColor;
        this.chImageSizeValues.BackColor = currentTheme.EditToolColor;
        this.chImageSizeValues.ForeColor = currentTheme.ForeColor;
        this.chImageTypeValues.BackColor = currentTheme.EditToolColor;
        this.chImageTypeValues.ForeColor = currentTheme.ForeColor;
        this.searchTextBox1.BackColor = currentTheme.EditToolColor;
        this.btnApply.BackColor = currentTheme.MainColor;
        this.btnApply.FlatStyle = FlatStyle.Flat;
        this.btnApply.FlatAppearance.BorderColor = Color.DimGray;
        this.btnApply.FlatAppearance.MouseDownBackColor = currentTheme.SelectedColor;
        this.btnApply.FlatAppearance.MouseOverBackColor = currentTheme.ButtonHotColor;
        this.btnRemoveImageCustomSize.FlatAppearance.MouseDownBackColor = currentTheme.SelectedColor;
        this.btnRemoveImageCustomSize.FlatAppearance.MouseOverBackColor = currentTheme.ButtonHotColor;
        this.btnRemoveFilters.FlatAppearance.MouseDownBackColor = currentTheme.SelectedColor;
        this.btnRemoveFilters.FlatAppearance.MouseOverBackColor = currentTheme.ButtonHotColor;
        this.previewPane.ApplyTheme();
        this.textBox1.BackColor = currentTheme.EditToolColor;
        this.textBox1.ForeColor = currentTheme.ForeColor;
        this.textBox2.BackColor = currentTheme.EditToolColor;
        this.textBox2.ForeColor = currentTheme.ForeColor;
        // Old sizes were measured for the default look, so they are dropped before owner drawing
        // makes the menus measure again.
        this.ClearCalcCache();
        this.InitMenuItemsOwnerDraw(this.mainMenu);
        // Runs after owner drawing is on. It sets the native menu backgrounds and hooks the
        // submenu popups whose items change later.
        this.settheme();
        // The filter icons are tinted again because the filter container has just changed colour.
        Color backColor = this.filterContainer.BackColor;
        float amount = 10f * (1f - backColor.GetBrightness());
        if ((double) amount > 1.0)
          amount = 1f;
        this.imageSizeLabel.Image = this.ImageBlackToWhite(ImageViewer.Properties.Resources.imagesize, amount);
        this.imageFormatLabel.Image = this.ImageBlackToWhite(ImageViewer.Properties.Resources.imageformat2, amount);
        this.imageTypeLabel.Image = this.ImageBlackToWhite(ImageViewer.Properties.Resources.imagetype, amount);
        this.BringToFront();
      }

      /// <summary>
      /// Undoes ApplyTheme: resets colours, turns owner drawing off for every menu item, clears the
      /// native menu brushes and finally clears Theme.CurrentTheme.
      /// </summary>
      public void ResetTheme()
      {
        // Already on the default look.
        if (Theme.CurrentTheme == null)
          return;
        this.miThemeDark.Checked = false;
        this.miThemeDefault.Checked = true;
        this.rootLayout.Padding = Padding.Empty;
        this.ResetBackColor();
        this.statusStrip1.ResetBackColor();
        this.statusStrip1.ResetForeColor();
        // Mono's ToolStrip keeps colours of its own, which the Reset calls don't reach.
        if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        {
          this.statusStrip1.BackColor = Control.DefaultBackColor;
          this.statusStrip1.ForeColor = Control.DefaultForeColor;
        }
        this.statusStrip1.SizingGrip = true;
        // As ResetForeColor does on Windows; Mono's ResetForeColor raises no ForeColorChanged,
        // which the preview pane's labels and the filter lists wait for.
        this.ForeColor = Color.Empty;
        this.splitContainerEx1.ResetSplitterColor();
        // Matches the designer value, which is not the control default.
        this.splitContainerEx1.BackColor = Color.WhiteSmoke;
        this.splitContainerEx1.Panel1.ResetBackColor();
        this.splitContainerEx1.Panel2.ResetBackColor();
        this.filterContainer.ResetBackColor();
        this.lvGallery.ResetBackColor();
        this.previewPane.BackColor = Color.White;
        this.chImageFormatValues.ResetBackColor();
        this.chImageFormatValues.ForeColor = Color.Empty;
        this.chImageSizeValues.ResetBackColor();
        this.chImageSizeValues.ForeColor = Color.Empty;
        this.chImageTypeValues.ResetBackColor();
        this.chImageTypeValues.ForeColor = Color.Empty;
        this.searchTextBox1.ResetBackColor();
        this.btnApply.ResetBackColor();
        this.btnApply.FlatStyle = FlatStyle.System;
        this.btnRemoveImageCustomSize.FlatAppearance.MouseDownBackColor = Color.Empty;
        this.btnRemoveImageCustomSize.FlatAppearance.MouseOverBackColor = Color.Empty;
        this.btnRemoveImageCustomSize.ResetBackColor();
        this.btnRemoveImageCustomSize.ResetForeColor();
        this.btnRemoveFilters.FlatAppearance.MouseDownBackColor = Color.Empty;
        this.btnRemoveFilters.FlatAppearance.MouseOverBackColor = Color.Empty;
        this.btnRemoveFilters.ResetBackColor();
        this.btnRemoveFilters.ResetForeColor();
        // Reset first and then set to WhiteSmoke, the designer's value.
        this.lvGallery.BackColor = Color.WhiteSmoke;
        this.previewPane.ResetTheme();
        // Relies on the preview pane's first child holding its PictureViewers and that child's
        // first child holding its buttons. The first viewer's reset colours become the pane's
        // defaults.
        IEnumerable<SeldaZa.Windows.Forms.PictureViewer> pictureViewers = this.previewPane.Controls[0].Controls.OfType<SeldaZa.Windows.Forms.PictureViewer>();
        foreach (SeldaZa.Windows.Forms.PictureViewer pictureViewer in pictureViewers)
        {
          pictureViewer.BackColor = Color.Silver;
          pictureViewer.ResetCheckerColor();
          pictureViewer.ResetBoardColor();
        }
        this.previewPane.DefaultCheckerColor = pictureViewers.FirstOrDefault<SeldaZa.Windows.Forms.PictureViewer>().CheckerColor;
        this.previewPane.DefaultBoardColor = pictureViewers.FirstOrDefault<SeldaZa.Windows.Forms.PictureViewer>().BoardColor;
        foreach (Button button in this.previewPane.Controls[0].Controls[0].Controls.OfType<Button>())
        {
          button.ResetBackColor();
          button.FlatStyle = FlatStyle.Flat;
          button.FlatAppearance.BorderColor = Color.Empty;
          button.FlatAppearance.MouseDownBackColor = Color.Empty;
          button.FlatAppearance.MouseOverBackColor = Color.Empty;
        }
        // Turns off owner drawing on the bar items and detaches their handlers, then recurses into
        // each item's subitems.
        for (int index = 0; index < this.mainMenu.MenuItems.Count; ++index)
        {
          MenuItem menuItem = this.mainMenu.MenuItems[index];
          if (menuItem.OwnerDraw)
          {
            menuItem.OwnerDraw = false;
            menuItem.DrawItem -= new DrawItemEventHandler(this.MainMenuItem_DrawItem);
            menuItem.DrawItem -= new DrawItemEventHandler(this.MainMenuItem_DrawItem);
            menuItem.MeasureItem -= new MeasureItemEventHandler(this.MainMenuItem_MeasureItem);
            menuItem.MeasureItem -= new MeasureItemEventHandler(this.MainMenuItem_MeasureItem);
          }
          this.UninitMenuItemsOwnerDraw(menuItem);
        }
        // Clears the native brushes and unhooks the popup handlers while the STATE_themeset flag
        // is still set.
        this.unsettheme();
        // Same tint formula as in the constructor, applied to the light background, which gives a
        // small amount.
        Color backColor = this.filterContainer.BackColor;
        float amount = 10f * (1f - backColor.GetBrightness());
        if ((double) amount > 1.0)
          amount = 1f;
        this.imageSizeLabel.Image = this.ImageBlackToWhite(ImageViewer.Properties.Resources.imagesize, amount);
        this.imageFormatLabel.Image = this.ImageBlackToWhite(ImageViewer.Properties.Resources.imageformat2, amount);
        this.imageTypeLabel.Image = this.ImageBlackToWhite(ImageViewer.Properties.Resources.imagetype, amount);
        // Cleared last. The popup and button handlers check it for null and stop drawing themed
        // from here on.
        Theme.CurrentTheme = null;
      }

      /// <summary>
      /// Sizes a top-level bar item. The cache is created again here because ApplyTheme may have
      /// dropped it.
      /// </summary>
      private void MainMenuItem_MeasureItem(object sender, MeasureItemEventArgs e)
      {
        this.InitCalcCache();
        Size sizeInternal = this.CalcTextSize(sender as MenuItem, e.Graphics);
        e.ItemHeight = sizeInternal.Height;
        e.ItemWidth = sizeInternal.Width;
      }

      /// <summary>
      /// Paints a top-level bar item in the dark theme. The fill depends on state (selected uses
      /// WorkColor, hot-tracked uses ButtonHotColor, otherwise MainColor), the text is centred, and
      /// disabled items are gray.
      /// </summary>
      private void MainMenuItem_DrawItem(object sender, DrawItemEventArgs e)
      {
        // Mono asks for hidden items too.
        if (!((MenuItem) sender).Visible)
          return;
        // Any drawing error is swallowed so that painting the menu never throws.
        try
        {
          Color color;
          if ((e.State & DrawItemState.Selected) != DrawItemState.None)
          {
            color = Theme.CurrentTheme.WorkColor;
            using (SolidBrush solidBrush = new SolidBrush(color))
              e.Graphics.FillRectangle(solidBrush, e.Bounds);
          }
          else if ((e.State & DrawItemState.HotLight) != DrawItemState.None)
          {
            color = Theme.CurrentTheme.ButtonHotColor;
            using (SolidBrush solidBrush = new SolidBrush(color))
              e.Graphics.FillRectangle(solidBrush, e.Bounds);
          }
          else
          {
            color = Theme.CurrentTheme.MainColor;
            using (SolidBrush solidBrush = new SolidBrush(color))
              e.Graphics.FillRectangle(solidBrush, e.Bounds);
          }
          Rectangle bounds = e.Bounds;
          TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
          // Hides the '&' underline when the system asks for no accelerators.
          if ((e.State & DrawItemState.NoAccelerator) == DrawItemState.NoAccelerator)
            flags |= TextFormatFlags.HidePrefix;
          TextRenderer.DrawText(e.Graphics, (sender as MenuItem).Text, e.Font, bounds, (e.State & DrawItemState.Disabled) == DrawItemState.None ? Theme.CurrentTheme.ForeColor : Color.Gray, color, flags);
          // Only the first bar item goes on to paint the line below the bar.
          if (e.Index != 0)
            return;
          // A one-pixel strip under the bar, spanning the primary screen's working width plus 20,
          // painted in MainColor. It is then excluded from the clip region so later drawing on
          // this device context leaves it alone.
          Rectangle rectangle = new Rectangle(0, e.Bounds.Bottom, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width + 20, 1);
          color = Theme.CurrentTheme.MainColor;
          using (SolidBrush solidBrush = new SolidBrush(color))
            e.Graphics.FillRectangle(solidBrush, rectangle);
          // Handed back at once: unlike .NET's, Mono's Graphics keeps the DC busy when disposed.
          IntPtr hdc = e.Graphics.GetHdc();
          Standards.ExcludeClipRect(hdc, rectangle.X, rectangle.Y, rectangle.Right, rectangle.Bottom);
          e.Graphics.ReleaseHdc(hdc);
        }
        catch
        {
        }
      }

      /// <summary>
      /// Creates all three caches together, and only when they are absent.
      /// </summary>
      private void InitCalcCache()
      {
        if (this._menuitemMeasureCache != null)
          return;
        this._menuitemMeasureCache = new Dictionary<System.Windows.Forms.Menu, MainForm.MenuItemCacheInfo>();
        this._menuitemMeasureTextCache = new Dictionary<string, Size>();
        this._menuitemMeasureShortcutCache = new Dictionary<string, Size>();
      }

      /// <summary>
      /// Drops every measurement so the next measure pass starts fresh, for example after a theme
      /// change.
      /// </summary>
      private void ClearCalcCache()
      {
        this._menuitemMeasureCache = null;
        this._menuitemMeasureTextCache = null;
        this._menuitemMeasureShortcutCache = null;
      }

      /// <summary>
      /// Measures every visible item of a popup and returns the width they will all share. Items
      /// that are new, or whose text changed, are measured through CalcTextSize and stored; the
      /// rest reuse the cached raw text size with the same padding added. Bar items are not
      /// widened. For a popup the width is the widest text plus the widest shortcut, and each
      /// narrower cached record is widened to it.
      /// </summary>
      private int CalcMenuItemSizes(System.Windows.Forms.Menu menu, Graphics graphics)
      {
        int width = 0;
        int maxTextWidth = 0;
        int maxShortcutWidth = 0;
        this.InitCalcCache();
        // 1 for the menu bar and 0 for popups. Shortcuts and horizontal padding only apply to
        // popups.
        int isMenuBar = menu is System.Windows.Forms.MainMenu ? 1 : 0;
        foreach (MenuItem menuItem in menu.MenuItems)
        {
          if (menuItem.Visible)
          {
            MainForm.MenuItemCacheInfo menuItemCacheInfo;
            if (!this._menuitemMeasureCache.TryGetValue(menuItem, out menuItemCacheInfo) || !(menuItemCacheInfo.Text == menuItem.Text))
            {
              Size sizeInternal = this.CalcTextSize(menuItem, graphics);
              if (maxTextWidth < sizeInternal.Width)
                maxTextWidth = sizeInternal.Width;
              // Separators and bar items never reserve room for a shortcut.
              if (menuItem.Text != "-" && menuItem.ShowShortcut && (int) menuItem.Shortcut != 0 && isMenuBar == 0)
              {
                Size shorcutSize = this.CalcShorcutSize(menuItem);
                if (maxShortcutWidth < shorcutSize.Width)
                  maxShortcutWidth = shorcutSize.Width;
              }
              // Records the text so a later rename is detected and measured again.
              this._menuitemMeasureCache[menuItem] = new MainForm.MenuItemCacheInfo(menuItem.Text, sizeInternal);
            }
            else
            {
              // The text cache holds the unpadded size, so the same padding as in CalcTextSize is
              // added here: plus 7 in height on the bar, and for popups plus 8 in height and 8 +
              // margin + 8 + right in width (64 with the defaults). Separators keep their fixed
              // size.
              Size size;
              if (this._menuitemMeasureTextCache.TryGetValue(menuItem.Text, out size))
              {
                if (menuItem.Text != "-")
                {
                  if (isMenuBar != 0)
                  {
                    size.Height += 7;
                  }
                  else
                  {
                    size.Height += 8;
                    size.Width += 8 + this.menuitem_margin + 8 + this.menuitem_right;
                  }
                  if (menuItem.ShowShortcut && (int) menuItem.Shortcut != 0 && isMenuBar == 0)
                  {
                    Size shorcutSize = this.CalcShorcutSize(menuItem);
                    if (maxShortcutWidth < shorcutSize.Width)
                      maxShortcutWidth = shorcutSize.Width;
                  }
                }
                if (maxTextWidth < size.Width)
                  maxTextWidth = size.Width;
              }
            }
          }
        }
        if (isMenuBar != 0)
        {
          width = maxTextWidth;
        }
        else
        {
          // Example: two items measuring 120 and 90 wide, one with a 40-wide shortcut, give a
          // width of 160, and both records are widened to 160.
          width = Math.Max(0, maxTextWidth + maxShortcutWidth);
          foreach (MenuItem menuItem in menu.MenuItems)
          {
            MainForm.MenuItemCacheInfo menuItemCacheInfo;
            // MenuItemCacheInfo is a class, so setting Size here changes the record stored in the
            // dictionary.
            if (menuItem.Visible && this._menuitemMeasureCache.TryGetValue(menuItem, out menuItemCacheInfo) && menuItemCacheInfo.Size.Width < width)
              menuItemCacheInfo.Size = new Size(width, menuItemCacheInfo.Size.Height);
          }
        }
        return width;
      }

      /// <summary>
      /// Returns an item's padded size and caches the raw measurement by text. Bar separators are 7
      /// wide by the menu font height plus 4. Bar text gets 7 more in height. Popup separators are
      /// 80 by 7. Popup text gets 8 more in height and 8 + margin + 8 + right more in width, so
      /// text measuring 70×15 becomes 134×23.
      /// </summary>
      private Size CalcTextSize(MenuItem item, Graphics graphics)
      {
        Size size;
        if (item.Parent is System.Windows.Forms.MainMenu)
        {
          if (item.Text == "-")
          {
            size = new Size(7, SystemFonts.MenuFont.Height + 4);
            this._menuitemMeasureTextCache[item.Text] = size;
          }
          else
          {
            size = TextRenderer.MeasureText(graphics, item.Text, SystemFonts.MenuFont, System.Drawing.Size.Empty, TextFormatFlags.HidePrefix | TextFormatFlags.NoPadding);
            // Size is a struct, so the padding added on the next line does not change the value
            // already stored.
            this._menuitemMeasureTextCache[item.Text] = size;
            size.Height += 7;
          }
        }
        else if (item.Text == "-")
        {
          size = new Size(80, 7);
          this._menuitemMeasureTextCache[item.Text] = size;
        }
        else
        {
          size = TextRenderer.MeasureText(graphics, item.Text, SystemFonts.MenuFont, System.Drawing.Size.Empty, TextFormatFlags.HidePrefix | TextFormatFlags.NoPadding);
          this._menuitemMeasureTextCache[item.Text] = size;
          size.Height += 8;
          size.Width += 8 + this.menuitem_margin + 8 + this.menuitem_right;
        }
        return size;
      }

      /// <summary>
      /// Measures the shortcut's display text once per distinct string.
      /// </summary>
      private Size CalcShorcutSize(MenuItem item)
      {
        string shortcutText = new KeysConverter().ConvertToString((Keys) item.Shortcut);
        Size shortcutSize;
        if (!this._menuitemMeasureShortcutCache.TryGetValue(shortcutText, out shortcutSize))
        {
          shortcutSize = TextRenderer.MeasureText(shortcutText, SystemFonts.MenuFont, System.Drawing.Size.Empty, TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
          this._menuitemMeasureShortcutCache[shortcutText] = shortcutSize;
        }
        return shortcutSize;
      }

      /// <summary>
      /// Sizes a popup item. The whole parent popup is measured first, so this item takes the
      /// shared popup width unless its own record is wider.
      /// </summary>
      private void MenuItem_MeasureItem(object sender, MeasureItemEventArgs e)
      {
        MenuItem menu = sender as MenuItem;
        int menuWidth = this.CalcMenuItemSizes(menu.Parent, e.Graphics);
        MainForm.MenuItemCacheInfo menuItemCacheInfo;
        this._menuitemMeasureCache.TryGetValue(menu, out menuItemCacheInfo);
        e.ItemHeight = menuItemCacheInfo.Size.Height;
        e.ItemWidth = Math.Max(menuWidth, menuItemCacheInfo.Size.Width);
      }

      /// <summary>
      /// Paints a popup item in the dark theme. It draws, in order, the background (MainColor when
      /// selected, otherwise WorkColor), the separator line or the text, a chevron for submenus,
      /// the check or radio mark, and the right-aligned shortcut. Drawing errors are swallowed.
      /// </summary>
      private void MenuItem_DrawItem(object sender, DrawItemEventArgs e)
      {
        try
        {
          Rectangle itemBounds = e.Bounds;
          itemBounds.Inflate(2, 2);
          Color color;
          if ((e.State & DrawItemState.Selected) != DrawItemState.None)
          {
            color = Theme.CurrentTheme.MainColor;
            using (SolidBrush solidBrush = new SolidBrush(color))
              e.Graphics.FillRectangle(solidBrush, e.Bounds);
          }
          else
          {
            color = Theme.CurrentTheme.WorkColor;
            using (SolidBrush solidBrush = new SolidBrush(color))
              e.Graphics.FillRectangle(solidBrush, e.Bounds);
          }
          itemBounds.Inflate(-2, -2);
          MenuItem menuItem = sender as MenuItem;
          Color textColor = (e.State & DrawItemState.Disabled) == DrawItemState.None ? Theme.CurrentTheme.ForeColor : Color.Gray;
          // Separator: a dark line at mid-height, inset by 5 and starting after the check column.
          if (menuItem.Text == "-")
          {
            Rectangle rectangle = e.Bounds;
            rectangle.Inflate(-5, -(rectangle.Height / 2));
            rectangle.X += this.menuitem_margin;
            rectangle.Width -= this.menuitem_margin;
            using (Pen pen = new Pen(Color.FromArgb(50, 50, 50)))
              e.Graphics.DrawLine(pen, rectangle.X, rectangle.Y, rectangle.Right, rectangle.Y);
          }
          else
          {
            // Text is inset 8 horizontally and 4 vertically, then moved right past the check
            // column.
            Rectangle textBounds = e.Bounds;
            textBounds.Inflate(-8, -4);
            textBounds.X += this.menuitem_margin;
            textBounds.Width -= this.menuitem_margin;
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            if ((e.State & DrawItemState.NoAccelerator) == DrawItemState.NoAccelerator)
              flags |= TextFormatFlags.HidePrefix;
            TextRenderer.DrawText(e.Graphics, menuItem.Text, e.Font, textBounds, textColor, color, flags);
          }
          if (menuItem.IsParent)
          {
            // The last 12 pixels of the item hold the submenu arrow.
            Rectangle arrowBounds = e.Bounds;
            arrowBounds.X = arrowBounds.Right - 12;
            arrowBounds.Width = 12;
            Rectangle rectangle = e.Bounds;
            // A square 0.75 of the font height, placed 4 pixels from the right edge. With a
            // 16-pixel font it is 12 square. Inflating it by -8 and -10 leaves a width of -4 and a
            // height of -8, so Right and Bottom fall left of X and above Y, and the three points
            // make a right-pointing chevron 4 wide and 8 tall.
            rectangle.Height = (int) ((double) e.Font.Height * 0.75);
            rectangle.Width = rectangle.Height;
            rectangle.Y = rectangle.Y + (e.Bounds.Height - rectangle.Height) / 2;
            rectangle.X = rectangle.X + (e.Bounds.Width - rectangle.Width - 4);
            rectangle.Inflate(-(int) ((double) rectangle.Width * 0.7), -(int) ((double) rectangle.Width * 0.9));
            using (Pen pen = new Pen(textColor, 1.5f))
            {
              e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
              e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
              Point[] arrowPoints = new Point[3]
              {
                new Point(rectangle.Right, rectangle.Y),
                new Point(rectangle.X, rectangle.Y + rectangle.Height / 2),
                new Point(rectangle.Right, rectangle.Bottom)
              };
              e.Graphics.DrawLine(pen, arrowPoints[0], arrowPoints[1]);
              e.Graphics.DrawLine(pen, arrowPoints[1], arrowPoints[2]);
              e.Graphics.DrawLine(pen, arrowPoints[0], arrowPoints[1]);
              e.Graphics.DrawLine(pen, arrowPoints[1], arrowPoints[2]);
              e.Graphics.SmoothingMode = SmoothingMode.Default;
              e.Graphics.PixelOffsetMode = PixelOffsetMode.Default;
            }
            // Handed back at once: unlike .NET's, Mono's Graphics keeps the DC busy when disposed.
            IntPtr hdc = e.Graphics.GetHdc();
            Standards.ExcludeClipRect(hdc, arrowBounds.X, arrowBounds.Y, arrowBounds.Right, arrowBounds.Bottom);
            e.Graphics.ReleaseHdc(hdc);
          }
          if (menuItem.Checked)
          {
            // The mark is centred in a square within the check column. With a margin of 24 and a
            // 22-high item, the box is 24×22, becomes 16×14 after the inset, and ends up as a 14
            // square moved right by 1.
            Rectangle checkBounds = new Rectangle(e.Bounds.X + 3, e.Bounds.Y, this.menuitem_margin, e.Bounds.Height);
            checkBounds.Inflate(-4, -4);
            if (checkBounds.Width > checkBounds.Height)
            {
              checkBounds.X += (checkBounds.Width - checkBounds.Height) / 2;
              checkBounds.Width = checkBounds.Height;
            }
            else
            {
              checkBounds.Y += (checkBounds.Height - checkBounds.Width) / 2;
              checkBounds.Height = checkBounds.Width;
            }
            if (menuItem.RadioCheck)
            {
              ControlPaint.DrawRadioButton(e.Graphics, checkBounds, ButtonState.Checked | ButtonState.Flat);
            }
            else
            {
              // The tick is drawn from three points at fixed fractions of the square. Parent items
              // get no tick.
              int checkSize = Math.Min(checkBounds.Width, checkBounds.Height);
              checkBounds.X += (checkBounds.Width - checkSize) / 2;
              checkBounds.Y += (checkBounds.Height - checkSize) / 2;
              checkBounds.Width = checkSize;
              checkBounds.Height = checkSize;
              if (!menuItem.IsParent)
              {
                using (Pen pen = new Pen(textColor, 1.5f))
                {
                  e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                  e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                  PointF[] checkPoints = new PointF[3]
                  {
                    new PointF((float) checkBounds.X, (float) checkBounds.Y + (float) checkSize * 0.55f),
                    new PointF((float) checkBounds.X + (float) checkSize * 0.25f, (float) checkBounds.Y + (float) checkSize * 0.8f),
                    new PointF((float) checkBounds.Right, (float) checkBounds.Y + (float) checkSize * 0.2f )
                  };
                  e.Graphics.DrawLine(pen, checkPoints[0], checkPoints[1]);
                  e.Graphics.DrawLine(pen, checkPoints[1], checkPoints[2]);
                  e.Graphics.DrawLine(pen, checkPoints[0], checkPoints[1]);
                  e.Graphics.DrawLine(pen, checkPoints[1], checkPoints[2]);
                  e.Graphics.SmoothingMode = SmoothingMode.Default;
                  e.Graphics.PixelOffsetMode = PixelOffsetMode.Default;
                }
              }
            }
          }
          if (menuItem.ShowShortcut && (int) menuItem.Shortcut != 0)
          {
            // The shortcut is right aligned, inset by 4 and then by another 8 from the right.
            Rectangle shortcutBounds = e.Bounds;
            shortcutBounds.Inflate(-4, -4);
            shortcutBounds.Width -= 8;
            string text = new KeysConverter().ConvertToString((Keys) menuItem.Shortcut);
            TextRenderer.DrawText(e.Graphics, text, e.Font, shortcutBounds, textColor, color, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
          }
        }
        catch
        {
        }
      }

      /// <summary>
      /// Gives the native menus the theme colours through SetMenuInfo. The first call applies
      /// WorkColor as the background of every submenu. The second changes only the bar itself to
      /// MainColor. A new brush is created on each call, and STATE_themeset keeps the method from
      /// running twice.
      /// </summary>
      private void settheme()
      {
        if (this.STATE_themeset)
          return;
        this.STATE_themeset = true;
        Standards.MENUINFO lpmi = default(Standards.MENUINFO);
        // The structure's size field must be filled in before the native call.
        lpmi.cbSize = (uint) Marshal.SizeOf<Standards.MENUINFO>();
        lpmi.hbrBack = Standards.CreateSolidBrush((uint) ColorTranslator.ToOle(Theme.CurrentTheme.WorkColor));
        lpmi.fMask = Standards.MIM.MIM_APPLYTOSUBMENUS | Standards.MIM.MIM_BACKGROUND;
        Standards.SetMenuInfo(this.mainMenu.Handle, ref lpmi);
        lpmi.fMask = Standards.MIM.MIM_BACKGROUND;
        lpmi.hbrBack = Standards.CreateSolidBrush((uint) ColorTranslator.ToOle(Theme.CurrentTheme.MainColor));
        bool menuInfoSet = Standards.SetMenuInfo(this.mainMenu.Handle, ref lpmi);
        // Removing before adding keeps exactly one subscription per submenu.
        this.miMRU.Popup -= new EventHandler(this.miMRU_Popup);
        this.miMRU.Popup += new EventHandler(this.miMRU_Popup);
        this.miCommonFiles.Popup -= new EventHandler(this.miCommonFiles_Popup);
        this.miCommonFiles.Popup += new EventHandler(this.miCommonFiles_Popup);
        // The form is sent message 133 only when the bar's background was accepted.
        if (!menuInfoSet)
          return;
        Standards.SendMessage(this.Handle, 133, 0, 0);
      }

      /// <summary>
      /// Restores the default menu backgrounds by passing no brush, for the submenus and then the
      /// bar. It also detaches the popup handlers attached by settheme.
      /// </summary>
      private void unsettheme()
      {
        if (!this.STATE_themeset)
          return;
        this.STATE_themeset = false;
        Standards.MENUINFO lpmi = default(Standards.MENUINFO);
        lpmi.cbSize = (uint) Marshal.SizeOf<Standards.MENUINFO>();
        lpmi.hbrBack = IntPtr.Zero;
        lpmi.fMask = Standards.MIM.MIM_APPLYTOSUBMENUS | Standards.MIM.MIM_BACKGROUND;
        Standards.SetMenuInfo(this.mainMenu.Handle, ref lpmi);
        lpmi.fMask = Standards.MIM.MIM_BACKGROUND;
        lpmi.hbrBack = IntPtr.Zero;
        bool menuInfoSet = Standards.SetMenuInfo(this.mainMenu.Handle, ref lpmi);
        this.miMRU.Popup -= new EventHandler(this.miMRU_Popup);
        this.miMRU.Popup -= new EventHandler(this.miMRU_Popup);
        this.miCommonFiles.Popup -= new EventHandler(this.miCommonFiles_Popup);
        this.miCommonFiles.Popup -= new EventHandler(this.miCommonFiles_Popup);
        if (!menuInfoSet)
          return;
        Standards.SendMessage(this.Handle, 133, 0, 0);
      }

      /// <summary>
      /// Items of this submenu can be added after ApplyTheme has walked the menus, so owner drawing
      /// is switched on each time it opens while the theme is active.
      /// </summary>
      private void miCommonFiles_Popup(object sender, EventArgs e)
      {
        if (Theme.CurrentTheme == null || !(sender is MenuItem))
          return;
        this.InitMenuItemsOwnerDraw(sender as MenuItem);
      }

      /// <summary>
      /// MRUManager rebuilds the recent-files items, so owner drawing is applied again whenever the
      /// submenu opens.
      /// </summary>
      private void miMRU_Popup(object sender, EventArgs e)
      {
        if (Theme.CurrentTheme == null || !(sender is MenuItem))
          return;
        this.InitMenuItemsOwnerDraw(sender as MenuItem);
      }

      /// <summary>
      /// Turns owner drawing on for every item below menu, recursively. Bar items get the
      /// MainMenuItem handlers and all others get the MenuItem handlers. Items already owner-drawn
      /// are skipped, but their children are still visited.
      /// </summary>
      private void InitMenuItemsOwnerDraw(System.Windows.Forms.Menu menu)
      {
        if (menu == null)
          return;
        foreach (MenuItem menuItem in menu.MenuItems)
        {
          if (!menuItem.OwnerDraw)
          {
            if (menu is System.Windows.Forms.MainMenu)
            {
              menuItem.MeasureItem -= new MeasureItemEventHandler(this.MainMenuItem_MeasureItem);
              menuItem.MeasureItem += new MeasureItemEventHandler(this.MainMenuItem_MeasureItem);
              menuItem.DrawItem -= new DrawItemEventHandler(this.MainMenuItem_DrawItem);
              menuItem.DrawItem += new DrawItemEventHandler(this.MainMenuItem_DrawItem);
            }
            else
            {
              menuItem.MeasureItem -= new MeasureItemEventHandler(this.MenuItem_MeasureItem);
              menuItem.MeasureItem += new MeasureItemEventHandler(this.MenuItem_MeasureItem);
              menuItem.DrawItem -= new DrawItemEventHandler(this.MenuItem_DrawItem);
              menuItem.DrawItem += new DrawItemEventHandler(this.MenuItem_DrawItem);
            }
            menuItem.OwnerDraw = true;
          }
          this.InitMenuItemsOwnerDraw(menuItem);
        }
        if (!menu.IsParent)
          return;
        // A blank item is inserted and removed at index 0. This leaves the item list as it was
        // while still changing the collection.
        menu.MenuItems.Add(0, new MenuItem());
        menu.MenuItems.RemoveAt(0);
      }

      /// <summary>
      /// The reverse of InitMenuItemsOwnerDraw: every item below menu stops owner drawing and loses
      /// both handler sets, whichever set it had.
      /// </summary>
      private void UninitMenuItemsOwnerDraw(System.Windows.Forms.Menu menu)
      {
        if (menu == null)
          return;
        foreach (MenuItem menuItem in menu.MenuItems)
        {
          menuItem.OwnerDraw = false;
          menuItem.MeasureItem -= new MeasureItemEventHandler(this.MainMenuItem_MeasureItem);
          menuItem.MeasureItem -= new MeasureItemEventHandler(this.MainMenuItem_MeasureItem);
          menuItem.DrawItem -= new DrawItemEventHandler(this.MainMenuItem_DrawItem);
          menuItem.DrawItem -= new DrawItemEventHandler(this.MainMenuItem_DrawItem);
          menuItem.MeasureItem -= new MeasureItemEventHandler(this.MenuItem_MeasureItem);
          menuItem.MeasureItem -= new MeasureItemEventHandler(this.MenuItem_MeasureItem);
          menuItem.DrawItem -= new DrawItemEventHandler(this.MenuItem_DrawItem);
          menuItem.DrawItem -= new DrawItemEventHandler(this.MenuItem_DrawItem);
          this.UninitMenuItemsOwnerDraw(menuItem);
        }
        if (!menu.IsParent)
          return;
        menu.MenuItems.Add(0, new MenuItem());
        menu.MenuItems.RemoveAt(0);
      }

      /// <summary>
      /// Applies the saved dark theme once the form exists. Any error leaves the default look.
      /// </summary>
      protected override void OnLoad(EventArgs e)
      {
        base.OnLoad(e);
        try
        {
          if (!(ImageViewer.Properties.Settings.Default.Theme == "Dark"))
            return;
          this.ApplyTheme();
        }
        catch
        {
        }
      }

      protected override void OnShown(EventArgs e)
      {
        base.OnShown(e);
        // Gives the gallery keyboard focus so arrow keys and Ctrl+A work right away.
        this.lvGallery.Focus();
      }

      /// <summary>
      /// Returns a 32-bit premultiplied copy of the image with percent added to red, green and blue
      /// and alpha untouched. With percent 1 black pixels turn white and keep their shape; with 0.4
      /// black becomes about (102, 102, 102).
      /// </summary>
      private Image ImageBlackToWhite(Image image, float percent = 0.45f)
      {
        Rectangle rectangle = new Rectangle(Point.Empty, image.Size);
        Bitmap bitmap = new Bitmap(rectangle.Width, rectangle.Height, PixelFormat.Format32bppPArgb);
        Graphics graphics = Graphics.FromImage(bitmap);
        using (ImageAttributes imageAttributes = new ImageAttributes())
        {
          ColorMatrix newColorMatrix = new ColorMatrix(new float[5][]
          {
            new float[5]{ 1f, 0.0f, 0.0f, 0.0f, 0.0f },
            new float[5]{ 0.0f, 1f, 0.0f, 0.0f, 0.0f },
            new float[5]{ 0.0f, 0.0f, 1f, 0.0f, 0.0f },
            new float[5]{ 0.0f, 0.0f, 0.0f, 1f, 0.0f },
            new float[5]{ percent, percent, percent, 0.0f, 1f }
          });
          imageAttributes.SetColorMatrix(newColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
          graphics.DrawImage(image, 0, 0, imageAttributes);
        }
        return bitmap;
      }

      /// <summary>
      /// Fills the size combo with every ImageSizes item and then with the IconSizes items after
      /// the first. Each icon entry's text is prefixed with the text of the ImageSizes item named
      /// "Icon". The find-covers tool selects index 1, so it relies on this order.
      /// </summary>
      private void InitImageSizeMenu()
      {
        this.chImageSizeValues.Items.Clear();
        this.chImageSizeValues.Items.AddRange(this.filterManager.ImageSizes.ToArray<FilterItem>());
        FilterItem filterItem = this.filterManager.ImageSizes.FirstOrDefault<FilterItem>(k => k.Name == "Icon");
        this.filterManager.IconSizes[1].Text = filterItem.Text + " " + this.filterManager.IconSizes[1].Text;
        this.filterManager.IconSizes[2].Text = filterItem.Text + " " + this.filterManager.IconSizes[2].Text;
        this.filterManager.IconSizes[3].Text = filterItem.Text + " " + this.filterManager.IconSizes[3].Text;
        this.chImageSizeValues.Items.AddRange(this.filterManager.IconSizes.Skip<FilterItem>(1).ToArray<FilterItem>());
        this.chImageSizeValues.DisplayMember = "Text";
        this.chImageSizeValues.SelectedIndex = 0;
      }

      /// <summary>
      /// Only formats marked available are offered; the first item becomes the selection.
      /// </summary>
      private void InitImageFormatMenu()
      {
        this.chImageFormatValues.Items.Clear();
        this.chImageFormatValues.Items.AddRange(this.filterManager.ImageFormats.Where<FilterItem>(k => k.IsAvailable).ToArray<FilterItem>());
        this.chImageFormatValues.DisplayMember = "Text";
        this.chImageFormatValues.SelectedIndex = 0;
      }

      /// <summary>
      /// Starts the type list with every available type; the format handler narrows it later.
      /// </summary>
      private void InitImageTypeMenu()
      {
        this.chImageTypeValues.Items.Clear();
        this.chImageTypeValues.Items.AddRange(this.filterManager.ImageTypes.Where<FilterItem>(k => k.IsAvailable).ToArray<FilterItem>());
        this.chImageTypeValues.DisplayMember = "Text";
        this.chImageTypeValues.SelectedIndex = 0;
      }

      /// <summary>
      /// Saves the settings on close.
      /// </summary>
      protected override void OnFormClosed(FormClosedEventArgs e)
      {
        this.SaveSettings();
        base.OnFormClosed(e);
      }

      /// <summary>
      /// Saves paths, recent files and theme with the other settings. Errors are swallowed so
      /// closing never fails.
      /// </summary>
      private void SaveSettings()
      {
        try
        {
          ImageViewer.Properties.Settings.Default.LastOpenPath = this.libStore.LastOpenPath;
          ImageViewer.Properties.Settings.Default.LastSavePath = this.libStore.LastSavePath;
          // An empty list is stored as null; the constructor reads null as an empty string.
          if (this.mruManager.Items.Count > 0)
            ImageViewer.Properties.Settings.Default.MRU = string.Join(";", (IEnumerable<string>) this.mruManager.Items);
          else
            ImageViewer.Properties.Settings.Default.MRU = null;
          // Only "Dark" is ever stored, and OnLoad compares against that same value.
          if (Theme.CurrentTheme?.Name == "Dark")
            ImageViewer.Properties.Settings.Default.Theme = "Dark";
          else
            ImageViewer.Properties.Settings.Default.Theme = null;
          ImageViewer.Properties.Settings.Default.Save();
          ImageViewer.Properties.Settings.Default.Save();
        }
        catch
        {
        }
      }

      /// <summary>
      /// Windows raises a menu's Popup before the Click of one of its items' shortcuts, and the
      /// Popup handlers enable those items; Mono does not, so they are brought up to date here.
      /// </summary>
      protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
      {
        this.miEdit_Popup(this.miEdit, EventArgs.Empty);
        this.miAction_Popup(this.miAction, EventArgs.Empty);
        return base.ProcessCmdKey(ref msg, keyData);
      }

      private void miOpenFile_Click(object sender, EventArgs e)
      {
        this.OpenFile();
      }

      /// <summary>
      /// Empties the list before the store is closed, so the list never asks for an item of a
      /// closed package. Flags, thumbnails, the title and the preview return to their no-file
      /// state.
      /// </summary>
      private void miCloseFile_Click(object sender, EventArgs e)
      {
        this.STATE_containsDELETED = false;
        this.STATE_allowEditPackage = false;
        this.STATE_selectAllItemsEvent = false;
        this.STATE_skipCacheImages = 0;
        this.statusFileCount.Text = "";
        this.lvGallery.BeginUpdate();
        this.lvGallery.VirtualListSize = 0;
        this.contentImageCache = new Dictionary<int, Image>();
        this.libStore.Close();
        this.lvGallery.EndUpdate();
        if (Theme.CurrentTheme != null)
          this.statusStrip1.BackColor = Theme.CurrentTheme.StatusColor0;
        this.Text = this.title;
        this.ResetView();
      }

      private void FilterManager_FilterChanged(object sender, FilterChangedEventArgs e)
      {
      }

      /// <summary>
      /// Clears the preview pane to "--" placeholders and disables its Copy Name and Convert
      /// buttons.
      /// </summary>
      private void ResetView()
      {
        if (this.previewPane.IsCopyNameEnabled)
          this.previewPane.IsCopyNameEnabled = false;
        if (this.previewPane.IsConvertImageEnabled)
          this.previewPane.IsConvertImageEnabled = false;
        this.libStore.SelectedEntryImage = null;
        this.previewPane.Image = null;
        this.previewPane.ImageATI = null;
        this.previewPane.ImageInvalidate();
        this.previewPane.ImageName = "--";
        this.previewPane.ImageType = "--";
        this.previewPane.ImageFormat = "--";
        this.previewPane.ImageDimension = "--";
        this.previewPane.ImageCount = "--";
      }

      /// <summary>
      /// Each selection event restarts a 150 ms delay. A Shift-click over many items therefore
      /// produces one SelectionChanged instead of one per item.
      /// </summary>
      private void listView_SelectedIndexChanged(object sender, EventArgs e)
      {
        if (this.dispatchSelection == null)
          this.dispatchSelection = new EventDelayer();
        else
          this.dispatchSelection.Stop();
        this.dispatchSelection.DelayEvent(150, new MethodInvoker(this.SelectionChanged));
      }

      /// <summary>
      /// Chooses the item to preview. With one selection it is that item. With several, it is the
      /// focused item if selected, otherwise the previous preview while still valid, otherwise the
      /// first selected item. The preview is reloaded only when the index or the entry at it
      /// changed.
      /// </summary>
      private void SelectionChanged()
      {
        int previewIndex;
        if (this.lvGallery.SelectedIndices.Count > 0)
        {
          if (this.lvGallery.SelectedIndices.Count > 1)
          {
            // Reading SelectedIndices and FocusedItem can create list items, and CreateItem does
            // not decode thumbnails while this counter is raised.
            ++this.STATE_skipCacheImages;
            if (this.lvGallery.FocusedItem?.Selected ?? false)
            {
              previewIndex = this.lvGallery.FocusedItem.Index;
            }
            else
            {
              int? focusedIndex = this.lvGallery.FocusedItem?.Index;
              // The focused item was the preview but has been deselected, so the first selected
              // item takes over.
              if (focusedIndex.HasValue && this.selectedIndex == focusedIndex.Value && !this.lvGallery.FocusedItem.Selected)
              {
                previewIndex = this.lvGallery.SelectedIndices[0];
              }
              else
              {
                previewIndex = this.selectedIndex == -1 ? this.lvGallery.SelectedIndices[0] : this.selectedIndex;
              }
              // A previous index beyond the current list falls back to the first selected item.
              if (previewIndex >= this.lvGallery.Items.Count)
                previewIndex = this.lvGallery.SelectedIndices[0];
            }
            --this.STATE_skipCacheImages;
            if (this.STATE_skipCacheImages < 0)
              this.STATE_skipCacheImages = 0;
          }
          else
            previewIndex = this.lvGallery.SelectedIndices[0];
        }
        else
          previewIndex = -1;
        // Comparing the entry as well as the index makes a reload go ahead when a new list holds
        // another entry at the same index.
        if (previewIndex == this.selectedIndex && this.libStore.SelectedEntryInternal.HasValue && this.libStore.SelectedEntryInternal.Value == this.libStore.DisplayedEntriesInternal[previewIndex])
          return;
        this.selectedIndex = previewIndex;
        this.libStore.SelectedEntryInternal = previewIndex != -1 ? new IndexEntry?(this.libStore.DisplayedEntriesInternal[previewIndex]) : new IndexEntry?();
        this.LoadPreview(previewIndex);
      }

      /// <summary>
      /// Fills the preview pane for a display index, or resets it for -1. Name and type are shown
      /// for every entry. The image, format, size and image count are shown only for image
      /// resources, and Convert is enabled only when decoding succeeded.
      /// </summary>
      private void LoadPreview(int itemIndex)
      {
        if (this.previewPane.IsCopyNameEnabled)
          this.previewPane.IsCopyNameEnabled = false;
        if (this.previewPane.IsConvertImageEnabled)
          this.previewPane.IsConvertImageEnabled = false;
        if (itemIndex == -1)
        {
          this.ResetView();
          return;
        }
        IndexEntry indexEntry = this.libStore.DisplayedEntriesInternal[itemIndex];
        // The name is group!instance.type in hexadecimal. Type 0x12345678, group 0 and instance 1
        // give "0x00000000!0x0000000000000001.0x12345678".
        this.previewPane.ImageName = string.Format("0x{1:x8}!0x{2:x16}.0x{0:x8}", indexEntry.mType, indexEntry.mGroup, indexEntry.FullInstance);
        this.previewPane.ImageType = ImageUtility.GetImageType(indexEntry.mType, (string) null);
        this.previewPane.ImageDimension = "";
        this.previewPane.ImageCount = "1";
        // Only a DDS entry has a second image; it is set again below.
        this.previewPane.ImageATI = null;
        // Entries with compression type 65504, and non-image types, keep only their name and type,
        // but Copy Name is still enabled.
        if ((int) indexEntry.mnCompressionType != 65504 && ImageUtility.IsImage(indexEntry.mType))
        {
          Stream stream = this.libStore.PackageInternal.OpenResource(indexEntry, false);
          ImageViewer.Enums.ImageFormat imageFormat = ImageUtility.GetImageFormat((ImageViewer.Enums.ImageType) indexEntry.mType);
          string formatName;
          if (imageFormat == ImageViewer.Enums.ImageFormat.JPGAlfa)
            formatName = "JPEG [Alfa]";
          else
            formatName = imageFormat.ToString();
          string displayedFormat = formatName;
          this.previewPane.ImageFormat = displayedFormat ?? "--";
          Image image;
          switch (ImageUtility.GetImageFormat(indexEntry.mType))
          {
            case ImageViewer.Enums.ImageFormat.DDS:
              // DDSLoader may change indexEntry through ref and can return a second image for
              // ImageATI. The resource is then opened again with that entry to read the header's
              // format code and image count. Any failure shows no image.
              try
              {
                if (this.ddsLoader == null)
                  this.ddsLoader = new DDSLoader(this.libStore);
                Image atiifile;
                image = this.ddsLoader.LoadDDSImage(ref indexEntry, stream, out atiifile);
                stream.Close();
                stream = this.libStore.PackageInternal.OpenResource(indexEntry, false);
                DDSFile ddsFile = DDSFile.LoadFrom(stream, true, 0);
                // The format code is trimmed of '\0' characters; when nothing is left, no suffix
                // is added.
                string ddsFormat = ddsFile.Format.Trim(new char[1]);
                if (!string.IsNullOrWhiteSpace(ddsFormat))
                {
                  PreviewPane previewPane = this.previewPane;
                  previewPane.ImageFormat = previewPane.ImageFormat + " [" + ddsFormat + "]";
                }
                this.previewPane.ImageATI = atiifile;
                this.previewPane.ImageCount = ddsFile.ImageCount.ToString();
                break;
              }
              catch
              {
                image = null;
                break;
              }
            case ImageViewer.Enums.ImageFormat.PNG:
            case ImageViewer.Enums.ImageFormat.BMP:
              // The stream is left open, as GDI+ needs for an image created with Image.FromStream.
              image = Image.FromStream(stream);
              break;
            case ImageViewer.Enums.ImageFormat.JPGAlfa:
              image = Utility.LoadImageWithAlpha(stream, -1L);
              break;
            case ImageViewer.Enums.ImageFormat.RLE:
              try
              {
                RLETexture rleTexture = RLETexture.LoadFrom(stream, false, 0);
                image = rleTexture.GetImage();
                // For RLE the format label is replaced outright with the texture's own format
                // code.
                this.previewPane.ImageFormat = "RLE [" + rleTexture.Format.ToString().Trim(new char[1]) + "]";
                this.previewPane.ImageCount = rleTexture.ImageCount.ToString();
                break;
              }
              catch
              {
                image = null;
                break;
              }
            default:
              image = null;
              break;
          }
          if (image != null)
          {
            Size size = image.Size;
            this.previewPane.ImageDimension = size.Width.ToString() + " x " + size.Height.ToString();
            this.previewPane.IsConvertImageEnabled = true;
          }
          // The pane and the store share the same image object, or null when decoding failed.
          this.previewPane.Image = image;
          this.libStore.SelectedEntryImage = image;
        }
        this.previewPane.IsCopyNameEnabled = true;
      }

      /// <summary>
      /// Navigation keys schedule the same delayed SelectionChanged, so keyboard moves refresh the
      /// preview as clicks do.
      /// </summary>
      private void listViewAeroNew1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
      {
        Keys keyCode = e.KeyCode;
        switch (keyCode)
        {
          case Keys.Left:
          case Keys.Up:
          case Keys.Right:
          case Keys.PageUp:
          case Keys.PageDown:
          case Keys.Down:
            if (this.dispatchSelection == null)
              this.dispatchSelection = new EventDelayer();
            this.dispatchSelection.DelayEvent(150, new MethodInvoker(this.SelectionChanged));
            break;
        }
      }

      /// <summary>
      /// Serves a virtual item from lvcontentCache when the index lies in [firstItem, firstItem +
      /// length). Otherwise it builds the item directly.
      /// </summary>
      private void listViewAeroNew1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
      {
        if (e.Item != null)
          return;
        if (this.lvcontentCache != null && e.ItemIndex >= this.firstItem && e.ItemIndex < this.firstItem + this.lvcontentCache.Length)
          e.Item = this.lvcontentCache[e.ItemIndex - this.firstItem];
        else
          e.Item = this.CreateItem(e.ItemIndex);
      }

      /// <summary>
      /// Keeps the current cache when the requested range lies inside it; otherwise it builds items
      /// for StartIndex through EndIndex inclusive. A request for 40 to 59 creates 20 items with
      /// firstItem 40, and a later request for 45 to 50 is served from them.
      /// </summary>
      private void listViewAeroNew1_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
      {
        if (this.lvcontentCache != null && e.StartIndex >= this.firstItem && e.EndIndex <= this.firstItem + this.lvcontentCache.Length)
          return;
        this.firstItem = e.StartIndex;
        int length = e.EndIndex - e.StartIndex + 1;
        this.lvcontentCache = new ListViewItem[length];
        int itemIndex = 0;
        for (int index = 0; index < length; ++index)
        {
          itemIndex = index + this.firstItem;
          this.lvcontentCache[index] = this.CreateItem(itemIndex);
        }
      }

      private void listViewAeroNew1_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
      {
      }

      /// <summary>
      /// Builds the list item for a display index and, as a side effect, decodes and stores its
      /// thumbnail. Decoding is skipped during select-all, while the skip counter is raised, when
      /// the index is already cached, and for non-image or 65504 entries.
      /// </summary>
      private ListViewItem CreateItem(int itemIndex)
      {
        IndexEntry indexEntry = this.libStore.DisplayedEntriesInternal[itemIndex];
        Size imageSize;
        Image thumbnail;
        if (!this.STATE_selectAllItemsEvent && this.STATE_skipCacheImages == 0 && (!this.contentImageCache.ContainsKey(itemIndex) && (int) indexEntry.mnCompressionType != 65504 && ImageUtility.IsImage(indexEntry.mType)))
        {
          Stream stream = this.libStore.PackageInternal.OpenResource(indexEntry, false);
          switch (ImageUtility.GetImageFormat(indexEntry.mType))
          {
            case ImageViewer.Enums.ImageFormat.DDS:
              try
              {
                DDSFile ddsFile = DDSFile.LoadFrom(stream, false, 0);
                // A multi-image DDS is asked for an image at thumbnail size, a single-image one
                // for its first image.
                Image ddsImage = ddsFile.ImageCount <= 1 ? ddsFile.GetImage(0) : ddsFile.GetImage(this.thumbnailSize, true);
                imageSize = new Size(ddsFile.Width, ddsFile.Height);
                // Only images larger than 151×110 in either dimension are scaled, fitted with
                // UniformToFill. Smaller DDS and RLE images are copied to 32-bit premultiplied
                // bitmaps, while smaller PNG and JPEG images are kept as decoded.
                if (imageSize.Width > this.thumbnailSize.Width || imageSize.Height > this.thumbnailSize.Height)
                {
                  Size drawingSize = ImageStretcher.CalcDrawingSize(imageSize, this.thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                  thumbnail = this.AdjustImage(ddsImage, drawingSize, ImageStretchMode.UniformToFill);
                }
                else
                  thumbnail = (ddsImage as Bitmap).Clone(new Rectangle(Point.Empty, imageSize), PixelFormat.Format32bppPArgb);
                this.contentImageCache[itemIndex] = thumbnail;
                break;
              }
              catch
              {
                // A failed DDS decode stores null so it is not tried again.
                this.contentImageCache[itemIndex] = null;
                break;
              }
            case ImageViewer.Enums.ImageFormat.PNG:
              Image pngImage = Image.FromStream(stream);
              imageSize = pngImage.Size;
              if (imageSize.Width > this.thumbnailSize.Width || imageSize.Height > this.thumbnailSize.Height)
              {
                Size drawingSize = ImageStretcher.CalcDrawingSize(imageSize, this.thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                thumbnail = this.AdjustImage(pngImage, drawingSize, ImageStretchMode.UniformToFill);
              }
              else
                thumbnail = pngImage;
              this.contentImageCache[itemIndex] = thumbnail;
              break;
            case ImageViewer.Enums.ImageFormat.JPGAlfa:
              Image jpegImage = Utility.LoadImageWithAlpha(stream, -1L);
              imageSize = jpegImage.Size;
              if (imageSize.Width > this.thumbnailSize.Width || imageSize.Height > this.thumbnailSize.Height)
              {
                Size drawingSize = ImageStretcher.CalcDrawingSize(imageSize, this.thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                thumbnail = this.AdjustImage(jpegImage, drawingSize, ImageStretchMode.UniformToFill);
              }
              else
                thumbnail = jpegImage;
              this.contentImageCache[itemIndex] = thumbnail;
              break;
            case ImageViewer.Enums.ImageFormat.RLE:
              RLETexture rleTexture = new RLETexture();
              rleTexture.Parse(stream, false, 0);
              Image rleImage = rleTexture.GetImage(this.thumbnailSize);
              imageSize = new Size(rleImage.Width, rleImage.Height);
              if (imageSize.Width > this.thumbnailSize.Width || imageSize.Height > this.thumbnailSize.Height)
              {
                Size drawingSize = ImageStretcher.CalcDrawingSize(imageSize, this.thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                thumbnail = this.AdjustImage(rleImage, drawingSize, ImageStretchMode.UniformToFill);
              }
              else
                thumbnail = (rleImage as Bitmap).Clone(new Rectangle(Point.Empty, imageSize), PixelFormat.Format32bppPArgb);
              this.contentImageCache[itemIndex] = thumbnail;
              break;
            default:
              this.contentImageCache[itemIndex] = null;
              break;
          }
        }
        // A blank label, not an empty one: Mono lays an item with no text out across the whole row.
        return new ListViewItem(" ")
        {
          Name = indexEntry.ToString(),
          ToolTipText = indexEntry.ToString()
        };
      }

      /// <summary>
      /// Paints only items that have a cached thumbnail, inset by 3 pixels. Entries marked deleted
      /// are drawn faded with a recycle badge.
      /// </summary>
      private void listViewAeroNew1_DrawItem(object sender, DrawListViewItemEventArgs e)
      {
        Image image;
        if (!this.contentImageCache.TryGetValue(e.ItemIndex, out image) || image == null)
          return;
        Rectangle bounds = e.Bounds;
        bounds.Inflate(-3, -3);
        bool isDeleted = false;
        // isDeleted starts false, so the non-short-circuit '&' yields false when there are no
        // marks or the lookup fails.
        if ((this.libStore.DeletedEntriesInternal?.Count > 0 && this.libStore.DeletedEntriesInternal.TryGetValue(this.libStore.DisplayedEntriesInternal[e.ItemIndex], out isDeleted)) & isDeleted)
          this.DrawDeletedState(e.Graphics, image, bounds);
        else
          e.Graphics.DrawImageCentered(image, bounds);
      }

      /// <summary>
      /// Draws the thumbnail through the 50% alpha preset and then a 16×16 recycle badge in the
      /// top-right corner. The badge keeps red, triples green and blue, and adds half of full scale
      /// to each, so a (40, 40, 40) pixel becomes about (168, 248, 248).
      /// </summary>
      private void DrawDeletedState(Graphics graphics, Image im, Rectangle bounds)
      {
        using (ImageAttributes imageAttributes = new ImageAttributes())
        {
          imageAttributes.SetColorMatrix(ColorMatrixPresets.AlphaBlend50, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
          graphics.DrawImageCentered(im, bounds, imageAttributes);
          if (this.recycleBitmap == null)
            this.recycleBitmap = ImageViewer.Properties.Resources.recycle24;
          ColorMatrix newColorMatrix = new ColorMatrix(new float[5][]
          {
            new float[5]{ 1f, 0.0f, 0.0f, 0.0f, 0.0f },
            new float[5]{ 0.0f, 3f, 0.0f, 0.0f, 0.0f },
            new float[5]{ 0.0f, 0.0f, 3f, 0.0f, 0.0f },
            new float[5]{ 0.0f, 0.0f, 0.0f, 1f, 0.0f },
            new float[5]{ 0.5f, 0.5f, 0.5f, 0.0f, 1f }
          });
          imageAttributes.SetColorMatrix(newColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
          graphics.DrawImage(this.recycleBitmap, new Rectangle(bounds.Right - 16, bounds.Y, 16, 16), imageAttributes);
        }
      }

      /// <summary>
      /// Returns the image itself when it already has the target size or the target is not
      /// positive. Otherwise it draws the image, scaled with UniformToFill at the offset from
      /// CalcDrawingOffset, into a new 32-bit bitmap of exactly constrainSize.
      /// </summary>
      private Image AdjustImage(Image image, Size constrainSize, ImageStretchMode stretchMode)
      {
        Size size = image.Size;
        if (size != constrainSize && constrainSize.Width > 0 && constrainSize.Height > 0)
        {
          Size destSize = ImageStretcher.CalcDrawingSize(size, constrainSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
          Point offset = ImageStretcher.CalcDrawingOffset(destSize, constrainSize);
          Image fittedImage = new Bitmap(constrainSize.Width, constrainSize.Height, PixelFormat.Format32bppPArgb);
          using (Graphics graphics = Graphics.FromImage(fittedImage))
          {
            graphics.Save();
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            using (ImageAttributes imageAttr = new ImageAttributes())
            {
              // Mirrored wrapping gives the bicubic filter real pixels to sample past the edges,
              // so the borders do not fade towards transparent.
              imageAttr.SetWrapMode(WrapMode.TileFlipXY);
              graphics.DrawImage(image, new Rectangle(offset, destSize), 0, 0, size.Width, size.Height, GraphicsUnit.Pixel, imageAttr);
            }
          }
          return fittedImage;
        }
        return image;
      }

      /// <summary>
      /// Copies the name shown in the pane, in the group!instance.type form built by LoadPreview.
      /// </summary>
      private void previewPane_CopyImageName(object sender, EventArgs e)
      {
        Clipboard.SetText(this.previewPane.ImageName);
      }

      /// <summary>
      /// The preview buttons act on the list selection through libCommands, like the menus.
      /// </summary>
      private void previewPane_ConvertImage(object sender, EventArgs e)
      {
        this.libCommands.ItemsConvertAction();
      }

      private void previewPane_RestoreImage(object sender, EventArgs e)
      {
        this.libCommands.ItemsRestoreAction();
      }

      private void previewPane_ExtractImage(object sender, EventArgs e)
      {
        this.libCommands.ItemsExtract();
      }

      /// <summary>
      /// Dispatches the Edit menu items; other senders are ignored.
      /// </summary>
      private void miEdit_ItemClick(object sender, EventArgs e)
      {
        if (sender == this.miDelete)
        {
          this.DeleteItems();
        }
        else
        {
          if (sender == this.miUnDelete)
          {
            this.UnDeleteItems();
            return;
          }
          if (sender != this.miEditSelectAll)
            return;
          this.SelectAll();
        }
      }

      /// <summary>
      /// Dispatches the Action menu items to libCommands.
      /// </summary>
      private void miAction_ItemClicked(object sender, EventArgs e)
      {
        if (sender == this.miCopyName)
        {
          this.libCommands.ItemsCopyNameAction();
        }
        else if (sender == this.miConvertToPng)
        {
          this.libCommands.ItemsConvertAction();
        }
        else
        {
          if (sender != this.miConvertRestoreToPng)
          {
            if (sender != this.miExtract)
              return;
            this.libCommands.ItemsExtract();
            return;
          }
          this.libCommands.ItemsRestoreAction();
        }
      }

      /// <summary>
      /// Dispatches the context menu items; the Action menu's Extract item is accepted here too.
      /// </summary>
      private void lvContextMenu_ItemClicked(object sender, EventArgs e)
      {
        if (sender == this.miContextCopyName)
        {
          this.libCommands.ItemsCopyNameAction();
        }
        else if (sender == this.miContextConvert)
        {
          this.libCommands.ItemsConvertAction();
        }
        else if (sender == this.miContextRestore)
        {
          this.libCommands.ItemsRestoreAction();
        }
        else if (sender == this.miContextUndelete)
        {
          this.UnDeleteItems();
        }
        else if (sender == this.miContextDelete)
        {
          this.DeleteItems();
        }
        else
        {
          if (sender == this.miContextSelectAll)
          {
            this.SelectAll();
            return;
          }
          if (sender != this.miContextExtract && sender != this.miExtract)
            return;
          this.libCommands.ItemsExtract();
        }
      }

      /// <summary>
      /// Enables context items from the selection. Select All needs items that are not all selected
      /// already. Delete and Undelete also need an editable package. With 5 selected, 2 of them
      /// marked, both are enabled; with all 5 marked, only Undelete is.
      /// </summary>
      private void lvContextMenu_Popup(object sender, EventArgs e)
      {
        this.miContextSelectAll.Enabled = this.lvGallery.Items.Count > 0 && this.lvGallery.SelectedIndices.Count != this.lvGallery.Items.Count;
        if (this.STATE_allowEditPackage && this.lvGallery.SelectedIndices.Count > 0)
        {
          int deletedCount = 0;
          int count = this.lvGallery.SelectedIndices.Count;
          if (this.libStore.DeletedEntriesInternal?.Count > 0)
          {
            // Reading selected entries can create list items; the raised counter keeps thumbnails
            // from being decoded meanwhile.
            ++this.STATE_skipCacheImages;
            for (int index = 0; index < count; ++index)
            {
              IndexEntry indexEntry = this.libStore.DisplayedEntriesInternal[this.lvGallery.SelectedIndices[index]];
              bool isDeleted;
              if (this.libStore.DeletedEntriesInternal.TryGetValue(indexEntry, out isDeleted) & isDeleted)
                ++deletedCount;
            }
            --this.STATE_skipCacheImages;
            if (this.STATE_skipCacheImages < 0)
              this.STATE_skipCacheImages = 0;
          }
          this.miContextDelete.Enabled = count - deletedCount > 0;
          this.miContextUndelete.Enabled = deletedCount > 0;
        }
        else
        {
          this.miContextDelete.Enabled = false;
          this.miContextUndelete.Enabled = false;
        }
        int selectedCount = this.lvGallery.SelectedIndices.Count;
        this.miContextCopyName.Enabled = selectedCount > 0;
        this.miContextConvert.Enabled = selectedCount > 0;
        this.miContextRestore.Enabled = selectedCount > 0;
        this.miContextExtract.Enabled = selectedCount > 0;
      }

      /// <summary>
      /// Opens a game file chosen by the item's position in the common files submenu. The
      /// separators at 4, 9, 11 and 13 end in the default return, and 14 ("More") opens the dialog
      /// on the client folder. Paths come from the game folder, or from the user folder for the
      /// thumbnail cache at 12.
      /// </summary>
      private void miOpenCommonFile_Click(object sender, EventArgs e)
      {
        MenuItem menuItem = sender as MenuItem;
        string filename;
        switch (menuItem.Index)
        {
          case 0:
            filename = "ClientDeltaBuild0.package";
            break;
          case 1:
            filename = "ClientDeltaBuild6.package";
            break;
          case 2:
            filename = "ClientDeltaBuild7.package";
            break;
          case 3:
            filename = "ClientDeltaBuild8.package";
            break;
          case 5:
            filename = "ClientFullBuild0.package";
            break;
          case 6:
            filename = "ClientFullBuild6.package";
            break;
          case 7:
            filename = "ClientFullBuild7.package";
            break;
          case 8:
            filename = "ClientFullBuild8.package";
            break;
          case 10:
            filename = "UI.package";
            break;
          case 12:
            filename = "localthumbcache.package";
            break;
          case 14:
            filename = null;
            break;
          default:
            return;
        }
        string filePath;
        try
        {
          if (menuItem.Index != 12)
          {
            // Without a configured root, the standard install folder is used. A 64-bit process
            // asks for the 32-bit Program Files folder; a 32-bit process asks for Program Files,
            // which on 64-bit Windows is also the 32-bit folder.
            string gameRoot = GameInfoBasic.Default.ReadValue(GameInfoBasic.CommonPropertyName.rootDir, false);
            if (string.IsNullOrWhiteSpace(gameRoot))
              gameRoot = Path.Combine(Environment.GetFolderPath(Environment.Is64BitProcess ? Environment.SpecialFolder.ProgramFilesX86 : Environment.SpecialFolder.ProgramFiles), "Origin Games", "The Sims 4");
            string path = Path.Combine(gameRoot, "Data", "Client");
            filePath = filename == null ? path : Path.Combine(path, filename);
            // A missing folder or file shows a message. For a named file the path is dropped, so
            // the dialog opens with the name suggested.
            if (!Directory.Exists(path) || filename != null && !System.IO.File.Exists(filePath))
            {
              MessageBox.Show(this, Strings.Msg_GameFolderNotFound);
              if (filename != null)
                filePath = null;
            }
          }
          else
          {
            string gameLocale = GameInfoBasic.Default.ReadValue(GameInfoBasic.CommonPropertyName.localPath, false);
            // A missing locale shows a message, but the user folder is still looked up with the
            // null locale.
            if (gameLocale == null)
              MessageBox.Show(this, Strings.Msg_GameFolderNotFound);
            string userFolder = GameInfoBasic.Default.GetUserFolder(GameUserFolderName.Sims4UserDir, gameLocale);
            filePath = filename == null ? userFolder : Path.Combine(userFolder, filename);
            if (!Directory.Exists(userFolder) || !System.IO.File.Exists(filePath))
            {
              MessageBox.Show(this, Strings.Msg_GameConfigErrorFound);
              filePath = null;
            }
          }
        }
        catch
        {
          MessageBox.Show(this, Strings.Msg_GameConfigErrorFound);
          filePath = null;
        }
        // A folder path opens the dialog inside it, a file path opens directly, and no path opens
        // the dialog with the name suggested. Opening directly does not add the file to the recent
        // list, unlike ChooseFile.
        if (filePath != null)
        {
          if (filename == null)
            this.ChooseFile(filePath, null);
          else
            this.OpenFile(filePath);
        }
        else
          this.ChooseFile(filePath, filename);
      }

      /// <summary>
      /// Shows the open dialog and opens the chosen package. It starts in path or the last open
      /// folder; with no path and a package already open, it starts at that package and suggests
      /// filename or its name. Only a successful open updates the last folder and the recent files.
      /// </summary>
      private void ChooseFile(string path, string filename = null)
      {
        if (!string.IsNullOrWhiteSpace(path ?? this.libStore.LastOpenPath))
          this.openPackageFileDialog.InitialDirectory = path ?? this.libStore.LastOpenPath;
        if (path == null && this.libStore.PackageInternal != null)
        {
          if (!this.openPackageFileDialog.RestoreDirectory)
            this.openPackageFileDialog.RestoreDirectory = true;
          this.openPackageFileDialog.InitialDirectory = Path.GetDirectoryName(this.libStore.PackageInternal.FileName);
          this.openPackageFileDialog.FileName = filename ?? Path.GetFileName(this.libStore.PackageInternal.FileName);
        }
        else if (filename != null)
          this.openPackageFileDialog.FileName = filename;
        if (this.openPackageFileDialog.ShowDialog(this) != DialogResult.OK || !this.OpenFile(this.openPackageFileDialog.FileName))
          return;
        this.libStore.LastOpenPath = Path.GetDirectoryName(this.openPackageFileDialog.FileName);
        this.mruManager.AppendItems(new string[1]
        {
          this.openPackageFileDialog.FileName
        });
      }

      private void OpenFile()
      {
        this.ChooseFile(null);
      }

      /// <summary>
      /// Loads a package into the list and returns whether that worked. On failure the list and
      /// store are emptied and the status bar shows the error with its message as a tooltip. The
      /// previous selection is restored when the same entry is in the new list.
      /// </summary>
      private bool OpenFile(string filename)
      {
        if (Theme.CurrentTheme != null)
          this.statusStrip1.BackColor = Theme.CurrentTheme.StatusColor0;
        this.ResetView();
        this.lvGallery.BeginUpdate();
        bool failed = false;
        int errorKind = 0;
        string errorMessage = null;
        this.Cursor = Cursors.WaitCursor;
        // Lets the wait cursor appear before the package is read on the UI thread.
        Application.DoEvents();
        this.STATE_allowEditPackage = false;
        this.STATE_containsDELETED = false;
        // Size and count caches are keyed by entries of the previous package, so they are dropped.
        this.imageSizes = null;
        this.imageCounts = null;
        try
        {
          Package package = Package.Open(filename);
          // The list size is set to zero and the caches emptied before the new entries arrive, so
          // the list never asks for indices of the old array.
          this.lvGallery.VirtualListSize = 0;
          this.lvcontentCache = null;
          this.libStore.DisplayedEntriesInternal = new IndexEntry[0];
          this.contentImageCache = new Dictionary<int, Image>();
          this._restoredImageCache = new Dictionary<ulong, Image>();
          this.libStore.DeletedEntriesInternal = null;
          this.libStore.DisplayedEntriesInternal = this.LoadContent(package);
          // The store gets the package only after its entries were filtered successfully.
          this.libStore.PackageInternal = package;
          this.lvGallery.VirtualListSize = this.libStore.DisplayedEntriesInternal.Length;
          this.STATE_allowEditPackage = this.AllowEditPackage(filename);
        }
        catch (FileNotFoundException ex)
        {
          failed = true;
          errorKind = 1;
          errorMessage = ex.Message;
        }
        catch (UnauthorizedAccessException ex)
        {
          failed = true;
          errorKind = 2;
          errorMessage = ex.Message;
        }
        catch (Exception ex)
        {
          failed = true;
          errorKind = 3;
          errorMessage = ex.Message;
        }
        // Any failure leaves an empty list and no package, whatever was open before.
        if (failed)
        {
          this.lvGallery.VirtualListSize = 0;
          this.lvcontentCache = null;
          this.libStore.DisplayedEntriesInternal = new IndexEntry[0];
          this.contentImageCache = new Dictionary<int, Image>();
          this._restoredImageCache = new Dictionary<ulong, Image>();
          this.libStore.DeletedEntriesInternal = null;
          this.libStore.PackageInternal = null;
        }
        this.ResetCursor();
        this.lvGallery.EndUpdate();
        try
        {
          // Keeps the preview on the same resource across reloads when it is still listed;
          // otherwise the preview is cleared. Any error drops the selection.
          if (this.libStore.SelectedEntryInternal.HasValue)
          {
            int index = Array.IndexOf<IndexEntry>(this.libStore.DisplayedEntriesInternal, this.libStore.SelectedEntryInternal.Value);
            if (index != -1)
            {
              this.selectedIndex = index;
              this.LoadPreview(index);
              if (this.lvGallery.SelectedIndices.Count == 0)
                this.lvGallery.SelectedIndices.Add(index);
            }
            else
              this.ResetView();
          }
        }
        catch
        {
          this.selectedIndex = -1;
          this.libStore.SelectedEntryInternal = new IndexEntry?();
        }
        // The title shows the folder relative to the game root or to the parent of Documents. With
        // root C:\Games\G, the file C:\Games\G\Data\Client\UI.package gives folder "Data\Client".
        // A file under C:\Home\Documents\X gives "Documents\X".
        string fileName = Path.GetFileName(filename);
        string gameRoot = GameInfoBasic.Default.ReadValue(GameInfoBasic.CommonPropertyName.rootDir, false);
        string relativePath;
        if (gameRoot != null && filename.StartsWith(gameRoot))
          relativePath = filename.Substring(gameRoot.TrimEnd('\\', '/').Length).TrimStart('\\', '/');
        else if (Environment.GetFolderPath(Environment.SpecialFolder.Personal) is string path && filename.StartsWith(path))
          relativePath = filename.Substring(Path.GetDirectoryName(path).TrimEnd('\\', '/').Length).TrimStart('\\', '/');
        else
          relativePath = filename;
        string folder = relativePath.Substring(0, relativePath.Length - fileName.Length).TrimEnd('\\', '/');
        this.Text = string.Format(fileName.Length > 0 ? this.format_title2 : this.format_title, this.title, fileName, folder);
        // Example: one entry uses the singular part, 12 entries the plural one.
        this.statusFileCount.Text = string.Format(this.format_filecount.Split(new char[] { '|' }, 2)[this.lvGallery.VirtualListSize > 1 ? 1 : 0], this.lvGallery.VirtualListSize);
        if (failed)
        {
          // Not found gets its own message; access errors and other errors share State_Error.
          if (errorKind == 1)
            this.statusReady.Text = Strings.State_NotFound;
          else if (errorKind == 2)
            this.statusReady.Text = Strings.State_Error;
          else
            this.statusReady.Text = Strings.State_Error;
          this.statusReady.ToolTipText = errorMessage;
          this.statusStrip1.ShowItemToolTips = true;
          if (Theme.CurrentTheme != null)
            this.statusStrip1.BackColor = Theme.CurrentTheme.StatusColor2;
        }
        else
        {
          this.statusReady.Text = Strings.State_Ready;
          this.statusReady.ToolTipText = null;
          this.statusStrip1.ShowItemToolTips = false;
          if (Theme.CurrentTheme != null)
            this.statusStrip1.BackColor = Theme.CurrentTheme.StatusColor1;
        }
        return !failed;
      }

      /// <summary>
      /// Returns the package's image entries that pass the current filters, sorted. Types come from
      /// the selected type or from every type of the selected format. Entries with compression type
      /// 65504 and non-images are dropped, along with other instances when an identifier is set.
      /// The size and count filters follow.
      /// </summary>
      private IndexEntry[] LoadContent(Package pp)
      {
        ImageViewer.Enums.ImageType selectedImageType = this.filterManager.SelectedImageType;
        List<ImageViewer.Enums.ImageType> filterTypes = new List<ImageViewer.Enums.ImageType>();
        if (selectedImageType == ImageViewer.Enums.ImageType.None)
          filterTypes.AddRange(ImageUtility.GetAllImageTypes(this.filterManager.SelectedImageFormat));
        else
          filterTypes.Add(selectedImageType);
        IEnumerable<IndexEntry> imageEntries;
        if (this.filterManager.ImageId.HasValue)
        {
          ulong id = this.filterManager.ImageId.Value;
          imageEntries = pp.Entries.Where<IndexEntry>(k => (int) k.mnCompressionType != 65504 && ImageUtility.IsImage(k.mType) && filterTypes.IndexOf((ImageViewer.Enums.ImageType) k.mType) != -1 && k.FullInstance == id);
        }
        else
          imageEntries = pp.Entries.Where<IndexEntry>(k => (int) k.mnCompressionType != 65504 && ImageUtility.IsImage(k.mType) && filterTypes.IndexOf((ImageViewer.Enums.ImageType) k.mType) != -1);
        IndexEntry[] filtered = this.FilterImageSize(pp, imageEntries.ToArray<IndexEntry>());
        if (this.STATE_findCovers)
        {
          // OrderBy is a stable sort and each call starts a new ordering, so the last key leads:
          // entries end up ordered by type, then instance, then group.
          IOrderedEnumerable<IndexEntry> sortedEntries = filtered.OrderBy<IndexEntry, uint>(k => k.mGroup).OrderBy<IndexEntry, ulong>(k => k.FullInstance).OrderBy<IndexEntry, uint>(k => k.mType);
          return new CustomSorter().Sort(sortedEntries, false).ToArray<IndexEntry>();
        }
        return filtered.OrderBy<IndexEntry, uint>(k => k.mGroup).OrderBy<IndexEntry, ulong>(k => k.FullInstance).OrderBy<IndexEntry, uint>(k => k.mType).ToArray<IndexEntry>();
      }

      /// <summary>
      /// A missing file is taken off the recent list instead of being opened. If the check itself
      /// fails, the open is tried anyway, and a successful open appends the file again.
      /// </summary>
      private void MruManager_ItemClicked(object sender, MRUItemClickedEventArgs e)
      {
        if (string.IsNullOrWhiteSpace(e.Item))
          return;
        try
        {
          if (!System.IO.File.Exists(e.Item))
          {
            this.mruManager.RemoveItems(new string[1]
            {
              e.Item
            });
            return;
          }
        }
        catch
        {
        }
        if (!this.OpenFile(e.Item))
          return;
        this.mruManager.AppendItems(new string[1]
        {
          e.Item
        });
      }

      /// <summary>
      /// Applies the size and texture count filters, reading each entry's pixel size and texture
      /// count from its header once and caching them. Unreadable entries and entries with a count
      /// of 0 never pass. With no size chosen, only the count filter applies, and only when it is
      /// set.
      /// </summary>
      private IndexEntry[] FilterImageSize(Package pp, IndexEntry[] entries)
      {
        this.formatCounter = new Dictionary<ImageViewer.Enums.ImageFormat, int>();
        if (this.chImageSizeValues.SelectedIndex <= 0)
        {
          if (this.filterManager.TextureCount != null)
          {
            if (this.imageCounts == null)
              this.imageCounts = new Dictionary<IndexEntry, int>();
            List<IndexEntry> indexEntryList = new List<IndexEntry>();
            // SetFilterDetails makes maxCount at least minCount. Equal bounds need an exact count;
            // otherwise the range is inclusive, so with 2 and 6 a count of 4 passes and 1 does
            // not.
            int minCount = this.filterManager.TextureCount[0];
            int maxCount = this.filterManager.TextureCount[1];
            int length = entries.Length;
            for (int index = 0; index < length; ++index)
            {
              ImageViewer.Enums.ImageFormat imageFormat = ImageUtility.GetImageFormat(entries[index].mType);
              int textureCount;
              if (!this.imageCounts.TryGetValue(entries[index], out textureCount))
              {
                try
                {
                  using (Stream stream = pp.OpenResource(entries[index], false))
                  {
                    switch (imageFormat)
                    {
                      case ImageViewer.Enums.ImageFormat.DDS:
                        textureCount = DDSFile.LoadFrom(stream, true, 0).ImageCount;
                        break;
                      case ImageViewer.Enums.ImageFormat.RLE:
                        textureCount = RLETexture.LoadFrom(stream, true, 0).ImageCount;
                        break;
                      case ImageViewer.Enums.ImageFormat.PNG:
                      case ImageViewer.Enums.ImageFormat.JPGAlfa:
                        textureCount = 1;
                        break;
                      default:
                        textureCount = 0;
                        break;
                    }
                  }
                  this.imageCounts[entries[index]] = textureCount;
                }
                catch (Exception)
                {
                  // An unreadable header counts as 0 and is cached, so it is not read again.
                  this.imageCounts[entries[index]] = textureCount = 0;
                  continue;
                }
              }
              if (textureCount != 0)
              {
                bool passes = minCount == maxCount ? textureCount == minCount : textureCount >= minCount && textureCount <= maxCount;
                if (passes)
                {
                  indexEntryList.Add(entries[index]);
                  int formatCount;
                  this.formatCounter.TryGetValue(imageFormat, out formatCount);
                  this.formatCounter[imageFormat] = formatCount++;
                }
              }
            }
            return indexEntryList.ToArray();
          }
          return entries;
        }
        if (this.imageSizes == null)
          this.imageSizes = new Dictionary<IndexEntry, Size>();
        if (this.imageCounts == null)
          this.imageCounts = new Dictionary<IndexEntry, int>();
        List<IndexEntry> matchingEntries = new List<IndexEntry>();
        bool allIconSizes = false;
        Size minSize;
        Size maxSize;
        ImageViewer.Enums.ImageSize imageSize;
        ImageViewer.Enums.IconSize iconSize;
        // The item's generic type tells a general size from an icon size.
        FilterItem filterItem = this.chImageSizeValues.SelectedItem as FilterItem;
        if (filterItem is FilterItem<ImageViewer.Enums.ImageSize>)
        {
          imageSize = (ImageViewer.Enums.ImageSize) filterItem.Value;
          iconSize = ImageViewer.Enums.IconSize.All;
        }
        else
        {
          if (!(filterItem is FilterItem<ImageViewer.Enums.IconSize>))
            return entries;
          imageSize = ImageViewer.Enums.ImageSize.Icon;
          iconSize = (ImageViewer.Enums.IconSize) filterItem.Value;
        }
        // A custom size with neither bound positive means no size filter. The switch's default
        // then returns the entries unfiltered.
        if (imageSize == ImageViewer.Enums.ImageSize.Custom)
        {
          Size minimumSize = this.filterManager.CustomImageMinimumSize;
          Size maximumSize = this.filterManager.CustomImageMaximumSize;
          if (!(minimumSize.Width > 0 && minimumSize.Height > 0) && !(maximumSize.Width > 0 && maximumSize.Height > 0))
            imageSize = ImageViewer.Enums.ImageSize.All;
        }
        // Bit 1 makes the minimum exclusive and bit 2 the maximum. Large means at least 640 on
        // both sides; Medium means at least 256 and below 640; Small means below 256. So 640×640
        // is Large only, 256×512 is Medium, and 512×200 matches none of them.
        int exclusiveBounds = 0;
        switch (imageSize)
        {
          case ImageViewer.Enums.ImageSize.Custom:
            minSize = this.filterManager.CustomImageMinimumSize;
            maxSize = this.filterManager.CustomImageMaximumSize;
            break;
          case ImageViewer.Enums.ImageSize.Large:
            minSize = new Size(640, 640);
            maxSize = Size.Empty;
            exclusiveBounds = 2;
            break;
          case ImageViewer.Enums.ImageSize.Medium:
            minSize = new Size(256, 256);
            maxSize = new Size(640, 640);
            exclusiveBounds = 2;
            break;
          case ImageViewer.Enums.ImageSize.Small:
            minSize = Size.Empty;
            maxSize = new Size(256, 256);
            exclusiveBounds = 2;
            break;
          case ImageViewer.Enums.ImageSize.Icon:
            minSize = Size.Empty;
            maxSize = Size.Empty;
            // Icon sizes match exact squares. "All icons" accepts exactly 32, 64 or 128 square
            // through allIconSizes, not the 32 to 128 range.
            allIconSizes = false;
            switch (iconSize)
            {
              case ImageViewer.Enums.IconSize.Large:
                minSize = new Size(128, 128);
                maxSize = new Size(128, 128);
                break;
              case ImageViewer.Enums.IconSize.Medium:
                minSize = new Size(64, 64);
                maxSize = new Size(64, 64);
                break;
              case ImageViewer.Enums.IconSize.Small:
                minSize = new Size(32, 32);
                maxSize = new Size(32, 32);
                break;
              default:
                minSize = new Size(32, 32);
                maxSize = new Size(128, 128);
                allIconSizes = true;
                break;
            }
            break;
          default:
            return entries;
        }
        int entryCount = entries.Length;
        for (int index = 0; index < entryCount; ++index)
        {
          ImageViewer.Enums.ImageFormat imageFormat = ImageUtility.GetImageFormat(entries[index].mType);
          Size entrySize;
          int textureCount;
          if (!this.imageSizes.TryGetValue(entries[index], out entrySize) || !this.imageCounts.TryGetValue(entries[index], out textureCount))
          {
            try
            {
              using (Stream resourceStream = pp.OpenResource(entries[index], false))
              {
                Stream stream = resourceStream;
                switch (imageFormat)
                {
                  case ImageViewer.Enums.ImageFormat.DDS:
                    DDSFile ddsFile = DDSFile.LoadFrom(stream, true, 0);
                    textureCount = ddsFile.ImageCount;
                    entrySize = ddsFile.Size;
                    break;
                  case ImageViewer.Enums.ImageFormat.RLE:
                    RLETexture rleTexture = RLETexture.LoadFrom(stream, true, 0);
                    textureCount = rleTexture.ImageCount;
                    entrySize = rleTexture.Size;
                    break;
                  case ImageViewer.Enums.ImageFormat.PNG:
                    textureCount = 1;
                    entrySize = SeldaZa.Imaging.PngParser.ReadImageSize(stream);
                    break;
                  case ImageViewer.Enums.ImageFormat.JPGAlfa:
                    textureCount = 1;
                    bool readFailed;
                    try
                    {
                      entrySize = SeldaZa.Imaging.JpegParser.ReadImageSize(stream);
                      readFailed = false;
                    }
                    catch
                    {
                      readFailed = true;
                      entrySize = Size.Empty;
                    }
                    // If the header could not be parsed, the resource is read again through
                    // TrayImageUtility. The stream is rewound or reopened first, and the first 24
                    // bytes of the tray stream are skipped before parsing.
                    if (readFailed)
                    {
                      if (stream.CanSeek)
                      {
                        stream.Position = 0L;
                      }
                      else
                      {
                        stream.Close();
                        stream = pp.OpenResource(entries[index], false);
                      }
                      using (Stream trayStream = TrayImageUtility.OpenStream(stream))
                      {
                        byte[] buffer = new byte[24];
                        trayStream.Read(buffer, 0, 24);
                        entrySize = SeldaZa.Imaging.JpegParser.ReadImageSize(trayStream);
                      }
                    }
                    break;
                  default:
                    textureCount = 0;
                    entrySize = Size.Empty;
                    break;
                }
              }
              this.imageSizes[entries[index]] = entrySize;
              this.imageCounts[entries[index]] = textureCount;
            }
            catch (Exception)
            {
              this.imageSizes[entries[index]] = entrySize = Size.Empty;
              this.imageCounts[entries[index]] = textureCount = 0;
              continue;
            }
          }
          // Entries whose size or count is unknown are left out.
          if (!entrySize.IsEmpty && textureCount != 0)
          {
            bool passes = false;
            if (allIconSizes)
            {
              if (entrySize.Width == 32 && entrySize.Height == 32 || entrySize.Width == 64 && entrySize.Height == 64 || entrySize.Width == 128 && entrySize.Height == 128)
                passes = true;
            }
            else if (minSize == maxSize)
            {
              if (entrySize.Width == minSize.Width && entrySize.Height == minSize.Height)
                passes = true;
            }
            else
            {
              bool aboveMinimum = (exclusiveBounds & 1) == 1 ? entrySize.Width > minSize.Width && entrySize.Height > minSize.Height : entrySize.Width >= minSize.Width && entrySize.Height >= minSize.Height;
              bool belowMaximum = maxSize.IsEmpty || ((exclusiveBounds & 2) == 2 ? entrySize.Width < maxSize.Width && entrySize.Height < maxSize.Height : entrySize.Width <= maxSize.Width && entrySize.Height <= maxSize.Height);
              passes = aboveMinimum & belowMaximum;
            }
            // The texture count filter also applies on top of the size filter.
            if (passes && this.filterManager.TextureCount != null)
            {
              int minCount = this.filterManager.TextureCount[0];
              int maxCount = this.filterManager.TextureCount[1];
              passes = minCount == maxCount ? textureCount == minCount : textureCount >= minCount && textureCount <= maxCount;
            }
            if (passes)
            {
              matchingEntries.Add(entries[index]);
              int formatCount;
              this.formatCounter.TryGetValue(imageFormat, out formatCount);
              this.formatCounter[imageFormat] = formatCount++;
            }
          }
        }
        return matchingEntries.ToArray();
      }

      /// <summary>
      /// Rebuilds the list from the open package with the current filters, using the same reset
      /// order as OpenFile. It does nothing without a package that has entries. Errors leave an
      /// empty list, and the previous selection is restored when its entry is still listed.
      /// </summary>
      private void ApplyFilters()
      {
        if ((this.libStore.PackageInternal?.Entries?.Length ?? 0) <= 0)
          return;
        this.ResetView();
        this.lvGallery.BeginUpdate();
        this.Cursor = Cursors.WaitCursor;
        try
        {
          this.lvGallery.VirtualListSize = 0;
          this.lvcontentCache = null;
          this.libStore.DisplayedEntriesInternal = new IndexEntry[0];
          this.contentImageCache = new Dictionary<int, Image>();
          this._restoredImageCache = new Dictionary<ulong, Image>();
          this.libStore.DisplayedEntriesInternal = this.LoadContent(this.libStore.PackageInternal);
          this.lvGallery.VirtualListSize = this.libStore.DisplayedEntriesInternal.Length;
        }
        catch
        {
        }
        this.ResetCursor();
        this.lvGallery.EndUpdate();
        try
        {
          if (this.libStore.SelectedEntryInternal.HasValue)
          {
            int index = Array.IndexOf<IndexEntry>(this.libStore.DisplayedEntriesInternal, this.libStore.SelectedEntryInternal.Value);
            if (index != -1)
            {
              this.selectedIndex = index;
              this.LoadPreview(index);
              if (this.lvGallery.SelectedIndices.Count == 0)
                this.lvGallery.SelectedIndices.Add(index);
            }
            else
              this.ResetView();
          }
        }
        catch
        {
          this.selectedIndex = -1;
          this.libStore.SelectedEntryInternal = new IndexEntry?();
        }
        this.statusFileCount.Text = string.Format(this.format_filecount.Split(new char[] { '|' }, 2)[this.lvGallery.VirtualListSize > 1 ? 1 : 0], this.lvGallery.VirtualListSize);
      }

      /// <summary>
      /// The custom size swaps the size combo for the width and height fields. The remove button
      /// sets index 0, and this handler then brings the combo back.
      /// </summary>
      private void chImageSizeValues_SelectedIndexChanged(object sender, EventArgs e)
      {
        if (!this.isReady)
          return;
        bool isCustom = (int) (this.chImageSizeValues.SelectedItem as FilterItem).Value == (int) ImageViewer.Enums.ImageSize.Custom;
        this.chImageSizeValues.Visible = !isCustom;
        this.layoutImageCustomSize.Visible = isCustom;
      }

      private void btnRemoveImageCustomSize_Click(object sender, EventArgs e)
      {
        this.chImageSizeValues.SelectedIndex = 0;
      }

      /// <summary>
      /// Red hover text only in the dark theme; MouseLeave restores the theme's text colour.
      /// </summary>
      private void btnRemoveFilter_MouseEnter(object sender, EventArgs e)
      {
        if (Theme.CurrentTheme == null)
          return;
        (sender as Button).ForeColor = Color.Red;
      }

      private void btnRemoveFilter_MouseLeave(object sender, EventArgs e)
      {
        if (Theme.CurrentTheme == null)
          return;
        (sender as Button).ForeColor = Theme.CurrentTheme.ForeColor;
      }

      /// <summary>
      /// A left click with nothing selected selects the whole number, so typing replaces it. Both
      /// size fields use this handler.
      /// </summary>
      private void textBox1_MouseClick(object sender, MouseEventArgs e)
      {
        if (e.Button != MouseButtons.Left || (sender as TextBox).SelectionLength != 0)
          return;
        (sender as TextBox).SelectAll();
      }

      /// <summary>
      /// Narrows the type list to the default items and the types of the chosen format, keeping the
      /// current type when it is still offered and otherwise the first. isReady is false during the
      /// refill. The texture count row appears only for formats that can hold several textures.
      /// </summary>
      private void chImageFormatValues_SelectedIndexChanged(object sender, EventArgs e)
      {
        if (!this.isReady)
          return;
        FilterItem formatItem = (this.chImageFormatValues.SelectedItem ?? this.chImageFormatValues.Items[0]) as FilterItem;
        List<FilterItem> allowed = new List<FilterItem>();
        ImageViewer.Enums.ImageType[] allImageTypes = ImageUtility.GetAllImageTypes((ImageViewer.Enums.ImageFormat) formatItem.Value);
        foreach (FilterItem typeItem in this.filterManager.ImageTypes)
        {
          if (typeItem.IsDefault || Array.IndexOf<ImageViewer.Enums.ImageType>(allImageTypes, (ImageViewer.Enums.ImageType) typeItem.Value) != -1)
            allowed.Add(typeItem);
        }
        this.isReady = false;
        this.chImageTypeValues.Items.Clear();
        this.chImageTypeValues.Items.AddRange(allowed.Where<FilterItem>(k => k.IsAvailable).ToArray<FilterItem>());
        FilterItem selectedTypeItem = this.filterManager.ImageTypes.FirstOrDefault<FilterItem>(k => (ImageViewer.Enums.ImageType) k.Value == this.filterManager.SelectedImageType);
        if (selectedTypeItem == null || this.chImageTypeValues.Items.IndexOf(selectedTypeItem) == -1)
          this.chImageTypeValues.SelectedIndex = 0;
        else
          this.chImageTypeValues.SelectedItem = selectedTypeItem;
        FilterItem selectedFormatItem = this.chImageFormatValues.SelectedItem as FilterItem;
        this.imageCountLayout.Visible = selectedFormatItem.Name == "Unknown" || selectedFormatItem.Name == "DDS" || selectedFormatItem.Name == "RLE";
        this.isReady = true;
      }

      /// <summary>
      /// Shows the count row for the same type names that SetFilterDetails accepts for the texture
      /// count filter.
      /// </summary>
      private void chImageTypeValues_SelectedIndexChanged(object sender, EventArgs e)
      {
        FilterItem selectedItem = this.chImageTypeValues.SelectedItem as FilterItem;
        this.imageCountLayout.Visible = selectedItem.Name == "None" || selectedItem.Name == "DDS" || (selectedItem.Name == "DDS_SKINTONE" || selectedItem.Name == "RLE2") || selectedItem.Name == "RLES";
      }

      /// <summary>
      /// Computes the first column of the type combo: the widest first ten characters among the
      /// available types after index 0, less 60% of the font height, never below zero. A widest
      /// width of 70 with a 15-pixel font gives 61. Each such text must have at least ten
      /// characters.
      /// </summary>
      private void CalcColumnWidth()
      {
        int count = this.filterManager.ImageTypes.Count;
        for (int index = 1; index < count; ++index)
        {
          if (this.filterManager.ImageTypes[index].IsAvailable)
          {
            Size size = TextRenderer.MeasureText(this.filterManager.ImageTypes[index].Text.Substring(0, 10), this.chImageTypeValues.Font, System.Drawing.Size.Empty, TextFormatFlags.NoPadding);
            if (size.Width > this.columnWidth)
              this.columnWidth = size.Width;
          }
        }
        this.columnWidth -= this.chImageTypeValues.Font.Height * 60 / 100;
        if (this.columnWidth >= 0)
          return;
        this.columnWidth = 0;
      }

      /// <summary>
      /// Owner-draws a type item. The default item is drawn whole. Others draw their first ten
      /// characters in the fixed column and the rest after it, with an ellipsis when it does not
      /// fit. The edit field is inset by 1 and the list by 2.
      /// </summary>
      private void chImageTypeValues_DrawItem(object sender, DrawItemEventArgs e)
      {
        if (e.Index == -1)
          return;
        if (this.columnWidth == -1)
          this.CalcColumnWidth();
        using (SolidBrush solidBrush = new SolidBrush(e.BackColor))
          e.Graphics.FillRectangle(solidBrush, e.Bounds);
        FilterItem filterItem = this.chImageTypeValues.Items[e.Index] as FilterItem;
        TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
        Rectangle bounds = e.Bounds;
        if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.None)
          bounds.Inflate(-2, 0);
        else
          bounds.Inflate(-1, 0);
        if (filterItem.IsDefault)
        {
          TextRenderer.DrawText(e.Graphics, filterItem.Text, e.Font, bounds, e.ForeColor, e.BackColor, flags);
        }
        else
        {
          Rectangle rectangle = bounds;
          rectangle.Width = this.columnWidth;
          TextRenderer.DrawText(e.Graphics, filterItem.Text.Substring(0, 10), e.Font, rectangle, e.ForeColor, e.BackColor, flags);
          flags |= TextFormatFlags.WordEllipsis;
          bounds.X += this.columnWidth;
          bounds.Width -= this.columnWidth;
          TextRenderer.DrawText(e.Graphics, filterItem.Text.Substring(10), e.Font, bounds, e.ForeColor, e.BackColor, flags);
        }
      }

      private void btnApply_Click(object sender, EventArgs e)
      {
        // A manual Apply leaves find-covers mode, so a custom size becomes exact again.
        this.STATE_findCovers = false;
        this.SetFilterDetails();
        this.lvGallery.Focus();
      }

      /// <summary>
      /// Returns every filter control to its default and applies the result. Setting the size index
      /// hides the custom fields through its handler, and setting the format index rebuilds the
      /// type list.
      /// </summary>
      private void btnRemoveFilters_Click(object sender, EventArgs e)
      {
        this.STATE_findCovers = false;
        this.searchTextBox1.Text = null;
        this.textBox1.Text = null;
        this.textBox2.Text = null;
        this.chImageSizeValues.SelectedIndex = 0;
        this.chImageFormatValues.SelectedIndex = 0;
        this.chImageTypeValues.SelectedIndex = 0;
        this.txImageCountMin.Value = new Decimal();
        this.txImageCountMax.Value = new Decimal();
        this.SetFilterDetails();
        this.btnRemoveFilters.Enabled = false;
        this.lvGallery.Focus();
      }

      /// <summary>
      /// Copies the filter controls into filterManager and reloads the list while keeping the
      /// user's selection. Selected and focused entries are remembered as entries, not indices, and
      /// selected again at their new positions after ApplyFilters.
      /// </summary>
      private void SetFilterDetails()
      {
        FilterItem selectedItem = this.chImageSizeValues.SelectedItem as FilterItem;
        if (selectedItem is FilterItem<ImageViewer.Enums.ImageSize>)
          this.filterManager.SelectedImageSize = (ImageViewer.Enums.ImageSize) selectedItem.Value;
        else if (selectedItem is FilterItem<ImageViewer.Enums.IconSize>)
          this.filterManager.SelectedIconSize = (ImageViewer.Enums.IconSize) selectedItem.Value;
        selectedItem = this.chImageFormatValues.SelectedItem as FilterItem;
        this.filterManager.SelectedImageFormat = (ImageViewer.Enums.ImageFormat) selectedItem.Value;
        selectedItem = this.chImageTypeValues.SelectedItem as FilterItem;
        this.filterManager.SelectedImageType = (ImageViewer.Enums.ImageType) selectedItem.Value;
        // The texture count filter applies only when the minimum is not zero and the format and
        // type can hold several textures. The maximum is raised to the minimum, so min 3 and max 0
        // give [3, 3], an exact count of 3.
        if (this.txImageCountMin.Value != new Decimal()
          && (this.filterManager.SelectedImageFormat == default(ImageViewer.Enums.ImageFormat)
            || this.filterManager.SelectedImageFormat == ImageViewer.Enums.ImageFormat.DDS
            || this.filterManager.SelectedImageFormat == ImageViewer.Enums.ImageFormat.RLE)
          && (this.filterManager.SelectedImageType == ImageViewer.Enums.ImageType.None
            || this.filterManager.SelectedImageType == ImageViewer.Enums.ImageType.DDS
            || this.filterManager.SelectedImageType == ImageViewer.Enums.ImageType.DDS_SKINTONE
            || this.filterManager.SelectedImageType == ImageViewer.Enums.ImageType.RLE2
            || this.filterManager.SelectedImageType == ImageViewer.Enums.ImageType.RLES))
        {
          this.filterManager.TextureCount = new int[2]
          {
            (int) this.txImageCountMin.Value,
            (int) Math.Max(this.txImageCountMin.Value, this.txImageCountMax.Value)
          };
        }
        else
          this.filterManager.TextureCount = null;
        if (this.filterManager.SelectedImageSize == ImageViewer.Enums.ImageSize.Custom)
        {
          int width;
          // Text that does not parse becomes 0 and is written back, so "abc" shows as 0.
          int.TryParse(this.textBox1.Text, out width);
          int height;
          int.TryParse(this.textBox2.Text, out height);
          this.textBox1.Text = width.ToString();
          this.textBox2.Text = height.ToString();
          // Find-covers accepts heights one pixel either side of the given one. For 270×380 the
          // range runs from 270×379 to 270×381, so 270×381 passes and 271×380 does not.
          if (this.STATE_findCovers)
          {
            this.filterManager.CustomImageMinimumSize = new Size(width, height - 1);
            this.filterManager.CustomImageMaximumSize = new Size(width, height + 1);
          }
          else
          {
            this.filterManager.CustomImageMinimumSize = new Size(width, height);
            this.filterManager.CustomImageMaximumSize = this.filterManager.CustomImageMinimumSize;
          }
        }
        else
        {
          this.filterManager.CustomImageMinimumSize = Size.Empty;
          this.filterManager.CustomImageMaximumSize = Size.Empty;
        }
        this.filterManager.ImageId = new ulong?();
        if (!string.IsNullOrWhiteSpace(this.searchTextBox1.Text))
        {
          // A "0x" prefix is read as hexadecimal and written back with at least eight upper-case
          // digits, so "0xff" becomes "0x000000FF". Digits only are read as decimal. Anything else
          // sets no identifier.
          if (this.searchTextBox1.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
          {
            ulong imageId;
            if (ulong.TryParse(this.searchTextBox1.Text.Substring(2), NumberStyles.HexNumber, null, out imageId))
            {
              this.filterManager.ImageId = new ulong?(imageId);
              if (this.searchTextBox1.Text != "0x" + imageId.ToString("X8"))
                this.searchTextBox1.Text = "0x" + imageId.ToString("X8");
            }
          }
          else
          {
            bool hasNonDigit = false;
            for (int index = 0; index < this.searchTextBox1.Text.Length; ++index)
            {
              if (!char.IsDigit(this.searchTextBox1.Text[index]))
              {
                hasNonDigit = true;
                break;
              }
            }
            ulong imageId;
            if (!hasNonDigit && ulong.TryParse(this.searchTextBox1.Text, out imageId))
              this.filterManager.ImageId = new ulong?(imageId);
          }
        }
        // Selecting and focusing items below creates list items. Thumbnails are not decoded while
        // the counter is raised.
        ++this.STATE_skipCacheImages;
        int count = this.lvGallery.SelectedIndices.Count;
        List<IndexEntry> selectedEntries = new List<IndexEntry>();
        IndexEntry? focusedEntry = new IndexEntry?();
        if (count > 0)
        {
          for (int index = 0; index < count; ++index)
          {
            int selectedIndex = this.lvGallery.SelectedIndices[index];
            selectedEntries.Add(this.libStore.DisplayedEntriesInternal[selectedIndex]);
          }
        }
        if (this.lvGallery.FocusedItem != null)
          focusedEntry = new IndexEntry?(this.libStore.DisplayedEntriesInternal[this.lvGallery.FocusedItem.Index]);
        this.ApplyFilters();
        // The remove-filters button is enabled exactly when some filter differs from its default.
        this.btnRemoveFilters.Enabled = !this.filterManager.IsDefault;
        int selectedEntryCount = selectedEntries.Count;
        if (selectedEntryCount > 0)
        {
          this.lvGallery.BeginUpdate();
          for (int index = 0; index < selectedEntryCount; ++index)
          {
            int newIndex = Array.IndexOf<IndexEntry>(this.libStore.DisplayedEntriesInternal, selectedEntries[index]);
            if (newIndex != -1)
              this.lvGallery.SelectedIndices.Add(newIndex);
          }
          // The preview goes to the first reselected item, or to the refocused one when focus had
          // to be restored.
          int previewIndex = -1;
          if (this.lvGallery.SelectedIndices.Count > 0)
            previewIndex = this.lvGallery.SelectedIndices[0];
          if (this.lvGallery.FocusedItem == null && focusedEntry.HasValue)
          {
            int index = Array.IndexOf<IndexEntry>(this.libStore.DisplayedEntriesInternal, focusedEntry.Value);
            if (index != -1)
            {
              this.lvGallery.FocusedItem = this.lvGallery.Items[index];
              previewIndex = index;
            }
          }
          this.lvGallery.EndUpdate();
          if (this.lvGallery.SelectedIndices.Count > 0 && this.selectedIndex != -1)
            this.LoadPreview(previewIndex);
        }
        else if (this.lvGallery.FocusedItem == null && focusedEntry.HasValue)
        {
          int index = Array.IndexOf<IndexEntry>(this.libStore.DisplayedEntriesInternal, focusedEntry.Value);
          if (index != -1)
            this.lvGallery.FocusedItem = this.lvGallery.Items[index];
        }
        --this.STATE_skipCacheImages;
        if (this.STATE_skipCacheImages >= 0)
          return;
        this.STATE_skipCacheImages = 0;
      }

      private void miExitApp_Click(object sender, EventArgs e)
      {
        // Closing the main window ends Application.Run; unlike Application.Exit under Mono, it
        // raises FormClosed, which saves the settings.
        this.Close();
      }

      /// <summary>
      /// Ctrl+A on the gallery selects everything.
      /// </summary>
      private void listView_KeyUp(object sender, KeyEventArgs e)
      {
        if (e.KeyCode != Keys.A || !e.Control)
          return;
        this.SelectAll();
      }

      /// <summary>
      /// Selects every displayed entry. The selection handler is detached meanwhile, so selecting
      /// thousands of items schedules no preview, and CreateItem skips decoding while the flag is
      /// set. It needs a multi-select list with entries.
      /// </summary>
      private void SelectAll()
      {
        if (!this.lvGallery.MultiSelect)
          return;
        IndexEntry[] entries = this.libStore.DisplayedEntriesInternal;
        bool hasEntries = entries != null && entries.Length != 0;
        if (!hasEntries)
          return;
        this.STATE_selectAllItemsEvent = true;
        this.lvGallery.SelectedIndexChanged -= new EventHandler(this.listView_SelectedIndexChanged);
        this.libCommands.SelectAllAction();
        this.STATE_selectAllItemsEvent = false;
        this.lvGallery.SelectedIndexChanged += new EventHandler(this.listView_SelectedIndexChanged);
      }

      /// <summary>
      /// Marks the selected entries deleted and records whether any marks remain, which enables
      /// Save.
      /// </summary>
      private void DeleteItems()
      {
        this.libCommands.ItemsDeleteAction();
        this.STATE_containsDELETED = this.libStore.DeletedEntriesInternal.Count > 0;
      }

      private void UnDeleteItems()
      {
        this.libCommands.ItemsUnDeleteAction();
        this.STATE_containsDELETED = this.libStore.DeletedEntriesInternal.Count > 0;
      }

      /// <summary>
      /// The dialog starts at the open package's folder and name; nothing happens without a
      /// package.
      /// </summary>
      private void miSaveAs_Click(object sender, EventArgs e)
      {
        if (this.libStore.PackageInternal == null)
          return;
        this.savePackageFileDialog.InitialDirectory = Path.GetDirectoryName(this.libStore.PackageInternal.FileName);
        this.savePackageFileDialog.FileName = Path.GetFileName(this.libStore.PackageInternal.FileName);
        if (this.savePackageFileDialog.ShowDialog(this) != DialogResult.OK)
          return;
        this.SaveFile(this.savePackageFileDialog.FileName);
      }

      private void miSave_Click(object sender, EventArgs e)
      {
        if (this.libStore.PackageInternal == null)
          return;
        this.SaveFile(this.libStore.PackageInternal.FileName);
      }

      /// <summary>
      /// Save items are enabled only for an editable package that holds marked entries. Close is
      /// enabled whenever a package is open.
      /// </summary>
      private void miFile_Popup(object sender, EventArgs e)
      {
        if (this.libStore.PackageInternal != null && this.AllowEditPackage(this.libStore.PackageInternal.FileName) && this.libStore.DeletedEntriesInternal?.Count > 0)
        {
          this.miSave.Enabled = this.STATE_containsDELETED;
          this.miSaveAs.Enabled = this.STATE_containsDELETED;
        }
        else
        {
          this.miSave.Enabled = false;
          this.miSaveAs.Enabled = false;
        }
        this.miCloseFile.Enabled = this.libStore.PackageInternal != null;
      }

      /// <summary>
      /// Only a file named localthumbcache.package, in any case, may be edited; any error means no.
      /// </summary>
      private bool AllowEditPackage(string filename)
      {
        try
        {
          if (!string.IsNullOrWhiteSpace(filename) && Path.GetFileName(filename).Equals("localthumbcache.package", StringComparison.InvariantCultureIgnoreCase))
            return true;
        }
        catch
        {
        }
        return false;
      }

      /// <summary>
      /// Writes every entry that is not marked deleted into filename plus ".$NEW", then swaps that
      /// file in. The open package is released when it is the target. An existing target goes to
      /// the recycle bin, and on success the saved file is opened again, which clears the marks.
      /// </summary>
      private void SaveFile(string filename)
      {
        int length = this.libStore.PackageInternal.Entries.Length;
        using (FileStream fileStream = System.IO.File.Create(filename + ".$NEW"))
        {
          using (PackageWriter packageWriter = new PackageWriter(fileStream, length, CompressionLib.None))
          {
            packageWriter.BeginWrite();
            for (int index = 0; index < length; ++index)
            {
              bool isDeleted;
              if (this.libStore.DeletedEntriesInternal == null || !this.libStore.DeletedEntriesInternal.TryGetValue(this.libStore.PackageInternal.Entries[index], out isDeleted) || !isDeleted)
              {
                IndexEntry entry = this.libStore.PackageInternal.Entries[index];
                using (Stream data = this.libStore.PackageInternal.OpenResource(entry, true))
                  packageWriter.WriteEntryRaw(entry, data);
              }
            }
            packageWriter.EndWrite();
            fileStream.Flush();
            // Cuts the file at the written end in case the writer's stream reached past it.
            fileStream.SetLength(fileStream.Position);
          }
        }
        int retries = 0;
        string fileName = this.libStore.PackageInternal.FileName;
        bool saveFailed;
        // Each failed move asks Retry or Cancel. After a sixth failed attempt (retries reaches 5)
        // the loop ends without asking again.
        do
        {
          saveFailed = false;
          try
          {
            // The package keeps its file open, so it is released before that file can be replaced.
            if (filename.Equals(fileName, StringComparison.InvariantCultureIgnoreCase))
            {
              this.libStore.PackageInternal.Dispose();
              this.libStore.PackageInternal = null;
            }
            Application.DoEvents();
            if (System.IO.File.Exists(filename))
              FileOperations.MoveToRecycleBin(new string[1]
              {
                filename
              });
          }
          catch
          {
          }
          try
          {
            Application.DoEvents();
            System.IO.File.Move(filename + ".$NEW", filename);
          }
          catch
          {
            saveFailed = true;
          }
          if (!saveFailed || retries >= 5)
            break;
          ++retries;
        }
        while (MessageBox.Show(this, Strings.Msg_FileNotSaved, Strings.Msg_FileNotSaved_Title, MessageBoxButtons.RetryCancel, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2) == DialogResult.Retry);
        // A leftover temporary file is removed only after a successful save; after a failed save
        // it is kept, since it may hold the only copy of the package.
        try
        {
          Application.DoEvents();
          if (!saveFailed && System.IO.File.Exists(filename + ".$NEW"))
            System.IO.File.Delete(filename + ".$NEW");
        }
        catch
        {
        }
        if (saveFailed)
        {
          // The released package can no longer be read, so the list is emptied.
          if (this.libStore.PackageInternal == null)
            this.miCloseFile_Click(this, EventArgs.Empty);
          return;
        }
        // Reloads from disk so the list shows the written package.
        this.OpenFile(filename);
      }

      /// <summary>
      /// Same enabling rules as the context menu: Select All, then Delete for unmarked and Undelete
      /// for marked selected entries in an editable package.
      /// </summary>
      private void miEdit_Popup(object sender, EventArgs e)
      {
        this.miEditSelectAll.Enabled = this.lvGallery.Items.Count > 0 && this.lvGallery.SelectedIndices.Count != this.lvGallery.Items.Count;
        if (this.STATE_allowEditPackage && this.lvGallery.SelectedIndices.Count > 0)
        {
          int deletedCount = 0;
          int count = this.lvGallery.SelectedIndices.Count;
          if (this.libStore.DeletedEntriesInternal?.Count > 0)
          {
            ++this.STATE_skipCacheImages;
            for (int index = 0; index < count; ++index)
            {
              IndexEntry indexEntry = this.libStore.DisplayedEntriesInternal[this.lvGallery.SelectedIndices[index]];
              bool isDeleted;
              if (this.libStore.DeletedEntriesInternal.TryGetValue(indexEntry, out isDeleted) & isDeleted)
                ++deletedCount;
            }
            --this.STATE_skipCacheImages;
            if (this.STATE_skipCacheImages < 0)
              this.STATE_skipCacheImages = 0;
          }
          this.miDelete.Enabled = count - deletedCount > 0;
          this.miUnDelete.Enabled = deletedCount > 0;
        }
        else
        {
          this.miDelete.Enabled = false;
          this.miUnDelete.Enabled = false;
        }
      }

      /// <summary>
      /// Every action needs at least one selected item.
      /// </summary>
      private void miAction_Popup(object sender, EventArgs e)
      {
        int count = this.lvGallery.SelectedIndices.Count;
        this.miCopyName.Enabled = count > 0;
        this.miConvertToPng.Enabled = count > 0;
        this.miConvertRestoreToPng.Enabled = count > 0;
        this.miExtract.Enabled = count > 0;
      }

      private void miThemeDefault_Click(object sender, EventArgs e)
      {
        this.ResetTheme();
      }

      private void miThemeDark_Click(object sender, EventArgs e)
      {
        this.ApplyTheme();
      }

      /// <summary>
      /// A right click opens the context menu at the pointer; its Popup handler sets the enabled
      /// items.
      /// </summary>
      private void listView_MouseClick(object sender, MouseEventArgs e)
      {
        if (e.Button != MouseButtons.Right)
          return;
        this.lvContextMenu.Show(this.lvGallery, e.Location);
      }

      /// <summary>
      /// The extractor tools need a detected game installation.
      /// </summary>
      private void miPacksExtractor_Click(object sender, EventArgs e)
      {
        if (GameInfoBasic.Default.IsValidInstallation())
        {
          new PacksExtractorForm().ShowDialog(this);
        }
        else
        {
          MessageBox.Show(this, Strings.Msg_GameFolderNotFound);
        }
      }

      private void miBuffsExtractor_Click(object sender, EventArgs e)
      {
        if (GameInfoBasic.Default.IsValidInstallation())
        {
          new BuffsExtractorDialog().ShowDialog(this);
        }
        else
        {
          MessageBox.Show(this, Strings.Msg_GameFolderNotFound);
        }
      }

      /// <summary>
      /// Finds covers by filtering DDS images with a custom size of 270 wide and 379 to 381 tall,
      /// sorted with CustomSorter. Index 1 of the size combo must be the custom size item. The
      /// fields are filled before SetFilterDetails because it parses them.
      /// </summary>
      private void miFindCovers_Click(object sender, EventArgs e)
      {
        this.STATE_findCovers = true;
        this.searchTextBox1.Text = "";
        this.chImageSizeValues.SelectedIndex = 1;
        this.textBox1.Text = "270";
        this.textBox2.Text = "380";
        this.chImageTypeValues.SelectedItem = this.chImageTypeValues.Items.OfType<FilterItem<ImageViewer.Enums.ImageType>>().FirstOrDefault<FilterItem<ImageViewer.Enums.ImageType>>(k => k.Value == ImageViewer.Enums.ImageType.DDS);
        this.SetFilterDetails();
      }

      private void miAbout_Click(object sender, EventArgs e)
      {
        new AboutBox().ShowDialog(this);
      }

      /// <summary>
      /// When the filters and the Apply buttons no longer fit on one row, Apply moves under the
      /// filters to column 0, row 1, and moves back once there is room. With a 140-wide search box,
      /// 6 of margins and 101 of buttons, a width below 247 counts as narrow.
      /// </summary>
      private void filterContainer_SizeChanged(object sender, EventArgs e)
      {
        bool narrow = this.filterContainer.Width < this.searchTextBox1.Width + this.searchTextBox1.Margin.Horizontal + this.filterApplyLayout.Width;
        // Mono sizes the filters' column to their one-row width although they wrap, which pushes
        // Apply out of sight; the filters keep to the room that Windows leaves them.
        this.filterContainerLayout.MaximumSize = new Size(Math.Max(1, this.filterContainer.Width - (narrow ? 0 : this.filterApplyLayout.Width)), 0);
        if (narrow)
        {
          // Nothing to do when Apply is already in the right cell, which also avoids layout loops.
          if (this.filterContainer.GetColumn(this.filterApplyLayout) == 0)
            return;
          this.filterContainer.SuspendLayout();
          this.filterContainer.SetCellPosition(this.filterApplyLayout, new TableLayoutPanelCellPosition(0, 1));
          this.filterContainer.ResumeLayout();
          this.filterContainer.PerformLayout();
        }
        else
        {
          if (this.filterContainer.GetColumn(this.filterApplyLayout) == 1)
            return;
          this.filterContainer.SuspendLayout();
          this.filterContainer.SetCellPosition(this.filterApplyLayout, new TableLayoutPanelCellPosition(1, 0));
          this.filterContainer.ResumeLayout();
          this.filterContainer.PerformLayout();
        }
      }

      /// <summary>
      /// Auto-detection clears the saved paths and has the game info detect them again; otherwise
      /// the chosen folder and locale are saved and take effect at once. They reach the settings
      /// file when SaveSettings runs.
      /// </summary>
      private void miConfigPaths_Click(object sender, EventArgs e)
      {
        ConfigPathsDialog configPathsDialog = new ConfigPathsDialog();
        if (!configPathsDialog.ShowDialog(this))
          return;
        if (configPathsDialog.AutoDetected)
        {
          ImageViewer.Properties.Settings.Default.GamePath = null;
          ImageViewer.Properties.Settings.Default.GameLang = null;
          GameInfoBasic.Default.Update(new GameInfoBasic.CommonPropertyName[2]
          {
            GameInfoBasic.CommonPropertyName.rootDir,
            GameInfoBasic.CommonPropertyName.localPath
          });
        }
        else
        {
          ImageViewer.Properties.Settings.Default.GamePath = configPathsDialog.SelectedPath;
          ImageViewer.Properties.Settings.Default.GameLang = configPathsDialog.SelectedLocale;
          GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.rootDir, configPathsDialog.SelectedPath);
          GameInfoBasic.Default.SetValueOverride(GameInfoBasic.CommonPropertyName.localPath, configPathsDialog.SelectedLocale);
        }
      }

      private void splitContainerEx1_Panel2_SizeChanged(object sender, EventArgs e)
      {
      }

      /// <summary>
      /// The language comes from the item's position in the language submenu: 0 is automatic, 2
      /// French, and any other English. The user may restart now; otherwise only the check marks
      /// are updated.
      /// </summary>
      private void miLangX_Click(object sender, EventArgs e)
      {
        try
        {
          MenuItem menuItem = sender as MenuItem;
          if (menuItem.Index == 0)
            ImageViewer.Properties.Settings.Default.AppLang = null;
          else if (menuItem.Index == 2)
            ImageViewer.Properties.Settings.Default.AppLang = "fr";
          else
            ImageViewer.Properties.Settings.Default.AppLang = "en";
          // Saved now, as on close: Mono's Application.Restart starts the new process first and
          // raises no FormClosed.
          this.SaveSettings();
        }
        catch
        {
          return;
        }
        if (MessageBox.Show(this, Strings.LangChanged, (string) null, MessageBoxButtons.YesNo) == DialogResult.Yes)
          Application.Restart();
        else
          this.UpdateLanguagesMenu();
      }

      /// <summary>
      /// Checks Auto when no language is saved. The French item is checked when the saved or
      /// detected language is "fr", and English otherwise, so an automatic German UI checks
      /// English.
      /// </summary>
      private void UpdateLanguagesMenu()
      {
        string lang;
        try
        {
          lang = ImageViewer.Properties.Settings.Default.AppLang;
        }
        catch
        {
          lang = null;
        }
        bool flag = string.IsNullOrWhiteSpace(lang);
        this.miLangAuto.Checked = flag;
        if (flag)
        {
          try
          {
            lang = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
          }
          catch
          {
            lang = "en";
          }
        }
        this.miLangFrench.Checked = lang == "fr";
        this.miLangEng.Checked = lang != "fr";
      }

      /// <summary>
      /// Shows the ATI image when the DDS preview produced one, otherwise the main image.
      /// </summary>
      private void miAnimation_Click(object sender, EventArgs e)
      {
        new AnimationDialog()
        {
          Image = this.previewPane.ImageATI ?? this.previewPane.Image,
          Name = this.previewPane.ImageName
        }.ShowDialog(this);
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing && this.components != null)
          this.components.Dispose();
        base.Dispose(disposing);
      }

      /// <summary>
      /// Builds every control with French texts, which UpdateLocale replaces. The Index values in
      /// the common files and language submenus are read by miOpenCommonFile_Click and
      /// miLangX_Click, so reordering those items changes what a click opens or selects.
      /// </summary>
      private void InitializeComponent()
      {
        this.components = new System.ComponentModel.Container();
        this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
        this.miFile = new MenuItem();
        this.miOpenFile = new MenuItem();
        this.miMRU = new MenuItem();
        this.miCommonFiles = new MenuItem();
        this.miClientDeltaBuild0 = new MenuItem();
        this.miClientDeltaBuild6 = new MenuItem();
        this.miClientDeltaBuild7 = new MenuItem();
        this.miClientDeltaBuild8 = new MenuItem();
        this.menuItem5 = new MenuItem();
        this.miClientFullBuild0 = new MenuItem();
        this.miClientFullBuild6 = new MenuItem();
        this.miClientFullBuild7 = new MenuItem();
        this.miClientFullBuild8 = new MenuItem();
        this.menuItem15 = new MenuItem();
        this.miUI = new MenuItem();
        this.menuItem12 = new MenuItem();
        this.miLocalThumbCache = new MenuItem();
        this.menuItem2 = new MenuItem();
        this.miMoreFiles = new MenuItem();
        this.menuItem4 = new MenuItem();
        this.miSaveAs = new MenuItem();
        this.miSave = new MenuItem();
        this.menuItem14 = new MenuItem();
        this.miCloseFile = new MenuItem();
        this.menuItem6 = new MenuItem();
        this.miConfigPaths = new MenuItem();
        this.miLanguage = new MenuItem();
        this.miLangAuto = new MenuItem();
        this.menuItem9 = new MenuItem();
        this.miLangFrench = new MenuItem();
        this.miLangEng = new MenuItem();
        this.menuItem13 = new MenuItem();
        this.miExitApp = new MenuItem();
        this.miEdit = new MenuItem();
        this.miEditSelectAll = new MenuItem();
        this.menuItem7 = new MenuItem();
        this.miUnDelete = new MenuItem();
        this.miDelete = new MenuItem();
        this.miView = new MenuItem();
        this.miTheme = new MenuItem();
        this.miThemeDefault = new MenuItem();
        this.miThemeDark = new MenuItem();
        this.miSearch = new MenuItem();
        this.miImageSize = new MenuItem();
        this.miImageFormat = new MenuItem();
        this.miImageType = new MenuItem();
        this.miAction = new MenuItem();
        this.miCopyName = new MenuItem();
        this.miConvertToPng = new MenuItem();
        this.miConvertRestoreToPng = new MenuItem();
        this.menuItem8 = new MenuItem();
        this.miExtract = new MenuItem();
        this.miTools = new MenuItem();
        this.miPacksExtractor = new MenuItem();
        this.miBuffsExtractor = new MenuItem();
        this.menuItem1 = new MenuItem();
        this.miFindCovers = new MenuItem();
        this.menuItem3 = new MenuItem();
        this.miAnimation = new MenuItem();
        this.miHelp = new MenuItem();
        this.miAbout = new MenuItem();
        this.statusStrip1 = new StatusStrip();
        this.statusReady = new ToolStripStatusLabel();
        this.statusFileCount = new ToolStripStatusLabel();
        this.imageList1 = new ImageList(this.components);
        this.openPackageFileDialog = new OpenFileDialog();
        this.saveImageFileDialog = new SaveFileDialog();
        this.savePackageFileDialog = new SaveFileDialog();
        this.rootLayout = new Panel();
        this.splitContainerEx1 = new SeldaZa.Windows.Forms.SplitContainerEx();
        this.lvGallery = new SeldaZa.Windows.Forms.ListViewAeroNew();
        this.filterContainer = new TableLayoutPanel();
        this.filterContainerLayout = new FlowLayoutPanel();
        this.searchTextBox1 = new SeldaZa.Windows.Forms.SearchTextBox();
        this.imageSizeLayout = new FlowLayoutPanel();
        this.imageSizeLabel = new SeldaZa.Windows.Forms.ImageBox();
        this.chImageSizeValues = new ComboBox();
        this.layoutImageCustomSize = new FlowLayoutPanel();
        this.textBox1 = new TextBox();
        this.label1 = new Label();
        this.textBox2 = new TextBox();
        this.btnRemoveImageCustomSize = new Button();
        this.imageFormatLayout = new FlowLayoutPanel();
        this.imageFormatLabel = new SeldaZa.Windows.Forms.ImageBox();
        this.chImageFormatValues = new ComboBox();
        this.imageTypeLayout = new FlowLayoutPanel();
        this.imageTypeLabel = new SeldaZa.Windows.Forms.ImageBox();
        this.chImageTypeValues = new ComboBox();
        this.imageCountLayout = new FlowLayoutPanel();
        this.imageCountLabel = new Label();
        this.label2 = new Label();
        this.txImageCountMin = new NumericUpDown();
        this.label3 = new Label();
        this.txImageCountMax = new NumericUpDown();
        this.filterApplyLayout = new FlowLayoutPanel();
        this.btnApply = new Button();
        this.btnRemoveFilters = new Button();
        this.previewPane = new PreviewPane();
        this.saveFileDialog = new SaveFileDialog();
        this.toolTip1 = new ToolTip(this.components);
        this.lvContextMenu = new ContextMenu();
        this.miItemName = new MenuItem();
        this.miItemNameSep = new MenuItem();
        this.miContextCopyName = new MenuItem();
        this.miContextConvert = new MenuItem();
        this.miContextRestore = new MenuItem();
        this.menuItem23 = new MenuItem();
        this.miContextUndelete = new MenuItem();
        this.miContextDelete = new MenuItem();
        this.menuItem11 = new MenuItem();
        this.miContextSelectAll = new MenuItem();
        this.menuItem26 = new MenuItem();
        this.miContextExtract = new MenuItem();
        this.statusStrip1.SuspendLayout();
        this.rootLayout.SuspendLayout();
        ((ISupportInitialize) this.splitContainerEx1).BeginInit();
        this.splitContainerEx1.Panel1.SuspendLayout();
        this.splitContainerEx1.Panel2.SuspendLayout();
        this.splitContainerEx1.SuspendLayout();
        this.filterContainer.SuspendLayout();
        this.filterContainerLayout.SuspendLayout();
        this.imageSizeLayout.SuspendLayout();
        ((ISupportInitialize) this.imageSizeLabel).BeginInit();
        this.layoutImageCustomSize.SuspendLayout();
        this.imageFormatLayout.SuspendLayout();
        ((ISupportInitialize) this.imageFormatLabel).BeginInit();
        this.imageTypeLayout.SuspendLayout();
        ((ISupportInitialize) this.imageTypeLabel).BeginInit();
        this.imageCountLayout.SuspendLayout();
        ((ISupportInitialize) this.txImageCountMin).BeginInit();
        ((ISupportInitialize) this.txImageCountMax).BeginInit();
        this.filterApplyLayout.SuspendLayout();
        this.SuspendLayout();
        // mainMenu
        this.mainMenu.MenuItems.AddRange(new MenuItem[] { this.miFile, this.miEdit, this.miView, this.miSearch, this.miAction, this.miTools, this.miHelp });
        // miFile
        this.miFile.Index = 0;
        this.miFile.MenuItems.AddRange(new MenuItem[] { this.miOpenFile, this.miMRU, this.miCommonFiles, this.menuItem4, this.miSaveAs, this.miSave, this.menuItem14, this.miCloseFile, this.menuItem6, this.miConfigPaths, this.miLanguage, this.menuItem13, this.miExitApp });
        this.miFile.Text = "&FICHIER";
        this.miFile.Popup += new EventHandler(this.miFile_Popup);
        // miOpenFile
        this.miOpenFile.Index = 0;
        this.miOpenFile.Shortcut = Shortcut.CtrlO;
        this.miOpenFile.Text = "Ouvrir un fichier ...";
        this.miOpenFile.Click += new EventHandler(this.miOpenFile_Click);
        // miMRU
        this.miMRU.Enabled = false;
        this.miMRU.Index = 1;
        this.miMRU.Text = "Fichiers récents";
        // miCommonFiles
        this.miCommonFiles.Index = 2;
        this.miCommonFiles.MenuItems.AddRange(new MenuItem[] { this.miClientDeltaBuild0, this.miClientDeltaBuild6, this.miClientDeltaBuild7, this.miClientDeltaBuild8, this.menuItem5, this.miClientFullBuild0, this.miClientFullBuild6, this.miClientFullBuild7, this.miClientFullBuild8, this.menuItem15, this.miUI, this.menuItem12, this.miLocalThumbCache, this.menuItem2, this.miMoreFiles });
        this.miCommonFiles.Text = "Fichiers communs";
        // miClientDeltaBuild0
        this.miClientDeltaBuild0.Index = 0;
        this.miClientDeltaBuild0.Text = "ClientDeltaBuild0";
        this.miClientDeltaBuild0.Click += new EventHandler(this.miOpenCommonFile_Click);
        // miClientDeltaBuild6
        this.miClientDeltaBuild6.Index = 1;
        this.miClientDeltaBuild6.Text = "ClientDeltaBuild6";
        this.miClientDeltaBuild6.Click += new EventHandler(this.miOpenCommonFile_Click);
        // miClientDeltaBuild7
        this.miClientDeltaBuild7.Index = 2;
        this.miClientDeltaBuild7.Text = "ClientDeltaBuild7";
        this.miClientDeltaBuild7.Click += new EventHandler(this.miOpenCommonFile_Click);
        // miClientDeltaBuild8
        this.miClientDeltaBuild8.Index = 3;
        this.miClientDeltaBuild8.Text = "ClientDeltaBuild8";
        this.miClientDeltaBuild8.Click += new EventHandler(this.miOpenCommonFile_Click);
        // menuItem5
        this.menuItem5.Index = 4;
        this.menuItem5.Text = "-";
        // miClientFullBuild0
        this.miClientFullBuild0.Index = 5;
        this.miClientFullBuild0.Text = "ClientFullBuild0";
        this.miClientFullBuild0.Click += new EventHandler(this.miOpenCommonFile_Click);
        // miClientFullBuild6
        this.miClientFullBuild6.Index = 6;
        this.miClientFullBuild6.Text = "ClientFullBuild6";
        this.miClientFullBuild6.Click += new EventHandler(this.miOpenCommonFile_Click);
        // miClientFullBuild7
        this.miClientFullBuild7.Index = 7;
        this.miClientFullBuild7.Text = "ClientFullBuild7";
        this.miClientFullBuild7.Click += new EventHandler(this.miOpenCommonFile_Click);
        // miClientFullBuild8
        this.miClientFullBuild8.Index = 8;
        this.miClientFullBuild8.Text = "ClientFullBuild8";
        this.miClientFullBuild8.Click += new EventHandler(this.miOpenCommonFile_Click);
        // menuItem15
        this.menuItem15.Index = 9;
        this.menuItem15.Text = "-";
        // miUI
        this.miUI.Index = 10;
        this.miUI.Text = "UI";
        this.miUI.Click += new EventHandler(this.miOpenCommonFile_Click);
        // menuItem12
        this.menuItem12.Index = 11;
        this.menuItem12.Text = "-";
        // miLocalThumbCache
        this.miLocalThumbCache.Index = 12;
        this.miLocalThumbCache.Text = "localthumbcache";
        this.miLocalThumbCache.Click += new EventHandler(this.miOpenCommonFile_Click);
        // menuItem2
        this.menuItem2.Index = 13;
        this.menuItem2.Text = "-";
        // miMoreFiles
        this.miMoreFiles.Index = 14;
        this.miMoreFiles.Shortcut = Shortcut.CtrlShiftO;
        this.miMoreFiles.Text = "Plus ...";
        this.miMoreFiles.Click += new EventHandler(this.miOpenCommonFile_Click);
        // menuItem4
        this.menuItem4.Index = 3;
        this.menuItem4.Text = "-";
        // miSaveAs
        this.miSaveAs.Enabled = false;
        this.miSaveAs.Index = 4;
        this.miSaveAs.Text = "Enregistrer sous ...";
        this.miSaveAs.Click += new EventHandler(this.miSaveAs_Click);
        // miSave
        this.miSave.Enabled = false;
        this.miSave.Index = 5;
        this.miSave.Text = "Enregistrer";
        this.miSave.Click += new EventHandler(this.miSave_Click);
        // menuItem14
        this.menuItem14.Index = 6;
        this.menuItem14.Text = "-";
        // miCloseFile
        this.miCloseFile.Enabled = false;
        this.miCloseFile.Index = 7;
        this.miCloseFile.Text = "Fermer";
        this.miCloseFile.Click += new EventHandler(this.miCloseFile_Click);
        // menuItem6
        this.menuItem6.Index = 8;
        this.menuItem6.Text = "-";
        // miConfigPaths
        this.miConfigPaths.Index = 9;
        this.miConfigPaths.Text = "Paramètres";
        this.miConfigPaths.Click += new EventHandler(this.miConfigPaths_Click);
        // miLanguage
        this.miLanguage.Index = 10;
        this.miLanguage.MenuItems.AddRange(new MenuItem[] { this.miLangAuto, this.menuItem9, this.miLangFrench, this.miLangEng });
        this.miLanguage.Text = "Changer la langue";
        // miLangAuto
        this.miLangAuto.Checked = true;
        this.miLangAuto.Index = 0;
        this.miLangAuto.Text = "Auto";
        this.miLangAuto.Click += new EventHandler(this.miLangX_Click);
        // menuItem9
        this.menuItem9.Index = 1;
        this.menuItem9.Text = "-";
        // miLangFrench
        this.miLangFrench.Checked = true;
        this.miLangFrench.Index = 2;
        this.miLangFrench.RadioCheck = true;
        this.miLangFrench.Text = "Français";
        this.miLangFrench.Click += new EventHandler(this.miLangX_Click);
        // miLangEng
        this.miLangEng.Index = 3;
        this.miLangEng.RadioCheck = true;
        this.miLangEng.Text = "English";
        this.miLangEng.Click += new EventHandler(this.miLangX_Click);
        // menuItem13
        this.menuItem13.Index = 11;
        this.menuItem13.Text = "-";
        // miExitApp
        this.miExitApp.Index = 12;
        this.miExitApp.Shortcut = Shortcut.AltF4;
        this.miExitApp.Text = "Quitter";
        this.miExitApp.Click += new EventHandler(this.miExitApp_Click);
        // miEdit
        this.miEdit.Index = 1;
        this.miEdit.MenuItems.AddRange(new MenuItem[] { this.miEditSelectAll, this.menuItem7, this.miUnDelete, this.miDelete });
        this.miEdit.Text = "&MODIFIER";
        this.miEdit.Popup += new EventHandler(this.miEdit_Popup);
        // miEditSelectAll
        this.miEditSelectAll.Index = 0;
        this.miEditSelectAll.Shortcut = Shortcut.CtrlA;
        this.miEditSelectAll.Text = "Sélectionner tout";
        this.miEditSelectAll.Click += new EventHandler(this.miEdit_ItemClick);
        // menuItem7
        this.menuItem7.Index = 1;
        this.menuItem7.Text = "-";
        // miUnDelete
        this.miUnDelete.Enabled = false;
        this.miUnDelete.Index = 2;
        this.miUnDelete.Text = "Annuler";
        this.miUnDelete.Click += new EventHandler(this.miEdit_ItemClick);
        // miDelete
        this.miDelete.Enabled = false;
        this.miDelete.Index = 3;
        this.miDelete.Shortcut = Shortcut.Del;
        this.miDelete.Text = "Supprimer";
        this.miDelete.Click += new EventHandler(this.miEdit_ItemClick);
        // miView
        this.miView.Index = 2;
        this.miView.MenuItems.AddRange(new MenuItem[] { this.miTheme });
        this.miView.Text = "A&FFICHER";
        // miTheme
        this.miTheme.Index = 0;
        this.miTheme.MenuItems.AddRange(new MenuItem[] { this.miThemeDefault, this.miThemeDark });
        this.miTheme.Text = "Thème";
        // miThemeDefault
        this.miThemeDefault.Checked = true;
        this.miThemeDefault.Index = 0;
        this.miThemeDefault.Text = "Défaut";
        this.miThemeDefault.Click += new EventHandler(this.miThemeDefault_Click);
        // miThemeDark
        this.miThemeDark.Index = 1;
        this.miThemeDark.Text = "Sombre";
        this.miThemeDark.Click += new EventHandler(this.miThemeDark_Click);
        // miSearch
        this.miSearch.Index = 3;
        this.miSearch.MenuItems.AddRange(new MenuItem[] { this.miImageSize, this.miImageFormat, this.miImageType });
        this.miSearch.Text = "&RECHERCHER";
        this.miSearch.Visible = false;
        // miImageSize
        this.miImageSize.Index = 0;
        this.miImageSize.Text = "Taille";
        // miImageFormat
        this.miImageFormat.Index = 1;
        this.miImageFormat.Text = "Format";
        // miImageType
        this.miImageType.Enabled = false;
        this.miImageType.Index = 2;
        this.miImageType.Text = "Type";
        // miAction
        this.miAction.Index = 4;
        this.miAction.MenuItems.AddRange(new MenuItem[] { this.miCopyName, this.miConvertToPng, this.miConvertRestoreToPng, this.menuItem8, this.miExtract });
        this.miAction.Text = "A&CTION";
        this.miAction.Popup += new EventHandler(this.miAction_Popup);
        // miCopyName
        this.miCopyName.Enabled = false;
        this.miCopyName.Index = 0;
        this.miCopyName.Shortcut = Shortcut.CtrlC;
        this.miCopyName.Text = "Copier le nom";
        this.miCopyName.Click += new EventHandler(this.miAction_ItemClicked);
        // miConvertToPng
        this.miConvertToPng.Enabled = false;
        this.miConvertToPng.Index = 1;
        this.miConvertToPng.Text = "Convertir en Png";
        this.miConvertToPng.Click += new EventHandler(this.miAction_ItemClicked);
        // miConvertRestoreToPng
        this.miConvertRestoreToPng.Enabled = false;
        this.miConvertRestoreToPng.Index = 2;
        this.miConvertRestoreToPng.Text = "Convertir en un seul PNG";
        this.miConvertRestoreToPng.Click += new EventHandler(this.miAction_ItemClicked);
        // menuItem8
        this.menuItem8.Index = 3;
        this.menuItem8.Text = "-";
        // miExtract
        this.miExtract.Enabled = false;
        this.miExtract.Index = 4;
        this.miExtract.Text = "Extraire";
        this.miExtract.Click += new EventHandler(this.miAction_ItemClicked);
        // miTools
        this.miTools.Index = 5;
        this.miTools.MenuItems.AddRange(new MenuItem[] { this.miPacksExtractor, this.miBuffsExtractor, this.menuItem1, this.miFindCovers, this.menuItem3, this.miAnimation });
        this.miTools.Text = "&OUTILS";
        // miPacksExtractor
        this.miPacksExtractor.Index = 0;
        this.miPacksExtractor.Text = "Extracteur de Packs";
        this.miPacksExtractor.Click += new EventHandler(this.miPacksExtractor_Click);
        // miBuffsExtractor
        this.miBuffsExtractor.Index = 1;
        this.miBuffsExtractor.Text = "Extracteur d'icônes";
        this.miBuffsExtractor.Click += new EventHandler(this.miBuffsExtractor_Click);
        // menuItem1
        this.menuItem1.Index = 2;
        this.menuItem1.Text = "-";
        // miFindCovers
        this.miFindCovers.Index = 3;
        this.miFindCovers.Text = "Trouver les pochettes";
        this.miFindCovers.Click += new EventHandler(this.miFindCovers_Click);
        // menuItem3
        this.menuItem3.Index = 4;
        this.menuItem3.Text = "-";
        // miAnimation
        this.miAnimation.Index = 5;
        this.miAnimation.Text = "Animation";
        this.miAnimation.Click += new EventHandler(this.miAnimation_Click);
        // miHelp
        this.miHelp.Index = 6;
        this.miHelp.MenuItems.AddRange(new MenuItem[] { this.miAbout });
        this.miHelp.Text = "&AIDE";
        // miAbout
        this.miAbout.Index = 0;
        this.miAbout.Text = "À propos";
        this.miAbout.Click += new EventHandler(this.miAbout_Click);
        // statusStrip1
        this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.statusReady, this.statusFileCount });
        this.statusStrip1.Location = new Point(0, 438);
        this.statusStrip1.MinimumSize = new Size(25, 0);
        this.statusStrip1.Name = "statusStrip1";
        this.statusStrip1.Size = new Size(932, 23);
        this.statusStrip1.TabIndex = 0;
        // statusReady
        this.statusReady.Name = "statusReady";
        this.statusReady.Padding = new Padding(0, 0, 0, 3);
        this.statusReady.Size = new Size(28, 18);
        this.statusReady.Text = "Prêt";
        // statusFileCount
        this.statusFileCount.Name = "statusFileCount";
        this.statusFileCount.Padding = new Padding(0, 0, 0, 3);
        this.statusFileCount.Size = new Size(889, 18);
        this.statusFileCount.Spring = true;
        // imageList1
        this.imageList1.ColorDepth = ColorDepth.Depth32Bit;
        this.imageList1.ImageSize = new Size(96, 96);
        this.imageList1.TransparentColor = Color.Transparent;
        // openPackageFileDialog
        this.openPackageFileDialog.Filter = "Fichier Package|*.package";
        // saveImageFileDialog
        this.saveImageFileDialog.Filter = "Image PNG|*.png";
        // savePackageFileDialog
        this.savePackageFileDialog.Filter = "Fichier Package|*.package";
        // rootLayout
        this.rootLayout.Controls.Add(this.splitContainerEx1);
        this.rootLayout.Dock = DockStyle.Fill;
        this.rootLayout.Location = new Point(0, 0);
        this.rootLayout.Name = "rootLayout";
        this.rootLayout.Size = new Size(932, 438);
        this.rootLayout.TabIndex = 1;
        // splitContainerEx1
        this.splitContainerEx1.BackColor = Color.WhiteSmoke;
        this.splitContainerEx1.Dock = DockStyle.Fill;
        this.splitContainerEx1.FixedPanel = FixedPanel.Panel2;
        this.splitContainerEx1.Location = new Point(0, 0);
        this.splitContainerEx1.Name = "splitContainerEx1";
        this.splitContainerEx1.Panel1.Controls.Add(this.lvGallery);
        this.splitContainerEx1.Panel1.Controls.Add(this.filterContainer);
        this.splitContainerEx1.Panel1MinSize = 190;
        this.splitContainerEx1.Panel2.Controls.Add(this.previewPane);
        this.splitContainerEx1.Panel2.SizeChanged += new EventHandler(this.splitContainerEx1_Panel2_SizeChanged);
        this.splitContainerEx1.Panel2MinSize = 250;
        this.splitContainerEx1.Size = new Size(932, 438);
        this.splitContainerEx1.SplitterDistance = 602;
        this.splitContainerEx1.SplitterWidth = 6;
        this.splitContainerEx1.TabIndex = 0;
        this.splitContainerEx1.TabStop = false;
        // lvGallery
        this.lvGallery.BackColor = Color.WhiteSmoke;
        this.lvGallery.BorderStyle = BorderStyle.None;
        this.lvGallery.Dock = DockStyle.Fill;
        this.lvGallery.LargeImageList = this.imageList1;
        this.lvGallery.Location = new Point(0, 58);
        this.lvGallery.Name = "lvGallery";
        this.lvGallery.ShowItemToolTips = true;
        this.lvGallery.Size = new Size(602, 380);
        this.lvGallery.TabIndex = 1;
        this.lvGallery.VirtualMode = true;
        this.lvGallery.CacheVirtualItems += new CacheVirtualItemsEventHandler(this.listViewAeroNew1_CacheVirtualItems);
        this.lvGallery.DrawItem += new DrawListViewItemEventHandler(this.listViewAeroNew1_DrawItem);
        this.lvGallery.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.listViewAeroNew1_RetrieveVirtualItem);
        this.lvGallery.SearchForVirtualItem += new SearchForVirtualItemEventHandler(this.listViewAeroNew1_SearchForVirtualItem);
        this.lvGallery.SelectedIndexChanged += new EventHandler(this.listView_SelectedIndexChanged);
        this.lvGallery.KeyUp += new KeyEventHandler(this.listView_KeyUp);
        this.lvGallery.MouseClick += new MouseEventHandler(this.listView_MouseClick);
        this.lvGallery.PreviewKeyDown += new PreviewKeyDownEventHandler(this.listViewAeroNew1_PreviewKeyDown);
        // filterContainer
        this.filterContainer.AutoSize = true;
        this.filterContainer.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.filterContainer.ColumnCount = 2;
        this.filterContainer.ColumnStyles.Add(new ColumnStyle());
        this.filterContainer.ColumnStyles.Add(new ColumnStyle());
        this.filterContainer.Controls.Add(this.filterContainerLayout, 0, 0);
        this.filterContainer.Controls.Add(this.filterApplyLayout, 1, 0);
        this.filterContainer.Dock = DockStyle.Top;
        this.filterContainer.Location = new Point(0, 0);
        this.filterContainer.Name = "filterContainer";
        this.filterContainer.RowCount = 2;
        this.filterContainer.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
        this.filterContainer.RowStyles.Add(new RowStyle());
        this.filterContainer.Size = new Size(602, 58);
        this.filterContainer.TabIndex = 0;
        this.filterContainer.SizeChanged += new EventHandler(this.filterContainer_SizeChanged);
        // filterContainerLayout
        this.filterContainerLayout.AutoSize = true;
        this.filterContainerLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.filterContainerLayout.Controls.Add(this.searchTextBox1);
        this.filterContainerLayout.Controls.Add(this.imageSizeLayout);
        this.filterContainerLayout.Controls.Add(this.imageFormatLayout);
        this.filterContainerLayout.Controls.Add(this.imageTypeLayout);
        this.filterContainerLayout.Controls.Add(this.imageCountLayout);
        this.filterContainerLayout.Location = new Point(0, 0);
        this.filterContainerLayout.Margin = new Padding(0);
        this.filterContainerLayout.Name = "filterContainerLayout";
        this.filterContainerLayout.Padding = new Padding(2, 0, 0, 0);
        this.filterContainerLayout.Size = new Size(468, 58);
        this.filterContainerLayout.TabIndex = 0;
        // searchTextBox1
        this.searchTextBox1.Anchor = AnchorStyles.Left;
        this.searchTextBox1.Location = new Point(5, 3);
        this.searchTextBox1.Name = "searchTextBox1";
        this.searchTextBox1.PlaceholderText = "ID de la ressource ...";
        this.searchTextBox1.Size = new Size(140, 22);
        this.searchTextBox1.TabIndex = 0;
        // imageSizeLayout
        this.imageSizeLayout.Anchor = AnchorStyles.Left;
        this.imageSizeLayout.AutoSize = true;
        this.imageSizeLayout.Controls.Add(this.imageSizeLabel);
        this.imageSizeLayout.Controls.Add(this.chImageSizeValues);
        this.imageSizeLayout.Controls.Add(this.layoutImageCustomSize);
        this.imageSizeLayout.Location = new Point(148, 0);
        this.imageSizeLayout.Margin = new Padding(0);
        this.imageSizeLayout.Name = "imageSizeLayout";
        this.imageSizeLayout.Size = new Size(235, 29);
        this.imageSizeLayout.TabIndex = 1;
        // imageSizeLabel
        this.imageSizeLabel.Anchor = AnchorStyles.Left;
        this.imageSizeLabel.Image = ImageViewer.Properties.Resources.imagesize;
        this.imageSizeLabel.Location = new Point(9, 6);
        this.imageSizeLabel.Margin = new Padding(9, 6, 6, 6);
        this.imageSizeLabel.Name = "imageSizeLabel";
        this.imageSizeLabel.RenderQuality.GlobalQuality = SeldaZa.Windows.Forms.ImageBoxRenderOptionsQuality.High;
        this.imageSizeLabel.Size = new Size(16, 16);
        this.imageSizeLabel.Stretch = SeldaZa.Windows.Forms.ImageBoxStretchMode.UniformToFill;
        this.toolTip1.SetToolTip(this.imageSizeLabel, "Taille des images");
        // chImageSizeValues
        this.chImageSizeValues.DropDownStyle = ComboBoxStyle.DropDownList;
        this.chImageSizeValues.FormattingEnabled = true;
        this.chImageSizeValues.Items.AddRange(new object[] { "Toutes", "Personnalisée", "Large", "Moyenne", "Petite", "Icône", "Icône   32x32", "Icône   64x64", "Icône 128x128" });
        this.chImageSizeValues.Location = new Point(31, 4);
        this.chImageSizeValues.Margin = new Padding(0, 4, 3, 4);
        this.chImageSizeValues.Name = "chImageSizeValues";
        this.chImageSizeValues.Size = new Size(95, 21);
        this.chImageSizeValues.TabIndex = 1;
        this.chImageSizeValues.SelectedIndexChanged += new EventHandler(this.chImageSizeValues_SelectedIndexChanged);
        // layoutImageCustomSize
        this.layoutImageCustomSize.AutoSize = true;
        this.layoutImageCustomSize.Controls.Add(this.textBox1);
        this.layoutImageCustomSize.Controls.Add(this.label1);
        this.layoutImageCustomSize.Controls.Add(this.textBox2);
        this.layoutImageCustomSize.Controls.Add(this.btnRemoveImageCustomSize);
        this.layoutImageCustomSize.Location = new Point(129, 0);
        this.layoutImageCustomSize.Margin = new Padding(0);
        this.layoutImageCustomSize.Name = "layoutImageCustomSize";
        this.layoutImageCustomSize.Size = new Size(106, 28);
        this.layoutImageCustomSize.TabIndex = 2;
        this.layoutImageCustomSize.Visible = false;
        this.layoutImageCustomSize.WrapContents = false;
        // textBox1
        this.textBox1.Anchor = AnchorStyles.Left;
        this.textBox1.Location = new Point(0, 4);
        this.textBox1.Margin = new Padding(0, 4, 3, 4);
        this.textBox1.MaxLength = 4;
        this.textBox1.Name = "textBox1";
        this.textBox1.Size = new Size(36, 20);
        this.textBox1.TabIndex = 0;
        this.textBox1.Text = "0";
        this.textBox1.TextAlign = HorizontalAlignment.Center;
        this.textBox1.MouseClick += new MouseEventHandler(this.textBox1_MouseClick);
        // label1
        this.label1.Anchor = AnchorStyles.Left;
        this.label1.AutoSize = true;
        this.label1.Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
        this.label1.Location = new Point(39, 3);
        this.label1.Margin = new Padding(0);
        this.label1.Name = "label1";
        this.label1.Padding = new Padding(0, 2, 0, 0);
        this.label1.Size = new Size(9, 22);
        this.label1.TabIndex = 1;
        this.label1.Text = "x";
        this.label1.UseCompatibleTextRendering = true;
        // textBox2
        this.textBox2.Location = new Point(51, 4);
        this.textBox2.Margin = new Padding(3, 4, 3, 4);
        this.textBox2.MaxLength = 4;
        this.textBox2.Name = "textBox2";
        this.textBox2.Size = new Size(36, 20);
        this.textBox2.TabIndex = 2;
        this.textBox2.Text = "0";
        this.textBox2.TextAlign = HorizontalAlignment.Center;
        this.textBox2.MouseClick += new MouseEventHandler(this.textBox1_MouseClick);
        // btnRemoveImageCustomSize
        this.btnRemoveImageCustomSize.Anchor = AnchorStyles.Left;
        this.btnRemoveImageCustomSize.FlatAppearance.BorderSize = 0;
        this.btnRemoveImageCustomSize.FlatStyle = FlatStyle.Flat;
        this.btnRemoveImageCustomSize.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
        this.btnRemoveImageCustomSize.Location = new Point(90, 3);
        this.btnRemoveImageCustomSize.Margin = new Padding(0, 3, 0, 3);
        this.btnRemoveImageCustomSize.Name = "btnRemoveImageCustomSize";
        this.btnRemoveImageCustomSize.Padding = new Padding(1, 0, 0, 0);
        this.btnRemoveImageCustomSize.Size = new Size(16, 22);
        this.btnRemoveImageCustomSize.TabIndex = 3;
        this.btnRemoveImageCustomSize.Text = "✕";
        this.toolTip1.SetToolTip(this.btnRemoveImageCustomSize, "Annuler taille personnalisée");
        this.btnRemoveImageCustomSize.UseVisualStyleBackColor = true;
        this.btnRemoveImageCustomSize.Click += new EventHandler(this.btnRemoveImageCustomSize_Click);
        this.btnRemoveImageCustomSize.MouseEnter += new EventHandler(this.btnRemoveFilter_MouseEnter);
        this.btnRemoveImageCustomSize.MouseLeave += new EventHandler(this.btnRemoveFilter_MouseLeave);
        // imageFormatLayout
        this.imageFormatLayout.Anchor = AnchorStyles.Left;
        this.imageFormatLayout.AutoSize = true;
        this.imageFormatLayout.Controls.Add(this.imageFormatLabel);
        this.imageFormatLayout.Controls.Add(this.chImageFormatValues);
        this.imageFormatLayout.Location = new Point(383, 0);
        this.imageFormatLayout.Margin = new Padding(0);
        this.imageFormatLayout.Name = "imageFormatLayout";
        this.imageFormatLayout.Size = new Size(85, 29);
        this.imageFormatLayout.TabIndex = 2;
        // imageFormatLabel
        this.imageFormatLabel.Anchor = AnchorStyles.Left;
        this.imageFormatLabel.Image = ImageViewer.Properties.Resources.imageformat2;
        this.imageFormatLabel.Location = new Point(9, 6);
        this.imageFormatLabel.Margin = new Padding(9, 6, 6, 6);
        this.imageFormatLabel.Name = "imageFormatLabel";
        this.imageFormatLabel.RenderQuality.GlobalQuality = SeldaZa.Windows.Forms.ImageBoxRenderOptionsQuality.High;
        this.imageFormatLabel.Size = new Size(16, 16);
        this.imageFormatLabel.Stretch = SeldaZa.Windows.Forms.ImageBoxStretchMode.UniformToFill;
        this.toolTip1.SetToolTip(this.imageFormatLabel, "Format des images");
        // chImageFormatValues
        this.chImageFormatValues.Anchor = AnchorStyles.Left;
        this.chImageFormatValues.DropDownStyle = ComboBoxStyle.DropDownList;
        this.chImageFormatValues.FormattingEnabled = true;
        this.chImageFormatValues.Items.AddRange(new object[] { "Tous", "DDS", "RLE", "RLS", "PNG", "BPI", "HHI", "RMI", "SGI" });
        this.chImageFormatValues.Location = new Point(31, 4);
        this.chImageFormatValues.Margin = new Padding(0, 4, 3, 4);
        this.chImageFormatValues.Name = "chImageFormatValues";
        this.chImageFormatValues.Size = new Size(51, 21);
        this.chImageFormatValues.TabIndex = 1;
        this.chImageFormatValues.SelectedIndexChanged += new EventHandler(this.chImageFormatValues_SelectedIndexChanged);
        // imageTypeLayout
        this.imageTypeLayout.Anchor = AnchorStyles.Left;
        this.imageTypeLayout.AutoSize = true;
        this.imageTypeLayout.Controls.Add(this.imageTypeLabel);
        this.imageTypeLayout.Controls.Add(this.chImageTypeValues);
        this.imageTypeLayout.Location = new Point(2, 29);
        this.imageTypeLayout.Margin = new Padding(0);
        this.imageTypeLayout.Name = "imageTypeLayout";
        this.imageTypeLayout.Size = new Size(129, 29);
        this.imageTypeLayout.TabIndex = 3;
        // imageTypeLabel
        this.imageTypeLabel.Anchor = AnchorStyles.Left;
        this.imageTypeLabel.Image = ImageViewer.Properties.Resources.imagetype;
        this.imageTypeLabel.Location = new Point(9, 6);
        this.imageTypeLabel.Margin = new Padding(9, 6, 6, 6);
        this.imageTypeLabel.Name = "imageTypeLabel";
        this.imageTypeLabel.RenderQuality.GlobalQuality = SeldaZa.Windows.Forms.ImageBoxRenderOptionsQuality.High;
        this.imageTypeLabel.Size = new Size(16, 16);
        this.imageTypeLabel.Stretch = SeldaZa.Windows.Forms.ImageBoxStretchMode.UniformToFill;
        this.toolTip1.SetToolTip(this.imageTypeLabel, "Type des images");
        // chImageTypeValues
        this.chImageTypeValues.Anchor = AnchorStyles.Left;
        this.chImageTypeValues.DrawMode = DrawMode.OwnerDrawFixed;
        this.chImageTypeValues.DropDownStyle = ComboBoxStyle.DropDownList;
        this.chImageTypeValues.DropDownWidth = 165;
        this.chImageTypeValues.FormattingEnabled = true;
        this.chImageTypeValues.Items.AddRange(new object[] { "Tous" });
        this.chImageTypeValues.Location = new Point(31, 4);
        this.chImageTypeValues.Margin = new Padding(0, 4, 3, 4);
        this.chImageTypeValues.Name = "chImageTypeValues";
        this.chImageTypeValues.Size = new Size(95, 21);
        this.chImageTypeValues.TabIndex = 1;
        this.chImageTypeValues.DrawItem += new DrawItemEventHandler(this.chImageTypeValues_DrawItem);
        this.chImageTypeValues.SelectedIndexChanged += new EventHandler(this.chImageTypeValues_SelectedIndexChanged);
        // imageCountLayout
        this.imageCountLayout.AutoSize = true;
        this.imageCountLayout.Controls.Add(this.imageCountLabel);
        this.imageCountLayout.Controls.Add(this.label2);
        this.imageCountLayout.Controls.Add(this.txImageCountMin);
        this.imageCountLayout.Controls.Add(this.label3);
        this.imageCountLayout.Controls.Add(this.txImageCountMax);
        this.imageCountLayout.Location = new Point(131, 29);
        this.imageCountLayout.Margin = new Padding(0);
        this.imageCountLayout.Name = "imageCountLayout";
        this.imageCountLayout.Size = new Size(186, 28);
        this.imageCountLayout.TabIndex = 4;
        // imageCountLabel
        this.imageCountLabel.Anchor = AnchorStyles.Left;
        this.imageCountLabel.AutoSize = true;
        this.imageCountLabel.Location = new Point(3, 7);
        this.imageCountLabel.Name = "imageCountLabel";
        this.imageCountLabel.Size = new Size(25, 13);
        this.imageCountLabel.TabIndex = 5;
        this.imageCountLabel.Text = "123";
        this.toolTip1.SetToolTip(this.imageCountLabel, "Nombre de texture dans les images");
        // label2
        this.label2.Anchor = AnchorStyles.Left;
        this.label2.AutoSize = true;
        this.label2.ForeColor = SystemColors.ControlDark;
        this.label2.Location = new Point(31, 7);
        this.label2.Margin = new Padding(0);
        this.label2.Name = "label2";
        this.label2.Size = new Size(23, 13);
        this.label2.TabIndex = 3;
        this.label2.Text = "min";
        // txImageCountMin
        this.txImageCountMin.Anchor = AnchorStyles.Left;
        this.txImageCountMin.Location = new Point(54, 4);
        this.txImageCountMin.Margin = new Padding(0, 4, 3, 4);
        this.txImageCountMin.Name = "txImageCountMin";
        this.txImageCountMin.Size = new Size(50, 20);
        this.txImageCountMin.TabIndex = 1;
        // Mono 6.8 draws no text in a right-aligned NumericUpDown.
        this.txImageCountMin.TextAlign = Environment.OSVersion.Platform == PlatformID.Win32NT ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        // label3
        this.label3.Anchor = AnchorStyles.Left;
        this.label3.AutoSize = true;
        this.label3.ForeColor = SystemColors.ControlDark;
        this.label3.Location = new Point(107, 7);
        this.label3.Margin = new Padding(0);
        this.label3.Name = "label3";
        this.label3.Size = new Size(26, 13);
        this.label3.TabIndex = 4;
        this.label3.Text = "max";
        // txImageCountMax
        this.txImageCountMax.Anchor = AnchorStyles.Left;
        this.txImageCountMax.Location = new Point(133, 4);
        this.txImageCountMax.Margin = new Padding(0, 4, 3, 4);
        this.txImageCountMax.Name = "txImageCountMax";
        this.txImageCountMax.Size = new Size(50, 20);
        this.txImageCountMax.TabIndex = 2;
        // Mono 6.8 draws no text in a right-aligned NumericUpDown.
        this.txImageCountMax.TextAlign = Environment.OSVersion.Platform == PlatformID.Win32NT ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        // filterApplyLayout
        this.filterApplyLayout.AutoSize = true;
        this.filterApplyLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.filterApplyLayout.Controls.Add(this.btnApply);
        this.filterApplyLayout.Controls.Add(this.btnRemoveFilters);
        this.filterApplyLayout.Location = new Point(501, 0);
        this.filterApplyLayout.Margin = new Padding(0);
        this.filterApplyLayout.Name = "filterApplyLayout";
        this.filterApplyLayout.Size = new Size(101, 29);
        this.filterApplyLayout.TabIndex = 1;
        this.filterApplyLayout.WrapContents = false;
        // btnApply
        this.btnApply.Anchor = AnchorStyles.Left;
        this.btnApply.FlatStyle = FlatStyle.System;
        this.btnApply.Location = new Point(3, 3);
        this.btnApply.Name = "btnApply";
        this.btnApply.Size = new Size(75, 23);
        this.btnApply.TabIndex = 0;
        this.btnApply.Text = "Appliquer";
        this.btnApply.UseVisualStyleBackColor = true;
        this.btnApply.Click += new EventHandler(this.btnApply_Click);
        // btnRemoveFilters
        this.btnRemoveFilters.Anchor = AnchorStyles.Left;
        this.btnRemoveFilters.Enabled = false;
        this.btnRemoveFilters.FlatAppearance.BorderSize = 0;
        this.btnRemoveFilters.FlatStyle = FlatStyle.Flat;
        this.btnRemoveFilters.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
        this.btnRemoveFilters.Location = new Point(81, 3);
        this.btnRemoveFilters.Margin = new Padding(0, 2, 0, 2);
        this.btnRemoveFilters.Name = "btnRemoveFilters";
        this.btnRemoveFilters.Padding = new Padding(1, 0, 0, 0);
        this.btnRemoveFilters.Size = new Size(20, 22);
        this.btnRemoveFilters.TabIndex = 1;
        this.btnRemoveFilters.Text = "✕";
        this.toolTip1.SetToolTip(this.btnRemoveFilters, "Annuler les filtres");
        this.btnRemoveFilters.UseVisualStyleBackColor = true;
        this.btnRemoveFilters.Click += new EventHandler(this.btnRemoveFilters_Click);
        this.btnRemoveFilters.MouseEnter += new EventHandler(this.btnRemoveFilter_MouseEnter);
        this.btnRemoveFilters.MouseLeave += new EventHandler(this.btnRemoveFilter_MouseLeave);
        // previewPane
        this.previewPane.BackColor = Color.White;
        this.previewPane.Dock = DockStyle.Fill;
        this.previewPane.ImageCount = "--";
        this.previewPane.ImageDimension = "--";
        this.previewPane.ImageFormat = "--";
        this.previewPane.ImageName = "--";
        this.previewPane.ImageType = "--";
        this.previewPane.IsConvertImageEnabled = false;
        this.previewPane.IsCopyNameEnabled = true;
        this.previewPane.Location = new Point(0, 0);
        this.previewPane.Name = "previewPane";
        this.previewPane.Size = new Size(324, 438);
        this.previewPane.TabIndex = 2;
        this.previewPane.CopyImageName += new EventHandler(this.previewPane_CopyImageName);
        this.previewPane.ConvertImage += new EventHandler(this.previewPane_ConvertImage);
        this.previewPane.RestoreImage += new EventHandler(this.previewPane_RestoreImage);
        this.previewPane.ExtractImage += new EventHandler(this.previewPane_ExtractImage);
        // saveFileDialog
        this.saveFileDialog.Filter = "Tous les fichiers|*.*";
        // lvContextMenu
        this.lvContextMenu.MenuItems.AddRange(new MenuItem[] { this.miItemName, this.miItemNameSep, this.miContextCopyName, this.miContextConvert, this.miContextRestore, this.menuItem23, this.miContextUndelete, this.miContextDelete, this.menuItem11, this.miContextSelectAll, this.menuItem26, this.miContextExtract });
        this.lvContextMenu.Popup += new EventHandler(this.lvContextMenu_Popup);
        // miItemName
        this.miItemName.Enabled = false;
        this.miItemName.Index = 0;
        this.miItemName.Text = "{name}";
        this.miItemName.Visible = false;
        // miItemNameSep
        this.miItemNameSep.Index = 1;
        this.miItemNameSep.Text = "-";
        this.miItemNameSep.Visible = false;
        // miContextCopyName
        this.miContextCopyName.Enabled = false;
        this.miContextCopyName.Index = 2;
        this.miContextCopyName.Text = "Copier le nom";
        this.miContextCopyName.Click += new EventHandler(this.lvContextMenu_ItemClicked);
        // miContextConvert
        this.miContextConvert.Enabled = false;
        this.miContextConvert.Index = 3;
        this.miContextConvert.Text = "Convertir";
        this.miContextConvert.Click += new EventHandler(this.lvContextMenu_ItemClicked);
        // miContextRestore
        this.miContextRestore.Enabled = false;
        this.miContextRestore.Index = 4;
        this.miContextRestore.Text = "Convertir en un seul PNG";
        this.miContextRestore.Click += new EventHandler(this.lvContextMenu_ItemClicked);
        // menuItem23
        this.menuItem23.Index = 5;
        this.menuItem23.Text = "-";
        // miContextUndelete
        this.miContextUndelete.Enabled = false;
        this.miContextUndelete.Index = 6;
        this.miContextUndelete.Text = "Annuler";
        this.miContextUndelete.Click += new EventHandler(this.lvContextMenu_ItemClicked);
        // miContextDelete
        this.miContextDelete.Enabled = false;
        this.miContextDelete.Index = 7;
        this.miContextDelete.Text = "Supprimer";
        this.miContextDelete.Click += new EventHandler(this.lvContextMenu_ItemClicked);
        // menuItem11
        this.menuItem11.Index = 8;
        this.menuItem11.Text = "-";
        // miContextSelectAll
        this.miContextSelectAll.Enabled = false;
        this.miContextSelectAll.Index = 9;
        this.miContextSelectAll.Text = "Sélectionner tout";
        this.miContextSelectAll.Click += new EventHandler(this.lvContextMenu_ItemClicked);
        // menuItem26
        this.menuItem26.Index = 10;
        this.menuItem26.Text = "-";
        // miContextExtract
        this.miContextExtract.Enabled = false;
        this.miContextExtract.Index = 11;
        this.miContextExtract.Text = "Extraire";
        this.miContextExtract.Click += new EventHandler(this.lvContextMenu_ItemClicked);
        // MainForm
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(932, 461);
        this.Controls.Add(this.rootLayout);
        this.Controls.Add(this.statusStrip1);
        this.Menu = this.mainMenu;
        this.MinimumSize = new Size(470, 500);
        this.Name = "MainForm";
        this.Text = "Visionneuse d'image";
        this.statusStrip1.ResumeLayout(false);
        this.statusStrip1.PerformLayout();
        this.rootLayout.ResumeLayout(false);
        this.splitContainerEx1.Panel1.ResumeLayout(false);
        this.splitContainerEx1.Panel1.PerformLayout();
        this.splitContainerEx1.Panel2.ResumeLayout(false);
        ((ISupportInitialize) this.splitContainerEx1).EndInit();
        this.splitContainerEx1.ResumeLayout(false);
        this.filterContainer.ResumeLayout(false);
        this.filterContainer.PerformLayout();
        this.filterContainerLayout.ResumeLayout(false);
        this.filterContainerLayout.PerformLayout();
        this.imageSizeLayout.ResumeLayout(false);
        this.imageSizeLayout.PerformLayout();
        ((ISupportInitialize) this.imageSizeLabel).EndInit();
        this.layoutImageCustomSize.ResumeLayout(false);
        this.layoutImageCustomSize.PerformLayout();
        this.imageFormatLayout.ResumeLayout(false);
        ((ISupportInitialize) this.imageFormatLabel).EndInit();
        this.imageTypeLayout.ResumeLayout(false);
        ((ISupportInitialize) this.imageTypeLabel).EndInit();
        this.imageCountLayout.ResumeLayout(false);
        this.imageCountLayout.PerformLayout();
        ((ISupportInitialize) this.txImageCountMin).EndInit();
        ((ISupportInitialize) this.txImageCountMax).EndInit();
        this.filterApplyLayout.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
      }

      /// <summary>
      /// Measured size and source text of one menu item. As a class, it lets CalcMenuItemSizes
      /// widen the record stored in the cache in place.
      /// </summary>
      private class MenuItemCacheInfo
      {
        public MenuItemCacheInfo(string text, Size size)
        {
          this.Text = text;
          this.Size = size;
        }

        public string Text { get; set; }

        public Size Size { get; set; }
      }
    }
}
