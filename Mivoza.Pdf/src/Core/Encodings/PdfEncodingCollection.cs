using System.Collections.ObjectModel;
namespace Mivoza.Pdf.Core.Encodings
{
    /// <summary>
    /// Represents collection of encodings.
    /// </summary>
    public class PdfEncodingCollection : Collection<PdfEncoding>
    {
        // Constructors
        internal PdfEncodingCollection()
        {
        }
    }
}
