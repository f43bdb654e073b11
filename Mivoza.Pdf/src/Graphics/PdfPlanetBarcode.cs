namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.Pcl;

    /// <summary>
    /// Displays PLANET barcode.
    /// </summary>
    public class PdfPlanetBarcode : PdfPostalBarcode
    {
        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfPlanetBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfPlanetBarcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Start and stop are both the '*' character, drawn as a single full bar.
            this.startSymbol = this.stopSymbol = (char)42;
            this.enableCheckSum = true;
            this.allowedSymbols = "0123456789";
            // Only 12 or 14 digits are accepted; the check digit is added after these.
            this.requiredLength = new int[] { 12, 14 };
            // Each digit has five bars, where 2 is a full bar and 1 a half bar. Every digit has
            // exactly two half bars here, so PLANET is the inverse of POSTNET.
            this.previousUrl['0'] = new FixedWidthBarSymbol('0', 0, new byte[] { 1, 1, 2, 2, 2 });
            this.previousUrl['1'] = new FixedWidthBarSymbol('1', 1, new byte[] { 2, 2, 2, 1, 1 });
            this.previousUrl['2'] = new FixedWidthBarSymbol('2', 2, new byte[] { 2, 2, 1, 2, 1 });
            this.previousUrl['3'] = new FixedWidthBarSymbol('3', 3, new byte[] { 2, 2, 1, 1, 2 });
            this.previousUrl['4'] = new FixedWidthBarSymbol('4', 4, new byte[] { 2, 1, 2, 2, 1 });
            this.previousUrl['5'] = new FixedWidthBarSymbol('5', 5, new byte[] { 2, 1, 2, 1, 2 });
            this.previousUrl['6'] = new FixedWidthBarSymbol('6', 6, new byte[] { 2, 1, 1, 2, 2 });
            this.previousUrl['7'] = new FixedWidthBarSymbol('7', 7, new byte[] { 1, 2, 2, 2, 1 });
            this.previousUrl['8'] = new FixedWidthBarSymbol('8', 8, new byte[] { 1, 2, 2, 1, 2 });
            this.previousUrl['9'] = new FixedWidthBarSymbol('9', 9, new byte[] { 1, 2, 1, 2, 2 });
            this.previousUrl[(char)42] = new FixedWidthBarSymbol((char)42, 0, new byte[] { 2 });
        }

        /// <summary>
        /// Returns check sum symbols for a data to encode.
        /// </summary>
        /// <returns>The check sum symbol(s).</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            if (this.enableCheckSum)
            {
                char[] result;

                result = new char[1];

                var sum = 0;

                for (var i = this.data.Length - 1; i >= 0; i--)
                {
                    // Get the next number
                    var num = this.data[i] - 48;

                    sum += num;
                }

                // The check digit brings the sum of all digits to a multiple of 10. Example:
                // digits summing to 23 give the check digit 7.
                if ((sum % 10) == 0)
                {
                    result[0] = '0';
                }
                else
                {
                    result[0] = (char)(48 + (10 - (sum % 10)));
                }

                return result;
            }

            return null;
        }
    }
}
