using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations {


	/// <summary>
	/// Represents 3D animation dictionary.
	/// </summary>
	public class Pdf3DAnimation {

		/// <summary>
		/// Initializes a new instance of the Pdf3DAnimation class.
		/// </summary>
		public Pdf3DAnimation() {
			cosAnimation = new PdfCosDictionaryContainer();
			cosAnimation[PdfNames.Type] = PdfNames._3DAnimationStyle;
			cosAnimation[PdfNames.Subtype] = PdfNames.None;
			cosAnimation[PdfNames.TM] = new PdfCosNumber(1);
		}

		internal Pdf3DAnimation(PdfCosDictionary cosDictionary) {

			cosAnimation = cosDictionary;
		}

		PdfCosDictionary cosAnimation;

		internal PdfCosDictionary CosDictionary {
			get { return cosAnimation; }
			set { cosAnimation = value; }
		}

		/// <summary>
		/// Gets or sets animation style.
		/// </summary>
		public Pdf3DAnimationStyle Style {
			get {
				Pdf3DAnimationStyle style = Pdf3DAnimationStyle.None;
				string sty = cosAnimation.GetStringValue("/Subtype", "/None");

				if (sty == "/None") {
					style = Pdf3DAnimationStyle.None;
				}
				else if (sty == "/Linear") {
					style = Pdf3DAnimationStyle.Linear;
				}
				else if (sty == "/Oscillating") {
					style = Pdf3DAnimationStyle.Oscillating;
				}

				return style;
			}
			set {
				cosAnimation[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
			}
		}

		/// <summary>
		/// Gets or sets play count.
		/// </summary>
		public int PlayCount {
			get {
				return cosAnimation.GetIntValue("/PC", 0);
			}
			set {
				cosAnimation[PdfNames.PC] = new PdfCosNumber(value);
			}
		}

		/// <summary>
		/// Gets or sets play time multiplier.
		/// </summary>
		public double TimeMultiplier {
			get {
				return cosAnimation.GetNumberValue("/TM", 1);
			}
			set {
				if (value <= 0) { value = 1; }
				cosAnimation[PdfNames.TM] = new PdfCosNumber(value);
			}
		}

	}

}
