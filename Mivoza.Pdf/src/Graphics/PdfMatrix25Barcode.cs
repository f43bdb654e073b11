namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Displays Matrix 2 of 5 barcode.
    /// </summary>
    public class PdfMatrix25Barcode : PdfCode25Barcode
    {
        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfMatrix25Barcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfMatrix25Barcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            // Start and stop share the same symbol 'ÿ', so one pattern entry below serves both.
            // The base Initialize is not called, so all symbols are registered here.
            this.startSymbol = this.stopSymbol = (char)255;
            this.allowedSymbols = "0123456789";
            this.wideToNarrowRatio = 2;
            // Five elements per digit with exactly two wide (2) elements, giving 2-of-5 coding.
            this.previousUrl['0'] = new BarcodeSymbolInfo('0', 0, new byte[] { 1, 1, 2, 2, 1 });
            this.previousUrl['1'] = new BarcodeSymbolInfo('1', 1, new byte[] { 2, 1, 1, 1, 2 });
            this.previousUrl['2'] = new BarcodeSymbolInfo('2', 2, new byte[] { 1, 2, 1, 1, 2 });
            this.previousUrl['3'] = new BarcodeSymbolInfo('3', 3, new byte[] { 2, 2, 1, 1, 1 });
            this.previousUrl['4'] = new BarcodeSymbolInfo('4', 4, new byte[] { 1, 1, 2, 1, 2 });
            this.previousUrl['5'] = new BarcodeSymbolInfo('5', 5, new byte[] { 2, 1, 2, 1, 1 });
            this.previousUrl['6'] = new BarcodeSymbolInfo('6', 6, new byte[] { 1, 2, 2, 1, 1 });
            this.previousUrl['7'] = new BarcodeSymbolInfo('7', 7, new byte[] { 1, 1, 1, 2, 2 });
            this.previousUrl['8'] = new BarcodeSymbolInfo('8', 8, new byte[] { 2, 1, 1, 2, 1 });
            this.previousUrl['9'] = new BarcodeSymbolInfo('9', 9, new byte[] { 1, 2, 1, 2, 1 });
            // The value 0 keeps the start/stop symbol out of any check sum.
            this.previousUrl['ÿ'] = new BarcodeSymbolInfo('ÿ', 0, new byte[] { 2, 1, 1, 1, 1 });
        }
    }
}
