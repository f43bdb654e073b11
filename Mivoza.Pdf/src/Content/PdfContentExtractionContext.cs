using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Allows the configuration of parameters relevant to the page content extraction process. 
    /// </summary>
    public class PdfContentExtractionContext
    {
        private TextParserContext accountRecord;                         
        private VisualObjectParserContext instanceReference;             

        /// <summary>
        /// Initializes a new instance of PdfContentExtractionContext class.
        /// </summary>
        public PdfContentExtractionContext()
        {
            // Both members are created at construction, so the properties below never return null.
            accountRecord = new TextParserContext(null);
            instanceReference = new VisualObjectParserContext(null);
        }

        internal TextParserContext TextContext
        {
            get { return accountRecord; }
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
                return accountRecord.ExtractionOptions;
            }
            set
            {
                accountRecord.ExtractionOptions = value;
            }
        }

        internal VisualObjectParserContext VisualObjectContext
        {
            get { return instanceReference; }
        }
    }
}
