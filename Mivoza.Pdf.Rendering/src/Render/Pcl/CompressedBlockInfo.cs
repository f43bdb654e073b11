/*
 * Carries nine integer fields for one compressed block; the empty constructor leaves them all at
 * zero, and callers set them directly.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class CompressedBlockInfo
    {
        internal int Level;
        internal int Shift;
        internal int Count;
        internal int UncompressedOffset;
        internal int CompressedOffset;
        internal int CompressedLength;
        internal int AccessType;
        internal int CompressionMethod;
        internal int UseZlib;

        internal CompressedBlockInfo()
        {
        }
    }
}
