/*
 * Encodes digit strings as interleaved 2 of 5 barcode symbols by overriding three members of
 * PdfCode25Barcode. Initialize fills the base's start, stop, allowed-symbol and spacing settings
 * and the previousUrl table. That table maps each character code from 0 to 99, plus the start and
 * stop codes, to a BarcodeSymbolInfo holding its pattern. GetBarcodeSymbols appends any checksum
 * characters to data, passes the result to GetDataToEncode, and wraps it in start and stop
 * characters when they are shown. GetDataToEncode turns each pair of decimal digits into one
 * character whose code, 0 to 99, is a key of previousUrl.
 */
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the 1D interleaved 2 of 5 barcode type.
	/// </summary>
	public class PdfCode25InterleavedBarcode : PdfCode25Barcode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCode25InterleavedBarcode"/> class.
		/// </summary>
		public PdfCode25InterleavedBarcode()
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCode25InterleavedBarcode"/> class.
		/// </summary>
		/// <param name="data">The data to encode in the barcode.</param>
		public PdfCode25InterleavedBarcode(string data) : base(data)
		{
		}

		/// <summary>
		/// Initializes barcode encoding elements.
		/// </summary>
		protected override void Initialize()
		{
			// 0xfe and 0xff lie outside the 0 to 99 range that GetDataToEncode produces from digit
			// pairs, so the start and stop entries added at the end of this method cannot share a
			// key with a data pair.
			startSymbol = (char)0xfe;
			stopSymbol = (char)0xff;
			// Only decimal digits are listed, and GetDataToEncode relies on the data being digit
			// pairs that int.Parse accepts.
			allowedSymbols = "0123456789";
			intercharacterGapSize = 0;
			wideToNarrowRatio = 3;
			
			// Each entry is keyed by the character whose code equals the pair value and passes
			// that same value as the second argument, with a ten-entry pattern of 1s and 2s. For
			// example, the pair "47" becomes (char)47, which is '/', and the '/' entry below
			// carries 47.
			previousUrl['\x00'] = new BarcodeSymbolInfo('\x00', 0, new byte[] { 1, 1, 1, 1, 2, 2, 2, 2, 1, 1 });
			previousUrl['\x01'] = new BarcodeSymbolInfo('\x01', 1, new byte[] { 1, 2, 1, 1, 2, 1, 2, 1, 1, 2 });
			previousUrl['\x02'] = new BarcodeSymbolInfo('\x02', 2, new byte[] { 1, 1, 1, 2, 2, 1, 2, 1, 1, 2 });
			previousUrl['\x03'] = new BarcodeSymbolInfo('\x03', 3, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1, 1, 1 });
			previousUrl['\x04'] = new BarcodeSymbolInfo('\x04', 4, new byte[] { 1, 1, 1, 1, 2, 2, 2, 1, 1, 2 });
			previousUrl['\x05'] = new BarcodeSymbolInfo('\x05', 5, new byte[] { 1, 2, 1, 1, 2, 2, 2, 1, 1, 1 });
			previousUrl['\x06'] = new BarcodeSymbolInfo('\x06', 6, new byte[] { 1, 1, 1, 2, 2, 2, 2, 1, 1, 1 });
			previousUrl['\x07'] = new BarcodeSymbolInfo('\x07', 7, new byte[] { 1, 1, 1, 1, 2, 1, 2, 2, 1, 2 });
			previousUrl['\x08'] = new BarcodeSymbolInfo('\x08', 8, new byte[] { 1, 2, 1, 1, 2, 1, 2, 2, 1, 1 });
			previousUrl['\x09'] = new BarcodeSymbolInfo('\x09', 9, new byte[] { 1, 1, 1, 2, 2, 1, 2, 2, 1, 1 });
			previousUrl['\x0a'] = new BarcodeSymbolInfo('\x0a', 10, new byte[] { 2, 1, 1, 1, 1, 2, 1, 2, 2, 1 });
			previousUrl['\x0b'] = new BarcodeSymbolInfo('\x0b', 11, new byte[] { 2, 2, 1, 1, 1, 1, 1, 1, 2, 2 });
			previousUrl['\x0c'] = new BarcodeSymbolInfo('\x0c', 12, new byte[] { 2, 1, 1, 2, 1, 1, 1, 1, 2, 2 });
			previousUrl['\x0d'] = new BarcodeSymbolInfo('\x0d', 13, new byte[] { 2, 2, 1, 2, 1, 1, 1, 1, 2, 1 });
			previousUrl['\x0e'] = new BarcodeSymbolInfo('\x0e', 14, new byte[] { 2, 1, 1, 1, 1, 2, 1, 1, 2, 2 });
			previousUrl['\x0f'] = new BarcodeSymbolInfo('\x0f', 15, new byte[] { 2, 2, 1, 1, 1, 2, 1, 1, 2, 1 });
			previousUrl['\x10'] = new BarcodeSymbolInfo('\x10', 16, new byte[] { 2, 1, 1, 2, 1, 2, 1, 1, 2, 1 });
			previousUrl['\x11'] = new BarcodeSymbolInfo('\x11', 17, new byte[] { 2, 1, 1, 1, 1, 1, 1, 2, 2, 2 });
			previousUrl['\x12'] = new BarcodeSymbolInfo('\x12', 18, new byte[] { 2, 2, 1, 1, 1, 1, 1, 2, 2, 1 });
			previousUrl['\x13'] = new BarcodeSymbolInfo('\x13', 19, new byte[] { 2, 1, 1, 2, 1, 1, 1, 2, 2, 1 });
			previousUrl['\x14'] = new BarcodeSymbolInfo('\x14', 20, new byte[] { 1, 1, 2, 1, 1, 2, 1, 2, 2, 1 });
			previousUrl['\x15'] = new BarcodeSymbolInfo('\x15', 21, new byte[] { 1, 2, 2, 1, 1, 1, 1, 1, 2, 2 });
			previousUrl['\x16'] = new BarcodeSymbolInfo('\x16', 22, new byte[] { 1, 1, 2, 2, 1, 1, 1, 1, 2, 2 });
			previousUrl['\x17'] = new BarcodeSymbolInfo('\x17', 23, new byte[] { 1, 2, 2, 2, 1, 1, 1, 1, 2, 1 });
			previousUrl['\x18'] = new BarcodeSymbolInfo('\x18', 24, new byte[] { 1, 1, 2, 1, 1, 2, 1, 1, 2, 2 });
			previousUrl['\x19'] = new BarcodeSymbolInfo('\x19', 25, new byte[] { 1, 2, 2, 1, 1, 2, 1, 1, 2, 1 });
			previousUrl['\x1a'] = new BarcodeSymbolInfo('\x1a', 26, new byte[] { 1, 1, 2, 2, 1, 2, 1, 1, 2, 1 });
			previousUrl['\x1b'] = new BarcodeSymbolInfo('\x1b', 27, new byte[] { 1, 1, 2, 1, 1, 1, 1, 2, 2, 2 });
			previousUrl['\x1c'] = new BarcodeSymbolInfo('\x1c', 28, new byte[] { 1, 2, 2, 1, 1, 1, 1, 2, 2, 1 });
			previousUrl['\x1d'] = new BarcodeSymbolInfo('\x1d', 29, new byte[] { 1, 1, 2, 2, 1, 1, 1, 2, 2, 1 });
			previousUrl['\x1e'] = new BarcodeSymbolInfo('\x1e', 30, new byte[] { 2, 1, 2, 1, 1, 2, 1, 2, 1, 1 });
			previousUrl['\x1f'] = new BarcodeSymbolInfo('\x1f', 31, new byte[] { 2, 2, 2, 1, 1, 1, 1, 1, 1, 2 });
			// From here the keys are written as printable characters, but they are still
			// consecutive codes from 32 upward, and ' ' is code 32, matching the value beside it.
			previousUrl[' '] = new BarcodeSymbolInfo(' ', 32, new byte[] { 2, 1, 2, 2, 1, 1, 1, 1, 1, 2 });
			previousUrl['!'] = new BarcodeSymbolInfo('!', 33, new byte[] { 2, 2, 2, 2, 1, 1, 1, 1, 1, 1 });
			previousUrl['\"'] = new BarcodeSymbolInfo('\"', 34, new byte[] { 2, 1, 2, 1, 1, 2, 1, 1, 1, 2 });
			previousUrl['#'] = new BarcodeSymbolInfo('#', 35, new byte[] { 2, 2, 2, 1, 1, 2, 1, 1, 1, 1 });
			previousUrl['$'] = new BarcodeSymbolInfo('$', 36, new byte[] { 2, 1, 2, 2, 1, 2, 1, 1, 1, 1 });
			previousUrl['%'] = new BarcodeSymbolInfo('%', 37, new byte[] { 2, 1, 2, 1, 1, 1, 1, 2, 1, 2 });
			previousUrl['&'] = new BarcodeSymbolInfo('&', 38, new byte[] { 2, 2, 2, 1, 1, 1, 1, 2, 1, 1 });
			previousUrl['\''] = new BarcodeSymbolInfo('\'', 39, new byte[] { 2, 1, 2, 2, 1, 1, 1, 2, 1, 1 });
			previousUrl['('] = new BarcodeSymbolInfo('(', 40, new byte[] { 1, 1, 1, 1, 2, 2, 1, 2, 2, 1 });
			previousUrl[')'] = new BarcodeSymbolInfo(')', 41, new byte[] { 1, 2, 1, 1, 2, 1, 1, 1, 2, 2 });
			previousUrl['*'] = new BarcodeSymbolInfo('*', 42, new byte[] { 1, 1, 1, 2, 2, 1, 1, 1, 2, 2 });
			previousUrl['+'] = new BarcodeSymbolInfo('+', 43, new byte[] { 1, 2, 1, 2, 2, 1, 1, 1, 2, 1 });
			previousUrl[','] = new BarcodeSymbolInfo(',', 44, new byte[] { 1, 1, 1, 1, 2, 2, 1, 1, 2, 2 });
			previousUrl['-'] = new BarcodeSymbolInfo('-', 45, new byte[] { 1, 2, 1, 1, 2, 2, 1, 1, 2, 1 });
			previousUrl['.'] = new BarcodeSymbolInfo('.', 46, new byte[] { 1, 1, 1, 2, 2, 2, 1, 1, 2, 1 });
			previousUrl['/'] = new BarcodeSymbolInfo('/', 47, new byte[] { 1, 1, 1, 1, 2, 1, 1, 2, 2, 2 });
			previousUrl['0'] = new BarcodeSymbolInfo('0', 48, new byte[] { 1, 2, 1, 1, 2, 1, 1, 2, 2, 1 });
			previousUrl['1'] = new BarcodeSymbolInfo('1', 49, new byte[] { 1, 1, 1, 2, 2, 1, 1, 2, 2, 1 });
			previousUrl['2'] = new BarcodeSymbolInfo('2', 50, new byte[] { 2, 1, 1, 1, 2, 2, 1, 2, 1, 1 });
			previousUrl['3'] = new BarcodeSymbolInfo('3', 51, new byte[] { 2, 2, 1, 1, 2, 1, 1, 1, 1, 2 });
			previousUrl['4'] = new BarcodeSymbolInfo('4', 52, new byte[] { 2, 1, 1, 2, 2, 1, 1, 1, 1, 2 });
			previousUrl['5'] = new BarcodeSymbolInfo('5', 53, new byte[] { 2, 2, 1, 2, 2, 1, 1, 1, 1, 1 });
			previousUrl['6'] = new BarcodeSymbolInfo('6', 54, new byte[] { 2, 1, 1, 1, 2, 2, 1, 1, 1, 2 });
			previousUrl['7'] = new BarcodeSymbolInfo('7', 55, new byte[] { 2, 2, 1, 1, 2, 2, 1, 1, 1, 1 });
			previousUrl['8'] = new BarcodeSymbolInfo('8', 56, new byte[] { 2, 1, 1, 2, 2, 2, 1, 1, 1, 1 });
			previousUrl['9'] = new BarcodeSymbolInfo('9', 57, new byte[] { 2, 1, 1, 1, 2, 1, 1, 2, 1, 2 });
			previousUrl[':'] = new BarcodeSymbolInfo(':', 58, new byte[] { 2, 2, 1, 1, 2, 1, 1, 2, 1, 1 });
			previousUrl[';'] = new BarcodeSymbolInfo(';', 59, new byte[] { 2, 1, 1, 2, 2, 1, 1, 2, 1, 1 });
			previousUrl['<'] = new BarcodeSymbolInfo('<', 60, new byte[] { 1, 1, 2, 1, 2, 2, 1, 2, 1, 1 });
			previousUrl['='] = new BarcodeSymbolInfo('=', 61, new byte[] { 1, 2, 2, 1, 2, 1, 1, 1, 1, 2 });
			previousUrl['>'] = new BarcodeSymbolInfo('>', 62, new byte[] { 1, 1, 2, 2, 2, 1, 1, 1, 1, 2 });
			previousUrl['?'] = new BarcodeSymbolInfo('?', 63, new byte[] { 1, 2, 2, 2, 2, 1, 1, 1, 1, 1 });
			// '\x40' is the key '@' written as an escape, so the key and the first argument name
			// the same character, as with '\x5b' to '\x60' below.
			previousUrl['\x40'] = new BarcodeSymbolInfo('@', 64, new byte[] { 1, 1, 2, 1, 2, 2, 1, 1, 1, 2 });
			previousUrl['A'] = new BarcodeSymbolInfo('A', 65, new byte[] { 1, 2, 2, 1, 2, 2, 1, 1, 1, 1 });
			previousUrl['B'] = new BarcodeSymbolInfo('B', 66, new byte[] { 1, 1, 2, 2, 2, 2, 1, 1, 1, 1 });
			previousUrl['C'] = new BarcodeSymbolInfo('C', 67, new byte[] { 1, 1, 2, 1, 2, 1, 1, 2, 1, 2 });
			previousUrl['D'] = new BarcodeSymbolInfo('D', 68, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2, 1, 1 });
			previousUrl['E'] = new BarcodeSymbolInfo('E', 69, new byte[] { 1, 1, 2, 2, 2, 1, 1, 2, 1, 1 });
			previousUrl['F'] = new BarcodeSymbolInfo('F', 70, new byte[] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 1 });
			previousUrl['G'] = new BarcodeSymbolInfo('G', 71, new byte[] { 1, 2, 1, 1, 1, 1, 2, 1, 2, 2 });
			previousUrl['H'] = new BarcodeSymbolInfo('H', 72, new byte[] { 1, 1, 1, 2, 1, 1, 2, 1, 2, 2 });
			previousUrl['I'] = new BarcodeSymbolInfo('I', 73, new byte[] { 1, 2, 1, 2, 1, 1, 2, 1, 2, 1 });
			previousUrl['J'] = new BarcodeSymbolInfo('J', 74, new byte[] { 1, 1, 1, 1, 1, 2, 2, 1, 2, 2 });
			previousUrl['K'] = new BarcodeSymbolInfo('K', 75, new byte[] { 1, 2, 1, 1, 1, 2, 2, 1, 2, 1 });
			previousUrl['L'] = new BarcodeSymbolInfo('L', 76, new byte[] { 1, 1, 1, 2, 1, 2, 2, 1, 2, 1 });
			previousUrl['M'] = new BarcodeSymbolInfo('M', 77, new byte[] { 1, 1, 1, 1, 1, 1, 2, 2, 2, 2 });
			previousUrl['N'] = new BarcodeSymbolInfo('N', 78, new byte[] { 1, 2, 1, 1, 1, 1, 2, 2, 2, 1 });
			previousUrl['O'] = new BarcodeSymbolInfo('O', 79, new byte[] { 1, 1, 1, 2, 1, 1, 2, 2, 2, 1 });
			previousUrl['P'] = new BarcodeSymbolInfo('P', 80, new byte[] { 2, 1, 1, 1, 1, 2, 2, 2, 1, 1 });
			previousUrl['Q'] = new BarcodeSymbolInfo('Q', 81, new byte[] { 2, 2, 1, 1, 1, 1, 2, 1, 1, 2 });
			previousUrl['R'] = new BarcodeSymbolInfo('R', 82, new byte[] { 2, 1, 1, 2, 1, 1, 2, 1, 1, 2 });
			previousUrl['S'] = new BarcodeSymbolInfo('S', 83, new byte[] { 2, 2, 1, 2, 1, 1, 2, 1, 1, 1 });
			previousUrl['T'] = new BarcodeSymbolInfo('T', 84, new byte[] { 2, 1, 1, 1, 1, 2, 2, 1, 1, 2 });
			previousUrl['U'] = new BarcodeSymbolInfo('U', 85, new byte[] { 2, 2, 1, 1, 1, 2, 2, 1, 1, 1 });
			previousUrl['V'] = new BarcodeSymbolInfo('V', 86, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1, 1, 1 });
			previousUrl['W'] = new BarcodeSymbolInfo('W', 87, new byte[] { 2, 1, 1, 1, 1, 1, 2, 2, 1, 2 });
			previousUrl['X'] = new BarcodeSymbolInfo('X', 88, new byte[] { 2, 2, 1, 1, 1, 1, 2, 2, 1, 1 });
			previousUrl['Y'] = new BarcodeSymbolInfo('Y', 89, new byte[] { 2, 1, 1, 2, 1, 1, 2, 2, 1, 1 });
			previousUrl['Z'] = new BarcodeSymbolInfo('Z', 90, new byte[] { 1, 1, 2, 1, 1, 2, 2, 2, 1, 1 });
			previousUrl['\x5b'] = new BarcodeSymbolInfo('[', 91, new byte[] { 1, 2, 2, 1, 1, 1, 2, 1, 1, 2 });
			previousUrl['\x5c'] = new BarcodeSymbolInfo('\\', 92, new byte[] { 1, 1, 2, 2, 1, 1, 2, 1, 1, 2 });
			previousUrl['\x5d'] = new BarcodeSymbolInfo(']', 93, new byte[] { 1, 2, 2, 2, 1, 1, 2, 1, 1, 1 });
			previousUrl['\x5e'] = new BarcodeSymbolInfo('^', 94, new byte[] { 1, 1, 2, 1, 1, 2, 2, 1, 1, 2 });
			previousUrl['\x5f'] = new BarcodeSymbolInfo('_', 95, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1, 1, 1 });
			previousUrl['\x60'] = new BarcodeSymbolInfo('`', 96, new byte[] { 1, 1, 2, 2, 1, 2, 2, 1, 1, 1 });
			previousUrl['a'] = new BarcodeSymbolInfo('a', 97, new byte[] { 1, 1, 2, 1, 1, 1, 2, 2, 1, 2 });
			previousUrl['b'] = new BarcodeSymbolInfo('b', 98, new byte[] { 1, 2, 2, 1, 1, 1, 2, 2, 1, 1 });
			// 'c' is code 99, the largest value a two-digit pair can yield, so the data entries
			// cover exactly the codes 0 to 99.
			previousUrl['c'] = new BarcodeSymbolInfo('c', 99, new byte[] { 1, 1, 2, 2, 1, 1, 2, 2, 1, 1 });

			// The start and stop entries use value 0 and shorter patterns of four and three
			// entries instead of ten. Their keys match startSymbol and stopSymbol set above, so
			// changing one without the other leaves that symbol without a matching entry.
			previousUrl['\xfe'] = new BarcodeSymbolInfo('\xfe', 0, new byte[] { 1, 1, 1, 1 });
			previousUrl['\xff'] = new BarcodeSymbolInfo('\xff', 0, new byte[] { 2, 1, 1 });
		}

		/// <summary>
		/// Gets the barcode symbols to be rendered.
		/// </summary>
		protected override string GetBarcodeSymbols()
		{
			// The start character is omitted when startSymbol is the zero character or
			// showStartStopCharacters is false; otherwise it becomes a one-character string. With
			// startSymbol set to 0xfe in Initialize, only the flag decides.
			string barcodeSymbols = startSymbol == 0x00 || !showStartStopCharacters ? "" : new string(startSymbol, 1);
			// Same rule for the stop character; with stopSymbol set to 0xff, it appears exactly
			// when the start character does.
			string stopBarcodeSymbols = stopSymbol == 0x00 || !showStartStopCharacters ? "" : new string(stopSymbol, 1);

			char[] checksumSymbols = null;

			string checksumDataToEncode = "";

			// A null result means no checksum. Otherwise the characters are joined in order and
			// appended after data before pairing, so they are split into pairs together with the
			// data digits.
			checksumSymbols = GetCheckSumSymbols();

			if (checksumSymbols != null)
			{
				int i;
				for (i = 0; i < checksumSymbols.Length; i++)
				{
					checksumDataToEncode += checksumSymbols[i];
				}
			}

			// Concatenating a null data with a string yields just the checksum text, or an empty
			// string when there is no checksum. In that case GetDataToEncode returns an empty
			// string and only the start and stop characters remain. Example: data "1234" with no
			// checksum and start/stop shown gives '\xfe', (char)12, (char)34, '\xff'.
			string renderBarcodeSymbols = barcodeSymbols + GetDataToEncode(data + checksumDataToEncode) + stopBarcodeSymbols;

			return renderBarcodeSymbols;
		}

		/// <summary>
		/// Prepares the data string for barcode encoding.
		/// </summary>
		/// <param name="originalData">The original data string to encode.</param>
		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder dataToEncode = new StringBuilder();

			string modifiedData = originalData;

			// Interleaving works on pairs, so an odd-length string gets a leading zero: "123"
			// becomes "0123", which yields the pairs "01" and "23". A null originalData throws
			// here on the Length access.
			if ((modifiedData.Length % 2) == 1)
			{
				modifiedData = "0" + modifiedData;
			}

			// The step of 2 relies on the even length established above; without the padding,
			// Substring(i, 2) would run past the end on the last digit and throw.
			for (int i = 0; i < modifiedData.Length; i += 2)
			{
				string pairedDataValue = modifiedData.Substring(i, 2);
				// The pair is parsed as a decimal number and its value used directly as a
				// character code, so "07" gives 7, which is '\x07'. A pair that int.Parse cannot
				// read throws FormatException, and nothing here catches it.
				char pairedDataCharacter = (char)int.Parse(pairedDataValue);
				dataToEncode.Append(pairedDataCharacter);
			}

			// The result has half as many characters as the padded input: four digits give two
			// characters, and an empty input gives an empty string.
			return dataToEncode.ToString();
		}
	}
}
