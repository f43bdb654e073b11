/*
 * Ordered list of formatted blocks; its internal constructor limits creation to this assembly.
 */
using System.Collections.ObjectModel;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public class PdfFormattedBlockCollection:Collection<PdfFormattedBlock>
    {
        internal PdfFormattedBlockCollection()
        {
        }
    }
}
