namespace Mivoza.Pdf.Graphics
{
    // Placeholder: declared so the library compiles; the Code 39 symbology itself is not written yet (listed in the README).
    public class PdfCode39Barcode : Pdf1DBarcode
    {
        /// <summary>
        /// Width of a wide element in multiples of a narrow one.
        /// </summary>
        protected double wideToNarrowRatio;

        public PdfCode39Barcode() : base()
        {
        }

        public PdfCode39Barcode(string data) : base(data)
        {
        }

        protected override void Initialize()
        {
            throw new System.NotImplementedException("PdfCode39Barcode is not written yet.");
        }
    }
}
