using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Sims4.Common.Enums;
using Sims4.GameData.Component;
using Sims4.GameData.Enums;
using Sims4.GameData.PackageHelper;
using static Sims4.GameData.Package;
using Sims4.GameData.Resources;
using Sims4.UserData;
using SeldaZa.Windows.Forms;
using ImageViewer.Helpers;
using ImageViewer.Drawing;
using ResourceKey = Sims4.GameData.Component.ResourceKey;

namespace ImageViewer.Dialogs
{
    public partial class BuffsExtractorForm : Form
    {
        /// <summary>
        /// Resource type shared by all three searches; LoadContents pairs it with one of the group
        /// constants below and instance 0 to build the key it searches for.
        /// </summary>
        private const uint TuningSchemaType = 0x545AC67A;
        /// <summary>
        /// Group used for buffs, and also the fallback for any category index other than 1 or 2.
        /// </summary>
        private const uint BuffTuningGroup = 0x0017E8F6;
        private const uint TraitTuningGroup = 0x005FDD0C;
        private const uint AspirationTuningGroup = 0x0020FC6D;

        /// <summary>
        /// Builds the form, then replaces the designer's combo items with localized lists split on
        /// '|', so the order of entries in the data-types string must match the category switch in
        /// LoadContents (0 buffs, 1 traits, 2 aspirations).
        /// </summary>
        public BuffsExtractorForm()
        {
            InitializeComponent();
            // Theme is applied before the locale so that UpdateLocale only changes texts and does
            // not undo any colors.
            ApplyTheme();
            UpdateLocale();

            toolStrip1.Renderer = new FlatStripRenderer();

            cbDataTypes.Items.Clear();
            cbDataTypes.Items.AddRange(Strings.BE_DataTypes.Split('|'));
            cbDataGroups.Items.Clear();
            cbDataGroups.Items.AddRange(Strings.BE_DataBuffTypes.Split('|'));

            // Setting SelectedIndex raises the SelectedIndexChanged handlers, but ready is still
            // false here, so they return without loading anything.
            cbDataTypes.SelectedIndex = 0;
            cbDataGroups.SelectedIndex = 0;
            // Matches the combo selection set above, so the first load in OnShown reads buffs.
            currentCategory = 0;
            // Attaches the context menu in code; its Popup handler enables the commands only when
            // at least one row is selected.
            lvBuffItems.ContextMenu = contextMenu1;
        }

        /// <summary>
        /// Copies the current theme's colors onto the form and list view and lightens the two
        /// view-mode toolbar icons; with no current theme the designer colors stay.
        /// </summary>
        private void ApplyTheme()
        {
            ImageViewer.Themes.Theme theme = Themes.Theme.CurrentTheme;
            if (theme != null)
            {
                BackColor = theme.MainColor;
                ForeColor = theme.ForeColor;
                if (theme == Themes.Theme.CurrentTheme)
                {
                    lvBuffItems.BorderStyle = BorderStyle.None;
                    // A percent of 0.3 adds roughly 30 percent of full intensity to each color
                    // channel, so a black pixel ends up as about (76, 76, 76) with its alpha
                    // unchanged.
                    toDetailsMode.Image = ImageBlackToWhite(Properties.Resources.TitleModeIcons_Gray2c, 0.3f);
                    toIconMode.Image = ImageBlackToWhite(Properties.Resources.TitleModeIcons_Gray1, 0.3f);
                }
                lvBuffItems.BackColor = theme.EditColor;
                lvBuffItems.ForeColor = theme.ForeColor;
            }
        }

        /// <summary>
        /// Pushes localized texts onto the form, columns, menu items and options; the Pack column
        /// header keeps its designer text.
        /// </summary>
        private void UpdateLocale()
        {
            lvBuffItems.BeginUpdate();

            this.Text = Strings.TOOLS_ExtractBuffs;

            // The status string holds '|'-separated forms; the first form is used for a count of
            // zero or one, so the label reads as zero items found before anything is loaded.
            lbItemCount.Text = string.Format(Strings.Status_XItemsFound.Split('|')[0], 0);
            columnHeader1.Text = Strings.Col_Name;
            columnHeader2.Text = Strings.Col_Title;
            columnHeader3.Text = Strings.Col_Desc;
            columnHeader4.Text = Strings.Col_Effect;
            columnHeader5.Text = Strings.Col_Note;
            columnHeader7.Text = Strings.Col_ID;
            lvBuffItems.EndUpdate();

            searchBox.PlaceholderText = Strings.Hint_Search;
            toIconMode.Text = Strings.View_LargeIcons;
            toDetailsMode.Text = Strings.View_Details;
            miSaveImageAs.Text = Strings.Cmd_SaveImageAs;
            miCopyName.Text = Strings.Cmd_CopyName;
            miCopyAll.Text = Strings.Cmd_CopyItems;
            lbTextFormatCaption.Text = Strings.Icon_FormatCaption;
            cbTextFormatEnabled.Text = Strings.Icon_FormatEnabled;
            cbTextFormatGeneric.Text = Strings.Icon_FormatGeneric;
        }

        /// <summary>
        /// Returns a new 32-bit premultiplied bitmap of the same size in which a constant is added
        /// to the red, green and blue channels of every pixel; the source image is not changed.
        /// </summary>
        private Image ImageBlackToWhite(Image image, float percent = 0.45f)
        {
            Rectangle imageRect = new Rectangle(Point.Empty, image.Size);
            Image newImage = new Bitmap(imageRect.Width, imageRect.Height, PixelFormat.Format32bppPArgb);
            Graphics graphics = Graphics.FromImage(newImage);
            using (ImageAttributes ImgAtt = new ImageAttributes())
            {
                // The first four rows are the identity, and the fifth row is the translation row,
                // which adds percent to R, G and B and nothing to alpha; channels are clamped at
                // full intensity, so white stays white.
                ColorMatrix ColorMatrix = new ColorMatrix(new float[][] {   new float[5] { 1f, 0f, 0f, 0f, 0f },
                                                                            new float[5] { 0f, 1f, 0f, 0f, 0f },
                                                                            new float[5] { 0f, 0f, 1f, 0f, 0f },
                                                                            new float[5] { 0f, 0f, 0f, 1f, 0f },
                                                                            new float[5] { percent, percent, percent, 0f, 1f } });
                ImgAtt.SetColorMatrix(ColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                //Draw the image
                graphics.DrawImage(image, imageRect, imageRect.Location.X, imageRect.Location.Y, imageRect.Width, imageRect.Height, GraphicsUnit.Pixel, ImgAtt);
            }
            return newImage;
        }

        /// <summary>
        /// Loading runs here rather than in the constructor so the window is already on screen;
        /// DoEvents lets it paint before the blocking scan of the game files starts.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.DoEvents();
            LoadContents();
            // Set only after the first load, so the combo selections made inside LoadContents do
            // not start a second load or filter.
            ready = true;
        }

        /// <summary>
        /// Values read from a trait table's "trait_type" column are cast straight to this enum and
        /// used as the trait group; Invalid has all 64 bits set.
        /// </summary>
        public enum TraitType : ulong
        {
            Personality = 0x0,
            GamePlay = 0x1,
            WalkStyle = 0x2,
            unk3 = 0x3,
            Hidden = 0x4,
            Death = 0x5,
            Aspiration = 0x6,
            TailStyle = 0x7,
            GenderOptions = 0x8,
            Phone = 0x9,
            ChildhoodPhase = 0xA,
            reserved7 = 0xB,
            PrimaryAspiration = 0x1000,
            Invalid = 0xFFFFFFFFFFFFFFFF
        }

        /// <summary>
        /// Common data for every list row: identity, texts, icon resource keys and pack; Group
        /// decides which entry of the group combo the item falls under.
        /// </summary>
        private abstract class BaseItem
        {
            public override string ToString()
            {
                return Name;
            }

            public ulong Id { get; set; }

            public string Name { get; set; }
            public string DisplayName { get; set; }
            public string Description { get; set; }

            public ResourceKey IconKey { get; set; }
            public Image Icon { get; private set; }
            public ResourceKey IconHotKey { get; set; }
            public Image IconHot { get; set; }

            public ResourceKey LargeIconKey { get; set; }
            public Image LargeIcon { get; private set; }
            public ResourceKey LargeIconHotKey { get; set; }
            public Image LargeIconHot { get; set; }

            public GamePackID Pack { get; set; }

            public string Source { get; set; }

            /// <summary>
            /// Default group is a boxed zero; aspirations keep it, but LoadContents collects no
            /// groups for them, so their combo only offers the "all" entry.
            /// </summary>
            public virtual object Group { get { return 0; } }
        }

        private class BuffItem : BaseItem
        {
            /// <summary>
            /// Title is another name for DisplayName, so the search, the Title column and its sort
            /// see the buff_name value.
            /// </summary>
            public string Title { get { return DisplayName; } set { DisplayName = value; } }
            public uint Effect { get; set; }
            public string Note { get; set; }
            /// <summary>
            /// Holds the value of the mood_type reference, which becomes the buff's group; it stays
            /// null when the table has no such column.
            /// </summary>
            public object MoodType { get; set; }

            public override object Group { get { return MoodType; } }
        }

        private class TraitItem : BaseItem
        {
            public TraitType TraitType { get; set; }
            public SimAge Age { get; set; }
            public TagCategory[] Tags { get; set; }
            public SpecieType Species { get; set; }

            public override object Group { get { return TraitType; } }
        }

        private class AspirationItem : BaseItem
        {
        }

        /// <summary>
        /// Every item of the current category, sorted by name; FilterContents always starts from
        /// this list.
        /// </summary>
        private List<BaseItem> buffitems;
        /// <summary>
        /// Items left after the group filter, in name order; the text search always starts from
        /// this list, so clearing the search brings back the group-filtered rows.
        /// </summary>
        private List<BaseItem> preFilteredItems;
        /// <summary>
        /// What the list view shows: virtual row index i maps to displayedItems[i], and every cache
        /// below is only valid for its current order.
        /// </summary>
        private List<BaseItem> displayedItems;
        /// <summary>
        /// Sorted distinct groups; combo index n (n &gt; 0) maps to groupItems[n - 1] because combo
        /// index 0 is the "all" entry.
        /// </summary>
        private List<object> groupItems;
        /// <summary>
        /// Thumbnail per displayed row index; a key stored with a null value means a lookup already
        /// failed, and DrawItem then draws nothing.
        /// </summary>
        private Dictionary<int, Image> contentImageCache;
        /// <summary>
        /// Thumbnail per icon key, so rows sharing an icon reuse one decoded image; like
        /// contentImageCache it can store null for a key that could not be found or decoded.
        /// </summary>
        private Dictionary<ResourceKeyInstanceFirst, Image> singletonImageCache;

        private bool ready;
        private int currentCategory;
        private int currentGroup;
        /// <summary>
        /// 0 means ascending and -1 descending; the column click toggles it with the bitwise
        /// complement.
        /// </summary>
        private int sortDirection;
        private int sortColumn;
        /// <summary>
        /// 64x64 in details view and 128x128 in large-icon view; icons larger than this are scaled
        /// down and DrawItem lays thumbnails out with it.
        /// </summary>
        private Size thumbnailSize = new Size(64, 64);

        /// <summary>
        /// Finds every tuning resource of the current category in all game directories, parses each
        /// one into items, rebuilds the group combo and resets filters, sorting and caches; it runs
        /// on the UI thread and blocks until the scan finishes.
        /// </summary>
        private void LoadContents()
        {
            lvBuffItems.BeginUpdate();
            // Emptying the virtual list first stops the list view from asking for rows of the old
            // lists while they are being replaced.
            lvBuffItems.VirtualListSize = 0;
            List<BaseItem> tempitems = new List<BaseItem>(4000);
            // Full instance ids already seen; a resource whose id repeats in a later package is
            // skipped, so the first one in the finder's enumeration order wins.
            HashSet<ulong> ids = new HashSet<ulong>();
            uint schemaGroup;

            switch (currentCategory)
            {
                case 1:
                    schemaGroup = TraitTuningGroup;
                    break;

                case 2:
                    schemaGroup = AspirationTuningGroup;
                    break;

                default:
                    schemaGroup = BuffTuningGroup;
                    break;
            }
            // Search key made of the shared type, the category group and instance 0; it is passed
            // as both key and mask to FindAllWithMask below.
            Sims4.GameData.PackageHelper.ResourceKey schemaId = new Sims4.GameData.PackageHelper.ResourceKey(TuningSchemaType, schemaGroup, 0);

            // Distinct group values met while parsing, later sorted to fill the group combo.
            HashSet<object> setIds = new HashSet<object>();

            IEnumerable<ResourceReference> allBuffResources = ResourceFinder3.Default.FindAllWithMask(GameDirectories.All, schemaId, schemaId);
            int rowCount;
            DataParser parser;
            TableData table;
            Schema schema;

            foreach (ResourceReference resource in allBuffResources)
            {
                ulong id = resource.Entry.FullInstance;
                object value;
                if (!ids.Contains(id))
                {
                    ids.Add(id);
                    using (Stream stream = resource.GetResource())
                    {
                        parser = DataParser.Open(stream);

                        // Only the first table of each resource is read; every row of it becomes
                        // one item named after the table, so a table with several rows gives
                        // several items with the same name and id.
                        table = parser.TableData[0];
                        schema = parser.Tables[0].Schema;
                        rowCount = table.Row.Length;
                        for (int j = 0; j < rowCount; j++)
                        {
                            // The category's group constant picks the item type and which column
                            // names are mapped; columns not named in a switch are ignored.
                            if (schemaGroup == BuffTuningGroup)
                            {
                                BuffItem buffitem = new BuffItem() { Name = parser.Tables[0].Name, Id = id, Source = resource.Source.Path, };
                                tempitems.Add(buffitem);
                                for (uint k = 0u; k < schema.NumColumns; k++)
                                {
                                    string name = schema.Columns[k].Name;

                                    // A row's value is an object array indexed by column position,
                                    // so k picks the cell that matches schema column k.
                                    value = ((object[])table.Row[j].Value)[k];
                                    switch (name)
                                    {
                                        case "audio_sting_on_remove":
                                        case "audio_sting_on_add":
                                        case "ui_sort_order":
                                            break;
                                        case "icon":
                                            // The cell is cast straight to the instance-first key
                                            // type, so the icon column must hold such a key for
                                            // this cast to succeed.
                                            buffitem.IconKey = (ResourceKeyInstanceFirst)value;
                                            break;
                                        case "icon_highlight":
                                            buffitem.IconHotKey = (ResourceKeyInstanceFirst)value;
                                            break;
                                        case "buff_description":
                                            // Text cells go through GetDataValue, which turns
                                            // localization keys into the game's string; other cell
                                            // types come back as their quoted or plain text form.
                                            buffitem.Description = GetDataValue(value) as string;
                                            break;
                                        case "buff_name":
                                            buffitem.Title = GetDataValue(value) as string;
                                            break;
                                        case "mood_weight":
                                            buffitem.Effect = (uint)value;
                                            break;
                                        case "timeout_string":
                                            buffitem.Note = GetDataValue(value) as string;
                                            break;
                                        case "mood_type":
                                            // The reference's Value, not the reference itself, is
                                            // stored, so items are grouped and compared by that
                                            // value.
                                            buffitem.MoodType = ((DataParser.TableSetReference)value).Value;
                                            break;
                                    }
                                }
                                setIds.Add(buffitem.MoodType);
                            }
                            else if (schemaGroup == TraitTuningGroup)
                            {
                                TraitItem buffitem = new TraitItem() { Name = parser.Tables[0].Name, Id = id, Source = resource.Source.Path };
                                tempitems.Add(buffitem);
                                for (uint k = 0u; k < schema.NumColumns; k++)
                                {
                                    string name = schema.Columns[k].Name;

                                    value = ((object[])table.Row[j].Value)[k];
                                    switch (name)
                                    {
                                        case "species":
                                        case "cas_idle_asm_key":
                                        case "ui_category":
                                        case "trait_origin_description":
                                        case "conflicting_traits":
                                        case "genders":
                                        case "cas_trait_asm_param":
                                        case "cas_idle_asm_state":
                                            break;
                                        case "icon":
                                            buffitem.IconKey = (ResourceKeyInstanceFirst)value;
                                            break;
                                        case "icon_highlight":
                                            buffitem.IconHotKey = (ResourceKeyInstanceFirst)value;
                                            break;
                                        case "trait_description":
                                            buffitem.Description = GetDataValue(value) as string;
                                            break;
                                        case "display_name":
                                            buffitem.DisplayName = GetDataValue(value) as string;
                                            break;
                                        case "trait_type":
                                            buffitem.TraitType = (TraitType)value;
                                            break;
                                        // Both icon_highlight and cas_selected_icon write
                                        // IconHotKey, so whichever of the two comes later in the
                                        // schema's column order sets the value.
                                        case "cas_selected_icon": buffitem.IconHotKey = (ResourceKeyInstanceFirst)value; break;
                                    }
                                }
                                // Every trait adds its type to the set, including types the enum
                                // does not name.
                                setIds.Add(buffitem.TraitType);
                            }
                            else if (schemaGroup == AspirationTuningGroup)
                            {
                                AspirationItem buffitem = new AspirationItem { Name = parser.Tables[0].Name, Id = id, Source = resource.Source.Path };
                                tempitems.Add(buffitem);
                                for (uint k = 0u; k < schema.NumColumns; k++)
                                {
                                    string name = schema.Columns[k].Name;

                                    value = ((object[])table.Row[j].Value)[k];
                                    switch (name)
                                    {
                                        case "mood_asm_param":
                                        case "primary_trait":
                                        case "is_hidden_unlockable":
                                        case "reward":
                                        case "aspirations":
                                        case "category":
                                            break;
                                        case "display_text":
                                            buffitem.DisplayName = GetDataValue(value) as string;
                                            break;
                                        case "description_text":
                                            buffitem.Description = GetDataValue(value) as string;
                                            break;
                                        case "icon":
                                            buffitem.IconKey = (ResourceKeyInstanceFirst)value;
                                            break;
                                        case "icon_high_res":
                                            buffitem.LargeIconKey = (ResourceKeyInstanceFirst)value;
                                            break;
                                    }
                                }
                            }

                            // Takes the name of the folder that holds the package file; for
                            // example a package in a folder named "Client" yields "Client".
                            string pname = Path.GetFileName(Path.GetDirectoryName(resource.Source.Path));
                            // Applied to the item just added for this row; packages in the
                            // "Client" or "Simulation" folders count as the base game, any other
                            // folder name is looked up as a pack id.
                            tempitems[tempitems.Count - 1].Pack = Sims4.Common.Pack.GetPackID((pname == "Client" || pname == "Simulation") ? "Base" : pname);
                        }
                    }
                }
            }
            List<object> sortGroups = new List<object>(setIds);
            // Sorted with the default comparer, so the group values must be mutually comparable;
            // enum values sort by their numeric value.
            sortGroups.Sort();

            // Sort state goes back to column 0 ascending, which matches the name order applied on
            // the next line.
            sortDirection = 0;
            sortColumn = 0;

            // OrderBy is stable, so items with equal names keep their scan order.
            List<BaseItem> sortItems = tempitems.OrderBy(k => k.Name).ToList();
            preFilteredItems = displayedItems = sortItems;
            // Chooses the '|'-separated status form by count: 0 or 1 item uses the first form, 2
            // or more use the second, and the count is formatted into it.
            lbItemCount.Text = string.Format(Strings.Status_XItemsFound.Split(new char[] { '|' }, 2)[displayedItems.Count > 1 ? 1 : 0], displayedItems.Count);

            cbDataGroups.BeginUpdate();
            groupItems = sortGroups;
            cbDataGroups.Items.Clear();
            // The "all" entry always sits at combo index 0, so the combo never ends up empty.
            cbDataGroups.Items.Add(Strings.All);
            cbDataGroups.Items.AddRange(sortGroups.ToArray());
            // Setting index 0 raises the group handler, which does nothing because currentGroup is
            // already 0 after a category change or ready is still false on the first load.
            if (cbDataGroups.Items.Count > 0) cbDataGroups.SelectedIndex = 0;
            // The combo is enabled only when at least one real group was collected, so aspirations
            // leave it disabled.
            cbDataGroups.Enabled = groupItems.Count > 0;
            cbDataGroups.EndUpdate();

            buffitems = sortItems;

            // Old rows and thumbnails refer to indices of the previous list, so all three caches
            // are replaced before the list view asks for rows again.
            lvcontentCache = null;
            contentImageCache = new Dictionary<int, Image>(displayedItems.Count);
            singletonImageCache = new Dictionary<ResourceKeyInstanceFirst, Image>();
            // Setting the virtual size makes the list view request rows 0 to count - 1 through the
            // retrieve and cache events.
            lvBuffItems.VirtualListSize = displayedItems.Count;
            lvBuffItems.EndUpdate();
            searchBox.Enabled = displayedItems.Count > 0;
            // Re-runs a search that was already typed, so switching category keeps the text filter
            // applied to the new items.
            if (searchBox.Enabled && searchBox.Text.Length > 0) searchBox.InvokeLaunchSearch();
        }

        /// <summary>
        /// Rebuilds the group-filtered list from buffitems for the selected group and resets
        /// sorting and caches; -1 means no group is selected.
        /// </summary>
        private void FilterContents()
        {
            if (currentGroup == -1) return;
            lvBuffItems.BeginUpdate();
            try
            {
                sortDirection = 0;
                sortColumn = 0;
                // Group index 0 keeps every item; for example index 3 keeps items whose Group
                // equals groupItems[2], compared with Equals on the boxed values.
                displayedItems = preFilteredItems = (currentGroup > 0 ? buffitems.Where(k => k.Group.Equals(groupItems[currentGroup - 1])).ToList() : buffitems);
                lbItemCount.Text = string.Format(Strings.Status_XItemsFound.Split(new char[] { '|' }, 2)[displayedItems.Count > 1 ? 1 : 0], displayedItems.Count);
                lvcontentCache = null;
                contentImageCache = new Dictionary<int, Image>(displayedItems.Count);
                singletonImageCache = new Dictionary<ResourceKeyInstanceFirst, Image>();
            }
            catch { }
            // Runs even if the filter threw, so the list view stays in step with whatever
            // displayedItems holds.
            lvBuffItems.VirtualListSize = displayedItems.Count;
            lvBuffItems.EndUpdate();
        }

        /// <summary>
        /// Narrows preFilteredItems to items whose Name, DisplayName or Description contains the
        /// text, ignoring case with invariant-culture rules; empty or whitespace-only text restores
        /// the full group-filtered list.
        /// </summary>
        private void FilterContentByText(string s)
        {
            lvBuffItems.BeginUpdate();
            try
            {
                if (string.IsNullOrWhiteSpace(s))
                {
                    displayedItems = preFilteredItems;
                }
                else
                {
                    // A null DisplayName or Description counts as no match through the ?? -1; for
                    // example "sad" matches names or titles containing "Sad" or "SADNESS".
                    displayedItems = preFilteredItems.Where(k =>
                        k.Name.IndexOf(s, 0, StringComparison.InvariantCultureIgnoreCase) != -1 ||
                        (k.DisplayName?.IndexOf(s, 0, StringComparison.InvariantCultureIgnoreCase) ?? -1) != -1 ||
                        (k.Description?.IndexOf(s, 0, StringComparison.InvariantCultureIgnoreCase) ?? -1) != -1
                    ).ToList();
                }
                lbItemCount.Text = string.Format(Strings.Status_XItemsFound.Split(new char[] { '|' }, 2)[displayedItems.Count > 1 ? 1 : 0], displayedItems.Count);
                // Filtering changes which item sits at each index, so the row cache and both image
                // caches are dropped.
                lvcontentCache = null;
                contentImageCache = new Dictionary<int, Image>(displayedItems.Count);
                singletonImageCache = new Dictionary<ResourceKeyInstanceFirst, Image>();
            }
            catch { }
            lvBuffItems.VirtualListSize = displayedItems.Count;
            lvBuffItems.EndUpdate();
        }

        private object[] GetVectorValue(TableData table, DataParser.VectorReference value)
        {
            return new object[] { };
        }

        /// <summary>
        /// Turns a table cell into display text: null becomes "NULL", a char is single-quoted with
        /// NUL characters written as \0, a string is wrapped in double quotes, and a localization
        /// key is looked up in the game's string tables.
        /// </summary>
        private object GetDataValue(object value)
        {
            if (value == null)
            {
                return "NULL";
            }
            if (value is char)
            {
                return "'" + (value.ToString()).Replace("\0", "\\0") + "'";
            }
            if (value is string)
            {
                return "\"" + value + "\"";
            }
            if (value is LocalizationKey)
            {
                // An unknown localization key gives an empty string instead of null, so the text
                // columns and tooltip skip it.
                return LocaleStringFinder3.GetString(((LocalizationKey)value).Key) ?? "";
            }
            if (value is Sims4.GameData.Resources.DataParser.VectorReference || value is Sims4.GameData.Resources.DataParser.StringReference || value is ValueType)
            {
                return value.ToString();
            }
            return value.ToString();
        }

        /// <summary>
        /// Row index held by lvcontentCache[0]; only meaningful while lvcontentCache is not null.
        /// </summary>
        private int firstItem = 0;
        private ListViewItem[] lvcontentCache;

        #region On ListView Event Methods

        /// <summary>
        /// Serves a row from the prebuilt cache when its index falls inside the cached range, and
        /// otherwise builds it on demand with CreateItem.
        /// </summary>
        private void listViewAeroNew1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            if (e.Item == null)
            {
                // For example with firstItem 10 and a cache of 16 rows, indices 10 to 25 come from
                // the cache and index 26 is built fresh.
                if (lvcontentCache != null && e.ItemIndex >= firstItem && e.ItemIndex < firstItem + lvcontentCache.Length)
                {
                    e.Item = lvcontentCache[e.ItemIndex - firstItem];
                }
                else
                {
                    e.Item = CreateItem(e.ItemIndex);
                }
            }
        }

        /// <summary>
        /// Prebuilds the rows for the range the list view is about to show; if the range already
        /// sits inside the current cache, nothing is rebuilt.
        /// </summary>
        private void listViewAeroNew1_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
        {
            if (lvcontentCache != null && e.StartIndex >= firstItem && e.EndIndex <= firstItem + lvcontentCache.Length)
            {
                return;
            }

            firstItem = e.StartIndex;
            // StartIndex 10 and EndIndex 25 give 16 rows, with slot 0 holding row 10.
            int length = e.EndIndex - e.StartIndex + 1; // indexes are inclusive
            lvcontentCache = new ListViewItem[length];

            int index = 0;

            for (int i = 0; i < length; i++)
            {
                index = (i + firstItem);
                // CreateItem also decodes each row's thumbnail, so this loop fills
                // contentImageCache for the whole visible range.
                lvcontentCache[i] = CreateItem(index);
            }
        }

        private void listViewAeroNew1_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
        {
        }

        /// <summary>
        /// Paints a row's thumbnail from contentImageCache; rows whose icon was never decoded or
        /// failed to decode get no image drawn.
        /// </summary>
        private void listViewAeroNew1_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if (contentImageCache.TryGetValue(e.ItemIndex, out Image image))
            {
                if (image != null)
                {
                    Rectangle bounds = e.Bounds;
                    // Shrinks the bounds by 3 pixels on each side; for example a 900x70 row at
                    // (0,0) becomes 894x64 at (3,3).
                    bounds.Inflate(-3, -3);
                    if (lvBuffItems.View == View.Details)
                    {
                        // In details view the picture is confined to a thumbnail-sized square at
                        // the row's left, which sits in front of the first column's text.
                        bounds.Width = thumbnailSize.Width;
                        bounds.Height = thumbnailSize.Height;
                    }
                    else
                    {
                        // In icon view the full width is kept so the image is centred horizontally
                        // above the label, with its height limited to the 128-pixel thumbnail.
                        bounds.Height = thumbnailSize.Height;
                    }
                    e.Graphics.DrawImageCentered(image, bounds);
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds the list row for displayedItems[itemIndex] with its cell texts and a multi-line
        /// tooltip, and decodes the row's thumbnail as a side effect.
        /// </summary>
        private ListViewItem CreateItem(int itemIndex)
        {
            BaseItem si = displayedItems[itemIndex];
            // Current header texts serve as tooltip labels, so the tooltip follows the localized
            // column names.
            String[] values = new String[] { columnHeader1.Text, columnHeader2.Text, columnHeader3.Text, columnHeader4.Text, columnHeader5.Text, columnHeader6.Text, columnHeader7.Text };
            bool textFormatEnabled = cbTextFormatEnabled.Checked;
            // Generic formatting only applies while formatting itself is enabled.
            bool textFormatGeneric = textFormatEnabled && cbTextFormatGeneric.Checked;
            // Effect and Note cells are left null here; buff effect and note only appear in the
            // tooltip.
            String[] content = new String[]{
                    si.Name,
                    textFormatEnabled ? StringTableFormater.Format(si.DisplayName, null, textFormatGeneric) : si.DisplayName,
                    textFormatEnabled ? StringTableFormater.Format(si.Description, null, textFormatGeneric) : si.Description,
                    null,
                    null,
                    si.Pack.ToString(),
                    "0x" + si.Id.ToString("x16")
            };

            // Building tooltip caption
            StringBuilder ttt = new StringBuilder(si.Name).AppendLine();
            // Each tooltip line is added only when its value is not blank.
            if (!String.IsNullOrWhiteSpace(content[1])) ttt.AppendLine(values[1] + ": " + content[1]);
            if (!String.IsNullOrWhiteSpace(content[2])) ttt.AppendLine(values[2] + ": " + content[2]);
            if (si is BuffItem bi)
            {
                if (bi.Effect != 0) ttt.AppendLine(values[3] + ": " + bi.Effect);
                if (!String.IsNullOrWhiteSpace(bi.Note)) ttt.AppendLine(values[4] + ": " + bi.Note);
            }
            // The pack line is left out for base-game items and the id line for an id of 0.
            if (si.Pack != GamePackID.Base) ttt.AppendLine(values[5] + ": " + content[5]);
            if (si.Id != 0) ttt.AppendLine(values[6] + ": " + content[6]);

            // Create item
            ListViewItem lvi = new ListViewItem(content);
            lvi.Name = si.Name;
            lvi.ToolTipText = ttt.ToString();
            // Lets each subitem keep its own style instead of copying the item's colors and font.
            lvi.UseItemStyleForSubItems = false;

            // Decoding here means a thumbnail exists in contentImageCache by the time DrawItem
            // paints this row.
            ExtractImage(itemIndex, si);

            return lvi;
        }

        /// <summary>
        /// Decodes the icon for one row and stores a thumbnail, or null on failure, under both the
        /// row index and the icon key, so each icon is read and decoded at most once per cache
        /// generation.
        /// </summary>
        private void ExtractImage(int itemIndex, BaseItem item)
        {
            // Items without an icon key never get a cache entry, so DrawItem finds nothing and
            // draws no image.
            if (item.IconKey.IsEmpty) return;
            if (item.Icon != null) return;
            if (!contentImageCache.ContainsKey(itemIndex))
            {
                // Another row with the same icon already decoded it; the shared image, or the
                // cached null, is reused.
                if (singletonImageCache.TryGetValue(item.IconKey, out Image img))
                {
                    contentImageCache[itemIndex] = img;
                    return;
                }

                ResourceReference resource = ResourceFinder3.Default.Find(GameDirectories.All, (Sims4.GameData.PackageHelper.ResourceKey)item.IconKey).FirstOrDefault();
                IndexEntry indexEntry;
                if (resource == null)
                {
                    // A key with no resource is remembered as null in both caches so it is not
                    // searched for again.
                    contentImageCache[itemIndex] = null;
                    singletonImageCache[item.IconKey] = null;
                    return;
                }
                else
                {
                    indexEntry = resource.Entry;
                }

                // Entries with compression type 65504 or a non-image resource type store nothing,
                // so the same search runs again the next time this row is built.
                if ((int)indexEntry.mnCompressionType != 65504 && ImageUtility.IsImage(indexEntry.mType))
                {
                    Image img0, img1;
                    Size size;
                    Stream stream = resource.GetResource();
                    switch (ImageUtility.GetImageFormat(indexEntry.mType))
                    {
                        case Enums.ImageFormat.DDS:
                            try
                            {
                                DDSFile ddsFile = DDSFile.LoadFrom(stream);
                                // A DDS with more than one image is asked for a thumbnail-sized
                                // image, otherwise its first image is taken as is.
                                img0 = ddsFile.ImageCount > 1 ? ddsFile.GetImage(thumbnailSize, enlarge: true) : ddsFile.GetImage(0);
                                size = new Size(ddsFile.Width, ddsFile.Height);
                                // The size checked is the file's declared width and height, not
                                // the size of the image picked above; only icons larger than the
                                // thumbnail in some dimension are rescaled.
                                if (size.Width > thumbnailSize.Width || size.Height > thumbnailSize.Height)
                                {
                                    Size newSize = ImageStretcher.CalcDrawingSize(size, thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                                    img1 = AdjustImage(img0, newSize, ImageStretchMode.UniformToFill);
                                }
                                else
                                {
                                    // Smaller icons are copied at their own size into 32-bit
                                    // premultiplied format.
                                    img1 = (img0 as Bitmap).Clone(new Rectangle(Point.Empty, size), PixelFormat.Format32bppPArgb);
                                }
                                contentImageCache[itemIndex] = img1;
                                singletonImageCache[item.IconKey] = img1;
                            }
                            catch
                            {
                                contentImageCache[itemIndex] = null;
                                singletonImageCache[item.IconKey] = null;
                            }
                            break;

                        case Enums.ImageFormat.PNG:
                            img0 = Image.FromStream(stream);
                            size = img0.Size;
                            if (size.Width > thumbnailSize.Width || size.Height > thumbnailSize.Height)
                            {
                                Size newSize = ImageStretcher.CalcDrawingSize(size, thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                                img1 = AdjustImage(img0, newSize, ImageStretchMode.UniformToFill);
                            }
                            else
                            {
                                // Small PNGs are cached as decoded, without a copy.
                                img1 = img0;
                            }
                            contentImageCache[itemIndex] = img1;
                            singletonImageCache[item.IconKey] = img1;
                            break;

                        case Enums.ImageFormat.JPGAlfa:
                            img0 = Utility.LoadImageWithAlpha(stream);
                            size = img0.Size;
                            if (size.Width > thumbnailSize.Width || size.Height > thumbnailSize.Height)
                            {
                                Size newSize = ImageStretcher.CalcDrawingSize(size, thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                                img1 = AdjustImage(img0, newSize, ImageStretchMode.UniformToFill);
                            }
                            else
                            {
                                img1 = img0;
                            }
                            contentImageCache[itemIndex] = img1;
                            singletonImageCache[item.IconKey] = img1;
                            break;

                        case Enums.ImageFormat.RLE:
                            RLETexture rLE = new RLETexture();
                            rLE.Parse(stream);
                            // The RLE texture is asked for an image at thumbnail size, and it is
                            // rescaled below only if it still comes back larger.
                            img0 = rLE.GetImage(thumbnailSize);
                            size = new Size(img0.Width, img0.Height);
                            if (size.Width > thumbnailSize.Width || size.Height > thumbnailSize.Height)
                            {
                                Size newSize = ImageStretcher.CalcDrawingSize(size, thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                                img1 = AdjustImage(img0, newSize, ImageStretchMode.UniformToFill);
                            }
                            else
                            {
                                img1 = (img0 as Bitmap).Clone(new Rectangle(Point.Empty, size), PixelFormat.Format32bppPArgb);
                            }
                            contentImageCache[itemIndex] = img1;
                            singletonImageCache[item.IconKey] = img1;
                            break;

                        default:
                            // An image type with no decoder here is cached as null so it is not
                            // retried.
                            contentImageCache[itemIndex] = null;
                            singletonImageCache[item.IconKey] = null;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Decodes an item's icon for saving, at full size unless allowResize is true; it returns
        /// null when the resource is missing, is skipped for its compression type or image type, or
        /// a DDS fails to decode.
        /// </summary>
        private Image ExtractFinalImage(int itemIndex, BaseItem item, bool allowResize = false)
        {
            ResourceReference resource = ResourceFinder3.Default.Find(GameDirectories.All, (Sims4.GameData.PackageHelper.ResourceKey)item.IconKey).FirstOrDefault();
            IndexEntry indexEntry;
            if (resource == null)
            {
                return null;
            }
            else
            {
                indexEntry = resource.Entry;
            }

            if ((int)indexEntry.mnCompressionType != 65504 && ImageUtility.IsImage(indexEntry.mType))
            {
                Image img0, img1;
                Size size;
                Stream stream = resource.GetResource();
                switch (ImageUtility.GetImageFormat(indexEntry.mType))
                {
                    case Enums.ImageFormat.DDS:
                        try
                        {
                            DDSFile ddsFile = DDSFile.LoadFrom(stream);
                            // Without allowResize the first DDS image is always used and copied at
                            // the file's declared size.
                            img0 = ddsFile.ImageCount > 1 && allowResize ? ddsFile.GetImage(thumbnailSize, enlarge: true) : ddsFile.GetImage(0);
                            size = new Size(ddsFile.Width, ddsFile.Height);
                            if (allowResize && (size.Width > thumbnailSize.Width || size.Height > thumbnailSize.Height))
                            {
                                Size newSize = ImageStretcher.CalcDrawingSize(size, thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                                img1 = AdjustImage(img0, newSize, ImageStretchMode.UniformToFill);
                            }
                            else
                            {
                                img1 = (img0 as Bitmap).Clone(new Rectangle(Point.Empty, size), PixelFormat.Format32bppPArgb);
                            }
                            // The copy made above owns its pixels, so the decoded image and the
                            // DDS file can be disposed before returning.
                            img0.Dispose();
                            ddsFile.Dispose();
                            return img1;
                        }
                        catch { break; }

                    case Enums.ImageFormat.PNG:
                        img0 = Image.FromStream(stream);
                        size = img0.Size;
                        if (allowResize && (size.Width > thumbnailSize.Width || size.Height > thumbnailSize.Height))
                        {
                            Size newSize = ImageStretcher.CalcDrawingSize(size, thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                            img1 = AdjustImage(img0, newSize, ImageStretchMode.UniformToFill);
                        }
                        else
                        {
                            img1 = img0;
                        }
                        return img1;

                    case Enums.ImageFormat.JPGAlfa:
                        img0 = Utility.LoadImageWithAlpha(stream);
                        size = img0.Size;
                        if (allowResize && (size.Width > thumbnailSize.Width || size.Height > thumbnailSize.Height))
                        {
                            Size newSize = ImageStretcher.CalcDrawingSize(size, thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                            img1 = AdjustImage(img0, newSize, ImageStretchMode.UniformToFill);
                        }
                        else
                        {
                            img1 = img0;
                        }
                        return img1;

                    case Enums.ImageFormat.RLE:
                        RLETexture rLE = new RLETexture();
                        rLE.Parse(stream);
                        img0 = rLE.GetImage(thumbnailSize);
                        size = new Size(img0.Width, img0.Height);
                        if (allowResize && (size.Width > thumbnailSize.Width || size.Height > thumbnailSize.Height))
                        {
                            Size newSize = ImageStretcher.CalcDrawingSize(size, thumbnailSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                            img1 = AdjustImage(img0, newSize, ImageStretchMode.UniformToFill);
                        }
                        else
                        {
                            img1 = (img0 as Bitmap).Clone(new Rectangle(Point.Empty, size), PixelFormat.Format32bppPArgb);
                        }
                        return img1;
                }
            }

            return null;
        }

        /// <summary>
        /// Redraws an image into a new bitmap of constrainSize using ImageStretcher's UniformToFill
        /// size and offset with high-quality resampling; when the sizes already match or either
        /// constraint side is not positive, the original image is returned unchanged.
        /// </summary>
        private Image AdjustImage(Image image, Size constrainSize, ImageStretchMode stretchMode)
        {
            Size imageSize = image.Size;
            if (imageSize != constrainSize && constrainSize.Width > 0 && constrainSize.Height > 0)
            {
                Size drawingSize = ImageStretcher.CalcDrawingSize(imageSize, constrainSize, ImageStretchMode.UniformToFill, ImageStretchDirection.Both);
                Point zero = ImageStretcher.CalcDrawingOffset(drawingSize, constrainSize);

                Image newImage = new Bitmap(constrainSize.Width, constrainSize.Height, PixelFormat.Format32bppPArgb);
                using (Graphics g = Graphics.FromImage(newImage))
                {
                    g.Save();
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    using (ImageAttributes wrapMode = new ImageAttributes())
                    {
                        // Tiling with flipping gives the bicubic filter mirrored pixels beyond the
                        // edges instead of transparent ones, which keeps a faint semi-transparent
                        // border out of the scaled result.
                        wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                        g.DrawImage(image, new Rectangle(zero, drawingSize), 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, wrapMode);
                    }
                }

                return newImage;
            }
            return image;
        }

        #region View Mode
        /// <summary>
        /// Switches to large icons with 128-pixel thumbnails; every cached thumbnail was made for
        /// the old size, so all caches are replaced.
        /// </summary>
        private void toIconMode_Click(object sender, EventArgs e)
        {
            toIconMode.Checked = true;
            toDetailsMode.Checked = false;
            lvBuffItems.BeginUpdate();
            lvBuffItems.View = View.LargeIcon;
            lvBuffItems.LargeImageList = imLarge;
            lvBuffItems.StateImageList = imLinHeightFixLarge;
            lvBuffItems.SmallImageList = null;
            thumbnailSize = new Size(128, 128);
            lvcontentCache = null;
            // displayedItems may still be null if this runs before the first load, so capacity
            // falls back to 0.
            contentImageCache = new Dictionary<int, Image>(displayedItems?.Count ?? 0);
            singletonImageCache = new Dictionary<ResourceKeyInstanceFirst, Image>();
            lvBuffItems.EndUpdate();
        }

        /// <summary>
        /// Switches back to details view with 64-pixel thumbnails; in details view the row height
        /// follows the small image list, and its 64x70 image size leaves room for the thumbnails
        /// painted in DrawItem.
        /// </summary>
        private void toDetailsMode_Click(object sender, EventArgs e)
        {
            toDetailsMode.Checked = true;
            toIconMode.Checked = false;
            lvBuffItems.BeginUpdate();
            lvBuffItems.View = View.Details;
            lvBuffItems.LargeImageList = null;
            lvBuffItems.StateImageList = imSmall;
            lvBuffItems.SmallImageList = imLineHeightFix;
            thumbnailSize = new Size(64, 64);
            lvcontentCache = null;
            contentImageCache = new Dictionary<int, Image>(displayedItems?.Count ?? 0);
            singletonImageCache = new Dictionary<ResourceKeyInstanceFirst, Image>();
            lvBuffItems.EndUpdate();
        }
        #endregion

        #region Context Menu
        /// <summary>
        /// All three commands are enabled only while at least one row is selected.
        /// </summary>
        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            bool selected = lvBuffItems.SelectedIndices.Count > 0;
            miSaveImageAs.Enabled = selected;
            miCopyName.Enabled = selected;
            miCopyAll.Enabled = selected;
        }

        /// <summary>
        /// One selected row asks for a file name; several ask for a folder and write one PNG per
        /// row named from the item name and the icon instance as 16 lowercase hex digits, for
        /// example "name_0x00000000000000ff.png".
        /// </summary>
        private void miSaveImageAs_Click(object sender, EventArgs e)
        {
            if (lvBuffItems.SelectedIndices.Count == 1)
            {
                BaseItem si = displayedItems[lvBuffItems.SelectedIndex];
                SaveFileDialog sfd = new SaveFileDialog { FileName = si.Name + "_0x" + si.IconKey.Instance.ToString("x16"), Filter = Strings.Filter_PNGImages };
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    // Images are extracted at full size because allowResize keeps its default of
                    // false; a null result saves nothing, and the using block accepts null.
                    using (Image finalImage = ExtractFinalImage(lvBuffItems.SelectedIndex, si))
                    {
                        finalImage?.Save(sfd.FileName, ImageFormat.Png);
                    }
                }
            }
            else
            {
                SelectFolderDialog sfd = new SelectFolderDialog();
                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (int index in lvBuffItems.SelectedIndices)
                    {
                        BaseItem si = displayedItems[index];
                        using (Image finalImage = ExtractFinalImage(lvBuffItems.SelectedIndex, si))
                        {
                            finalImage?.Save(Path.Combine(sfd.SelectedPath, si.Name + "_0x" + si.IconKey.Instance.ToString("x16") + ".png"), ImageFormat.Png);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts the selected rows' names on the clipboard, one per line, with the trailing newline
        /// removed so pasting does not add an empty line.
        /// </summary>
        private void miCopyName_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            foreach (int index in lvBuffItems.SelectedIndices)
            {
                sb.AppendLine(displayedItems[index].Name ?? "");
            }
            while (sb.Length > 0 && (sb[sb.Length-1] == '\r' || sb[sb.Length - 1] == '\n'))
            {
                sb.Remove(sb.Length - 1, 1);
            }
            Clipboard.SetText(sb.ToString());
        }

        /// <summary>
        /// Copies a text block per selected row with fixed English labels and tab separators, using
        /// the same formatting options and the same omission rules as the tooltip, with a blank
        /// line between blocks.
        /// </summary>
        private void miCopyAll_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            bool textFormatEnabled = cbTextFormatEnabled.Checked;
            bool textFormatGeneric = textFormatEnabled && cbTextFormatGeneric.Checked;
            foreach (int index in lvBuffItems.SelectedIndices)
            {
                BaseItem si = displayedItems[index];
                String[] content = new String[]{
                    si.Name,
                    textFormatEnabled ? StringTableFormater.Format(si.DisplayName, null, textFormatGeneric) : si.DisplayName,
                    textFormatEnabled ? StringTableFormater.Format(si.Description, null, textFormatGeneric) : si.Description,
                    null,
                    null,
                    si.Pack.ToString(),
                    "0x" + si.Id.ToString("x16")
                };
                sb.AppendLine(":: " + si.Name + " ::");
                if (!String.IsNullOrWhiteSpace(content[1])) sb.AppendLine("Title:\t" + content[1]);
                if (!String.IsNullOrWhiteSpace(content[2])) sb.AppendLine("Desc:\t" + content[2]);
                if (si is BuffItem bi)
                {
                    if (bi.Effect != 0) sb.AppendLine("Effect:\t" + bi.Effect);
                    if (!String.IsNullOrWhiteSpace(bi.Note)) sb.AppendLine("Note:\t" + bi.Note);
                }
                if (si.Pack != GamePackID.Base) sb.AppendLine("Pack:\t" + content[5]);
                if (si.Id != 0) sb.AppendLine("Id:  \t" + content[6]);
                sb.AppendLine();
            }
            // Removes the final blank line and line break so the copied text ends with the last
            // field.
            while (sb.Length > 0 && (sb[sb.Length-1] == '\r' || sb[sb.Length - 1] == '\n'))
            {
                sb.Remove(sb.Length - 1, 1);
            }
            Clipboard.SetText(sb.ToString());
        }
        #endregion

        #region Combbox Filters
        /// <summary>
        /// Reloads only for a real change of category after the first load; resetting currentGroup
        /// to 0 first matches the "all" entry that LoadContents selects.
        /// </summary>
        private void cbDataTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ready && cbDataTypes.SelectedIndex != -1 && currentCategory != cbDataTypes.SelectedIndex)
            {
                currentCategory = cbDataTypes.SelectedIndex;
                currentGroup = 0;
                LoadContents();
            }
        }

        /// <summary>
        /// Refilters only after the first load and when the selected group index differs from the
        /// one already applied.
        /// </summary>
        private void cbDataGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ready && cbDataTypes.SelectedIndex != -1 && currentGroup != cbDataGroups.SelectedIndex)
            {
                currentGroup = cbDataGroups.SelectedIndex;
                FilterContents();
            }
        }
        #endregion

        #region Sorting
        /// <summary>
        /// Sorts displayedItems by the clicked column: clicking the current column reverses the
        /// order, another column starts ascending.
        /// </summary>
        private void lvBuffItems_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == sortColumn)
            {
                // Reverse the current sort direction for this column.
                sortDirection = ~sortDirection;
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                sortColumn = e.Column;
                // After a load the list is already name-ascending with sortColumn 0, so the first
                // click on Name gives descending (0 becomes -1) and a second gives ascending again
                // (-1 becomes 0).
                sortDirection = 0;
            }
            lvBuffItems.BeginUpdate();
            // Only Name, Title, Description, Pack and Id can be sorted; Effect and Note end the
            // update without changing anything.
            switch (e.Column)
            {
                case 0: //Nom
                    if (sortDirection == 0) displayedItems = displayedItems.OrderBy(k => k.Name).ToList(); else displayedItems = displayedItems.OrderByDescending(k => k.Name).ToList();
                    break;
                case 1: //Titre
                    if (sortDirection == 0) displayedItems = displayedItems.OrderBy(k => k.DisplayName).ToList(); else displayedItems = displayedItems.OrderByDescending(k => k.DisplayName).ToList();
                    break;
                case 2: // description
                    if (sortDirection == 0) displayedItems = displayedItems.OrderBy(k => k.Description).ToList(); else displayedItems = displayedItems.OrderByDescending(k => k.Description).ToList();
                    break;
                case 5: // pack
                    if (sortDirection == 0) displayedItems = displayedItems.OrderBy(k => k.Pack).ToList(); else displayedItems = displayedItems.OrderByDescending(k => k.Pack).ToList();
                    break;
                case 6: // id
                    if (sortDirection == 0) displayedItems = displayedItems.OrderBy(k => k.Id).ToList(); else displayedItems = displayedItems.OrderByDescending(k => k.Id).ToList();
                    break;
                default:
                    lvBuffItems.EndUpdate();
                    return;
            }

            // Sorting moves items to other indices, so rows and thumbnails cached by index are
            // dropped.
            lvcontentCache = null;
            contentImageCache = new Dictionary<int, Image>(displayedItems.Count);
            singletonImageCache = new Dictionary<ResourceKeyInstanceFirst, Image>();
            lvBuffItems.EndUpdate();
        }
        #endregion

        /// <summary>
        /// Shared by both format checkboxes: the Generic option is usable only while formatting is
        /// on, and the row cache is dropped so rows are rebuilt with the new text on refresh, while
        /// thumbnails stay cached.
        /// </summary>
        private void cbTextFormatEnabled_CheckedChanged(object sender, EventArgs e)
        {
            cbTextFormatGeneric.Enabled = cbTextFormatEnabled.Checked;
            lvcontentCache = null;
            lvBuffItems.Refresh();
        }

        /// <summary>
        /// Shared by both format checkboxes; a disabled box gets the system gray text color and an
        /// enabled one the form's fore color.
        /// </summary>
        private void cbTextFormatEnabled_EnabledChanged(object sender, EventArgs e)
        {
            if (Themes.Theme.CurrentTheme == ImageViewer.Themes.Theme.CurrentTheme)
                (sender as CheckBox).ForeColor = (sender as CheckBox).Enabled ? ForeColor : SystemColors.GrayText;
        }

        /// <summary>
        /// The search box raises this event itself, and it is also triggered from LoadContents when
        /// a search is already typed.
        /// </summary>
        private void searchBox_LaunchSearch(object sender, EventArgs e)
        {
            FilterContentByText(searchBox.Text);
        }

        /// <summary>
        /// Toolbar renderer that draws a selected button's image unscaled, passes other states to
        /// the base renderer, and draws no border on a plain ToolStrip.
        /// </summary>
        private class FlatStripRenderer : ToolStripSystemRendererAero
        {
            protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
            {
                if (e.Image != null)
                {
                    if (e.Item.Selected)
                    {
                        Size sz = e.Image.Size; // Required to avoid resize
                        e.Graphics.DrawImage(e.Image, e.ImageRectangle, 0, 0, sz.Width, sz.Height, GraphicsUnit.Pixel);
                    }
                    else if (e.Item.Pressed)
                    {
                        // A pressed button is drawn by the base renderer with a fresh copy of the
                        // event arguments.
                        ToolStripItemImageRenderEventArgs args = new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, e.Image, e.ImageRectangle);
                        base.OnRenderItemImage(args);
                    }
                    else
                    {
                        base.OnRenderItemImage(e);
                    }
                }
            }

            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                // The exact-type check only skips the border for a plain ToolStrip, such as the
                // view-mode toolbar; derived strip types still get one.
                if (e.ToolStrip.GetType() == typeof(ToolStrip)) return;
                base.OnRenderToolStripBorder(e);
            }
        }

    }
}
