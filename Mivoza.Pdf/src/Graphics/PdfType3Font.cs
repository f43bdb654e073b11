/*
 * Builds and edits a PDF Type 3 font, whose glyphs are drawn by content streams. The font
 * dictionary holds all the state. Every property reads and writes its entries directly rather than
 * caching values. The constructor fills in a complete default dictionary before creating the glyph
 * collection, which takes over the same CharProcs dictionary. Glyphs added to that collection are
 * registered under the same two-hex-digit names that the encoding assigns to codes 0 to 255.
 * GetCharWidth combines FirstChar, LastChar, Widths and FontMatrix to give widths in thousandths
 * of a text-space unit.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    public class PdfType3Font : PdfFont
    {
        private PdfType3GlyphCollection glyphs;
        public PdfType3Font()
            : this("Unknown")
        {
        }
        public PdfType3Font(string name)
        {
            // Null, empty or whitespace-only names become "Unknown"; the name is then prefixed
            // with "/" to form a PDF name object.
            if (name == null || string.IsNullOrEmpty(name.Trim()))
            {
                name = "Unknown";
            }
            base.FontDictionary = new PdfCosDictionaryContainer();
            base.FontDictionary[PdfNames.Name] = new PdfCosName("/" + name);
            base.FontDictionary[PdfNames.Type] = PdfNames.Font;
            base.FontDictionary[PdfNames.Subtype] = PdfNames.Type3;
            base.FontDictionary[PdfNames.FirstChar] = new PdfCosNumber(0);
            base.FontDictionary[PdfNames.LastChar] = new PdfCosNumber(255);
            // One zero width for each code from FirstChar 0 through LastChar 255, so the array
            // length matches the code range.
            base.FontDictionary[PdfNames.Widths] = new PdfCosArray(new double[256]);
            this.FontBBox = new PdfStandardRectangle(0, 0, 0, 0);
            // The identity matrix makes one glyph-space unit equal one text-space unit.
            this.FontMatrix = new PdfMatrix(1, 0, 0, 1, 0, 0);
            base.FontDictionary[PdfNames.Encoding] = this.CreateEncoding();
            // CharProcs must exist before the glyph collection is built, because the collection's
            // constructor looks it up in this dictionary.
            base.FontDictionary[PdfNames.CharProcs] = new PdfCosDictionaryContainer();
            this.glyphs = new PdfType3GlyphCollection(this);
        }
        public PdfType3GlyphCollection Glyphs
        {
            get
            {
                return this.glyphs;
            }
        }
        public byte FirstChar
        {
            get
            {
                // When FirstChar is missing from the dictionary, the value 0 is returned.
                return (byte)base.FontDictionary.GetIntValue(PdfNames.FirstChar, 0);
            }
            set
            {
                base.FontDictionary[PdfNames.FirstChar] = new PdfCosNumber(value);
            }
        }
        public byte LastChar
        {
            get
            {
                return (byte)base.FontDictionary.GetIntValue(PdfNames.LastChar, 255);
            }
            set
            {
                base.FontDictionary[PdfNames.LastChar] = new PdfCosNumber(value);
            }
        }
        public double[] Widths
        {
            get
            {
                double[] widths = null;
                // Returns null when the Widths entry is missing or is not an array.
                PdfCosArray array = base.FontDictionary[PdfNames.Widths] as PdfCosArray;
                if (array != null)
                {
                    widths = array.ToDoubleArray();
                }
                return widths;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Widths");
                }
                base.FontDictionary[PdfNames.Widths] = new PdfCosArray(value);
            }
        }
        public PdfStandardRectangle FontBBox
        {
            get
            {
                PdfStandardRectangle bbox = null;
                PdfCosArray array = base.FontDictionary[PdfNames.FontBBox] as PdfCosArray;
                // A missing entry, or an array with fewer than four numbers, yields null.
                if (array != null && array.Length >= 4)
                {
                    bbox = new PdfStandardRectangle(array);
                }
                return bbox;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FontBBox");
                }
                base.FontDictionary[PdfNames.FontBBox] = value.CosArray;
            }
        }
        public PdfMatrix FontMatrix
        {
            get
            {
                PdfMatrix matrix = null;
                PdfCosArray array = base.FontDictionary[PdfNames.FontMatrix] as PdfCosArray;
                if (array != null && array.Length >= 6)
                {
                    matrix = new PdfMatrix(array.ToDoubleArray());
                }
                return matrix;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("FontMatrix");
                }
                // Written in PDF matrix order [a b c d e f].
                base.FontDictionary[PdfNames.FontMatrix] = new PdfCosArray(new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY });
            }
        }
        /// <summary>
        /// Builds an encoding whose Differences array starts at code 0, followed by 256 names, so
        /// code n maps to n as two lowercase hex digits; for example, 10 maps to "/0a" and 255 to
        /// "/ff".
        /// </summary>
        private PdfCosDictionaryContainer CreateEncoding()
        {
            PdfCosDictionaryContainer encoding = new PdfCosDictionaryContainer();
            encoding[PdfNames.Type] = PdfNames.Encoding;
            PdfCosArray differences = new PdfCosArray();
            differences.Add(new PdfCosNumber(0));
            for (int code = 0; code < 256; code++)
            {
                string glyphName = code.ToString("x02");
                differences.Add(new PdfCosName("/" + glyphName));
            }
            encoding[PdfNames.Differences] = differences;
            return encoding;
        }
        internal override bool IsPlainText
        {
            get
            {
                return true;
            }
        }
        internal override double LineHeight
        {
            get
            {
                return base.Size;
            }
        }
        internal override double TextHeight
        {
            get
            {
                return base.Size;
            }
        }
        internal override byte[] GetEncodedStringData(string text)
        {
            // Wraps the escaped text in parentheses as a PDF literal string, then converts it to
            // bytes with the library's WinAnsiEncoding.
            text = "(" + base.EscapeString(text) + ")";
            return WinAnsiEncoding.Instance.GetBytes(text);
        }
        internal override double GetCharWidth(char ch)
        {
            double width = 0;
            // The index is counted from FirstChar using the character's byte value. For example,
            // with FirstChar 32, 'A' (65) gives index 33. Codes below FirstChar or above LastChar
            // keep width 0.
            int index = (byte)ch - this.FirstChar;
            double[] widths;
            if (index >= 0 && (byte)ch <= this.LastChar)
            {
                widths = this.Widths;
                // Guards against a Widths array shorter than the FirstChar to LastChar range.
                if (index < widths.Length)
                {
                    width = widths[index];
                }
            }
            // The glyph-space width is scaled by the matrix's horizontal factor, then by 1000.
            // With the default identity matrix, a width of 0.5 becomes 500.
            PdfPoint scale = this.FontMatrix.GetScaleFactors();
            return width * scale.X * 1000d;
        }
    }
}
