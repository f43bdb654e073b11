namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Vertical alignment of flow content, given as the graphic alignment it stands for: the
    /// top is the near side.
    /// </summary>
    internal static class PdfFlowVerticalAlign
    {
        internal const Mivoza.Pdf.Graphics.PdfGraphicAlign Top = Mivoza.Pdf.Graphics.PdfGraphicAlign.Near;
    }
}
