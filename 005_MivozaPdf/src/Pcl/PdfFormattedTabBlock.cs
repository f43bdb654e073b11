using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Tab block of a table-of-contents entry: a text block whose gap is filled with the Filler
    /// character.
    /// </summary>
    internal class PdfFormattedTabBlock : FunctionTable
    {
        internal PdfFormattedTabBlock(string text, PdfFont font)
        {
            this.Text = text;
            this.Font = font;
        }

        internal char Filler
        {
            get { return this.HideActivity; }
            set { this.HideActivity = value; }
        }
    }
}
