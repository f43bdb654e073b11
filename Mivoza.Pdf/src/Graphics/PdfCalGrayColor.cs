/*
 * Holds one gray value in the range 0 to 1 for a PdfCalGrayColorSpace. Two instances are equal
 * only when their colour spaces are equal and their gray values match. WriteComponents fills
 * exactly one slot when PdfColor packs values for RGB conversion.
 */
using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	public class PdfCalGrayColor : PdfColor
	{
		private double gray;
		public PdfCalGrayColor(PdfCalGrayColorSpace colorSpace) : base(colorSpace) { }

		public double Gray
		{
			get
			{
				return gray;
			}

			set
			{
				// Both bounds are inclusive, so 0 and 1 are accepted.
				if (value < 0 || value > 1)
				{
					throw new System.ArgumentOutOfRangeException("Gray", "Gray cannot be less than 0 or greater than 1");
				}

				gray = value;
			}
		}

		public override bool Equals(object obj)
		{
			PdfCalGrayColor color;
			color = obj as PdfCalGrayColor;

			if (color == null)
			{
				return false;
			}

			if (ColorSpace.Equals(color.ColorSpace) == false)
			{
				return false;
			}

			return color.Gray == Gray;
		}

		public override int GetHashCode()
		{
			return gray.GetHashCode();
		}

		public override PdfColor Copy()
		{
			PdfCalGrayColor rColor;
			rColor = new PdfCalGrayColor((ColorSpace as PdfCalGrayColorSpace));

			rColor.Gray = Gray;

			return rColor;
		}

		internal override int WriteComponents(double[] components, int offset)
		{
			components[offset] = gray;
			// The return value is the number of slots written.
			return 1;
		}
	}
}
