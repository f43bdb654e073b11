/*
 * Base for PDF function objects that wrap a COS function dictionary. Domain and Range are read
 * from the dictionary as new double arrays on each access and written back as COS arrays. Input
 * and output counts are their lengths halved. CreateFromCosFunction picks the concrete subclass
 * from the FunctionType entry, and subclasses override Calculate and, where needed, OutputCount.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions;

public abstract class PdfFunction
{
    private PdfCosDictionary cosFunction;

    internal PdfFunction(PdfCosDictionary cosFunction)
    {
        this.cosFunction = cosFunction;
    }

    /// <summary>
    /// A new function starts with an empty dictionary container, and subclasses fill in
    /// FunctionType and the other entries.
    /// </summary>
    public PdfFunction()
    {
        cosFunction = new PdfCosDictionaryContainer();
    }

    internal PdfCosDictionary FunctionDictionary
    {
        get => cosFunction;
        set => cosFunction = value;
    }

    internal int InputCount
    {
        get
        {
            if (Domain == null)
            {
                return 0;
            }

            return Domain.Length / 2;
        }
    }

    internal virtual int OutputCount
    {
        get
        {
            if (Range == null)
            {
                return 0;
            }

            return Range.Length / 2;
        }
    }

    /// <summary>
    /// Domain cannot be cleared: a null value throws ArgumentNullException, while Range accepts
    /// null.
    /// </summary>
    public double[] Domain
    {
        get
        {
            double[] result = null;
            PdfCosArray pdfCosArray = FunctionDictionary[PdfNames.Domain] as PdfCosArray;
            if (pdfCosArray != null)
            {
                result = pdfCosArray.ToDoubleArray();
            }

            return result;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("Domain");
            }

            FunctionDictionary[PdfNames.Domain] = new PdfCosArray(value);
        }
    }

    public double[] Range
    {
        get
        {
            double[] result = null;
            PdfCosArray pdfCosArray = FunctionDictionary[PdfNames.Range] as PdfCosArray;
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
                FunctionDictionary[PdfNames.Range] = new PdfCosArray(value);
            }
            else
            {
                FunctionDictionary[PdfNames.Range] = null;
            }
        }
    }

    /// <summary>
    /// Types 0, 2, 3 and 4 map to the sample, exponential, stitching and PostScript classes. A
    /// missing FunctionType, read as -1, or any other value returns null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static PdfFunction CreateFromCosFunction(PdfCosDictionary cosFunction)
    {
        PdfFunction result = null;
        int num = cosFunction.GetIntValue("/FunctionType", -1);
        switch (num)
        {
            case 0:
                result = new PdfSampleFunction(cosFunction);
                break;
            case 2:
                result = new PdfExponentialFunction(cosFunction);
                break;
            case 3:
                result = new PdfStitchingFunction(cosFunction);
                break;
            case 4:
                result = new PdfPostScriptFunction(cosFunction);
                break;
        }

        return result;
    }

    /// <summary>
    /// Subclasses that can evaluate override this; the base throws NotSupportedException.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual double[] Calculate(double[] input)
    {
        throw new NotSupportedException();
    }
}
