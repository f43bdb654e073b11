using System.Collections.Generic;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents collection of the text words.
    /// </summary>
    public sealed class PdfTextWordCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfTextWord>
    {
        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        /// <param name="list">List of text words.</param>
        internal PdfTextWordCollection(IList<PdfTextWord> list)
            : base(list)
        {
        }
    }
}
