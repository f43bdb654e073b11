using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents color in Lab color space.
	/// </summary>
	public class PdfLabColor : PdfColor
	{	
		/// <summary>
		/// Creates new color instance. Default values are: L = 0, A = 0, B = 0.
		/// </summary>
		/// <param name="colorSpace">Lab color space.</param>	
		public PdfLabColor(PdfLabColorSpace colorSpace) : base(colorSpace)
		{}
        
        /// <summary>
		/// Gets or sets the luminance which is represented by a percentage value ranging from 100% (full lightness) 
		/// to 0% (total darkness). The valid range is 0.0 to 100.0.
        /// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException">L is less than 0 or greater than 100.</exception>
        public double L
        {
			get
			{
				return this.luminance;
			}
			set
			{
				// Both ends are inclusive: 0 and 100 are accepted.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("L", "L cannot be less than 0 or greater than 100");
				}

				this.luminance = value;
			}
        }

        /// <summary>
		/// Gets or sets the amount of green or red in the color, represented as a number ranging from magenta (32676) 
		/// to green (-32767). This is true color space component referenced in Range.
        /// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException">A is outside the Lab colorspace range.</exception>
        public double A
        {
			get
			{
				return this.greenRed;
			}
			set
			{
				PdfLabColorSpace labspace = this.ColorSpace as PdfLabColorSpace;
				// When the space has no Range, A is not bounds-checked at all.
				if (labspace.Range != null)
				{
					// Range[0] and Range[1] are the a* bounds.
					if (value < labspace.Range[0] || value > labspace.Range[1])
					{
						throw new ArgumentOutOfRangeException("A", "A cannot be outside the Lab colorspace range.");
					}
				}

				this.greenRed = value;
			}
        }

		/// <summary>
		/// Gets or sets the amount of yellow or blue in the color, represented as a number ranging from yellow 
		/// (32676) to blue (-32767). This is true color space component referenced in Range.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException">B is outside the Lab colorspace range.</exception>
		public double B
		{
			get
			{
				return this.blueYellow;
			}
			set
			{
				PdfLabColorSpace labspace = this.ColorSpace as PdfLabColorSpace;
				if (labspace.Range != null)
				{
					// Range[2] and Range[3] are the b* bounds.
					if (value < labspace.Range[2] || value > labspace.Range[3])
					{
						throw new ArgumentOutOfRangeException("B", "B cannot be outside the Lab colorspace range.");
					}
				}

				this.blueYellow = value;
			}
		}

		internal override int WriteComponents(double[] activeValues, int lastUri)
		{
			// Components are written in the order L, a, b, and the method returns 3.
			activeValues[lastUri] = this.luminance;
			activeValues[lastUri + 1] = this.greenRed;
			activeValues[lastUri + 2] = this.blueYellow;
			return 3;
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>
		/// true if the specified object is equal to the current object; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			PdfLabColor color = obj as PdfLabColor;
			if (color == null)
			{
				return false;
			}

			// compare colorspace

			if (!this.ColorSpace.Equals(color.ColorSpace))
			{
				return false;
			}

			// Exact double comparison on all three components.
			if ((color.L == this.luminance) && (color.A == this.greenRed) && (color.B == this.blueYellow))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current Object.
		/// </returns>
		public override int GetHashCode()
		{
			// The weights make L, a and b count differently: (1,0,0) sums to 100 and (0,0,1) to 1.
			return (this.luminance * 100 + this.greenRed * 10 + this.blueYellow).GetHashCode();
		}

        /// <summary>
        /// Creates a new PdfColor that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new PdfColor that is a copy of this instance of PdfColor.
        /// </returns>
		public override PdfColor Copy()
        {
            PdfLabColor result = new PdfLabColor(this.ColorSpace as PdfLabColorSpace);
            // Copying goes through the setters, so a value outside the space's current Range makes
            // Copy throw.
            result.L = this.luminance;
            result.A = this.greenRed;
            result.B = this.blueYellow;

            return result;
        }        

		private double luminance;
		private double greenRed;
		private double blueYellow;
	}
}
