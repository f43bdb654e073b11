/*
 * Holds the settings for decoding CCITT fax image data: compression type, image width and height
 * in pixels, T4 options, fill order, and the compressed data as a list of byte arrays. The
 * constructor only stores its arguments and derives the packed row length.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
    internal partial class CcittFaxDecoder
    {
        private const int activeValues = 1;

        private const byte lastUri = 0;

        private const byte activeGenerator = 1;

        private const byte nameCollection = 2;

        private const byte activePath = 3;

        private const byte optionsDisposed = 4;

        private const byte nextMessage = 5;

        private const byte rootOutput = 6;

        private const byte parentUri = 7;

        private const byte currentOutput = 8;

        private const byte valuesCollection = 9;

        private const byte variableCache = 10;

        private const byte currentUrl = 11;

        private const byte outputPosition = 12;

        private int width;

        private int height;

        private int t4Options;

        private List<byte[]> data;

        private int fillOrder;

        private int bytesPerRow;

        private byte[] urlHeader;

        private CcittFaxDecoder.NodeManager urlList;

        private int previousKeywords;

        private int rootSession;

        private int filterInitialized;

        private int[] sessionDisposed;

        private int previousMessage;

        private int outputDisposed;

        private int namesID;

        private int childReason;

        private int urlCount;

        private int sessionCollection;

        private int managerToken;

        private bool childData;

        private byte[] firstContainer;

        private int containerAvailable;

        private int versionList;

        private int lockPosition;

        private byte[] messagePosition;

        private int previousUrl;

        private TiffCompressionType lockCount;

        private TiffCompressionType compression;

        private int variableCount;

        private int childName;

        private byte[] colorInitialized;

        /// <summary>
        /// The arguments are, in order, compression, width, height, T4 options, data and fill
        /// order; the parameter names equal the constant names above and hide those constants
        /// within this constructor.
        /// </summary>
        internal CcittFaxDecoder(TiffCompressionType activeValues, int lastUri, int activeGenerator, int nameCollection, List<byte[]> activePath, int optionsDisposed)
        {
            this.compression = activeValues;
            this.width = lastUri;
            this.height = activeGenerator;
            this.t4Options = nameCollection;
            this.data = activePath;
            this.fillOrder = optionsDisposed;
            // Bytes per row at one bit per pixel, rounded up: width 1728 gives 216 and width 10
            // gives 2.
            this.bytesPerRow = (lastUri + 7) / 8;
        }
    }
}
