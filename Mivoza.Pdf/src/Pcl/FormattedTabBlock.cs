using System.Collections.Generic;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Tab block of formatted text: its text is drawn at the right edge of the line, and the gap
    /// before it is filled with the filler character when there is one. A tab is never split
    /// into words.
    /// </summary>
    internal class FormattedTabBlock : PdfFormattedTextBlock
    {
        internal FormattedTabBlock()
        {
        }

        internal FormattedTabBlock(string text, Mivoza.Pdf.Graphics.PdfFont font) : base(text, font)
        {
        }

        /// <summary>
        /// Filler character of the tab; 0 when the tab is left empty.
        /// </summary>
        internal char FillerCharacter { get; set; }

        internal override List<PdfFormattedTextBlock> SplitIntoWords()
        {
            FormattedTabBlock copy = new FormattedTabBlock(this.Text, this.Font);
            copy.TextColor = this.TextColor;
            copy.BackgroundColor = this.BackgroundColor;
            copy.BackgroundBaselineOffset = this.BackgroundBaselineOffset;
            copy.Action = this.Action;
            copy.FillerCharacter = this.FillerCharacter;
            return new List<PdfFormattedTextBlock>() { copy };
        }
    }
}
