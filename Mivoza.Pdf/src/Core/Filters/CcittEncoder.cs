using System.IO;

namespace Mivoza.Pdf.Core.Filters
{
    // Stand-in: CCITT fax encoding is not supported; Encode throws PdfUnsupportedDataException (listed in the README).
    public class CcittEncoder
    {
        public CcittEncoder(int width, int height, Stream input)
        {
        }

        public PdfStream Encode()
        {
            throw new Mivoza.Pdf.Core.Exceptions.PdfUnsupportedDataException("CCITT fax data is not supported.");
        }
    }
}
