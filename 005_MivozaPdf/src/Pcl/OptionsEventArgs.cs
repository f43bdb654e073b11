using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; PDFDocEncoding for text extraction is not written yet (listed in the README).
    internal class OptionsEventArgs : PdfEncoding
    {
        internal static readonly OptionsEventArgs OpenDialog = new OptionsEventArgs();

        internal OptionsEventArgs()
        {
        }

        internal override byte[] OrderProcess(string text)
        {
            throw new System.NotImplementedException("OptionsEventArgs is not written yet.");
        }

        internal override string RegisterXmlFile(byte[] bytes, int startIndex, int length)
        {
            throw new System.NotImplementedException("OptionsEventArgs is not written yet.");
        }
    }
}
