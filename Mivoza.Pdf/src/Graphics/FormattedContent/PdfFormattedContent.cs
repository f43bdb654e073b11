using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Rich text made of paragraphs. The content is laid out for a width (word wrap, indents,
    /// alignment, line spacing) before it is drawn, measured or split over several boxes.
    /// </summary>
    public class PdfFormattedContent
    {
        private PdfFormattedParagraphCollection paragraphs = new PdfFormattedParagraphCollection();

        public PdfFormattedContent()
        {
        }

        /// <summary>
        /// Copies the paragraphs (their blocks are shared with the source) and the split state.
        /// </summary>
        public PdfFormattedContent(PdfFormattedContent source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            for (int i = 0; i < source.paragraphs.Count; i++)
            {
                this.paragraphs.Add(new PdfFormattedParagraph(source.paragraphs[i]));
            }
            this.IsSplitPart = source.IsSplitPart;
            this.WrapWidth = source.WrapWidth;
            this.Height = source.Height;
        }

        public PdfFormattedParagraphCollection Paragraphs
        {
            get { return this.paragraphs; }
        }

        /// <summary>
        /// Height of the content after the last Wrap.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// True for a part made by SplitByBox; such a part keeps its wrap state.
        /// </summary>
        internal bool IsSplitPart { get; set; }

        /// <summary>
        /// The width of the last layout.
        /// </summary>
        internal double WrapWidth { get; set; }

        /// <summary>
        /// The last layout.
        /// </summary>
        internal FormattedContentLayout LastLayout { get; set; }

        /// <summary>
        /// Lays the content out for the width and sets Height.
        /// </summary>
        public void Wrap(double width)
        {
            this.BuildLayout(width);
        }

        /// <summary>
        /// Takes from this content the lines that fit in the box and returns them as new content;
        /// this content keeps the rest. Returns null when not even one line fits. A paragraph cut
        /// in two continues without its spacing before and its first line indent.
        /// </summary>
        public PdfFormattedContent SplitByBox(double width, double height, bool splitWords)
        {
            FormattedContentLayout layout = this.BuildLayout(width);
            double usedHeight;
            int count = this.CountFittingLines(height, out usedHeight);
            if (count == 0)
            {
                return null;
            }

            PdfFormattedContent first = new PdfFormattedContent();
            first.IsSplitPart = true;
            this.AddLines(layout, 0, count, first.paragraphs);

            PdfFormattedParagraphCollection rest = new PdfFormattedParagraphCollection();
            this.AddLines(layout, count, layout.Count, rest);
            this.paragraphs = rest;
            this.IsSplitPart = true;
            this.LastLayout = null;

            width = this.WrapWidth;
            first.Wrap(width);
            if (this.paragraphs.Count > 0)
            {
                this.Wrap(width);
            }
            else
            {
                this.Height = 0;
            }
            return first;
        }

        /// <summary>
        /// Rebuilds paragraphs from the laid-out lines [start, end).
        /// </summary>
        private void AddLines(FormattedContentLayout layout, int start, int end, PdfFormattedParagraphCollection target)
        {
            int i = start;
            while (i < end)
            {
                PdfFormattedParagraph source = layout[i].Paragraph;
                PdfFormattedParagraph paragraph = new PdfFormattedParagraph(source);
                paragraph.Blocks.Clear();
                if (!layout[i].IsFirstLine)
                {
                    paragraph.SpacingBefore = 0;
                    paragraph.FirstLineIndent = 0;
                    paragraph.Bullet = null;
                }

                while (i < end && layout[i].Paragraph == source)
                {
                    for (int j = 0; j < layout[i].Blocks.Count; j++)
                    {
                        PdfFormattedTextBlock block = layout[i].Blocks[j] as PdfFormattedTextBlock;
                        if (block != null && !(block is BulletBlock))
                        {
                            paragraph.Blocks.Add(block);
                        }
                    }
                    bool last = layout[i].IsLastLine;
                    if (layout[i].EndsWithLineBreak && !last)
                    {
                        PdfFont font = layout[i].Blocks.Count > 0 ? ((PdfFormattedTextBlock)layout[i].Blocks[layout[i].Blocks.Count - 1]).Font : null;
                        paragraph.Blocks.Add(new PdfFormattedTextBlock("\n", font ?? new PdfStandardFont(PdfStandardFontFace.Helvetica, 12)));
                    }
                    i++;
                    if (last)
                    {
                        break;
                    }
                    if (i == end)
                    {
                        paragraph.SpacingAfter = 0;
                    }
                }
                target.Add(paragraph);
            }
        }

        /// <summary>
        /// Forgets the last layout.
        /// </summary>
        internal void ClearWordWrapState()
        {
            this.LastLayout = null;
        }

        /// <summary>
        /// Number of laid-out lines that fit in the height.
        /// </summary>
        internal int CountFittingLines(double height)
        {
            double usedHeight;
            return this.CountFittingLines(height, out usedHeight);
        }

        /// <summary>
        /// Number of laid-out lines that fit in the height, and the height they take.
        /// </summary>
        internal int CountFittingLines(double height, out double usedHeight)
        {
            usedHeight = 0;
            FormattedContentLayout layout = this.LastLayout ?? this.BuildLayout(this.WrapWidth);
            double total = 0;
            for (int i = 0; i < layout.Count; i++)
            {
                double bottom = total + LineStep(layout[i], true);
                if (bottom > height + 0.001)
                {
                    return i;
                }
                total = bottom;
                usedHeight = total;
            }
            return layout.Count;
        }

        /// <summary>
        /// Vertical room the line takes: spacing before a paragraph's first line, the line
        /// advance for its spacing mode (a last line advances by its own height), and spacing
        /// after a paragraph's last line.
        /// </summary>
        private static double LineStep(FormattedContentLayout.LayoutLine line, bool withSpacingAfter)
        {
            double step = line.IsFirstLine ? line.Paragraph.SpacingBefore : 0;
            if (line.IsLastLine)
            {
                step += line.LineHeight;
                if (withSpacingAfter)
                {
                    step += line.Paragraph.SpacingAfter;
                }
            }
            else
            {
                switch (line.Paragraph.LineSpacingMode)
                {
                    case PdfFormattedParagraphLineSpacing.Exact:
                        step += line.Paragraph.LineSpacing;
                        break;
                    case PdfFormattedParagraphLineSpacing.Multiple:
                        step += line.LineHeight * line.Paragraph.LineSpacing;
                        break;
                    default:
                        step += line.LineHeight;
                        break;
                }
            }
            return step;
        }

        /// <summary>
        /// Lays the content out for the width. A width of 0 reuses the width of the last layout,
        /// or, with none, breaks lines only at line breaks.
        /// </summary>
        internal FormattedContentLayout BuildLayout(double width)
        {
            if (width <= 0)
            {
                width = this.WrapWidth;
            }
            bool noWrap = width <= 0;

            FormattedContentLayout layout = new FormattedContentLayout();
            double widest = 0;
            for (int p = 0; p < this.paragraphs.Count; p++)
            {
                widest = Math.Max(widest, this.LayoutParagraph(this.paragraphs[p], noWrap ? double.MaxValue : width, layout));
            }

            if (noWrap)
            {
                width = widest;
                for (int i = 0; i < layout.Count; i++)
                {
                    Align(layout[i], width - layout[i].Paragraph.RightIndentation, LineWidth(layout[i].Blocks));
                }
            }

            double height = 0;
            for (int i = 0; i < layout.Count; i++)
            {
                height += LineStep(layout[i], true);
            }
            layout.TotalHeight = height;

            this.WrapWidth = width;
            this.Height = height;
            this.LastLayout = layout;
            return layout;
        }

        /// <summary>
        /// Marks a paragraph's bullet, which belongs to the first line only.
        /// </summary>
        private class BulletBlock : PdfFormattedTextBlock
        {
            internal BulletBlock(PdfFormattedTextBlock source) : base(source)
            {
            }
        }

        /// <summary>
        /// Breaks the paragraph into lines and adds them; returns the widest line's right edge.
        /// </summary>
        private double LayoutParagraph(PdfFormattedParagraph paragraph, double width, FormattedContentLayout layout)
        {
            List<FormattedWord> words = paragraph.Words;
            double widest = 0;
            int firstLine = layout.Count;
            int w = 0;
            bool first = true;
            while (w < words.Count || first)
            {
                double indent = paragraph.LeftIndentation + (first ? paragraph.FirstLineIndent : 0);
                double available = width - indent - paragraph.RightIndentation;

                FormattedContentLayout.LayoutLine line = new FormattedContentLayout.LayoutLine();
                line.Blocks = new PdfFormattedBlockCollection();
                line.Paragraph = paragraph;
                line.IsFirstLine = first;

                PdfFormattedTextBlock bullet = paragraph.Bullet as PdfFormattedTextBlock;
                if (first && bullet != null)
                {
                    BulletBlock mark = new BulletBlock(bullet);
                    mark.Measure();
                    line.Blocks.Add(mark);
                }

                List<int> wordEnds = new List<int>();
                double used = first && bullet != null ? ((PdfFormattedTextBlock)line.Blocks[0]).LayoutWidth : 0;
                while (w < words.Count)
                {
                    FormattedWord word = words[w];
                    if (word.Text == "\n")
                    {
                        line.EndsWithLineBreak = true;
                        w++;
                        break;
                    }

                    double wordWidth = 0;
                    double wordTrailing = 0;
                    for (int b = 0; b < word.TextBlocks.Count; b++)
                    {
                        word.TextBlocks[b].Measure();
                        wordWidth += word.TextBlocks[b].LayoutWidth;
                    }
                    PdfFormattedTextBlock lastBlock = word.TextBlocks[word.TextBlocks.Count - 1];
                    if (lastBlock.TrailingSpaceWidth > lastBlock.ScriptWidth)
                    {
                        wordTrailing = lastBlock.TrailingSpaceWidth - lastBlock.ScriptWidth;
                    }

                    // A word that does not fit goes to the next line, unless the line is empty.
                    if (wordEnds.Count > 0 && used + wordWidth - wordTrailing > available + 0.001)
                    {
                        break;
                    }

                    for (int b = 0; b < word.TextBlocks.Count; b++)
                    {
                        line.Blocks.Add(word.TextBlocks[b]);
                    }
                    used += wordWidth;
                    wordEnds.Add(line.Blocks.Count - 1);
                    w++;
                }
                first = false;

                double lineHeight = 0;
                for (int b = 0; b < line.Blocks.Count; b++)
                {
                    lineHeight = Math.Max(lineHeight, ((PdfFormattedTextBlock)line.Blocks[b]).LineHeight);
                }
                if (line.Blocks.Count == 0 && words.Count > 0)
                {
                    // An empty line (two line breaks in a row) takes the height of the word
                    // before it.
                    FormattedWord previous = words[Math.Max(0, w - 1)];
                    lineHeight = previous.TextBlocks[0].LineHeight;
                }
                line.LineHeight = lineHeight;
                line.BaselineOffset = lineHeight;

                double contentWidth = LineWidth(line.Blocks);
                line.StartX = indent;
                line.IsLastLine = w >= words.Count;

                if (paragraph.HorizontalAlign == PdfStringHorizontalAlign.Justified && !line.IsLastLine && !line.EndsWithLineBreak && wordEnds.Count > 1 && width != double.MaxValue)
                {
                    double extra = (available - contentWidth) / (wordEnds.Count - 1);
                    for (int e = 0; e < wordEnds.Count - 1; e++)
                    {
                        PdfFormattedTextBlock block = (PdfFormattedTextBlock)line.Blocks[wordEnds[e]];
                        block.JustifiedWidth = block.LayoutWidth + extra;
                    }
                }
                else if (width != double.MaxValue)
                {
                    Align(line, indent + available, contentWidth);
                }

                widest = Math.Max(widest, indent + contentWidth + paragraph.RightIndentation);
                layout.Add(line);
            }

            if (layout.Count > firstLine)
            {
                layout[layout.Count - 1].IsLastLine = true;
            }
            return widest;
        }

        /// <summary>
        /// Width of a line's blocks, without the trailing spaces of the last one.
        /// </summary>
        private static double LineWidth(PdfFormattedBlockCollection blocks)
        {
            double width = 0;
            for (int b = 0; b < blocks.Count; b++)
            {
                PdfFormattedTextBlock block = (PdfFormattedTextBlock)blocks[b];
                width += block.LayoutWidth;
                if (b == blocks.Count - 1 && block.TrailingSpaceWidth > block.ScriptWidth)
                {
                    width -= block.TrailingSpaceWidth - block.ScriptWidth;
                }
            }
            return width;
        }

        /// <summary>
        /// Moves a centred or right-aligned line within [its indent, right edge].
        /// </summary>
        private static void Align(FormattedContentLayout.LayoutLine line, double right, double contentWidth)
        {
            PdfFormattedParagraph paragraph = line.Paragraph;
            double left = paragraph.LeftIndentation + (line.IsFirstLine ? paragraph.FirstLineIndent : 0);
            double room = right - left - contentWidth;
            switch (paragraph.HorizontalAlign)
            {
                case PdfStringHorizontalAlign.Center:
                    line.StartX = left + room / 2;
                    break;
                case PdfStringHorizontalAlign.Right:
                    line.StartX = left + room;
                    break;
                default:
                    line.StartX = left;
                    break;
            }
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < this.paragraphs.Count; i++)
            {
                if (i > 0)
                {
                    text.Append('\n');
                }
                text.Append(this.paragraphs[i].ToString());
            }
            return text.ToString();
        }
    }
}
