using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SeldaZa.Drawing;
using SeldaZa.Imaging;
using Xunit;

namespace ImageViewer.Tests.SeldaZa
{
    public class SeldaZaTests
    {
        /// <summary>
        /// Width and height differ, so swapped fields fail. The stream is rewound because Save
        /// leaves it at the end.
        /// </summary>
        static MemoryStream Encode(ImageFormat format)
        {
            var stream = new MemoryStream();
            using (var bitmap = new Bitmap(40, 30))
                bitmap.Save(stream, format);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// The size filter reads width and height from the PNG and JPEG headers.
        /// </summary>
        [Fact]
        public void ReadImageSize_GivesWidthAndHeight()
        {
            using (var png = Encode(ImageFormat.Png))
                Assert.Equal(new Size(40, 30), PngParser.ReadImageSize(png));
            using (var jpeg = Encode(ImageFormat.Jpeg))
                Assert.Equal(new Size(40, 30), JpegParser.ReadImageSize(jpeg));
        }

        /// <summary>
        /// The pack extractor reads optional elements and attributes without null checks.
        /// </summary>
        [Fact]
        public void XElementExtensions_ToleratesMissingParts()
        {
            var pack = XElement.Parse("<Pack id='EP01'><Name>Get to Work</Name><Icon/><Icon/></Pack>");

            Assert.Equal("Get to Work", pack.GetElement("Name").Value);
            Assert.Equal(2, pack.GetElements("Icon").Count());
            Assert.Equal("EP01", pack.GetAttributeValue("id"));
            // A missing attribute reads as an empty string unless a default is passed, as below.
            Assert.Equal("", pack.GetAttributeValue("missing"));
            Assert.Null(pack.GetElement("Region"));
            // GetElements is an extension method, so it runs on the null element and returns an
            // empty sequence rather than throwing.
            Assert.Empty(pack.GetElement("Region").GetElements("World"));
            Assert.Equal("0", pack.GetElement("Region").GetAttributeValue("index", "0"));
        }
    }
}
