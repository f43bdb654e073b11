using System.IO;

namespace Mivoza.Pdf.Core.Filters
{
    // Placeholder: CCITT fax encoding is not supported (listed in the README).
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
