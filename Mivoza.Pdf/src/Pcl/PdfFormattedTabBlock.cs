namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The flow document's name for a tab block (table of contents page numbers): Filler is the
    /// tab's filler character.
    /// </summary>
    internal class PdfFormattedTabBlock : FormattedTabBlock
    {
        internal PdfFormattedTabBlock(string text, Mivoza.Pdf.Graphics.PdfFont font) : base(text, font)
        {
        }

        internal PdfFormattedTabBlock()
        {
        }

        internal char Filler
        {
            get { return this.FillerCharacter; }
            set { this.FillerCharacter = value; }
        }
    }
}
