/*
 * Converts PDF COS number arrays into plain int or double arrays, reading each element as a
 * PdfCosNumber. The file also declares an attribute type that takes a string.
 */
using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.Pcl
{
    class CosArrayConverter
    {
        /// <summary>
        /// Unlike ToDoubleArray, a null array is not handled here; the array and every element must be
        /// present numbers.
        /// </summary>
        internal static int[] ToIntArray(PdfCosArray array)
        {
            int[] values = new int[array.Length];
            for (int index = 0; index < values.Length; index++)
            {
                PdfCosNumber number = array[index] as PdfCosNumber;
                // The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
                values[index] = (int)number.Value;
            }
            return values;
        }

        internal static double[] ToDoubleArray(PdfCosArray array)
        {
            if (array != null)
            {
                double[] values = new double[array.Length];
                for (int index = 0; index < values.Length; index++)
                {
                    PdfCosNumber number = array[index] as PdfCosNumber;
                    values[index] = number.Value;
                }
                return values;
            }
            // A null array yields an empty array, so callers can loop without a null check.
            return new double[0];
        }
    }

    /// <summary>
    /// The constructor keeps nothing from its string argument.
    /// </summary>
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
