/*
 * Models a PDF type 2 exponential interpolation function kept in a function dictionary, where each
 * output j is C0[j] + x^N * (C1[j] - C0[j]). The properties read and write the C0, C1 and N
 * entries of the dictionary inherited from PdfFunction, so every read returns a fresh array.
 * Calculate clips the first input to Domain, applies the formula, and clips each output to Range.
 * When entries are absent it uses zeros for C0, ones for C1 and [0, 1] per output for Range.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions;

public class PdfExponentialFunction : PdfFunction
{
    internal PdfExponentialFunction(PdfCosDictionary cosFunction)
        : base(cosFunction)
    {
    }

    public PdfExponentialFunction()
    {
        FunctionDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
    }

    /// <summary>
    /// Sets Domain [0, 1], four output ranges of [0, 1], exponent 1 and C0 of four zeros. C1 is
    /// left out, so Calculate treats it as four ones. The flag's value is not read.
    /// </summary>
    internal PdfExponentialFunction(bool useDefaults)
        : this()
    {
        Domain = new double[2] { 0, 1 };
        Range = new double[8] { 0, 1, 0, 1, 0, 1, 0, 1 };
        Exponent = 1;
        C0 = new double[4];
        FunctionDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
    }

    public PdfExponentialFunction(double[] c0, double[] c1, int exponent)
    {
        C0 = c0;
        C1 = c1;
        Exponent = exponent;
        FunctionDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
    }

    public double[] C0
    {
        get
        {
            double[] result = null;
            PdfCosArray pdfCosArray = FunctionDictionary[PdfNames.C0] as PdfCosArray;
            if (pdfCosArray != null)
            {
                result = pdfCosArray.ToDoubleArray();
            }

            return result;
        }
        set
        {
            if (value != null)
            {
                FunctionDictionary[PdfNames.C0] = new PdfCosArray(value);
            }
            else
            {
                FunctionDictionary[PdfNames.C0] = null;
            }
        }
    }

    public double[] C1
    {
        get
        {
            double[] result = null;
            PdfCosArray pdfCosArray = FunctionDictionary[PdfNames.C1] as PdfCosArray;
            if (pdfCosArray != null)
            {
                result = pdfCosArray.ToDoubleArray();
            }

            return result;
        }
        set
        {
            if (value != null)
            {
                FunctionDictionary[PdfNames.C1] = new PdfCosArray(value);
            }
            else
            {
                FunctionDictionary[PdfNames.C1] = null;
            }
        }
    }

    /// <summary>
    /// Without an /N entry the exponent is 0, so x^0 is 1 and every output equals C1 before
    /// clipping.
    /// </summary>
    public double Exponent
    {
        get => FunctionDictionary.GetNumberValue("/N", 0);
        set => FunctionDictionary[PdfNames.N] = new PdfCosNumber(value);
    }

    /// <summary>
    /// Range decides the count when present; otherwise C0's length is used, then C1's, then 1. For
    /// example, no Range and C0 [0, 0, 0] give 3 outputs.
    /// </summary>
    internal override int OutputCount
    {
        get
        {
            int num = base.OutputCount;
            if (num == 0)
            {
                double[] c = C0;
                if (c != null)
                {
                    num = c.Length;
                }
                else
                {
                    double[] c2 = C1;
                    num = ((c2 == null) ? 1 : c2.Length);
                }
            }

            return num;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override double[] Calculate(double[] input)
    {
        var psArgsCountOut = OutputCount;
        // Missing C0 falls back to an array of zeros and missing C1 to an array of ones, of the output count.
        var array = C0 ?? new double[psArgsCountOut];
        var array2 = C1 ?? Enumerable.Repeat(1.0, psArgsCountOut).ToArray();
        var array3 = Range;
        if (array3 == null)
        {
            array3 = new double[2 * psArgsCountOut];
            for (var i = 0; i < array3.Length; i += 2)
            {
                array3[i] = 0.0;
                array3[i + 1] = 1.0;
            }
        }

        var array4 = Domain;
        var exponent = Exponent;
        // Only input[0] is used, clamped to the first Domain pair. Domain [0, 1], C0 [0], C1 [1],
        // N 2 and input 0.5 give 0.25, while input 1.5 is clamped to 1 and yields C1. Outputs are
        // clamped to their Range pair, so C1 [2] with the default range gives 1.
        var arg = input[0] > array4[1] ? array4[1] : input[0] < array4[0] ? array4[0] : input[0];
        var num = Math.Pow(arg, exponent);
        var array5 = new double[psArgsCountOut];
        for (var j = 0; j < psArgsCountOut; j++)
        {
            array5[j] = array[j] + num * (array2[j] - array[j]);
            array5[j] = array5[j] > array3[2 * j + 1] ? array3[2 * j + 1] : array5[j] < array3[2 * j] ? array3[2 * j] : array5[j];
        }

        return array5;
    }
}
