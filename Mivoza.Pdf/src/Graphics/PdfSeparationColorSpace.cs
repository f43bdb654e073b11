/*
 * Models a Separation colour space backed by a COS array whose slots hold the family name, the
 * colorant name, the alternate colour space and the tint transform function. A single tint value
 * is passed through the tint transform to get components in the alternate space. The alternate
 * space then turns those components into RGB bytes or device components. The public setters write
 * back into array slots 1 to 3, so the fields and the array stay in step. RGB results are cached
 * per tint value in rgbCache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    public class PdfSeparationColorSpace : PdfColorSpace
    {
        PdfFunction tintTransform;
        PdfColorSpace alternateColorSpace;
        /// <summary>
        /// Maps each exact tint value already converted to its three RGB bytes.
        /// </summary>
        Dictionary<double, byte[]> rgbCache;

        internal PdfSeparationColorSpace(PdfCosArray cosArray)
            : base(cosArray)
        {
            PdfCosObject alternateObject = ColorSpaceArray.GetElement(2);
            alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(alternateObject);

            // Slot 3 becomes the tint transform only when it is a dictionary.
            PdfCosDictionary functionDictionary = ColorSpaceArray[3] as PdfCosDictionary;
            if (functionDictionary != null)
            {
                tintTransform = PdfFunction.CreateFromCosFunction(functionDictionary);
            }

            type = PdfColorSpaceType.Separation;
            // Separation colours are set through the SCN and scn operators, which take the single
            // tint operand.
            strokeOperator = "SCN";
            fillOperator = "scn";

            rgbCache = new Dictionary<double, byte[]>();
        }

        public PdfSeparationColorSpace()
            : base(new PdfCosArray())
        {
            ColorSpaceArray.Add(PdfNames.Separation);
            ColorSpaceArray.Add(PdfNames.All);

            alternateColorSpace = new PdfCmykColorSpace();
            ColorSpaceArray.Add(alternateColorSpace.ColorSpaceObject);

            // The default function {dup dup dup} copies the tint into four outputs, so with the
            // CMYK alternate a tint t becomes (t, t, t, t); for example 0.5 gives (0.5, 0.5, 0.5,
            // 0.5).
            tintTransform = new PdfPostScriptFunction();
            tintTransform.Domain = new double[] { 0, 1 };
            // Four 0..1 pairs, one for each CMYK output.
            tintTransform.Range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 };
            (tintTransform as PdfPostScriptFunction).PostScript = Mivoza.Pdf.Pcl.WinAnsiEncoding.Instance.GetBytes("{dup dup dup}");
            ColorSpaceArray.Add(tintTransform.FunctionDictionary);

            type = PdfColorSpaceType.Separation;
            strokeOperator = "SCN";
            fillOperator = "scn";

            rgbCache = new Dictionary<double, byte[]>();
        }

        internal PdfCosArray ColorSpaceArray
        {
            get
            {
                return ColorSpaceObject as PdfCosArray;
            }
        }

        public PdfFunction TintTransform
        {
            get
            {
                return tintTransform;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("TintTransform", "TintTransform cannot be null");
                }

                tintTransform = value;
                // Replacing slot 3 keeps the written array matching the new function.
                ColorSpaceArray[3] = tintTransform.FunctionDictionary;
            }
        }

        public string Colorant
        {
            get
            {
                // The stored name starts with a slash, which is stripped before unescaping.
                string colorantName = ColorSpaceArray.GetElementAsString(1).Substring(1);
                return PdfSyntaxHelper.UnescapeName(colorantName);
            }
            set
            {
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentNullException("Colorant", "Colorant cannot be null or empty.");
                }

                // The setter escapes the name and puts the slash back, matching the getter.
                ColorSpaceArray[1] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(value));
            }
        }

        public PdfColorSpace AlternateColorSpace
        {
            get
            {
                return alternateColorSpace;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("AlternateColorSpace", "AlternateColorSpace cannot be null");
                }

                alternateColorSpace = value;
                // Slot 2 follows the new alternate, so later conversions and the written array
                // agree.
                ColorSpaceArray[2] = alternateColorSpace.ColorSpaceObject;
            }
        }

        public override int ColorComponentCount
        {
            get
            {
                // A Separation colour has a single tint component.
                return 1;
            }
        }

        internal override PdfColorSpaceType DeviceColorSpaceType
        {
            get
            {
                // Tints end up in the alternate space, so its device type is reported.
                return alternateColorSpace.DeviceColorSpaceType;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            byte[] cachedRgb;
            // The key is the tint at colorOffset.
            double[] tint = new double[] { color[colorOffset] };
            // The cache matches exact double values, so tints that differ only slightly are
            // computed separately.
            if (rgbCache.ContainsKey(tint[0]))
            {
                cachedRgb = rgbCache[tint[0]];
                rgb[rgbOffset] = cachedRgb[0];
                rgb[rgbOffset + 1] = cachedRgb[1];
                rgb[rgbOffset + 2] = cachedRgb[2];
                return;
            }

            byte[] rgbEntry = new byte[3];
            double[] alternateColor = tintTransform.Calculate(tint);

            // The alternate space writes straight into the caller's buffer, and the three bytes
            // are then copied into a new array so the cache does not share the caller's storage.
            alternateColorSpace.ConvertToRgb(alternateColor, 0, rgb, rgbOffset);
            rgbEntry[0] = rgb[rgbOffset];
            rgbEntry[1] = rgb[rgbOffset + 1];
            rgbEntry[2] = rgb[rgbOffset + 2];
            rgbCache[tint[0]] = rgbEntry;
        }

        internal override void ConvertToDeviceComponents(double[] sourceValues, int sourceOffset, double[] destination, int destinationOffset)
        {
            // The tint at sourceOffset is passed to the function.
            double[] alternateValues = tintTransform.Calculate(new double[] { sourceValues[sourceOffset] });
            // The function returns a new array, so reading starts at offset 0, and the alternate
            // space produces the final device components.
            alternateColorSpace.ConvertToDeviceComponents(alternateValues, 0, destination, destinationOffset);
        }

        internal override PdfColor CreateColor(double[] values)
        {
            PdfSeparationColor separationColor = new PdfSeparationColor(this);
            // Only the first value is used as the tint, so values must have at least one element.
            separationColor.Tint = values[0];

            return separationColor;
        }
    }
}
