using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PDF document Coop25 barcode.
    /// </summary>
    public class PdfCoop25Barcode : PdfCode25Barcode
    {
        /// <summary>
        /// Initializes a new instance of the PdfCoop25Barcode class.
        /// </summary>
        public PdfCoop25Barcode()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfCoop25Barcode class using the specified data string.
        /// </summary>
        /// <param name="data">Specifies the barcode data string.</param>
        public PdfCoop25Barcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes barcode symbols, narrow to wide symbol ratio, start and stop symbols.
        /// </summary>
        protected override void Initialize()
        {
            // Start and stop use 254 and 255, which are outside allowedSymbols. That keeps data
            // from ever producing a frame symbol, while previousUrl still needs entries for both.
            this.startSymbol = (char)254;
            this.stopSymbol = (char)255;
            this.allowedSymbols = "0123456789";

            // A wide element is drawn at twice the narrow width.
            this.wideToNarrowRatio = 2.0;

            // Each digit has five elements, of which exactly two are wide (value 2). For example,
            // '0' is wide, wide, narrow, narrow, narrow.
            this.previousUrl['0'] = new BarcodeSymbol('0', 0, new byte[] { 2, 2, 1, 1, 1 });
            this.previousUrl['1'] = new BarcodeSymbol('1', 1, new byte[] { 1, 1, 1, 2, 2 });
            this.previousUrl['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 1, 2, 1, 2 });
            this.previousUrl['3'] = new BarcodeSymbol('3', 3, new byte[] { 1, 1, 2, 2, 1 });
            this.previousUrl['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 2, 1, 1, 2 });
            this.previousUrl['5'] = new BarcodeSymbol('5', 5, new byte[] { 1, 2, 1, 2, 1 });
            this.previousUrl['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
            this.previousUrl['7'] = new BarcodeSymbol('7', 7, new byte[] { 2, 1, 1, 1, 2 });
            this.previousUrl['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
            this.previousUrl['9'] = new BarcodeSymbol('9', 9, new byte[] { 2, 1, 2, 1, 1 });
            // The start and stop patterns are three elements long, each with two wide elements.
            // Their check value of 0 is not shared with any digit's pattern.
            this.previousUrl[(char)254] = new BarcodeSymbol((char)254, 0, new byte[] { 2, 1, 2 });
            this.previousUrl[(char)255] = new BarcodeSymbol((char)255, 0, new byte[] { 1, 2, 2 });
        }
    }
}
