namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Quiet zones around a barcode, in multiples of the module width.
    /// </summary>
    public class PdfBarcodeQuietZones
    {
        public PdfBarcodeQuietZones()
        {
        }

        public double Left { get; set; }

        public double Right { get; set; }

        public double Top { get; set; }

        public double Bottom { get; set; }
    }
}
