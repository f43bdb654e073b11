/*
 * Holds numeric limits and scale factors as compile-time constants; the class has no state or
 * behaviour of its own.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class RasterizerConstants
    {
        /// <summary>
        /// The coordinate range is symmetric: -1048576 to 1048576.
        /// </summary>
        internal const int MinCoordinate = (-1)*0x100000;
        internal const int MaxCoordinate = 0x100000;
        internal const double Epsilon = 2.2204460492503131e-16;
        internal const double Sqrt2 = 1.41421356237309504880;
        internal const int SubpixelScale = 0x20; // 65536/2048;
        internal const float Pi = (float)System.Math.PI;
        internal const int LevelCount = 0x11;
        internal const int LevelMask = 0x0F;// 128/8-1;
        internal const int TableSize = 0x100;
    }
}
