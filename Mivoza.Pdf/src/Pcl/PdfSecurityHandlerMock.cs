using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Handler given when the file has no encryption dictionary: data passes through unchanged.
    /// </summary>
    internal class PdfSecurityHandlerMock : PdfSecurityHandler
    {
        internal PdfSecurityHandlerMock()
        {
        }
    }
}
