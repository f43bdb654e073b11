/*
 * Builds a composite font from a font dictionary by reading widths and metrics from the first
 * descendant font. If there is no usable descendant, it keeps the 1000-unit default width and sets
 * no metrics. Each char's UTF-16 value serves both as its width-table key and as the two-byte hex
 * code written for text.
 */
using System.Globalization;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A composite font read from a document whose descendant is not a TrueType CID font
    /// (CIDFontType0). Text is written as two-byte codes equal to the UTF-16 code units
    /// (Identity-H); widths come from the descendant's /W and /DW.
    /// </summary>
    internal class PdfCIDFont : PdfFont
    {
        /// <summary>
        /// Keyed by CID, which equals the char value here because text is written as its UTF-16
        /// code units.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, double> widths = new System.Collections.Generic.Dictionary<int, double>();
        private double defaultWidth = 1000;
        private PdfCosDictionary descriptor;

        internal PdfCIDFont()
        {
        }

        internal PdfCIDFont(PdfCosDictionary fontDictionary)
        {
            this.FontDictionary = fontDictionary;

            PdfCosArray descendants = fontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
            PdfCosDictionary cidFont = descendants != null && descendants.Length > 0 ? descendants[0] as PdfCosDictionary : null;
            if (cidFont == null)
            {
                return;
            }

            this.defaultWidth = cidFont.GetNumberValue("/DW", 1000);
            PdfCosArray w = cidFont[PdfNames.W] as PdfCosArray;
            if (w != null)
            {
                int i = 0;
                // /W mixes two forms: "first [w1 w2 ...]" and "first last w". For [10 [500 600] 20
                // 25 700], CIDs 10 and 11 get 500 and 600, and CIDs 20 to 25 get 700.
                while (i + 1 < w.Length)
                {
                    int first = (int)w.GetElementAsNumber(i);
                    PdfCosArray list = w[i + 1] as PdfCosArray;
                    if (list != null)
                    {
                        for (int k = 0; k < list.Length; k++)
                        {
                            this.widths[first + k] = list.GetElementAsNumber(k);
                        }
                        i += 2;
                    }
                    else
                    {
                        // A range with no width left in the array ends the parse, and the widths
                        // already read are kept.
                        if (i + 2 >= w.Length)
                        {
                            break;
                        }
                        int last = (int)w.GetElementAsNumber(i + 1);
                        double width = w.GetElementAsNumber(i + 2);
                        // The range is capped at 65536 entries, so a huge or corrupt last value
                        // cannot loop for long.
                        for (int c = first; c <= last && c - first < 65536; c++)
                        {
                            this.widths[c] = width;
                        }
                        i += 3;
                    }
                }
            }

            this.descriptor = cidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (this.descriptor != null)
            {
                // The leading slash of the name object is dropped before normalizing.
                string name = FontNameHelper.NormalizeName(this.descriptor.GetStringValue("/FontName", "/").Substring(1));
                // Without /FontBBox the metrics get a box of four zeros.
                PdfCosArray box = this.descriptor[PdfNames.FontBBox] as PdfCosArray ?? new PdfCosArray(new double[4]);
                this.fontMetrics = new PdfFontMetrics(name, this.descriptor.GetNumberValue("/Ascent", 0), this.descriptor.GetNumberValue("/Descent", 0), this.descriptor.GetNumberValue("/Leading", 0), this.descriptor.GetNumberValue("/CapHeight", 0), this.descriptor.GetNumberValue("/XHeight", 0), this.descriptor.GetNumberValue("/StemV", 0), this.descriptor.GetNumberValue("/StemH", 0), this.descriptor.GetNumberValue("/AvgWidth", 0), this.descriptor.GetNumberValue("/MaxWidth", 0), box.ToDoubleArray());
            }
        }

        internal override double GetCharWidth(char c)
        {
            double width;
            return this.widths.TryGetValue(c, out width) ? width : this.defaultWidth;
        }

        /// <summary>
        /// Cap height (or ascent) at the font size; 750 units without a descriptor.
        /// </summary>
        internal override double LineHeight
        {
            get
            {
                // -1 marks a missing entry, and any negative value also falls through to the next
                // choice.
                double height = this.descriptor == null ? -1 : this.descriptor.GetNumberValue("/CapHeight", -1);
                if (height < 0 && this.descriptor != null)
                {
                    height = this.descriptor.GetNumberValue("/Ascent", -1);
                }
                if (height < 0)
                {
                    height = 750;
                }
                // With Size 12 and CapHeight 700 the result is 8.4; with no descriptor it is 12 ×
                // 750 / 1000 = 9.
                return this.Size * height / 1000.0;
            }
        }

        internal override double TextHeight
        {
            get { return this.Size; }
        }

        internal override bool IsPlainText
        {
            get { return false; }
        }

        /// <summary>
        /// Each UTF-16 code unit becomes four hex digits inside angle brackets, so "Aé" gives
        /// &lt;004100E9&gt;. A surrogate pair becomes two separate codes.
        /// </summary>
        internal override byte[] GetEncodedStringData(string text)
        {
            StringBuilder hex = new StringBuilder("<");
            for (int i = 0; i < text.Length; i++)
            {
                hex.AppendFormat(CultureInfo.InvariantCulture, "{0:X4}", (int)text[i]);
            }
            hex.Append(">");
            return PdfStringHelper.GetBytes(hex.ToString());
        }
    }
}
