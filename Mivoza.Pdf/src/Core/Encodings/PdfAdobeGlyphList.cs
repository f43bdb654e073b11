using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf.Core.Encodings
{
    /// <summary>
    ///     Represents glyph names.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class PdfAdobeGlyphList
    {
        /// <summary>
        /// Static, so one map serves every instance; stays null until assigned.
        /// </summary>
        private static Dictionary<string, char> activeValues;

        /// <summary>
        /// The glyph name to Unicode map filled by the static constructor.
        /// </summary>
        internal static Dictionary<string, char> GlyphNameMap
        {
            get { return activeValues; }
        }
    }
}
