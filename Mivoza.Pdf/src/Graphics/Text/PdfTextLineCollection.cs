/*
 * Read-only list of wrapped lines, created only inside this assembly, for example by
 * PdfTextEngine.WrapString.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.Text
{
    public class PdfTextLineCollection : ReadOnlyCollection<PdfTextLine>
    {
        internal PdfTextLineCollection(IList<PdfTextLine> items)
            : base(items)
        {
        }
    }
}
