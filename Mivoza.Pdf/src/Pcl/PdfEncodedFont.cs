/*
 * Provides a composite font that either builds its own /Type0 font dictionary from the
 * PdfConstants tables or wraps a parsed dictionary whose /BaseFont appears in those tables, as
 * PdfFont.CreateFromDictionary does. Each constructor sets FontDictionary first and only then
 * calls LoadFontMetrics, which fills Metrics from the descriptor of the first descendant font.
 * Character widths are fixed by code value and are not read from the dictionary, and both line
 * fitting and justification reach them through GetCharWidth. Text is written as hex strings with
 * two bytes per UTF-16 code unit.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using System.Text;
using Mivoza.Pdf.Core.Encodings;
using System.Globalization;
using Mivoza.Pdf.Graphics;
namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Represents a standard font without embedded font data.
    /// </summary>
    internal class PdfEncodedFont : PdfFont
    {
        /// <summary>
        /// Face value that picks the table rows. It keeps its default value when the font wraps a
        /// parsed dictionary.
        /// </summary>
        private CjkFontFace fontFace;

        /// <summary>
        /// The PdfStandardFontFace value minus 100 is taken as the CjkFontFace, e.g. 104 gives 4.
        /// fontFace and Size are set before BuildFontProgram reads fontFace, and LoadFontMetrics
        /// comes last because it reads the dictionary that was just built.
        /// </summary>
        internal PdfEncodedFont(PdfStandardFontFace fontFace, double size)
        {
            int fontNameIndex = (int)fontFace;
            this.fontFace = (CjkFontFace)(fontNameIndex - 100);
            this.Size = size;
            this.FontDictionary = BuildFontProgram();
            LoadFontMetrics();
        }



        /// <summary>
        /// Follows the same steps as the other building constructor, but takes the face directly.
        /// </summary>
        internal PdfEncodedFont(CjkFontFace fontFace, double size)
        {
            this.fontFace = fontFace;
            this.Size = size;            
            this.FontDictionary = BuildFontProgram();
            LoadFontMetrics();
        }

        /// <summary>
        /// Uses the parsed dictionary as it is. Size and fontFace keep their defaults until they
        /// are set, and LineHeight reads fontFace.
        /// </summary>
        internal PdfEncodedFont(PdfCosDictionary fontDictionary)
        {
            this.FontDictionary = fontDictionary;
            LoadFontMetrics();
        }

        /// <summary>
        /// Setting a different face rebuilds the font dictionary, while setting the same face does
        /// nothing. Metrics are not reloaded here, so they stay as the constructor loaded them.
        /// </summary>
        internal CjkFontFace FontFace
        {
            get { return this.fontFace; }
            set
            {
                if (value != this.fontFace)
                {
                    this.fontFace = value;
                    FontDictionary = BuildFontProgram();
                    
                }
            }
        }

        internal override double GetCharWidth(char ch)
        {
            return GetFixedWidth(ch);
        }

        /// <summary>
        /// Every character below 256 is 500 units wide and every other one is 1000, so at Size 10
        /// 'A' measures 5 points and any character above 255 measures 10.
        /// </summary>
        internal double GetFixedWidth(char ch)
        {
            if (ch < 256)
                return 500.0;
            else
                return 1000.0;
        }

        /// <summary>
        /// Builds a /Type0 font with a single /CIDFontType2 descendant and its descriptor. The face
        /// value indexes StandardFontsStandardEncodingNames directly, while the value divided by
        /// four picks the row in the other tables, so faces 4 to 7 share row 1 and differ only in
        /// name.
        /// </summary>
        private PdfCosDictionaryContainer BuildFontProgram()
        {
            int fontNameIndex = (int)fontFace;
            int fontName = fontNameIndex / 4;

            var fontStyleDict = new PdfCosDictionary();
            // Entry 3 of a FallbackFontsPanose row goes into /Style /Panose; entries 0 to 2 fill
            // /CIDSystemInfo below.
            fontStyleDict[PdfNames.Panose] = new PdfCosString(PdfConstants.FallbackFontsPanose[fontName][3]);

            var fontDescriptorDict = new PdfCosDictionaryContainer();
            fontDescriptorDict[PdfNames.Type] = PdfNames.FontDescriptor;
            fontDescriptorDict[PdfNames.FontName] = new PdfCosName(PdfConstants.StandardFontsStandardEncodingNames[fontNameIndex]);
            fontDescriptorDict[PdfNames.Flags] = new PdfCosNumber(PdfConstants.FallbackFontsFlags[fontName]);
            // FontBBox is stored as literal text rather than as an array, and LoadFontMetrics
            // parses that text back into numbers.
            fontDescriptorDict[PdfNames.FontBBox] = new PdfCosLiteral(PdfConstants.FallbackFontsBBox[fontName]);
            // FallbackFontsMetrics entries 0 to 10 map in order to the keys from ItalicAngle
            // through MissingWidth.
            fontDescriptorDict[PdfNames.ItalicAngle] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][0]);
            fontDescriptorDict[PdfNames.Ascent] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][1]);
            fontDescriptorDict[PdfNames.Descent] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][2]);
            fontDescriptorDict[PdfNames.Leading] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][3]);
            fontDescriptorDict[PdfNames.CapHeight] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][4]);
            fontDescriptorDict[PdfNames.XHeight] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][5]);
            fontDescriptorDict[PdfNames.StemV] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][6]);
            fontDescriptorDict[PdfNames.StemH] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][7]);
            fontDescriptorDict[PdfNames.AvgWidth] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][8]);
            fontDescriptorDict[PdfNames.MaxWidth] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][9]);
            fontDescriptorDict[PdfNames.MissingWidth] = new PdfCosNumber(PdfConstants.FallbackFontsMetrics[fontName][10]);
            fontDescriptorDict[PdfNames.Style] = fontStyleDict;

            var cidSystemInfoDict = new PdfCosDictionary();
            cidSystemInfoDict[PdfNames.Registry] = new PdfCosString(PdfConstants.FallbackFontsPanose[fontName][0]);
            cidSystemInfoDict[PdfNames.Ordering] = new PdfCosString(PdfConstants.FallbackFontsPanose[fontName][1]);
            cidSystemInfoDict[PdfNames.Supplement] = new PdfCosLiteral(PdfConstants.FallbackFontsPanose[fontName][2]);

            var descendantFontDict = new PdfCosDictionaryContainer();
            descendantFontDict[PdfNames.Type] = PdfNames.Font;
            descendantFontDict[PdfNames.Subtype] = PdfNames.CIDFontType2;
            descendantFontDict[PdfNames.BaseFont] = new PdfCosName(PdfConstants.StandardFontsStandardEncodingNames[fontNameIndex]);
            descendantFontDict[PdfNames.CIDSystemInfo] = cidSystemInfoDict;
            descendantFontDict[PdfNames.FontDescriptor] = fontDescriptorDict;
            // /W comes from the table as a literal, and /DW 1000 gives the width of any CID that
            // /W does not list.
            descendantFontDict[PdfNames.W] = new PdfCosLiteral(PdfConstants.FallbackFontsWidths[fontName]);
            descendantFontDict[PdfNames.DW] = new PdfCosNumber(1000.0);

            var fontDictionary = new PdfCosDictionaryContainer();
            fontDictionary[PdfNames.Type] = PdfNames.Font;
            fontDictionary[PdfNames.Subtype] = PdfNames.Type0;
            // The top-level /Encoding uses the row index, while /BaseFont repeats the per-face
            // name that is also written in the descendant and the descriptor.
            fontDictionary[PdfNames.Encoding] = new PdfCosName(PdfConstants.StandardFontsCIDEncodingNames[fontName]);
            fontDictionary[PdfNames.BaseFont] = new PdfCosName(PdfConstants.StandardFontsStandardEncodingNames[fontNameIndex]);

            var descendantFonts = new PdfCosArray();
            descendantFonts.Add(descendantFontDict);
            fontDictionary[PdfNames.DescendantFonts] = descendantFonts;

            return fontDictionary;
        }

        /// <summary>
        /// Reads only the first descendant font's descriptor, so the dictionary must have
        /// /DescendantFonts whose first entry is a dictionary holding a /FontDescriptor; otherwise
        /// a NullReferenceException results.
        /// </summary>
        private void LoadFontMetrics()
        {
            PdfCosArray descendantFonts = this.FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
            PdfCosDictionary descendantFontDict = descendantFonts[0] as PdfCosDictionary;
            PdfCosDictionary fontDesriptor = descendantFontDict[PdfNames.FontDescriptor] as PdfCosDictionary;
            // The font name loses its leading slash, and a missing /FontName falls back to "/" and
            // so yields an empty name.
            string fontName = fontDesriptor.GetStringValue("/FontName", "/").Substring(1);
            fontName = FontNameHelper.NormalizeName(fontName);
            PdfCosArray fontBBox = fontDesriptor[PdfNames.FontBBox] as PdfCosArray;

            // A parsed font has FontBBox as an array, while one built by BuildFontProgram has it
            // as literal text. That text is split on spaces and brackets and used only if it gives
            // exactly four parts; a part that fails to parse becomes 0, because TryParse leaves
            // parsedNumber at 0.
            if (fontBBox == null)
            {
                PdfCosLiteral os = fontDesriptor[PdfNames.FontBBox] as PdfCosLiteral;
                if (os != null)
                {
                    string[] bboxValues = os.Value.Split(new char[] { ' ', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                    if (bboxValues.Length == 4)
                    {
                        fontBBox = new PdfCosArray();
                        double parsedNumber = 0;
                        for (int i = 0; i < bboxValues.Length; i++)
                        {
                            double.TryParse(bboxValues[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedNumber);
                            fontBBox.Add(new PdfCosNumber(parsedNumber));

                        }
                    }
                }
            }

            // When no usable box is found, a box of 0 0 1000 1000 is used.
            if (fontBBox == null)
            {
                fontBBox = new PdfCosArray(new double[] { 0, 0, 1000, 1000 });
            }


            // Any descriptor number that is missing defaults to 0.
            double fontAscent = fontDesriptor.GetNumberValue("/Ascent", 0.0);
            double fontDescent = fontDesriptor.GetNumberValue("/Descent", 0.0);
            double fontLeading = fontDesriptor.GetNumberValue("/Leading", 0.0);
            double fontCapHeight = fontDesriptor.GetNumberValue("/CapHeight", 0.0);
            double fontXHeight = fontDesriptor.GetNumberValue("/XHeight", 0.0);
            double fontStemV = fontDesriptor.GetNumberValue("/StemV", 0.0);
            double fontStemH = fontDesriptor.GetNumberValue("/StemH", 0.0);
            double fontAvgWidth = fontDesriptor.GetNumberValue("/AvgWidth", 0.0);
            double fontMaxWidth = fontDesriptor.GetNumberValue("/MaxWidth", 0.0);
            this.fontMetrics = new PdfFontMetrics(fontName, fontAscent, fontDescent, fontLeading, fontCapHeight, fontXHeight, fontStemV, fontStemH, fontAvgWidth, fontMaxWidth, fontBBox.ToDoubleArray());
        }

        /// <summary>
        /// Scales table entry 4, the same value that is written as /CapHeight, by Size: a value of
        /// 700 at Size 10 gives 7. It reads fontFace, not the dictionary.
        /// </summary>
        internal override double LineHeight
        {
            get
            {
                int fontNameIndex = (int)fontFace;
                int fontName = fontNameIndex / 4;
                return this.Size * PdfConstants.FallbackFontsMetrics[fontName][4] / 1000.0;
            }
        }

        /// <summary>
        /// Text height is Size itself, with no metric applied.
        /// </summary>
        internal override double TextHeight
        {
            get
            {
                return this.Size;
            }
        }

        internal override bool IsPlainText
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Walks the text one character at a time, adding GetCharWidth scaled by Size without the
        /// bold-italic extra that GetStringWidth adds. It stops at the first CR or LF, or at the
        /// first character that would exceed width, and the branches below choose the count
        /// according to why it stopped.
        /// </summary>
        protected internal override int GetFittedTextLength(string text, double width, PdfStringLayoutOptions slo)
        {
            int length = text.Length;
            int index = 0;
            int lastWordIndex = 0;
            int lenghtTrimStart = 0;
            int lastLineIndex = -1;
            char[] lineFeedChars = new char[] { ' ', '\r', '\n' };
            double totalWidth = 0.0;
            int fittedTextLength;

            while (index < length)
            {
                // Both variables hold the position of the last space seen before the stop.
                if (text[index] == ' ')
                {
                    lenghtTrimStart = index;
                    lastWordIndex = index;
                }

                // Of a CR LF pair, only the CR is reached here.
                if (text[index] == '\r' || text[index] == '\n')
                {
                    lastLineIndex = index;
                    break;
                }

                double currentCharWidth = GetCharWidth(text[index]) * this.Size / 1000.0;
                if (totalWidth + currentCharWidth > width)
                    break;

                totalWidth += currentCharWidth;
                ++index;
            }

            // lastLineIndex matches only when the walk stopped at a line break, and the break
            // character is then included in the count.
            if (lastLineIndex == index)
            {
                fittedTextLength = lastLineIndex + 1;
            }
            else if (lastWordIndex == index || index == length)
            {
                // Either everything fit, or the character that overflowed is the last space seen
                // (or is the first character), so the line ends just before it.
                fittedTextLength = index;
            }
            else if (lastWordIndex == 0)
            {
                if (lenghtTrimStart == 0)
                {
                    // No space was seen before the overflow, or only one at position 0. The whole
                    // first word is kept even though it is wider than width, up to and including
                    // the next space, CR or LF, or to the end of the text. Example: "abcdef gh"
                    // with room for three characters gives 7.
                    int lastIndex = text.IndexOfAny(lineFeedChars, lenghtTrimStart);
                    if (lastIndex == -1)
                        fittedTextLength = text.Length;
                    else
                        fittedTextLength = lastIndex + 1;
                }
                else
                {
                    fittedTextLength = lenghtTrimStart + 1;
                }
            }
            else
            {
                // lastWordIndex holds the last space before the overflow, so the line breaks after
                // that space.
                fittedTextLength = lastWordIndex + 1;
            }
            // Example of the last case: "ab cdef" with 5-point characters and width 22 records a
            // space at 2, overflows at 'd' (index 4), and returns 3.
            return fittedTextLength;
        }

        /// <summary>
        /// Encodes unicode string as hexadecimal data enclosed in '&lt;' and '&gt;'.
        /// </summary>
        /// <param name="text">String to encode.</param>
        /// <returns>Encoded bytes.</returns>
        internal override byte[] GetEncodedStringData(string text)
        {
            StringBuilder str = new StringBuilder("<");
            for (int i = 0; i < text.Length; i++)
            {
                int currChar = text[i];
                // Each UTF-16 code unit becomes four uppercase hex digits, high byte first, so
                // "Hi" gives <00480069>, and a surrogate pair yields two such groups. The '<' and
                // '>' stay in the result, and PdfFont.EncodeString strips them.
                str.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (currChar >> 8) & 0xFF, (currChar & 0xFF));
            }
            str.Append(">");
            byte[] data = PdfStringHelper.GetBytes(str.ToString());
            return data;
        }

        /// <summary>
        /// Hex version of justification. Before each space's code the hex string is closed, the
        /// negative adjustment inserted and a new hex string opened, and no escaping is needed
        /// because every character is written as hex. Example: "a b" at Size 10 measures 15, so
        /// wordSpacing 50 gives 1000 * 35 / 1 / 10 = 3500 and the output
        /// &lt;0061&gt;-3500&lt;00200062&gt;.
        /// </summary>
        internal override byte[] EncodeJustifiedString(string str, double wordSpacing)
        {
            byte[] data = null;
            var numSpaces = 0;
            for (var index = 0; index < str.Length; index++)
            {
                if (str[index] == ' ')
                    ++numSpaces;
            }

            var justifyString = "";

            // Without spaces, justifyString stays empty and the output is a single plain hex
            // string.
            if (numSpaces > 0)
            {
                var jSize = (1000.0 * (wordSpacing - GetStringWidth(str))) / (double)numSpaces / this.Size;
                justifyString = String.Format(System.Globalization.CultureInfo.InvariantCulture, ">-{0:0.######}<", jSize);
            }

            var sb = new StringBuilder("<");
            for (var i = 0; i < str.Length; i++)
            {
                if(str[i] == ' ')
                    sb.Append(justifyString);
                var currChar = str[i];
                sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X02}{1:X02}", (currChar >> 8) & 0xFF, (currChar & 0xFF));
            }
            sb.Append(">");
            data = PdfStringHelper.GetBytes(sb.ToString());
            
            return data;
        }
    }
}
