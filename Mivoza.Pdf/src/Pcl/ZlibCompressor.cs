namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core;
    using System.IO;

    /// <summary>
    /// Streams data through a transform into a target stream.
    /// </summary>
    internal class ZlibCompressor
    {
        private Stream activeValues;

        private byte[] activeGenerator = new byte[16384];

        private ZlibCodec lastUri;

        /// <summary>
        /// Initializes a new instance of the transform.
        /// </summary>
        /// <param name="activeValues">Target stream.</param>
        internal ZlibCompressor(Stream activeValues)
        {
            this.activeValues = activeValues;
            FlateCodecMode activeValue = FlateCodecMode.Compress;
            lastUri = new ZlibCodec(activeValues, activeValue, FlateCompressionLevel.Level6);
        }

        /// <summary>
        /// Passes the content of a stream through the transform.
        /// </summary>
        /// <param name="activeValues">Source stream.</param>
        internal void NavigateClient(Stream activeValues)
        {
            int current = activeValues.Read(activeGenerator, 0, activeGenerator.Length);
            while (current > 0)
            {
                lastUri.Write(activeGenerator, 0, current);
                current = activeValues.Read(activeGenerator, 0, activeGenerator.Length);
            }
        }

        /// <summary>
        /// Processes data that was previously provided and stops further data processing.
        /// </summary>
        internal void OrderDrive()
        {
            lastUri.Finish();
            lastUri.Close();
            activeValues.Position = 0L;
        }
    }
}
