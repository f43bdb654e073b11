using System.Collections.Generic;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// String layout: wraps text into lines by the font's widths, places the first baseline for
    /// the horizontal and vertical alignment, moves points along a rotated baseline, picks the
    /// text rendering mode from pen and brush, and tells which script a text needs. Coordinates
    /// grow downward; a point's baseline is below it by the font's LineHeight (the cap height
    /// of a standard font) for top alignment.
    /// </summary>
    internal class StringLayout
    {
        /// <summary>
        /// Splits text into lines that fit the layout width. Each line keeps its trailing spaces
        /// and line break; a word wider than the line stands alone on its line unless long words
        /// are wrapped.
        /// </summary>
        internal static List<string> WrapLines(string input, PdfFont font, PdfStringLayoutOptions options)
        {
            List<string> lines = new List<string>();
            string text = input;
            while (text.Length > 0)
            {
                int length = font.GetFittedTextLength(text, options.Width, options);
                // A negative count is the length of a first word, with its leading spaces, that
                // overflows the line.
                length = length < 0 ? -length : length;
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
        /// returns in baselineOffset the distance from the layout's top to the first baseline,
        /// which includes the vertical alignment.
        /// </summary>
        internal static List<string> FitLinesToHeight(List<string> allLines, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout, out double baselineOffset)
        {
            PdfFont font = appearance.Font;
            double lineHeight = font.TextHeight;
            double spacing = layout.LineSpacingAdjustment;

            List<string> lines = allLines;
            if (layout.Height > 0)
            {
                int count = 0;
                while (count < allLines.Count && (count + 1) * lineHeight + count * spacing <= layout.Height + 0.0001)
                {
                    count++;
                }
                lines = allLines.GetRange(0, count);
            }

            double textHeight = lines.Count * lineHeight + (lines.Count > 0 ? (lines.Count - 1) * spacing : 0);
            baselineOffset = font.LineHeight;
            if (layout.VerticalAlign == PdfStringVerticalAlign.Middle)
            {
                baselineOffset += (layout.Height - textHeight) / 2;
            }
            else if (layout.VerticalAlign == PdfStringVerticalAlign.Bottom)
            {
                baselineOffset += layout.Height - textHeight;
            }
            return lines;
        }

        /// <summary>
        /// Moves the anchor (x, y) of a single line to its baseline start: left, centre or right
        /// for the horizontal alignment; top, middle or bottom of the cap height for the vertical
        /// one. The offset turns with the text's rotation.
        /// </summary>
        internal static void AlignLine(string text, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double rotation)
        {
            double dx = 0;
            if (horizontalAlign == PdfStringHorizontalAlign.Center)
            {
                dx = -font.GetStringWidth(text) / 2;
            }
            else if (horizontalAlign == PdfStringHorizontalAlign.Right)
            {
                dx = -font.GetStringWidth(text);
            }

            double dy = font.LineHeight;
            if (verticalAlign == PdfStringVerticalAlign.Middle)
            {
                dy = dy / 2;
            }
            else if (verticalAlign == PdfStringVerticalAlign.Bottom)
            {
                dy = 0;
            }

            ContentStreamWriter.RotatePoint(x, y, x + dx, y + dy, rotation, out x, out y);
        }

        /// <summary>
        /// Moves (x, y) by (dx, dy) measured along the text rotated by the given angle.
        /// </summary>
        internal static void MoveAlongBaseline(ref double x, ref double y, int dx, double dy, double rotation)
        {
            ContentStreamWriter.RotatePoint(x, y, x + dx, y + dy, rotation, out x, out y);
        }

        /// <summary>
        /// Text rendering mode for a pen and a brush: fill (0) with a brush, stroke (1) with a pen,
        /// fill and stroke (2) with both, invisible (3) with neither.
        /// </summary>
        internal static int GetTextRenderingMode(PdfPen pen, PdfBrush brush)
        {
            if (pen != null)
            {
                return brush != null ? 2 : 1;
            }
            return brush != null ? 0 : 3;
        }

        /// <summary>
        /// Script a text needs: 0 when every character has a WinAnsiEncoding code, 2 for Korean
        /// (Hangul), 4 for Japanese (kana), 3 for other CJK ideographs, 1 for anything else.
        /// </summary>
        internal static int DetectScript(string text)
        {
            bool ideographs = false;
            bool other = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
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
                else if (WinAnsiEncoding.Instance.GetCode(c) == -1)
                {
                    other = true;
                }
            }
            return ideographs ? 3 : (other ? 1 : 0);
        }
    }
}
