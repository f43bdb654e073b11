using System.Collections.Generic;
using Mivoza.Pdf.Actions;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// A run of text in one font and colour, with optional superscript and subscript runs after
    /// it. The layout splits blocks into words and measures each word's piece.
    /// </summary>
    public class PdfFormattedTextBlock : PdfFormattedBlock
    {
        private double measuredWidth;
        private double justifiedWidth = -1;

        public PdfFormattedTextBlock()
        {
            this.Text = string.Empty;
            this.Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 12);
            this.TextColor = new PdfBrush();
            this.Subscript = new List<PdfFormattedTextBlock>();
            this.Superscript = new List<PdfFormattedTextBlock>();
        }

        public PdfFormattedTextBlock(string text) : this()
        {
            this.Text = text;
        }

        public PdfFormattedTextBlock(string text, PdfFont font) : this()
        {
            this.Text = text;
            this.Font = font;
        }

        /// <summary>
        /// Copies the text and formatting; the font, brushes, action and script lists' blocks are
        /// shared with the source.
        /// </summary>
        public PdfFormattedTextBlock(PdfFormattedTextBlock source) : this()
        {
            this.Text = source.Text;
            this.Font = source.Font;
            this.TextColor = source.TextColor;
            this.BackgroundColor = source.BackgroundColor;
            this.BackgroundBaselineOffset = source.BackgroundBaselineOffset;
            this.Action = source.Action;
            this.Subscript = new List<PdfFormattedTextBlock>(source.Subscript);
            this.Superscript = new List<PdfFormattedTextBlock>(source.Superscript);
        }

        public string Text { get; set; }

        public PdfFont Font { get; set; }

        public PdfBrush TextColor { get; set; }

        public PdfBrush BackgroundColor { get; set; }

        public double BackgroundBaselineOffset { get; set; }

        public PdfAction Action { get; set; }

        public List<PdfFormattedTextBlock> Subscript { get; set; }

        public List<PdfFormattedTextBlock> Superscript { get; set; }

        /// <summary>
        /// Width of the trailing spaces (set by the layout).
        /// </summary>
        internal double TrailingSpaceWidth { get; set; }

        /// <summary>
        /// Width of the longer of the superscript and subscript runs (set by the layout).
        /// </summary>
        internal double ScriptWidth { get; set; }

        /// <summary>
        /// Baseline shift of the superscript run, upwards (set by the layout).
        /// </summary>
        internal double SuperscriptOffset { get; set; }

        /// <summary>
        /// Baseline shift of the subscript run, upwards, so it is negative (set by the layout).
        /// </summary>
        internal double SubscriptOffset { get; set; }

        /// <summary>
        /// Line height of the block's font.
        /// </summary>
        internal override double LineHeight
        {
            get { return this.Font == null ? 0 : this.Font.TextHeight; }
        }

        /// <summary>
        /// Laid-out width: the text without its trailing spaces, then the larger of the trailing
        /// spaces and the scripts.
        /// </summary>
        internal override double LayoutWidth
        {
            get { return this.measuredWidth; }
        }

        /// <summary>
        /// Width on a justified line; the laid-out width unless the layout stretched the block.
        /// </summary>
        internal override double JustifiedWidth
        {
            get { return this.justifiedWidth < 0 ? this.measuredWidth : this.justifiedWidth; }
            set { this.justifiedWidth = value; }
        }

        internal override double MeasuredWidth
        {
            get { return this.Font == null || this.Text == null ? 0 : this.Font.GetStringWidth(this.Text); }
        }

        /// <summary>
        /// Measures the block for the layout: text width, trailing spaces, script widths and
        /// script baselines.
        /// </summary>
        internal void Measure()
        {
            string text = this.Text ?? string.Empty;
            string visible = text.TrimEnd(' ');
            double visibleWidth = this.Font.GetStringWidth(visible);
            this.TrailingSpaceWidth = text.Length > visible.Length ? this.Font.GetStringWidth(text.Substring(visible.Length)) : 0;

            double superscript = 0;
            for (int i = 0; i < this.Superscript.Count; i++)
            {
                this.Superscript[i].Measure();
                superscript += this.Superscript[i].LayoutWidth;
            }
            double subscript = 0;
            for (int i = 0; i < this.Subscript.Count; i++)
            {
                this.Subscript[i].Measure();
                subscript += this.Subscript[i].LayoutWidth;
            }
            this.ScriptWidth = System.Math.Max(superscript, subscript);
            this.SuperscriptOffset = this.Font.Size / 3;
            this.SubscriptOffset = -this.Font.Size / 5;

            this.measuredWidth = visibleWidth + System.Math.Max(this.TrailingSpaceWidth, this.ScriptWidth);
            this.justifiedWidth = -1;
        }

        /// <summary>
        /// Splits the text into words: each piece is a run of non-space characters with the
        /// spaces after it, and every line break is a piece of its own. The scripts go with the
        /// last piece. Empty text gives one empty piece.
        /// </summary>
        internal virtual List<PdfFormattedTextBlock> SplitIntoWords()
        {
            List<PdfFormattedTextBlock> words = new List<PdfFormattedTextBlock>();
            string text = (this.Text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
            int start = 0;
            while (start < text.Length)
            {
                int end = start;
                if (text[end] == '\n')
                {
                    end++;
                }
                else
                {
                    while (end < text.Length && text[end] == ' ')
                    {
                        end++;
                    }
                    while (end < text.Length && text[end] != ' ' && text[end] != '\n')
                    {
                        end++;
                    }
                    while (end < text.Length && text[end] == ' ')
                    {
                        end++;
                    }
                }
                words.Add(this.Piece(text.Substring(start, end - start)));
                start = end;
            }
            if (words.Count == 0)
            {
                words.Add(this.Piece(string.Empty));
            }
            for (int i = 0; i < words.Count - 1; i++)
            {
                words[i].Subscript = new List<PdfFormattedTextBlock>();
                words[i].Superscript = new List<PdfFormattedTextBlock>();
            }
            return words;
        }

        private PdfFormattedTextBlock Piece(string text)
        {
            PdfFormattedTextBlock piece = new PdfFormattedTextBlock(this);
            piece.Text = text;
            return piece;
        }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
