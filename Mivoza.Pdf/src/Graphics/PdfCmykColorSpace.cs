using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents PDF CMYK color space used in PDF document.
	/// </summary>
	public class PdfCmykColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Initializes new instance of the PdfCmykColorSpace class.
		/// </summary>
		public PdfCmykColorSpace()
			: base(PdfNames.DeviceCMYK)
		{
			// Device space with no parameters, written out as a name rather than an array.
			type = PdfColorSpaceType.Cmyk;
		}

		/// <summary>
		/// Checks if the specified object is equal to this color space.
		/// </summary>
		/// <param name="obj">Object to check.</param>
		/// <returns>True if the specified object equals this color space.</returns>
		public override bool Equals(object obj)
		{
			// All instances are interchangeable, so any two compare equal by type alone.
			return ((obj as PdfCmykColorSpace) != null);
		}

		internal override string Name
		{
			get { return "/DeviceCMYK"; }
		}

		/// <summary>
		/// Returns the hash code for this color space.
		/// </summary>
		/// <returns>Hash code for this color space.</returns>
		public override int GetHashCode()
		{
			// base.GetHashCode may differ between instances that Equals treats as equal, which
			// breaks hash-based collections.
			return base.GetHashCode();
		}

		/// <summary>
		/// Returns a number of components the Cmyk color space can handle.
		/// </summary>
		public override int ColorComponentCount
		{
			get { return 4; }
		}

		internal override PdfColorSpaceType DeviceColorSpaceType
		{
			get { return PdfColorSpaceType.Cmyk; }
		}

		/// <summary>
		/// Converts a color from Cmyk to RBG colorspace. 
		/// Converts color values from a CMYK color space to the equivalent values for an RGB color space.
		/// </summary>
		/// <param name="color">Cmyk color.</param>
		/// <param name="colorOffset">colorOffset.</param>
		/// <param name="rgb">RGB color array.</param>
		/// <param name="rgbOffset">rgbOffset.</param>
		/// <seealso cref="PdfColorSpace.ConvertToRgb">PdfColorSpace.ConvertToRgb Method</seealso>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			double r = 0, g = 0, b = 0;
			PdfColorUtility.ConvertCmykToRgb(color, colorOffset, ref r, ref g, ref b);
			// The utility returns 0..1 per channel; adding 0.5 rounds to the nearest byte.
			rgb[rgbOffset] = (byte)((r * 255) + 0.5);
			rgb[rgbOffset + 1] = (byte)((g * 255) + 0.5);
			rgb[rgbOffset + 2] = (byte)((b * 255) + 0.5);
		}

		/// <summary>
		/// Copies CMYK through as-is, since no conversion is needed within the device space.
		/// </summary>
		internal override void ConvertToDeviceComponents(double[] color, int colorOffset, double[] result, int resultOffset)
		{
			result[resultOffset] = color[colorOffset];
			result[resultOffset + 1] = color[colorOffset + 1];
			result[resultOffset + 2] = color[colorOffset + 2];
			result[resultOffset + 3] = color[colorOffset + 3];
		}

		internal override PdfColor CreateColor(double[] values)
		{
			// Goes through the constructor, which does not range-check the values.
			PdfCmykColor color = new PdfCmykColor(values[0], values[1], values[2], values[3]);
			return color;
		}
	}
}
