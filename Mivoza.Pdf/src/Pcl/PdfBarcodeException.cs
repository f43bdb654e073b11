using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Raised when barcode data cannot be encoded.
    /// </summary>
    internal class PdfBarcodeException : PdfException
    {
        internal PdfBarcodeException(string message) : base(message)
        {
        }

        internal PdfBarcodeException() : base("The barcode data cannot be encoded.")
        {
        }
    }
}
