namespace Mivoza.Pdf.Pcl
{
    // Stand-in: JPEG 2000 (JPX) decoding is not supported; every call throws PdfUnsupportedDataException (listed in the README).
    internal class Jpeg2000Decoder
    {
        internal Jpeg2000Decoder()
        {
        }

        internal void Decode(Mivoza.Pdf.Core.PdfBlockStream p0, Mivoza.Pdf.Core.PdfBlockStream p1)
        {
            throw new Mivoza.Pdf.Core.Exceptions.PdfUnsupportedDataException("JPEG 2000 data is not supported.");
        }
    }
}
