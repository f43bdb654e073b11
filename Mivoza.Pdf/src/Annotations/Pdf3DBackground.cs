using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies properties of a background that encloses a 3D artwork. 
	/// The background shall be rendered before the artwork.
	/// </summary>
	public class Pdf3DBackground
	{
		#region Constructors

		/// <summary>
		/// Initializes new instance of the Pdf3DBackground class.
		/// </summary>
		public Pdf3DBackground()
		{
			// The constructor writes every entry up front, so a new background is complete before
			// any property is set.
			cosDictionary = new PdfCosDictionaryContainer();

			cosDictionary[PdfNames.Subtype] = PdfNames.SC;
			cosDictionary[PdfNames.Type] = PdfNames._3DBG;
			cosDictionary[PdfNames.CS] = PdfNames.DeviceRGB;
			cosDictionary[PdfNames.EA] = new PdfCosBoolean(false);

			// Components are stored as fractions from 0 to 1, so 1 1 1 is white.
			var c = new PdfCosArray(new double[] { 1, 1, 1 });
			cosDictionary[PdfNames.C] = c;
		}

		/// <summary>
		/// This wraps an existing dictionary without adding defaults, so a background read from a
		/// document keeps its own entries.
		/// </summary>
		internal Pdf3DBackground(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
		}

		#endregion

		#region Fields

		private PdfCosDictionary cosDictionary;

		internal PdfCosDictionary CosDictionary
		{
			get { return cosDictionary; }
			set { cosDictionary = value; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the color to paint the rectangular background.
		/// </summary>
		public PdfRgbColor Color
		{
			get
			{
				PdfRgbColor result = null;
				var c = cosDictionary[PdfNames.C] as PdfCosArray;
				// An array that does not have exactly three components gives null rather than a
				// partial colour.
				if (c != null && c.Length == 3)
				{
					// Scales a 0–1 component back to 0–255 and rounds half up. For example, 0.5
					// gives 127.5 + 0.5 = 128 after truncation.
					var r = (byte)(c.GetElementAsNumber(0) * 255 + 0.5d);
					var g = (byte)(c.GetElementAsNumber(1) * 255 + 0.5d);
					var b = (byte)(c.GetElementAsNumber(2) * 255 + 0.5d);

					result = new PdfRgbColor(r, g, b);
				}

				return result;
			}
			set
			{
				if (value != null)
				{
					// The whole C entry is replaced by a new array rather than edited in place.
					var a = new PdfCosArray();
					a.Add(new PdfCosNumber((double)(value.R / 255d)));
					a.Add(new PdfCosNumber((double)(value.G / 255d)));
					a.Add(new PdfCosNumber((double)(value.B / 255d)));

					cosDictionary[PdfNames.C] = a;
				}
				else
					cosDictionary[PdfNames.C] = null;
			}
		}

		/// <summary>
		/// Gets or sets whether to extend the background rectangle infinitely in the view plane.
		/// Default value is false.
		/// </summary>
		public bool Extend
		{
			get { return cosDictionary.GetBoolValue(PdfNames.EA, false); }
			set { cosDictionary[PdfNames.EA] = new PdfCosBoolean(value); }
		}

		#endregion

		#region Methods
		#endregion
	}
}
