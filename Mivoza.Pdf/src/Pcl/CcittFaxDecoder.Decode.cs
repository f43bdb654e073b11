namespace Mivoza.Pdf.Pcl
{
    internal partial class CcittFaxDecoder
    {
        /// <summary>
        /// Node of the settings tree; the enclosing class only keeps a reference to one.
        /// </summary>
        internal class NodeManager
        {
        }

        internal Mivoza.Pdf.Core.PdfBlockStream Decode()
        {
            // Stand-in: CCITT fax decoding is not supported (listed in the README).
            throw new Mivoza.Pdf.Core.Exceptions.PdfUnsupportedDataException("CCITT fax data is not supported.");
        }
    }
}
