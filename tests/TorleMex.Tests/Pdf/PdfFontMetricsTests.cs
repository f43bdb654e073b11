using System;
using System.IO;
using System.Linq;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Xunit;

namespace TorleMex.Tests.Pdf
{
    /// <summary>
    /// Metrics read from a Windows PFM file, and DataMatrix ASCII codewords.
    /// </summary>
    public class PdfFontMetricsTests
    {
        [Fact]
        public void PfmMetricsAndDataMatrixAsciiFollowTheirSpecifications()
        {
            // Pitch and family 0x21: bit 0 set is a variable pitch font; the descent goes below the baseline.
            PdfFixedDocument document = new PdfFixedDocument();
            PdfType1Font font = PdfType1Font.CreateWithPfmMetrics(new MemoryStream(Pfm(0x21, 207)), null, 12, false);
            document.Pages.Add().Graphics.DrawString("! ", font, new PdfBrush(new PdfRgbColor(0, 0, 0)), 40, 40);
            string pdf = Encoding.Latin1.GetString(PdfTools.Save(document));
            Assert.Matches(@"/Flags 4\b", pdf);
            Assert.Matches(@"/Descent -207\b", pdf);

            // Byte 127 is one ASCII codeword (128), so three of them fit the 10 x 10 symbol:
            // 10 modules and a one-module quiet zone on each side.
            PdfDataMatrixBarcode barcode = new PdfDataMatrixBarcode { BinaryData = new byte[] { 127, 127, 127 }, XDimension = 1 };
            Assert.Equal(12, barcode.Width);
        }

        [Fact]
        public void StandardFaceSetOnACjkFontTakesItsOwnMetricsAndEncoding()
        {
            PdfStandardFont font = new PdfStandardFont(PdfStandardFontFace.HeiseiKakuGothicW5, 10) { FontFace = PdfStandardFontFace.Helvetica };
            PdfStandardFont helvetica = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

            Assert.Equal(helvetica.Metrics.Name, font.Metrics.Name);
            // The CJK face writes each character as four hex digits.
            Assert.Equal(helvetica.EncodeString("Wi"), font.EncodeString("Wi"));
        }

        /// <summary>
        /// A PFM file (little-endian) of the font "Plain" with the space and "!", 500 units wide.
        /// </summary>
        private static byte[] Pfm(byte pitchAndFamily, short lowerCaseDescent)
        {
            MemoryStream pfm = new MemoryStream();
            BinaryWriter w = new BinaryWriter(pfm);
            w.Write((short)0x100);
            w.Write(0);
            w.Write(new byte[60]);
            w.Write(new short[] { 0x81, 10, 300, 300, 718, 0, 0 }.SelectMany(BitConverter.GetBytes).ToArray());
            w.Write(new byte[] { 0, 0, 0 });
            w.Write((short)400);
            w.Write((byte)0);
            w.Write((short)0);
            w.Write((short)0);
            w.Write(pitchAndFamily);
            w.Write((short)500);
            w.Write((short)600);
            w.Write(new byte[] { 32, 33, 32, 0 });
            w.Write((short)0);
            w.Write(new byte[16]);
            // Extension: its size, then the offsets of the extended metrics, widths and font name.
            w.Write((short)30);
            w.Write(147);
            w.Write(183);
            w.Write(new byte[12]);
            w.Write(187);
            w.Write(0);
            // Extended metrics: size, six reserved words, cap height, x height, ascent and descent.
            w.Write((short)52);
            w.Write(new byte[12]);
            w.Write(new short[] { 700, 500, 720, lowerCaseDescent, 0, 0, 0, 0, 0, 0, 0 }.SelectMany(BitConverter.GetBytes).ToArray());
            w.Write(new short[] { 500, 500 }.SelectMany(BitConverter.GetBytes).ToArray());
            w.Write(Encoding.ASCII.GetBytes("Plain\0"));
            return pfm.ToArray();
        }
    }
}
