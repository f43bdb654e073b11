using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	public abstract partial class PdfColor
	{
		private PdfColorSpace colorSpace;

		/// <summary>
		/// Every colour must have a colour space. Null throws at construction.
		/// </summary>
		public PdfColor(PdfColorSpace colorSpace)
		{
			if (colorSpace == null)
			{
				throw new ArgumentNullException ("colorSpace", "colorSpace cannot be null.");
			}

			this.colorSpace = colorSpace;
		}

		public PdfColorSpace ColorSpace
		{
			get
			{
				return this.colorSpace;
			}
		}

		internal double[] Components
		{
			get
			{
				double[] components;
				// The array is sized from the colour space's component count, so WriteComponents
				// must not write more values than that.
				components = new double[this.colorSpace.ColorComponentCount];
				WriteComponents(components, 0);

				return components;
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Always returns false.
		/// </summary>
		internal bool MatchesComponents(double[] components)
		{
			return false;
		}

		public virtual PdfRgbColor ToRgbColor()
		{
			return colorSpace.ToRgbColor(Components);
		}
	}
}
