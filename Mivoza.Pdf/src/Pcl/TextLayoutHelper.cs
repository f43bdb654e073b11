/*
 * Prepares text for drawing. It classifies a string's script, picks a text rendering mode from pen
 * and brush, and shifts an anchor point for alignment and rotation. It also breaks text into lines
 * that fit a width and keeps the lines that fit a box height, while working out where the first
 * baseline falls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class TextLayoutHelper
    {
        /// <summary>
        /// Returns 0 when every char is at most 255 and 1 once any char is above 255. It returns 3
        /// for CJK ideographs U+3400–U+9FFF. It stops at once with 2 for Hangul (U+1100–U+11FF,
        /// U+3130–U+318F, U+AC00–U+D7A3) or 4 for kana (U+3040–U+30FF). A later 2 or 4 can replace
        /// a 3, so 漢か gives 4.
        /// </summary>
        internal static int DetectScript(string text)
        {
            int script = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] > 255 && script == 0)
                {
                    script = 1;
                }
                if ((text[i] >= 4352 && text[i] <= 4607) || ((text[i] >= 12592 && text[i] <= 12687) || (text[i] >= 44032 && text[i] <= 55203)))
                {
                    script = 2;
                    break;
                }
                if (text[i] >= 13312 && text[i] <= 40959)
                {
                    script = 3;
                }
                if (text[i] >= 12352 && text[i] <= 12543)
                {
                    script = 4;
                    break;
                }
            }
            return script;
        }

        /// <summary>
        /// The values follow the PDF text rendering modes: 0 fill only, 1 stroke only, 2 fill and
        /// stroke, 3 invisible. A pen or brush whose Color is null counts as absent.
        /// </summary>
        internal static int GetRenderingMode(PdfPen pen, PdfBrush brush)
        {
            int result = 3;
            if (pen != null && pen.Color != null && brush != null && brush.Color != null)
            {
                result = 2;
            }
            else if (pen != null && pen.Color != null)
            {
                result = 1;
            }
            else if (brush != null && brush.Color != null)
            {
                result = 0;
            }
            return result;
        }

        internal static void AlignPoint(string text, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double angle)
        {
            double textWidth = font.GetStringWidth(text);
            AlignPoint(textWidth, font, horizontalAlign, verticalAlign, ref x, ref y, angle);
        }

        /// <summary>
        /// Top adds the font's line height to y and Middle adds half of it. Center and Right
        /// subtract half or all of textWidth from x, so with Center and textWidth 100, x = 50
        /// shifts to 0 before rotation. Any other alignment value leaves that offset at zero.
        /// </summary>
        internal static void AlignPoint(double textWidth, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double angle)
        {
            double offsetX = 0.0;
            double offsetY = 0.0;
            if (verticalAlign == PdfStringVerticalAlign.Top)
            {
                offsetY = font.LineHeight;
            }
            if (verticalAlign == PdfStringVerticalAlign.Middle)
            {
                offsetY = font.LineHeight / 2.0;
            }
            if (verticalAlign == PdfStringVerticalAlign.Bottom)
            {
                offsetY = 0.0;
            }
            if (horizontalAlign == PdfStringHorizontalAlign.Left)
            {
                offsetX = 0.0;
            }
            if (horizontalAlign == PdfStringHorizontalAlign.Center)
            {
                offsetX = textWidth / 2.0;
            }
            if (horizontalAlign == PdfStringHorizontalAlign.Right)
            {
                offsetX = textWidth;
            }
            OffsetPoint(ref x, ref y, offsetX, offsetY, angle);
        }

        /// <summary>
        /// The original anchor and the shifted point are both passed to
        /// ContentStreamWriter.RotatePoint along with angle, and its result overwrites x and y.
        /// </summary>
        internal static void OffsetPoint(ref double x, ref double y, double offsetX, double offsetY, double angle)
        {
            double shiftedX = x - offsetX;
            double shiftedY = y + offsetY;
            ContentStreamWriter.RotatePoint(x, y, shiftedX, shiftedY, angle, out x, out y);
        }

        internal static List<string> SplitIntoLines(string text, PdfFont font, PdfStringLayoutOptions layoutOptions)
        {
            List<string> lines = new List<string>();
            int fittedLength = 0;
            double width = layoutOptions.Width;
            StringBuilder stringBuilder = new StringBuilder(text);
            stringBuilder.Replace("\t", "    ");
            string remainingText = stringBuilder.ToString();
            while (true)
            {
                width = layoutOptions.Width;
                // The allowed width is widened by about 0.01 before measuring.
                fittedLength = font.GetFittedTextLength(remainingText, width + 0.0099999997764825821, layoutOptions);
                // A result of 0 ends the loop and drops any text not yet taken. A negative result
                // is used as its absolute value.
                if (fittedLength == 0)
                {
                    break;
                }
                if (fittedLength < 0)
                {
                    fittedLength = -fittedLength;
                }
                string line = remainingText.Substring(0, fittedLength);
                lines.Add(line);
                if (fittedLength == remainingText.Length)
                {
                    break;
                }
                remainingText = remainingText.Substring(fittedLength);
            }
            return lines;
        }

        /// <summary>
        /// firstBaseline stays NaN when no line is placed, for example with an empty list under
        /// Middle or Bottom. It also stays NaN for an alignment other than the three handled, which
        /// returns an empty list. A Height of zero or less keeps every line.
        /// </summary>
        internal static List<string> FitLinesVertically(List<string> lines, PdfStringAppearanceOptions appearanceOptions, PdfStringLayoutOptions layoutOptions, out double firstBaseline)
        {
            firstBaseline = double.NaN;
            double lineHeight = appearanceOptions.Font.TextHeight;
            bool unlimitedHeight = layoutOptions.Height <= 0.0;
            List<string> list = new List<string>();
            if (layoutOptions.VerticalAlign == PdfStringVerticalAlign.Top)
            {
                firstBaseline = appearanceOptions.Font.LineHeight;
                double usedHeight = 0.0;
                for (int i = 0; i < lines.Count; i++)
                {
                    if (unlimitedHeight)
                    {
                        list.Add(lines[i]);
                        continue;
                    }
                    // Lines are added while the used height stays within Height plus 0.001. The
                    // first two checks use TextHeight alone, and LineSpacingAdjustment is included
                    // from the third. With TextHeight 10, Height 25 and no adjustment, two lines
                    // fit at 20 and a third would need 30, so i is set past the end.
                    if (usedHeight + lineHeight - layoutOptions.Height > 0.001)
                    {
                        i = lines.Count;
                        continue;
                    }
                    list.Add(lines[i]);
                    usedHeight += lineHeight;
                    if (i > 0)
                    {
                        lineHeight = appearanceOptions.Font.TextHeight + layoutOptions.LineSpacingAdjustment;
                    }
                }
            }
            if (layoutOptions.VerticalAlign == PdfStringVerticalAlign.Middle)
            {
                // Centres the block, which is one LineHeight plus TextHeight and adjustment for
                // each further line. With LineHeight 12, TextHeight 10, no adjustment, three lines
                // and Height 50, the block is 32 high and y starts at 9. That gives firstBaseline
                // 21, and all three lines fit.
                double textHeight = appearanceOptions.Font.LineHeight + (lines.Count - 1) * (lineHeight + layoutOptions.LineSpacingAdjustment);
                double y = (layoutOptions.Height - textHeight) / 2.0;
                double step = lineHeight;
                for (int j = 0; j < lines.Count; j++)
                {
                    step = ((j == 0) ? appearanceOptions.Font.LineHeight : lineHeight);
                    if (unlimitedHeight)
                    {
                        if (double.IsNaN(firstBaseline))
                        {
                            firstBaseline = y + appearanceOptions.Font.LineHeight;
                        }
                        list.Add(lines[j]);
                        continue;
                    }
                    // A line whose y + lineHeight does not pass LineHeight lies above the box and
                    // is skipped. A line whose step would pass Height ends the loop.
                    if (y + lineHeight > appearanceOptions.Font.LineHeight)
                    {
                        if (double.IsNaN(firstBaseline))
                        {
                            firstBaseline = y + appearanceOptions.Font.LineHeight;
                        }
                        if (y + step > layoutOptions.Height)
                        {
                            j = lines.Count;
                            continue;
                        }
                        list.Add(lines[j]);
                    }
                    y += step;
                    if (j > 0)
                    {
                        lineHeight = appearanceOptions.Font.TextHeight + layoutOptions.LineSpacingAdjustment;
                    }
                }
            }
            if (layoutOptions.VerticalAlign == PdfStringVerticalAlign.Bottom)
            {
                // Works upward from Height, inserting each kept line at the front so the original
                // order is preserved. It stops once no more than one LineHeight of space is left
                // above, and firstBaseline is then taken from bottomY plus the current line
                // height.
                double bottomY = layoutOptions.Height;
                for (int k = lines.Count - 1; k >= 0; k--)
                {
                    if (unlimitedHeight)
                    {
                        if (k == 0)
                        {
                            firstBaseline = bottomY;
                        }
                        list.Insert(0, lines[k]);
                        bottomY -= lineHeight;
                        continue;
                    }
                    if (bottomY - appearanceOptions.Font.LineHeight > 0.0)
                    {
                        list.Insert(0, lines[k]);
                        bottomY -= lineHeight;
                        if (k == 0)
                        {
                            firstBaseline = bottomY + lineHeight;
                        }
                    }
                    else
                    {
                        firstBaseline = bottomY + lineHeight;
                        k = -1;
                    }
                    if (k > 0)
                    {
                        lineHeight = appearanceOptions.Font.TextHeight + layoutOptions.LineSpacingAdjustment;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Null text counts as zero occurrences.
        /// </summary>
        internal static int CountChar(string text, char value)
        {
            int count = 0;
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == value)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
