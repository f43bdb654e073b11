using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations {

	/// <summary>
	/// Represents base 3D entity.
	/// </summary>
	public abstract class Pdf3DEntity {

		PdfCosDictionary cosPage;

		/// <summary>
		/// Initializes a new instance of the Pdf3DEntity class.
		/// </summary>
		public Pdf3DEntity() {
			cosPage = new PdfCosDictionaryContainer();
		}

		internal Pdf3DEntity(PdfCosDictionary activeValues) {

			cosPage = activeValues;
		}

		internal PdfCosDictionary SplitPage {
			get { return cosPage; }
			set { cosPage = value; }
		}

	}

}
