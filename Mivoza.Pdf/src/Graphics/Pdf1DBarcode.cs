/*
 * Lays out and draws one-dimensional barcodes. Derived classes fill the symbol table, allowed
 * characters and start/stop symbols in Initialize, and this base turns the data into a symbol
 * string, measures it and draws it. GetBarcodeSymbols builds the string from the start symbol, the
 * encoded data, the check characters and the stop symbol. GetBarcodeWidth sums the module widths
 * of that string with gaps and quiet zones, and Render walks the same string through RenderSymbol,
 * moving x on by each pattern plus the gap. Widths are counted in modules and scaled by xDimension
 * into drawing units.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Pcl;


namespace Mivoza.Pdf.Graphics
{
    public abstract class Pdf1DBarcode : PdfBarcode
    {
        /// <summary>
        /// Subtracted from every drawn bar's width in drawing units, not modules. RenderSymbol
        /// centres the narrowed bar and skips any bar it would shrink to zero or less.
        /// </summary>
        protected double barWidthReduction;
        protected bool enableCheckSum;
        protected PdfFont font;
        protected PdfBarcodeTextPosition barcodeTextPosition;
        protected bool showCheckSum;
        protected bool showStartStopCharacters;
        /// <summary>
        /// Lengths the data may have. null lets any length pass ValidateData; otherwise the length
        /// must equal one of the entries.
        /// </summary>
        protected int[] requiredLength;
        /// <summary>
        /// A value of '\0' in either symbol means none, so GetBarcodeSymbols adds nothing at that
        /// end.
        /// </summary>
        protected char startSymbol;
        protected char stopSymbol;
        /// <summary>
        /// Gap between adjacent symbols, in modules; it is multiplied by xDimension when drawing.
        /// </summary>
        protected double intercharacterGapSize;
        /// <summary>
        /// ValidateData accepts data only if every character appears here. It is empty by default,
        /// so non-empty data fails until a derived class fills it.
        /// </summary>
        protected string allowedSymbols;
        /// <summary>
        /// Symbol table keyed by character, holding each symbol's bar/space pattern and numeric
        /// value. Rendering, width and checksum code all read it.
        /// </summary>
        internal Dictionary<char, BarcodeSymbolInfo> previousUrl;

        public Pdf1DBarcode()
        {
            enableCheckSum = false;
            xDimension = 0.864f;
            font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            barcodeTextPosition = PdfBarcodeTextPosition.Bottom;
            showCheckSum = false;
            showStartStopCharacters = true;
            intercharacterGapSize = 1;
            QuietZones.Left = QuietZones.Right = 2;
            requiredLength = null;
            startSymbol = '\0';
            stopSymbol = '\0';
            allowedSymbols = string.Empty;
            previousUrl = new Dictionary<char, BarcodeSymbolInfo>();
            barWidthReduction = 0;
            // Runs last, so a derived override can fill the symbol table and replace any default
            // set above, such as the checksum flag. It runs before the derived constructor body,
            // so Data is not yet set.
            Initialize();
        }

        public Pdf1DBarcode(string data)
            : this()
        {
            // Data is assigned only after Initialize has filled the tables.
            Data = data;
        }

        public bool EnableCheckSum
        {
            get
            {
                return enableCheckSum;
            }
            set
            {
                enableCheckSum = value;
            }
        }

        public PdfFont Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }

        public PdfBarcodeTextPosition BarcodeTextPosition
        {
            get
            {
                return barcodeTextPosition;
            }
            set
            {
                barcodeTextPosition = value;
            }
        }

        public bool ShowCheckSum
        {
            get
            {
                return showCheckSum;
            }
            set
            {
                showCheckSum = value;
            }
        }

        internal int[] RequiredLength
        {
            get
            {
                return requiredLength;
            }
            set
            {
                requiredLength = value;
            }
        }

        internal char StartSymbol
        {
            get
            {
                return startSymbol;
            }
            set
            {
                startSymbol = value;
            }
        }

        internal char StopSymbol
        {
            get
            {
                return stopSymbol;
            }
            set
            {
                stopSymbol = value;
            }
        }

        internal double IntercharacterGapSize
        {
            get
            {
                return intercharacterGapSize;
            }
            set
            {
                intercharacterGapSize = value;
            }
        }

        internal string AllowedSymbols
        {
            get
            {
                return allowedSymbols;
            }
            set
            {
                allowedSymbols = value;
            }
        }

        internal Dictionary<char, BarcodeSymbolInfo> Symbols
        {
            get
            {
                return previousUrl;
            }
            set
            {
                previousUrl = value;
            }
        }

        protected override void Initialize()
        { }

        protected override double GetActualWidth()
        {
            // Takes the module count from GetBarcodeWidth, quiet zones included, and scales it to
            // drawing units.
            return GetBarcodeWidth() * xDimension;
        }

        protected override double GetActualHeight()
        {
            // Adds the top and bottom quiet zones to the bar height; they are in modules and so
            // are scaled by xDimension. Only Top and Bottom text add a line of font height,
            // because embedded text sits over the bars.
            double width = yDimension + ((QuietZoneTop + QuietZoneBottom) * xDimension);

            if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
            {
                if (font != null)
                {
                    width = width + font.Size;
                }
            }

            return width;
        }

        protected internal override bool ValidateData(string rawData)
        {
            // Empty or null data counts as valid here.
            if (rawData == null || rawData.Length == 0)
            {
                return true;
            }

            for (int i = 0; i < rawData.Length; i++)
            {
                if (allowedSymbols.IndexOf(rawData[i]) == -1)
                {
                    return false;
                }
            }

            // Length is checked only after every character has passed, and only when a length list
            // is set.
            if (requiredLength != null)
            {
                for (int i = 0; i < requiredLength.Length; i++)
                {
                    if (rawData.Length == requiredLength[i])
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        protected internal override void Render()
        {
            // Uses the same symbol string GetBarcodeWidth measures, so the drawn bars match the
            // computed width.
            string barcodeSymbols = GetBarcodeSymbols();
            double barcodeWidth = GetBarcodeWidth() * xDimension;

            // Nothing is drawn, not even the background, when the symbols have no width.
            if (barcodeWidth == 0)
            {
                return;
            }

            double textHeight = 0;
            double fontSize = 0;
            double actualHeight = Height;
            double actualWidth = Width;
            // Bars start below the top quiet zone.
            double barcodeYOffset = top + (QuietZoneTop * xDimension);
            string barcodeText = GetBarcodeText();

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                // The string's measured width is what DrawText later receives as its textHeight
                // argument.
                textHeight = font.GetStringWidth(barcodeText);
                fontSize = font.Size;
            }

            if (backgroundColor != null)
            {
                renderer.DrawBar(left, top, actualWidth, actualHeight, backgroundColor);
            }

            // From here on actualHeight is the area between the vertical quiet zones, which also
            // bounds the text.
            actualHeight = actualHeight - ((QuietZoneTop + QuietZoneBottom) * xDimension);
            double dynamicHeight = actualHeight;

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
                {
                    // Top or Bottom text takes a band of font size plus one unit from the bars,
                    // and for Top the bars move down by that band. Embedded positions keep
                    // full-height bars.
                    dynamicHeight = actualHeight - fontSize - 1;

                    if (barcodeTextPosition == PdfBarcodeTextPosition.Top)
                    {
                        barcodeYOffset = barcodeYOffset + fontSize + 1;
                    }
                }
            }


            // x is relative to left; RenderSymbol adds left itself and returns only the advance.
            double x = QuietZoneLeft * xDimension;
            for (int i = 0; i < barcodeSymbols.Length; i++)
            {
                double patternWidth = RenderSymbol(barcodeSymbols[i], x, barcodeYOffset, dynamicHeight, xDimension);
                // Example: a symbol whose pattern sums to 10 modules, with gap 1 and xDimension
                // 0.864, moves x by 8.64 + 0.864 = 9.504.
                x = x + patternWidth + intercharacterGapSize * xDimension;
            }

            if (barcodeTextPosition != PdfBarcodeTextPosition.None)
            {
                // Top and TopEmbedded align the text to the top of its box; every other position
                // aligns it to the bottom.
                PdfStringVerticalAlign barcodeTextVerticalAlign = (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded) ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;
                // The text box spans the full barcode width, quiet zones included, and the height
                // inside the vertical quiet zones.
                renderer.DrawText(barcodeText, font, left, top + (QuietZoneTop * xDimension), barcodeWidth, actualHeight, textHeight, barcodeTextVerticalAlign, textColor, backgroundColor);
            }
        }

        internal override double RenderSymbol(char symbol, double x, double y, double height, double moduleWidth)
        {
            // The dictionary indexer throws KeyNotFoundException for a character with no entry.
            BarcodeSymbolInfo patternDefinition = previousUrl[symbol];
            double startX = x;
            x = left + x;

            if (patternDefinition != null)
            {
                // Even indices are bars and odd indices are spaces, with each pattern entry
                // counting modules.
                for (int i = 0; i < patternDefinition.Pattern.Length; i++)
                {
                    if (i % 2 == 0 && patternDefinition.Pattern[i] * moduleWidth - barWidthReduction > 0)
                    {
                        // Shifting by half the reduction keeps the narrowed bar centred in its
                        // slot.
                        this.renderer.DrawBar(x + (barWidthReduction / 2), y, patternDefinition.Pattern[i] * moduleWidth - barWidthReduction, height, barColor);
                    }

                    x = x + (patternDefinition.Pattern[i] * moduleWidth);
                }
            }

            // Returns the advance relative to the incoming x, which does not depend on
            // barWidthReduction.
            return x - left - startX;
        }

        internal virtual double GetSymbolWidth(char symbol)
        {
            BarcodeSymbolInfo patternDefinition = previousUrl[symbol];

            if (patternDefinition == null)
            {
                return 0;
            }

            // Ratio 1 asks for the plain module count; a derived symbol class may override
            // GetWidth.
            return patternDefinition.GetWidth(1);
        }

        protected internal virtual double GetBarcodeWidth()
        {
            // Counts in modules. For example, four symbols of 10 modules with gap 1 and quiet
            // zones of 2 give 2 + 40 + 3 + 2 = 47 modules, because the gap goes between symbols
            // only and not after the last.
            double barcodeWidth = QuietZoneLeft;
            string barcodeSymbols = GetBarcodeSymbols();

            for (int i = 0; i < barcodeSymbols.Length; i++)
            {
                barcodeWidth = barcodeWidth + GetSymbolWidth(barcodeSymbols[i]);
                if (i != barcodeSymbols.Length - 1)
                {
                    barcodeWidth = barcodeWidth + intercharacterGapSize;
                }
            }

            barcodeWidth = barcodeWidth + QuietZoneRight;
            return barcodeWidth;
        }

        protected char GetSymbolByValue(int checkValue)
        {
            // Linear scan that returns the first entry with that value; '\0' means no symbol has
            // it.
            foreach (KeyValuePair<char, BarcodeSymbolInfo> pair in previousUrl)
            {
                if (pair.Value.Value == checkValue)
                {
                    return pair.Value.Symbol;
                }
            }

            return '\0';
        }

        /// <summary>
        /// null means no check characters; derived classes override this.
        /// </summary>
        protected internal virtual char[] GetCheckSumSymbols()
        {
            return null;
        }

        protected virtual string GetBarcodeSymbols()
        {
            char[] checkSum = null;
            string checkSumSymbols = string.Empty;

            checkSum = GetCheckSumSymbols();

            // Check characters go into the bars whenever they are returned, regardless of
            // showCheckSum, which only affects the printed text.
            if (checkSum != null)
            {
                for (int i = 0; i < checkSum.Length; i++)
                {
                    checkSumSymbols = checkSumSymbols + checkSum[i];
                }
            }

            // Start and stop symbols are left out when unset ('\0') or when
            // showStartStopCharacters is false.
            string startSymbols = (startSymbol == '\0' || !showStartStopCharacters) ? string.Empty : new string(startSymbol, 1);
            string stopSymbols = (stopSymbol == '\0' || !showStartStopCharacters) ? string.Empty : new string(stopSymbol, 1);

            // Order: start symbol, encoded data, check characters, stop symbol.
            string set = startSymbols + GetDataToEncode(data) + checkSumSymbols + stopSymbols;

            return set;
        }

        protected virtual string GetBarcodeText()
        {
            // Printed text is the raw data and never includes the start/stop symbols. Check
            // characters are appended only when showCheckSum is true.
            string barcodeText = data;
            char[] checkSum = GetCheckSumSymbols();

            if (showCheckSum)
            {
                if (checkSum != null)
                {
                    for (int i = 0; i < checkSum.Length; i++)
                    {
                        barcodeText = barcodeText + checkSum[i];
                    }
                }
            }

            return barcodeText;
        }

        /// <summary>
        /// Hook for derived classes to transform the data before encoding; the base encodes it
        /// unchanged.
        /// </summary>
        protected virtual string GetDataToEncode(string originalData)
        {
            return originalData;
        }
    }
}
