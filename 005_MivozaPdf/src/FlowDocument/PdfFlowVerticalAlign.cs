namespace Mivoza.Pdf.FlowDocument
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    public class PdfFlowVerticalAlign
    {
        internal static Mivoza.Pdf.Graphics.PdfGraphicAlign Top { get; set; }

        internal PdfFlowVerticalAlign()
        {
        }
    }
}
