/*
 * Implements the device RGB colour space, which has three components. Component values from 0 to 1
 * are scaled to bytes for RGB output. Device components are passed through unchanged, and any
 * instance of the type counts as equal to any other.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    public class PdfRgbColorSpace : PdfColorSpace
    {
        public PdfRgbColorSpace()
            : base(PdfNames.DeviceRGB)
        {
            type = PdfColorSpaceType.Rgb;
        }

        public override bool Equals(object obj)
        {
            // Any PdfRgbColorSpace counts as equal, whatever its reference, while null and other
            // types do not.
            return obj as PdfRgbColorSpace != null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal override string Name
        {
            get
            {
                return "/DeviceRGB";
            }
        }

        public override int ColorComponentCount
        {
            get
            {
                return 3;
            }
        }

        internal override PdfColorSpaceType DeviceColorSpaceType
        {
            get
            {
                return PdfColorSpaceType.Rgb;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // Each component is scaled from 0..1 to 0..255, and adding 0.5 makes the truncating
            // byte cast round to nearest; for example 0.5 gives 127.5 + 0.5 = 128.
            rgb[rgbOffset] = (byte)((color[colorOffset] * 255.0) + 0.5);
            rgb[rgbOffset + 1] = (byte)((color[colorOffset + 1] * 255.0) + 0.5);
            rgb[rgbOffset + 2] = (byte)((color[colorOffset + 2] * 255.0) + 0.5);
        }

        internal override void ConvertToDeviceComponents(double[] sourceValues, int sourceOffset, double[] destination, int destinationOffset)
        {
            // The values are already device RGB, so the three components are copied unchanged.
            destination[destinationOffset] = sourceValues[sourceOffset];
            destination[destinationOffset + 1] = sourceValues[sourceOffset + 1];
            destination[destinationOffset + 2] = sourceValues[sourceOffset + 2];
        }

        internal override PdfColor CreateColor(double[] values)
        {
            // Only a non-null array of exactly three values is converted, with the same rounding
            // as ConvertToRgb; any other input yields a default PdfRgbColor.
            return values != null && values.Length == 3 ? new PdfRgbColor((byte)(255.0 * values[0] + 0.5), (byte)(255.0 * values[1] + 0.5), (byte)(255.0 * values[2] + 0.5)) : new PdfRgbColor();
        }
    }
}
