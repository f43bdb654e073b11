namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Displays JAN-13 barcode. Japanese Article Numbering.
    /// </summary>
    public class PdfJan13Barcode : PdfEanBarcode
    {
        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfJan13Barcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfJan13Barcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Same grouping as the other prefixed EAN variants: two groups of 6 encoded and
            // displayed.
            this.separateCheckDigit = false;
            this.splitData = true;
            // The prefix here has only 2 digits, so 10 user digits are required to reach the same
            // 12 digits before the check digit.
            this.requiredLength = new int[] { 10 };
            this.groupEncodeCount = 6;
            this.groupDisplayCount = 6;
        }

        /// <summary>
        /// Returns data prefix value.
        /// </summary>
        /// <returns>String represents the prefix.</returns>
        protected override string GetDataPrefix()
        {
            // This 2-digit prefix is put in front of the 10 user digits.
            return "49";
        }
    }
}
