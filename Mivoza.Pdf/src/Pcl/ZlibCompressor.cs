namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core;
    using System.IO;

    /// <summary>
    /// Streams data through a transform into a target stream.
    /// </summary>
    internal class ZlibCompressor
    {
        private Stream target;

        private byte[] buffer = new byte[16384];

        private ZlibCodec codec;

        /// <summary>
        /// Initializes a new instance of the transform.
        /// </summary>
        /// <param name="target">Target stream.</param>
        internal ZlibCompressor(Stream target)
        {
            this.target = target;
            FlateCodecMode activeValue = FlateCodecMode.Compress;
            codec = new ZlibCodec(target, activeValue, FlateCompressionLevel.Level6);
        }

        /// <summary>
        /// Passes the content of a stream through the transform.
        /// </summary>
        /// <param name="source">Source stream.</param>
        internal void Write(Stream source)
        {
            int current = source.Read(buffer, 0, buffer.Length);
            while (current > 0)
            {
                codec.Write(buffer, 0, current);
                current = source.Read(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Processes data that was previously provided and stops further data processing.
        /// </summary>
        internal void Finish()
        {
            codec.Finish();
            codec.Close();
            target.Position = 0L;
        }
    }
}
