/*
 * Wraps a PDF Lab color space, stored as a two-element array of the Lab name and a parameter
 * dictionary, and turns Lab components into RGB. The WhitePoint, BlackPoint and Range properties
 * read and write entries of the dictionary at index 1 of that array, so every accessor relies on
 * that slot holding a dictionary. ConvertToRgb and ConvertToDeviceComponents run the same fixed
 * conversion from L, a, b, one giving bytes and the other doubles in 0 to 1; that conversion uses
 * only constants and never reads the dictionary entries. CreateColor builds a color bound to this
 * space from three component values.
 */
namespace Mivoza.Pdf.Graphics
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics.Contracts;
    using Mivoza.Pdf;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// Represents CIE-based ABC color space - ISO 32000-1, 8.6.5.4 Lab Color Spaces.
    /// </summary>
    public class PdfLabColorSpace : PdfColorSpace
    {
        /// <summary>
        /// Initializes new instance of <see cref="PdfLabColorSpace" />.
        /// </summary>
        internal PdfLabColorSpace(PdfCosArray array)
            : base(array)
        {
            // Wraps the given array without checking that it holds the Lab name followed by a
            // dictionary; the property accessors below assume it does.
            this.type = PdfColorSpaceType.Lab;
        }

        /// <summary>
        /// Initializes new instance of <see cref="PdfLabColorSpace" />.
        /// </summary>
        public PdfLabColorSpace()
            : base(new PdfCosArray())
        {
            // The name must go in first so the dictionary lands at index 1, which is where the
            // WhitePoint setter two lines down looks for it.
            this.ColorSpaceArray.Add(PdfNames.Lab);
            this.ColorSpaceArray.Add(new PdfCosDictionary());
            // The WhitePoint setter rejects null, so this default makes it the one entry a newly
            // built space always carries.
            this.WhitePoint = new[] { 0.9505, 1, 1.0890 };
            this.type = PdfColorSpaceType.Lab;
        }

        internal PdfCosArray ColorSpaceArray
        {
            // Silences the contract analyzer's possible-null warning for the cast below; the cast
            // still yields null when the underlying object is not an array.
            [SuppressMessage("Microsoft.Contracts", "CC1055", Justification = "This is not a real definition returning PdfCosObject cast everywhere, so result won't be really null.")]
            [ContractVerification(false)]
            get
            {
                return this.ColorSpaceObject as PdfCosArray;
            }
        }

        /// <summary>
        /// Gets white color sample.
        /// Array of three numbers [XW, YW, ZW] specifying the tri-stimulus value, in the CIE 1931 XYZ space to be regarded as white, usually denoted XW, YW, ZW.
        /// If does not represent a white color sample, default values are used.
        /// </summary>
        public double[] WhitePoint
        {
            get
            {
                double[] obj = null;
                // Returns null, not a default, when the dictionary has no WhitePoint entry or that
                // entry is not an array.
                PdfCosDictionary dictionary = this.ColorSpaceArray[1] as PdfCosDictionary;
                PdfCosArray colorArray = dictionary[PdfNames.WhitePoint] as PdfCosArray;

                if (colorArray != null)
                {
                    obj = colorArray.ToDoubleArray();
                }

                return obj;
            }

            set
            {
                // Null is rejected here, unlike BlackPoint and Range, so WhitePoint can be
                // replaced but never cleared through this setter.
                if (value == null || value.Length != 3)
                {
                    throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
                }

                PdfCosDictionary dictionary = this.ColorSpaceArray[1] as PdfCosDictionary;
                dictionary[PdfNames.WhitePoint] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets black color sample.
        /// Array of three numbers [XB, YB, ZB] specifying the tri-stimulus value, in the CIE 1931 XYZ space to be regarded as black, usually denoted XB, YB, ZB.
        /// If does not represent a black color sample, default values are used.
        /// </summary>
        public double[] BlackPoint
        {
            get
            {
                double[] obj = null;
                PdfCosDictionary dictionary = this.ColorSpaceArray[1] as PdfCosDictionary;
                PdfCosArray colorArray = dictionary[PdfNames.BlackPoint] as PdfCosArray;

                if (colorArray != null)
                {
                    obj = colorArray.ToDoubleArray();
                }

                return obj;
            }

            set
            {
                // A null value passes this check and clears the entry below; only a non-null array
                // of the wrong length throws.
                if (value != null && value.Length != 3)
                {
                    throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
                }

                PdfCosDictionary dictionary = this.ColorSpaceArray[1] as PdfCosDictionary;

                if (value != null)
                {
                    dictionary[PdfNames.BlackPoint] = new PdfCosArray(value);
                }
                else
                {
                    // Stores null under the key instead of an array, which the getter then reports
                    // as null.
                    dictionary[PdfNames.BlackPoint] = null;
                }
            }
        }

        /// <summary>
        /// Gets representation range for a* and b* constituents.
        /// Default: [-100, 100, -100, 100].
        /// </summary>
        public double[] Range
        {
            get
            {
                double[] obj = null;
                PdfCosDictionary dictionary = this.ColorSpaceArray[1] as PdfCosDictionary;
                PdfCosArray colorArray = dictionary[PdfNames.Range] as PdfCosArray;

                if (colorArray != null)
                {
                    obj = colorArray.ToDoubleArray();
                }

                return obj;
            }

            set
            {
                // Range takes four numbers, a minimum and maximum for a* followed by a minimum and
                // maximum for b*, as in the default [-100, 100, -100, 100].
                if (value != null && value.Length != 4)
                {
                    throw new ArgumentOutOfRangeException("Range", "Range array must have 4 elements.");
                }

                PdfCosDictionary dictionary = this.ColorSpaceArray[1] as PdfCosDictionary;

                if (value != null)
                {
                    dictionary[PdfNames.Range] = new PdfCosArray(value);
                }
                else
                {
                    dictionary[PdfNames.Range] = null;
                }
            }
        }

        /// <summary>
        /// Gets a number of components in color space.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                // Three components, L, a and b, matching the three values that ConvertToRgb and
                // CreateColor read.
                return 3;
            }
        }

        internal override PdfColorSpaceType DeviceColorSpaceType
        {
            get
            {
                // Output from ConvertToDeviceComponents is RGB, so callers must leave room for
                // three doubles.
                return PdfColorSpaceType.Rgb;
            }
        }

        /// <summary>
        /// Converts color to rgb.
        /// </summary>
        /// <param name="color">Color array.</param>
        /// <param name="colorOffset">Color array offset.</param>
        /// <param name="rgb">RGB array.</param>
        /// <param name="rgbOffset">RGB array offset.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // Reads three consecutive doubles from colorOffset and writes three bytes from
            // rgbOffset; either array being too short makes the indexer throw.
            double l = color[colorOffset];
            double a = color[colorOffset + 1];
            double b = color[colorOffset + 2];
            // L is shifted and scaled into a base value, and a and b move it up or down to give
            // the X and Z terms; for L=0 with a=b=0 all three equal 16/116.
            double var_Y = (l + 16) / 116.0;
            double var_X = var_Y + (a / 500.0);
            double var_Z = var_Y - (b / 200.0);
            double var_X3, var_Y3, var_Z3;

            // Each term is cubed when at or above the threshold and mapped by a straight line
            // below it; at 16/116 the line gives 0, so L=0 with a=b=0 yields black (0, 0, 0).
            var_X3 = var_X >= 0.20689655172413793 ? var_X * var_X * var_X : 0.12841854934601665 * (var_X - 0.13793103448275862);
            var_Y3 = var_Y >= 0.20689655172413793 ? var_Y * var_Y * var_Y : 0.12841854934601665 * (var_Y - 0.13793103448275862);
            var_Z3 = var_Z >= 0.20689655172413793 ? var_Z * var_Z * var_Z : 0.12841854934601665 * (var_Z - 0.13793103448275862);

            // The three terms are mixed through a fixed 3x3 matrix and each row is scaled by its
            // own factor; for L=100 with a=b=0 every term is 1 and each channel comes out slightly
            // above 1.0.
            double var_R = ((3.240449 * var_X3) - (1.537136 * var_Y3) - (0.498531 * var_Z3)) * 0.830026;
            double var_G = ((-0.969265 * var_X3) + (1.876011 * var_Y3) + (0.04155600070953369 * var_Z3)) * 1.05452;
            double var_B = ((0.055643 * var_X3) - (0.204026 * var_Y3) + (1.057229 * var_Z3)) * 1.1003;

            // Each channel is clamped to 0..1, square-rooted, scaled to 255 and rounded by adding
            // 0.5 before the truncating cast; the clamp caps the value at 255.5, so the cast stays
            // within a byte, and the white example above becomes 255.
            rgb[rgbOffset] = (byte)((Math.Sqrt(var_R < 0.0 ? 0.0 : var_R > 1.0 ? 1.0 : var_R) * 255.0) + 0.5);
            rgb[rgbOffset + 1] = (byte)((Math.Sqrt(var_G < 0.0 ? 0.0 : var_G > 1.0 ? 1.0 : var_G) * 255.0) + 0.5);
            rgb[rgbOffset + 2] = (byte)((Math.Sqrt(var_B < 0.0 ? 0.0 : var_B > 1.0 ? 1.0 : var_B) * 255.0) + 0.5);
        }

        internal override void ConvertToDeviceComponents(double[] values, int valuesOffset, double[] rgb, int rgbOffset)
        {
            // Same arithmetic as ConvertToRgb, step for step, but the results stay as doubles in
            // 0..1 with no scaling or rounding; a change to the constants in one method must be
            // copied to the other or their outputs will differ.
            double l = values[valuesOffset];
            double a = values[valuesOffset + 1];
            double b = values[valuesOffset + 2];
            double var_Y = (l + 16) / 116.0;
            double var_X = var_Y + (a / 500.0);
            double var_Z = var_Y - (b / 200.0);
            double var_X3, var_Y3, var_Z3;

            var_X3 = var_X >= 0.20689655172413793 ? var_X * var_X * var_X : 0.12841854934601665 * (var_X - 0.13793103448275862);
            var_Y3 = var_Y >= 0.20689655172413793 ? var_Y * var_Y * var_Y : 0.12841854934601665 * (var_Y - 0.13793103448275862);
            var_Z3 = var_Z >= 0.20689655172413793 ? var_Z * var_Z * var_Z : 0.12841854934601665 * (var_Z - 0.13793103448275862);

            double var_R = ((3.240449 * var_X3) - (1.537136 * var_Y3) - (0.498531 * var_Z3)) * 0.830026;
            double var_G = ((-0.969265 * var_X3) + (1.876011 * var_Y3) + (0.04155600070953369 * var_Z3)) * 1.05452;
            double var_B = ((0.055643 * var_X3) - (0.204026 * var_Y3) + (1.057229 * var_Z3)) * 1.1003;

            rgb[rgbOffset] = Math.Sqrt(var_R < 0.0 ? 0.0 : var_R > 1.0 ? 1.0 : var_R);
            rgb[rgbOffset + 1] = Math.Sqrt(var_G < 0.0 ? 0.0 : var_G > 1.0 ? 1.0 : var_G);
            rgb[rgbOffset + 2] = Math.Sqrt(var_B < 0.0 ? 0.0 : var_B > 1.0 ? 1.0 : var_B);
        }

        internal override PdfColor CreateColor(double[] values)
        {
            // values must hold at least three entries, read in L, a, b order from index 0; no
            // offset is applied here.
            PdfLabColor lab = new PdfLabColor(this);
            lab.L = values[0];
            lab.A = values[1];
            lab.B = values[2];
            return lab;
        }
    }
}
