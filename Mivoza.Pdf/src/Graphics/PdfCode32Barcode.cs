/*
 * Builds a Code 32 barcode on top of the Code 39 base class. Eight decimal digits get a computed
 * check digit, and the resulting nine-digit number is rewritten in base 32 as six symbols from a
 * 32-character alphabet. Those symbols take Code 39 bar patterns, with asterisks as start and
 * stop. GetBarcodeSymbols calls GetCheckSumSymbols and then GetDataToEncode, and the readable text
 * gets an "A" prefix.
 */
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	public class PdfCode32Barcode : PdfCode39Barcode
	{
		#region Members

		string code32Alphabet = "0123456789BCDFGHJKLMNPQRSTUVWXYZ";

		#endregion

		#region Constructors

		public PdfCode32Barcode()
		{
		}

		public PdfCode32Barcode(string data)
		{
			Data = data;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Limits input to eight decimal digits and fills the symbol table. Each letter's value
		/// equals its index in code32Alphabet.
		/// </summary>
		protected override void Initialize()
		{
			startSymbol = '*';
			stopSymbol = '*';
			wideToNarrowRatio = 3d;
			allowedSymbols = "0123456789";
			requiredLength = new int[] { 8 };
			showCheckSum = true;
			previousUrl['0'] = new BarcodeSymbolInfo('0', 0, new byte[] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
			previousUrl['1'] = new BarcodeSymbolInfo('1', 1, new byte[] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
			previousUrl['2'] = new BarcodeSymbolInfo('2', 2, new byte[] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
			previousUrl['3'] = new BarcodeSymbolInfo('3', 3, new byte[] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
			previousUrl['4'] = new BarcodeSymbolInfo('4', 4, new byte[] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
			previousUrl['5'] = new BarcodeSymbolInfo('5', 5, new byte[] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
			previousUrl['6'] = new BarcodeSymbolInfo('6', 6, new byte[] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
			previousUrl['7'] = new BarcodeSymbolInfo('7', 7, new byte[] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
			previousUrl['8'] = new BarcodeSymbolInfo('8', 8, new byte[] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
			previousUrl['9'] = new BarcodeSymbolInfo('9', 9, new byte[] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
			previousUrl['B'] = new BarcodeSymbolInfo('B', 10, new byte[] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
			previousUrl['C'] = new BarcodeSymbolInfo('C', 11, new byte[] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
			previousUrl['D'] = new BarcodeSymbolInfo('D', 12, new byte[] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
			previousUrl['F'] = new BarcodeSymbolInfo('F', 13, new byte[] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
			previousUrl['G'] = new BarcodeSymbolInfo('G', 14, new byte[] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
			previousUrl['H'] = new BarcodeSymbolInfo('H', 15, new byte[] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
			previousUrl['J'] = new BarcodeSymbolInfo('J', 16, new byte[] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
			previousUrl['K'] = new BarcodeSymbolInfo('K', 17, new byte[] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
			previousUrl['L'] = new BarcodeSymbolInfo('L', 18, new byte[] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
			previousUrl['M'] = new BarcodeSymbolInfo('M', 19, new byte[] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
			previousUrl['N'] = new BarcodeSymbolInfo('N', 20, new byte[] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
			previousUrl['P'] = new BarcodeSymbolInfo('P', 21, new byte[] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
			previousUrl['Q'] = new BarcodeSymbolInfo('Q', 22, new byte[] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
			previousUrl['R'] = new BarcodeSymbolInfo('R', 23, new byte[] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
			previousUrl['S'] = new BarcodeSymbolInfo('S', 24, new byte[] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
			previousUrl['T'] = new BarcodeSymbolInfo('T', 25, new byte[] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
			previousUrl['U'] = new BarcodeSymbolInfo('U', 26, new byte[] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
			previousUrl['V'] = new BarcodeSymbolInfo('V', 27, new byte[] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
			previousUrl['W'] = new BarcodeSymbolInfo('W', 28, new byte[] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
			previousUrl['X'] = new BarcodeSymbolInfo('X', 29, new byte[] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
			previousUrl['Y'] = new BarcodeSymbolInfo('Y', 30, new byte[] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
			previousUrl['Z'] = new BarcodeSymbolInfo('Z', 31, new byte[] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
			previousUrl['*'] = new BarcodeSymbolInfo('*', 0, new byte[] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
		}

		protected internal override char[] GetCheckSumSymbols()
		{
			// Subtracting 48 turns an ASCII digit into its value, so data must hold at least eight
			// digit characters or indexing throws. Digits in the 1st, 3rd, 5th and 7th places are
			// added as they are. The others are doubled, and the two digits of each product are
			// added. For "12345678": 1+3+5+7 = 16; the doubles 4, 8, 12, 16 give 4+8+1+2+1+6 = 22;
			// (16+22) % 10 = 8.
			int digit1 = data[0] - 48;
			int doubledDigit2 = 2 * (data[1] - 48);
			int digit3 = data[2] - 48;
			int doubledDigit4 = 2 * (data[3] - 48);
			int digit5 = data[4] - 48;
			int doubledDigit6 = 2 * (data[5] - 48);
			int digit7 = data[6] - 48;
			int doubledDigit8 = 2 * (data[7] - 48);
			int doubledSum = doubledDigit2 / 10 + doubledDigit4 / 10 + doubledDigit6 / 10 + doubledDigit8 / 10 + doubledDigit2 % 10 + doubledDigit4 % 10 + doubledDigit6 % 10 + doubledDigit8 % 10;
			int evenSum = digit1 + digit3 + digit5 + digit7;
			int checkDigit = (doubledSum + evenSum) % 10;
			return new char[] { (char)(checkDigit + 48) };
		}

		protected override string GetBarcodeSymbols()
		{
			// A start or stop character is left out when its symbol is '\0' or when
			// showStartStopCharacters is false.
			string startChar = (startSymbol == '\0') || (!showStartStopCharacters) ? "" : new string(startSymbol, 1);
			string stopChar = (stopSymbol == '\0') || (!showStartStopCharacters) ? "" : new string(stopSymbol, 1);

			char[] checkSum = null;
			string checkSumString = "";

			// In this method the check digit is always computed. It does not depend on
			// showCheckSum.
			checkSum = GetCheckSumSymbols();

			if (checkSum != null)
			{
				for (int i = 0; i < checkSum.Length; i++)
					checkSumString += checkSum[i];
			}

			// The check digit is added before the base-32 conversion, so it is carried inside the
			// six symbols and not as a separate symbol. For example, "12345678" becomes 123456788.
			string barcodeSymbols = startChar + GetDataToEncode(data + checkSumString) + stopChar;

			return barcodeSymbols;
		}

		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder symbols = new StringBuilder();
			// Nine digits are at most 999999999, which fits in an int and is below 32^6
			// (1073741824). Six base-32 symbols therefore always suffice. A string that is not a
			// number makes int.Parse throw.
			int dataInt = int.Parse(originalData);

			// Each remainder (0 to 31) is inserted at the front, so the most significant symbol
			// comes first. For example, 123 gives 3 remainder 27, which becomes "3V", and the
			// method returns "00003V".
			while (dataInt != 0)
			{
				int remainder = dataInt % 32;
				dataInt /= 32;

				symbols.Insert(0, code32Alphabet[remainder].ToString());
			}

			// The symbols are padded on the left with "0" to exactly six. An input of
			// zero returns "000000".
			return symbols.ToString().PadLeft(6, '0');
		}

		protected override string GetBarcodeText()
		{
			// The readable text is the base class text with "A" in front.
			return "A" + base.GetBarcodeText();
		}

		#endregion
	}
}
