using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents gray color by using DeviceGray color space.
	/// </summary>
	public class PdfGrayColor : PdfColor
	{
		/// <summary>
		/// Creates new instance of gray color.
		/// </summary>
		public PdfGrayColor() : base(new PdfGrayColorSpace())
		{
			// New gray colors start at 0.0.
			this.gray = 0.0;
		}
		
        /// <summary>
        /// Creates new instance of gray color.
        /// </summary>
        /// <param name="g">Gray value. Value must be number between 0.0 and 1.0.</param>
        public PdfGrayColor(double g)
            : this()
        {
			// This constructor stores g directly and does not apply the 0..1 check done by the G
			// setter.
			this.gray = g;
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
			PdfGrayColor gray = obj as PdfGrayColor;
			if (gray == null)
			{
				return false;
			}

			// Exact double comparison, so values that differ only by rounding are not equal.
			return gray.gray == this.gray;
		}

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current Object.
        /// </returns>
		public override int GetHashCode()
		{
			// Hashing only the gray value matches Equals, which compares nothing else.
			return this.gray.GetHashCode();
		}

        /// <summary>
        /// Creates a new PdfColor that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new PdfColor that is a copy of this instance of PdfColor.
        /// </returns>
		public override PdfColor Copy()
		{
			PdfGrayColor result = new PdfGrayColor(this.gray);
            
            return result;
		}

        /// <summary>
        /// Gets or sets the gray value. Value must be number between 0.0 and 1.0.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">G is less than 0.0 or greater than 1.0.</exception>
        public double G
        {
			get
			{
				return this.gray;
			}
			set
			{
				// Both ends are inclusive: 0.0 and 1.0 are accepted.
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentOutOfRangeException("G", "G cannot be less than 0 or greater than 1");
				}

				this.gray = value;
			}
        }

		internal override int WriteComponents(double[] activeValues, int lastUri)
		{
			// Gray writes one component and returns 1 so the caller advances by that count.
			activeValues[lastUri] = this.gray;
			return 1;
		}

		private double gray;
	}
}
