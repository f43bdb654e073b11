using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents PDF CalGray color space used in PDF document. 
	/// Contains information about PDF CalGray color space variables and methods.
	/// </summary>
	public class PdfCalGrayColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Initializes new instance of the PdfCalGrayColorSpace class.
		/// </summary>
		/// <param name="array">The CosArray contains CalGray color space variables values.</param>
		internal PdfCalGrayColorSpace(PdfCosArray array)
			: base(array)
		{
			type = PdfColorSpaceType.CalGray;
		}

		/// <summary>
		/// Initializes new instance of the PdfCalGrayColorSpace class.
		/// </summary>
		public PdfCalGrayColorSpace()
			: base(new PdfCosArray())
		{
			// The array is laid out as [name, dictionary]; every property below reads element 1 as
			// that dictionary, so this order must be kept.
			ColorSpaceArray.Add(PdfNames.CalGray);
			ColorSpaceArray.Add(new PdfCosDictionary());
			// Y is 1 so the white point is normalized to unit luminance; WhitePoint is required
			// and must be set before any conversion reads it.
			WhitePoint = new double[] { 0.9505 /*X*/, 1/*Y=1*/, 1.0890 /*Z*/};
			Gamma = 1;
			type = PdfColorSpaceType.CalGray;
		}

		internal PdfCosArray ColorSpaceArray
		{
			get { return ColorSpaceObject as PdfCosArray; }
		}

		#region Instance Properties

		/// <summary>
		/// Gets or sets the White Point value used in CalGray color space
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">'WhitePoint' array must have 3 elements.</exception>
		public double[] WhitePoint
		{
			get
			{
				double[] retVal = null;

				// Assumes element 1 is a dictionary; an array loaded without one makes dict null
				// and this line throws.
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
				// WhitePoint is required, so null is rejected here, unlike BlackPoint, which
				// accepts null to remove the entry.
				if (value == null || value.Length != 3)
				{
					throw new ArgumentOutOfRangeException("WhitePoint", "WhitePoint array must have 3 elements.");
				}
				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;
				dict[PdfNames.WhitePoint] = new PdfCosArray(value);
			}
		}

		/// <summary>
		/// Gets or sets the Black Point value used in CalGray color space
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">'BlackPoint' array must have 3 elements.</exception>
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
					// Assigning null removes the optional BlackPoint entry instead of storing an
					// empty array.
					dict[PdfNames.BlackPoint] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the Gamma value used in CalGray color space
		/// </summary>
		public double Gamma
		{
			get
			{
				double retVal = 0.0;
				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;

				// A missing Gamma entry reads as 1.0, that is, a linear response.
				retVal = dict.GetNumberValue("/Gamma", 1.0);

				return retVal;
			}
			set
			{
				PdfCosDictionary dict = this.ColorSpaceArray[1] as PdfCosDictionary;
				dict[PdfNames.Gamma] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Returns a number of components the CalGray color space can handle.
		/// </summary>
		public override int ColorComponentCount
		{
			get
			{
				return 1;
			}
		}
		#endregion

		#region Instance methods

		/// <summary>
		/// Reports the plain device space, Gray, that this calibrated space falls back to.
		/// </summary>
		internal override PdfColorSpaceType DeviceColorSpaceType
		{
			get { return PdfColorSpaceType.Gray; }
		}

		/// <summary>
		/// Converts a color from CalGray to RBG colorspace. 
		/// For CalGray this does a space conversion from X/Y/Z to rgb.
		/// </summary>
		/// <param name="color">CalGray color.</param>
		/// <param name="colorOffset">colorOffset.</param>
		/// <param name="rgb">RGB color array.</param>
		/// <param name="rgbOffset">rgbOffset.</param>
		/// <seealso cref="PdfColorSpace.ConvertToRgb">PdfColorSpace.ConvertToRgb Method</seealso>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
			// Throws if the dictionary has no WhitePoint, because this method does not fall back
			// to a default.
			double[] whitePoint = WhitePoint;

			// Scales the white point by the gamma-adjusted gray component; black point is not
			// applied here.
			double gray = Math.Pow(color[colorOffset], Gamma);
			double X = whitePoint[0] * gray;
			double Y = whitePoint[1] * gray;
			double Z = whitePoint[2] * gray;

			double[] XYZ = new double[3];

			// Linear XYZ to linear RGB matrix; these values hold linear RGB, not XYZ, despite the
			// array name.
			XYZ[0] = 3.241 * X - 1.5374 * Y - 0.4986 * Z;
			XYZ[1] = -0.9692 * X + 1.876 * Y + 0.0416 * Z;
			XYZ[2] = 0.0556 * X - 0.204 * Y + 1.057 * Z;

			for (int i = 0; i < 3; ++i)
			{
				// Applies the sRGB transfer curve and then clamps to 0..1, so the byte cast below
				// cannot wrap.
				XYZ[i] = XYZ[i] <= 0.0031308 ? 12.92 * XYZ[i] : 1.055 * Math.Pow(XYZ[i], 1.0 / 2.4) - 0.055;
				XYZ[i] = XYZ[i] > 1.0 ? 1.0 : (XYZ[i] < 0.0 ? 0.0 : XYZ[i]);
			}

			// Adding 0.5 rounds to the nearest byte; for example 0.5 gives 128.
			rgb[rgbOffset] = (byte)(255.0 * XYZ[0] + 0.5);
			rgb[rgbOffset + 1] = (byte)(255.0 * XYZ[1] + 0.5);
			rgb[rgbOffset + 2] = (byte)(255.0 * XYZ[2] + 0.5);
		}

		/// <summary>
		/// Same pipeline as ConvertToRgb, but it returns one luminance value in 0..1 instead of RGB
		/// bytes.
		/// </summary>
		internal override void ConvertToDeviceComponents(double[] color, int colorOffset, double[] result, int resultOffset)
		{
			double[] whitePoint = WhitePoint;

			double gray = Math.Pow(color[colorOffset], Gamma);
			double X = whitePoint[0] * gray;
			double Y = whitePoint[1] * gray;
			double Z = whitePoint[2] * gray;

			double[] XYZ = new double[3];

			XYZ[0] = 3.241 * X - 1.5374 * Y - 0.4986 * Z;
			XYZ[1] = -0.9692 * X + 1.876 * Y + 0.0416 * Z;
			XYZ[2] = 0.0556 * X - 0.204 * Y + 1.057 * Z;

			for (int i = 0; i < 3; ++i)
			{
				XYZ[i] = XYZ[i] <= 0.0031308 ? 12.92 * XYZ[i] : 1.055 * Math.Pow(XYZ[i], 1.0 / 2.4) - 0.055;
				XYZ[i] = XYZ[i] > 1.0 ? 1.0 : (XYZ[i] < 0.0 ? 0.0 : XYZ[i]);
			}

			// The weights add up to 1.0, so white (1,1,1) maps to 1.0.
			result[resultOffset] = 0.21 * XYZ[0] + 0.72 * XYZ[1] + 0.07 * XYZ[2];
		}

		/// <summary>
		/// values must hold at least one entry; Gray validates its range.
		/// </summary>
		internal override PdfColor CreateColor(double[] values)
		{
			PdfCalGrayColor color = new PdfCalGrayColor(this);
			color.Gray = values[0];
			return color;
		}

		#endregion
	}
}
