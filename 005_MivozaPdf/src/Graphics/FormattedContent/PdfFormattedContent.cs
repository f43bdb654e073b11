using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    // Placeholder: declared so the library compiles; the layout methods are not written yet (listed in the README).
    public class PdfFormattedContent
    {
        private PdfFormattedParagraphCollection paragraphs = new PdfFormattedParagraphCollection();

        public PdfFormattedContent()
        {
        }

        public PdfFormattedContent(PdfFormattedContent source)
        {
            throw new System.NotImplementedException("PdfFormattedContent is not written yet.");
        }

        public PdfFormattedParagraphCollection Paragraphs
        {
            get { return this.paragraphs; }
        }

        public double Height { get; set; }

        internal bool InsertClient { get; set; }

        internal double ChangeToolbar { get; set; }

        internal PcitureEditor OrderDrive { get; set; }

        public void Wrap(double width)
        {
            throw new System.NotImplementedException("PdfFormattedContent is not written yet.");
        }

        public PdfFormattedContent SplitByBox(double width, double height, bool splitWords)
        {
            throw new System.NotImplementedException("PdfFormattedContent is not written yet.");
        }

        internal void ClearWordWrapState()
        {
            throw new System.NotImplementedException("PdfFormattedContent is not written yet.");
        }

        internal int InsertActivity(double height)
        {
            throw new System.NotImplementedException("PdfFormattedContent is not written yet.");
        }

        internal int InsertActivity(double height, out double usedHeight)
        {
            throw new System.NotImplementedException("PdfFormattedContent is not written yet.");
        }

        internal PcitureEditor RegisterXmlFile(double width)
        {
            throw new System.NotImplementedException("PdfFormattedContent is not written yet.");
        }
    }
}
