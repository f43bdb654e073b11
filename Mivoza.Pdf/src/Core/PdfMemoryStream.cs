namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Block stream whose buffer can be reached directly, for image data that is edited in place.
    /// </summary>
    public class PdfMemoryStream : PdfBlockStream
    {
        public PdfMemoryStream() : base()
        {
        }

        public PdfMemoryStream(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Wraps the given buffer without copying it.
        /// </summary>
        public PdfMemoryStream(byte[] buffer) : base(buffer, true)
        {
        }

        /// <summary>
        /// The buffer behind the stream (not a copy). After writes it may be longer than the data;
        /// Position or Length tells how much is used.
        /// </summary>
        public byte[] Buffer
        {
            get { return this.InternalBuffer; }
        }
    }
}
