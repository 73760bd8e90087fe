/*
 * Reads pack tuning data from the game's client package and shows it as a list of packs, with a
 * detail panel for the selected pack: localized names, type, IDs, store links, icons and world
 * images. OnLoad calls ImportData. ImportData converts the tuning resource to XML, loads every
 * string table through LoadStringTable so GetLocalizedString can resolve keys, builds PackInfo and
 * RegionInfo objects, fills the list, then assigns release order and short ID names. A list
 * selection is debounced through an EventDelayer before LoadPackDetails fills the panel.
 * LoadPackDetails extracts icons, parallax layers and overlay sheets from DDS resources on first
 * display and caches them on the pack and region objects. Context menus save the shown images, or
 * their layers, as PNG files and copy the detail text to the clipboard, and two check boxes
 * re-sort the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using Sims4.Common.Enums;
using Sims4.GameData;
using Sims4.GameData.Component;
using Sims4.GameData.Resources;
using Sims4.GameSetup;
using Sims4.Localization;
using SeldaZa.Drawing;
using SeldaZa.Reflection;
using SeldaZa.Text;
using SeldaZa.Windows;
using SeldaZa.Windows.Forms;
using ImageViewer.Controls;
using ImageViewer.Delayers;
using ImageViewer.Helpers;
using ImageViewer.Themes;

namespace ImageViewer.Dialogs
{
    internal class PacksExtractorForm : Form
    {
        /// <summary>
        /// Instance ID of the tuning resource. ImportData searches the client package with a null
        /// type and group and this instance.
        /// </summary>
        private const ulong resource_id = 8710535417511874142UL;

        /// <summary>
        /// Pack most recently shown by SelectionChanged. The two save handlers read its ID name,
        /// filter name and region list to build default file names.
        /// </summary>
        private PackInfo selectedPack;
        /// <summary>
        /// Per-locale maps from string key to text. LoadStringTable builds the whole set once,
        /// before the first pack is parsed, and GetLocalizedString only reads it. A lookup made
        /// while this is still null throws inside GetLocalizedString's try block and yields an
        /// empty string.
        /// </summary>
        private Dictionary<LocaleCode, Dictionary<uint, string>> stringsCache;
        /// <summary>
        /// Debounces list selection. Each SelectedIndexChanged stops any pending dispatch and
        /// schedules a new one with a delay of 150, so a quick run of changes ends in a single
        /// SelectionChanged call.
        /// </summary>
        private EventDelayer dispatchSelection = new EventDelayer();

        private System.ComponentModel.IContainer components;
        private ListViewAeroNew lvPacks;
        private ColumnHeader columnHeader1;
        private TableLayoutPanel detailLayout;
        private Label lbPackTitle;
        private Label lbPackDesc;
        private LinkLabel lbPackUrl1;
        private ImageList imageListPacks;
        private ImageList imageListHeightFix;
        private FlowLayoutPanel iconLayout;
        private ImageBox imageBox1;
        private ImageBox imageBox2;
        private ImageBox imageBox3;
        private ImageBox imageBox4;
        private Label lbWorlds;
        private Label lbPackType;
        private Label lbPackOrder;
        private Label lbPackID;
        private CheckBox checkSort;
        private TableLayoutPanel infoLayout;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label6;
        private Label label5;
        private Label label4;
        private FlowLayoutPanel urlLayout;
        private LinkLabel lbPackUrl2;
        private CheckBox checkSortDescending;
        private ContextMenu contextMenuImages;
        private MenuItem miSaveImage;
        private ToolTip toolTip1;
        private MenuItem miSeparator;
        private MenuItem miSaveLayers;
        private Label lbTips;
        private ContextMenu contextMenu;
        private MenuItem miCopyToClipboard;
        private Panel worldLayout;
        private WorldControl worldControl1;

        /// <summary>
        /// InitializeComponent has to run first, because UpdateLocale, ApplyTheme and the menu
        /// wiring below all touch the controls it creates.
        /// </summary>
        public PacksExtractorForm()
        {
            InitializeComponent();
            UpdateLocale();

            // The title font is one point larger than the form's font and keeps the form's style.
            lbPackTitle.Font = new Font("Segoe UI", this.Font.Size + 1, this.Font.Style);

            ApplyTheme();

            // Two context menus are used. The copy menu is on the whole detail panel. The image
            // menu is shared by the four icon boxes and the first world control, and world
            // controls created later in LoadPackDetails get the same menu.
            detailLayout.ContextMenu = contextMenu;
            imageBox1.ContextMenu = contextMenuImages;
            imageBox2.ContextMenu = contextMenuImages;
            imageBox3.ContextMenu = contextMenuImages;
            imageBox4.ContextMenu = contextMenuImages;
            worldControl1.WorldImageContextMenu = contextMenuImages;
        }

        /// <summary>
        /// Replaces the designer texts with resource strings. The designer texts stay in place when
        /// the current UI culture's native name starts with "fr".
        /// </summary>
        private void UpdateLocale()
        {
            if (System.Globalization.CultureInfo.CurrentUICulture.NativeName.StartsWith("fr"))
                return;

            label6.Text = Strings.Extractor_Order;

            lbWorlds.Text   = Strings.Extractor_Worlds;
            // The tip label shows the same hint as the icon tooltips, with a leading asterisk.
            lbTips.Text     = "*" + Strings.Hint_RighClickToSave;

            checkSort.Text  = Strings.Extractor_SortByRelease;
            checkSortDescending.Text = Strings.Extractor_SortInvert;

            miSaveImage.Text   = Strings.Cmd_SaveAs;
            miSaveLayers.Text  = Strings.Cmd_SaveLayersAs;
            miCopyToClipboard.Text = Strings.Cmd_Copy;

            toolTip1.SetToolTip(imageBox1, Strings.Hint_RighClickToSave);
            toolTip1.SetToolTip(imageBox2, Strings.Hint_RighClickToSave);
            toolTip1.SetToolTip(imageBox3, Strings.Hint_RighClickToSave);
            toolTip1.SetToolTip(imageBox4, Strings.Hint_RighClickToSave);
        }

        /// <summary>
        /// The import runs after the base load handling, so the list is filled before the form
        /// first appears. Any failure inside ImportData is swallowed, which leaves the list empty
        /// or partly built.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ImportData();
        }

        /// <summary>
        /// Builds the pack list. The fixed client package is opened, the tuning resource is found
        /// by instance and parsed with DataParser, and the result is converted to XML. The
        /// PACK_SPECIFIC_DATA and PACK_RELEASE_ORDER elements are then read from that XML.
        /// Everything runs inside a catch-all. Because the list view is only filled after every
        /// tuple has been parsed, an exception in the middle of parsing leaves the list empty.
        /// </summary>
        private void ImportData()
        {
            ulong instance = resource_id;

            try
            {
                if (instance != 0x0000000000000000)
                {
                    DataParser resource = null;
                    // Fixed path: the install location read from the game settings, then Data,
                    // Client, ClientDeltaBuild0.package.
                    using (var package = Package.Open(Path.Combine(GameInfoBasic.Default.ReadValue(GameInfoBasic.CommonPropertyName.GameInstallLocation), "Data", "Client", "ClientDeltaBuild0.package")))
                    {
                        var entry = package.Find(null, null, instance);
                        if (entry.HasValue)
                        {
                            // The package and the resource stream are both closed as soon as
                            // DataParser.Open returns. Later steps use only the parsed resource.
                            using (var resStream = package.OpenResource(entry.Value))
                                if (resStream != null)
                                    resource = DataParser.Open(resStream);
                        }
                    }

                    // The two section names passed to ToXml are the same two elements that are
                    // read from the resulting XML below.
                    string[] exclude = (instance == resource_id) ? 
                        new string[] { 
                            "PACK_SPECIFIC_DATA",
                            "PACK_RELEASE_ORDER"
                        } 
                        : null;

                    // A missing resource yields an empty string, which skips all parsing. The list
                    // then stays empty and nothing is selected.
                    string xml = (resource == null) ? "" : new DataParserXMLConverter().ToXml(resource, false, exclude);
                    if (!String.IsNullOrWhiteSpace(xml))
                    {
                        List<PackInfo> packs = new List<PackInfo>(20);

                        XElement gameData = XElement.Parse(xml);

                        XElement tunableData = gameData.GetElement("PACK_SPECIFIC_DATA");
                        if (tunableData != null)
                        {
                            // String tables must be in place before the loop below, because every
                            // name and description goes through GetLocalizedString.
                            LoadStringTable();

                            foreach (var tuple in tunableData.GetElements("PackSpecificDataTuple"))
                            {
                                PackInfo pack = new PackInfo();
                                int packId;
                                // A missing or non-numeric packId becomes -1 cast to GamePackID,
                                // so the pack is still listed.
                                if (int.TryParse(tuple.GetElement("packId")?.GetAttributeValue("data_value"), out packId))
                                    pack.PackId = (GamePackID)packId;
                                else
                                    pack.PackId = (GamePackID)(-1);

                                // A tuple without a packData tuple keeps null Icons, IconKeys and
                                // RegionList. The list fill, the draw handler and LoadPackDetails
                                // all read Icons with ?. and RegionList with ?.Count.
                                var innerTuple = tuple.Element("packData")?.Element("TunablePackDataTuple");
                                if (innerTuple != null)
                                {
                                    // Slot order is 32 px, 64 px, 128 px, then the unowned icon.
                                    // This matches imageBox1 to imageBox4 and the boxSizes array
                                    // in LoadPackDetails.
                                    pack.IconKeys = new ResourceKeyInstanceFirst[4];
                                    pack.IconKeys[0] = ParseResourceKey(innerTuple.GetElement("icon_32", false)?.GetAttributeValue("data_value"));
                                    pack.IconKeys[1] = ParseResourceKey(innerTuple.GetElement("icon_64", false)?.GetAttributeValue("data_value"));
                                    pack.IconKeys[2] = ParseResourceKey(innerTuple.GetElement("icon_128", false)?.GetAttributeValue("data_value"));
                                    pack.IconKeys[3] = ParseResourceKey(innerTuple.GetElement("icon_unowned", false)?.GetAttributeValue("data_value"));

                                    pack.Icons = new Image[4];
                                    // Only the 32 px icon is decoded now, because the list needs
                                    // it. The other three slots stay null until the pack is first
                                    // shown.
                                    pack.Icons[0] = ExtractImage(pack.IconKeys[0]);

                                    // ParseUint returns 0 for a missing attribute, so a missing
                                    // key becomes a lookup of string key 0.
                                    pack.FilterNameLocKey = ParseUint(innerTuple.Element("filter_name")?.GetAttributeValue("data_value"));
                                    pack.FilterName = GetLocalizedString(pack.FilterNameLocKey);
                                    pack.CreditTitleLocKey = ParseUint(innerTuple.Element("credits_title")?.GetAttributeValue("data_value"));
                                    pack.CreditTitle = GetLocalizedString(pack.CreditTitleLocKey);

                                    pack.ShortDescriptionLocKey = ParseUint(innerTuple.Element("short_description")?.GetAttributeValue("data_value"));
                                    // The tuning text holds literal backslash-n pairs, which are
                                    // turned into real line breaks for the labels. The same is
                                    // done for region descriptions.
                                    pack.ShortDescription = GetLocalizedString(pack.ShortDescriptionLocKey).Replace("\\n", "\n");

                                    // May be null. LoadPackDetails treats null as no store IDs.
                                    pack.WebStoreId = innerTuple.Element("webstore_id")?.GetAttributeValue("data_value");

                                    // Values outside the GamePackType names still cast.
                                    // LoadPackDetails then shows the numeric enum text, and
                                    // SetPackIdNames gives such packs no short name.
                                    uint packType = ParseUint(innerTuple.Element("pack_type")?.GetAttributeValue("data_value"));
                                    pack.PackType = (GamePackType)packType;

                                    pack.RegionList = new List<RegionInfo>();

                                    // region_list is optional. Each TunablePackRegionTuple becomes
                                    // a RegionInfo, which is added to the pack before its fields
                                    // are filled.
                                    var regionList = innerTuple.GetElement("region_list", false)?.GetElements("TunablePackRegionTuple");
                                    if (regionList != null)
                                    {
                                        foreach (var region in regionList)
                                        {
                                            var region1 = new RegionInfo();
                                            pack.RegionList.Add(region1);

                                            uint key;
                                            // The raw name and description keys are kept in key
                                            // and key2 so the check below can compare them and
                                            // pick another description key.
                                            region1.Name = GetLocalizedString(key = ParseUint(region.GetElement("region_name", false).GetAttributeValue("data_value")));
                                            uint key2;
                                            region1.Description = GetLocalizedString(key2 = ParseUint(region.GetElement("region_description", false).GetAttributeValue("data_value"))).Replace("\\n", "\n");
                                            
                                            region1.OverlayLayerKey = ParseResourceKey(region.GetElement("overlay_layer", false).GetAttributeValue("data_value"));
                                            // The layer list is the CDATA text of parallax_layers.
                                            // When the first child is not CDATA, an empty string
                                            // is split, giving no keys and leaving
                                            // ParallaxLayerKeys null.
                                            var parallaxLayers = ExtractCDATA(region.GetElement("parallax_layers", false).FirstNode is XCData cdata ? cdata.Value : "");

                                            if (parallaxLayers != null && parallaxLayers.Length > 0)
                                            {
                                                region1.ParallaxLayerKeys = new ResourceKeyInstanceFirst[parallaxLayers.Length];
                                                // The image array gets the same length as the key
                                                // array but starts empty. LoadPackDetails fills it
                                                // on first display.
                                                region1.ParallaxLayers = new Image[parallaxLayers.Length];
                                                for (int j = 0; j < parallaxLayers.Length; ++j)
                                                    region1.ParallaxLayerKeys[j] = ParseResourceKey(parallaxLayers[j].Trim());
                                            }

                                            // bool.Parse accepts only "true" or "false", in any
                                            // letter case. Any other text throws, and the outer
                                            // catch ends the import.
                                            region1.IsDestination = bool.Parse(region.GetElement("is_destination_region", false).GetAttributeValue("data_value"));

                                            // && binds tighter than ||, so this runs when both
                                            // keys are equal and non-zero, or when name and
                                            // description texts match. For the four listed name
                                            // keys the description key is swapped. Otherwise, when
                                            // key2 already differs from key, the description is
                                            // fetched again with the same key2.
                                            if (key == key2 && key != 0x00000000 || region1.Name == region1.Description || region1 == null)
                                            {
                                                if (key == 3090112694u)
                                                    key2 = 3935720447u;
                                                if (key == 3238801023u)
                                                    key2 = 1374848328u;
                                                if (key == 3666457721u)
                                                    key2 = 621012296u;
                                                if (key == 4092300249u)
                                                    key2 = 621012296u;

                                                if (key2 != key)
                                                    region1.Description = GetLocalizedString(key2).Replace("\\n", "\n");
                                            }
                                        }
                                    }

                                    // Only a pack with ID 0 and no region_list entries gets
                                    // regions from three fixed resources in the client package.
                                    // Resources that fail to open are skipped. Image keys are
                                    // built with the DDS type and group 0.
                                    if (pack.PackId == 0)
                                    {
                                        if (pack.RegionList?.Count == 0)
                                        {
                                            using (var package = Package.Open(Path.Combine(GameInfoBasic.Default.ReadValue(GameInfoBasic.CommonPropertyName.GameInstallLocation), "Data", "Client", "ClientDeltaBuild0.package")))
                                            {
                                                var dataKeys = new Tuple<uint, uint, ulong>[]
                                                {
                                                        new Tuple<uint, uint, ulong>(0xD65DAFF9, 0x00000000, 0x1F96),
                                                        new Tuple<uint, uint, ulong>(0xD65DAFF9, 0x00000000, 0x16D4D),
                                                        new Tuple<uint, uint, ulong>(0xD65DAFF9, 0x00000000, 0x3D7C)
                                                };

                                                foreach (var dataKey in dataKeys)
                                                {
                                                    // Each stream is disposed after
                                                    // RegionDescription.Load reads it, and only the keys
                                                    // and flags are kept.
                                                    using (var regionStream = package.OpenResource(dataKey.Item1, 0x00000000, dataKey.Item3))
                                                    {
                                                        if (regionStream == null) continue;
                                                        var regionDesc = RegionDescription.Load(regionStream);
                                                        pack.RegionList.Add(new RegionInfo()
                                                        {
                                                            Name = GetLocalizedString(regionDesc.RegionNameKey),
                                                            Description = GetLocalizedString(regionDesc.RegionDescKey),
                                                            IsDestination = regionDesc.IsDestinationWorld,
                                                            OverlayLayerKey = new ResourceKeyInstanceFirst(regionDesc.OverlayImageFileNameHash, (uint)Enums.ImageType.DDS, 0),
                                                            ParallaxLayerKeys = regionDesc.ParallaxLayerImageFileNameHash.Select(k => new ResourceKeyInstanceFirst(k, (uint)Enums.ImageType.DDS, 0)).ToArray()
                                                        });
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Every tuple is added, including those without packData, so the
                                // list shows one row per tuple.
                                packs.Add(pack);
                            }

                            // BeginUpdate and EndUpdate batch the inserts so the owner-drawn list
                            // is not repainted once per item.
                            lvPacks.BeginUpdate();
                            foreach (var pack in packs)
                            {
                                // The credit title is shown, and the filter name is used when the
                                // credit title is blank. The filter name also becomes the item
                                // key, and Tag holds the PackInfo that every handler reads back.
                                var label = String.IsNullOrWhiteSpace(pack.CreditTitle) ? pack.FilterName : pack.CreditTitle;
                                var icon = pack.Icons?[0];
                                var imageIndex = -1;
                                if (icon != null)
                                {
                                    var key = pack.IconKeys[0].ToString();
                                    // The index is taken before Add, so it equals the new image's
                                    // position. For example, with 5 images already added the icon
                                    // gets index 5, and -1 means the row has no image.
                                    imageIndex = imageListPacks.Images.Count;
                                    imageListPacks.Images.Add(key, icon);
                                }
                                var item = new ListViewItem(label, imageIndex);
                                item.Name = pack.FilterName;
                                item.Tag = pack;

                                lvPacks.Items.Add(item);
                            }
                            lvPacks.EndUpdate();
                        }

                        // The release section is a comma-separated CDATA list of pack IDs.
                        tunableData = gameData.GetElement("PACK_RELEASE_ORDER");
                        if (tunableData != null)
                        {
                            var orders = ExtractCDATA(tunableData.FirstNode is XCData cdata ? cdata.Value : "");
                            if (orders != null && orders.Length > 0)
                            {
                                // Each pack's ReleaseOrder is the position of its ID in that list.
                                // For example, for "0, 1, 4" a pack with ID 4 gets 2, and an ID
                                // not in the list gets -1. When this section is absent,
                                // ReleaseOrder stays 0 and PackIdName stays null for every pack.
                                var orderList = orders.Select(k => ParseInt(k)).ToList();
                                foreach (var pack in packs)
                                    pack.ReleaseOrder = orderList.IndexOf((int)pack.PackId);

                                SetPackIdNames(packs, orderList);
                            }
                        }
                    }

                    // Selecting the first row lets the detail panel be filled through the normal
                    // selection path.
                    if (lvPacks.Items.Count > 0)
                        lvPacks.SelectedIndex = 0;
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads a non-zero value from a text box, as hex after a lowercase "0x" prefix or as
        /// decimal otherwise. For example, "0x1F" gives 31, "31" gives 31, and "0", "0X1F" or bad
        /// text gives null.
        /// </summary>
        private ulong? ReadValue(TextBox textBox)
        {
            string text = textBox.Text;
            if (text.StartsWith("0x"))
            {
                if (ulong.TryParse(text.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out ulong hex))
                    if (hex != 0L)
                        return hex;
            }
            else
            {
                if (ulong.TryParse(text, out ulong dec))
                    if (dec != 0L)
                        return dec;
            }
            return null;
        }

        /// <summary>
        /// Keeps the text after the last "---" marker, or all of it when there is none, then splits
        /// on commas, dropping empty entries and trimming each part. For example, "head --- 1, 2,,3
        /// " gives "1", "2", "3", and null gives an empty array.
        /// </summary>
        private string[] ExtractCDATA(string value)
        {
            if (value == null)
                return new string[0];

            int index = value.LastIndexOf("---");
            if (index != -1)
            {
                index += 3;
                value = value.Substring(index);
            }

            return (value ?? "").Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(k => k.Trim()).ToArray();
        }

        /// <summary>
        /// A lowercase "0x" prefix means hex. A hex string that fails to parse then fails the
        /// decimal parse too, so it gives 0. For example, "0x10" gives 16, "10" gives 10, and null
        /// or "abc" gives 0. A result of 0 therefore means either a real 0 or no value.
        /// </summary>
        private uint ParseUint(string value)
        {
            if (value != null && value.StartsWith("0x"))
            {
                if (uint.TryParse(value?.Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint hex))
                    return hex;
            }
            if (uint.TryParse(value, out uint dec))
                return dec;

            return 0;
        }

        /// <summary>
        /// Same rules as ParseUint, but for int. Hex is read as a two's-complement bit pattern, so
        /// "0xFFFFFFFF" gives -1. Callers pass only strings from ExtractCDATA, which never contain
        /// null.
        /// </summary>
        private int ParseInt(string value)
        {
            if (value.StartsWith("0x"))
            {
                if (int.TryParse(value?.Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier, null, out int hex))
                    return hex;
            }
            if (int.TryParse(value, out int dec))
                return dec;

            return 0;
        }

        /// <summary>
        /// Parses three dash-separated hex fields. A first field longer than 10 characters is taken
        /// as the instance, with type and group following. Otherwise the order is type, group,
        /// instance; "0x" plus eight digits is exactly 10, so any 32-bit first field takes this
        /// branch. For example, "0x1-0x2-0x3" gives type 1, group 2, instance 3. Null text, fewer
        /// than three fields or bad hex fall into the catch and return the default key.
        /// </summary>
        private ResourceKeyInstanceFirst ParseResourceKey(string value)
        {
            try
            {
                var parts = value.Split(new char[] { '-' });
                if (parts.Length > 0)
                {
                    if (parts[0].Length > 10)
                        return new ResourceKeyInstanceFirst(
                            ulong.Parse(parts[0].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier),
                            uint.Parse(parts[1].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier),
                            uint.Parse(parts[2].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier));
                    else
                        return new ResourceKeyInstanceFirst(
                            ulong.Parse(parts[2].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier),
                            uint.Parse(parts[0].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier),
                            uint.Parse(parts[1].Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier));
                }
            }
            catch { }
            return default(ResourceKeyInstanceFirst);
        }

        /// <summary>
        /// Walks the packs by ReleaseOrder, which is a stable sort, and keeps a running count per
        /// pack type. Only the first BASE pack is named "BASE". Each other known type gets a
        /// two-letter prefix and a two-digit number, so the third expansion in release order
        /// becomes "EP03". Packs with ReleaseOrder -1 sort first and take the lowest numbers.
        /// </summary>
        private void SetPackIdNames(IEnumerable<PackInfo> packs, List<int> orders)
        {
            int iBase = 0;
            int iFreePack = 0;
            int iExpPack = 0;
            int iPackPack = 0;
            int iStuffPack = 0;

            foreach (PackInfo pack in packs.OrderBy(k => k.ReleaseOrder))
            {
                switch (pack.PackType)
                {
                    case GamePackType.BASE:
                        if (iBase == 0)
                            pack.PackIdName = "BASE";
                        iBase++;
                        break;
                    case GamePackType.FREE:
                        pack.PackIdName = "FP" + (++iFreePack).ToString("00");
                        break;
                    case GamePackType.EXPANSION:
                        pack.PackIdName = "EP" + (++iExpPack).ToString("00");
                        break;
                    case GamePackType.GAME:
                        pack.PackIdName = "GP" + (++iPackPack).ToString("00");
                        break;
                    case GamePackType.STUFF:
                        pack.PackIdName = "SP" + (++iStuffPack).ToString("00");
                        break;
                }
            }
        }

        /// <summary>
        /// Collects Strings_???_??.package files from Data\Client, from Delta, and from each
        /// install subfolder whose four-character name has P second. The folders are read in that
        /// order, and a later file overwrites an earlier text with the same key in the same locale.
        /// The cache is assigned only at the end, so an exception here leaves it null and
        /// propagates to ImportData's catch.
        /// </summary>
        private void LoadStringTable()
        {
            var installPath = GameInfoBasic.Default.ReadValue(GameInfoBasic.CommonPropertyName.GameInstallLocation);
            var stringTableFiles1 = Directory.EnumerateFiles(Path.Combine(installPath, "Data", "Client"), @"Strings_???_??.package");
            var stringTableFiles2 = Directory.EnumerateFiles(Path.Combine(installPath, @"Delta"), @"Strings_???_??.package");
            var stringTableFiles3 = Directory.EnumerateDirectories(installPath, @"?P??").SelectMany(dir => Directory.EnumerateFiles(dir, @"Strings_???_??.package"));

            var stringTableFiles = stringTableFiles1.Concat(stringTableFiles2).Concat(stringTableFiles3);

            var dict = new Dictionary<LocaleCode, Dictionary<uint, string>>();
            // Passed in the first, type, position of FindAll, with the other two positions null.
            uint tableGroup = 570775514;
            foreach (var file in stringTableFiles)
            {
                using (var pkg = Package.Open(file))
                foreach (var entry in pkg.FindAll(tableGroup, null, null))
                {
                    using (var stream = pkg.OpenResource(entry))
                    {
                        // The locale is the 64-bit instance shifted right by 24 bits and cast to
                        // int.
                        LocaleCode locale = (LocaleCode)(int)(entry.mInstanceEx >> 24);
                        Dictionary<uint, string> list;
                        if (!dict.TryGetValue(locale, out list))
                            dict[locale] = list = new Dictionary<uint, string>();

                        var table = new StringTable(stream);
                        foreach (var kvp in table.Entries)
                            if (kvp.Value != null && kvp.Value.Length > 0)
                                list[kvp.Key] = kvp.Value;
                    }
                }
            }
            stringsCache = dict;
        }

        /// <summary>
        /// Picks a locale: the UI culture's code when it is known and present in the cache,
        /// otherwise the game's configured locale. If that table is missing, it uses locale 0, or
        /// the first cached table when the code is already 0 or locale 0 is missing. If the key is
        /// not found and the chosen locale differs from the game locale, the game locale's table is
        /// tried. A missing key and any exception both give an empty string, which callers treat as
        /// no text.
        /// </summary>
        private string GetLocalizedString(uint key)
        {
            LocaleCode code = default;
            try
            {
                if (!LocaleInfo.TryGetCode(System.Globalization.CultureInfo.CurrentUICulture.Name, out code))
                {
                    code = LocaleInfo.GetCode(GameInfoBasic.Default.ReadValue(GameInfoBasic.CommonPropertyName.LocaleCode));
                }
                else if (!stringsCache.ContainsKey(code))
                {
                    code = LocaleInfo.GetCode(GameInfoBasic.Default.ReadValue(GameInfoBasic.CommonPropertyName.LocaleCode));
                }

                if (!stringsCache.TryGetValue(code, out Dictionary<uint, string> list))
                {
                    if (code == 0 || !stringsCache.TryGetValue(0, out list))
                        list = stringsCache.Values.FirstOrDefault();
                }

                if (list != null)
                {
                    if (list.TryGetValue(key, out string str))
                        return str;

                    var gameLocaleInfo = LocaleInfo.GetCode(GameInfoBasic.Default.ReadValue(GameInfoBasic.CommonPropertyName.LocaleCode));
                    if (code != gameLocaleInfo)
                    {
                        if (stringsCache.TryGetValue(gameLocaleInfo, out list) && list.TryGetValue(key, out str))
                            return str;
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Searches each ClientDeltaBuild?.package in Data\Client, in enumeration order, and
        /// decodes the first match as a DDS image. An empty key skips every package and returns
        /// null, and so does a key found in none of them. Each package is opened and closed within
        /// the call.
        /// </summary>
        private Image ExtractImage(ResourceKeyInstanceFirst resourceKey)
        {
            var dataFolder = Path.Combine(GameInfoBasic.Default.ReadValue(GameInfoBasic.CommonPropertyName.GameInstallLocation), "Data", "Client");
            foreach (var file in Directory.EnumerateFiles(dataFolder, @"ClientDeltaBuild?.package"))
            {
                using (var pkg = Package.Open(file))
                {
                    if (resourceKey.IsEmpty) continue;
                    var entry = pkg.Find(resourceKey.Type, resourceKey.Group, resourceKey.Instance);
                    if (entry.HasValue)
                    {
                        using (var stream = pkg.OpenResource(entry.Value))
                        {
                            return DDSFile.LoadFrom(stream).GetImage();
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Called on every selection change. The detail panel is only rebuilt after the delay.
        /// </summary>
        private void lvPacks_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (dispatchSelection == null)
                dispatchSelection = new EventDelayer();
            else
                dispatchSelection.Stop();
            dispatchSelection.DelayEvent(150, SelectionChanged);
        }

        /// <summary>
        /// Runs after the debounce. SelectedIndex -1 means no row is selected, and the panel keeps
        /// its current content.
        /// </summary>
        private void SelectionChanged()
        {
            if (lvPacks.SelectedIndex > -1)
            {
                selectedPack = lvPacks.SelectedItems[0].Tag as PackInfo;
                LoadPackDetails(selectedPack);
            }
        }
        /// <summary>
        /// Fills the detail panel from one pack. Icons and world images missing from the pack's
        /// caches are extracted here and stored back on PackInfo and RegionInfo, so later visits
        /// reuse them. A null pack hides the panel.
        /// </summary>
        private void LoadPackDetails(PackInfo packInfo)
        {
            if (packInfo != null)
            {
                // Holding Shift while details load appends the raw title and description keys in
                // 8-digit hex.
                bool colorMode = ModifierKeys == Keys.Shift;

                detailLayout.SuspendLayout();

                lbPackTitle.Text = packInfo.FilterName;
                lbPackDesc.Text = packInfo.ShortDescription;
                lbPackDesc.Visible = !String.IsNullOrWhiteSpace(packInfo.ShortDescription);
                if (colorMode)
                {
                    lbPackTitle.Text += "  (0x" + packInfo.FilterNameLocKey.ToString("X8") + ")";
                    lbPackDesc.Text += "  (0x" + packInfo.ShortDescriptionLocKey.ToString("X8") + ")";
                }

                // This one store ID is rewritten on the PackInfo itself into two newline-separated
                // IDs, so it is only expanded on the first display.
                if (packInfo.WebStoreId == "the-sims-4")
                {
                    packInfo.WebStoreId = "mac-pc-download-base-game-standard-edition\nmac-pc-download-base-game-digital-deluxe-edition";
                }

                // Each newline-separated store ID becomes a store URL in one of the two link
                // labels. At most two are used, and the second label is shown only when there are
                // two or more.
                var webIds = (packInfo.WebStoreId ?? "").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                var urlLabels = new LinkLabel[] { lbPackUrl1, lbPackUrl2 };

                for (int i = 0; i < Math.Min(webIds.Length, urlLabels.Length); ++i)
                    urlLabels[i].Text = $"https://www.thesims.com/store/{webIds[i]}";
                lbPackUrl2.Visible = webIds.Length > 1;

                string packTypeName = packInfo.PackType.ToString();
                switch (packInfo.PackType)
                {
                    case GamePackType.BASE:
                        packTypeName = Strings.Pack_BASE;
                        break;
                    case GamePackType.EXPANSION:
                        packTypeName = Strings.Pack_EXPANSION;
                        break;
                    case GamePackType.FREE:
                        packTypeName = Strings.Pack_FREE;
                        break;
                    case GamePackType.GAME:
                        packTypeName = Strings.Pack_GAME;
                        break;
                    case GamePackType.STUFF:
                        packTypeName = Strings.Pack_STUFF;
                        break;
                    default:
                        packTypeName = packInfo.PackType.ToString();
                        break;
                }

                lbPackType.Text = packTypeName;

                // A blank short name falls back to the upper-cased enum name. For example, an
                // expansion with ID 12 named EP03 shows "12  (EP03)".
                var packIdName = string.IsNullOrWhiteSpace(packInfo.PackIdName) ? packInfo.PackId.ToString().ToUpperInvariant() : packInfo.PackIdName;

                lbPackID.Text = ((int)packInfo.PackId) + "  (" + packIdName + ")";
                lbPackOrder.Text = packInfo.ReleaseOrder.ToString();

                ImageBox[] imageBoxes = new ImageBox[] { imageBox1, imageBox2, imageBox3, imageBox4 };
                Size[] boxSizes = new Size[] { new Size(32, 32), new Size(64, 64), new Size(128, 128), new Size(68, 68) };
                // Each icon box shows slot i. An empty slot is extracted once and cached on the
                // pack, and the box is sized to the image plus 8 px each way. For example, a
                // 128x128 icon gives a 136x136 box. Without an image, the box falls back to the
                // matching size in boxSizes plus 8.
                for (int i = 0; i < imageBoxes.Length; ++i)
                {
                    var image = packInfo.Icons?[i];
                    if (image == null && packInfo.Icons != null)
                    {
                        packInfo.Icons[i] = image = ExtractImage(packInfo.IconKeys[i]);
                    }
                    var imageSize = image == null ? boxSizes[i] : image.Size;

                    imageBoxes[i].Image = image;

                    imageSize.Width += 8;
                    imageSize.Height += 8;
                    imageBoxes[i].Size = imageSize;
                }

                worldLayout.SuspendLayout();
                // Every world control is reset and all but the first are hidden. Controls left
                // over from a pack with more regions stay hidden until they are reused.
                for (int i = 0; i < worldLayout.Controls.Count; ++i)
                {
                    if (worldLayout.Controls[i] is WorldControl world)
                    {
                        world.WorldReset();
                        if (i > 0)
                            world.Visible = false;
                    }
                }

                if (packInfo.RegionList?.Count > 0)
                {
                    for (int n = 0; n < packInfo.RegionList.Count; ++n)
                    {
                        RegionInfo region = packInfo.RegionList[n];

                        // A world control is created only when there are more regions than
                        // existing controls. Later packs then reuse it.
                        if (n >= worldLayout.Controls.Count)
                        {
                            worldLayout.Controls.Add(new WorldControl()
                            {
                                Name = "worldControl" + n,
                                Dock = DockStyle.Top,
                                TabIndex = n,
                                WorldImageContextMenu = contextMenuImages
                            });
                        }
                        var world1 = worldLayout.Controls[n] as WorldControl;
                        world1.StopAnimation();
                        // WorldIndex lets the save handlers map an image box back to its
                        // RegionInfo.
                        world1.WorldIndex = n;
                        world1.WorldName = region.Name;
                        if (region.Description != region.Name) world1.WorldDesc = region.Description;
                        world1.WorldIsDestination = region.IsDestination;

                        // Parallax layers are extracted lazily into a cache the same length as the
                        // key array. They are composited in key order, so later layers are drawn
                        // on top. The canvas takes the size of the first layer that loaded, and
                        // each layer is stretched to it. For example, with three keys where the
                        // first fails to load, the canvas gets the second layer's size.
                        if (region.ParallaxLayerKeys?.Length > 0)
                        {
                            var depth = region.ParallaxLayerKeys.Length;

                            if (region.ParallaxLayers?.Length != depth)
                                region.ParallaxLayers = new Image[depth];

                            for (int l = 0; l < depth; ++l)
                                if (region.ParallaxLayers[l] == null && !region.ParallaxLayerKeys[l].IsEmpty)
                                    region.ParallaxLayers[l] = ExtractImage(region.ParallaxLayerKeys[l]);

                            var image = region.ParallaxLayers.FirstOrDefault(k => k != null);
                            if (image != null)
                            {
                                var layerSize = image.Size;
                                // Premultiplied 32-bit ARGB keeps transparency between the stacked
                                // layers.
                                var layered = new Bitmap(layerSize.Width, layerSize.Height, PixelFormat.Format32bppPArgb);
                                using (Graphics g = Graphics.FromImage(layered))
                                {
                                    for (int l = 0; l < depth; ++l)
                                    {
                                        var layer = region.ParallaxLayers[l];
                                        if (layer != null)
                                        {
                                            g.DrawImage(layer, new Rectangle(Point.Empty, layerSize));
                                        }
                                    }
                                }
                                world1.WorldImage = layered;
                            }
                        }

                        if (!region.OverlayLayerKey.IsEmpty)
                        {
                            // The overlay sheet is cut into an 8x8 grid, giving 64 animation
                            // frames. Each cell is copied to the bottom centre of a frame sized
                            // like the first parallax slot, or 512x512 when that slot is null. For
                            // example, a 1024x1024 sheet has 128x128 cells, which land at (192,
                            // 384) on a 512x512 frame. The frames are rebuilt each time the pack
                            // is shown.
                            if (region.OverlayLayerKey.Instance != 0)
                            {
                                if (region.OverlayLayer == null)
                                    region.OverlayLayer = ExtractImage(region.OverlayLayerKey);

                                var frameSize = region.ParallaxLayers?.FirstOrDefault()?.Size ?? new Size(512, 512);
                                var overlaySize = region.OverlayLayer?.Size ?? Size.Empty;

                                if (!overlaySize.IsEmpty)
                                {
                                    var layered = new Image[8 * 8];
                                    int width = overlaySize.Width / 8;
                                    int height = overlaySize.Height / 8;
                                    int idx = 0;

                                    for (int y = 0; y < 8; ++y)
                                    {
                                        for (int x = 0; x < 8; ++x)
                                        {
                                            var image = region.OverlayLayer;
                                            var layer = new Bitmap(frameSize.Width, frameSize.Height, PixelFormat.Format32bppPArgb);
                                            using (Graphics g = Graphics.FromImage(layer))
                                            {
                                                g.DrawImage(
                                                    image, 
                                                    new Rectangle((frameSize.Width - width) / 2, frameSize.Height - height, width, height), 
                                                    new Rectangle(x * width, y * height, width, height),
                                                    GraphicsUnit.Pixel);
                                            }

                                            layered[idx++] = layer;
                                        }
                                    }

                                    region.OverlayLayerFrames = layered;
                                }
                            }
                        }
                        // This is assigned even when null, so a region without an overlay gets no
                        // frames.
                        world1.WorldOverlayImageFrames = region.OverlayLayerFrames;

                        // BringToFront also moves the control to index 0 of worldLayout.Controls.
                        // With top docking, the frontmost control is laid out last, below the
                        // others.
                        world1.BringToFront();
                        world1.Visible = true;

                        world1.StartAnimation();
                    }
                    lbWorlds.Visible = true;
                    worldLayout.Visible = true;
                }
                else
                {
                    lbWorlds.Visible = false;
                    worldLayout.Visible = false;
                }
                // Layout is resumed for the world panel first, then the outer panel, so the detail
                // panel measures the world panel's final size.
                worldLayout.ResumeLayout();
                worldLayout.PerformLayout();

                detailLayout.ResumeLayout();
                detailLayout.PerformLayout();

                detailLayout.Visible = true;
            }
            else
                detailLayout.Visible = false;
        }

        /// <summary>
        /// Both check boxes re-sort using the current state of both.
        /// </summary>
        private void checkSort_CheckedChanged(object sender, EventArgs e)
        {
            SortPacks(checkSort.Checked, checkSortDescending.Checked);
        }

        private void checkSortDescending_CheckedChanged(object sender, EventArgs e)
        {
            SortPacks(checkSort.Checked, checkSortDescending.Checked);
        }

        /// <summary>
        /// Re-adds the same item objects in a new order and then re-selects the previously selected
        /// item. By type, the second OrderBy is stable and becomes the primary key: items are
        /// grouped by type name as a string, then by pack ID within each group. Descending reverses
        /// both keys. By release, packs with ReleaseOrder -1 come first in ascending order.
        /// </summary>
        private void SortPacks(bool releaseOrder, bool descending = false)
        {
            lvPacks.BeginUpdate();
            var selected = lvPacks.SelectedItems.Count > 0 ? lvPacks.SelectedItems[0] : null;
            var items = new ListViewItem[lvPacks.Items.Count];
            lvPacks.Items.CopyTo(items, 0);
            lvPacks.Items.Clear();
            if (!releaseOrder)
                lvPacks.Items.AddRange(
                    (descending ? items.OrderByDescending(k => (k.Tag as PackInfo).PackId).OrderByDescending(k => (k.Tag as PackInfo).PackType.ToString())
                        : items.OrderBy(k => (k.Tag as PackInfo).PackId).OrderBy(k => (k.Tag as PackInfo).PackType.ToString())).ToArray());
            else
                lvPacks.Items.AddRange(
                    (descending ? items.OrderByDescending(k => (k.Tag as PackInfo).ReleaseOrder) : items.OrderBy(k => (k.Tag as PackInfo).ReleaseOrder)).ToArray());
            if (selected != null) selected.Selected = true;
            lvPacks.EndUpdate();
        }

        /// <summary>
        /// Only a left click opens a link. The link's data is used when set, otherwise the label
        /// text, and errors are swallowed.
        /// </summary>
        private void lbPackUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (e.Link?.LinkData != null)
                        SeldaZa.IOShell.Browse.OpenUrl(e.Link.LinkData.ToString(), SeldaZa.IOShell.Browse.HandleError.ShowNoMessage);
                    else
                        SeldaZa.IOShell.Browse.OpenUrl((sender as LinkLabel).Text, SeldaZa.IOShell.Browse.HandleError.ShowNoMessage);
                }
            }
            catch { }
        }

        /// <summary>
        /// Shared by all four icon boxes. On a right click, the box is stored in the menu's Tag,
        /// and the popup and save handlers fall back to it when SourceControl is not an ImageBox.
        /// </summary>
        private void imageBox1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Control control = sender as Control;
                contextMenuImages.Tag = control;
            }
        }

        /// <summary>
        /// "Save as" is enabled only when the box holds an image. The separator and the layer-save
        /// item appear only for a box whose Tag is the string "Layered".
        /// </summary>
        private void contextMenuImages_Popup(object sender, EventArgs e)
        {
            var imgBox = (contextMenuImages.SourceControl as ImageBox) ?? (contextMenuImages.Tag as ImageBox);
            miSaveImage.Enabled = (imgBox?.Image != null);

            bool hasLayers = imgBox.Tag as string == "Layered";
            miSeparator.Visible = hasLayers;
            miSaveLayers.Enabled = hasLayers;
            miSaveLayers.Visible = hasLayers;
        }

        /// <summary>
        /// Builds the default file name from the short ID name (or the upper-cased enum name) and
        /// the filter name. The filter name has its accents removed, apostrophes turned into
        /// spaces, and is title-cased with spaces removed. Then the pixel size is added, with a
        /// single number for square images. For a "Layered" box, the world name is also added,
        /// found through the index of the box's grandparent WorldControl, where -1 maps to 0. For
        /// example, "EP01", "Sunny Days", "Old Town" and 512x512 give "EP01_SunnyDays_OldTown_512".
        /// </summary>
        private void miSaveImage_Click(object sender, EventArgs e)
        {
            var imgBox = (contextMenuImages.SourceControl as ImageBox) ?? (contextMenuImages.Tag as ImageBox);
            if (imgBox != null)
            {
                var gamePackId = string.IsNullOrWhiteSpace(selectedPack.PackIdName) ? selectedPack.PackId.ToString().ToUpperInvariant() : selectedPack.PackIdName;
                var size = imgBox.Image.Size;
                var template = "{0}_{1}_{2}x{3}";
                string worldName = null;
                if (imgBox.Tag as string == "Layered")
                {
                    template = "{0}_{1}_{4}_{2}x{3}";
                    var world = (imgBox.Parent.Parent as WorldControl)?.WorldIndex ?? 0;
                    var region = selectedPack.RegionList[(world == -1) ? 0 : world];
                    worldName = region.Name.NormalizeDiacritics().Replace('\'', ' ').ToTitleCase().Replace(" ", "");
                }
                if (size.Width == size.Height)
                    template = template.Replace("{2}x{3}", "{2}");
                var defaultFile = string.Format(template, gamePackId, selectedPack.FilterName.NormalizeDiacritics().Replace('\'', ' ').ToTitleCase().Replace(" ", ""), size.Width, size.Height, worldName);

                SaveImage(imgBox.Image, defaultFile);
            }
        }

        /// <summary>
        /// Uses the same naming as the single-image save, always with the world name. The
        /// composited image is passed with the loaded parallax layers, the overlay sheet and its
        /// frames. Each layer gets "_0x" plus its 16-digit lowercase instance as a suffix, and the
        /// overlay gets "!0x" plus its instance.
        /// </summary>
        private void miSaveLayers_Click(object sender, EventArgs e)
        {
            var imgBox = (contextMenuImages.SourceControl as ImageBox) ?? (contextMenuImages.Tag as ImageBox);
            if (imgBox != null)
            {
                var gamePackId = string.IsNullOrWhiteSpace(selectedPack.PackIdName) ? selectedPack.PackId.ToString().ToUpperInvariant() : selectedPack.PackIdName;
                var world = (imgBox.Parent.Parent as WorldControl)?.WorldIndex ?? 0;
                var region = selectedPack.RegionList[(world == -1) ? 0 : world];
                var size = imgBox.Image.Size;
                var template = (size.Width == size.Height) ? "{0}_{1}_{4}_{2}" :  "{0}_{1}_{4}_{2}x{3}";
                var worldName = region.Name.NormalizeDiacritics().Replace('\'', ' ').ToTitleCase().Replace(" ", "");
                var defaultFile = string.Format(template, gamePackId, selectedPack.FilterName.NormalizeDiacritics().Replace('\'', ' ').ToTitleCase().Replace(" ", ""), size.Width, size.Height, worldName);

                var layers = new Image[0];
                if (region?.ParallaxLayerKeys?.Length > 0)
                {
                    layers = region.ParallaxLayers.Where(k => k != null).ToArray();
                }
                SaveLayerImages(imgBox.Image, layers, region.OverlayLayer, region.OverlayLayerFrames, defaultFile, region != null ? region.ParallaxLayerKeys.Select(k => "_0x" + k.Instance.ToString("x16")).ToArray() : null, "!0x"+region.OverlayLayerKey.Instance.ToString("x16"));
            }
        }

        /// <summary>
        /// Offers a PNG save dialog preset to the base name. Cancelling returns false with a null
        /// file name.
        /// </summary>
        private bool SaveImageGetDestination(string baseName, out string filename)
        {
            var save = new SaveFileDialog
            {
                Filter = Strings.Filter_PNGImages,
                FileName = baseName
            };
            if (save.ShowDialog(this) == DialogResult.OK)
            {
                filename = save.FileName;
                return true;
            }
            else
            {
                filename = null;
                return false;
            }
        }

        /// <summary>
        /// The image is written as PNG whatever extension the chosen name has.
        /// </summary>
        private void SaveImage(Image image, string baseName)
        {
            if (SaveImageGetDestination(baseName, out string destination))
            {
                image.Save(destination, ImageFormat.Png);
            }
        }

        /// <summary>
        /// Saves layers without an overlay or overlay suffix.
        /// </summary>
        private void SaveLayerImages(Image image, Image[] layers, string baseName, params string[] layerpostnames)
        {
            SaveLayerImages(image, layers, null, null, baseName, layerpostnames, null);
        }

        /// <summary>
        /// Writes the main image to the chosen path. Each layer is then written beside it as the
        /// base name, an underscore, the localized layer word, a 1-based index and the layer suffix
        /// with underscores turned into "!". For example, "Name_layer2!0x…png". The overlay sheet
        /// gets the overlay word and its suffix. Layer and overlay files that already exist are
        /// left untouched.
        /// </summary>
        private void SaveLayerImages(Image image, Image[] layers, Image overlay, Image[] overlayFrames, string baseName, string[] layerpostnames, string overlaypostname)
        {
            if (SaveImageGetDestination(baseName, out string destination))
            {
                var folder = Path.GetDirectoryName(destination);
                var fileName = Path.GetFileNameWithoutExtension(destination);
                var extension = Path.GetExtension(destination);
                string postName = "";

                image.Save(destination, ImageFormat.Png);

                var layerPostName = "_" + Strings.layer;
                var depth = (layers != null) ? layers.Length : 0;
                for (int l = 0; l < depth; ++l)
                {
                    postName = layerPostName + (l + 1);

                    var postname = (layerpostnames != null ? layerpostnames[l] : null) ?? "";
                    postname = postname.Replace('_', '!');

                    var destination1 = Path.Combine(folder, fileName + postName + postname + extension);
                    if (!File.Exists(destination1))
                        layers[l].Save(destination1, ImageFormat.Png);
                }

                if (overlay != null)
                {
                    var overlayPostName = "_" + Strings.overlay;
                    var postname = overlaypostname ?? "";

                    var destination1 = Path.Combine(folder, fileName + overlayPostName + postname + extension);
                    if (!File.Exists(destination1))
                        overlay.Save(destination1, ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// With no current theme, the designer colours stay.
        /// </summary>
        private void ApplyTheme()
        {
            Theme theme = Theme.CurrentTheme;
            if (theme != null)
            {
                this.BackColor = theme.MainColor;
                this.ForeColor = theme.ForeColor;

                lvPacks.BackColor = theme.EditColor;
                lvPacks.ForeColor = theme.ForeColor;

                detailLayout.BackColor = theme.EditColor;
                detailLayout.Padding = new Padding(4);

                worldLayout.BackColor = theme.WorkColor;
                worldLayout.Padding = new Padding(4);

                lbPackUrl2.LinkColor = lbPackUrl1.LinkColor = theme.LinkNormalColor;
                lbPackUrl2.VisitedLinkColor = lbPackUrl1.VisitedLinkColor = theme.LinkVisitedColor;
                lbPackUrl2.ActiveLinkColor = lbPackUrl1.ActiveLinkColor = theme.LinkPressedColor;
                lbPackUrl2.DisabledLinkColor = lbPackUrl1.DisabledLinkColor = theme.LinkDisabledColor;

                lbTips.ForeColor = theme.AccentColor2;
            }
        }

        /// <summary>
        /// Draws the pack's 32 px icon at natural size, centred in a square as tall as the row,
        /// with a 2 px inset. For example, for a 36 px row the square is 36x32, and the image lands
        /// at bounds plus (4, 2).
        /// </summary>
        private void lvPacks_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            var image = (e.Item.Tag as PackInfo).Icons?[0];
            if (image != null)
            {
                var rect = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, e.Bounds.Height, e.Bounds.Height - 4);

                rect.X += (rect.Width - imageListPacks.ImageSize.Width) / 2;
                rect.Y += (rect.Height - imageListPacks.ImageSize.Height) / 2;

                e.Graphics.DrawImage(image, rect.X, rect.Y);
            }
        }

        /// <summary>
        /// Builds plain text from the labels' current texts: title, description, type, ID and
        /// order, then the visible URLs, then the name and description of each visible world. The
        /// worlds are read by walking the world panel's controls from the last index to the first.
        /// </summary>
        private void miCopyToClipboard_Click(object sender, EventArgs e)
        {
            var str = new System.Text.StringBuilder();
            str.AppendLine(lbPackTitle.Text);
            str.AppendLine(lbPackDesc.Text);

            str.AppendLine();

            str.AppendLine(Strings.Type + ": " + lbPackType.Text);
            str.AppendLine("ID: " + lbPackID.Text);
            str.AppendLine(Strings.Extractor_Order + ": " + lbPackOrder.Text);

            if (urlLayout.Visible)
            {
                if ((!String.IsNullOrWhiteSpace(lbPackUrl1.Text) && lbPackUrl1.Visible) || (!String.IsNullOrWhiteSpace(lbPackUrl2.Text) && lbPackUrl2.Visible))
                {
                    str.AppendLine("Url:");
                    if (!String.IsNullOrWhiteSpace(lbPackUrl1.Text) && lbPackUrl1.Visible)
                        str.AppendLine(lbPackUrl1.Text);
                    if (!String.IsNullOrWhiteSpace(lbPackUrl2.Text) && lbPackUrl2.Visible)
                        str.AppendLine(lbPackUrl2.Text);
                }
            }

            // The worlds shown may stand in any of the reused controls, not only worldControl1.
            if (worldLayout.Visible && worldLayout.Controls.OfType<WorldControl>().Any(w => w.Visible && !String.IsNullOrWhiteSpace(w.WorldName)))
            {
                str.AppendLine();

                str.AppendLine(lbWorlds.Text);

                Control[] children = new Control[worldLayout.Controls.Count];
                worldLayout.Controls.CopyTo(children, 0);
                for (int c = children.Length - 1; c >= 0; --c)
                {
                    if (children[c] is WorldControl world && world.Visible)
                    {
                        str.AppendLine(world.WorldName);
                        str.AppendLine(world.WorldDesc);
                    }
                }
            }

            Clipboard.SetText(str.ToString());
        }

        /// <summary>
        /// components owns the image lists and the tooltip, so they are disposed with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The detail panel, second link and worlds label start hidden, and
        /// LoadPackDetails shows them. The pack list is an owner-drawn, single-selection Details
        /// view with a 32x32 image list. The placeholder texts such as "{$Titre}" are replaced on
        /// the first display.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imageListPacks = new ImageList(this.components);
            this.detailLayout = new TableLayoutPanel();
            this.iconLayout = new FlowLayoutPanel();
            this.imageBox1 = new ImageBox();
            this.imageBox2 = new ImageBox();
            this.imageBox3 = new ImageBox();
            this.imageBox4 = new ImageBox();
            this.lbPackTitle = new Label();
            this.lbPackDesc = new Label();
            this.lbWorlds = new Label();
            this.infoLayout = new TableLayoutPanel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label6 = new Label();
            this.lbPackOrder = new Label();
            this.label5 = new Label();
            this.lbPackID = new Label();
            this.label4 = new Label();
            this.lbPackType = new Label();
            this.urlLayout = new FlowLayoutPanel();
            this.lbPackUrl1 = new LinkLabel();
            this.lbPackUrl2 = new LinkLabel();
            this.lbTips = new Label();
            this.worldLayout = new Panel();
            this.worldControl1 = new WorldControl();
            this.imageListHeightFix = new ImageList(this.components);
            this.checkSort = new CheckBox();
            this.checkSortDescending = new CheckBox();
            this.contextMenuImages = new ContextMenu();
            this.miSaveImage = new MenuItem();
            this.miSeparator = new MenuItem();
            this.miSaveLayers = new MenuItem();
            this.toolTip1 = new ToolTip(this.components);
            this.lvPacks = new ListViewAeroNew();
            this.columnHeader1 = new ColumnHeader();
            this.contextMenu = new ContextMenu();
            this.miCopyToClipboard = new MenuItem();
            this.detailLayout.SuspendLayout();
            this.iconLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageBox4)).BeginInit();
            this.infoLayout.SuspendLayout();
            this.urlLayout.SuspendLayout();
            this.worldLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListPacks
            // 
            this.imageListPacks.ColorDepth = ColorDepth.Depth32Bit;
            this.imageListPacks.ImageSize = new Size(32, 32);
            this.imageListPacks.TransparentColor = Color.Transparent;
            // 
            // detailLayout
            // 
            this.detailLayout.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.detailLayout.AutoScroll = true;
            this.detailLayout.ColumnCount = 1;
            this.detailLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.detailLayout.Controls.Add(this.iconLayout, 0, 5);
            this.detailLayout.Controls.Add(this.lbPackTitle, 0, 0);
            this.detailLayout.Controls.Add(this.lbPackDesc, 0, 1);
            this.detailLayout.Controls.Add(this.lbWorlds, 0, 8);
            this.detailLayout.Controls.Add(this.infoLayout, 0, 2);
            this.detailLayout.Controls.Add(this.urlLayout, 0, 3);
            this.detailLayout.Controls.Add(this.lbTips, 0, 6);
            this.detailLayout.Controls.Add(this.worldLayout, 0, 10);
            this.detailLayout.Location = new Point(255, 12);
            this.detailLayout.Name = "detailLayout";
            this.detailLayout.RowCount = 11;
            this.detailLayout.RowStyles.Add(new RowStyle());
            this.detailLayout.RowStyles.Add(new RowStyle());
            this.detailLayout.RowStyles.Add(new RowStyle());
            this.detailLayout.RowStyles.Add(new RowStyle());
            this.detailLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.detailLayout.RowStyles.Add(new RowStyle());
            this.detailLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.detailLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.detailLayout.RowStyles.Add(new RowStyle());
            this.detailLayout.RowStyles.Add(new RowStyle());
            this.detailLayout.RowStyles.Add(new RowStyle());
            this.detailLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.detailLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.detailLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.detailLayout.Size = new Size(520, 460);
            this.detailLayout.TabIndex = 2;
            this.detailLayout.Visible = false;
            // 
            // iconLayout
            // 
            this.iconLayout.AutoScroll = true;
            this.iconLayout.AutoSize = true;
            this.iconLayout.Controls.Add(this.imageBox1);
            this.iconLayout.Controls.Add(this.imageBox2);
            this.iconLayout.Controls.Add(this.imageBox3);
            this.iconLayout.Controls.Add(this.imageBox4);
            this.iconLayout.Dock = DockStyle.Fill;
            this.iconLayout.Location = new Point(0, 154);
            this.iconLayout.Margin = new Padding(0);
            this.iconLayout.Name = "iconLayout";
            this.iconLayout.Size = new Size(520, 142);
            this.iconLayout.TabIndex = 6;
            // 
            // imageBox1
            // 
            this.imageBox1.Anchor = AnchorStyles.Left;
            this.imageBox1.Location = new Point(3, 51);
            this.imageBox1.Name = "imageBox1";
            this.imageBox1.Size = new Size(40, 40);
            this.imageBox1.Stretch = ImageBoxStretchMode.Center;
            this.toolTip1.SetToolTip(this.imageBox1, "Clic-droit pour enregistrer");
            this.imageBox1.MouseClick += new MouseEventHandler(this.imageBox1_MouseClick);
            // 
            // imageBox2
            // 
            this.imageBox2.Anchor = AnchorStyles.Left;
            this.imageBox2.Location = new Point(49, 35);
            this.imageBox2.Name = "imageBox2";
            this.imageBox2.Size = new Size(72, 72);
            this.imageBox2.Stretch = ImageBoxStretchMode.Center;
            this.toolTip1.SetToolTip(this.imageBox2, "Clic-droit pour enregistrer");
            this.imageBox2.MouseClick += new MouseEventHandler(this.imageBox1_MouseClick);
            // 
            // imageBox3
            // 
            this.imageBox3.Anchor = AnchorStyles.Left;
            this.imageBox3.Location = new Point(127, 3);
            this.imageBox3.Name = "imageBox3";
            this.imageBox3.Size = new Size(136, 136);
            this.imageBox3.Stretch = ImageBoxStretchMode.Zoom;
            this.toolTip1.SetToolTip(this.imageBox3, "Clic-droit pour enregistrer");
            this.imageBox3.MouseClick += new MouseEventHandler(this.imageBox1_MouseClick);
            // 
            // imageBox4
            // 
            this.imageBox4.Anchor = AnchorStyles.Left;
            this.imageBox4.Location = new Point(269, 33);
            this.imageBox4.Name = "imageBox4";
            this.imageBox4.Size = new Size(76, 76);
            this.imageBox4.Stretch = ImageBoxStretchMode.Center;
            this.toolTip1.SetToolTip(this.imageBox4, "Clic-droit pour enregistrer");
            this.imageBox4.MouseClick += new MouseEventHandler(this.imageBox1_MouseClick);
            // 
            // lbPackTitle
            // 
            this.lbPackTitle.AutoSize = true;
            this.lbPackTitle.Location = new Point(3, 0);
            this.lbPackTitle.Margin = new Padding(3, 0, 3, 6);
            this.lbPackTitle.Name = "lbPackTitle";
            this.lbPackTitle.Size = new Size(42, 13);
            this.lbPackTitle.TabIndex = 0;
            this.lbPackTitle.Text = "{$Titre}";
            // 
            // lbPackDesc
            // 
            this.lbPackDesc.AutoSize = true;
            this.lbPackDesc.Location = new Point(3, 22);
            this.lbPackDesc.Margin = new Padding(3);
            this.lbPackDesc.Name = "lbPackDesc";
            this.lbPackDesc.Size = new Size(46, 13);
            this.lbPackDesc.TabIndex = 1;
            this.lbPackDesc.Text = "{$Desc}";
            // 
            // lbWorlds
            // 
            this.lbWorlds.AutoSize = true;
            this.lbWorlds.Location = new Point(3, 339);
            this.lbWorlds.Margin = new Padding(3);
            this.lbWorlds.Name = "lbWorlds";
            this.lbWorlds.Size = new Size(51, 13);
            this.lbWorlds.TabIndex = 8;
            this.lbWorlds.Text = "Monde(s)";
            this.lbWorlds.Visible = false;
            // 
            // infoLayout
            // 
            this.infoLayout.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.infoLayout.AutoSize = true;
            this.infoLayout.ColumnCount = 3;
            this.infoLayout.ColumnStyles.Add(new ColumnStyle());
            this.infoLayout.ColumnStyles.Add(new ColumnStyle());
            this.infoLayout.ColumnStyles.Add(new ColumnStyle());
            this.infoLayout.Controls.Add(this.label1, 1, 0);
            this.infoLayout.Controls.Add(this.label2, 1, 1);
            this.infoLayout.Controls.Add(this.label3, 1, 2);
            this.infoLayout.Controls.Add(this.label6, 0, 2);
            this.infoLayout.Controls.Add(this.lbPackOrder, 2, 2);
            this.infoLayout.Controls.Add(this.label5, 0, 1);
            this.infoLayout.Controls.Add(this.lbPackID, 2, 1);
            this.infoLayout.Controls.Add(this.label4, 0, 0);
            this.infoLayout.Controls.Add(this.lbPackType, 2, 0);
            this.infoLayout.Location = new Point(0, 38);
            this.infoLayout.Margin = new Padding(0);
            this.infoLayout.Name = "infoLayout";
            this.infoLayout.RowCount = 3;
            this.infoLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.infoLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.infoLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.infoLayout.Size = new Size(520, 58);
            this.infoLayout.TabIndex = 12;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(36, 3);
            this.label1.Margin = new Padding(0, 3, 0, 3);
            this.label1.Name = "label1";
            this.label1.Size = new Size(10, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = ":";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(36, 22);
            this.label2.Margin = new Padding(0, 3, 0, 3);
            this.label2.Name = "label2";
            this.label2.Size = new Size(10, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = ":";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(36, 41);
            this.label3.Margin = new Padding(0, 3, 0, 3);
            this.label3.Name = "label3";
            this.label3.Size = new Size(10, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = ":";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(3, 41);
            this.label6.Margin = new Padding(3, 3, 0, 3);
            this.label6.Name = "label6";
            this.label6.Size = new Size(33, 13);
            this.label6.TabIndex = 17;
            this.label6.Text = "Ordre";
            // 
            // lbPackOrder
            // 
            this.lbPackOrder.AutoSize = true;
            this.lbPackOrder.Location = new Point(49, 41);
            this.lbPackOrder.Margin = new Padding(3);
            this.lbPackOrder.Name = "lbPackOrder";
            this.lbPackOrder.Size = new Size(48, 13);
            this.lbPackOrder.TabIndex = 10;
            this.lbPackOrder.Text = "{$Sortie}";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(3, 22);
            this.label5.Margin = new Padding(3, 3, 0, 3);
            this.label5.Name = "label5";
            this.label5.Size = new Size(16, 13);
            this.label5.TabIndex = 16;
            this.label5.Text = "Id";
            // 
            // lbPackID
            // 
            this.lbPackID.AutoSize = true;
            this.lbPackID.Location = new Point(49, 22);
            this.lbPackID.Margin = new Padding(3);
            this.lbPackID.Name = "lbPackID";
            this.lbPackID.Size = new Size(32, 13);
            this.lbPackID.TabIndex = 11;
            this.lbPackID.Text = "{$ID}";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(3, 3);
            this.label4.Margin = new Padding(3, 3, 0, 3);
            this.label4.Name = "label4";
            this.label4.Size = new Size(31, 13);
            this.label4.TabIndex = 15;
            this.label4.Text = "Type";
            // 
            // lbPackType
            // 
            this.lbPackType.AutoSize = true;
            this.lbPackType.Location = new Point(49, 3);
            this.lbPackType.Margin = new Padding(3);
            this.lbPackType.Name = "lbPackType";
            this.lbPackType.Size = new Size(45, 13);
            this.lbPackType.TabIndex = 9;
            this.lbPackType.Text = "{$Type}";
            // 
            // urlLayout
            // 
            this.urlLayout.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.urlLayout.AutoSize = true;
            this.urlLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.urlLayout.Controls.Add(this.lbPackUrl1);
            this.urlLayout.Controls.Add(this.lbPackUrl2);
            this.urlLayout.FlowDirection = FlowDirection.TopDown;
            this.urlLayout.WrapContents = false;
            this.urlLayout.Location = new Point(0, 96);
            this.urlLayout.Margin = new Padding(0);
            this.urlLayout.Name = "urlLayout";
            this.urlLayout.Size = new Size(520, 38);
            this.urlLayout.TabIndex = 3;
            // 
            // lbPackUrl1
            // 
            this.lbPackUrl1.ActiveLinkColor = SystemColors.Highlight;
            this.lbPackUrl1.AutoSize = true;
            this.lbPackUrl1.LinkColor = SystemColors.HotTrack;
            this.lbPackUrl1.Location = new Point(3, 3);
            this.lbPackUrl1.Margin = new Padding(3);
            this.lbPackUrl1.Name = "lbPackUrl1";
            this.lbPackUrl1.Size = new Size(34, 13);
            this.lbPackUrl1.TabIndex = 4;
            this.lbPackUrl1.TabStop = true;
            this.lbPackUrl1.Text = "{$Url}";
            this.lbPackUrl1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lbPackUrl_LinkClicked);
            // 
            // lbPackUrl2
            // 
            this.lbPackUrl2.ActiveLinkColor = SystemColors.Highlight;
            this.lbPackUrl2.AutoSize = true;
            this.lbPackUrl2.LinkColor = SystemColors.HotTrack;
            this.lbPackUrl2.Location = new Point(3, 22);
            this.lbPackUrl2.Margin = new Padding(3);
            this.lbPackUrl2.Name = "lbPackUrl2";
            this.lbPackUrl2.Size = new Size(34, 13);
            this.lbPackUrl2.TabIndex = 5;
            this.lbPackUrl2.TabStop = true;
            this.lbPackUrl2.Text = "{$Url}";
            this.lbPackUrl2.Visible = false;
            this.lbPackUrl2.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lbPackUrl_LinkClicked);
            // 
            // lbTips
            // 
            this.lbTips.AutoSize = true;
            this.lbTips.ForeColor = SystemColors.ControlDarkDark;
            this.lbTips.Location = new Point(3, 296);
            this.lbTips.Name = "lbTips";
            this.lbTips.Size = new Size(127, 13);
            this.lbTips.TabIndex = 13;
            this.lbTips.Text = "*Clic-droit pour enregistrer";
            // 
            // worldLayout
            // 
            this.worldLayout.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.worldLayout.AutoSize = true;
            this.worldLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.worldLayout.BackColor = SystemColors.ControlLight;
            this.worldLayout.Controls.Add(this.worldControl1);
            this.worldLayout.Location = new Point(0, 355);
            this.worldLayout.Margin = new Padding(0);
            this.worldLayout.Name = "worldLayout";
            this.worldLayout.Size = new Size(520, 200);
            this.worldLayout.TabIndex = 9;
            // 
            // worldControl1
            // 
            this.worldControl1.AutoSize = true;
            this.worldControl1.Dock = DockStyle.Top;
            this.worldControl1.Location = new Point(0, 0);
            this.worldControl1.Name = "worldControl1";
            this.worldControl1.Size = new Size(520, 200);
            this.worldControl1.TabIndex = 0;
            // 
            // imageListHeightFix
            // 
            this.imageListHeightFix.ColorDepth = ColorDepth.Depth8Bit;
            this.imageListHeightFix.ImageSize = new Size(1, 35);
            this.imageListHeightFix.TransparentColor = Color.Transparent;
            // 
            // checkSort
            // 
            this.checkSort.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.checkSort.AutoSize = true;
            this.checkSort.Location = new Point(12, 455);
            this.checkSort.Name = "checkSort";
            this.checkSort.Size = new Size(103, 17);
            this.checkSort.TabIndex = 1;
            this.checkSort.Text = "Trié par parution";
            this.checkSort.UseVisualStyleBackColor = true;
            this.checkSort.CheckedChanged += new EventHandler(this.checkSort_CheckedChanged);
            // 
            // checkSortDescending
            // 
            this.checkSortDescending.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.checkSortDescending.AutoSize = true;
            this.checkSortDescending.Location = new Point(121, 455);
            this.checkSortDescending.Name = "checkSortDescending";
            this.checkSortDescending.Size = new Size(61, 17);
            this.checkSortDescending.TabIndex = 3;
            this.checkSortDescending.Text = "Inversé";
            this.checkSortDescending.UseVisualStyleBackColor = true;
            this.checkSortDescending.CheckedChanged += new EventHandler(this.checkSortDescending_CheckedChanged);
            // 
            // contextMenuImages
            // 
            this.contextMenuImages.MenuItems.AddRange(new MenuItem[] { this.miSaveImage, this.miSeparator, this.miSaveLayers });
            this.contextMenuImages.Popup += new EventHandler(this.contextMenuImages_Popup);
            // 
            // miSaveImage
            // 
            this.miSaveImage.Index = 0;
            this.miSaveImage.Text = "Enregistrer sous ...";
            this.miSaveImage.Click += new EventHandler(this.miSaveImage_Click);
            // 
            // miSeparator
            // 
            this.miSeparator.Index = 1;
            this.miSeparator.Text = "-";
            this.miSeparator.Visible = false;
            // 
            // miSaveLayers
            // 
            this.miSaveLayers.Enabled = false;
            this.miSaveLayers.Index = 2;
            this.miSaveLayers.Text = "Enregistrer les calques ...";
            this.miSaveLayers.Visible = false;
            this.miSaveLayers.Click += new EventHandler(this.miSaveLayers_Click);
            // 
            // lvPacks
            // 
            this.lvPacks.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lvPacks.Columns.AddRange(new ColumnHeader[] { this.columnHeader1 });
            this.lvPacks.HeaderStyle = ColumnHeaderStyle.None;
            this.lvPacks.HideSelection = true;
            this.lvPacks.LabelWrap = false;
            this.lvPacks.LargeImageList = this.imageListPacks;
            this.lvPacks.Location = new Point(12, 12);
            this.lvPacks.MultiSelect = false;
            this.lvPacks.Name = "lvPacks";
            this.lvPacks.OwnerDrawMode = ListViewAeroOwnerDrawMode.Items;
            this.lvPacks.ShowGroups = false;
            this.lvPacks.Size = new Size(237, 437);
            this.lvPacks.SmallImageList = this.imageListPacks;
            this.lvPacks.StateImageList = this.imageListHeightFix;
            this.lvPacks.TabIndex = 0;
            this.lvPacks.View = View.Details;
            this.lvPacks.DrawItem += new DrawListViewItemEventHandler(this.lvPacks_DrawItem);
            this.lvPacks.SelectedIndexChanged += new EventHandler(this.lvPacks_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Nom";
            this.columnHeader1.Width = 213;
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new MenuItem[] { this.miCopyToClipboard });
            // 
            // miCopyToClipboard
            // 
            this.miCopyToClipboard.Index = 0;
            this.miCopyToClipboard.Text = "Copier";
            this.miCopyToClipboard.Click += new EventHandler(this.miCopyToClipboard_Click);
            // 
            // PacksExtractorForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(787, 484);
            this.Controls.Add(this.checkSortDescending);
            this.Controls.Add(this.checkSort);
            this.Controls.Add(this.detailLayout);
            this.Controls.Add(this.lvPacks);
            this.MinimumSize = new Size(600, 400);
            this.Name = "PacksExtractorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Pack Info";
            this.detailLayout.ResumeLayout(false);
            this.detailLayout.PerformLayout();
            this.iconLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageBox4)).EndInit();
            this.infoLayout.ResumeLayout(false);
            this.infoLayout.PerformLayout();
            this.urlLayout.ResumeLayout(false);
            this.urlLayout.PerformLayout();
            this.worldLayout.ResumeLayout(false);
            this.worldLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Data for one pack, built by ImportData. The LocKey properties keep the raw string keys
        /// for the Shift display. IconKeys and Icons are parallel four-slot arrays, and both are
        /// null, along with RegionList, when the tuple had no packData.
        /// </summary>
        private class PackInfo
        {
            public GamePackID PackId { get; set; }
            public string PackIdName { get; set; }
            public uint FilterNameLocKey { get; set; }
            public string FilterName { get; set; }
            public uint CreditTitleLocKey { get; set; }
            public string CreditTitle { get; set; }
            public uint ShortDescriptionLocKey { get; set; }
            public string ShortDescription { get; set; }
            public GamePackType PackType { get; set; }
            public string WebStoreId { get; set; }
            public ResourceKeyInstanceFirst[] IconKeys { get; set; }
            public Image[] Icons { get; set; }
            public int ReleaseOrder { get; set; }
            public List<RegionInfo> RegionList { get; set; }

            /// <summary>
            /// Prefers the credit title and falls back to the filter name, prefixed with the pack
            /// ID's enum text.
            /// </summary>
            public override string ToString()
            {
                if (String.IsNullOrWhiteSpace(CreditTitle))
                    return $"{PackId} {FilterName}";
                else
                    return $"{PackId} {CreditTitle ?? FilterName ?? ""}";
            }
        }
        /// <summary>
        /// One world of a pack. ParallaxLayerKeys and ParallaxLayers are parallel arrays. The layer
        /// images, the overlay sheet and its 64 frames are filled and cached by LoadPackDetails.
        /// </summary>
        private class RegionInfo
        {
            public string Name { get; set; }
            public ResourceKeyInstanceFirst OverlayLayerKey { get; set; }
            public Image OverlayLayer { get; set; }
            public Image[] OverlayLayerFrames { get; set; }
            public string Description { get; set; }
            public bool IsDestination { get; set; }
            public ResourceKeyInstanceFirst[] ParallaxLayerKeys { get; set; }
            public Image[] ParallaxLayers { get; set; }
        }
    }
}
