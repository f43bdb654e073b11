using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    // Represents uncolored tiling pattern.
    public class PdfUncoloredTilingPattern : PdfTilingPattern
    {
        // Initializes new uncolored tiling pattern.
        public PdfUncoloredTilingPattern(double width, double height)
            : base(width, height)
        {
            // PaintType 2 means the colour comes from where the pattern is used, not from its
            // content stream.
            PatternContainer.ContentStreamContainer[PdfNames.PaintType] = new Core.Cos.PdfCosNumber(2);
        }
    }
}
