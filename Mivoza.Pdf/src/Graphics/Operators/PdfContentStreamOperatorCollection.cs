namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a collection of operators used in PdfContentStreamReader class.
    /// </summary>
    public class PdfContentStreamOperatorCollection : System.Collections.ObjectModel.Collection<PdfContentStreamOperator>
    {
        /// <summary>
        /// Initializes a new instance of PdfContentStreamOperatorCollection class.
        /// </summary>
        public PdfContentStreamOperatorCollection()
        {
        }
    }
}
