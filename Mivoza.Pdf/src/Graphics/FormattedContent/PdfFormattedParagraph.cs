using System;
using System.Collections.Generic;
using System.Text;

using Mivoza.Pdf.Content;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Formatted paragraph represents paragraph of formatted content.
    /// </summary>
    public class PdfFormattedParagraph
    {
        /// <summary>
        /// Holds the ordered content of the paragraph; it is created in the parameterless
        /// constructor and never replaced, so Blocks never returns null.
        /// </summary>
        private PdfFormattedBlockCollection mBlocks;
        private PdfStringHorizontalAlign mHorizontalAlign;
        private PdfFormattedParagraphLineSpacing mLineSpacingMode;
        private double mLineSpacing;
        private double mSpacingBefore;
        private double mSpacingAfter;
        private double mFirstLineIndent;
        private double mLeftIndentation;
        private double mRightIndentation;
        private PdfFormattedBlock mBullet;
        private PdfBrush mBackgroundColor;
        private double mBackgroundBaselineOffset;

        /// <summary>
        /// Creates new instance of PdfFormattedParagraph.
        /// </summary>
        public PdfFormattedParagraph()
        {
            // Every other constructor chains to this one, so the block collection and the Left and
            // Single defaults exist before any copying or adding happens.
            mBlocks = new PdfFormattedBlockCollection();
            mHorizontalAlign = PdfStringHorizontalAlign.Left;
            mLineSpacingMode = PdfFormattedParagraphLineSpacing.Single;
        }

        /// <summary>
        /// Creates new instance of PdfFormattedParagraph and adds text block using specified text.
        /// </summary>
        /// <param name="text">Text of text block which is simple plain text block.</param>
        public PdfFormattedParagraph(string text)
            : this()
        {
            mBlocks.Add(new PdfFormattedTextBlock(text));
        }

        /// <summary>
        /// Creates new instance of PdfFormattedParagraph and adds specified formatted blocks to collection.
        /// </summary>
        /// <param name="blocks">Blocks that should be added to collection.</param>
        public PdfFormattedParagraph(params PdfFormattedBlock[] blocks)
            : this()
        {
            // A null array is rejected, but null entries inside it are skipped, so a call with no
            // arguments gives an empty paragraph.
            if (blocks == null)
            {
                throw new ArgumentNullException("blocks");
            }

            for (int i = 0; i < blocks.Length; i++)
            {
                if (blocks[i] != null)
                {
                    mBlocks.Add(blocks[i]);
                }
            }
        }

        /// <summary>
        /// Creates new instance of PdfFormattedParagraph by copying properties from other.
        /// </summary>
        public PdfFormattedParagraph(PdfFormattedParagraph source)
            : this()
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Every setting is copied by value; Bullet and BackgroundColor are copied as
            // references, so the new paragraph shares those objects with the source.
            mHorizontalAlign = source.mHorizontalAlign;
            mLineSpacingMode = source.mLineSpacingMode;
            mLineSpacing = source.mLineSpacing;
            mSpacingBefore = source.mSpacingBefore;
            mSpacingAfter = source.mSpacingAfter;
            mFirstLineIndent = source.mFirstLineIndent;
            mLeftIndentation = source.mLeftIndentation;
            mRightIndentation = source.mRightIndentation;
            mBullet = source.mBullet;
            mBackgroundColor = source.mBackgroundColor;
            mBackgroundBaselineOffset = source.mBackgroundBaselineOffset;

            // The blocks themselves are not cloned: both paragraphs hold the same block instances,
            // so changing a block through one paragraph shows in the other.
            for (int i = 0; i < source.Blocks.Count; i++)
            {
                if (source.Blocks[i] != null)
                {
                    mBlocks.Add(source.Blocks[i]);
                }
            }
        }

        /// <summary>
        /// Gets collection of blocks.
        /// </summary>
        public PdfFormattedBlockCollection Blocks
        {
            get { return mBlocks; }
        }

        /// <summary>
        /// Gets or sets horizontal align.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            get { return mHorizontalAlign; }
            set { mHorizontalAlign = value; }
        }

        /// <summary>
        /// Gets or sets line spacing mode.
        /// </summary>
        public PdfFormattedParagraphLineSpacing LineSpacingMode
        {
            get { return mLineSpacingMode; }
            set { mLineSpacingMode = value; }
        }

        /// <summary>
        /// Gets or sets line spacing.
        /// </summary>
        public double LineSpacing
        {
            get { return mLineSpacing; }
            set { mLineSpacing = value; }
        }
        
        /// <summary>
        /// Gets or sets spacing before paragraph in default user space units.
        /// </summary>
        public double SpacingBefore
        {
            get { return mSpacingBefore; }
            set { mSpacingBefore = value; }
        }

        /// <summary>
        /// Gets or sets spacing after paragraph in default user space units.
        /// </summary>
        public double SpacingAfter
        {
            get { return mSpacingAfter; }
            set { mSpacingAfter = value; }
        }

        /// <summary>
        /// Gets or sets first line indentation in default user space units.
        /// </summary>
        public double FirstLineIndent
        {
            get 
            {
                return mFirstLineIndent;
            }
            set 
            { 
                mFirstLineIndent = value; 
            }
        }

        /// <summary>
        /// Gets or sets left indentation in default user space units.
        /// </summary>
        public double LeftIndentation
        {
            get { return mLeftIndentation; }
            set { mLeftIndentation = value; }
        }

        /// <summary>
        /// Gets or sets right indentation in default user space units.
        /// </summary>
        public double RightIndentation
        {
            get { return mRightIndentation; }
            set { mRightIndentation = value; }
        }

        /// <summary>
        /// Gets or sets bullet for paragraph.
        /// </summary>
        public PdfFormattedBlock Bullet
        {
            get { return mBullet; }
            set { mBullet = value; }
        }

        /// <summary>
        /// Gets or sets background color for paragraph.
        /// </summary>
        public PdfBrush BackgroundColor
        {
            get { return mBackgroundColor; }
            set { mBackgroundColor = value; }
        }

        /// <summary>
        /// For formatted content it cannot be guessed what is maximum descent and thus what is maximum background baseline offset.
        /// As result it can seem as back ground color is floating. By setting this property, background height for paragraph can be corrected.
        /// This property is applied to all text blocks that do not specify BackgorundColor, meaning that user can override height of background rectangle for figures.
        /// </summary>
        public double BackgroundBaselineOffset
        {
            get { return mBackgroundBaselineOffset; }
            set { mBackgroundBaselineOffset = value; }
        }

        /// <summary>
        /// Returns string that represents current object.
        /// </summary>
        public override string ToString()
        {
            // The blocks' text is joined with no separator, so a paragraph of "Hello" and "World"
            // blocks gives "HelloWorld".
            StringBuilder value = new StringBuilder();

            for (int i = 0; i < mBlocks.Count; i++)
            {
                value.Append(mBlocks[i].ToString());
            }

            return value.ToString();
        }

        /// <summary>
        /// Splits the paragraph into words for printer output, joining pieces that meet with no
        /// whitespace between them across block boundaries.
        /// </summary>
        internal List<FormattedWord> Words
        {
            get
            {
                List<FormattedWord> words = new List<FormattedWord>();

                if (mBlocks.Count > 0)
                {
                    for (int i = 0; i < mBlocks.Count; i++)
                    {
                        // Only text blocks give words; a block of any other type gives null here
                        // and is skipped.
                        PdfFormattedTextBlock textBlock = mBlocks[i] as PdfFormattedTextBlock;
                        if (textBlock == null)
                        {
                            continue;
                        }
                        List<PdfFormattedTextBlock> parts = textBlock.SplitIntoWords();

                        if (parts.Count > 0)
                        {
                            int index = 0;

                            // Only the first part of a block can continue the previous word,
                            // because the earlier parts of the same block were already split at
                            // whitespace.
                            if (words.Count > 0)
                            {
                                FormattedWord lastWord = words[words.Count - 1];
                                string lastText = lastWord.TextBlocks[lastWord.TextBlocks.Count - 1].Text;
                                // The end of the previous word is tested for space and newline
                                // only, while the start of the next part is also tested for a
                                // carriage return.
                                bool endsWithSpace = lastText.EndsWith(" ") || lastText.EndsWith("\n");
                                string firstText = parts[0].Text;
                                bool startsWithSpace = firstText.StartsWith(" ") || firstText.StartsWith("\n") || firstText.StartsWith("\r");

                                // If neither side has whitespace, the two pieces belong to one
                                // word that changes formatting in the middle. For example, "Hel"
                                // bold followed by "lo" plain becomes one word with two text
                                // blocks.
                                if (!endsWithSpace && !startsWithSpace)
                                {
                                    lastWord.TextBlocks.Add(parts[0]);
                                    index++;
                                }
                            }

                            while (index < parts.Count)
                            {
                                FormattedWord word = new FormattedWord();
                                words.Add(word);
                                word.TextBlocks.Add(parts[index]);
                                index++;
                            }
                        }
                    }
                }

                return words;
            }
        }
    }
}
