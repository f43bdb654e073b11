using System;
using System.Globalization;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Geometry helpers of the SVG drawing: the drawing area's coordinates and Bezier curves of elliptical
    /// arcs.
    /// </summary>
    internal class SvgHelper
    {
        internal SvgHelper()
        {
        }

        /// <summary>
        /// Starts the drawing area of a fresh content stream in the coordinates the drawing uses:
        /// origin at the top-left corner of the area (x, y, width, height), y growing downward,
        /// turned by rotation degrees. The same two cm operators open the content of any form
        /// drawn through PdfGraphics.
        /// </summary>
        internal static void FillArea(PdfStream stream, int x, int y, double width, double height, int rotation)
        {
            stream.WriteString(string.Format(CultureInfo.InvariantCulture, "1 0 0 1 {0} {1} cm\n", x, y + height));
            if (rotation != 0)
            {
                double angle = -rotation * Math.PI / 180;
                stream.WriteString(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} 0 0 cm\n", Math.Cos(angle), Math.Sin(angle), -Math.Sin(angle), Math.Cos(angle)));
            }
            stream.WriteString("1 0 0 -1 0 0 cm\n");
        }

        /// <summary>
        /// The arc of the ellipse in the box (x, y, width, height) from startAngle through
        /// sweepAngle degrees (a point at angle a is centre + (rx cos a, ry sin a)), as Bezier
        /// segments of at most 90 degrees: per segment its start point, two control points and
        /// its end point (8 numbers).
        /// </summary>
        internal static double[] GetPoints(double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            double rx = width / 2;
            double ry = height / 2;
            double cx = x + rx;
            double cy = y + ry;
            int segments = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweepAngle) / 90 - 1e-9));
            double step = sweepAngle / segments * Math.PI / 180;
            double k = 4.0 / 3.0 * Math.Tan(step / 4);
            double[] points = new double[segments * 8];
            double a = startAngle * Math.PI / 180;
            for (int i = 0; i < segments; i++)
            {
                double b = a + step;
                double cosA = Math.Cos(a);
                double sinA = Math.Sin(a);
                double cosB = Math.Cos(b);
                double sinB = Math.Sin(b);
                int at = i * 8;
                points[at] = cx + rx * cosA;
                points[at + 1] = cy + ry * sinA;
                points[at + 2] = cx + rx * (cosA - k * sinA);
                points[at + 3] = cy + ry * (sinA + k * cosA);
                points[at + 4] = cx + rx * (cosB + k * sinB);
                points[at + 5] = cy + ry * (sinB - k * cosB);
                points[at + 6] = cx + rx * cosB;
                points[at + 7] = cy + ry * sinB;
                a = b;
            }
            return points;
        }
    }
}
