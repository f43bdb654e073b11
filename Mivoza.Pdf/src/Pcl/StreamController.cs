using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// What a large image stream hands to its owner when the source stream has to be moved:
    /// the stream holding the page data and the locator that moves it.
    /// </summary>
    internal class StreamController
    {
        internal StreamController.PageLocator Locator { get; set; }

        internal Stream PageStream { get; set; }

        /// <summary>
        /// Moves a stream to an address.
        /// </summary>
        internal class PageLocator
        {
            /// <summary>
            /// Puts the stream at address plus offset; the page stream is the one the address
            /// belongs to, so it is moved too when it is another stream.
            /// </summary>
            internal void MoveToPosition(Stream stream, Stream pageStream, int address, int offset)
            {
                stream.Seek(address + offset, SeekOrigin.Begin);
                if (pageStream != null && pageStream != stream)
                {
                    pageStream.Seek(address + offset, SeekOrigin.Begin);
                }
            }
        }
    }
}
