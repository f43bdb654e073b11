using System.Collections.Generic;

using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; the layout that fills it is not written yet (listed in the README).
    internal class PcitureEditor : List<PcitureEditor.LayoutLine>
    {
        internal double Build { get; set; }

        internal class LayoutLine
        {
            internal PdfFormattedBlockCollection CheckQueue { get; set; }

            internal PdfFormattedParagraph ToggleDrive { get; set; }

            internal double OpenDialog { get; set; }

            internal double OrderProcess { get; set; }

            internal double RegisterXmlFile { get; set; }

            internal bool SelectConfig { get; set; }

            internal bool HidePage { get; set; }

            internal bool ReplaceDatabase { get; set; }
        }
    }
}
