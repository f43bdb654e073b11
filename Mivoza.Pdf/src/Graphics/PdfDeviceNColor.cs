using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents PDF DeviceN color. Used for working with DeviceN color.
	/// </summary>
	public class PdfDeviceNColor : PdfColor
	{
		private double[] _c;

		/// <summary>
		/// Initializes a new instance of the PdfDeviceNColor with the specified color space.
		/// </summary>
		/// <param name="colorSpace">The colorSpace this color uses.</param>
		/// <exception cref="ArgumentNullException">colorSpace is null.</exception>
		public PdfDeviceNColor(PdfDeviceNColorSpace colorSpace)
			: base(colorSpace)
		{
			if (colorSpace == null)
			{
				throw new ArgumentNullException("colorSpace", "colorSpace cannot be null");
			}

			// Starts with one component per colorant of the color space.
			_c = new double[colorSpace.ColorantNames.Count];
		}

		/// <summary>
		/// Gets or sets the color components of this color.
		/// </summary>
		/// <exception cref="ArgumentNullException">ColorComponent value are null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">ColorComponents array length must be equal to number of DeviceN color space colorant names.</exception>
		public double[] ColorComponents
		{
			get
			{
				return _c;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("ColorComponents", "ColorComponents cannot be null.");
				}

				PdfDeviceNColorSpace colorSpace = ColorSpace as PdfDeviceNColorSpace;
				// The length must equal the current colorant count; the array is stored by
				// reference, not copied.
				if (value.Length != colorSpace.ColorantNames.Count)
				{
					throw new ArgumentOutOfRangeException("ColorComponents", "ColorComponents length must be equal to the number of DeviceN colorant names.");
				}

				_c = value;
			}
		}

		/// <summary>
		/// Checks if the specified object is equal to this color.
		/// </summary>
		/// <param name="obj">Object to check.</param>
		/// <returns>True if the specified object equals this color.</returns>
		public override bool Equals(object obj)
		{
			PdfDeviceNColor color = obj as PdfDeviceNColor;
			if (color == null)
			{
				return false;
			}
			if (!ColorSpace.Equals(color.ColorSpace))
			{
				return false;
			}
			if (ColorComponents.Length != color.ColorComponents.Length)
			{
				return false;
			}
			bool colorsEqual = true;
			for (int i = 0; i < ColorComponents.Length; ++i)
			{
				if (ColorComponents[i] != color.ColorComponents[i])
				{
					colorsEqual = false;
					break;
				}
			}
			return colorsEqual;
		}

		/// <summary>
		/// Returns the hash code for this color.
		/// </summary>
		/// <returns>Hash code for this color.</returns>
		public override int GetHashCode()
		{
			int p = 1;
			double n = 0.0;
			for (int i = 0; i < _c.Length; ++i)
			{
				// Powers of 10 weight the positions; equal colors always get equal hashes.
				n += _c[i] * p;
				p *= 10;
			}
			return n.GetHashCode();
		}

		internal override int WriteComponents(double[] values, int offset)
		{
			int colorComponentCount = _c.Length;
			Array.Copy(_c, 0, values, offset, colorComponentCount);
			return colorComponentCount;
		}

		/// <summary>
		/// Makes a copy of this PdfDeviceNColor object.
		/// </summary>
		/// <returns>Copy of this PdfDeviceNColor object.</returns>
		public override PdfColor Copy()
		{
			PdfDeviceNColor color = new PdfDeviceNColor(ColorSpace as PdfDeviceNColorSpace);
			// Goes through the setter, so it throws if the space's colorant count has changed
			// since this color was set.
			color.ColorComponents = new double[_c.Length];
			Array.Copy(_c, color.ColorComponents, _c.Length);

			return color;
		}
	}
}
