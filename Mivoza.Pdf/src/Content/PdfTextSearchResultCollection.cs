using System.Collections.Generic;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents collection of the search results.
    /// </summary>
    public sealed class PdfTextSearchResultCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfTextSearchResult>
    {
        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        /// <param name="list">List of search results.</param>
        internal PdfTextSearchResultCollection(IList<PdfTextSearchResult> list)
            : base(list)
        {
        }
    }
}
