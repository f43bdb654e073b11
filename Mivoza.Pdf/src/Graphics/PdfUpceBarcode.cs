/*
 * Builds a 7-digit EAN-family barcode whose first digit must be 0 or 1. ExpandToUpca turns the
 * seven digits into an 11-digit string, and the check digit is computed from that string. The
 * check digit and the first digit together select a row of parityTable. GetDataToEncode then
 * offsets each of the last six digits by that row's values before the symbols are looked up.
 */
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Upce Barcode eobject.
	/// </summary>
	public class PdfUpceBarcode : PdfEanBarcode
	{
		/// <summary>
		/// Twenty rows of six offsets each: rows 0 to 9 serve a leading '0' and rows 10 to 19 serve
		/// a leading '1'.
		/// </summary>
		private byte[][] parityTable;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfUpceBarcode"/> class.
		/// </summary>
		public PdfUpceBarcode() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfUpceBarcode"/> class using the specified the specified data.
		/// </summary>
		/// <param name="data">The barcode data.</param>
		public PdfUpceBarcode(string data) : base(data) { }

		protected override void Initialize()
		{
			base.Initialize();

			separateCheckDigit = true;
			splitData = false;
			// Seven digits: the first digit followed by six data digits.
			requiredLength = new int[] { 7 };

			parityTable = new byte[20][];
			parityTable[0] = new byte[] { 16, 16, 16, 00, 00, 00 };
			parityTable[1] = new byte[] { 16, 16, 00, 16, 00, 00 };
			parityTable[2] = new byte[] { 16, 16, 00, 00, 16, 00 };
			parityTable[3] = new byte[] { 16, 16, 00, 00, 00, 16 };
			parityTable[4] = new byte[] { 16, 00, 16, 16, 00, 00 };
			parityTable[5] = new byte[] { 16, 00, 00, 16, 16, 00 };
			parityTable[6] = new byte[] { 16, 00, 00, 00, 16, 16 };
			parityTable[7] = new byte[] { 16, 00, 16, 00, 16, 00 };
			parityTable[8] = new byte[] { 16, 00, 16, 00, 00, 16 };
			parityTable[9] = new byte[] { 16, 00, 00, 16, 00, 16 };
			parityTable[10] = new byte[] { 00, 00, 00, 16, 16, 16 };
			parityTable[11] = new byte[] { 00, 00, 16, 00, 16, 16 };
			parityTable[12] = new byte[] { 00, 00, 16, 16, 00, 16 };
			parityTable[13] = new byte[] { 00, 00, 16, 16, 16, 00 };
			parityTable[14] = new byte[] { 00, 16, 00, 00, 16, 16 };
			parityTable[15] = new byte[] { 00, 16, 16, 00, 00, 16 };
			parityTable[16] = new byte[] { 00, 16, 16, 16, 00, 00 };
			parityTable[17] = new byte[] { 00, 16, 00, 16, 00, 16 };
			parityTable[18] = new byte[] { 00, 16, 00, 16, 16, 00 };
			parityTable[19] = new byte[] { 00, 16, 16, 00, 16, 00 };

			previousUrl['\u00FF'] = new EanBarcodeSymbol('\u00FF', 0, new byte[] { 00, 1, 1, 1, 1, 1, 1 });
		}

		protected override string GetBarcodeText()
		{
			string activeData;
			// The check digit comes from the expanded form, but the text shows the original seven
			// digits followed by the check digit.
			activeData = ExpandToUpca(data);

			char[] checksums;
			checksums = GetCheckSumSymbols(activeData);

			string checks;
			checks = new string(checksums);

			return data + checks;
		}

		protected override string GetBarcodeSymbols()
		{
			string start;
			start = (this.startSymbol != 0 && showStartStopCharacters) ? new string(startSymbol, 1) : "";

			string stop;
			stop = (this.stopSymbol != 0 && this.showStartStopCharacters) ? new string(stopSymbol, 1) : "";

			string result;
			// The first digit is left out of the bars; it only affects the parity row chosen in
			// GetDataToEncode.
			result = start + GetDataToEncode(data.Substring(1)) + stop;

			return result;
		}

		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder stringBuilder;
			stringBuilder = new StringBuilder();

			string activeData;
			// The parity row comes from the data field, not from originalData, so the result
			// depends on data as well as on the argument.
			activeData = ExpandToUpca(data);

			char[] checksums;
			checksums = GetCheckSumSymbols(activeData);

			int checksum;
			checksum = (int)checksums[0] - 48;

			// Example: check digit 4 with a leading '0' selects row 4; with a leading '1' it
			// selects row 14.
			checksum = (int)data[0] == 48 ? checksum : (checksum + 10);

			byte[] pattern;
			pattern = parityTable[checksum];

			// The row has six entries, so originalData must be at most six characters long;
			// GetBarcodeSymbols passes exactly six.
			for (int i = 0; i < originalData.Length; i += 1)
			{
				int c;

				c = originalData[i] - 48;

				byte movementValue;
				movementValue = pattern[i];
				// Each output character code is the digit value plus 0 or 16, so it falls in 0 to
				// 9 or in 16 to 25.
				stringBuilder.Append((char)(c + movementValue));
			}

			return stringBuilder.ToString();
		}

		private string ExpandToUpca(string activeValues)
		{
			string tmp;
			tmp = "";

			// The seventh character picks the layout, and every branch yields ten characters.
			// Example: "0123450" ends in '0', so tmp = "12" + "0" + "0000" + "345" and the method
			// returns "01200000345". Input shorter than seven characters throws.
			if (activeValues[6] == '0' || activeValues[6] == '1' || activeValues[6] == '2')
			{
				tmp = activeValues.Substring(1, 2) + activeValues.Substring(6, 1) + "0000" + activeValues.Substring(3, 3);
			}

			if (activeValues[6] == '3')
			{
				tmp = activeValues.Substring(1, 3) + "00000" + activeValues.Substring(4, 2);
			}

			if (activeValues[6] == '4')
			{
				tmp = activeValues.Substring(1, 4) + "00000" + activeValues.Substring(5, 1);
			}

			if (activeValues[6] == '5' || activeValues[6] == '6' || activeValues[6] == '7' || activeValues[6] == '8' || activeValues[6] == '9')
			{
				tmp = activeValues.Substring(1, 5) + "0000" + activeValues.Substring(6, 1);
			}

			// If the seventh character is not a digit, no branch runs and only the first character
			// is returned.
			return activeValues.Substring(0, 1) + tmp;
		}

		internal protected override bool ValidateData(string rawData)
		{
			bool baseResult;

			baseResult = base.ValidateData(rawData);

			// rawData[0] is read only after the base check passes, because && short-circuits.
			if (baseResult && (rawData[0] != '0' && rawData[0] != '1'))
			{
				baseResult = false;
			}

			return baseResult;
		}
	}
}
