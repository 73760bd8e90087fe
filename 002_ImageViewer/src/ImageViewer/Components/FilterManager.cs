/*
 * Builds the option lists for four image filters (image size, icon size, format and type) and
 * tracks the current choice for each. Each option list holds typed FilterItem entries that pair a
 * display label with an enum value. Changing a selection through its property raises FilterChanged
 * once, with the old value of every filter and the new value of only the filter that was set.
 * Image size and icon size are linked: picking an icon size switches the image size to Icon, and
 * picking another image size resets the icon size to All. GetValue turns a name or label back into
 * its enum value, and falls back to the first entry of the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using ImageViewer.Enums;

namespace ImageViewer.Components
{
    internal class FilterManager
    {
        /// <summary>
        /// Each list holds FilterItem&lt;T&gt; entries for one enum type. Entry 0 is the catch-all
        /// value ("Tous"/"Toutes") that GetValue returns when nothing matches, so it must stay
        /// first.
        /// </summary>
        private List<FilterItem> imageSizes;
        private List<FilterItem> iconSizes;
        private List<FilterItem> imageFormats;
        private List<FilterItem> imageTypes;

        /// <summary>
        /// These fields hold the current selections. Change them through the Selected* setters so
        /// that FilterChanged fires and the coupling between image size and icon size holds.
        /// </summary>
        private ImageSize selectedImageSize;
        private IconSize selectedIconSize;
        private ImageFormat selectedImageFormat;
        private ImageType selectedImageType;

        public FilterManager()
        {
            // Shared flag for the RLE entries. Entries with no initializer are available by
            // default, and the TGA and BMP entries are explicitly marked unavailable.
            var isAvailable = true;
            imageSizes = new List<FilterItem>()
            {
                new FilterItem<ImageSize>("Tous", ImageSize.All),
                new FilterItem<ImageSize>("Personnalisée", ImageSize.Custom),
                new FilterItem<ImageSize>("Large", ImageSize.Large),
                new FilterItem<ImageSize>("Moyenne", ImageSize.Medium),
                new FilterItem<ImageSize>("Petite", ImageSize.Small),
                new FilterItem<ImageSize>("Icône", ImageSize.Icon)
            };

            iconSizes = new List<FilterItem>()
            {
                new FilterItem<IconSize>("Toutes", IconSize.All),
                new FilterItem<IconSize>("32 x 32", IconSize.Small),
                new FilterItem<IconSize>("64 x 64", IconSize.Medium),
                new FilterItem<IconSize>("128 x 128", IconSize.Large),
            };

            imageFormats = new List<FilterItem>()
            {
                new FilterItem<ImageFormat>("Tous", ImageFormat.Unknown),
                new FilterItem<ImageFormat>("DDS", ImageFormat.DDS),
                new FilterItem<ImageFormat>("PNG", ImageFormat.PNG),
                new FilterItem<ImageFormat>("JPG", ImageFormat.JPGAlfa),
                new FilterItem<ImageFormat>("RLE", ImageFormat.RLE) { IsAvailable = isAvailable },
                new FilterItem<ImageFormat>("TGA", ImageFormat.TGA) { IsAvailable = false },
                new FilterItem<ImageFormat>("BMP", ImageFormat.BMP) { IsAvailable = false }
            };

            // Type labels show the value as eight uppercase hex digits, then two spaces and a
            // dash, then the label text. That text already carries its own leading space.
            var format = "0x{0:X8}  - {1}";

            imageTypes = new List<FilterItem>()
            {
                new FilterItem<ImageType>("Tous", ImageType.None),

                new FilterItem<ImageType>(string.Format(format, 0xB2D882, " DDS"), ImageType.DDS),
                new FilterItem<ImageType>(string.Format(format, 0xB6C8B6A0, " DDS Skintone"), ImageType.DDS_SKINTONE),
                new FilterItem<ImageType>(string.Format(format, 0x2F7D0004, " PNG"), ImageType.PNG),
                new FilterItem<ImageType>(string.Format(format, 0xD33C281E, " BPI"), ImageType.BPI),
                new FilterItem<ImageType>(string.Format(format, 0x3BD45407, " HHI"), ImageType.HHI),
                new FilterItem<ImageType>(string.Format(format, 0x00DE5AC5, " RMI"), ImageType.RMI),
                new FilterItem<ImageType>(string.Format(format, 0x56278554, " SGI"), ImageType.SGI),

                new FilterItem<ImageType>(string.Format(format, 0x9C925813, " CAS_FACE"), ImageType.THUM_CAS_FACE),
                new FilterItem<ImageType>(string.Format(format, 0x5B282D45, " CAS_MORPH"), ImageType.THUM_CAS_MORPH),
                new FilterItem<ImageType>(string.Format(format, 0xCD9DE247, " CAS_STYLE"), ImageType.THUM_CAS_STYLE),

                new FilterItem<ImageType>(string.Format(format, 0x3C1AF1F2, " CAS_THUMB"), ImageType.THUM_CAS_THUMB),
                new FilterItem<ImageType>(string.Format(format, 0x3C2A8647, " OBJ_THUMB"), ImageType.THUM_OBJ_THUMB),

                new FilterItem<ImageType>(string.Format(format, 0xE18CAEE2, " SIM_ICON"), ImageType.THUM_SIM_ICON),
                new FilterItem<ImageType>(string.Format(format, 0x16CCF748, " SIM_MOOD"), ImageType.THUM_SIM_MOOD),
                new FilterItem<ImageType>(string.Format(format, 0xE254AE6E, " SIM_MORPH"), ImageType.THUM_SIM_MORPH),
                new FilterItem<ImageType>(string.Format(format, 0xC1ED6D35, " SIM_UNKN"), ImageType.THUM_SIM_UNKN),

                new FilterItem<ImageType>(string.Format(format, 0xA1FF2FC4, " WORLD_LOT"), ImageType.THUM_WORLD_LOT),
                new FilterItem<ImageType>(string.Format(format, 0x0D338A3A, " WORLD_LOTSQUARE"), ImageType.THUM_WORLD_LOTSQUARE),

                new FilterItem<ImageType>(string.Format(format, 0x3453CF95, " RLE2") ,ImageType.RLE2) { IsAvailable = isAvailable },
                new FilterItem<ImageType>(string.Format(format, 0xBA856C78, " RLES") ,ImageType.RLES) { IsAvailable = isAvailable },
                new FilterItem<ImageType>(string.Format(format, 0x2F7D0006, " TGA"), ImageType.TGA) { IsAvailable = false },
            };
        }

        /// <summary>
        /// The lists are exposed read-only, but the FilterItem objects in them stay mutable:
        /// callers can change Text, IsAvailable and IsSelected.
        /// </summary>
        public IReadOnlyList<FilterItem> ImageSizes => imageSizes;

        public IReadOnlyList<FilterItem> IconSizes => iconSizes;

        public IReadOnlyList<FilterItem> ImageFormats => imageFormats;

        public IReadOnlyList<FilterItem> ImageTypes => imageTypes;

        public ImageSize SelectedImageSize
        {
            get { return selectedImageSize; }
            // Assigning the current value does nothing. On a real change, the field is updated
            // before the event fires, so handlers already see the new value through the getters.
            set
            {
                if (value != selectedImageSize)
                {
                    var oldValue = selectedImageSize;
                    selectedImageSize = value;
                    // A non-All icon size is reset silently inside the same event. NewIconSize
                    // stays null, so handlers see the reset only as OldIconSize differing from the
                    // current SelectedIconSize.
                    if (selectedIconSize != IconSize.All)
                    {
                        var oldIconSize = selectedIconSize;
                        selectedIconSize = IconSize.All;
                        OnFilterChanged(new FilterChangedEventArgs(oldValue, oldIconSize, selectedImageFormat, selectedImageType, value, null, null, null));
                    }
                    else
                    {
                        OnFilterChanged(new FilterChangedEventArgs(oldValue, selectedIconSize, selectedImageFormat, selectedImageType, value, null, null, null));
                    }
                }
            }
        }

        public IconSize SelectedIconSize
        {
            get { return selectedIconSize; }
            // Any icon-size change also forces the image size to Icon if it is not Icon already,
            // all in one event. NewImageSize stays null even then, so handlers should read the
            // current image size from the manager.
            set
            {
                if (value != selectedIconSize)
                {
                    var oldValue = selectedIconSize;
                    selectedIconSize = value;
                    if (selectedImageSize == ImageSize.Icon)
                    {
                        OnFilterChanged(new FilterChangedEventArgs(selectedImageSize, oldValue, selectedImageFormat, selectedImageType, null, value, null, null));
                    }
                    else
                    {
                        var oldImageSize = selectedImageSize;
                        selectedImageSize = ImageSize.Icon;
                        OnFilterChanged(new FilterChangedEventArgs(oldImageSize, oldValue, selectedImageFormat, selectedImageType, null, value, null, null));
                    }
                }
            }
        }

        public ImageFormat SelectedImageFormat
        {
            get { return selectedImageFormat; }
            // Format and type changes affect no other filter. Each raises one event that carries
            // its own new value and the unchanged current values of the rest.
            set
            {
                if (value != selectedImageFormat)
                {
                    var oldValue = selectedImageFormat;
                    selectedImageFormat = value;
                    OnFilterChanged(new FilterChangedEventArgs(selectedImageSize, selectedIconSize, oldValue, selectedImageType, null, null, value, null));
                }
            }
        }

        public ImageType SelectedImageType
        {
            get { return selectedImageType; }
            set
            {
                if (value != selectedImageType)
                {
                    var oldValue = selectedImageType;
                    selectedImageType = value;
                    OnFilterChanged(new FilterChangedEventArgs(selectedImageSize, selectedIconSize, selectedImageFormat, oldValue, null, null, null, value));
                }
            }
        }

        /// <summary>
        /// These are plain auto-properties: setting them raises no FilterChanged and does not
        /// affect IsDefault.
        /// </summary>
        public Size CustomImageMinimumSize { get; set; }
        public Size CustomImageMaximumSize { get; set; }
        public ulong? ImageId { get; set; }
        public int[] TextureCount { get; set; }

        /// <summary>
        /// Icon size is not checked here. The setters keep a non-All icon size only alongside
        /// ImageSize.Icon, and that already makes this false.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return selectedImageSize == ImageSize.All
                    && selectedImageFormat == ImageFormat.Unknown
                    && selectedImageType == ImageType.None;
            }
        }

        public ImageSize GetImageSize(string name)
        {
            return GetValue<ImageSize>(name, imageSizes);
        }

        public IconSize GetIconSize(string name)
        {
            return GetValue<IconSize>(name, iconSizes);
        }

        public ImageFormat GetImageFormat(string name)
        {
            return GetValue<ImageFormat>(name, imageFormats);
        }

        public ImageType GetImageType(string name)
        {
            return GetValue<ImageType>(name, imageTypes);
        }

        /// <summary>
        /// Matching tries Name (the enum's ToString text by default) first, then the display Text.
        /// For example, GetImageSize("Large") matches by Name, and GetImageSize("Moyenne") falls
        /// through to the Text match and yields Medium. The `as FilterItem&lt;T&gt;` cast also
        /// skips a match whose item has a different enum type.
        /// </summary>
        private T GetValue<T>(string name, IList<FilterItem> list)
        {
            var item =
                (list.FirstOrDefault(k => k.Name == name) as FilterItem<T>) ??
                (list.FirstOrDefault(k => k.Text == name) as FilterItem<T>);
            if (item == null)
            {
                // An unknown or null name yields the list's first entry. For example,
                // GetImageFormat("xyz") returns ImageFormat.Unknown.
                item = list[0] as FilterItem<T>;
            }
            return item.Value;
        }

        #region Events

        public event FilterChangedEventHandler FilterChanged;

        /// <summary>
        /// The handlers run synchronously after the field has changed. The null-conditional call
        /// makes a change with no subscribers a no-op.
        /// </summary>
        private void OnFilterChanged(FilterChangedEventArgs e)
        {
            FilterChanged?.Invoke(this, e);
        }

        #endregion
    }

    /// <summary>
    /// FilterItem is the non-generic base that stores the value as object, so items of different
    /// enum types can share one List&lt;FilterItem&gt;.
    /// </summary>
    [DebuggerDisplay("{Text}")]
    internal class FilterItem
    {
        public FilterItem(string text, object value)
        {
            // Without an explicit name, the enum value's ToString text becomes the lookup key.
            // This is the key GetValue compares before the display label.
            Name = value.ToString();
            Text = text;
            Value = value;
            IsAvailable = true;
        }

        public FilterItem(string name, string text, object value)
        {
            Name = name;
            Text = text;
            Value = value;
            IsAvailable = true;
        }

        public string Name { get; }

        public string Text { get; set; }

        public object Value { get; }

        /// <summary>
        /// Treats any value that converts to numeric zero as the default entry. A null value counts
        /// as not default.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return Value != null && (uint)Convert.ChangeType(Value, typeof(uint)) == 0;
            }
        }

        public bool IsAvailable { get; set; }

        public bool IsSelected { get; set; }
    }

    [DebuggerDisplay("{Text}")]
    internal class FilterItem<T> : FilterItem
    {
        public FilterItem(string text, T value) : base(text, value)
        {
        }

        public FilterItem(string name, string text, T value) : base(name, text, value)
        {
        }

        public new T Value => (T)base.Value;
    }

    internal class FilterChangedEventArgs
    {
        /// <summary>
        /// Old values are always supplied by FilterManager. New values are non-null only for the
        /// filter whose setter ran, so a null new value means that filter was not the one assigned.
        /// </summary>
        public FilterChangedEventArgs(ImageSize? oldImageSize, IconSize? oldIconSize, ImageFormat? oldImageFormat, ImageType? oldImageType,
            ImageSize? newImageSize, IconSize? newIconSize, ImageFormat? newImageFormat, ImageType? newImageType)
        {
            NewImageSize = newImageSize;
            NewIconSize = newIconSize;
            NewImageFormat = newImageFormat;
            NewImageType = newImageType;

            // A null old value becomes the enum's zero value rather than staying null, so Old*
            // properties are never nullable.
            OldImageSize = oldImageSize ?? default(ImageSize);
            OldIconSize = oldIconSize ?? default(IconSize);
            OldImageFormat = oldImageFormat ?? default(ImageFormat);
            OldImageType = oldImageType ?? default(ImageType);
        }

        public ImageSize? NewImageSize { get; }
        public IconSize? NewIconSize { get; }
        public ImageFormat? NewImageFormat { get; }
        public ImageType? NewImageType { get; }

        public ImageSize OldImageSize { get; }
        public IconSize OldIconSize { get; }
        public ImageFormat OldImageFormat { get; }
        public ImageType OldImageType { get; }
    }
}
