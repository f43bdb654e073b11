using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Handler returned when a document names no encryption dictionary: data passes through
    /// unchanged, as with the base handler.
    /// </summary>
    internal class PdfSecurityHandlerMock : PdfSecurityHandler
    {
        internal PdfSecurityHandlerMock()
        {
        }
    }
}
