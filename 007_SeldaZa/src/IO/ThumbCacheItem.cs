using System;
using System.Drawing;
using System.IO;

namespace SeldaZa.IO
{
    /// <summary>
    /// Provides an item of a ThumbCache instance.
    /// </summary>
    public class ThumbCacheItem : ICloneable
    {
        /// <summary>
        /// An item is either backed by an image held in memory or by a byte range in the owner's
        /// stream. Offset and size are -1 while no stream range is assigned.
        /// </summary>
        private ThumbCache thumbCache;
        private string volumeLabel;
        private string filename;
        private string name;
        private int offset;
        private int oldOffset;
        private int size;
        private int oldSize;
        private long checksum;
        private Image image;

        /// <summary>
        /// Initializes a new instance of the ThumbCacheItem class.
        /// </summary>
        /// <param name="owner">ThumbCache instance in which this item is placed.</param>
        internal ThumbCacheItem(ThumbCache owner) : this()
        {
            // Internal constructors attach the item to its owner immediately, so image assignment
            // below is resized against that owner.
            if (owner == null) throw new ArgumentNullException("owner");
            thumbCache = owner;
        }

        /// <summary>
        /// Initializes a new instance of the ThumbCacheItem class.
        /// </summary>
        /// <param name="owner">ThumbCache instance in which this item is placed.</param>
        /// <param name="name">Name of the item.</param>
        internal ThumbCacheItem(ThumbCache owner, string name) : this()
        {
            if (owner == null) throw new ArgumentNullException("owner");
            if (name == null) throw new ArgumentNullException("name");
            thumbCache = owner;
            this.name = name;
        }

        /// <summary>
        /// Initializes a new instance of the ThumbCacheItem class.
        /// </summary>
        /// <param name="owner">ThumbCache instance in which this item is placed.</param>
        /// <param name="name">Name of the item.</param>
        /// <param name="image">The image which is provided by this item.</param>
        internal ThumbCacheItem(ThumbCache owner, string name, Image image) : this()
        {
            if (owner == null) throw new ArgumentNullException("owner");
            if (name == null) throw new ArgumentNullException("name");
            if (image == null) throw new ArgumentNullException("image");
            thumbCache = owner;
            this.name = name;
            // The Image setter runs here, so with an owner the image is resized and the -1 range
            // markers are kept.
            this.Image = image;
        }

        /// <summary>
        /// Initializes a new instance of the ThumbCacheItem class.
        /// </summary>
        /// <param name="name">Name of the item.</param>
        public ThumbCacheItem(string name) : this()
        {
            if (name == null) throw new ArgumentNullException("name");
            this.name = name;
        }

        /// <summary>
        /// Initializes a new instance of the ThumbCacheItem class.
        /// </summary>
        /// <param name="name">Name of the item.</param>
        /// <param name="image">The image which is provided by this item.</param>
        public ThumbCacheItem(string name, Image image) : this()
        {
            if (name == null) throw new ArgumentNullException("name");
            if (image == null) throw new ArgumentNullException("image");
            this.name = name;
            this.Image = image;
        }

        /// <summary>
        /// Initializes a new instance of the ThumbCacheItem class.
        /// </summary>
        /// <param name="name">Name of the item.</param>
        /// <param name="image">The image which is provided by this item.</param>
        /// <param name="checksum">Checksum of the image.</param>
        public ThumbCacheItem(string name, Image image, int checksum) : this()
        {
            if (name == null) throw new ArgumentNullException("name");
            if (image == null) throw new ArgumentNullException("image");
            this.name = name;
            this.Image = image;
            this.checksum = checksum;
        }

        /// <summary>
        /// Initializes a new instance of the ThumbCacheItem class.
        /// </summary>
        public ThumbCacheItem()
        {
            // -1 marks "no stream range". DataStore reads from the stream only when both offset
            // and size differ from -1.
            offset = -1;
            size = -1;
            oldOffset = -1;
            oldSize = -1;
        }

        /// <summary>
        /// ThumbCache instance in which this item is placed.
        /// </summary>
        public ThumbCache ThumbCache
        {
            get
            {
                return thumbCache;
            }
            internal set
            {
                thumbCache = value;
            }
        }

        /// <summary>
        /// Label of the volume which is storing this item.
        /// </summary>
        public string VolumeLabel
        {
            get
            {
                return volumeLabel;
            }
            set
            {
                volumeLabel = value;
            }
        }

        /// <summary>
        /// Name of the file which is associated with this item.
        /// Version 1 cache storages do not support this property.
        /// </summary>
        public string FileName
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
            }
        }

        /// <summary>
        /// Name of the item.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            internal set
            {
                name = value;
            }
        }

        /// <summary>
        /// Current position of the item in the stream.
        /// </summary>
        internal int Position
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        /// <summary>
        /// Previous position of the item in the stream.
        /// It will be valid only when an image is already provided.
        /// </summary>
        internal int OldPosition
        {
            get
            {
                return oldOffset;
            }
            set
            {
                oldOffset = value;
            }
        }

        /// <summary>
        /// Current size of the item.
        /// -1 indicates that no size is calculated yet.
        /// </summary>
        internal int Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        /// <summary>
        /// Previous size of the item.
        /// It will be valid only when an image is already provided.
        /// </summary>
        internal int OldSize
        {
            get
            {
                return oldSize;
            }
            set
            {
                oldSize = value;
            }
        }

        /// <summary>
        /// Checksum of the item. Returns 0 if not set.
        /// </summary>
        public long Checksum
        {
            get
            {
                return checksum;
            }
            internal set
            {
                checksum = value;
            }
        }

        /// <summary>
        /// Returns an array containing the raw data of the image.
        /// </summary>
        internal byte[] DataStore
        {
            get
            {
                // Precedence: an in-memory image wins over stream data, and stream data wins over
                // an empty array. Any exception also yields an empty array, so callers never
                // receive null from here.
                byte[] buf;

                try
                {
                    if (image != null)
                    {
                        // Firstly try to get data from fresh image instance.
                        buf = ImageToByte(image);
                    }
                    else if (offset != -1 && size != -1 && thumbCache != null && thumbCache.Stream != null)
                    {
                        // Secondly try to create image from the attached Stream object.
                        thumbCache.Stream.Position = (long) (offset + thumbCache.Header.DataOffset);
                        // The buffer length equals the recorded size. The return value of Read is
                        // not checked, so a short read leaves trailing zero bytes.
                        buf = new byte[size];
                        thumbCache.Stream.Read(buf, 0, size);
                    }
                    else
                    {
                        buf = new byte[0];
                    }
                }
                catch
                {
                    // Might be OutOfMemory exception or whatever...
                    buf = new byte[0];
                }

                return buf;
            }
        }

        /// <summary>
        /// An image instance which is associated with this item.
        /// </summary>
        public Image Image
        {
            get
            {
                // Try to get data from "image" property.
                if (image != null)
                {
                    return image;
                }

                // Otherwise, try to create and return image from memory stream...
                byte[] buf = this.DataStore;
                if (buf != null && buf.Length > 0)
                {
                    MemoryStream memStream = null;
                    Image retVal;
                    try
                    {
                        memStream = new MemoryStream(buf);
                        // On success the MemoryStream is left open, because GDI+ images created
                        // from a stream keep reading from it for their lifetime.
                        retVal = Image.FromStream(memStream);
                    }
                    catch
                    {
                        if (memStream != null)
                        {
                            memStream.Close();
                        }
                        // Might be OutOfMemory exception or whatever, but this should be normal condition.

                        retVal = null;
                    }

                    return retVal;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Check if setter was used to set the same image object which is associated with this item.
                if ((object) value != null && (object) value == (object) image)
                {
                    return;
                }

                // Perform image resizing if needed
                if ((object) value != null && thumbCache != null)
                {
                    value = ThumbCache.AdjustImage(value, thumbCache.ImageSize);
                }

                // Store an image
                image = value;

                // Reset current position in stream
                if (oldOffset == -1) oldOffset = offset;
                offset = -1;
                if (oldSize == -1) oldSize = size;
                // Clearing the current range makes later reads come from the in-memory image
                // instead of the stream.
                size = -1;

                // Store the image size
                imageSize = (value != null) ? value.Size : System.Drawing.Size.Empty;
            }
        }

        private Size imageSize = System.Drawing.Size.Empty;

        /// <summary>
        /// Returns a size of the potentially provided image.
        /// </summary>
        public Size ImageSize
        {
            get
            {
                var val = imageSize;
                return val;
            }
            internal set
            {
                imageSize = value;
            }
        }

        /// <summary>
        /// Matching is done by format Guid. Any format not in this list yields null.
        /// </summary>
        private static string GetImageFormatName(System.Drawing.Imaging.ImageFormat format)
        {
            string retVal = null;

            if (format.Guid == System.Drawing.Imaging.ImageFormat.Bmp.Guid)
            {
                retVal = "Bmp";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Emf.Guid)
            {
                retVal = "Emf";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Exif.Guid)
            {
                retVal = "Exif";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Gif.Guid)
            {
                retVal = "Gif";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Icon.Guid)
            {
                retVal = "Icon";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Jpeg.Guid)
            {
                retVal = "Jpeg";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid)
            {
                retVal = "MemoryBmp";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Png.Guid)
            {
                retVal = "Png";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Tiff.Guid)
            {
                retVal = "Tiff";
            }
            else if (format.Guid == System.Drawing.Imaging.ImageFormat.Wmf.Guid)
            {
                retVal = "Wmf";
            }
            // if we didn't find a match, return null
            return retVal;
        }

        /// <summary>
        /// Converts image to the byte array.
        /// </summary>
        /// <param name="img">Image instance to convert.</param>
        /// <returns>The array containing the image which has been converted to byte array.</returns>
        private static byte[] ImageToByte(Image img)
        {
            ImageConverter converter = new ImageConverter();
            // ImageConverter encodes the image using its own format rules, so the stored bytes
            // need not match the data originally read from the stream.
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }

        /// <summary>
        /// Resets the image which might be associated with this item to the NULL.
        /// </summary>
        internal void ResetImage()
        {
            // Only the image reference is cleared. Offset and size stay -1 if an image had been
            // assigned, so DataStore then returns an empty array until a new range is set.
            image = null;
        }

        /// <summary>
        /// Returns an array containing raw image data associated with the item.
        /// </summary>
        /// <returns>An array containing raw image data.</returns>
        public byte[] GetData()
        {
            // DataStore never returns null, so this branch always returns the buffer from
            // DataStore.
            byte[] buf = this.DataStore;
            if (buf != null)
            {
                return buf;
            }
            else
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// Returns a stream object containing image data associated with the item.
        /// </summary>
        /// <returns>A stream object containing image data.</returns>
        public Stream GetStream()
        {
            byte[] buf = this.DataStore;
            // An empty buffer returns null instead of an empty stream.
            if (buf != null && buf.Length > 0)
            {
                return new MemoryStream(buf);
            }
            else
            {
                return null;
            }
        }

        public ThumbCacheItem Clone()
        {
            // The clone has no owner and no stream range. Its image is obtained through the Image
            // getter, so stream-backed data is decoded into a new in-memory image. VolumeLabel and
            // FileName are not copied.
            var newItem = new ThumbCacheItem()
            {
                 checksum = this.checksum,
                  Image = this.Image,
                   imageSize = this.imageSize,
                    name = this.name
            };
            return newItem;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override string ToString()
        {
            // File name and volume label are shown only for cache headers newer than version 1.
            if (thumbCache != null && thumbCache.Header.Version > 1)
            {
                return typeof(ThumbCacheItem).Name + ", Name:\'" + name + "\', FileName:\'" + filename + "\', VolumeLabel:\'" + volumeLabel + "\'";
            }
            return typeof(ThumbCacheItem).Name + ", name:\'" + name + "\'";
        }
    }
}
