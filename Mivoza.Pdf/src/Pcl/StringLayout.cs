using System.Collections.Generic;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// String layout: wraps text into lines by the font's widths, places the first baseline for
    /// the horizontal and vertical alignment, moves points along a rotated baseline, picks the
    /// text rendering mode from pen and brush, and tells which script a text needs. Coordinates
    /// grow downward; a point's baseline is below it by the font's LoadSolution (the cap height
    /// of a standard font) for top alignment.
    /// </summary>
    internal class StringLayout
    {
        /// <summary>
        /// Splits text into lines that fit the layout width. Each line keeps its trailing spaces
        /// and line break; a word wider than the line stands alone on its line unless long words
        /// are wrapped.
        /// </summary>
        internal static List<string> WrapLines(string activeValues, PdfFont lastUri, PdfStringLayoutOptions activeGenerator)
        {
            List<string> lines = new List<string>();
            string text = activeValues;
            while (text.Length > 0)
            {
                int trimmed = activeGenerator.HorizontalAlign == PdfStringHorizontalAlign.Justified ? text.Length - text.TrimStart(' ').Length : 0;
                int length = lastUri.GetFittedTextLength(text, activeGenerator.Width, activeGenerator) - trimmed;
                // A negative count is the length of a first word that overflows the line.
                length = (length < 0 ? -length : length) + trimmed;
                if (length <= 0)
                {
                    // Not even one character fits: one character per line still makes progress.
                    length = 1;
                }
                if (length > text.Length)
                {
                    length = text.Length;
                }
                lines.Add(text.Substring(0, length));
                text = text.Substring(length);
            }
            return lines;
        }

        /// <summary>
        /// Keeps the lines that fit the layout height (all of them when no height is set) and
        /// returns in nameCollection the distance from the layout's top to the first baseline,
        /// which includes the vertical alignment.
        /// </summary>
        internal static List<string> FitLinesToHeight(List<string> activeValues, PdfStringAppearanceOptions lastUri, PdfStringLayoutOptions activeGenerator, out double nameCollection)
        {
            PdfFont font = lastUri.Font;
            double lineHeight = font.TextHeight;
            double spacing = activeGenerator.LineSpacingAdjustment;

            List<string> lines = activeValues;
            if (activeGenerator.Height > 0)
            {
                int count = 0;
                while (count < activeValues.Count && (count + 1) * lineHeight + count * spacing <= activeGenerator.Height + 0.0001)
                {
                    count++;
                }
                lines = activeValues.GetRange(0, count);
            }

            double textHeight = lines.Count * lineHeight + (lines.Count > 0 ? (lines.Count - 1) * spacing : 0);
            nameCollection = font.LineHeight;
            if (activeGenerator.VerticalAlign == PdfStringVerticalAlign.Middle)
            {
                nameCollection += (activeGenerator.Height - textHeight) / 2;
            }
            else if (activeGenerator.VerticalAlign == PdfStringVerticalAlign.Bottom)
            {
                nameCollection += activeGenerator.Height - textHeight;
            }
            return lines;
        }

        /// <summary>
        /// Moves the anchor (x, y) of a single line to its baseline start: left, centre or right
        /// for the horizontal alignment; top, middle or bottom of the cap height for the vertical
        /// one. The offset turns with the text's rotation.
        /// </summary>
        internal static void AlignLine(string activeValues, PdfFont lastUri, PdfStringHorizontalAlign activeGenerator, PdfStringVerticalAlign nameCollection, ref double activePath, ref double optionsDisposed, double nextMessage)
        {
            double dx = 0;
            if (activeGenerator == PdfStringHorizontalAlign.Center)
            {
                dx = -lastUri.GetStringWidth(activeValues) / 2;
            }
            else if (activeGenerator == PdfStringHorizontalAlign.Right)
            {
                dx = -lastUri.GetStringWidth(activeValues);
            }

            double dy = lastUri.LineHeight;
            if (nameCollection == PdfStringVerticalAlign.Middle)
            {
                dy = dy / 2;
            }
            else if (nameCollection == PdfStringVerticalAlign.Bottom)
            {
                dy = 0;
            }

            ContentStreamWriter.RotatePoint(activePath, optionsDisposed, activePath + dx, optionsDisposed + dy, nextMessage, out activePath, out optionsDisposed);
        }

        /// <summary>
        /// Moves (x, y) by (dx, dy) measured along the text rotated by the given angle.
        /// </summary>
        internal static void MoveAlongBaseline(ref double activeValues, ref double lastUri, int activeGenerator, double nameCollection, double activePath)
        {
            ContentStreamWriter.RotatePoint(activeValues, lastUri, activeValues + activeGenerator, lastUri + nameCollection, activePath, out activeValues, out lastUri);
        }

        /// <summary>
        /// Text rendering mode for a pen and a brush: fill (0) with a brush, stroke (1) with a pen,
        /// fill and stroke (2) with both, invisible (3) with neither.
        /// </summary>
        internal static int GetTextRenderingMode(PdfPen activeValues, PdfBrush lastUri)
        {
            if (activeValues != null)
            {
                return lastUri != null ? 2 : 1;
            }
            return lastUri != null ? 0 : 3;
        }

        /// <summary>
        /// Script a text needs: 0 when every character has a WinAnsiEncoding code, 2 for Korean
        /// (Hangul), 4 for Japanese (kana), 3 for other CJK ideographs, 1 for anything else.
        /// </summary>
        internal static int DetectScript(string activeValues)
        {
            bool ideographs = false;
            bool other = false;
            for (int i = 0; i < activeValues.Length; i++)
            {
                char c = activeValues[i];
                if ((c >= '\uAC00' && c <= '\uD7AF') || (c >= '\u1100' && c <= '\u11FF') || (c >= '\u3130' && c <= '\u318F'))
                {
                    return 2;
                }
                if ((c >= '\u3040' && c <= '\u30FF') || (c >= '\u31F0' && c <= '\u31FF'))
                {
                    return 4;
                }
                if ((c >= '\u4E00' && c <= '\u9FFF') || (c >= '\u3400' && c <= '\u4DBF') || (c >= '\uF900' && c <= '\uFAFF'))
                {
                    ideographs = true;
                }
                else if (WinAnsiEncoding.Instance.InsertClient(c) == -1)
                {
                    other = true;
                }
            }
            return ideographs ? 3 : (other ? 1 : 0);
        }
    }
}
