namespace Mivoza.Pdf.Graphics
{
    using System.Linq;

    /// <summary>
    /// Displays Identcode barcode.
    /// </summary>
    public class PdfIdentcodeBarcode : PdfCode25InterleavedBarcode
    {
        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfIdentcodeBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfIdentcodeBarcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            // The interleaved base sets up the digit patterns first; the lines below then override
            // only the length and check sum display.
            base.Initialize();

            // Identcode requires exactly 11 symbols, but it's a generated value
            // is calculated from the first 11 symbols. final value it's 12.
            this.requiredLength = new int[] { 11 };
            this.showCheckSum = true;
        }

        /// <summary>
        /// Returns check sum symbols for a data to encode.
        /// </summary>
        /// <returns>The check sum symbol(s).</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            char[] result;

            // One check digit is produced, computed over the 11 input digits.
            result = new char[1];

            var checksum = 0;
            int[] multi;

            // Weights alternate 4, 9, 4, 9 from the leftmost digit. Example: "12" gives 1*4 + 2*9
            // = 22, so the sum mod 10 is 2 and the check digit is 8.
            multi = new int[] { 4, 9 };
            for (var i = 0; i < this.data.Length; i++)
            {
                // Subtracting 48 turns an ASCII digit into its value; the data is assumed to hold
                // only digits.
                checksum += (this.data[i] - 48) * multi[i % 2];
            }

            // The outer % 10 on the next step maps a remainder of 0 to check digit 0 instead of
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
            // The base text must be 12 characters here (11 data digits plus the shown check
            // digit), or the Substring calls throw ArgumentOutOfRangeException.
            var barcodeText = base.GetBarcodeText();

            // Break lines so each group size is 2, 3, 3, 3, 1
            // exp: 99.999 999.999 9
            barcodeText = string.Concat(
                barcodeText.Substring(0, 2),
                ".",
                barcodeText.Substring(2, 3),
                " ",
                barcodeText.Substring(5, 3),
                ".",
                barcodeText.Substring(8, 3),
                " ",
                barcodeText.Substring(11, 1));
            return barcodeText;
        }
    }
}
