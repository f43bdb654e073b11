namespace Mivoza.Pdf.Graphics
{
    using System.Linq;

    /// <summary>
    /// Displays Leitcode barcode.
    /// </summary>
    public class PdfLeitcodeBarcode : PdfCode25InterleavedBarcode
    {
        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfLeitcodeBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfLeitcodeBarcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            // The interleaved base supplies the digit patterns; only the length and check sum
            // display are changed below.
            base.Initialize();

            // Leitcode requires exactly 13 symbols, but it's a generated value
            // is calculated from the first 13 symbols.
            this.requiredLength = new int[] { 13 };
            this.showCheckSum = true;
        }

        /// <summary>
        /// Returns check sum symbols for a data to encode.
        /// </summary>
        /// <returns>The check sum symbol(s).</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            char[] result;

            // One check digit is produced, computed over the 13 input digits.
            result = new char[1];

            var checksum = 0;
            int[] multi;

            // Weights alternate 4, 9 from the leftmost digit, as in Identcode. Example: "12" gives
            // 22, so the check digit is (10 - 2) % 10 = 8.
            multi = new int[] { 4, 9 };
            for (var i = 0; i < this.data.Length; i++)
            {
                checksum += (this.data[i] - 48) * multi[i % 2];
            }

            // The final % 10 on the next step maps a remainder of 0 to check digit 0 instead of
            // 10.
            checksum %= 10;

            // Subtract the sum from 10 to arrive at the check digit.
            checksum = (10 - checksum) % 10;

            // Since sum is zero-based, we have to increment it by
            // 48 to get the corresponding ASCII value.
            result[0] = (char)(48 + checksum);

            return result;
        }

        /// <summary>
        /// Returns the value needs to be provided at the client side for displaying
        /// purposes.
        /// </summary>
        /// <returns>String represents the textual value of barcode.</returns>
        protected override string GetBarcodeText()
        {
            // The base text must hold 14 characters (13 digits plus the check digit), or the
            // Substring calls throw ArgumentOutOfRangeException.
            var barcodeText = base.GetBarcodeText();

            // Break lines so each group size is 5, 3, 3, 2, 1
            // exp: 99999.999 999.99 9
            barcodeText = string.Concat(
                barcodeText.Substring(0, 5),
                ".",
                barcodeText.Substring(5, 3),
                " ",
                barcodeText.Substring(8, 3),
                ".",
                barcodeText.Substring(11, 2),
                " ",
                barcodeText.Substring(13, 1));
            return barcodeText;
        }
    }
}
