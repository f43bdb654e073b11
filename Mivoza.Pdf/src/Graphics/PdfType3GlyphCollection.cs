/*
 * Keeps the font's CharProcs dictionary in step with the glyph list. Each inserted or replacing
 * glyph is stored under "/" plus its code as two lowercase hex digits, matching the encoding's
 * glyph names. Removing a glyph deletes its key, and clearing the list empties the dictionary. Two
 * glyphs with the same code share one dictionary entry, and the one stored last wins.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    public class PdfType3GlyphCollection:Collection<PdfType3Glyph>
    {
        private PdfType3Font font;
        private PdfCosDictionary charProcs;
        internal PdfType3GlyphCollection(PdfType3Font font)
        {
            this.font = font;
            this.charProcs = font.FontDictionary[PdfNames.CharProcs] as PdfCosDictionary;
        }
        protected override void InsertItem(int index, PdfType3Glyph newItem)
        {
            base.InsertItem(index, newItem);
            // For example, code 65 is stored as "/41".
            string glyphName = string.Format("/{0:x02}", newItem.Code);
            this.charProcs[glyphName] = newItem.ContentStreamContainer;
        }
        protected override void SetItem(int index, PdfType3Glyph newItem)
        {
            base.SetItem(index, newItem);
            string glyphName = string.Format("/{0:x02}", newItem.Code);
            this.charProcs[glyphName] = newItem.ContentStreamContainer;
        }
        protected override void RemoveItem(int index)
        {
            // The glyph is read before removal, because after removal the index no longer refers
            // to it.
            PdfType3Glyph glyph = base[index];
            base.RemoveItem(index);
            string glyphName = string.Format("/{0:x02}", glyph.Code);
            this.charProcs.RemoveKey(glyphName);
        }
        protected override void ClearItems()
        {
            base.ClearItems();
            this.charProcs.Items.Clear();
        }
    }
}
