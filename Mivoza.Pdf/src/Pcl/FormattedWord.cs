/*
 * Groups the text blocks that make up one word, so a word split across differently formatted
 * blocks is read and measured as a whole. The paragraph's word splitting appends a block to the
 * last word when no whitespace lies at the join; Text joins the blocks' text and MeasuredWidth
 * sums their widths.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Pcl
{
    internal class FormattedWord : PdfFormattedBlock
    {
        private List<PdfFormattedTextBlock> mTextBlocks;

        internal FormattedWord() { mTextBlocks = new List<PdfFormattedTextBlock>(); }


        internal List<PdfFormattedTextBlock> TextBlocks { get { return mTextBlocks; } }


        internal string Text
        {
            get
            {
                string value = "";
                // One block returns its text as is, and no blocks give an empty string.
                if (mTextBlocks.Count == 1)
                {
                    value = mTextBlocks[0].Text;
                }
                else
                {
                    for (int i = 0; i < mTextBlocks.Count; i++)
                    {
                        value += mTextBlocks[i].Text;
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Zero when the word holds no blocks.
        /// </summary>
        internal override double MeasuredWidth
        {
            get
            {
                double value = 0;

                for (int i = 0; i < mTextBlocks.Count; i++)
                {
                    value += mTextBlocks[i].MeasuredWidth;
                }

                return value;
            }
        }

        public virtual string GetText()
        {
            return Text;
        }
    }
}
