using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents CalRGB color values. Used for working with CalRGB color.
	/// </summary>
	public class PdfCalRgbColor : PdfColor
	{
		/// <summary>
		/// Components are kept in 0..1 by the property setters; the values are not stored in the
		/// document.
		/// </summary>
		private double _R;
		private double _G;
		private double _B;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the PdfCalRGBColor class with the specified color space.
		/// </summary>
		/// <param name="colorSpace">The colorSpace this color uses.</param>
		public PdfCalRgbColor(PdfCalRgbColorSpace colorSpace) : base(colorSpace)
		{
		}

		#endregion

		#region Instance Properties

		/// <summary>
		/// Gets or sets the red color component value.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The red color is less than 0 or greater than 1.
		/// </exception>
		public double Red
		{
			get { return _R; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("Red", "Red cannot be less than 0 or greater than 1");
				}

				_R = value;
			}
		}

		/// <summary>
		/// Gets or sets the green color component value.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The green color is less than 0 or greater than 1.
		/// </exception>
		public double Green
		{
			get { return _G; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("Green", "Green cannot be less than 0 or greater than 1");
				}

				_G = value;
			}
		}

		/// <summary>
		/// Gets or sets the blue color component value.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The blue color is less than 0 or greater than 1.
		/// </exception>
		public double Blue
		{
			get { return _B; }
			set
			{
				if (value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("Blue", "Blue cannot be less than 0 or greater than 1");
				}

				_B = value;
			}
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// Checks if the specified object is equal to this color.
		/// </summary>
		/// <param name="obj">Object to check.</param>
		/// <returns>True if the specified object equals this color.</returns>
		public override bool Equals(object obj)
		{
			// The color space must match as well as all three components.
			PdfCalRgbColor CalRGB = (obj as PdfCalRgbColor);
			if (CalRGB == null)
			{
				return false;
			}
			if (!ColorSpace.Equals(CalRGB.ColorSpace))
			{
				return false;
			}
			return ((CalRGB.Red == Red) && (CalRGB.Green == Green) && (CalRGB.Blue == Blue));
		}

		/// <summary>
		/// Returns the hash code for this color.
		/// </summary>
		/// <returns>Hash code for this color.</returns>
		public override int GetHashCode()
		{
			// The weights only spread values for hashing; colors that are equal always give equal
			// hashes.
			return ((_R * 100) + (_G * 10) + _B).GetHashCode();
		}

		/// <summary>
		/// Makes a copy of this PdfCalRGBColor object.
		/// </summary>
		/// <returns>Copy of this PdfCalRGBColor object.</returns>
		public override PdfColor Copy()
		{
			// The copy shares the same color space instance rather than cloning it.
			PdfCalRgbColor color = new PdfCalRgbColor(ColorSpace as PdfCalRgbColorSpace);
			color.Red = Red;
			color.Green = Green;
			color.Blue = Blue;

			return color;
		}


		/// <summary>
		/// Writes R, G and B at offset and returns 3, the number of slots used.
		/// </summary>
		internal override int WriteComponents(double[] values, int offset)
		{
			values[offset] = _R;
			values[offset + 1] = _G;
			values[offset + 2] = _B;

			return 3;
		}

		#endregion
	}
}
