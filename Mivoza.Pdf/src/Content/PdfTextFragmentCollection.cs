using System.Collections.Generic;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents collection of the text fragments.
    /// </summary>
    public sealed class PdfTextFragmentCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfTextFragment>
    {
        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        /// <param name="list">List of text fragments.</param>
        internal PdfTextFragmentCollection(IList<PdfTextFragment> list)
            : base(list)
        {
        }
    }
}
