/*
 * Helpers for affine PdfMatrix values: a scale estimate, an axis-alignment test, building a matrix
 * from a six-number array, and mapping a rectangle in place to the bounds of its transformed
 * image.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class MatrixHelper
    {
        /// <summary>
        /// The spacing between 1.0 and the next larger double, used as the zero tolerance.
        /// </summary>
        private const double MachineEpsilon = 2.220446049250313e-16;

        internal static double MeanScale(PdfMatrix matrix)
        {
            // Square root of the absolute determinant, the geometric mean of the two axis scales:
            // scaling x by 2 and y by 8 gives 4.
            return Math.Sqrt(Math.Abs(matrix.M11*matrix.M22 - matrix.M12*matrix.M21));
        }

        internal static bool IsAxisAligned(PdfMatrix matrix)
        {
            // True for no rotation or shear, or for pure quarter-turn swaps where both diagonal
            // terms are zero.
            return Math.Abs(matrix.M12) < MachineEpsilon && Math.Abs(matrix.M21) < MachineEpsilon || Math.Abs(matrix.M11) < MachineEpsilon && Math.Abs(matrix.M22) < MachineEpsilon;
        }

        internal static PdfMatrix FromArray(PdfCosArray array)
        {
            // Elements 0 to 5 fill M11, M12, M21, M22 and the x and y offsets.
            double mXx = array.GetElementAsNumber(0);
            double mXy = array.GetElementAsNumber(1);
            double mYx = array.GetElementAsNumber(2);
            double mYy = array.GetElementAsNumber(3);
            double oX = array.GetElementAsNumber(4);
            double oY = array.GetElementAsNumber(5);

            return new PdfMatrix(mXx, mXy, mYx, mYy, oX, oY);
        }

        /// <summary>
        /// rect is [x0, y0, x1, y1] and is overwritten.
        /// </summary>
        internal static void TransformRect(PdfMatrix matrix, double[] rect)
        {
            if (Math.Abs(matrix.M12) < MachineEpsilon && Math.Abs(matrix.M21) < MachineEpsilon)
            {
                // Swapping before a mirroring scale keeps the lower corner first: with M11=-1, x
                // 0..10 becomes -10..0.
                if (matrix.M11 < 0)
                {
                    var tmp = rect[0];
                    rect[0] = rect[2];
                    rect[2] = tmp;
                }

                if (matrix.M22 < 0)
                {
                    var tmp = rect[1];
                    rect[1] = rect[3];
                    rect[3] = tmp;
                }

                PdfPoint p1 = matrix.TransformPoint(rect[0], rect[1]);
                PdfPoint p2 = matrix.TransformPoint(rect[2], rect[3]);
                rect[0] = p1.X;
                rect[1] = p1.Y;
                rect[2] = p2.X;
                rect[3] = p2.Y;
                return;
            }


            // Under rotation or shear, the four transformed corners are reduced to their
            // axis-aligned bounding box.
            PdfPoint[] points = {new PdfPoint(rect[0], rect[1]), new PdfPoint(rect[0], rect[3]), new PdfPoint(rect[2], rect[3]), new PdfPoint(rect[2], rect[1])};
            matrix.TransformPoints(points);

            rect[0] = Math.Min(Math.Min(points[0].X, points[1].X), Math.Min(points[2].X, points[3].X));
            rect[1] = Math.Min(Math.Min(points[0].Y, points[1].Y), Math.Min(points[2].Y, points[3].Y));
            rect[2] = Math.Max(Math.Max(points[0].X, points[1].X), Math.Max(points[2].X, points[3].X));
            rect[3] = Math.Max(Math.Max(points[0].Y, points[1].Y), Math.Max(points[2].Y, points[3].Y));
        }
    }
}
