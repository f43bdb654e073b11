using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents color in Indexed color space. Indexed color space can have color up to 256.
	/// </summary>
	public class PdfIndexedColor : PdfColor
	{
		/// <summary>
		/// Creates new color instance.
		/// </summary>
		/// <param name="colorSpace">Indexed color space.</param>
		/// <exception cref="System.ArgumentNullException">ColorSpace is null.</exception>
		public PdfIndexedColor(PdfIndexedColorSpace colorSpace) : base(colorSpace)
		{
			// The base constructor receives the argument before this null check runs.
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
			PdfIndexedColor color = obj as PdfIndexedColor;
			if (color == null)
			{
				return false;
			}

			// compare colorspace

			if (!color.ColorSpace.Equals(this.ColorSpace))
			{
				return false;
			}

			// compare color index

			return color.ColorIndex == this.colorIndex;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current Object.
		/// </returns>
		public override int GetHashCode()
		{
			// Only the index is hashed; colors from different spaces with the same index share a
			// hash, and Equals tells them apart.
			return this.colorIndex.GetHashCode();
		}

        /// <summary>
        /// Creates a new PdfColor that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new PdfColor that is a copy of this instance of PdfColor.
        /// </returns>
		public override PdfColor Copy()
        {
            PdfIndexedColor result = new PdfIndexedColor(this.ColorSpace as PdfIndexedColorSpace);
            result.ColorIndex = this.ColorIndex;

            return result;
        }
        
        /// <summary>
        /// Gets or sets the color index.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">ColorIndex is less than 0 or greater than number of colors defined in the colorspace.</exception>
		public int ColorIndex
		{
			get
			{
				return this.colorIndex;
			}
			set
			{
				PdfIndexedColorSpace colorSpace = this.ColorSpace as PdfIndexedColorSpace;
				if (value < 0 || value >= colorSpace.ColorCount)
				{
					throw new ArgumentOutOfRangeException("ColorIndex", "ColorIndex cannot be less than 0 or greater than number of colors defined in the colorspace.");

				}

				this.colorIndex = value;
			}
        }

		internal override int WriteComponents(double[] activeValues, int lastUri)
		{
			// The index is written as a double; the space turns it back into a table entry.
			activeValues[lastUri] = this.colorIndex;
			return 1;
		}

		private int colorIndex;
	}
}
