using System;

namespace Mivoza.Pdf.Imaging.Tiff
{
    /// <summary>
    /// Raised when TIFF data cannot be decoded.
    /// </summary>
    public class TiffDecodeException : Exception
    {
        internal TiffDecodeException(string message) : base(message)
        {
        }

        internal TiffDecodeException() : base("The TIFF data cannot be decoded.")
        {
        }
    }
}
