using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents color in a ICC color space.
    /// </summary>
	public class PdfIccColor : PdfColor
	{
		/// <summary>
		/// Creates new color instance.
		/// </summary>
        /// <param name="colorSpace">ICC color space.</param>
        /// <exception cref="System.ArgumentNullException">ColorSpace is null.</exception>
		public PdfIccColor(PdfIccColorSpace colorSpace) : base(colorSpace)
		{
			if (colorSpace == null)
			{
				throw new ArgumentNullException("colorSpace", "colorSpace cannot be null");
			}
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
			PdfIccColor color = obj as PdfIccColor;
			if (color == null)
			{
				return false;
			}

			// compare colorspace

			if (!this.ColorSpace.Equals(color.ColorSpace))
			{
				return false;
			}

			// compare color components

			if (this.ccGroup.Length != color.ColorComponents.Length)
			{
				return false;
			}

			bool equals = true;

			for (int i = 0; i < this.ccGroup.Length; i++)
			{
				if (this.ccGroup[i] != color.ColorComponents[i])
				{
					equals = false;
					break;
				}
			}
			
			return equals;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current Object.
		/// </returns>
		public override int GetHashCode()
		{
			// Weights each component by a growing power of ten so that reordered values, for
			// example (1,2) and (2,1), give different sums: 21 and 12.
			int multiplier = 1;
			double sumThemesPage = 0;
			for (int i = 0; i < this.ccGroup.Length; i++)
			{
				sumThemesPage += this.ccGroup[i] * multiplier;
				multiplier *= 10;
			}

			return sumThemesPage.GetHashCode();
		}

		internal override int WriteComponents(double[] activeValues, int lastUri)
		{
			int count = this.ccGroup.Length;
			// Copies every component and returns the count so the caller can move past them.
			Array.Copy(this.ccGroup, 0, activeValues, lastUri, count);
			return count;
		}
        
        /// <summary>
        /// Gets or sets the color component values.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">ColorComponents are null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Length of the set color components array is not equal to the number of color components required by ICC color space.</exception>
		public double[] ColorComponents
		{
			get
			{
				return this.ccGroup;
			}
			set
			{
                if (value == null)
                {
                    throw new ArgumentNullException("ColorComponents", "ColorComponents cannot be null.");
                }

                // The length must match the space's /N entry. Since the space is read when the
                // value is set, changing /N later does not recheck colors already set.
                if (value.Length != ((PdfIccColorSpace)this.ColorSpace).ColorComponents)
                {
                    throw new ArgumentOutOfRangeException("ColorComponents", "ColorComponents length must be equal to number of color components defined on the ICC colorspace.");
                }

				// The array is stored without copying, so later changes by the caller show up in
				// this color.
				this.ccGroup = value;
			}
		}

        /// <summary>
        /// Creates a new PdfColor that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new PdfColor that is a copy of this instance of PdfColor.
        /// </returns>
		public override PdfColor Copy()
        {
            // The copy shares the color space but gets its own component array.
            PdfIccColor result = new PdfIccColor(this.ColorSpace as PdfIccColorSpace);

            result.ColorComponents = new double[this.ccGroup.Length];
            Array.Copy(this.ccGroup, result.ColorComponents, this.ccGroup.Length);

            return result;
        }

        private double[] ccGroup;
	}
}
