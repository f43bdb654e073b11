using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents helper class with methods that provides interface for converting color values
	/// from the PDF color spaces to the RGB color space.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfColorUtility
	{
		/// <summary>
		/// Converts color values from a CMYK color space to the equivalent values for an RGB color space.
		/// </summary>
		/// <param name="cmyk">Source color.</param>
		/// <param name="cmykOffset">Start index in the source color values array.</param>
		/// <param name="r">Receive red color component.</param>
		/// <param name="g">Receive green color component.</param>
		/// <param name="b">Receive blue color component.</param>
		public static void ConvertCmykToRgb(double[] cmyk, int cmykOffset, ref double r, ref double g, ref double b)
		{
			// These hold the complements (1 - component), so each term below weights one
			// ink-on/ink-off corner of the CMYK cube.
			double c = 1.0 - cmyk[cmykOffset],
				m = 1.0 - cmyk[cmykOffset + 1],
				y = 1.0 - cmyk[cmykOffset + 2],
				k = 1.0 - cmyk[cmykOffset + 3];

			// Interpolates among the 16 corners of the cube; the corner with no ink contributes
			// full white, 1 per channel.
			double x = c * m * y * k;

			r = g = b = x;

			x = c * m * y * cmyk[cmykOffset + 3];
			r += (1.0 - 0.8627) * x;
			g += (1.0 - 0.8784) * x;
			b += (1.0 - 0.8745) * x;

			x = c * m * cmyk[cmykOffset + 2] * k;
			r += x;
			g += (1.0 - 0.0510) * x;

			x = c * m * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
			r += (1.0 - 0.8902) * x;
			g += (1.0 - 0.8980) * x;

			x = c * cmyk[cmykOffset + 1] * y * k;
			r += (1.0 - 0.0745) * x;
			b += (1.0 - 0.4510) * x;

			x = c * cmyk[cmykOffset + 1] * y * cmyk[cmykOffset + 3];
			r += (1.0 - 0.8588) * x;

			x = c * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * k;
			r += (1.0 - 0.0706) * x;
			g += (1.0 - 0.8902) * x;
			b += (1.0 - 0.8588) * x;

			x = c * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
			r += (1.0 - 0.8667) * x;

			x = cmyk[cmykOffset] * m * y * k;
			g += (1.0 - 0.3216) * x;
			b += (1.0 - 0.0627) * x;

			x = cmyk[cmykOffset] * m * y * cmyk[cmykOffset + 3];
			g += (1.0 - 0.9412) * x;
			b += (1.0 - 0.8588) * x;

			x = cmyk[cmykOffset] * m * cmyk[cmykOffset + 2] * k;
			g += (1.0 - 0.3490) * x;
			b += (1.0 - 0.6863) * x;

			x = cmyk[cmykOffset] * m * cmyk[cmykOffset + 2] * cmyk[cmykOffset + 3];
			g += (1.0 - 0.9255) * x;

			x = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * y * k;
			r += (1.0 - 0.8196) * x;
			g += (1.0 - 0.8078) * x;
			b += (1.0 - 0.4275) * x;

			x = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * y * cmyk[cmykOffset + 3];
			b += (1.0 - 0.9922) * x;

			x = cmyk[cmykOffset] * cmyk[cmykOffset + 1] * cmyk[cmykOffset + 2] * k;
			r += (1.0 - 0.7882) * x;
			g += (1.0 - 0.7881) * x;
			b += (1.0 - 0.7765) * x;
		}

		#region Internal Static Methods

		internal static void ConvertRgbToCmyk(double r, double g, double b, out double c, out double m, out double y, out double k)
		{
			// Pure black is handled separately because k would be 1 and the divisions below would
			// divide by zero.
			if (r == 0.0 && g == 0.0 && b == 0.0)
			{
				c = 0.0;
				m = 0.0;
				y = 0.0;
				k = 1.0;
				return;
			}

			// Inputs are in 0..1; for example r=1, g=0.5, b=0 gives k=0, c=0, m=0.5, y=1.
			k = 1.0 - Math.Max(r, Math.Max(g, b));
			c = (1.0 - r - k) / (1.0 - k);
			m = (1.0 - g - k) / (1.0 - k);
			y = (1.0 - b - k) / (1.0 - k);
		}

		#endregion
	}
}
