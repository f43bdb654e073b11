namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Displays IATA 2 of 5 barcode.
    /// </summary>
    public class PdfIata25Barcode : PdfCode25Barcode
    {
        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfIata25Barcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfIata25Barcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            // IATA 2 of 5 does not call base.Initialize, so every symbol used must be registered
            // here; start and stop use the non-digit characters 'þ' and 'ÿ' so they cannot collide
            // with data digits.
            this.startSymbol = 'þ';
            this.stopSymbol = 'ÿ';
            this.allowedSymbols = "0123456789";
            this.wideToNarrowRatio = 2;
            // Each digit has nine elements, alternating bar and space, with 2 meaning wide and 1
            // narrow; exactly two of the five bars are wide.
            this.previousUrl['0'] = new BarcodeSymbolInfo('0', 0, new byte[] { 1, 1, 1, 1, 2, 1, 2, 1, 1 });
            this.previousUrl['1'] = new BarcodeSymbolInfo('1', 1, new byte[] { 2, 1, 1, 1, 1, 1, 1, 1, 2 });
            this.previousUrl['2'] = new BarcodeSymbolInfo('2', 2, new byte[] { 1, 1, 2, 1, 1, 1, 1, 1, 2 });
            this.previousUrl['3'] = new BarcodeSymbolInfo('3', 3, new byte[] { 2, 1, 2, 1, 1, 1, 1, 1, 1 });
            this.previousUrl['4'] = new BarcodeSymbolInfo('4', 4, new byte[] { 1, 1, 1, 1, 2, 1, 1, 1, 2 });
            this.previousUrl['5'] = new BarcodeSymbolInfo('5', 5, new byte[] { 2, 1, 1, 1, 2, 1, 1, 1, 1 });
            this.previousUrl['6'] = new BarcodeSymbolInfo('6', 6, new byte[] { 1, 1, 2, 1, 2, 1, 1, 1, 1 });
            this.previousUrl['7'] = new BarcodeSymbolInfo('7', 7, new byte[] { 1, 1, 1, 1, 1, 1, 2, 1, 2 });
            this.previousUrl['8'] = new BarcodeSymbolInfo('8', 8, new byte[] { 2, 1, 1, 1, 1, 1, 2, 1, 1 });
            this.previousUrl['9'] = new BarcodeSymbolInfo('9', 9, new byte[] { 1, 1, 2, 1, 1, 1, 2, 1, 1 });
            // Start and stop carry value 0 because they never take part in a check sum; only their
            // bar patterns matter.
            this.previousUrl['þ'] = new BarcodeSymbolInfo('þ', 0, new byte[] { 1, 1, 1 });
            this.previousUrl['ÿ'] = new BarcodeSymbolInfo('ÿ', 0, new byte[] { 2, 1, 1 });
        }
    }
}
