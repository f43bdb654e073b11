/*
 * Holds a PFM file's extended text metrics in read order; PfmFontReader.Read uses only capHeight,
 * xHeight, lowerCaseDescent and slant.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class PfmExtendedTextMetrics
    {
        internal ushort size;
        internal byte[] reserved;
        internal ushort capHeight;
        internal ushort xHeight;
        internal ushort lowerCaseAscent;
        internal ushort lowerCaseDescent;
        internal short slant;
        internal short superScript;
        internal short subScript;
        internal short superScriptSize;
        internal short subScriptSize;
        internal short underlineOffset;
        internal short underlineWidth;
    }
}
