using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Defines text extraction and search options.
    /// </summary>
    public class PdfTextExtractionOptions
    {
        private PdfVisualRectangle visualExtractionBounds;
        private PdfStandardRectangle standardExtractionBounds;
        private bool includePartialMatches;

        /// <summary>
        /// Creates instance of this class.
        /// </summary>
        public PdfTextExtractionOptions()
        {
            this.includePartialMatches = true;
        }

        /// <summary>
        /// Creates instance of this class with specified visual rectangle.
        /// </summary>
        /// <param name="visualExtractionBounds">Visual rectangle to limit extraction bounds.</param>
        public PdfTextExtractionOptions(PdfVisualRectangle visualExtractionBounds)
            : this()
        {
            this.visualExtractionBounds = visualExtractionBounds;
        }

        /// <summary>
        /// Gets or sets visual rectangle to limit text extraction bounds.
        /// </summary>
        public PdfVisualRectangle VisualExtractionBounds
        {
            get { return visualExtractionBounds; }
            set { this.visualExtractionBounds = value; }
        }

        /// <summary>
        /// Gets or sets standard rectangle to limit text extraction bounds.
        /// </summary>
        internal PdfStandardRectangle StandardExtractionBounds
        {
            get { return this.standardExtractionBounds; }
            set { this.standardExtractionBounds = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether search algorithm must include partial matches.
        /// </summary>
        public bool IncludePartialMatches
        {
            get { return this.includePartialMatches; }
            set { this.includePartialMatches = value; }
        }
    }
}
