/*
 * Groups visual style elements by theme class and part, with one nested static class per part and
 * one property per state. Most properties build their element with
 * VisualStyleElement.CreateElement on first read and store it in a static field, so every later
 * read returns that same instance. A few properties instead return the matching stock
 * VisualStyleElement entry and cache nothing. Nothing here checks that the active theme defines a
 * given class, part and state, so callers must do that before drawing.
 */
namespace System.Windows.Forms.VisualStyles
{
    public static class VisualStyleElementEx
    {
        /// <summary>
        /// The class name carries the Explorer:: prefix, so these glyphs come from the
        /// Explorer-themed tree view rather than the plain TreeView class further down.
        /// </summary>
        public static class ExplorerTreeView
        {
            // Constants used to initialize the VisualStyleElement
            private static readonly string className  = "Explorer::TreeView";
            /// <summary>
            /// Expand/collapse glyph at part 2. State 1 is Closed and state 2 is Opened, the same
            /// pairing that GlyphHot uses.
            /// </summary>
            public static class Glyph
            {
                private readonly static int part = 2;
                static VisualStyleElement closed;
                public static VisualStyleElement Closed
                {
                    get
                    {
                        // The element is built only while the field is still null, then kept. For
                        // example, the first read of Closed creates (Explorer::TreeView, 2, 1),
                        // and every later read returns that instance.
                        if (closed == null)
                            closed = VisualStyleElement.CreateElement(className, part, 1);
                        return closed;
                    }
                }

                static VisualStyleElement opened;
                public static VisualStyleElement Opened
                {
                    get
                    {
                        if (opened == null)
                            opened = VisualStyleElement.CreateElement(className, part, 2);
                        return opened;
                    }
                }
            }
            /// <summary>
            /// Hover form of the glyph at part 4, with the same state numbers as Glyph, so only the
            /// part differs between the two classes.
            /// </summary>
            public static class GlyphHot
            {
                private readonly static int part = 4;

                static VisualStyleElement closed;
                public static VisualStyleElement Closed
                {
                    get
                    {
                        if (closed == null)
                            closed = VisualStyleElement.CreateElement(className, part, 1);
                        return closed;
                    }
                }

                static VisualStyleElement opened;
                public static VisualStyleElement Opened
                {
                    get
                    {
                        if (opened == null)
                            opened = VisualStyleElement.CreateElement(className, part, 2);
                        return opened;
                    }
                }
            }
        }

        /// <summary>
        /// Plain TreeView class. Its Glyph forwards to stock elements, while its GlyphHot builds
        /// elements here.
        /// </summary>
        public static class TreeView
        {
            // Constants used to initialize the VisualStyleElement
            private static readonly string className  = "TreeView";

            /// <summary>
            /// There is no part field here. Both properties return the framework's own
            /// VisualStyleElement.TreeView.Glyph entries, so nothing is created or cached.
            /// </summary>
            public static class Glyph
            {
                public static VisualStyleElement Closed
                {
                    get
                    {
                        return VisualStyleElement.TreeView.Glyph.Closed;
                    }
                }

                public static VisualStyleElement Opened
                {
                    get
                    {
                        return VisualStyleElement.TreeView.Glyph.Opened;
                    }
                }
            }


            /// <summary>
            /// Same part 4 and state numbers as ExplorerTreeView.GlyphHot, but on the plain
            /// TreeView class.
            /// </summary>
            public static class GlyphHot
            {
                private readonly static int part = 4;

                static VisualStyleElement closed;
                /// <summary>
                /// The state-1 property is named ClosedNormal here, while its partner is still
                /// named Opened, so code switching between the two tree view classes must use this
                /// name.
                /// </summary>
                public static VisualStyleElement ClosedNormal
                {
                    get
                    {
                        if (closed == null)
                            closed = VisualStyleElement.CreateElement(className, part, 1);
                        return closed;
                    }
                }

                static VisualStyleElement opened;
                public static VisualStyleElement Opened
                {
                    get
                    {
                        if (opened == null)
                            opened = VisualStyleElement.CreateElement(className, part, 2);
                        return opened;
                    }
                }
            }
        }

        /// <summary>
        /// HEADER class. Item states are partly forwarded to stock elements, while the drop-down
        /// and overflow parts are built here.
        /// </summary>
        public static class Header
        {
            // Constants used to initialize the VisualStyleElement
            private static readonly string className  = "HEADER";
          
            /// <summary>
            /// Part 1. Normal, Hot and Pressed return the stock VisualStyleElement.Header.Item
            /// entries, so the part field below is read only by Selected, which is created as state
            /// 4.
            /// </summary>
            public static class Item
            {
                private readonly static int part = 1;

                public static VisualStyleElement Normal
                {
                    get
                    {
                        return VisualStyleElement.Header.Item.Normal;
                    }
                }

                public static VisualStyleElement Hot
                {
                    get
                    {
                        return VisualStyleElement.Header.Item.Hot;
                    }
                }

                public static VisualStyleElement Pressed
                {
                    get
                    {
                        return VisualStyleElement.Header.Item.Pressed;
                    }
                }

                static VisualStyleElement selected;
                public static VisualStyleElement Selected
                {
                    get
                    {
                        if (selected == null)
                            selected = VisualStyleElement.CreateElement(className, part, 4);
                        return selected;
                    }
                }
            }

            /// <summary>
            /// Part 5, with states 1 to 4 in the order Normal, Hot, Pressed, Selected. For example,
            /// Selected becomes (HEADER, 5, 4).
            /// </summary>
            public static class DropDown
            {
                private readonly static int part = 5;

                static VisualStyleElement normal;
                public static VisualStyleElement Normal
                {
                    get
                    {
                        if (normal == null)
                            normal = VisualStyleElement.CreateElement(className, part, 1);
                        return normal;
                    }
                }
                static VisualStyleElement hot;
                public static VisualStyleElement Hot
                {
                    get
                    {
                        if (hot == null)
                            hot = VisualStyleElement.CreateElement(className, part, 2);
                        return hot;
                    }
                }
                static VisualStyleElement pressed;
                public static VisualStyleElement Pressed
                {
                    get
                    {
                        if (pressed == null)
                            pressed = VisualStyleElement.CreateElement(className, part, 3);
                        return pressed;
                    }
                }
                static VisualStyleElement selected;
                public static VisualStyleElement Selected
                {
                    get
                    {
                        if (selected == null)
                            selected = VisualStyleElement.CreateElement(className, part, 4);
                        return selected;
                    }
                }
            }

            // HP_HEADEROVERFLOW 
            public static class Overflow
            {
                /// <summary>
                /// Part 7 exposes only states 1 to 3. Unlike DropDown it has no Selected member.
                /// </summary>
                private readonly static int part = 7;
                static VisualStyleElement normal;
                public static VisualStyleElement Normal
                {
                    get
                    {
                        if (normal == null)
                            normal = VisualStyleElement.CreateElement(className, part, 1);
                        return normal;
                    }
                }
            
                static VisualStyleElement hot; 
                public static VisualStyleElement Hot
                {
                    get
                    {
                        if (hot == null)
                            hot = VisualStyleElement.CreateElement(className, part, 2);
                        return hot;
                    }
                }
                
                static VisualStyleElement pressed;
                public static VisualStyleElement Pressed
                {
                    get
                    {
                        if (pressed == null)
                            pressed = VisualStyleElement.CreateElement(className, part, 3);
                        return pressed;
                    }
                }

            }
        }

        /// <summary>
        /// LISTBOX class. Border uses part 3 and Item uses part 5, and both map Normal, Hot,
        /// Pressed and Disabled to states 1, 2, 3 and 4.
        /// </summary>
        public static class ListBox
        {
            // Constants used to initialize the VisualStyleElement
            private static readonly string className = "LISTBOX";

            public static class Border
            {
                private readonly static int part = 3;

                static VisualStyleElement disabled;
                public static VisualStyleElement Disabled
                {
                    get
                    {
                        // Declared first but uses the highest state number, 4. The state number,
                        // not the declaration order, selects the look.
                        if (disabled == null)
                            disabled = VisualStyleElement.CreateElement(className, part, 4);
                        return disabled;
                    }
                }

                static VisualStyleElement hot;
                public static VisualStyleElement Hot
                {
                    get
                    {
                        if (hot == null)
                            hot = VisualStyleElement.CreateElement(className, part, 2);
                        return hot;
                    }
                }

                static VisualStyleElement normal;
                public static VisualStyleElement Normal
                {
                    get
                    {
                        if (normal == null)
                            normal = VisualStyleElement.CreateElement(className, part, 1);
                        return normal;
                    }
                }

                static VisualStyleElement pressed;
                public static VisualStyleElement Pressed
                {
                    get
                    {
                        if (pressed == null)
                            pressed = VisualStyleElement.CreateElement(className, part, 3);
                        return pressed;
                    }
                }
            }

            public static class Item
            {
                /// <summary>
                /// Same four state numbers as Border, so only the part value of 5 separates an item
                /// element from a border element.
                /// </summary>
                private readonly static int part = 5;

                static VisualStyleElement disabled;
                public static VisualStyleElement Disabled
                {
                    get
                    {
                        if (disabled == null)
                            disabled = VisualStyleElement.CreateElement(className, part, 4);
                        return disabled;
                    }
                }

                static VisualStyleElement hot;
                public static VisualStyleElement Hot
                {
                    get
                    {
                        if (hot == null)
                            hot = VisualStyleElement.CreateElement(className, part, 2);
                        return hot;
                    }
                }

                static VisualStyleElement normal;
                public static VisualStyleElement Normal
                {
                    get
                    {
                        if (normal == null)
                            normal = VisualStyleElement.CreateElement(className, part, 1);
                        return normal;
                    }
                }

                static VisualStyleElement pressed;
                public static VisualStyleElement Pressed
                {
                    get
                    {
                        if (pressed == null)
                            pressed = VisualStyleElement.CreateElement(className, part, 3);
                        return pressed;
                    }
                }
            }
        }

        /// <summary>
        /// LISTVIEW class, with a border part and two group-header parts whose state numbers are
        /// not contiguous.
        /// </summary>
        public static class ListView
        {
            // Constants used to initialize the VisualStyleElement
            private static readonly string className = "LISTVIEW";

            public static class Border
            {
                /// <summary>
                /// This field has no initializer, so it holds the int default of 0. Every Border
                /// element is therefore created with part 0; for example, Normal is (LISTVIEW, 0,
                /// 1).
                /// </summary>
                private readonly static int part;

                static VisualStyleElement disabled;
                public static VisualStyleElement Disabled
                {
                    get
                    {
                        if (disabled == null)
                            disabled = VisualStyleElement.CreateElement(className, part, 4);
                        return disabled;
                    }
                }

                static VisualStyleElement hot;
                public static VisualStyleElement Hot
                {
                    get
                    {
                        if (hot == null)
                            hot = VisualStyleElement.CreateElement(className, part, 2);
                        return hot;
                    }
                }

                static VisualStyleElement normal;
                public static VisualStyleElement Normal
                {
                    get
                    {
                        if (normal == null)
                            normal = VisualStyleElement.CreateElement(className, part, 1);
                        return normal;
                    }
                }

                static VisualStyleElement pressed;
                public static VisualStyleElement Pressed
                {
                    get
                    {
                        if (pressed == null)
                            pressed = VisualStyleElement.CreateElement(className, part, 3);
                        return pressed;
                    }
                }
            }

            /// <summary>
            /// Part 6. Its states are 1 Normal, 2 Hot, 3 Disabled, 11 Pressed, 12 HotPressed and 13
            /// PressedDisabled, so the gaps are part of the mapping.
            /// </summary>
            public static class GroupHeader
            {
                private readonly static int part = 6;

                static VisualStyleElement disabled;
                public static VisualStyleElement Disabled
                {
                    get
                    {
                        // The ?? with an assignment stores and returns the new element in one
                        // expression when the field is null. This has the same cache-once effect
                        // as the if-based properties above.
                        return disabled ?? (disabled = VisualStyleElement.CreateElement(className, part, 3));
                    }
                }
                
                static VisualStyleElement hot;
                public static VisualStyleElement Hot
                {
                    get
                    {
                        return hot ?? (hot = VisualStyleElement.CreateElement(className, part, 2));
                    }
                }
                
                static VisualStyleElement hotPressed;
                public static VisualStyleElement HotPressed
                {
                    get
                    {
                        return hotPressed ?? (hotPressed = VisualStyleElement.CreateElement(className, part, 12));
                    }
                }
                
                static VisualStyleElement normal;
                public static VisualStyleElement Normal
                {
                    get
                    {
                        return normal ?? (normal = VisualStyleElement.CreateElement(className, part, 1));
                    }
                }

                static VisualStyleElement pressed;
                public static VisualStyleElement Pressed
                {
                    get
                    {
                        return pressed ?? (pressed = VisualStyleElement.CreateElement(className, part, 11));
                    }
                }

                static VisualStyleElement pressedDisabled;
                public static VisualStyleElement PressedDisabled
                {
                    get
                    {
                        return pressedDisabled ?? (pressedDisabled = VisualStyleElement.CreateElement(className, part, 13));
                    }
                }
            }

            public static class GroupHeaderLine
            {
                /// <summary>
                /// Part 7 reuses GroupHeader's state numbers except for Disabled, which is 4 here
                /// instead of 3.
                /// </summary>
                private readonly static int part = 7;
                
                static VisualStyleElement disabled;
                public static VisualStyleElement Disabled
                {
                    get
                    {
                        return disabled ?? (disabled = VisualStyleElement.CreateElement(className, part, 4));
                    }
                }
                
                static VisualStyleElement hot;
                public static VisualStyleElement Hot
                {
                    get
                    {
                        return hot ?? (hot = VisualStyleElement.CreateElement(className, part, 2));
                    }
                }
                
                static VisualStyleElement hotPressed;
                public static VisualStyleElement HotPressed
                {
                    get
                    {
                        return hotPressed ?? (hotPressed = VisualStyleElement.CreateElement(className, part, 12));
                    }
                }
                
                static VisualStyleElement normal;
                public static VisualStyleElement Normal
                {
                    get
                    {
                        return normal ?? (normal = VisualStyleElement.CreateElement(className, part, 1));
                    }
                }

                static VisualStyleElement pressed;
                public static VisualStyleElement Pressed
                {
                    get
                    {
                        return pressed ?? (pressed = VisualStyleElement.CreateElement(className, part, 11));
                    }
                }

                static VisualStyleElement pressedDisabled;
                public static VisualStyleElement PressedDisabled
                {
                    get
                    {
                        return pressedDisabled ?? (pressedDisabled = VisualStyleElement.CreateElement(className, part, 13));
                    }
                }
            }
        }

        /// <summary>
        /// Explorer-themed list view class, written in capitals as EXPLORER::LISTVIEW, unlike the
        /// mixed-case tree view class name.
        /// </summary>
        public static class ExplorerListView
        {
            // Constants used to initialize the VisualStyleElement
            private static readonly string className = "EXPLORER::LISTVIEW";

            public static class Item
            {
                /// <summary>
                /// Part 1. Its states are 1 Normal, 2 Hot, 3 Selected, 4 Disabled, 5
                /// SelectedNotFocused and 6 HotSelected, so the declaration order does not follow
                /// the state numbers.
                /// </summary>
                private readonly static int part = 1;
                
                static VisualStyleElement disabled;
                public static VisualStyleElement Disabled
                {
                    get
                    {
                        return disabled ?? (disabled = VisualStyleElement.CreateElement(className, part, 4));                     
                    }
                }
              
                static VisualStyleElement hot;
                public static VisualStyleElement Hot
                {
                    get
                    {
                        return hot ?? (hot = VisualStyleElement.CreateElement(className, part, 2));                     
                    }
                }
              
                static VisualStyleElement hotSelected;
                public static VisualStyleElement HotSelected
                {
                    get
                    {
                        return hotSelected ?? (hotSelected = VisualStyleElement.CreateElement(className, part, 6));                     
                    }
                }
          
                static VisualStyleElement normal;
                public static VisualStyleElement Normal
                {
                    get
                    {
                        return normal ?? (normal = VisualStyleElement.CreateElement(className, part, 1));                     
                    }
                }
         
                static VisualStyleElement selected;
                public static VisualStyleElement Selected
                {
                    get
                    {
                        return selected ?? (selected = VisualStyleElement.CreateElement(className, part, 3));                     
                    }
                }
           
                static VisualStyleElement selectedNotFocused;
                public static VisualStyleElement SelectedNotFocused
                {
                    get
                    {
                        return selectedNotFocused ?? (selectedNotFocused = VisualStyleElement.CreateElement(className, part, 5));                     
                    }
                }
            }
        }

        public static class Rebar
        {
            // Constants used to initialize the VisualStyleElement
            private static readonly string className = "REBAR";

            public static class Bar
            {
                /// <summary>
                /// This part has no initializer and is 0, and Normal passes state 0 explicitly, so
                /// the element is (REBAR, 0, 0).
                /// </summary>
                private readonly static int part;

                static VisualStyleElement normal;
                public static VisualStyleElement Normal
                {
                    get
                    {
                        if (normal == null)
                            normal = VisualStyleElement.CreateElement(className, part, 0);
                        return normal;
                    }
                }
            }
        }

        public static class ToolBar
        {
            // Constants used to initialize the VisualStyleElement
            private static readonly string className = "TOOLBAR";

            public static class Bar
            {
                /// <summary>
                /// As in Rebar.Bar, both part and state are 0, giving (TOOLBAR, 0, 0).
                /// </summary>
                private readonly static int part;

                static VisualStyleElement normal;
                public static VisualStyleElement Normal
                {
                    get
                    {
                        if (normal == null)
                            normal = VisualStyleElement.CreateElement(className, part, 0);
                        return normal;
                    }
                }
            }
        }
    }
}
