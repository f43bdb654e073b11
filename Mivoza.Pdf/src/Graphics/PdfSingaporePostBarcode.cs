namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Singapore postal barcode object.
	/// </summary>
	public class PdfSingaporePostBarcode : PdfRm4sccBarcode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSingaporePostBarcode"/> class.
		/// </summary>
		public PdfSingaporePostBarcode() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSingaporePostBarcode"/> class using the specified data.
		/// </summary>
		/// <param name="data">The barcode data.</param>
		public PdfSingaporePostBarcode(string data) : base(data) {}
	}
}
