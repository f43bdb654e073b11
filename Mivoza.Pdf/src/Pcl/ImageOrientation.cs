using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// No member has the value 0, so default(ImageOrientation) is not a named member.
    /// </summary>
    internal enum ImageOrientation : int
    {
        /// <summary>
        /// The values run from 1 to 8 with no gaps.
        /// </summary>
        TopLeft = 1,
        TopRight = 2,
        BottomRight = 3,
        BottomLeft = 4,
        LeftTop = 5,
        RightTop = 6,
        RightBottom = 7,
        LeftBottom = 8,
    }
}
