/*
 * Measures, wraps and fits text for a given font. Each method first checks its string, font and
 * width, then hands wrapping to StringLayout.WrapLines with a width and a long-word option.
 * WrapString turns each wrapped line into a PdfTextLine sized by the font. GetStringHeight counts
 * the lines WrapString produces, and GetStringInBox keeps only as many wrapped lines as fit the
 * box height. The type keeps no state, and its members can be called in any order.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Text
{
    public class PdfTextEngine
    {
        internal PdfTextEngine()
        {
        }


        /// <summary>
        /// Width comes from font.GetStringWidth, and height is always one font.TextHeight, even if
        /// the string holds line breaks.
        /// </summary>
        public static PdfSize MeasureString(string s, PdfFont font)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }

            PdfSize stringSize = new PdfSize();

            stringSize.Width = font.GetStringWidth(s);
            stringSize.Height = font.TextHeight;

            return stringSize;
        }


        /// <summary>
        /// Same as the four-argument overload, but long words are not force-wrapped.
        /// </summary>
        public static PdfTextLineCollection WrapString(string s, PdfFont font, double width)
        {
            return WrapString(s, font, width, false);
        }


        public static PdfTextLineCollection WrapString(string s, PdfFont font, double width, bool forceLongWordsWrap)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }

            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");
            }

            List<PdfTextLine> stringLines = new List<PdfTextLine>();
            PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();

            layoutOptions.Width = width;
            layoutOptions.ForceLongWordsWrap = forceLongWordsWrap;

            // Each returned string is one wrapped line, still carrying whatever trailing spaces or
            // line breaks WrapLines left on it.
            List<string> lines = StringLayout.WrapLines(s, font, layoutOptions);

            for (int i = 0; i < lines.Count; i++)
            {
                string lineText = lines[i];
                // Trailing spaces, tabs and line breaks are trimmed before measuring, so the
                // rectangle width covers only visible text; each rectangle sits at 0,0 and is one
                // TextHeight tall.
                string text = lineText.TrimEnd(new[] { ' ', '\r', '\n', '\t' });
                PdfTextLine line = new PdfTextLine(text, new PdfVisualRectangle(0, 0, font.GetStringWidth(text), font.TextHeight));
                stringLines.Add(line);
            }

            return new PdfTextLineCollection(stringLines);
        }


        public static double GetStringHeight(string s, PdfFont font, double width)
        {
            return GetStringHeight(s, font, width, false);
        }

        /// <summary>
        /// Height is the line count times TextHeight; for example, 3 wrapped lines at a TextHeight
        /// of 12 give 36.
        /// </summary>
        public static double GetStringHeight(string s, PdfFont font, double width, bool forceLongWordsWrap)
        {
            PdfTextLineCollection lines = WrapString(s, font, width, forceLongWordsWrap);

            return lines.Count * font.TextHeight;
        }


        public static string GetStringInBox(string s, PdfFont font, double width, double height)
        {
            return GetStringInBox(s, font, width, height, false);
        }


        public static string GetStringInBox(string s, PdfFont font, double width, double height, bool forceLongWordsWrap)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }

            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");
            }

            PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();

            layoutOptions.Width = width;
            layoutOptions.ForceLongWordsWrap = forceLongWordsWrap;

            List<string> lines = StringLayout.WrapLines(s, font, layoutOptions);
            // The number of whole lines that fit is height divided by TextHeight, rounded down and
            // capped by the number of lines; for example, a height of 30 with a TextHeight of 12
            // keeps 2 lines, and a height smaller than one line keeps none and returns an empty
            // string.
            int fitLineCount = Math.Min((int)(height / font.TextHeight), lines.Count);

            System.Text.StringBuilder resultText = new System.Text.StringBuilder();

            for (int i = 0; i < fitLineCount; i++)
            {
                // Lines are appended untrimmed, unlike in WrapString, so any separators WrapLines
                // kept stay in the result.
                resultText.Append(lines[i]);
            }

            return resultText.ToString();
        }
    }
}
