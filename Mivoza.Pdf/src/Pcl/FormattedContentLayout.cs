using System.Collections.Generic;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Layout of formatted content: its lines, top to bottom, and the total height (TotalHeight).
    /// </summary>
    internal class FormattedContentLayout : List<FormattedContentLayout.LayoutLine>
    {
        /// <summary>
        /// Total height of the laid-out content.
        /// </summary>
        internal double TotalHeight { get; set; }

        /// <summary>
        /// One laid-out line.
        /// </summary>
        internal class LayoutLine
        {
            /// <summary>The measured text blocks of the line, left to right.</summary>
            internal PdfFormattedBlockCollection Blocks { get; set; }

            /// <summary>The paragraph the line belongs to.</summary>
            internal PdfFormattedParagraph Paragraph { get; set; }

            /// <summary>Horizontal position of the line start (indents and alignment).</summary>
            internal double StartX { get; set; }

            /// <summary>Line height.</summary>
            internal double LineHeight { get; set; }

            /// <summary>Distance from the top of the line to its baseline.</summary>
            internal double BaselineOffset { get; set; }

            /// <summary>First line of its paragraph.</summary>
            internal bool IsFirstLine { get; set; }

            /// <summary>Last line of its paragraph.</summary>
            internal bool IsLastLine { get; set; }

            /// <summary>The line ends at a line break, so it is not justified.</summary>
            internal bool EndsWithLineBreak { get; set; }
        }
    }
}
