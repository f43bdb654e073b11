using System;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    /// <summary>
    /// Represents collection of PdfFormattedParagraph objects.
    /// </summary>
    public class PdfFormattedParagraphCollection : Collection<PdfFormattedParagraph>
    {
        /// <summary>
        /// The constructor is internal, so only the library creates these collections.
        /// </summary>
        internal PdfFormattedParagraphCollection()
            : base()
        {
        }

        /// <summary>
        /// Adds new paragraph to collection, which contains only text block with supplied text.
        /// </summary>
        public PdfFormattedParagraph Add(string content)
        {
            // Checked here as well as in the paragraph constructor, so the exception comes from
            // this method with the argument name "content".
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            PdfFormattedParagraph paragraph = new PdfFormattedParagraph(content);
            Add(paragraph);
            return paragraph;
        }

        /// <summary>
        /// Adds new paragraph to collection, which contains only formatted blocks described by specified blocks.
        /// </summary>
        /// <param name="blocks">Blocks which should be added to paragraph.</param>
        public PdfFormattedParagraph Add(params PdfFormattedBlock[] blocks)
        {
            // The single-block paragraph constructor is the one that throws on null; the params
            // constructor would throw as well, but with the name "blocks".
            if (blocks == null)
            {
                throw new ArgumentNullException("blocks");
            }

            PdfFormattedParagraph paragraph = new PdfFormattedParagraph(blocks);
            Add(paragraph);
            return paragraph;
        }
    }
}
