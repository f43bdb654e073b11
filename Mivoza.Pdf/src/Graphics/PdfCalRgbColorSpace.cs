using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents PDF CalRGB color space used in PDF document. 
	/// Contains information about PDF CalRGB color space variables and methods.
	/// </summary>
	public class PdfCalRgbColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Scratch buffer shared by both conversions, so an instance must not convert colors on
		/// several threads at once.
		/// </summary>
		double[] tmpRGB;

		/// <summary>
		/// Initializes new instance of the PdfCalRGBColorSpace class.
		/// </summary>
		/// <param name="array">The CosArray contains CalRGB color space variables values.</param>
		internal PdfCalRgbColorSpace(PdfCosArray array)
			: base(array)
		{
			type = PdfColorSpaceType.CalRgb;
			tmpRGB = new double[32];
		}

		/// <summary>
		/// Initializes new instance of the PdfCalRGBColorSpace class.
		/// </summary>
		public PdfCalRgbColorSpace()
			: base(new PdfCosArray())
		{
			// Same [name, dictionary] layout as CalGray; every property reads element 1.
			ColorSpaceArray.Add(PdfNames.CalRGB);
			ColorSpaceArray.Add(new PdfCosDictionary());
			WhitePoint = new double[] { 0.9505, 1, 1.0890 };
			type = PdfColorSpaceType.CalRgb;
			tmpRGB = new double[32];
		}

		internal PdfCosArray ColorSpaceArray
		{
			get { return ColorSpaceObject as PdfCosArray; }
		}

		#region Instance Properties

		/// <summary>
		/// Gets or sets the White Point value used in CalRGB color space
		/// White Point is an array of three numbers, Xw, Yw, and Zw, that specify the diagram color coordinates for diagram white. 
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">'WhitePoint' array must have 3 elements.</exception>
		public double[] WhitePoint
		{
			get
			{
				double[] retVal = null;

				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;
				PdfCosArray arr = dict[PdfNames.WhitePoint] as PdfCosArray;

				if (arr != null)
				{
					retVal = arr.ToDoubleArray();
				}

				return retVal;
			}
			set
			{
				if (value == null || value.Length != 3)
				{
					throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
				}
				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;
				dict[PdfNames.WhitePoint] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Gets or sets the Black Point value used in CalRGB color space
		/// Optional array of three numbers, Xb, Yb, Zb, that specify black point in units of a CIE 1931 XYZ color space. 
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">'BlackPoint' array must have 3 elements if it is not null.</exception>
		public double[] BlackPoint
		{
			get
			{
				double[] retVal = null;

				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;
				PdfCosArray arr = dict[PdfNames.BlackPoint] as PdfCosArray;

				if (arr != null)
				{
					retVal = arr.ToDoubleArray();
				}

				return retVal;
			}
			set
			{
				if (value != null && value.Length != 3)
				{
					throw new ArgumentOutOfRangeException("BlackPoint", "BlackPoint array must have 3 elements.");
				}
				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;
				if (value != null)
				{
					dict[PdfNames.BlackPoint] = new PdfCosArray(value);
				}
				else
				{
					dict[PdfNames.BlackPoint] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the Gamma value used in CalRGB color space
		/// Optional array of three numbers that specify the gamma for the A, B, and C components of calibrated RGB color spaces.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">'Gamma' array must have 3 elements if it is not null.</exception>
		public double[] Gamma
		{
			get
			{
				double[] retVal = null;

				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;
				PdfCosArray arr = dict[PdfNames.Gamma] as PdfCosArray;

				if (arr != null)
				{
					retVal = arr.ToDoubleArray();
				}

				return retVal;
			}
			set
			{
				if (value != null && value.Length != 3)
				{
					throw new ArgumentOutOfRangeException("Gamma", "Gamma array must have 3 elements.");
				}
				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;
				if (value != null)
				{
					dict[PdfNames.Gamma] = new PdfCosArray(value);
				}
				else
				{
					dict[PdfNames.Gamma] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the Matrix value used in CalRGB color space
		/// Optional array of nine numbers that specify the linear interpretation of the A, B, and C color components as transformed by the gamma function, 
		/// with respect to the XYZ (not xyz) axes
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">'Matrix' array must have 9 elements.</exception>
		public double[] Matrix
		{
			get
			{
				double[] retVal = null;

				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;
				PdfCosArray arr = dict[PdfNames.Matrix] as PdfCosArray;

				if (arr != null)
				{
					retVal = arr.ToDoubleArray();
				}

				return retVal;
			}
			set
			{
				if (value != null && value.Length != 9)
				{
					throw new ArgumentOutOfRangeException("Matrix", "Matrix array must have 9 elements.");
				}
				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;
				if (value != null)
				{
					dict[PdfNames.Matrix] = new PdfCosArray(value);
				}
				else
				{
					dict[PdfNames.Matrix] = null;
				}
			}
		}

		/// <summary>
		/// Returns a number of components the CalRGB color space can handle.
		/// </summary>
		public override int ColorComponentCount
		{
			// One value each for A, B and C.
			get
			{
				return 3;
			}
		}
		#endregion

		#region Instance methods

		internal override PdfColorSpaceType DeviceColorSpaceType
		{
			get { return PdfColorSpaceType.Rgb; }
		}

		/// <summary>
		/// Converts a color from CalRGB to RBG colorspace.
		/// For CalRGB color space this does a space conversion from 
		/// A/B/C to rgb via X/Y/Z.
		/// </summary>
		/// <param name="color">CalRGB color.</param>
		/// <param name="colorOffset">colorOffset.</param>
		/// <param name="rgb">RGB Color array.</param>
		/// <param name="rgbOffset">rgbOffset.</param>
		/// <seealso cref="PdfColorSpace.ConvertToRgb">PdfColorSpace.ConvertToRgb Method</seealso>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// Get the variables necessary for the transform from X/Y/Z to rgb
			double[] gamma = this.Gamma;// Xg, Yg, and Zg
			// A missing Gamma means linear, 1 per channel.
			if (gamma == null)
			{
				gamma = new double[] { 1.0, 1.0, 1.0 };
			}
			// First, perform the transform from A/B/C to X/Y/Z
			Array.Copy(color, colorOffset, this.tmpRGB, 0, 3);
			for (int i = 0; i < 3; ++i)
			{
				// Each component is quantized to 8 bits before and after the gamma curve; for
				// example 0.5 becomes 128/255, then to the power gamma, then rounded back to a
				// 1/255 step.
				this.tmpRGB[i] = (int)(this.tmpRGB[i] * 255 + 0.5);
				this.tmpRGB[i] = (int)(Math.Pow(this.tmpRGB[i] / 255, gamma[i]) * 255 + 0.5);
				this.tmpRGB[i] = this.tmpRGB[i] / 255;
			}

			double[] matrix = this.Matrix;
			// A missing Matrix defaults to identity, so A, B and C are used directly as X, Y and
			// Z.
			if (matrix == null)
			{
				matrix = new double[] { 1.0, 0, 0, 0, 1.0, 0, 0, 0, 1.0 };
			}
			// Column-major: matrix[0..2] is the XYZ contribution of A, matrix[3..5] that of B, and
			// matrix[6..8] that of C.
			double X = matrix[0] * this.tmpRGB[0] + matrix[3] * this.tmpRGB[1] + matrix[6] * this.tmpRGB[2];
			double Y = matrix[1] * this.tmpRGB[0] + matrix[4] * this.tmpRGB[1] + matrix[7] * this.tmpRGB[2];
			double Z = matrix[2] * this.tmpRGB[0] + matrix[5] * this.tmpRGB[1] + matrix[8] * this.tmpRGB[2];

			double[] XYZ = new double[3];

			// Converts XYZ to linear sRGB, then applies the sRGB curve with clamping below.
			XYZ[0] = X * 3.240479 - Y * 1.537150 - Z * 0.498535;
			XYZ[1] = -X * 0.969256 + Y * 1.875992 + Z * 0.041556;
			XYZ[2] = X * 0.055648 - Y * 0.204043 + Z * 1.057311;

			for (int i = 0; i < 3; ++i)
			{
				XYZ[i] = XYZ[i] <= 0.0031308 ? 12.92 * XYZ[i] : 1.055 * Math.Pow(XYZ[i], 1.0 / 2.4) - 0.055;
				XYZ[i] = XYZ[i] > 1.0 ? 1.0 : (XYZ[i] < 0.0 ? 0.0 : XYZ[i]);
			}

			rgb[rgbOffset] = (byte)(255.0 * XYZ[0] + 0.5);
			rgb[rgbOffset + 1] = (byte)(255.0 * XYZ[1] + 0.5);
			rgb[rgbOffset + 2] = (byte)(255.0 * XYZ[2] + 0.5);
		}

		/// <summary>
		/// Same as ConvertToRgb, but writes three doubles in 0..1 instead of bytes.
		/// </summary>
		internal override void ConvertToDeviceComponents(double[] color, int colorOffset, double[] result, int resultOffset)
		{
			double[] gamma = this.Gamma;
			if (gamma == null)
			{
				gamma = new double[] { 1.0, 1.0, 1.0 };
			}

			Array.Copy(color, colorOffset, this.tmpRGB, 0, 3);
			for (int i = 0; i < 3; ++i)
			{
				this.tmpRGB[i] = (int)(this.tmpRGB[i] * 255 + 0.5);
				this.tmpRGB[i] = (int)(Math.Pow(this.tmpRGB[i] / 255, gamma[i]) * 255 + 0.5);
				this.tmpRGB[i] = this.tmpRGB[i] / 255;
			}

			double[] matrix = this.Matrix;
			if (matrix == null)
			{
				matrix = new double[] { 1.0, 0, 0, 0, 1.0, 0, 0, 0, 1.0 };
			}
			double X = matrix[0] * this.tmpRGB[0] + matrix[3] * this.tmpRGB[1] + matrix[6] * this.tmpRGB[2];
			double Y = matrix[1] * this.tmpRGB[0] + matrix[4] * this.tmpRGB[1] + matrix[7] * this.tmpRGB[2];
			double Z = matrix[2] * this.tmpRGB[0] + matrix[5] * this.tmpRGB[1] + matrix[8] * this.tmpRGB[2];

			result[resultOffset] = X * 3.240479 - Y * 1.537150 - Z * 0.498535;
			result[resultOffset + 1] = -X * 0.969256 + Y * 1.875992 + Z * 0.041556;
			result[resultOffset + 2] = X * 0.055648 - Y * 0.204043 + Z * 1.057311;

			for (int i = 0; i < 3; ++i)
			{
				result[resultOffset + i] = result[resultOffset + i] <= 0.0031308 ? 12.92 * result[resultOffset + i] : 
					1.055 * Math.Pow(result[resultOffset + i], 1.0 / 2.4) - 0.055;

				result[resultOffset + i] = result[resultOffset + i] > 1.0 ? 1.0 : (result[resultOffset + i] < 0.0 ? 0.0 : result[resultOffset + i]);
			}
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException if any value is outside 0..1.
		/// </summary>
		internal override PdfColor CreateColor(double[] values)
		{
			PdfCalRgbColor color = new PdfCalRgbColor(this);
			color.Red = values[0];
			color.Green = values[1];
			color.Blue = values[2];
			return color;
		}

		#endregion
	}
}
