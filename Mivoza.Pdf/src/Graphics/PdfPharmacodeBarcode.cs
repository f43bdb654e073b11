namespace Mivoza.Pdf.Graphics
{
    using System.Text;
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Displays Pharmacode barcode.
    /// </summary>
    public class PdfPharmacodeBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Wide to narrow bar ratio. Default is 3.
        /// </summary>
        protected double wideToNarrowRatio;

        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfPharmacodeBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfPharmacodeBarcode()
        {
        }

        /// <summary>
        /// Gets or sets the wide to narrow ratio. Default value is 3.
        /// </summary>
        public double WideToNarrowRatio
        {
            get
            {
                return this.wideToNarrowRatio;
            }

            set
            {
                this.wideToNarrowRatio = value;
            }
        }

        /// <summary>
        /// Gets or sets the intercharacter space size. Default value is 2.8 points. For getting more dense pharmacodes, decrease this value, e.g. 2.0.
        /// </summary>
        public double IntercharacterSpaceSize
        {
            get
            {
                return this.intercharacterGapSize;
            }

            set
            {
                this.intercharacterGapSize = value;
            }
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            this.startSymbol = this.stopSymbol = '\0';
            // Default narrow width and spacing, in points.
            this.xDimension = 1.44f;
            this.wideToNarrowRatio = 3;
            this.intercharacterGapSize = 2.8f;
            this.allowedSymbols = "0123456789";
            // Only '0' (wide) and '1' (narrow) are registered, because GetDataToEncode converts
            // the number into just these two characters.
            this.previousUrl['0'] = new BarcodeSymbolInfo('0', 0, new byte[] { 3 });
            this.previousUrl['1'] = new BarcodeSymbolInfo('1', 1, new byte[] { 1 });
        }

        /// <summary>
        /// Draw single barcode character.
        /// </summary>
        /// <param name="symbol">Barcode character to draw.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="height">Vertical line height.</param>
        /// <param name="narrowWidth">Narrow bar width.</param>
        /// <returns>Char's width.</returns>
        internal override double RenderSymbol(char symbol, double x, double y, double height, double narrowWidth)
        {
            var code = this.previousUrl[symbol];

            var startX = x;

            x += this.left;

            // Any pattern width above 1 is drawn as one wide bar of narrowWidth *
            // wideToNarrowRatio; each symbol is always a single bar.
            if (code.Pattern[0] > 1)
            {
                // Half the reduction is shifted onto x so the narrowed bar stays centred in its
                // slot.
                this.renderer.DrawBar(x + (this.barWidthReduction / 2), y, (narrowWidth * this.wideToNarrowRatio) - this.barWidthReduction, height, this.barColor);
                x += narrowWidth * this.wideToNarrowRatio;
            }
            else
            {
                this.renderer.DrawBar(x + (this.barWidthReduction / 2), y, narrowWidth - this.barWidthReduction, height, this.barColor);

                x += narrowWidth;
            }

            // Returns only this symbol's width, without the left offset or the start position.
            return x - this.left - startX;
        }

        /// <summary>
        /// Gets alphabetic value for a digit
        /// </summary>
        /// <param name="originalData">Digit</param>
        /// <returns>Alphabetic value</returns>
        protected override string GetDataToEncode(string originalData)
        {
            var sb = new StringBuilder();

            // ValidateData has already limited the value to 3..131070, so int.Parse succeeds and
            // the loop below ends.
            var number = int.Parse(originalData);

            while (number != 0)
            {
                // This is bijective base 2: even numbers give a wide bar and subtract 2, odd
                // numbers a narrow bar and subtract 1. Example: 3 gives "11", 4 gives "00" and 10
                // gives "100".
                if (number % 2 == 0)
                {
                    // Inserting at index 0 builds the bars from the last bar back to the first.
                    sb.Insert(0, "0");
                    number = (number - 2) / 2;
                }
                else
                {
                    sb.Insert(0, "1");
                    number = (number - 1) / 2;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Validates raw data.
        /// </summary>
        /// <param name="rawData">Data to validate.</param>
        /// <returns>True if validation passes.</returns>
        protected internal override bool ValidateData(string rawData)
        {
            var success = base.ValidateData(rawData);

            if (success)
            {
                var number = int.Parse(rawData);

                // 3 is the smallest value that yields two bars; 131070 gives sixteen wide bars,
                // the largest pattern allowed.
                success = number >= 3 && number <= 131070;
            }

            return success;
        }
    }
}
