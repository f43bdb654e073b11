using System;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions {
	/// <summary>
	/// Represents URI action.
	/// </summary>
	public class PdfUriAction : PdfAction {

		/// <summary>
		/// Initializes a new instance of the PdfUriAction class.
		/// </summary>
		public PdfUriAction() {
			CosAction[PdfNames.S] = PdfNames.URI;
		}

		/// <summary>
		/// Initializes a new instance of the PdfUriAction class.
		/// </summary>
		/// <param name="uri">URI.</param>
		public PdfUriAction(string uri)
			: this() {

			URI = uri;
		}

		internal PdfUriAction(PdfCosDictionary cosAction)
			: base(cosAction) {
		}

		/// <summary>
		/// Gets or sets URI.
		/// </summary>
		public string URI {
			get {
				string strURI = "";
				PdfCosString strDesURI = CosAction[PdfNames.URI] as PdfCosString;
				if (strDesURI != null) {
					if (strDesURI.BinaryValue != null) {
						strURI = Encoding.UTF8.GetString(strDesURI.BinaryValue, 0, strDesURI.BinaryValue.Length);
					}
					else {
						strURI = strDesURI.Value;
					}
				}
				return strURI;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("URI");
				}

				CosAction[PdfNames.URI] = new PdfCosString(value);
			}
		}

	}

}
