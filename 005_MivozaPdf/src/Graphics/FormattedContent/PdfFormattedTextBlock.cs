using System.Collections.Generic;

using Mivoza.Pdf.Actions;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    // Placeholder: declared so the library compiles; its measuring and word split are not written yet (listed in the README).
    public class PdfFormattedTextBlock : PdfFormattedBlock
    {
        public PdfFormattedTextBlock()
        {
        }

        public PdfFormattedTextBlock(string text)
        {
            this.Text = text;
        }

        public PdfFormattedTextBlock(string text, PdfFont font)
        {
            this.Text = text;
            this.Font = font;
        }

        public PdfFormattedTextBlock(PdfFormattedTextBlock source)
        {
            throw new System.NotImplementedException("PdfFormattedTextBlock is not written yet.");
        }

        public string Text { get; set; }

        public PdfFont Font { get; set; }

        public PdfBrush TextColor { get; set; }

        public PdfBrush BackgroundColor { get; set; }

        public double BackgroundBaselineOffset { get; set; }

        public PdfAction Action { get; set; }

        public List<PdfFormattedTextBlock> Subscript { get; set; }

        public List<PdfFormattedTextBlock> Superscript { get; set; }

        internal double RegisterBookmark { get; set; }

        internal double HideOptions { get; set; }

        internal double PublishNode { get; set; }

        internal double ViewConnection { get; set; }

        internal override double MeasuredWidth
        {
            get { throw new System.NotImplementedException("PdfFormattedTextBlock is not written yet."); }
        }

        internal List<PdfFormattedTextBlock> SplitIntoWords()
        {
            throw new System.NotImplementedException("PdfFormattedTextBlock is not written yet.");
        }
    }
}
