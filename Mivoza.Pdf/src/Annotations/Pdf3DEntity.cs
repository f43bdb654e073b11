using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations {

	/// <summary>
	/// Represents base 3D entity.
	/// </summary>
	public abstract class Pdf3DEntity {

		PdfCosDictionary cosDictionary;

		/// <summary>
		/// Initializes a new instance of the Pdf3DEntity class.
		/// </summary>
		public Pdf3DEntity() {
			cosDictionary = new PdfCosDictionaryContainer();
		}

		internal Pdf3DEntity(PdfCosDictionary cosDictionary) {

			this.cosDictionary = cosDictionary;
		}

		internal PdfCosDictionary CosDictionary {
			get { return cosDictionary; }
			set { cosDictionary = value; }
		}

	}

}
