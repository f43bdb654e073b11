using System;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents DeviceGray color space where gray shade is calibrated with gamma.
	/// </summary>
	public class PdfGrayColorSpace : PdfColorSpace
	{
        /// <summary>
        /// Creates new instance of gray color space.
        /// </summary>
		public PdfGrayColorSpace() : base(PdfNames.DeviceGray)
		{
			this.type = PdfColorSpaceType.Gray;
		}

		internal override string Name
		{
			get
			{
				return "/DeviceGray";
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
			// All DeviceGray spaces carry no parameters, so any two instances are equal.
			if (obj as PdfGrayColorSpace == null)
			{
				return false;
			}

			return true;
		}
        /// <summary>
        /// Gets the number of components in colors associated with this color space.
        /// </summary>
		/// <returns>The number of components in colours associated with this color space.</returns>
        public override int ColorComponentCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Gets the device-dependent color type of the color specified by this PdfColorSpace.
        /// </summary>
        internal override PdfColorSpaceType DeviceColorSpaceType
        {
            get
            {
                return PdfColorSpaceType.Gray;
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
			// Equal instances may return different hash codes here, because base.GetHashCode is
			// kept while Equals treats every instance as equal.
			return base.GetHashCode();
		}

        /// <summary>
        /// Converts the specified double array of gray color space input color components to an RGB array.
        /// </summary>
        /// <param name="color">The source array of double containing the input color components.</param>
        /// <param name="colorOffset">The index into the color array where the input color components begin.</param>
        /// <param name="rgb">The destination byte array to which the converted RGB components are written. The length of the converted array must be at least 3.</param>
        /// <param name="rgbOffset">The index into the destination byte array where writing of the converted color components begins.</param>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // Scales 0..1 to a byte with rounding: 0.5 gives 128, 1.0 gives 255. The same value
            // goes to all three channels.
            rgb[rgbOffset] = rgb[rgbOffset + 1] = rgb[rgbOffset + 2] = (byte)(color[colorOffset] * 255 + 0.5);
        }

		/// <summary>
		/// Gray passes its single component through unchanged.
		/// </summary>
		internal override void ConvertToDeviceComponents(double[] sourceValues, int sourceOffset, double[] destination, int destinationOffset)
		{
			destination[destinationOffset] = sourceValues[sourceOffset];
		}

		internal override PdfColor CreateColor(double[] activeValues)
		{
            // A null or empty array gives a gray of 0.0.
            if (activeValues == null || activeValues.Length == 0)
            {
                activeValues = new double[1];
            }

			PdfGrayColor color = new PdfGrayColor(activeValues[0]);

			return color;
		}
	}
}
