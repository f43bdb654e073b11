using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; CID fonts loaded from a document are not written yet (listed in the README).
    internal class PdfCIDFont : PdfFont
    {
        internal PdfCIDFont(PdfCosDictionary fontDictionary)
        {
            throw new System.NotImplementedException("PdfCIDFont is not written yet.");
        }

        internal override double ChangeDatabase(char c)
        {
            throw new System.NotImplementedException("PdfCIDFont is not written yet.");
        }

        internal override double LoadSolution
        {
            get { throw new System.NotImplementedException("PdfCIDFont is not written yet."); }
        }

        internal override double NavigateTreeNode
        {
            get { throw new System.NotImplementedException("PdfCIDFont is not written yet."); }
        }

        internal override bool RegisterBookmark
        {
            get { throw new System.NotImplementedException("PdfCIDFont is not written yet."); }
        }

        internal override byte[] PublishNode(string text)
        {
            throw new System.NotImplementedException("PdfCIDFont is not written yet.");
        }
    }
}
