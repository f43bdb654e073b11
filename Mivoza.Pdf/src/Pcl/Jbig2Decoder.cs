namespace Mivoza.Pdf.Pcl
{
    // Stand-in: JBIG2 decoding is not supported; every call throws PdfUnsupportedDataException (listed in the README).
    internal class Jbig2Decoder
    {
        internal Jbig2Decoder(Mivoza.Pdf.Core.Cos.PdfCosDictionary p0)
        {
        }

        internal void Decode(Mivoza.Pdf.Core.PdfBlockStream p0, Mivoza.Pdf.Core.PdfBlockStream p1)
        {
            throw new Mivoza.Pdf.Core.Exceptions.PdfUnsupportedDataException("JBIG2 data is not supported.");
        }

        internal Jbig2Decoder()
        {
        }
    }
}
