/*
 * Checks TIFF input and output by building small uncompressed TIFFs in memory, drawing them on a
 * new page and saving. Each test then checks the file with pdfimages, renders it with poppler for
 * pixel colours, or reopens it, extracts the image and writes it as a TIFF that the library reads
 * back. Tiff writes a single-strip RGB file in either byte order, while the strip test writes its
 * entries by hand.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// TIFF images are read frame by frame and placed on the page.
    /// </summary>
    public class PdfTiffTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RgbTiffIsDrawnAsAnImageOfItsSize(bool bigEndian)
        {
            PdfTiffImage image = new PdfTiffImage(new MemoryStream(Tiff(6, 4, bigEndian)));
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawImage(image, 40, 40, 60, 40);
            string file = PdfTools.WriteFile(PdfTools.Save(document));

            Assert.Equal(1, image.FrameCount);
            string list = PdfTools.Poppler("pdfimages", "-list", file);
            // pdfimages -list shows the image at its 6 by 4 pixel size, RGB with three 8-bit
            // components, not at the 60 by 40 it is drawn at.
            Assert.Matches(@"image\s+6\s+4\s+rgb\s+3\s+8", list);
        }

        [Fact]
        public void ImageOfASavedPdfIsWrittenAsTiffThatReadsBack()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawImage(new PdfTiffImage(new MemoryStream(Tiff(5, 3, false))), 40, 40, 50, 30);
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));
            Mivoza.Pdf.Content.PdfVisualImage image = new Mivoza.Pdf.Content.PdfContentExtractor(reopened.Pages[0]).ExtractImages(true)[0];

            MemoryStream tiff = new MemoryStream();
            image.Save(tiff, Mivoza.Pdf.Content.PdfVisualImageSaveFormat.Tiff);
            PdfTiffImage readBack = new PdfTiffImage(new MemoryStream(tiff.ToArray()));

            // The written TIFF starts with the little-endian marker II and the number 42.
            Assert.Equal(new byte[] { (byte)'I', (byte)'I', 42, 0 }, tiff.ToArray().Take(4).ToArray());
            Assert.Equal(5, readBack.Width);
            Assert.Equal(3, readBack.Height);
        }

        [Fact]
        public void AnOpaqueStripBeforeATransparentOneKeepsItsPixels()
        {
            // Two strips of one row each: the top row opaque red, the bottom row fully transparent.
            MemoryStream tiff = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(tiff);
            // Each 12-byte IFD entry holds tag, type, count and value or offset; a single SHORT
            // fits in the low two bytes of the little-endian value.
            void Entry(int tag, int type, uint count, uint value) { writer.Write((ushort)tag); writer.Write((ushort)type); writer.Write(count); writer.Write(value); }
            writer.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
            writer.Write(8u);
            writer.Write((ushort)10);
            // Header 8, entry count 2, ten entries of 12 and the next-IFD offset 4 add up to 134,
            // where the out-of-line values start.
            uint data = 8 + 2 + 10 * 12 + 4;
            // The entries set width 2, height 2, four 8-bit samples, no compression, RGB, two
            // strips, four samples a pixel, one row a strip and one unassociated alpha sample.
            Entry(256, 3, 1, 2);
            Entry(257, 3, 1, 2);
            Entry(258, 3, 4, data);
            Entry(259, 3, 1, 1);
            Entry(262, 3, 1, 2);
            Entry(273, 4, 2, data + 8);
            Entry(277, 3, 1, 4);
            Entry(278, 3, 1, 1);
            Entry(279, 4, 2, data + 16);
            Entry(338, 3, 1, 2);
            writer.Write(0u);
            writer.Write(new ushort[] { 8, 8, 8, 8 }.SelectMany(System.BitConverter.GetBytes).ToArray());
            // At data + 8 come the two strip offsets, data + 24 and data + 32; at data + 16 come
            // their byte counts of 8, two RGBA pixels each.
            writer.Write(data + 24); writer.Write(data + 32);
            writer.Write(8u); writer.Write(8u);
            // Row one is two red pixels with alpha 255, and row two is two blue pixels with alpha
            // 0.
            writer.Write(new byte[] { 255, 0, 0, 255, 255, 0, 0, 255, 0, 0, 255, 0, 0, 0, 255, 0 });
            writer.Flush();

            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Graphics.DrawImage(new PdfTiffImage(new MemoryStream(tiff.ToArray())), 40, 40, 40, 40);
            var pixel = PdfTools.Rendered(PdfTools.WriteFile(PdfTools.Save(document)));

            // The 2 by 2 image fills 40 to 80 points, so y 50 is in the red row and y 70 in the
            // transparent row, where the white page shows.
            Assert.Equal(new byte[] { 255, 0, 0 }, pixel(60, 50));
            Assert.Equal(new byte[] { 255, 255, 255 }, pixel(60, 70));
        }

        /// <summary>
        /// An uncompressed RGB TIFF with one strip.
        /// </summary>
        private static byte[] Tiff(int width, int height, bool bigEndian)
        {
            MemoryStream tiff = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(tiff);
            void U16(int v) { if (bigEndian) { writer.Write((byte)(v >> 8)); writer.Write((byte)v); } else { writer.Write((ushort)v); } }
            void U32(uint v) { if (bigEndian) { U16((int)(v >> 16)); U16((int)(v & 0xFFFF)); } else { writer.Write(v); } }
            // A one-count SHORT is written as the value followed by two zero bytes, so it sits
            // first in the value field in both byte orders.
            void Entry(int tag, int type, uint count, uint value) { U16(tag); U16(type); U32(count); if (type == 3 && count == 1) { U16((int)value); U16(0); } else { U32(value); } }

            writer.Write(bigEndian ? new byte[] { (byte)'M', (byte)'M' } : new byte[] { (byte)'I', (byte)'I' });
            U16(42);
            U32(8);
            const int entries = 9;
            uint bitsOffset = (uint)(8 + 2 + entries * 12 + 4);
            // Nine entries put the three BitsPerSample values at 122 and the pixel data 6 bytes
            // later, at 128.
            uint dataOffset = bitsOffset + 6;
            U16(entries);
            Entry(256, 3, 1, (uint)width);
            Entry(257, 3, 1, (uint)height);
            Entry(258, 3, 3, bitsOffset);
            Entry(259, 3, 1, 1);
            Entry(262, 3, 1, 2);
            Entry(273, 4, 1, dataOffset);
            Entry(277, 3, 1, 3);
            Entry(278, 3, 1, (uint)height);
            Entry(279, 4, 1, (uint)(width * height * 3));
            U32(0);
            U16(8); U16(8); U16(8);
            for (int i = 0; i < width * height; i++)
            {
                writer.Write((byte)(i * 10)); writer.Write((byte)128); writer.Write((byte)(255 - i));
            }
            writer.Flush();
            return tiff.ToArray();
        }
    }
}
