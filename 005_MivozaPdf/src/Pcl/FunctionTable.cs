using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class FunctionTable : PdfFormattedTextBlock
    {
        internal FunctionTable()
        {
        }

        /// <summary>
        /// Filler character of the tab; 0 when the tab is left empty.
        /// </summary>
        internal char HideActivity { get; set; }
    }
}
