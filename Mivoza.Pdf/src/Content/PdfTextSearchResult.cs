using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents matched text fragments from search that consist sequence of the source text.
    /// </summary>
    public class PdfTextSearchResult
    {
        private string text;
        private PdfTextFragmentCollection textFragments;

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="text">Search pattern.</param>
        internal PdfTextSearchResult(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Gets text search pattern.
        /// </summary>
        public string Text
        {
            get { return this.text; }
        }

        /// <summary>
        /// Gets collection of matched text fragments.
        /// </summary>
        public PdfTextFragmentCollection TextFragments
        {
            get { return this.textFragments; }
            internal set { this.textFragments = value; }
        }

        /// <summary>
        /// Gets current visual bounds of the matched text fragments from search result.
        /// </summary>
        public PdfVisualRectangle VisualBounds
        {
            get
            {
                PdfPoint upperLeft = this.textFragments[0].FragmentCorners[0];
                PdfPoint bottomLeft = this.textFragments[0].FragmentCorners[3];
                PdfPoint bottomRight = this.textFragments[this.textFragments.Count - 1].FragmentCorners[1];
                PdfPoint upperRight = this.textFragments[this.textFragments.Count - 1].FragmentCorners[2];

                double left = Math.Min(Math.Min(upperLeft.X, bottomRight.X), Math.Min(upperRight.X, bottomLeft.X));
                double top = Math.Min(Math.Min(upperLeft.Y, bottomRight.Y), Math.Min(upperRight.Y, bottomLeft.Y));
                double right = Math.Max(Math.Max(upperLeft.X, bottomRight.X), Math.Max(upperRight.X, bottomLeft.X));
                double bottom = Math.Max(Math.Max(upperLeft.Y, bottomRight.Y), Math.Max(upperRight.Y, bottomLeft.Y));

                return new PdfVisualRectangle(left, top, right - left, bottom - top);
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
