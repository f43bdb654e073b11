/*
 * Supplies a rounded 8-bit product of two 0–255 values and a guarded linear interpolation.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class ColorMath
    {
        internal static int MultiplyNormalized(int value, int factor)
        {
            // Adding 128 and then product >> 8 before the final shift divides by 255 with
            // rounding, so 255 × 255 gives 255.
            int product = value * factor + 128;
            product += product >> 8;
            return product >> 8;
        }

        internal static double Interpolate(double x, double x0, double x1, double y0, double y1)
        {
            if (x0 == x1)
            {
                return y0;
            }

            if (y0 == y1)
            {
                return y0;
            }

            return y0 + (((x - x0) * (y1 - y0)) / (x1 - x0));
        }
    }
}
