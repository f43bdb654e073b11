/*
 * Chunk type codes, as the big-endian 32-bit integers that PngChunkReader.ReadInt32 yields from a
 * chunk's type field.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class PngChunkType
    {
        internal const int HeaderChunkType = 0x49484452;
        internal const int PaletteChunkType = 0x504C5445;
        internal const int DataChunkType = 0x49444154;
        internal const int EndChunkType = 0x49454E44;
        internal const int TransparencyChunkType = 0x74524E53;
    }
}
