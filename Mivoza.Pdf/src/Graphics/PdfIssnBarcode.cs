namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Displays ISSN barcode. International Standard Serial Number.
    /// </summary>
    public class PdfIssnBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfIssnBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfIssnBarcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Same layout as the other prefixed EAN variants: the check digit is not separated and
            // the data is split into groups of 6.
            this.separateCheckDigit = false;
            this.splitData = true;
            // 9 user digits plus the 3-digit prefix make the 12 digits that precede the check
            // digit.
            this.requiredLength = new int[] { 9 };
            this.groupEncodeCount = 6;
            this.groupDisplayCount = 6;
        }

        /// <summary>
        /// Returns data prefix value.
        /// </summary>
        /// <returns>String represents the prefix.</returns>
        protected override string GetDataPrefix()
        {
            // This prefix is put in front of the 9 user digits before encoding.
            return "977";
        }
    }
}
