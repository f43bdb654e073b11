namespace Mivoza.Pdf.Pcl
{
    // Stand-in: CCITT fax decoding is not supported; every call throws PdfUnsupportedDataException (listed in the README).
    internal class CcittFaxDecodeFilter
    {
        internal CcittFaxDecodeFilter(Mivoza.Pdf.Core.Cos.PdfCosDictionary p0)
        {
        }

        internal void Decode(System.IO.Stream p0, System.IO.Stream p1)
        {
            throw new Mivoza.Pdf.Core.Exceptions.PdfUnsupportedDataException("CCITT fax data is not supported.");
        }

        internal void Reset()
        {
            throw new Mivoza.Pdf.Core.Exceptions.PdfUnsupportedDataException("CCITT fax data is not supported.");
        }

        internal CcittFaxDecodeFilter()
        {
        }
    }
}
