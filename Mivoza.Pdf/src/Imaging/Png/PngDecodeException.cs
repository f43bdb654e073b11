/*
 * Exception raised for errors while decoding PNG data.
 */
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Imaging.Png
{
    public class PngDecodeException : PdfException
    {
        public PngDecodeException(string message) : base(message)
        {
        }
    }
}
