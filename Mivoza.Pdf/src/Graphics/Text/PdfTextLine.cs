/*
 * One wrapped line of text together with the rectangle it occupies; both can be set only from
 * inside this assembly.
 */
namespace Mivoza.Pdf.Graphics.Text
{
    public class PdfTextLine
    {
        private string text;
        private PdfVisualRectangle rectangle;

        internal PdfTextLine(string text, PdfVisualRectangle rectangle)
        {
            this.text = text;
            this.rectangle = rectangle;
        }


        public string Text
        {
            get { return text; }
            internal set { text = value; }
        }


        public PdfVisualRectangle Rectangle
        {
            get { return rectangle; }
            internal set { rectangle = value; }
        }
    }
}
