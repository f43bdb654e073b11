namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Upca Barcode eobject.
	/// </summary>
	public class PdfUpcaBarcode : PdfEanBarcode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfUpcaBarcode"/> class.
		/// </summary>
		public PdfUpcaBarcode() {}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfUpcaBarcode"/> class using the specified the specified data.
		/// </summary>
		/// <param name="data">The barcode data.</param>
		public PdfUpcaBarcode(string data) : base(data) {}

		protected override void Initialize()
		{
			base.Initialize();

			// Data is 11 digits. The check digit is drawn apart from the groups, which are encoded
			// as 6 and displayed as 5.
			separateCheckDigit = true;
			splitData = true;
			requiredLength = new int[] {11};
			groupEncodeCount = 6;
			groupDisplayCount = 5;
		}

		protected override string GetBarcodeText()
		{
			char[] checksums;
			checksums = null;
			string checks;
			checks = "";
			if (enableCheckSum)
			{
				checksums = GetCheckSumSymbols();
				// GetCheckSumSymbols is assumed non-null whenever enableCheckSum is set.
				checks += checksums[0];
			}

			return data + checks;
		}

		protected override string GetBarcodeSymbols()
		{
			string start;
			start = (this.startSymbol != 0 && showStartStopCharacters) ? new string(startSymbol, 1) : "";

			string stop;
			stop = (this.stopSymbol != 0 && this.showStartStopCharacters) ? new string(stopSymbol, 1) : "";

			string text;
			text = GetBarcodeText();

			string result;
			// A leading "0" is prepended to the text before encoding, so the base EAN logic sees a
			// 13-digit value.
			result = start + GetDataToEncode("0" + text) + stop;

			return result;
		}
	}
}
