using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Linq;
using System.Drawing.Imaging;
using SeldaZa.Drawing;
using System.Drawing.Drawing2D;

namespace SeldaZa.IO
{

    /// <summary>
    /// Represents an explorer thumbnail cache.
    /// </summary>
    public class ThumbCache : IDisposable
    {
        #region Public Enums

        /// <summary>
        /// Predefined thumbnail sizes.
        /// </summary>
        public enum ThumbSize
        {
            /// <summary>
            /// Default (96x96) size. Same as <see cref="ThumbSize.Large"/>
            /// </summary>
            Default,
            /// <summary>
            /// Small (16x16) size.
            /// </summary>
            Small,
            /// <summary>
            /// Medium (48x48) size.
            /// </summary>
            Medium,
            /// <summary>
            /// Large (96x96) size. Same as <see cref="ThumbSize.Default"/>
            /// </summary>
            Large,
            /// <summary>
            /// Very large (256x256) size.
            /// </summary>
            VeryLarge,
            /// <summary>
            /// Undefined (non-predefined) size.
            /// </summary>
            Custom
        }

        #endregion

        #region Private Constants

        private const string magic = "THUMBCACHE";

        #endregion

        #region Private Fields

        /// <summary>
        /// The image size.
        /// </summary>
        private static Size defaultImageSize = new Size(96, 96);
        /// <summary>
        /// The <see cref="Stream"/> instance.
        /// </summary>
        protected Stream stream;
        private string filename;
        private bool isDisposed;
        private ThumbCacheHeader header;
        private ThumbCacheItemCollection items;
        private bool hasUnusedSpace;

        #endregion

        /// <summary>
        /// The header version 1
        /// </summary>
        internal class ThumbCacheHeader
        {
            #region Private Fields

            private string magic;
            private int version;
            private byte reserved;
            private Size imageSize;
            private int itemCount;
            private int dataOffset;
            private int entrieOffset;

            #endregion

            #region Public Constructors
            /// <summary>
            /// Initializes a new instance of the <see cref="ThumbCacheHeader"/> class.
            /// </summary>
            public ThumbCacheHeader()
            {
                version = 1;
                // The 21 bytes after the signature are version (4), reserved (1), width and height
                // (2 + 2), item count (4) and two offsets (4 + 4). Parse requires this value, so
                // it must change together with the layout in Save and Parse.
                dataOffset = Encoding.Default.GetBytes(ThumbCache.magic).Length + 21;
                entrieOffset = dataOffset;
                imageSize = defaultImageSize;
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// The file Signature.
            /// </summary>
            public string Signature
            {
                get { return this.magic; }
            }
            /// <summary>
            /// The file version.
            /// </summary>
            public int Version
            {
                get { return this.version; }
                set { this.version = value; }
            }
            /// <summary>
            /// The reserved byte (Unknown usage).
            /// </summary>
            public byte Reserved
            {
                get { return this.reserved; }
                set { this.reserved = value; }
            }
            /// <summary>
            /// The thumbnails images size.
            /// </summary>
            public Size ImageSize
            {
                get { return this.imageSize; }
                set
                {
                    // Sizes must be square and between 16 and 512 on each side. Parse also goes
                    // through this setter, so a file with any other size fails to load.
                    if (value.IsEmpty)
                    {
                        throw new NotSupportedException("Thumbnail size should not be Size.Empty !");
                    }
                    else if (value.Width == 0 || value.Height == 0)
                    {
                        throw new NotSupportedException("Thumbnail size should not has width/height of zero !");
                    }
                    else if (value.Width != value.Height)
                    {
                        throw new NotSupportedException("Width and Height must have the same value !");
                    }
                    else if (value.Width < 16 || value.Height < 16)
                    {
                        throw new NotSupportedException("Thumbnail size is too small !");
                    }
                    else if (value.Width > 512 || value.Height > 512)
                    {
                        throw new NotSupportedException("Thumbnail size is too large !");
                    }
                    this.imageSize = value;
                }
            }
            /// <summary>
            /// The number of entries in this thumbcache DB file.
            /// </summary>
            public int ItemCount
            {
                get { return this.itemCount; }
                set { this.itemCount = value; }
            }
            /// <summary>
            /// The offset from the start of the file to the first cache entry.
            /// </summary>
            public int DataOffset
            {
                get { return this.dataOffset; }
                set { this.dataOffset = value; }
            }
            /// <summary>
            /// The offset from the start of the file to the entry table (Index).
            /// </summary>
            public int EntrieOffset
            {
                get { return this.entrieOffset; }
                set { this.entrieOffset = value; }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Create a new instance of <see cref="ThumbCacheHeader"/>.
            /// </summary>
            /// <returns>A new file header signature (identifier)</returns>
            /// <seealso cref="ThumbCache.magic"/>
            public static ThumbCacheHeader Create()
            {
                return new ThumbCacheHeader { magic = ThumbCache.magic };
            }
            /// <summary>
            /// Create a new instance of <see cref="ThumbCacheHeader"/>.
            /// </summary>
            /// <param name="imageSize">The image size</param>
            /// <returns>A new file header signature (identifier)</returns>
            public static ThumbCacheHeader Create(Size imageSize)
            {
                // The object initializer sets the size through the ImageSize property, so the
                // square 16..512 checks of its setter apply.
                return new ThumbCacheHeader { magic = ThumbCache.magic, ImageSize = imageSize };
            }

            #endregion
        }
        /// <summary>
        /// The Thumbnail Cached Items base collection.
        /// </summary>
        public class ThumbCacheItemCollection : KeyedCollection<string, ThumbCacheItem>
        {
            #region Internal Fields

            internal ThumbCache owner;

            #endregion

            #region Private Fields

            private ReadOnlyCollection<string> keys;

            #endregion

            #region Internal Constructors

            internal ThumbCacheItemCollection(ThumbCache owner)
            {
                if (owner == null)
                    throw new ArgumentNullException("owner");
                this.owner = owner;
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets an item with the specified key.
            /// </summary>
            /// <returns>The item associated with the specified key.</returns>
            public new ThumbCacheItem this[string key]
            {
                get { return base[key]; }
                set
                {
                    if (key == null)
                        throw new ArgumentNullException("key");
                    if (value == null)
                        throw new ArgumentNullException("value");

                    // The collection keys items by Name. An unnamed item takes the given key, but
                    // an item with another name is stored under that name, not under the key.
                    if (value.Name == null)
                        value.Name = key;

                    // An existing key is replaced in place, keeping its index; a new key is
                    // appended at the end.
                    if (!Contains(key))
                        InsertItem(Count, value);
                    else
                        SetItem(IndexOf(Dictionary[key]), value);
                }
            }
            /// <summary>
            /// Gets the index keys of the item collection.
            /// </summary>
            /// <returns>A <see cref="ReadOnlyCollection{T}"/> of the keys names.</returns>
            public ReadOnlyCollection<string> Keys
            {
                get
                {
                    // The key list is rebuilt on each access from the keys present at that time.
                    keys = this.Select(item => GetKeyForItem(item)).ToList().AsReadOnly();
                    return keys;
                }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Adds a new item to the collection.
            /// </summary>
            /// <param name="item">An already created <see cref="ThumbCacheItem"/> to add</param>
            /// <returns>Returns The added <see cref="ThumbCacheItem"/></returns>
            public ThumbCacheItem Add(ThumbCacheItem item)
            {
                base.Add(item);
                // The item is returned through its key, not the argument, because InsertItem may
                // have stored a clone.
                return base[GetKeyForItem(item)];
            }
            /// <summary>
            /// Adds a new item to the collection.
            /// </summary>
            /// <param name="key">The index key of thls item</param>
            /// <param name="image">The thumbnail image of this item</param>
            public ThumbCacheItem Add(string key, Image image, int checksum)
            {
                return Add(new ThumbCacheItem(key, image, checksum));
            }

            #endregion

            #region Protected Methods

            /// <summary>
            /// Clears all items from the collection.
            /// </summary>
            protected override void ClearItems()
            {
                // Clearing detaches every item from this cache, so the items can be added to
                // another cache without being cloned.
                foreach (ThumbCacheItem item in this.Items)
                    item.ThumbCache = null;
                base.ClearItems();
            }
            /// <summary>
            /// Gets the index key of the item to insert.
            /// </summary>
            /// <param name="item">The item to insert.</param>
            /// <exception cref="ArgumentNullException"></exception>
            protected override string GetKeyForItem(ThumbCacheItem item)
            {
                if (item == null)
                    throw new ArgumentNullException("item");
                return item.Name;
            }
            /// <summary>
            /// Inserts an item to the collection.
            /// </summary>
            /// <param name="index">The zero-based index of the item to insert.</param>
            /// <param name="item">The item to insert</param>
            /// <exception cref="ArgumentOutOfRangeException">The index is less than 0 or greater than <see cref="Collection{T}.Count" />.</exception>
            protected override void InsertItem(int index, ThumbCacheItem item)
            {
                if (index == -1)
                    throw new ArgumentOutOfRangeException("index");
                if (item == null)
                    throw new ArgumentNullException("item");
                if (item != null)
                {
                    if (item.ThumbCache == null)
                    {
                        item.ThumbCache = owner;
                        // An item with no owner is adopted and shrunk to the cache size if it is
                        // larger, so stored images never exceed the cache's ImageSize.
                        if ((item.ImageSize.Width > owner.ImageSize.Width) || (item.ImageSize.Height > owner.ImageSize.Height))
                            item.Image = AdjustImage(item.Image, owner.ImageSize);
                    }
                    else if (item.ThumbCache != owner)
                    {
                        // An item owned by another cache is cloned, so one item instance always
                        // belongs to one cache and the original stays untouched.
                        item = item.Clone();
                        item.ThumbCache = owner;
                        if ((item.ImageSize.Width > owner.ImageSize.Width) || (item.ImageSize.Height > owner.ImageSize.Height))
                            item.Image = AdjustImage(item.Image, owner.ImageSize);
                    }
                }
                base.InsertItem(index, item);
            }
            /// <summary>
            /// Removes an item from the collection.
            /// </summary>
            /// <param name="index">The zero-based index of the item to remove.</param>
            /// <exception cref="ArgumentOutOfRangeException">The index is less than 0 or greater than <see cref="Collection{T}.Count" />.</exception>
            protected override void RemoveItem(int index)
            {
                if ((index == -1) || (index >= Count))
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                ThumbCacheItem item = this.Items[index];
                // A removed item loses its owner, so adding it again later adopts it instead of
                // cloning it.
                if (item != null)
                    item.ThumbCache = null;
                base.RemoveItem(index);
            }
            /// <summary>
            /// Sets the item at the specified index of the collection.
            /// </summary>
            /// <param name="index">The zero-based index of the item to set.</param>
            /// <param name="item">The item to set</param>
            /// <exception cref="ArgumentOutOfRangeException">The index is less than 0 or greater than <see cref="Collection{T}.Count" />.</exception>
            protected override void SetItem(int index, ThumbCacheItem item)
            {
                if (index == -1)
                    throw new ArgumentOutOfRangeException("index");
                if (item == null)
                    throw new ArgumentNullException("item");
                if (item != null)
                {
                    if (item.ThumbCache == null)
                    {
                        item.ThumbCache = owner;
                        if ((item.ImageSize.Width > owner.ImageSize.Width) || (item.ImageSize.Height > owner.ImageSize.Height))
                            item.Image = AdjustImage(item.Image, owner.ImageSize);
                    }
                    else if (item.ThumbCache != owner)
                    {
                        // The same ownership rule as in InsertItem applies when replacing an item
                        // at an index.
                        item = item.Clone();
                        item.ThumbCache = owner;
                        if ((item.ImageSize.Width > owner.ImageSize.Width) || (item.ImageSize.Height > owner.ImageSize.Height))
                            item.Image = AdjustImage(item.Image, owner.ImageSize);
                    }
                }
                base.SetItem(index, item);
            }

            #endregion
        }

        #region Public Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbCache"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public ThumbCache(string filename, Size imageSize)
            : this(filename)
        {
            this.header.ImageSize = imageSize;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbCache"/> class.
        /// </summary>
        public ThumbCache(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }
            this.items = new ThumbCacheItemCollection(this);
            this.header = ThumbCacheHeader.Create();
            this.filename = filename;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbCache"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public ThumbCache(Stream stream, Size imageSize)
            : this(stream)
        {
            this.header.ImageSize = imageSize;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbCache"/> class.
        /// </summary>
        public ThumbCache(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            this.items = new ThumbCacheItemCollection(this);
            this.header = ThumbCacheHeader.Create();
            this.filename = "<stream>";
            this.stream = stream;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbCache"/> class.
        /// </summary>
        public ThumbCache(Size imageSize)
        {
            this.header = ThumbCacheHeader.Create(imageSize);
            this.items = new ThumbCacheItemCollection(this);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbCache"/> class.
        /// </summary>
        public ThumbCache()
        {
            this.header = ThumbCacheHeader.Create();
            this.items = new ThumbCacheItemCollection(this);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The default Image size of all cached thumbnail images (96x96).
        /// </summary>
        public static Size DefaultImageSize
        {
            get { return defaultImageSize; }
        }
        /// <summary>
        /// The cached thumnails images size.
        /// </summary>
        public Size ImageSize
        {
            get { return header.ImageSize; }
        }

        internal ThumbCacheHeader Header
        {
            get
            {
                if (header == null)
                {
                    header = ThumbCacheHeader.Create();
                }
                return header;
            }
        }

        internal Stream Stream
        {
            get { return stream; }
        }
        /// <summary>
        /// The file name of this cache file.
        /// </summary>
        /// <returns>
        /// An empty string or the current filename of this cache.
        /// </returns>
        public string FileName
        {
            get
            {
                // Stream-backed caches report an empty file name instead of the internal marker.
                if (filename == "<stream>")
                    return string.Empty;
                return filename;
            }
        }
        /// <summary>
        /// Indicate whether the current cache is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return isDisposed; }
        }
        /// <summary>
        /// The cache items.
        /// </summary>
        public ThumbCacheItemCollection Items
        {
            get
            {
                if (items == null)
                    items = new ThumbCacheItemCollection(this);
                return items;
            }
        }
        /// <summary>
        /// Indicate that is this cache file has unused space in its data storage.
        /// </summary>
        /// <remarks>
        /// The data storage will grow if a thumbnail image is larger that the previous old data.
        /// Then when all thmbnails (or one) are tested, this becoming to True. When Saved, The new images will be
        /// appended to the end of the data storage.
        /// </remarks>
        public bool HasUnusedSpace
        {
            get { return hasUnusedSpace; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Draw an item's thumbnail image into the specified graphics.
        /// </summary>
        /// <param name="graphics">The graphics that will recieve the drawings</param>
        /// <param name="index">The item index</param>
        /// <param name="imageBounds">The image rectangle</param>
        public void DrawThumbnailImage(Graphics graphics, int index, Rectangle imageBounds)
        {
            DrawThumbnailImage(graphics, Items[index], imageBounds);
        }
        /// <summary>
        /// Draw an item's thumbnail image into the specified graphics.
        /// </summary>
        /// <param name="graphics">The graphics that will recieve the drawings</param>
        /// <param name="key">The item index name</param>
        /// <param name="imageBounds">The image rectangle</param>
        public void DrawThumbnailImage(Graphics graphics, string key, Rectangle imageBounds)
        {
            // Returns null when no item has that name, and the entry overload then dereferences
            // it.
            DrawThumbnailImage(graphics, Items.FirstOrDefault(k => k.Name == key), imageBounds);
        }
        /// <summary>
        /// Draw an item's thumbnail image into the specified graphics.
        /// </summary>
        /// <param name="graphics">The graphics that will recieve the drawings</param>
        /// <param name="entry">The item to draw</param>
        /// <param name="imageBounds">The image rectangle</param>
        public void DrawThumbnailImage(Graphics graphics, ThumbCacheItem entry, Rectangle imageBounds)
        {
            graphics.DrawImage(entry.Image, imageBounds);
        }
        /// <summary>
        /// Draw an item's thumbnail image into the specified graphics.
        /// </summary>
        /// <param name="graphics">The graphics that will recieve the drawings</param>
        /// <param name="index">The item index</param>
        /// <param name="x">The x-coordinate of the top-left corner of the drawn image. </param>
        /// <param name="y">The y-coordinate of the top-left corner of the drawn image. </param>
        public void DrawThumbnailImage(Graphics graphics, int index, int x, int y)
        {
            DrawThumbnailImage(graphics, Items[index], x, y);
        }
        /// <summary>
        /// Draw an item's thumbnail image into the specified graphics.
        /// </summary>
        /// <param name="graphics">The graphics that will recieve the drawings</param>
        /// <param name="key">The item index name</param>
        /// <param name="x">The x-coordinate of the top-left corner of the drawn image. </param>
        /// <param name="y">The y-coordinate of the top-left corner of the drawn image. </param>
        public void DrawThumbnailImage(Graphics graphics, string key, int x, int y)
        {
            DrawThumbnailImage(graphics, Items.FirstOrDefault(k => k.Name == key), x, y);
        }
        /// <summary>
        /// Draw an item's thumbnail image into the specified graphics.
        /// </summary>
        /// <param name="graphics">The graphics that will recieve the drawings</param>
        /// <param name="entry">The item to draw</param>
        /// <param name="x">The x-coordinate of the top-left corner of the drawn image. </param>
        /// <param name="y">The y-coordinate of the top-left corner of the drawn image. </param>
        public void DrawThumbnailImage(Graphics graphics, ThumbCacheItem entry, int x, int y)
        {
            // The item is drawn at the cache's image size, whatever the item's own size.
            DrawThumbnailImage(graphics, entry, new Rectangle(x, y, ImageSize.Width, ImageSize.Height));
        }

        #endregion

        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < encoders.Length; j++)
            {
                // Returns the first encoder with that MIME type, or null when none matches.
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        private static ImageCodecInfo GetEncoderInfo(Guid imageFormat)
        {
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (int j = 0; j < encoders.Length; j++)
            {
                if (encoders[j].FormatID == imageFormat)
                    return encoders[j];
            }
            return null;
        }

        private static ImageCodecInfo GetEncoderInfo(ImageFormat imageFormat)
        {
            return GetEncoderInfo(imageFormat.Guid);
        }

        /// <summary>
        /// Returns null for formats not listed here.
        /// </summary>
        private static string GetImageFormatName(ImageFormat format)
        {
            if (format.Guid == ImageFormat.Bmp.Guid)
                return "Bmp";
            if (format.Guid == ImageFormat.Emf.Guid)
                return "Emf";
            if (format.Guid == ImageFormat.Exif.Guid)
                return "Exif";
            if (format.Guid == ImageFormat.Gif.Guid)
                return "Gif";
            if (format.Guid == ImageFormat.Icon.Guid)
                return "Icon";
            if (format.Guid == ImageFormat.Jpeg.Guid)
                return "Jpeg";
            if (format.Guid == ImageFormat.MemoryBmp.Guid)
                return "MemoryBmp";
            if (format.Guid == ImageFormat.Png.Guid)
                return "Png";
            if (format.Guid == ImageFormat.Tiff.Guid)
                return "Tiff";
            if (format.Guid == ImageFormat.Wmf.Guid)
                return "Wmf";
            return null;
        }

        internal static Image AdjustImage(Image image, Size imageSize)
        {
            // Only images larger than the cache size in either dimension are scaled. Smaller or
            // equal images are returned as given.
            if (image.Width > imageSize.Width || image.Height > imageSize.Height)
            {
                ImageFormat format = image.RawFormat;
                Size sz = ImageTools.GetScaledSize(image, imageSize, ImageScaleMode.Normal);
                Image scaledImage = ImageTools.GetScaledImage(image, imageSize, ImageScaleMode.Normal, InterpolationMode.High);
                string fmt = GetImageFormatName(format);
                MemoryStream ms = null;
                try
                {
                    ms = new MemoryStream();
                    // A JPEG source is re-encoded as JPEG at quality 100. Other images are saved
                    // as PNG when they have alpha, otherwise as JPEG at quality 100. The returned
                    // image is loaded from those encoded bytes.
                    if (format.Guid == ImageFormat.Jpeg.Guid)
                    {
                        ImageCodecInfo myImageCodecInfo = GetEncoderInfo(format);
                        // for the Quality parameter category.
                        System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;

                        // EncoderParameter object in the array.
                        EncoderParameters myEncoderParameters = new EncoderParameters(1);
                        EncoderParameter myEncoderParameter0 = new EncoderParameter(myEncoder, 100L);
                        myEncoderParameters.Param[0] = myEncoderParameter0;
                        scaledImage.Save(ms, myImageCodecInfo, myEncoderParameters);
                    }
                    else if (ImageTools.IsAlphaImage(image))
                    {
                        scaledImage.Save(ms, ImageFormat.Png);
                    }
                    else
                    {
                        ImageCodecInfo myImageCodecInfo = GetEncoderInfo(ImageFormat.Jpeg);
                        // for the Quality parameter category.
                        System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;

                        // EncoderParameter object in the array.
                        EncoderParameters myEncoderParameters = new EncoderParameters(1);
                        EncoderParameter myEncoderParameter0 = new EncoderParameter(myEncoder, 100L);
                        myEncoderParameters.Param[0] = myEncoderParameter0;
                        scaledImage.Save(ms, myImageCodecInfo, myEncoderParameters);
                    }
                    // Image.FromStream needs its stream open for the image's lifetime, so the
                    // memory stream is only closed on failure. On failure the scaled but unencoded
                    // image is returned.
                    scaledImage = Image.FromStream(ms);
                }
                catch
                {
                    if (ms != null)
                    {
                        ms.Close();
                    }
                }
                return scaledImage;
            }
            return image;
        }

        private void Parse(string filename)
        {
            try
            {
                // The file stays open for reading and writing and is kept in the field, so a later
                // Save() writes back to it in place.
                stream = File.Open(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            }
            catch (Exception ex)
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
                throw ex;
            }
            Parse(stream);
        }

        private void Parse(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            try
            {
                // The signature length follows Encoding.Default, the same encoding Save uses to
                // write it.
                byte[] magicdata = reader.ReadBytes(Encoding.Default.GetBytes(magic).Length);
                if (Encoding.Default.GetString(magicdata) != magic)
                {
                    throw new InvalidDataException("Invalid ThumbCache file !");
                }
                header.Version = (int)reader.ReadUInt32();
                header.Reserved = reader.ReadByte();
                header.ImageSize = new Size((int)reader.ReadUInt16(), (int)reader.ReadUInt16());

                header.ItemCount = (int)reader.ReadUInt32();
                header.DataOffset = (int)reader.ReadUInt32();
                header.EntrieOffset = (int)reader.ReadUInt32();

                // The first offset must equal the fixed header length: the signature bytes plus
                // 21. For a 10-byte signature that is 31. Any other value is rejected as a
                // different layout.
                if (header.DataOffset != (Encoding.Default.GetBytes(magic).Length + 21))
                {
                    throw new InvalidDataException("Invalid Data Alignment !");
                }

                if (header.ItemCount > 0)
                {
                    // Entries are read from the table offset, not sequentially after the header,
                    // because the table follows the data block.
                    reader.BaseStream.Position = header.EntrieOffset;
                    for (int i = 0; i <= header.ItemCount - 1; i++)
                    {
                        ThumbCacheItem item = new ThumbCacheItem(this);
                        // Strings use the BinaryReader length-prefixed format, matching
                        // BinaryWriter.Write(string) in Save.
                        item.Name = reader.ReadString();
                        // Version 2 and later tables carry two extra strings per entry. Version 1
                        // entries go straight to the numeric fields.
                        if (header.Version > 1)
                        {
                            item.VolumeLabel = reader.ReadString();
                            item.FileName = reader.ReadString();
                        }
                        item.Position = (int)reader.ReadUInt32();
                        item.Size = (int)reader.ReadUInt32();
                        item.Checksum = reader.ReadInt64();
                        item.ImageSize = new Size((int)reader.ReadUInt16(), (int)reader.ReadUInt16());
                        items.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                throw ex;
            }
        }

        #region Public Methods

        /// <summary>
        /// Save the contents of the current cache to its current filename.
        /// </summary>
        /// <param name="keepCachedImages">
        /// True will keep the cached images after save.
        /// </param>
        /// <remarks>
        /// The <see cref="stream"/> or the <see cref="filename"/> fields should have a value != null before calling this method.
        /// </remarks>
        public void Save(bool keepCachedImages = false)
        {
            // The open stream takes precedence over the file name. A cache with neither throws.
            if (stream != null)
                Save(this.stream, keepCachedImages);
            else if (!string.IsNullOrEmpty(filename) && filename != "<stream>")
                Save(filename, keepCachedImages);
            else
                throw new NullReferenceException();
        }
        /// <summary>
        /// Save the contents of the current cache to the specified filename.
        /// </summary>
        /// <param name="filename">
        /// Will save the current to the specified file name. if the name of a new filename the file will be
        /// created if not existed else will overwrite or update the contents of that existed file with the same filename of the current one,
        /// </param>
        /// <param name="keepCachedImages">
        /// True will keep the cached images after save.
        /// </param>
        public void Save(string filename, bool keepCachedImages = false)
        {
            // "<stream>" marks a cache created from a stream and is never used as a file name.
            if (filename != "<stream>")
            {
                // Saving to the cache's own file name (compared case-insensitively) updates the
                // file in place and refreshes header and item positions. Any other name gets a
                // full write with updateEntrie false, so this cache's offsets stay unchanged.
                if (this.filename != null && this.filename.Equals(filename, StringComparison.OrdinalIgnoreCase))
                {
                    if (stream != null)
                    {
                        Save(stream, true, keepCachedImages);
                    }
                    else
                    {
                        FileStream fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        Save(fs, true, keepCachedImages);
                        stream = fs;
                    }
                }
                else
                {
                    // A different target file is opened write-only and receives a full copy. Its
                    // stale tail is cut off by SetLength.
                    using (FileStream fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        Save(fs, false, keepCachedImages);
                    }
                }
            }
        }
        /// <summary>
        /// Save the contents of the current cache to the specified stream.
        /// </summary>
        /// <param name="keepCachedImages">
        /// True will keep the cached images after save.
        /// </param>
        public void Save(Stream stream, bool keepCachedImages = false)
        {
            // Saving back to the cache's own stream counts as an in-place update. Any other stream
            // gets a standalone copy.
            Save(stream, this.stream == stream, keepCachedImages);
        }

        #endregion

        private void Save(Stream stream, bool updateEntrie, bool keepCachedImages = false)
        {
            int realsize = 0;
            int totalsize = 0;
            stream.Position = 0;
            BinaryWriter writer = new BinaryWriter(stream);
            try
            {
                writer.Write(Encoding.Default.GetBytes(Header.Signature));
                writer.Write((uint)header.Version);
                writer.Write(header.Reserved);
                writer.Write((ushort)header.ImageSize.Width);
                writer.Write((ushort)header.ImageSize.Height);
                writer.Write((uint)items.Count);
                // The header so far is the signature, a 4-byte version, 1 reserved byte, two
                // 2-byte sizes and a 4-byte count; two 4-byte offsets follow. With a 10-byte
                // signature this position is 23, so the value written here is 31, the first byte
                // after the header.
                int entrienoffset = (int)writer.BaseStream.Position + 8;
                writer.Write((uint)entrienoffset);
                // This is the position of the second offset field plus its 4 bytes. With a 10-byte
                // signature it is again 31, so both offsets start out equal to the end of the
                // header.
                int dataoffset = (int)writer.BaseStream.Position + 4;
                writer.Write((uint)dataoffset);
                if (updateEntrie)
                {
                    header.DataOffset = entrienoffset;
                    header.EntrieOffset = dataoffset;
                }
                int pos = dataoffset;
                int end = pos;
                if ((items != null) && items.Count > 0)
                {
                    MemoryStream ms = new MemoryStream();
                    BinaryWriter msWriter = new BinaryWriter(ms);
                    try
                    {
                        // A full rewrite packs every item's data back to back and rebuilds all
                        // positions. It runs for a fresh cache or when saving to another target.
                        // Otherwise only changed items are written, in the else branch.
                        if ((header.ItemCount == 0) | !updateEntrie)
                        {
                            int tempPos = dataoffset;
                            foreach (ThumbCacheItem item in items)
                            {
                                byte[] data = item.DataStore;
                                // Item positions are stored relative to the end of the header, so
                                // the first item is at 0 and each next one starts where the
                                // previous data ended. The reading side adds the header length
                                // back.
                                int itemEntrieOffset = pos - entrienoffset;
                                int datalength = data.Length;
                                if (updateEntrie)
                                {
                                    item.Position = itemEntrieOffset;
                                    item.OldPosition = -1;
                                    item.Size = datalength;
                                    item.OldSize = -1;
                                }

                                if (updateEntrie && !keepCachedImages)
                                {
                                    item.ResetImage();
                                }

                                pos += datalength;
                                writer.Seek(tempPos, SeekOrigin.Begin);
                                writer.Write(data);
                                tempPos += datalength;

                                totalsize += datalength;
                                msWriter.Write(item.Name);
                                if (header.Version > 1)
                                {
                                    msWriter.Write(item.VolumeLabel);
                                    msWriter.Write(item.FileName);
                                }
                                msWriter.Write((uint)itemEntrieOffset);
                                msWriter.Write((uint)datalength);
                                msWriter.Write(item.Checksum);
                                msWriter.Write((ushort)item.ImageSize.Width);
                                msWriter.Write((ushort)item.ImageSize.Height);
                            }
                        }
                        else
                        {
                            int dataEnd = dataoffset;
                            foreach (ThumbCacheItem item in items)
                            {
                                if (item.Position != -1)
                                    dataEnd = Math.Max(dataEnd, item.Position + entrienoffset + item.Size);
                                else if (item.OldPosition != -1 && item.OldSize != -1)
                                    dataEnd = Math.Max(dataEnd, item.OldPosition + entrienoffset + item.OldSize);
                            }
                            foreach (ThumbCacheItem item in items)
                            {
                                // Position -1 marks an item whose data has to be written. Items
                                // with a valid position keep their bytes on disk and only get
                                // their table entry rewritten.
                                if (item.Position == -1)
                                {
                                    byte[] data = item.DataStore;
                                    // New data reuses the item's old slot only when it fits in the
                                    // old size. The slot keeps its old length in the running end
                                    // position, so any leftover bytes stay unused. Larger data
                                    // goes after everything else.
                                    if (item.OldPosition != -1 && item.OldSize != -1 && data.Length <= item.OldSize)
                                    {
                                        item.Position = item.OldPosition;
                                        pos += item.OldSize;
                                    }
                                    else
                                    {
                                        item.Position = dataEnd - entrienoffset;
                                        pos += data.Length;
                                        dataEnd += data.Length;
                                    }
                                    item.OldPosition = -1;
                                    item.Size = data.Length;
                                    item.OldSize = -1;

                                    if (!keepCachedImages)
                                    {
                                        item.ResetImage();
                                    }
                                    writer.Seek(item.Position + entrienoffset, SeekOrigin.Begin);
                                    writer.Write(data);
                                }
                                else
                                {
                                    pos += item.Size;
                                }
                                totalsize += item.Size;
                                msWriter.Write(item.Name);
                                if (header.Version > 1)
                                {
                                    msWriter.Write(item.VolumeLabel);
                                    msWriter.Write(item.FileName);
                                }
                                msWriter.Write((uint)item.Position);
                                msWriter.Write((uint)item.Size);
                                msWriter.Write((long)item.Checksum);
                                msWriter.Write((ushort)item.ImageSize.Width);
                                msWriter.Write((ushort)item.ImageSize.Height);
                            }
                            pos = dataEnd;
                            if ((items != null) && items.Count > 0)
                            {
                                ThumbCacheItem lastItem = items[items.Count - 1];
                                // This is the span from the data start to the end of the last
                                // item's data. It is compared with the sum of item sizes to tell
                                // whether reused slots or gaps left unused bytes.
                                realsize = lastItem.Position + lastItem.Size - entrienoffset;
                            }
                            hasUnusedSpace = (realsize - totalsize) > 0;
                        }
                        // Both writers are flushed before the table bytes are copied, so the data
                        // and the in-memory table are complete at that point.
                        msWriter.Flush();
                        writer.Flush();
                        // The entry table is written directly after the last data byte. Its
                        // position is then stored in the header at the end of Save.
                        writer.BaseStream.Position = pos;
                        writer.Write(ms.ToArray());
                        end = (int)writer.BaseStream.Position;
                    }
                    finally
                    {
                        if (msWriter != null)
                            msWriter.Dispose();
                    }
                    if (updateEntrie)
                    {
                        header.ItemCount = items.Count;
                    }
                    // The writer goes back to the second offset field, at 31 - 4 = 27 with a
                    // 10-byte signature. It overwrites that field with the position just past the
                    // data block, which is where the entry table was written. Parse reads this
                    // field as EntrieOffset.
                    writer.BaseStream.Position = entrienoffset - 4;
                    dataoffset = pos;
                    if (updateEntrie)
                    {
                        header.EntrieOffset = pos;
                    }
                    writer.Write(pos);
                }
                else if (updateEntrie)
                {
                    header.ItemCount = 0;
                }
                writer.Flush();
                // The stream is truncated to the end of the entry table so bytes from a longer
                // earlier file do not remain. With no items, end stays at the header length and
                // only the header is kept.
                writer.BaseStream.SetLength(end);
            }
            catch (Exception ex)
            {
                if (writer != null)
                {
                    writer.Close();
                }
                throw ex;
            }
        }

        #region Public Static Methods

        /// <summary>
        /// Load a thumbnail explorer cache.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="FileNotFoundException"></exception>
        /// <exception cref="InvalidDataException"></exception>
        public static ThumbCache Load(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException("filename");
            ThumbCache cache = new ThumbCache(filename);
            cache.Parse(filename);
            return cache;
        }
        /// <summary>
        /// Load a thumbnail explorer cache.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidDataException"></exception>
        public static ThumbCache Load(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            ThumbCache cache = new ThumbCache(stream);
            cache.Parse(stream);
            return cache;
        }
        /// <summary>
        /// Get the default image size (Width and Height) for a specified <see cref="ThumbSize"/>.
        /// </summary>
        public static Size GetPredefinedThumbSize(ThumbSize thumbSize)
        {
            switch (thumbSize)
            {
                case ThumbSize.Default:
                case ThumbSize.Large:
                    return new Size(96, 96);
                case ThumbSize.Small:
                    return new Size(16, 16);
                case ThumbSize.Medium:
                    return new Size(48, 48);
                case ThumbSize.VeryLarge:
                    return new Size(256, 256);
                // Custom and any undefined value have no predefined size and throw.
                default:
                    throw new NotSupportedException();
            }
        } 

        #endregion

        /// <summary>
        /// Release all resources.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        private void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    // Closing the stream releases the file opened by Load. Clearing the items
                    // detaches them from this cache.
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }
                    if (items != null)
                        items.Clear();
                }
                this.isDisposed = true;
            }
        }
        /// <summary>
        /// Release all resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Creates and returns a string representation of the current object.
        /// </summary>
        /// <returns>A string representation of the current object.</returns>
        public override string ToString()
        {
            return typeof(ThumbCache).Name + ": filename='" + filename + "', count=" + this.Items.Count.ToString() + ", imagesize=" + ImageSize.ToString();
        }
    }
}
