/*
 * Holds PFM header fields in the order PfmFontReader.ReadHeader reads them. Read uses the ascent,
 * the pitch and family bits, the average and maximum widths, the character range, and the offsets
 * to the extended metrics, the widths and the driver info.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class PfmHeader
    {
        internal ushort version;
        /// <summary>
        /// The ulong fields receive 32-bit unsigned reads; the offsets among them are cast to long
        /// before seeking.
        /// </summary>
        internal ulong size;
        internal byte[] copyright;
        internal ushort type;
        internal ushort points;
        internal ushort verticalResolution;
        internal ushort horizontalResolution;
        internal ushort ascent;
        internal ushort internalLeading;
        internal ushort externalLeading;
        internal byte italic;
        internal byte underline;
        internal byte strikeOut;
        internal ushort weight;
        internal byte charSet;
        internal ushort pixelWidth;
        internal ushort pixelHeight;
        internal byte pitchAndFamily;
        internal ushort averageWidth;
        internal ushort maxWidth;
        internal byte firstChar;
        internal byte lastChar;
        internal byte defaultChar;
        internal byte breakChar;
        internal ushort widthBytes;
        internal ulong device;
        internal ulong face;
        internal ulong bitsPointer;
        internal ulong bitsOffset;
        internal ushort sizeFields;
        internal ulong extendedMetricsOffset;
        internal ulong extentTable;
        internal ulong originTable;
        internal ulong pairKernTable;
        internal ulong trackKernTable;
        internal ulong driverInfo;
    }
}
