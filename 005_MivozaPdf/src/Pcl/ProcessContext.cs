namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class ProcessContext
    {
        internal ProcessContext()
        {
        }

        internal void NavigateClient(Mivoza.Pdf.Core.PdfBlockStream p0, Mivoza.Pdf.Core.PdfBlockStream p1)
        {
            throw new Mivoza.Pdf.Core.Exceptions.PdfUnsupportedDataException("JPEG 2000 data is not supported.");
        }
    }
}
