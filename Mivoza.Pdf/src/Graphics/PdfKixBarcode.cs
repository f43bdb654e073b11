namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Displays KIX barcode.
    /// </summary>
    public class PdfKixBarcode : PdfRm4sccBarcode
    {
        /// <summary>
        /// Initializes a new instance of the barcode with the data to encode.
        /// </summary>
        /// <param name="data">The data to encode.</param>
        public PdfKixBarcode(string data)
            : base(data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the barcode.
        /// </summary>
        public PdfKixBarcode()
        {
        }

        /// <summary>
        /// Initializes the data needed to draw the barcode.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // KIX is drawn without start and stop bars; the character '\0' is used to mean no
            // start or stop symbol.
            this.startSymbol = '\0';
            this.stopSymbol = '\0';
        }

        /// <summary>
        /// Returns check sum symbols for a data to encode.
        /// </summary>
        /// <returns>The check sum symbol(s).</returns>
        protected internal override char[] GetCheckSumSymbols()
        {
            // KIX carries no check symbol, so this overrides the inherited calculation regardless
            // of enableCheckSum.
            return null;
        }
    }
}
