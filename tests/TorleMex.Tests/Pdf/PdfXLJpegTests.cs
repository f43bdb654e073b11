using System;
using System.IO;
using System.Linq;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Large JPEG images are copied from their source stream when the document is written.
    /// </summary>
    public class PdfXLJpegTests
    {
        /// <summary>
        /// A 16 by 8 colour JPEG (made with cjpeg from a generated picture).
        /// </summary>
        private const string Jpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAMCAgMCAgMDAwMEAwMEBQgFBQQEBQoHBwYIDAoMDAsKCwsNDhIQDQ4RDgsLEBYQERMUFRUVDA8XGBYUGBIUFRT/2wBDAQMEBAUEBQkFBQkUDQsNFBQUFBQUFBQUFBQUFBQUFBQUFBQUFBQUFBQUFBQUFBQUFBQUFBQUFBQUFBQUFBQUFBT/wAARCAAIABADASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwDy3wn+yp9z/Q//AB2vZvCf7Kn3P9D/APHaKK8bOeJ8z1/eHyPhtxjnHufve39bn//Z";

        [Fact]
        public void JpegIsCopiedFromWhereTheSourceStreamStood()
        {
            byte[] jpeg = Convert.FromBase64String(Jpeg);
            MemoryStream source = new MemoryStream();
            source.Write(new byte[] { 1, 2, 3, 4, 5 }, 0, 5);
            source.Write(jpeg, 0, jpeg.Length);
            source.Position = 5;

            PdfFixedDocument document = new PdfFixedDocument();
            PdfXLJpegImage image = new PdfXLJpegImage(source);
            document.Pages.Add().Graphics.DrawImage(image, 40, 40, 160, 80);
            byte[] pdf = PdfTools.Save(document);

            Assert.Equal(16, image.Width);
            Assert.Equal(8, image.Height);
            string file = PdfTools.WriteFile(pdf);
            Assert.Matches(@"image\s+16\s+8\s+rgb\s+3\s+8\s+jpeg", PdfTools.Poppler("pdfimages", "-list", file));
            Assert.True(IndexOf(pdf, jpeg) > 0, "the JPEG data is embedded unchanged");
        }

        private static int IndexOf(byte[] data, byte[] part)
        {
            for (int i = 0; i + part.Length <= data.Length; i++)
            {
                if (data.Skip(i).Take(part.Length).SequenceEqual(part))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
