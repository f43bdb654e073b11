using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    // Represents colored tiling pattern.
    public class PdfColoredTilingPattern : PdfTilingPattern
    {
        // Initializes new colored tiling pattern.
        public PdfColoredTilingPattern(double width, double height)
            : base(width, height)
        {
            // PaintType 1 means the pattern's content stream sets its own colours.
            PatternContainer.ContentStreamContainer[PdfNames.PaintType] = new PdfCosNumber(1);
        }
    }
}
