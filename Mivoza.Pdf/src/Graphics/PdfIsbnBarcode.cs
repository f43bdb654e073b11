namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Displays ISBN barcode. International Standard Book Number. ISBN.
    /// </summary>
    public class PdfIsbnBarcode : PdfEanBarcode
    {
        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfIsbnBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfIsbnBarcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // The check digit stays in the main group instead of being printed apart, and the
            // fixed prefix is split off the data for encoding.
            this.separateCheckDigit = false;
            this.splitData = true;
            // Only the 9 digits after the prefix are supplied; 3 + 9 gives the 12 digits from
            // which the EAN check digit is derived.
            this.requiredLength = new int[] { 9 };
            this.groupEncodeCount = 6;
            this.groupDisplayCount = 6;
        }

        /// <summary>
        /// Returns the data prefix value.
        /// </summary>
        /// <returns>String represents the prefix</returns>
        protected override string GetDataPrefix()
        {
            // This prefix is put in front of the 9 user digits before encoding.
            return "978";
        }
    }
}
