using System.Collections.Generic;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents collection of the text glyphs.
    /// </summary>
    public sealed class PdfTextGlyphCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfTextGlyph>
    {
        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        /// <param name="list">List of text glyphs.</param>
        internal PdfTextGlyphCollection(IList<PdfTextGlyph> list)
            : base(list)
        {
        }

        internal void InsertGlyph(int i, PdfTextGlyph g)
        {
            base.Items.Insert(i, g);
        }

        internal void RemoveGlyphAt(int i)
        {
            base.Items.RemoveAt(i);
        }
    }
}
