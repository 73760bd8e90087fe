using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using SeldaZa.Drawing;
using SeldaZa.Imaging;
using SeldaZa.Windows.Forms;
using Xunit;

namespace ImageViewer.Tests.SeldaZa
{
    public class SeldaZaTests
    {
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
            byte[] progressive = { 0xFF, 0xD8, 0xFF, 0xC2, 0, 11, 8, 0, 30, 0, 40, 1, 1, 0x11, 0, 0xFF, 0xD9 };
            Assert.Equal(new Size(40, 30), JpegParser.ReadImageSize(new MemoryStream(progressive)));
        }

        /// <summary>
        /// A restart marker inside the scan, then a table whose marker, length and first payload
        /// byte come in the block read past the scan.
        /// </summary>
        [Fact]
        public void JpegParser_ReadsSegmentsAfterScan()
        {
            byte[] jpg = { 0xFF, 0xD8, 0xFF, 0xDA, 0, 8, 1, 1, 0, 0, 0x3F, 0, 0xFF, 0xD0, 0x22, 0xFF, 0xC4, 0, 5, 0xAA, 0xBB, 0xCC, 0xFF, 0xD9 };
            var types = new[] { JpegParser.ChunkType.StartOfImage, JpegParser.ChunkType.StartOfScan, JpegParser.ChunkType.DefineHuffTables, JpegParser.ChunkType.EndOfImage };
            var chunks = new JpegParser(new MemoryStream(jpg), false).Chunks;
            Assert.Equal(types, chunks.Select(c => c.Type).ToArray());
            Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC }, ((JpegParser.ChunkData)chunks[2]).Data);
            Assert.Equal(types, new JpegParser(new MemoryStream(jpg)).Chunks.Select(c => c.Type).ToArray());

            var parser = new JpegParser(true);
            var stream = new MemoryStream(jpg);
            JpegParser.Chunk chunk;
            while (parser.ReadNextChunk(stream, out chunk)) { }
            Assert.Equal(types, parser.Chunks.Select(c => c.Type).ToArray());
            Assert.Equal(3, parser.Chunks[2].Length);
        }

        /// <summary>
        /// A stream that cannot seek and gives at most 4096 bytes a read, as a network stream does.
        /// </summary>
        class PacketStream : MemoryStream
        {
            public PacketStream(byte[] data) : base(data) { }
            public override bool CanSeek { get { return false; } }
            public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, System.Math.Min(count, 4096)); }
        }

        /// <summary>
        /// Pointers give each payload's stream position, past 64 KB too, from Parse and from
        /// repeated ReadNextChunk calls.
        /// </summary>
        [Fact]
        public void JpegParser_PointersGiveStreamOffsets()
        {
            var jpg = new byte[65548];
            new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0xFF, 0xFF }.CopyTo(jpg, 0);
            new byte[] { 0xFF, 0xFE, 0, 5, 0xAA, 0xBB, 0xCC, 0xFF, 0xD9 }.CopyTo(jpg, 65539);
            var offsets = new[] { 6, 65543 };
            Assert.Equal(offsets, new JpegParser(new PacketStream(jpg)).Chunks.OfType<JpegParser.ChunkPointer>().Select(c => c.Offset).ToArray());

            var parser = new JpegParser(true);
            var stream = new PacketStream(jpg);
            JpegParser.Chunk chunk;
            while (parser.ReadNextChunk(stream, out chunk)) { }
            Assert.Equal(offsets, parser.Chunks.OfType<JpegParser.ChunkPointer>().Select(c => c.Offset).ToArray());
        }

        /// <summary>
        /// Inner text with markup characters stays text and reads back the same.
        /// </summary>
        [Fact]
        public void HtmlInnerText_IsEscaped()
        {
            var document = new global::SeldaZa.Web.BasicHtmlDocument { Text = "<html><body><p>x</p></body></html>" };
            var p = document.GetElementsByTagName("p")[0];
            p.InnerText = "a<b> & c";
            Assert.Equal("a&lt;b&gt; &amp; c", p.InnerHtml);
            Assert.Equal("a<b> & c", p.InnerText);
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
            Assert.Equal("", pack.GetAttributeValue("missing"));
            Assert.Null(pack.GetElement("Region"));
            Assert.Empty(pack.GetElement("Region").GetElements("World"));
            Assert.Equal("0", pack.GetElement("Region").GetAttributeValue("index", "0"));
        }

        /// <summary>
        /// Widening and heightening the layout moves right/bottom-anchored items with the edge,
        /// stretches items anchored to both sides, and keeps unanchored items centred.
        /// </summary>
        [Fact]
        public void ContentLayout_ItemsFollowTheResize()
        {
            var layout = new ContentLayout(200, 100);
            var right = layout.Items.Add(new ContentLayoutItem("r", ContentLayoutItemType.Static, AnchorStyles.Right | AnchorStyles.Bottom, 150, 60, 40, 30));
            var both = layout.Items.Add(new ContentLayoutItem("b", ContentLayoutItemType.Static, AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom, 10, 10, 100, 50));
            var centre = layout.Items.Add(new ContentLayoutItem("c", ContentLayoutItemType.Static, AnchorStyles.None, 80, 40, 40, 20));
            var top = layout.Items.Add(new ContentLayoutItem("t", ContentLayoutItemType.Static, AnchorStyles.Top, 80, 0, 40, 20));

            layout.UpdateLayout(300, 140);

            Assert.Equal(new Rectangle(250, 100, 40, 30), right.Bounds);
            Assert.Equal(new Rectangle(10, 10, 200, 90), both.Bounds);
            Assert.Equal(new Rectangle(130, 60, 40, 20), centre.Bounds);
            Assert.Equal(new Rectangle(130, 0, 40, 20), top.Bounds);
        }

        /// <summary>
        /// The unscaled draw keeps the image size at the rectangle's corner.
        /// </summary>
        [Fact]
        public void DrawImageUnscaled_KeepsTheImageSize()
        {
            using (var target = new Bitmap(20, 20))
            using (var dot = new Bitmap(2, 2))
            using (var g = Graphics.FromImage(target))
            {
                g.Clear(Color.White);
                using (var dg = Graphics.FromImage(dot))
                    dg.Clear(Color.Red);
                g.DrawImageUnscaled(dot, new Rectangle(0, 0, 10, 10), new ImageAttributes());
                Assert.Equal(Color.Red.ToArgb(), target.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.White.ToArgb(), target.GetPixel(5, 5).ToArgb());
            }
        }
    }
}
