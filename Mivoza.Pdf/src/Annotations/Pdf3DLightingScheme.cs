/*
 * Wraps a PDF dictionary holding a 3D lighting scheme and exposes its Subtype entry as a
 * Pdf3DLightingStyle value. The public constructor builds a new dictionary and writes the Artwork
 * style into it. The internal constructor adopts an existing dictionary, so Style changes write
 * straight into that object.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Specifies properties of a lighting scheme.
	/// </summary>
	public class Pdf3DLightingScheme
	{
		#region Constructors

		/// <summary>
		/// Initializes new instance of the Pdf3DLightingScheme class.
		/// </summary>
		public Pdf3DLightingScheme()
		{
			cosDictionary = new PdfCosDictionary();
			// Goes through the Style setter so the new dictionary holds an explicit Subtype name
			// instead of relying on the getter's default.
			Style = Pdf3DLightingStyle.Artwork;
		}

		internal Pdf3DLightingScheme(PdfCosDictionary cosDictionary)
		{
			// No defaults are written here; a missing Subtype still reads back as Artwork through
			// the getter.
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
		///Gets or sets the lighting style. 
		/// Default value is Pdf3DLightingStyle.Artwork.
		/// </summary>
		public Pdf3DLightingStyle Style
		{
			get
			{
				Pdf3DLightingStyle result = Pdf3DLightingStyle.Artwork;
				string val = cosDictionary.GetStringValue(PdfNames.Subtype, PdfNames.Artwork);
				// A name not matched by any branch leaves result at Artwork, so unknown subtypes
				// read back as Artwork instead of failing.
				if (val == PdfNames.Artwork) result = Pdf3DLightingStyle.Artwork;
				else if (val == PdfNames.None) result = Pdf3DLightingStyle.None;
				else if (val == PdfNames.White) result = Pdf3DLightingStyle.White;
				else if (val == PdfNames.Day) result = Pdf3DLightingStyle.Day;
				else if (val == PdfNames.Night) result = Pdf3DLightingStyle.Night;
				else if (val == PdfNames.Hard) result = Pdf3DLightingStyle.Hard;
				else if (val == PdfNames.Primary) result = Pdf3DLightingStyle.Primary;
				else if (val == PdfNames.Blue) result = Pdf3DLightingStyle.Blue;
				else if (val == PdfNames.Red) result = Pdf3DLightingStyle.Red;
				else if (val == PdfNames.Cube) result = Pdf3DLightingStyle.Cube;
				else if (val == PdfNames.CAD) result = Pdf3DLightingStyle.CAD;
				else if (val == PdfNames.Headlamp) result = Pdf3DLightingStyle.Headlamp;

				return result;
			}
			set
			{
				// Builds the name from the enum member's text, for example
				// Pdf3DLightingStyle.Night becomes /Night. Reading the value back depends on these
				// spellings matching the PdfNames constants the getter compares against.
				cosDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
			}
		}

		#endregion

		#region Methods
		#endregion
	}
}
