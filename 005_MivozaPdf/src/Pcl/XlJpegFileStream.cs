using System.IO;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; the large JPEG image stream is not written yet (listed in the README).
    internal class XlJpegFileStream : PdfCosStream
    {
        internal XlJpegFileStream(Stream stream, bool disposeStream)
        {
            throw new System.NotImplementedException("XlJpegFileStream is not written yet.");
        }

        internal event SeekNeededEventHandler SeekNeeded;
    }
}
