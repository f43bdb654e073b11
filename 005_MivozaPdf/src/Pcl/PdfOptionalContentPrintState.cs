namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class PdfOptionalContentPrintState
    {
        internal static Mivoza.Pdf.Graphics.OptionalContent.PdfOptionalContentGroupPrintState Undefined { get; set; }

        internal PdfOptionalContentPrintState()
        {
        }
    }
}
