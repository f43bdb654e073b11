using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Allows the configuration of parameters relevant to the page content extraction process. 
    /// </summary>
    public class PdfContentExtractionContext
    {
        private TextParserContext textContext;                         
        private VisualObjectParserContext visualObjectContext;             

        /// <summary>
        /// Initializes a new instance of PdfContentExtractionContext class.
        /// </summary>
        public PdfContentExtractionContext()
        {
            // Both members are created at construction, so the properties below never return null.
            textContext = new TextParserContext(null);
            visualObjectContext = new VisualObjectParserContext(null);
        }

        internal TextParserContext TextContext
        {
            get { return textContext; }
        }

        /// <summary>
        /// Gets or set the configuration that is used by the extraction process when the content is converted to text format.
        /// </summary>
        public PdfTextExtractionOptions TextExtractionOptions
        {
            get
            {
                // Text options live on the shared list object, so setting them here changes what
                // the extraction process reads through it.
                return textContext.ExtractionOptions;
            }
            set
            {
                textContext.ExtractionOptions = value;
            }
        }

        internal VisualObjectParserContext VisualObjectContext
        {
            get { return visualObjectContext; }
        }
    }
}
