using System.IO;

namespace Mivoza.Pdf.Pcl
{
    // Placeholder: declared so the library compiles; not written yet (listed in the README).
    internal class StreamController
    {
        internal StreamController.PageLocator PdlPageNumber { get; set; }

        internal Stream PageStream { get; set; }

        internal class PageLocator
        {
            internal void MoveToPosition(Stream stream, Stream pageStream, int address, int offset)
            {
                throw new System.NotImplementedException("StreamController is not written yet.");
            }
        }
    }
}
