/*
 * Saves a page with three raw images, opens it again, redacts part of one, extracts the images and
 * saves the document once more, checking pixels along the way. A predicted RGB image checks that
 * its decode parameters hold through rendering, a 1-bit gray row checks the redacted bits, and an
 * 8-bit gray image checks the TIFF the extractor writes.
 */
using System;
using System.IO;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Redaction;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Image streams of a saved PDF: decoded, redacted and written out again.
    /// </summary>
    public class PdfImageStreamTests
    {
        [Fact]
        public void ExtractedRedactedAndSavedImagesKeepTheirPixels()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfGraphics graphics = document.Pages.Add().Graphics;
            // Rows of PNG "Up" predictor bytes: the first row red, the others the same.
            byte[] rows = new byte[3 * 13];
            // Each row is one predictor byte and then 4 pixels of 3 bytes; predictor 2 is Up, so
            // the zero bytes of rows 2 and 3 copy the row above.
            rows[0] = rows[13] = rows[26] = 2;
            // The red component of each first-row pixel; green and blue stay 0.
            rows[1] = rows[4] = rows[7] = rows[10] = 200;
            PdfRawImage predicted = Raw(4, 3, new PdfRgbColorSpace(), 8, rows);
            PdfCosDictionary decodeParms = new PdfCosDictionary();
            decodeParms["/Predictor"] = new PdfCosNumber(15);
            decodeParms["/Colors"] = new PdfCosNumber(3);
            decodeParms["/Columns"] = new PdfCosNumber(4);
            predicted.CosDictionary["/DecodeParms"] = decodeParms;
            graphics.DrawImage(predicted, 40, 40, 40, 30);
            graphics.DrawImage(Raw(16, 1, new PdfGrayColorSpace(), 1, new byte[] { 0xFF, 0xFF }), 40, 100, 160, 10);
            graphics.DrawImage(Raw(2, 1, new PdfGrayColorSpace(), 8, new byte[] { 0x00, 0xFF }), 40, 200, 20, 10);
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(PdfTools.Save(document)));

            // Pixels 3 and 4 of the 1-bit row (10 pt each) are blanked.
            new PdfContentRedactor(reopened.Pages[0]).RedactArea(new PdfVisualRectangle(72, 100, 14, 10), null, PdfContentRedactType.Image);
            PdfVisualImageCollection images = new PdfContentExtractor(reopened.Pages[0]).ExtractImages(true);
            MemoryStream tiff = new MemoryStream();
            images[2].Save(tiff, PdfVisualImageSaveFormat.Tiff);
            string file = PdfTools.WriteFile(PdfTools.Save(reopened));

            // Clearing bits 3 and 4 of 0xFF, counted from the high end, leaves 11100111, that is
            // 0xE7; the second byte is untouched.
            Assert.Equal(new byte[] { 0xE7, 0xFF }, Bytes(images[1].ImageStream, 2));
            // TIFF tag 262 is the photometric interpretation, and 1 means black is zero.
            Assert.Equal(1, TiffTag(tiff.ToArray(), 262));
            // Point 45,45 lies inside the predicted image drawn at 40,40 with size 40 by 30.
            Assert.Equal(new byte[] { 200, 0, 0 }, PdfTools.Rendered(file)(45, 45));
        }

        /// <summary>
        /// An image of the given bytes, Flate-compressed by the library.
        /// </summary>
        private static PdfRawImage Raw(int width, int height, PdfColorSpace colorSpace, int bitsPerComponent, byte[] data)
        {
            PdfRawImage image = new PdfRawImage(new MemoryStream(data));
            image.Width = width;
            image.Height = height;
            image.ColorSpace = colorSpace;
            image.BitsPerComponent = bitsPerComponent;
            return image;
        }

        private static byte[] Bytes(Stream stream, int count)
        {
            byte[] data = new byte[count];
            stream.Position = 0;
            // One Read call may return fewer than count bytes, and the rest then stay 0.
            stream.Read(data, 0, count);
            return data;
        }

        /// <summary>
        /// The value of a short tag in the first directory of a little-endian TIFF.
        /// </summary>
        private static int TiffTag(byte[] tiff, int tag)
        {
            // The first directory offset sits at byte 4; its entries are 12 bytes each after a
            // 2-byte count, with a short value at offset 8 of the entry, and -1 comes back when
            // the tag is absent.
            int directory = BitConverter.ToInt32(tiff, 4);
            for (int i = 0; i < BitConverter.ToUInt16(tiff, directory); i++)
            {
                int entry = directory + 2 + 12 * i;
                if (BitConverter.ToUInt16(tiff, entry) == tag)
                {
                    return BitConverter.ToUInt16(tiff, entry + 8);
                }
            }
            return -1;
        }
    }
}
