/*
 * Builds a right-click edit menu for a TextBox or RichTextBox, in either the ToolStrip form
 * (ContextMenuStrip) or the legacy Menu form (ContextMenu), attaches it to the box and returns it.
 * Flags choose which commands appear, and captions come from PreloadCaptions, which takes
 * localized defaults for the current UI culture and overlays caller-supplied text by position. All
 * handlers are static and shared. They recover the menu from the clicked item and the text box
 * from the menu's SourceControl, falling back to its TextBox, so one set of handlers serves every
 * generated menu. Items are found again by their Name strings in the opening handlers,
 * UpdateLocale and EnableSearchMenuItems, so the names assigned during generation must stay in
 * step with those lookups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SeldaZa.Windows.Forms;

using Keys = System.Windows.Forms.Keys;

namespace SeldaZa.Utils
{
    /// <summary>
    /// Holds no per-menu state. The caption table and CustomCaptions are shared by every menu built
    /// here, and each event handler works out its target from the sender alone.
    /// </summary>
    public static class RTBContextMenuGenerator
    {
        /// <summary>
        /// Shared caption override used by both Generate overloads only when their customCaptions
        /// argument is null. Entries map by position to the caption slots 0 to 9 listed in
        /// PreloadCaptions.
        /// </summary>
        public static string[] CustomCaptions { get; set; }

        /// <summary>
        /// Caption table keyed first by culture name and then by command key. The inner keys must
        /// match the keys PreloadCaptions asks for, such as "Select All" with a space and
        /// "SearchNext" without one.
        /// </summary>
        private static Localizations localStrings = new Localizations(new Dictionary<string, Dictionary<string, string>>
        {
            {
                "fr-FR",
                new Dictionary<string, string>()
                {
                    { "Undo", "Annuler" },
                    { "Cut", "Couper" },
                    { "Copy", "Copier" },
                    { "Paste", "Coller" },
                    { "Delete", "Supprimer" },
                    { "Select All", "Tout sélectionner" },
                    { "Search", "Rechercher" },
                    { "SearchNext", "Rechercher le suivant" },
                    { "SearchPrev", "Rechercher le précédent" },
                    { "Replace", "Remplacer" }
                }
            },
            {
                "en-US",
                new Dictionary<string, string>()
                {
                    { "Undo", "Undo" },
                    { "Cut", "Cut" },
                    { "Copy", "Copy" },
                    { "Paste", "Paste" },
                    { "Delete", "Delete" },
                    { "Select All", "Select All" },
                    { "Search", "Search" },
                    { "SearchNext", "Search Next" },
                    { "SearchPrev", "Search Previous" },
                    { "Replace", "Replace" }
                }
            }
        });

        #region  Public Methods

        /// <summary>
        /// Generates a ContextMenuStrip to be assigned to a TextBox or RichTextBox.
        /// </summary>
        /// <param name="textBox">The TextBox or RichTextBox for which the
        /// context menu will be created.</param>
        /// <returns>A ContextMenuStrip for streamlining use of Cut, Copy, Paste,
        /// Undo, Delete and Select All functions in the specified text box.</returns>
        public static ContextMenuStrip Generate(TextBoxBase textBox)
        {
            // Passes no custom captions, so the params array arrives empty rather than null. The
            // static CustomCaptions is therefore not consulted on this path.
            return Generate(textBox, RTBContextMenuCommands.Default, RTBContextMenuOptions.None);
        }

        /// <summary>
        /// Generates a ContextMenuStrip to be assigned to a TextBox or RichTextBox.
        /// </summary>
        /// <param name="textBox">The TextBox or RichTextBox for which the
        /// context menu will be created.</param>
        /// <param name="commands">Which commands to include in the context menu.</param>
        /// <param name="options">The Options to apply on context menu items.</param>
        /// <param name="customCaptions">Set of custom captions for RTBContextMenuCommands</param>
        /// <returns>A ContextMenuStrip for streamlining use of Cut, Copy, Paste,
        /// Undo, Delete and Select All functions in the specified text box.</returns>
        public static ContextMenuStrip Generate(TextBoxBase textBox, RTBContextMenuCommands commands, RTBContextMenuOptions options, params string[] customCaptions)
        {
            // The box is checked before anything else, because it is passed to the menu
            // constructor and receives the menu and a TextChanged subscription.
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }
            // With params, customCaptions is null only when a caller passes null explicitly; an
            // omitted argument gives an empty array, and PreloadCaptions then keeps every default.
            string[] captions = PreloadCaptions(customCaptions ?? CustomCaptions);

            // The menu keeps the box it was built for; handlers fall back to this box when
            // SourceControl is not a TextBoxBase.
            RTBContextMenuStrip rtbContextMenuStrip = new RTBContextMenuStrip(textBox)
            {
                Name = "rtbContextMenu"
            };

            // Each local stays null unless its command is selected, and the icon and click-wiring
            // steps below test these nulls to act only on items that exist.
            ToolStripMenuItem miCancel=null;
            ToolStripSeparator miCancelSeparator=null;
            ToolStripMenuItem miCut=null;
            ToolStripMenuItem miCopy=null;
            ToolStripMenuItem miPaste=null;
            ToolStripMenuItem miDelete=null;
            ToolStripSeparator miSelectAllSeparator=null;
            ToolStripMenuItem miSelectAll=null;
            ToolStripSeparator miSearchSeparator=null;
            ToolStripMenuItem miSearch=null;
            ToolStripMenuItem miSearchPrev=null;
            ToolStripMenuItem miSearchNext=null;

            // Shortcut keys are still assigned when HideShortcuts is set; only their display in
            // the menu is turned off.
            bool showShortCut = (options & RTBContextMenuOptions.HideShortcuts) == 0;

            // Capacity 13 is the most items the ContextMenu overload can add: seven commands,
            // three separators and the Replace item. The strip form tops out at 12.
            List<ToolStripItem> items = new List<ToolStripItem>(13);
            // A commands value of 0 selects every basic edit command (undo, cut, copy, paste,
            // delete, select all) but none of the search commands, since the search tests below do
            // not check for 0. UndoRedo must be fully set, not just partly.
            if (commands == 0 || (commands & RTBContextMenuCommands.UndoRedo) == RTBContextMenuCommands.UndoRedo)
            {
                items.Add(miCancel = new ToolStripMenuItem(captions[0])
                {
                    Name = "miCancel",
                    ShortcutKeys = Keys.Control | Keys.Z,
                    ShowShortcutKeys = showShortCut
                });
            }
            // The group is entered when any one of Cut, Copy, Paste or Delete is set. Inside it,
            // each item then needs its own flag.
            if (commands == 0 || (commands & (RTBContextMenuCommands.Cut | RTBContextMenuCommands.Copy | RTBContextMenuCommands.Paste | RTBContextMenuCommands.Delete)) != 0)
            {
                // A separator is added only when something precedes it, so a menu that starts with
                // Cut never opens with a divider. For example, Copy | SelectAll gives Copy,
                // separator, Select All.
                if (items.Count > 0)
                {
                    items.Add(miCancelSeparator=new ToolStripSeparator { Name = "miCancelSeparator" });
                }
                if (commands == 0 || (commands & RTBContextMenuCommands.Cut) == RTBContextMenuCommands.Cut)
                {
                    items.Add(miCut = new ToolStripMenuItem(captions[1])
                                          {
                                              Name = "miCut",
                                              ShortcutKeys = Keys.Control | Keys.X,
                                              ShowShortcutKeys = showShortCut
                                          });
                }
                if (commands == 0 || (commands & RTBContextMenuCommands.Copy) == RTBContextMenuCommands.Copy)
                {
                    items.Add(miCopy = new ToolStripMenuItem(captions[2])
                                           {
                                               Name = "miCopy",
                                               ShortcutKeys = Keys.Control | Keys.C,
                                               ShowShortcutKeys = showShortCut
                                           });
                }
                if (commands == 0 || (commands & RTBContextMenuCommands.Paste) == RTBContextMenuCommands.Paste)
                {
                    items.Add(miPaste = new ToolStripMenuItem(captions[3])
                    {
                        Name = "miPaste",
                        ShortcutKeys = Keys.Control | Keys.V,
                        ShowShortcutKeys = showShortCut
                    });
                }
                if (commands == 0 || (commands & RTBContextMenuCommands.Delete) == RTBContextMenuCommands.Delete)
                {
                    // Delete gets no shortcut key, so ShowShortcutKeys has nothing to display for
                    // it.
                    items.Add(miDelete = new ToolStripMenuItem(captions[4])
                    {
                        Name = "miDelete",

                        ShowShortcutKeys = showShortCut
                    });
                }
            }

            // Select All gets its own separator whenever any earlier item exists, whether that is
            // Undo alone or an edit item.
            if (commands == 0 || (commands & RTBContextMenuCommands.SelectAll) == RTBContextMenuCommands.SelectAll)
            {
                if (items.Count > 0)
                {
                    items.Add(miSelectAllSeparator=new ToolStripSeparator() { Name = "miSelectAllSeparator" });
                }
                items.Add(miSelectAll = new ToolStripMenuItem(captions[5])
                {
                    Name = "miSelectAll",
                    ShortcutKeys = Keys.Control | Keys.A,
                    ShowShortcutKeys = showShortCut
                });
            }

            // The search block runs only when some search flag is set explicitly; commands == 0
            // never reaches it.
            if ((commands & RTBContextMenuCommands.SearchCommands) != 0)
            {
                // The separator depends on the Search flag, because Prev/Next are only ever added
                // under Search. A lone SearchPrevNext flag therefore adds nothing.
                if ((commands & RTBContextMenuCommands.Search) != 0 && items.Count > 0)
                {
                    items.Add(miSearchSeparator=new ToolStripSeparator { Name = "miSearchSeparator" });
                }
                if ((commands & RTBContextMenuCommands.Search) == RTBContextMenuCommands.Search)
                {
                    // Search starts disabled. The Opening handler and textBox_TextChanged enable
                    // it once the box holds text. The strip form binds Ctrl+R here, while the
                    // ContextMenu form binds Ctrl+F.
                    items.Add(miSearch = new ToolStripMenuItem(captions[6])
                    {
                        Name = "miSearch",
                        ShortcutKeys = Keys.Control | Keys.R,
                        ShowShortcutKeys = showShortCut,
                        Enabled = false
                    });
                    // Any bit of SearchPrevNext is enough. Both items are then added together,
                    // hidden and disabled, and nothing in this class sets them visible.
                    if ((commands & RTBContextMenuCommands.SearchPrevNext) != 0)
                    {
                        // Previous uses caption slot 9 and Next uses slot 8, matching the order
                        // PreloadCaptions fills. It is placed above Next in the menu.
                        items.Add(miSearchPrev = new ToolStripMenuItem(captions[9])
                        {
                            Name = "miSearchPrev",
                            ShortcutKeys = Keys.Shift | Keys.F3,
                            ShowShortcutKeys = showShortCut,
                            Enabled = false,
                            Visible = false
                        });
                        items.Add(miSearchNext = new ToolStripMenuItem(captions[8])
                        {
                            Name = "miSearchNext",
                            ShortcutKeys = Keys.F3,
                            ShowShortcutKeys = showShortCut,
                            Enabled = false,
                            Visible = false
                        });
                    }
                }
            }

            // Layout is suspended around the batch insertion and icon assignment, and resumed only
            // after the menu is attached to the box.
            rtbContextMenuStrip.SuspendLayout();

            if (items.Count > 0)
            {
                // AddRange inserts the items in list order, which fixes the visual order: Undo,
                // edit items, Select All, then search.
                rtbContextMenuStrip.Items.AddRange(items.ToArray());
            }

            // Only Undo, Cut, Copy, Paste, Delete and Search can get icons; Select All and Search
            // Previous/Next never do.
            if (miCancel != null && (options & RTBContextMenuOptions.ShowIcons) == RTBContextMenuOptions.ShowIcons)
            {
                miCancel.Image = (Image)RTBSearchDialogResource.Undo_16x16;
            }
            if (miCut != null && (options & RTBContextMenuOptions.ShowIcons) == RTBContextMenuOptions.ShowIcons)
            {
                miCut.Image = (Image)RTBSearchDialogResource.Cut_16x16;
            }
            if (miCopy != null && (options & RTBContextMenuOptions.ShowIcons) == RTBContextMenuOptions.ShowIcons)
            {
                miCopy.Image = (Image)RTBSearchDialogResource.Copy_16x16;
            }
            if (miPaste != null && (options & RTBContextMenuOptions.ShowIcons) == RTBContextMenuOptions.ShowIcons)
            {
                miPaste.Image = (Image)RTBSearchDialogResource.Paste_16x16;
            }
            if (miDelete != null && (options & RTBContextMenuOptions.ShowIcons) == RTBContextMenuOptions.ShowIcons)
            {
                miDelete.Image = (Image)RTBSearchDialogResource.Delete_16x16;
            }
            // The SearchCommands test is redundant with miSearch != null, because miSearch is only
            // assigned inside that same condition.
            if ((commands & RTBContextMenuCommands.SearchCommands) != 0 && miSearch != null
                && (options & RTBContextMenuOptions.ShowIcons) == RTBContextMenuOptions.ShowIcons)
            {
                miSearch.Image = (Image)RTBSearchDialogResource.Search_16x16;
            }

            // Assigning ContextMenuStrip makes WinForms show this menu on right-click, replacing
            // any strip set on the box before.
            textBox.ContextMenuStrip = rtbContextMenuStrip;
            rtbContextMenuStrip.ResumeLayout(false);

            // Events are hooked after the items exist. Each Generate call adds new subscriptions,
            // including another TextChanged handler on the same box if it is called twice.
            rtbContextMenuStrip.Opening += rtbContextMenuStrip_Opening;
            if (miCancel != null)
            {
                miCancel.Click += miCancel_Click;
            }
            if (miCut != null)
            {
                miCut.Click += miCut_Click;
            }
            if (miCopy != null)
            {
                miCopy.Click += miCopy_Click;
            }
            if (miPaste != null)
            {
                miPaste.Click += miPaste_Click;
            }
            if (miDelete != null)
            {
                miDelete.Click += miDelete_Click;
            }
            if (miSelectAll != null)
            {
                miSelectAll.Click += miSelectAll_Click;
            }
            if ((commands & RTBContextMenuCommands.SearchCommands) != 0)
            {
                if (miSearch != null)
                {
                    miSearch.Click += miSearch_Click;
                }
                if (miSearchPrev != null)
                {
                    miSearchPrev.Click += miSearchPrev_Click;
                }
                if (miSearchNext != null)
                {
                    miSearchNext.Click += miSearchNext_Click;
                }
            }
            // Keeps the search items' Enabled state in step with the text length while the menu is
            // closed, not only at opening time. Only this overload subscribes it.
            textBox.TextChanged += textBox_TextChanged;
            // The same strip is already assigned to textBox.ContextMenuStrip; the return value is
            // for callers that want to adjust it further.
            return rtbContextMenuStrip;
        }

        /// <summary>
        /// Generates a ContextMenu to be assigned to a TextBox or RichTextBox.
        /// </summary>
        /// <param name="textBox">The TextBox or RichTextBox for which the
        /// context menu will be created.</param>
        /// <returns>A ContextMenu for streamlining use of Cut, Copy, Paste,
        /// Undo, Delete and Select All functions in the specified text box.</returns>
        public static ContextMenu GenerateSystem(TextBoxBase textBox)
        {
            // Like the parameterless Generate, this passes an empty caption array, so
            // CustomCaptions is not used.
            return GenerateSystem(textBox, RTBContextMenuCommands.Default, RTBContextMenuOptions.None);
        }

        /// <summary>
        /// Generates a ContextMenu to be assigned to a TextBox or RichTextBox.
        /// </summary>
        /// <param name="textBox">The TextBox or RichTextBox for which the
        /// context menu will be created.</param>
        /// <param name="commands">Which commands to include in the context menu.</param>
        /// <param name="options">The Options to apply on context menu items.</param>
        /// <param name="customCaptions">Set of custom captions for RTBContextMenuCommands</param>
        /// <returns>A ContextMenu for streamlining use of Cut, Copy, Paste, Undo,
        /// Delete and Select All functions in the specified text box.</returns>
        public static ContextMenu GenerateSystem(TextBoxBase textBox, RTBContextMenuCommands commands, RTBContextMenuOptions options, params string[] customCaptions)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }
            // Same null-versus-empty rule as in Generate: the static CustomCaptions applies only
            // to an explicit null.
            string[] captions = PreloadCaptions(customCaptions ?? CustomCaptions);

            // The legacy ContextMenu counterpart of the strip above, with the same fallback
            // TextBox used by the handlers.
            RTBContextMenu rtbContextMenu = new RTBContextMenu(textBox)
            {
                Name = "rtbContextMenu"
            };

            MenuItem miCancel = null;
            MenuItem miCancelSeparator = null;
            MenuItem miCut = null;
            MenuItem miCopy = null;
            MenuItem miPaste = null;
            MenuItem miDelete = null;
            MenuItem miSelectAllSeparator = null;
            MenuItem miSelectAll = null;
            MenuItem miSearchSeparator = null;
            MenuItem miSearch = null;
            MenuItem miSearchPrev = null;
            MenuItem miSearchNext = null;
            MenuItem miReplace = null;

            bool showShortCut = (options & RTBContextMenuOptions.HideShortcuts) == 0;

            // Separators here are MenuItem("-"), which the legacy menu draws as a divider line.
            // They count toward items.Count like any other entry.
            List<MenuItem> items = new List<MenuItem>(13);
            if (commands == 0 || (commands & RTBContextMenuCommands.UndoRedo) == RTBContextMenuCommands.UndoRedo)
            {
                items.Add(miCancel = new MenuItem(captions[0])
                {
                    Name = "miCancel",
                    Shortcut = Shortcut.CtrlZ,
                    ShowShortcut = showShortCut
                });
            }
            if (commands == 0 || (commands & (RTBContextMenuCommands.Cut | RTBContextMenuCommands.Copy | RTBContextMenuCommands.Paste | RTBContextMenuCommands.Delete)) != 0)
            {
                if (items.Count > 0)
                {
                    // Same rule as the strip form: the divider after Undo appears only when Undo
                    // was added first.
                    items.Add(miCancelSeparator = new MenuItem("-") { Name = "miCancelSeparator" });
                }
                if (commands == 0 || (commands & RTBContextMenuCommands.Cut) == RTBContextMenuCommands.Cut)
                {
                    items.Add(miCut = new MenuItem(captions[1])
                                      {
                                          Name = "miCut",
                                          Shortcut = Shortcut.CtrlX,
                                          ShowShortcut = showShortCut
                                      });
                }
                if (commands == 0 || (commands & RTBContextMenuCommands.Copy) == RTBContextMenuCommands.Copy)
                {
                    items.Add(miCopy = new MenuItem(captions[2])
                                       {
                                           Name = "miCopy",
                                           Shortcut = Shortcut.CtrlC,
                                           ShowShortcut = showShortCut
                                       });
                }
                if (commands == 0 || (commands & RTBContextMenuCommands.Paste) == RTBContextMenuCommands.Paste)
                {
                    items.Add(miPaste = new MenuItem(captions[3])
                                        {
                                            Name = "miPaste",
                                            Shortcut = Shortcut.CtrlV,
                                            ShowShortcut = showShortCut
                                        });
                }
                if (commands == 0 || (commands & RTBContextMenuCommands.Delete) == RTBContextMenuCommands.Delete)
                {
                    items.Add(miDelete = new MenuItem(captions[4])
                    {
                        Name = "miDelete",
                        ShowShortcut = showShortCut
                    });
                }
            }

            if (commands == 0 || (commands & RTBContextMenuCommands.SelectAll) == RTBContextMenuCommands.SelectAll)
            {
                if (items.Count > 0)
                {
                    items.Add(miSelectAllSeparator = new MenuItem("-") { Name = "miSelectAllSeparator" });
                }
                items.Add(miSelectAll = new MenuItem(captions[5])
                                        {
                                            Name = "miSelectAll",
                                            Shortcut = Shortcut.CtrlA,
                                            ShowShortcut = showShortCut
                                        });
            }

            // As in Generate, commands == 0 does not include search, and the same separator rule
            // applies.
            if ((commands & RTBContextMenuCommands.SearchCommands) != 0)
            {
                if ((commands & RTBContextMenuCommands.Search) != 0 && items.Count > 0)
                {
                    items.Add(miSearchSeparator = new MenuItem("-") { Name = "miSearchSeparator" });
                }
                if ((commands & RTBContextMenuCommands.Search) == RTBContextMenuCommands.Search)
                {
                    // Bound to Ctrl+F and disabled until the Popup handler sees text. No
                    // TextChanged handler is attached on this path.
                    items.Add(miSearch = new MenuItem(captions[6])
                    {
                        Name = "miSearch",
                        Shortcut = Shortcut.CtrlF,
                        ShowShortcut = showShortCut,
                        Enabled = false
                    });
                    // Previous/Next are created hidden and disabled. rtbContextMenu_Popup does not
                    // look them up, so only EnableSearchMenuItems changes their Enabled state.
                    if ((commands & RTBContextMenuCommands.SearchPrevNext) != 0)
                    {
                        items.Add(miSearchPrev = new MenuItem(captions[9])
                        {
                            Name = "miSearchPrev",
                            Shortcut = Shortcut.ShiftF3,
                            ShowShortcut = showShortCut,
                            Enabled = false,
                            Visible = false
                        });
                        items.Add(miSearchNext = new MenuItem(captions[8])
                        {
                            Name = "miSearchNext",
                            Shortcut = Shortcut.F3,
                            ShowShortcut = showShortCut,
                            Enabled = false,
                            Visible = false
                        });
                    }
                }
                // The Replace item takes caption 7.
                if ((commands & RTBContextMenuCommands.Replace) == RTBContextMenuCommands.Replace)
                {
                    items.Add(miReplace = new MenuItem(captions[7]) { Name = "miReplace", Enabled = false });
                }
            }

            if (items.Count > 0)
            {
                // Insertion order sets the displayed order, exactly as in the strip form.
                rtbContextMenu.MenuItems.AddRange(items.ToArray());
            }

            // Assigning ContextMenu makes the box show this legacy menu; no icons are applied on
            // this path.
            textBox.ContextMenu = rtbContextMenu;

            // Popup runs each time before the menu shows, so Enabled states reflect the box at
            // that moment.
            rtbContextMenu.Popup += rtbContextMenu_Popup;
            if (miCancel != null)
            {
                miCancel.Click += miCancel_Click;
            }
            if (miCut != null)
            {
                miCut.Click += miCut_Click;
            }
            if (miCopy != null)
            {
                miCopy.Click += miCopy_Click;
            }
            if (miPaste != null)
            {
                miPaste.Click += miPaste_Click;
            }
            if (miDelete != null)
            {
                miDelete.Click += miDelete_Click;
            }
            if (miSelectAll != null)
            {
                miSelectAll.Click += miSelectAll_Click;
            }
            // Next is wired before Previous here, the reverse of Generate. The order only affects
            // subscription order, not behaviour.
            if ((commands & RTBContextMenuCommands.SearchCommands) != 0)
            {
                if (miSearch != null)
                {
                    miSearch.Click += miSearch_Click;
                }
                if (miSearchNext != null)
                {
                    miSearchNext.Click += miSearchNext_Click;
                }
                if (miSearchPrev != null)
                {
                    miSearchPrev.Click += miSearchPrev_Click;
                }
            }
            // Attaches no TextChanged handler, unlike Generate.
            return rtbContextMenu;
        }

        /// <summary>
        /// Returns a fresh ten-slot array in the order Undo, Cut, Copy, Paste, Delete, Select All,
        /// Search, Replace, SearchNext, SearchPrev. All index literals elsewhere in this class
        /// depend on this order.
        /// </summary>
        private static string[] PreloadCaptions(params string[] customCaptions)
        {
            // The culture is read on each call, so menus built or updated on threads with
            // different UI cultures can get different captions.
            var localeName = Localizations.CurrentThreadUICultureName;

            // GetLocalization is called with the culture name and key. What it returns for a
            // culture missing from localStrings is decided inside Localizations.
            var captions = new string[]
            {
                localStrings.GetLocalization(localeName, "Undo"),
                localStrings.GetLocalization(localeName, "Cut"),
                localStrings.GetLocalization(localeName, "Copy"),
                localStrings.GetLocalization(localeName, "Paste"),
                localStrings.GetLocalization(localeName, "Delete"),
                localStrings.GetLocalization(localeName, "Select All"),
                localStrings.GetLocalization(localeName, "Search"),
                localStrings.GetLocalization(localeName, "Replace"),
                localStrings.GetLocalization(localeName, "SearchNext"),
                localStrings.GetLocalization(localeName, "SearchPrev")
            };
            // Custom entries override by position. A null or whitespace entry keeps the localized
            // default, so { null, "Snip" } renames only Cut. An array longer than ten runs past
            // the end of captions.
            if (customCaptions != null)
            {
                for (int k = 0; k < customCaptions.Length; k++)
                {
                    if (!string.IsNullOrWhiteSpace(customCaptions[k]))
                    {
                        captions[k] = customCaptions[k];
                    }
                }
            }
            return captions;
        }

        /// <summary>
        /// Re-captions a box's existing menus, for example after the UI culture has changed. Unlike
        /// Generate, it does not fall back to CustomCaptions.
        /// </summary>
        public static void UpdateLocale(TextBoxBase textBox, params string[] customCaptions)
        {
            // A caller passing no captions gets an empty array here, so pure localized defaults
            // for the current culture are used.
            string[] captions = PreloadCaptions(customCaptions);

            // Both the legacy menu and the strip are checked, because a box can carry either or
            // both. Items are matched by the names set at generation.
            ContextMenu menu = textBox.ContextMenu;
            if (menu != null)
            {
                MenuItem item;
                // The string indexer finds items by Name and yields null when an item is absent,
                // so commands excluded at generation are simply skipped.
                item = menu.MenuItems["miCancel"];
                if (item != null)
                {
                    item.Text = captions[0];
                }
                item = menu.MenuItems["miCut"];
                if (item != null)
                {
                    item.Text = captions[1];
                }
                item = menu.MenuItems["miCopy"];
                if (item != null)
                {
                    item.Text = captions[2];
                }
                item = menu.MenuItems["miPaste"];
                if (item != null)
                {
                    item.Text = captions[3];
                }
                item = menu.MenuItems["miDelete"];
                if (item != null)
                {
                    item.Text = captions[4];
                }
                item = menu.MenuItems["miSelectAll"];
                if (item != null)
                {
                    item.Text = captions[5];
                }
                item = menu.MenuItems["miSearch"];
                if (item != null)
                {
                    item.Text = captions[6];
                }
                item = menu.MenuItems["miSearchNext"];
                if (item != null)
                {
                    item.Text = captions[8];
                }
                item = menu.MenuItems["miSearchPrev"];
                if (item != null)
                {
                    item.Text = captions[9];
                }
            }
            // Same name-to-slot mapping as the legacy block above; slot 7 (Replace) is not touched
            // in either block.
            ContextMenuStrip strip = textBox.ContextMenuStrip;
            if (strip != null)
            {
                ToolStripItem item;
                // ToolStripItemCollection's key indexer also returns null for a missing name, so
                // excluded commands are skipped.
                item = strip.Items["miCancel"];
                if (item != null)
                {
                    item.Text = captions[0];
                }
                item = strip.Items["miCut"];
                if (item != null)
                {
                    item.Text = captions[1];
                }
                item = strip.Items["miCopy"];
                if (item != null)
                {
                    item.Text = captions[2];
                }
                item = strip.Items["miPaste"];
                if (item != null)
                {
                    item.Text = captions[3];
                }
                item = strip.Items["miDelete"];
                if (item != null)
                {
                    item.Text = captions[4];
                }
                item = strip.Items["miSelectAll"];
                if (item != null)
                {
                    item.Text = captions[5];
                }
                item = strip.Items["miSearch"];
                if (item != null)
                {
                    item.Text = captions[6];
                }
                item = strip.Items["miSearchNext"];
                if (item != null)
                {
                    item.Text = captions[8];
                }
                item = strip.Items["miSearchPrev"];
                if (item != null)
                {
                    item.Text = captions[9];
                }
            }
        }

        #endregion

        /// <summary>
        /// Decides whether Paste should be offered for the given clipboard format, based on the box
        /// type.
        /// </summary>
        private static bool CanPaste(TextBoxBase textBox, DataFormats.Format clipFormat)
        {
            RichTextBox rtb = textBox as RichTextBox;
            if (rtb != null)
            {
                // RichTextBox.CanPaste answers for the clipboard's current contents in this
                // format.
                return rtb.CanPaste(clipFormat);
            }

            TextBox tb = textBox as TextBox;
            // For a plain TextBox, paste is offered only if the box is enabled, editable and the
            // clipboard holds the format's name. Any other TextBoxBase type gets false.
            return (tb != null) ? (tb.Enabled && !tb.ReadOnly && Clipboard.ContainsData(clipFormat.Name)) : false;
        }

        #region  Event Handlers

        /// <summary>
        /// Recomputes every item's Enabled state, and the Undo row's visibility, from the box just
        /// before the strip shows.
        /// </summary>
        private static void rtbContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            RTBContextMenuStrip menu = sender as RTBContextMenuStrip;
            // SourceControl is the control the strip was opened from. If that is not a text box,
            // the box given at generation is used.
            TextBoxBase textBox = (menu.SourceControl as TextBoxBase) ?? menu.TextBox;

            // Items are looked up by name because the handler is shared by all strips; an item
            // excluded at generation comes back null and its step is skipped.
            ToolStripMenuItem miCancel = GetMenuItem(menu, "miCancel"),
                              miDelete = GetMenuItem(menu, "miDelete"),
                              miCut = GetMenuItem(menu, "miCut"),
                              miCopy = GetMenuItem(menu, "miCopy"),
                              miPaste = GetMenuItem(menu, "miPaste"),
                              miSelectAll = GetMenuItem(menu, "miSelectAll"),
                              miSearch = GetMenuItem(menu, "miSearch"),
                              miSearchPrev = GetMenuItem(menu, "miSearchPrev"),
                              miSearchNext = GetMenuItem(menu, "miSearchNext");

            // The length and selection are sampled once, before the branches that use them.
            int textLength = textBox.TextLength;
            int selectedLength = textBox.SelectionLength;

            if (textBox != null)
            {
                if (miCancel != null)
                {
                    // Undo is enabled only when the box is editable and has something to undo. A
                    // read-only box hides Undo and its separator rather than showing it greyed
                    // out.
                    miCancel.Enabled = !textBox.ReadOnly && textBox.CanUndo;
                    bool visible = !textBox.ReadOnly;
                    miCancel.Visible = visible;

                    // The separator is found by name. When Undo is hidden it goes too, so the menu
                    // does not start with a divider.
                    ToolStripItem miSeparator = menu.Items["miCancelSeparator"];
                    if(miSeparator != null)
                    {
                        miSeparator.Visible = visible;
                    }
                }
                if (miCut != null || miDelete != null)
                {
                    // Cut and Delete both change text, so they need an editable box and a
                    // non-empty selection. Copy only needs a selection, and stays available in
                    // read-only boxes.
                    bool hasSelection = !textBox.ReadOnly && selectedLength > 0;
                    if (miCut != null)
                    {
                        miCut.Enabled = hasSelection;
                    }
                    if (miDelete != null)
                    {
                        miDelete.Enabled = hasSelection;
                    }
                }
                if (miCopy != null)
                {
                    miCopy.Enabled = selectedLength > 0;
                }
                if (miPaste != null)
                {
                    // Paste is judged for plain text only; other clipboard formats do not enable
                    // it.
                    miPaste.Enabled = CanPaste(textBox, DataFormats.GetFormat(DataFormats.Text));
                }
                if (miSelectAll != null)
                {
                    // Select All is enabled while some text is still unselected. With 10
                    // characters: 3 selected gives enabled, 10 selected gives disabled, and an
                    // empty box is always disabled.
                    miSelectAll.Enabled = selectedLength < textLength && textLength > 0;
                }
                if (miSearch != null)
                {
                    // The search entries are enabled by the same rule, non-empty text, that
                    // textBox_TextChanged applies between openings.
                    miSearch.Enabled = textLength > 0;
                }
                if (miSearchPrev != null)
                {
                    miSearchPrev.Enabled = textLength > 0;
                }
                if (miSearchNext != null)
                {
                    miSearchNext.Enabled = textLength > 0;
                }
            }
            else
            {
                if (miCancel != null)
                {
                    miCancel.Enabled = false;
                }
                if (miDelete != null)
                {
                    miDelete.Enabled = false;
                }
                if (miCut != null)
                {
                    miCut.Enabled = false;
                }
                if (miCopy != null)
                {
                    miCopy.Enabled = false;
                }
                if (miPaste != null)
                {
                    miPaste.Enabled = false;
                }
                if (miSelectAll != null)
                {
                    miSelectAll.Enabled = false;
                }
                if (miSearch != null)
                {
                    miSearch.Enabled = false;
                }
                if (miSearchPrev != null)
                {
                    miSearchPrev.Enabled = false;
                }
                if (miSearchNext != null)
                {
                    miSearchNext.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The legacy-menu counterpart of the strip's Opening handler. It does not look up Search
        /// Previous/Next, so their state is left to EnableSearchMenuItems.
        /// </summary>
        private static void rtbContextMenu_Popup(object sender, EventArgs e)
        {
            RTBContextMenu menu = sender as RTBContextMenu;
            // Same source resolution as the strip handler: the control that showed the menu, else
            // the box given at generation.
            TextBoxBase textBox = (menu.SourceControl as TextBoxBase) ?? menu.TextBox;

            MenuItem miCancel, miDelete, miCut, miCopy, miPaste, miSelectAll, miSearch;
            // Find with searchAllChildren false scans top-level items only. The first match is
            // taken, and null is used when there is none.
            MenuItem[] items = menu.MenuItems.Find("miCancel", false);
            if (items.Length > 0)
            {
                miCancel = items[0];
            }
            else
            {
                miCancel = null;
            }
            items = menu.MenuItems.Find("miDelete", false);
            if (items.Length > 0)
            {
                miDelete = items[0];
            }
            else
            {
                miDelete = null;
            }
            items = menu.MenuItems.Find("miCut", false);
            if (items.Length > 0)
            {
                miCut = items[0];
            }
            else
            {
                miCut = null;
            }
            items = menu.MenuItems.Find("miCopy", false);
            if (items.Length > 0)
            {
                miCopy = items[0];
            }
            else
            {
                miCopy = null;
            }
            items = menu.MenuItems.Find("miPaste", false);
            if (items.Length > 0)
            {
                miPaste = items[0];
            }
            else
            {
                miPaste = null;
            }
            items = menu.MenuItems.Find("miSelectAll", false);
            if (items.Length > 0)
            {
                miSelectAll = items[0];
            }
            else
            {
                miSelectAll = null;
            }
            items = menu.MenuItems.Find("miSearch", false);
            if (items.Length > 0)
            {
                miSearch = items[0];
            }
            else
            {
                miSearch = null;
            }

            int textLength = textBox.TextLength;
            int selectedLength = textBox.SelectionLength;

            // The rules below match the strip handler: Undo needs an editable box with undo
            // history, Cut and Delete need an editable box and a selection, Copy a selection,
            // Select All some unselected text, and Search any text.
            if (textBox != null)
            {
                if (miCancel != null)
                {
                    miCancel.Enabled = !textBox.ReadOnly && textBox.CanUndo;
                    bool visible = !textBox.ReadOnly;
                    miCancel.Visible = visible;

                    // The separator's visibility follows Undo's, so a read-only box's menu does
                    // not lead with a divider.
                    MenuItem[] seps = menu.MenuItems.Find("miCancelSeparator", false);
                    if (seps != null && seps.Length > 0)
                    {
                        seps[0].Visible = visible;
                    }
                }
                if (miCut != null)
                {
                    miCut.Enabled = !textBox.ReadOnly && selectedLength > 0;
                }
                if (miDelete != null)
                {
                    miDelete.Enabled = !textBox.ReadOnly && selectedLength > 0;
                }
                if (miCopy != null)
                {
                    miCopy.Enabled = selectedLength > 0;
                }
                if (miPaste != null)
                {
                    miPaste.Enabled = CanPaste(textBox, DataFormats.GetFormat(DataFormats.Text));
                }
                if (miSelectAll != null)
                {
                    miSelectAll.Enabled = selectedLength < textLength && textLength > 0;
                }
                if (miSearch != null)
                {
                    miSearch.Enabled = textLength > 0;
                }
            }
            else
            {
                if (miCancel != null)
                {
                    miCancel.Enabled = false;
                }
                if (miCut != null)
                {
                    miCut.Enabled = false;
                }
                if (miCopy != null)
                {
                    miCopy.Enabled = false;
                }
                if (miPaste != null)
                {
                    miPaste.Enabled = false;
                }
                if (miDelete != null)
                {
                    miDelete.Enabled = false;
                }
                if (miSelectAll != null)
                {
                    miSelectAll.Enabled = false;
                }
                if (miSearch != null)
                {
                    miSearch.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The item resolves its box through its menu; if no box is found, the ?. makes the click
        /// do nothing.
        /// </summary>
        private static void miCancel_Click(object sender, EventArgs e)
        {
            GetParentRTBFromItem(sender)?.Undo();
        }

        private static void miCut_Click(object sender, EventArgs e)
        {
            GetParentRTBFromItem(sender)?.Cut();
        }

        private static void miCopy_Click(object sender, EventArgs e)
        {
            GetParentRTBFromItem(sender)?.Copy();
        }

        /// <summary>
        /// For a TextBox, Paste is called through the TextBox type, and for other boxes through
        /// TextBoxBase. A null parent does nothing.
        /// </summary>
        private static void miPaste_Click(object sender, EventArgs e)
        {
            var parent = GetParentRTBFromItem(sender);
            if (parent is TextBox)
            {
                (parent as TextBox)?.Paste();
            }
            else
            {
                parent?.Paste();
            }
        }

        /// <summary>
        /// Deletes by replacing the selection with an empty string. The menu enables Delete only
        /// when something is selected.
        /// </summary>
        private static void miDelete_Click(object sender, EventArgs e)
        {
            TextBoxBase parent = GetParentRTBFromItem(sender);
            if (parent != null)
            {
                // Assigning SelectedText also makes the removal undoable through the box's Undo.
                parent.SelectedText = string.Empty;
            }
        }

        /// <summary>
        /// Selects the whole text of the box behind the menu.
        /// </summary>
        private static void miSelectAll_Click(object sender, EventArgs e)
        {
            TextBoxBase parent = GetParentRTBFromItem(sender);
            if (parent != null)
            {
                parent.SelectAll();
                // Focus follows SelectAll so the box holds input focus with its full selection
                // after the menu closes.
                parent.Focus();
            }
        }

        /// <summary>
        /// Opens the menu's search dialog on the menu's own TextBox, not on SourceControl as the
        /// edit handlers do.
        /// </summary>
        private static void miSearch_Click(object sender, EventArgs e)
        {
            var parent = GetParentRTBMenuFromItem(sender);
            // SearchDialog is taken from the menu, so each generated menu carries the dialog its
            // search items drive.
            parent.SearchDialog.Show(parent.TextBox);
        }

        /// <summary>
        /// Repeats a search through the menu's dialog, passing false as the second argument to
        /// Find; the Previous handler passes true.
        /// </summary>
        private static void miSearchNext_Click(object sender, EventArgs e)
        {
            var parent = GetParentRTBMenuFromItem(sender);
            parent.SearchDialog.Find(parent.SearchDialog, false);
        }

        /// <summary>
        /// Same call as the Next handler, with true as the second argument to Find.
        /// </summary>
        private static void miSearchPrev_Click(object sender, EventArgs e)
        {
            var parent = GetParentRTBMenuFromItem(sender);
            parent.SearchDialog.Find(parent.SearchDialog, true);
        }

        /// <summary>
        /// Runs on every text edit of a box set up by Generate, enabling the search items exactly
        /// while the box has text.
        /// </summary>
        private static void textBox_TextChanged(object sender, EventArgs e)
        {
            if (sender is TextBoxBase)
            {
                TextBoxBase txt = sender as TextBoxBase;
                // The strip is preferred; the legacy menu is checked only when the box has no
                // strip. Either must implement IRTBContexMenu to be touched.
                if (txt.ContextMenuStrip != null)
                {
                    IRTBContexMenu rtbMenu = txt.ContextMenuStrip as IRTBContexMenu;
                    if (rtbMenu != null)
                    {
                        EnableSearchMenuItems(rtbMenu, txt.TextLength > 0);
                    }
                }
                else
                if (txt.ContextMenu != null)
                {
                    IRTBContexMenu rtbMenu = txt.ContextMenu as IRTBContexMenu;
                    if (rtbMenu != null)
                    {
                        EnableSearchMenuItems(rtbMenu, txt.TextLength > 0);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Maps a clicked item back to its menu: a legacy MenuItem through GetContextMenu, anything
        /// else as a ToolStripMenuItem through Owner. This works for the top-level items created
        /// here.
        /// </summary>
        private static IRTBContexMenu GetParentRTBMenuFromItem(Object sender)
        {
            if (sender is MenuItem)
            {
                return (sender as MenuItem).GetContextMenu() as IRTBContexMenu;
            }
            else
            {
                return (sender as ToolStripMenuItem).Owner as IRTBContexMenu;
            }
        }

        /// <summary>
        /// Returns the box an item should act on: the menu's SourceControl when it is a text box,
        /// otherwise the box given when the menu was generated.
        /// </summary>
        private static TextBoxBase GetParentRTBFromItem(Object sender)
        {
            TextBoxBase source;
            if (sender is MenuItem)
            {
                RTBContextMenu parent = (sender as MenuItem).GetContextMenu() as RTBContextMenu;
                // SourceControl is preferred so that a menu opened from a different text box acts
                // on that box.
                source = parent.SourceControl as TextBoxBase;
                return (source != null) ? source : parent.TextBox;
            }
            else
            {
                RTBContextMenuStrip parent = (sender as ToolStripMenuItem).Owner as RTBContextMenuStrip;
                source = parent.SourceControl as TextBoxBase;
                return (source != null) ? source : parent.TextBox;
            }
        }

        /// <summary>
        /// Looks up a top-level strip item by Name. Returns null when it is absent or when the
        /// match is not a ToolStripMenuItem, such as a separator.
        /// </summary>
        private static ToolStripMenuItem GetMenuItem(RTBContextMenuStrip menu, String name)
        {
            ToolStripItem[] items = menu.Items.Find(name, false);
            if (items.Length == 0)
            {
                return null;
            }
            // With duplicate names, only the first match is returned.
            return items[0] as ToolStripMenuItem;
        }

        /// <summary>
        /// Legacy counterpart: returns the first top-level MenuItem with this name, or null when
        /// none exists.
        /// </summary>
        private static MenuItem GetMenuItem(RTBContextMenu menu, String name)
        {
            MenuItem[] items = menu.MenuItems.Find(name, false);
            if (items.Length == 0)
            {
                return null;
            }
            return items[0];
        }

        /// <summary>
        /// Sets Search, Search Previous and Search Next to the given state on whichever menu type
        /// is passed; missing items are skipped.
        /// </summary>
        private static void EnableSearchMenuItems(IRTBContexMenu rtbMenu, Boolean enabled)
        {
            if (rtbMenu is RTBContextMenuStrip)
            {
                RTBContextMenuStrip rtbMenuStrip = rtbMenu as RTBContextMenuStrip;
                ToolStripMenuItem miSearch = GetMenuItem(rtbMenuStrip, "miSearch"),
                                    miSearchPrev = GetMenuItem(rtbMenuStrip, "miSearchPrev"),
                                    miSearchNext = GetMenuItem(rtbMenuStrip, "miSearchNext");
                // On the strip, Enabled is assigned only when it differs, so repeated TextChanged
                // events with no change of emptiness leave the items untouched.
                if (miSearch != null && miSearch.Enabled != enabled)
                {
                    miSearch.Enabled = enabled;
                }
                if (miSearchPrev != null && miSearchPrev.Enabled != enabled)
                {
                    miSearchPrev.Enabled = enabled;
                }
                if (miSearchNext != null && miSearchNext.Enabled != enabled)
                {
                    miSearchNext.Enabled = enabled;
                }
            }
            else
            {
                // Any menu that is not an RTBContextMenuStrip is treated as an RTBContextMenu, and
                // its items are set without the change check.
                RTBContextMenu rtbMenuStrip = rtbMenu as RTBContextMenu;
                MenuItem miSearch = GetMenuItem(rtbMenuStrip, "miSearch"),
                            miSearchPrev = GetMenuItem(rtbMenuStrip, "miSearchPrev"),
                            miSearchNext = GetMenuItem(rtbMenuStrip, "miSearchNext");
                if (miSearch != null)
                {
                    miSearch.Enabled = enabled;
                }
                if (miSearchPrev != null)
                {
                    miSearchPrev.Enabled = enabled;
                }
                if (miSearchNext != null)
                {
                    miSearchNext.Enabled = enabled;
                }
            }
        }
    }
}
