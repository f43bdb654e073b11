using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents the configured optional content imported from a source page.
    /// </summary>
    public class PdfPageOptionalContent : PdfPageContent
    {
        /// <summary>
        /// All setup is inherited; the same page dictionary rules apply as for plain imported page
        /// content.
        /// </summary>
        internal PdfPageOptionalContent(PdfCosDictionary activeValues)
            : base(activeValues)
        {
        }
    }
}
