using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents text word.
    /// </summary>
    public class PdfTextWord
    {
        private string text;
        private PdfTextFragmentCollection textFragments;
        private PdfPoint[] wordCorners;

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="text">Word.</param>
        internal PdfTextWord(string text)
        {
            this.text = text;
            this.wordCorners = new PdfPoint[4];
        }

        /// <summary>
        /// Gets text representing the word.
        /// </summary>
        public string Text
        {
            get { return this.text; }
        }

        /// <summary>
        /// Gets collection of text fragments that compose the word.
        /// </summary>
        public PdfTextFragmentCollection TextFragments
        {
            get { return this.textFragments; }
            internal set
            {
                this.textFragments = value;
                this.wordCorners[0] = new PdfPoint(this.textFragments[0].FragmentCorners[0]);
                this.wordCorners[3] = new PdfPoint(this.textFragments[0].FragmentCorners[3]);
                this.wordCorners[1] = new PdfPoint(this.textFragments[this.textFragments.Count - 1].FragmentCorners[1]);
                this.wordCorners[2] = new PdfPoint(this.textFragments[this.textFragments.Count - 1].FragmentCorners[2]);
            }
        }

        /// <summary>
        /// Gets corners of the rotated and translated word bounding rectangle.
        /// </summary>
        public PdfPoint[] WordCorners
        {
            get
            {
                return this.wordCorners;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>String that represents the current object.</returns>
        public override string ToString()
        {
            return this.text;
        }
    }
}
