/*
 * Each method passes its stream and numbers unchanged to the matching ContentStreamWriter method,
 * so path operators land in the stream in exactly the order these methods are called. No buffering
 * or checking happens here, and the shape methods pass their rotation argument on as is.
 */
using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Path construction operators for PdfPath. Each call writes one path piece into the path's
    /// stream through the content operator writer; nothing is painted.
    /// </summary>
    internal static class PathStreamWriter
    {
        internal static void MoveTo(Stream stream, double x, double y)
        {
            ContentStreamWriter.MoveTo(stream, x, y);
        }

        internal static void LineTo(Stream stream, double x, double y)
        {
            ContentStreamWriter.LineTo(stream, x, y);
        }

        /// <summary>
        /// The six coordinates are forwarded in the order received: two control points, then the
        /// end point (x3, y3).
        /// </summary>
        internal static void CurveTo(Stream stream, double x1, double y1, double x2, double y2, double x3, double y3)
        {
            ContentStreamWriter.CurveTo(stream, x1, y1, x2, y2, x3, y3);
        }

        internal static void ClosePath(Stream stream)
        {
            ContentStreamWriter.ClosePath(stream);
        }

        internal static void Rectangle(Stream stream, double left, double top, double width, double height, double rotation)
        {
            ContentStreamWriter.DrawRectangle(stream, left, top, width, height, rotation);
        }

        /// <summary>
        /// The ellipse width and height set the corner rounding and travel alongside the box and
        /// rotation in the same argument order.
        /// </summary>
        internal static void RoundRectangle(Stream stream, double left, double top, double width, double height, double ellipseWidth, double ellipseHeight, double rotation)
        {
            ContentStreamWriter.DrawRoundRectangle(stream, left, top, width, height, ellipseWidth, ellipseHeight, rotation);
        }

        internal static void Ellipse(Stream stream, double left, double top, double width, double height, double rotation)
        {
            ContentStreamWriter.DrawEllipse(stream, left, top, width, height, rotation);
        }
    }
}
