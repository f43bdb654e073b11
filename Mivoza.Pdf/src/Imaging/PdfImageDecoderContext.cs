/*
 * Per-caller settings for PdfImageDecoder.Decode. DecodeForRendering turns on direct DCT-to-ARGB
 * decoding for eligible JPEG images. UseBuffer makes decoded pixels go into Buffer, a byte array
 * the decoder grows and stores back when it is too small, so one context can serve many decodes.
 * Buffer starts empty, so the first buffered decode always allocates, and UseBuffer starts false.
 */
using System.ComponentModel;

namespace Mivoza.Pdf.Imaging
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfImageDecoderContext
    {
        private byte[] buffer;
        private bool useBuffer;
        private bool decodeForRendering;
        private bool isNativeJpegSupportAvailable;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfImageDecoderContext()
        {
            buffer = new byte[0];
            decodeForRendering = false;
            isNativeJpegSupportAvailable = false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte[] Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseBuffer
        {
            get { return useBuffer; }
            set { useBuffer = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool DecodeForRendering
        {
            get { return decodeForRendering; }
            set { decodeForRendering = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsNativeJpegSupportAvailable
        {
            get { return isNativeJpegSupportAvailable; }
            set { isNativeJpegSupportAvailable = value; }
        }
    }
}
