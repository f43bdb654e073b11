using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Usps Free Information Mailing (FIM) barcode object.
	/// </summary>
	public class PdfUspsFimBarcode : Pdf1DBarcode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfUspsFimBarcode"/> class.
		/// </summary>
		public PdfUspsFimBarcode() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfUspsFimBarcode"/> class using the specified data.
		/// </summary>
		/// <param name="data">The barcode data.</param>
		public PdfUspsFimBarcode(string data) : base(data) { }

		/// <summary>
		/// FIM takes exactly one letter, A to D. It has no start, stop, checksum, text or gaps
		/// between characters. Base.Initialize is not called.
		/// </summary>
		protected override void Initialize()
		{
			startSymbol = '\0';
			stopSymbol = '\0';

			enableCheckSum = false;
			showCheckSum = false;

			allowedSymbols = "ABCD";
			requiredLength = new int[] {1};
			barcodeTextPosition = PdfBarcodeTextPosition.None;

			intercharacterGapSize = 0d;

			// Bar and space widths alternate, so patterns have odd lengths.
			previousUrl['A'] = new BarcodeCharacter('A', 0, new byte[] { 1, 1, 1, 5, 1, 5, 1, 1, 1 });
			previousUrl['B'] = new BarcodeCharacter('B', 1, new byte[] { 1, 3, 1, 1, 1, 3, 1, 1, 1, 3, 1 });
			previousUrl['C'] = new BarcodeCharacter('C', 2, new byte[] { 1, 1, 1, 3, 1, 3, 1, 3, 1, 1, 1 });
			previousUrl['D'] = new BarcodeCharacter('D', 3, new byte[] { 1, 1, 1, 1, 1, 3, 1, 3, 1, 1, 1, 1, 1 });
		}
	}
}
