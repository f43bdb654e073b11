/*
 * Encodes numeric data as Code 128 set C by packing each pair of decimal digits into one symbol
 * whose value is that two-digit number. Initialize fills the inherited previousUrl table so that,
 * for values 0 to 99, the key character's code equals the symbol value. That lets GetDataToEncode
 * turn a pair like "42" into (char)42 and look it up directly. GetCheckSumSymbols walks the same
 * digit pairs, weights each pair's value by its position, adds the start entry's value and reduces
 * the total modulo 103 to pick one check character. Both methods left-pad odd-length input with a
 * single "0", so they see the same pairs when given the same digits.
 */
using System;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the code 128C bar code.
	/// </summary>
	/// <remarks>
	/// The code 128C the specialized code 128 version, that encodes data using double digit characters. It is possible to encode digits only using this code.
	/// </remarks>
	public class PdfCode128CBarcode : PdfCode128Barcode
	{
		/// <summary>
		/// Initializes a new instance of PdfCode128CBarcode class and sets the default properties.
		/// </summary>
		public PdfCode128CBarcode()
		{
			 
		}

		/// <summary>
		/// Initializes a new instance of PdfCode128CBarcode class, sets the default properties and the barcode value.
		/// </summary>
		public PdfCode128CBarcode(string data): base(data)
		{
			
		}

		/// <summary>
		/// Key characters whose table entries, set in Initialize, carry the values 101 and 100
		/// respectively.
		/// </summary>
		internal const char CodeASymbol = '\u00fa';
		internal const char CodeBSymbol = '\u00fb';
		/// <summary>
		/// Runs the base setup first and then overwrites the start symbol, the allowed input
		/// characters and the symbol table with the set C values, so anything the base sets for
		/// these fields is replaced.
		/// </summary>
		protected override void Initialize()
		{
			// Must come first; otherwise the base call could overwrite the startSymbol,
			// allowedSymbols and table entries assigned below.
			base.Initialize();
			// The table entry for this key has value 105, and GetCheckSumSymbols reads that value
			// to seed its running sum.
			startSymbol = '\u00fe';
			allowedSymbols = "0123456789\u00f0";
			// For keys '\0' through 'c' the character code equals the symbol value (0 to 99).
			// GetDataToEncode and GetCheckSumSymbols rely on this when they cast a parsed digit
			// pair straight to char and use it as the table key.
			previousUrl['\0'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\0', 0, new byte[]{2, 1, 2, 2, 2, 2});
			previousUrl['\u0001'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0001', 1, new byte[]{2, 2, 2, 1, 2, 2});
			previousUrl['\u0002'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0002', 2, new byte[]{2, 2, 2, 2, 2, 1});
			previousUrl['\u0003'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0003', 3, new byte[]{1, 2, 1, 2, 2, 3});
			previousUrl['\u0004'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0004', 4, new byte[]{1, 2, 1, 3, 2, 2});
			previousUrl['\u0005'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0005', 5, new byte[]{1, 3, 1, 2, 2, 2});
			previousUrl['\u0006'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0006', 6, new byte[]{1, 2, 2, 2, 1, 3});
			previousUrl['\u0007'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0007', 7, new byte[]{1, 2, 2, 3, 1, 2});
			previousUrl['\u0008'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0008', 8, new byte[]{1, 3, 2, 2, 1, 2});
			previousUrl['\t'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\t', 9, new byte[]{2, 2, 1, 2, 1, 3});
			previousUrl['\n'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\n',  10, new byte[]{2, 2, 1, 3, 1, 2});
			previousUrl['\u000b'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u000b', 11, new byte[]{2, 3, 1, 2, 1, 2});
			previousUrl['\f'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\f', 12, new byte[]{1, 1, 2, 2, 3, 2});
			previousUrl['\r'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\r', 13, new byte[]{1, 2, 2, 1, 3, 2});
			previousUrl['\u000e'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u000e', 14, new byte[]{1, 2, 2, 2, 3, 1});
			previousUrl['\u000f'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u000f', 15, new byte[]{1, 1, 3, 2, 2, 2});
			previousUrl['\u0010'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0010', 16, new byte[]{1, 2, 3, 1, 2, 2});
			previousUrl['\u0011'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0011', 17, new byte[]{1, 2, 3, 2, 2, 1});
			previousUrl['\u0012'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0012', 18, new byte[]{2, 2, 3, 2, 1, 1});
			previousUrl['\u0013'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0013', 19, new byte[]{2, 2, 1, 1, 3, 2});
			previousUrl['\u0014'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0014', 20, new byte[]{2, 2, 1, 2, 3, 1});
			previousUrl['\u0015'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0015', 21, new byte[]{2, 1, 3, 2, 1, 2});
			previousUrl['\u0016'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0016', 22, new byte[]{2, 2, 3, 1, 1, 2});
			previousUrl['\u0017'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0017', 23, new byte[]{3, 1, 2, 1, 3, 1});
			previousUrl['\u0018'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0018', 24, new byte[]{3, 1, 1, 2, 2, 2});
			previousUrl['\u0019'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u0019', 25, new byte[]{3, 2, 1, 1, 2, 2});
			previousUrl['\u001a'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u001a', 26, new byte[]{3, 2, 1, 2, 2, 1});
			previousUrl['\u001b'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u001b', 27, new byte[]{3, 1, 2, 2, 1, 2});
			previousUrl['\u001c'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u001c', 28, new byte[]{3, 2, 2, 1, 1, 2});
			previousUrl['\u001d'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u001d', 29, new byte[]{3, 2, 2, 2, 1, 1});
			previousUrl['\u001e'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u001e', 30, new byte[]{2, 1, 2, 1, 2, 3});
			previousUrl['\u001f'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u001f', 31, new byte[]{2, 1, 2, 3, 2, 1});
			previousUrl[' '] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo(' ', 32, new byte[]{2, 3, 2, 1, 2, 1});
			previousUrl['!'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('!', 33, new byte[]{1, 1, 1, 3, 2, 3});
			previousUrl['"'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('"', 34, new byte[]{1, 3, 1, 1, 2, 3});
			previousUrl['#'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('#', 35, new byte[]{1, 3, 1, 3, 2, 1});
			previousUrl['$'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('$', 36, new byte[]{1, 1, 2, 3, 1, 3});
			previousUrl['%'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('%', 37, new byte[]{1, 3, 2, 1, 1, 3});
			previousUrl['&'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('&', 38, new byte[]{1, 3, 2, 3, 1, 1});
			previousUrl['\''] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\'', 39, new byte[]{2, 1, 1, 3, 1, 3});
			previousUrl['('] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('(', 40, new byte[]{2, 3, 1, 1, 1, 3});
			previousUrl[')'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo(')',  41, new byte[]{2, 3, 1, 3, 1, 1});
			previousUrl['*'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('*', 42, new byte[]{1, 1, 2, 1, 3, 3});
			previousUrl['+'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('+', 43, new byte[]{1, 1, 2, 3, 3, 1});
			previousUrl[','] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo(',', 44, new byte[]{1, 3, 2, 1, 3, 1});
			previousUrl['-'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('-', 45, new byte[]{1, 1, 3, 1, 2, 3});
			previousUrl['.'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('.', 46, new byte[]{1, 1, 3, 3, 2, 1});
			previousUrl['/'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('/', 47, new byte[]{1, 3, 3, 1, 2, 1});
			previousUrl['0'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('0', 48, new byte[]{3, 1, 3, 1, 2, 1});
			previousUrl['1'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('1', 49, new byte[]{2, 1, 1, 3, 3, 1});
			previousUrl['2'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('2', 50, new byte[]{2, 3, 1, 1, 3, 1});
			previousUrl['3'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('3', 51, new byte[]{2, 1, 3, 1, 1, 3});
			previousUrl['4'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('4', 52, new byte[]{2, 1, 3, 3, 1, 1});
			previousUrl['5'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('5', 53, new byte[]{2, 1, 3, 1, 3, 1});
			previousUrl['6'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('6', 54, new byte[]{3, 1, 1, 1, 2, 3});
			previousUrl['7'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('7', 55, new byte[]{3, 1, 1, 3, 2, 1});
			previousUrl['8'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('8', 56, new byte[]{3, 3, 1, 1, 2, 1});
			previousUrl['9'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('9', 57, new byte[]{3, 1, 2, 1, 1, 3});
			previousUrl[':'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo(':', 58, new byte[]{3, 1, 2, 3, 1, 1});
			previousUrl[';'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo(';', 59, new byte[]{3, 3, 2, 1, 1, 1});
			previousUrl['<'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('<', 60, new byte[]{3, 1, 4, 1, 1, 1});
			previousUrl['='] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('=', 61, new byte[]{2, 2, 1, 4, 1, 1});
			previousUrl['>'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('>', 62, new byte[]{4, 3, 1, 1, 1, 1});
			previousUrl['?'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('?', 63, new byte[]{1, 1, 1, 2, 2, 4});
			previousUrl['@'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('@', 64, new byte[]{1, 1, 1, 4, 2, 2});
			previousUrl['A'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('A', 65, new byte[]{1, 2, 1, 1, 2, 4});
			previousUrl['B'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('B', 66, new byte[]{1, 2, 1, 4, 2, 1});
			previousUrl['C'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('C', 67, new byte[]{1, 4, 1, 1, 2, 2});
			previousUrl['D'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('D', 68, new byte[]{1, 4, 1, 2, 2, 1});
			previousUrl['E'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('E', 69, new byte[]{1, 1, 2, 2, 1, 4});
			previousUrl['F'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('F', 70, new byte[]{1, 1, 2, 4, 1, 2});
			previousUrl['G'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('G', 71, new byte[]{1, 2, 2, 1, 1, 4});
			previousUrl['H'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('H', 72, new byte[]{1, 2, 2, 4, 1, 1});
			previousUrl['I'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('I', 73, new byte[]{1, 4, 2, 1, 1, 2});
			previousUrl['J'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('J', 74, new byte[]{1, 4, 2, 2, 1, 1});
			previousUrl['K'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('K', 75, new byte[]{2, 4, 1, 2, 1, 1});
			previousUrl['L'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('L', 76, new byte[]{2, 2, 1, 1, 1, 4});
			previousUrl['M'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('M', 77, new byte[]{4, 1, 3, 1, 1, 1});
			previousUrl['N'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('N', 78, new byte[]{2, 4, 1, 1, 1, 2});
			previousUrl['O'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('O', 79, new byte[]{1, 3, 4, 1, 1, 1});
			previousUrl['P'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('P', 80, new byte[]{1, 1, 1, 2, 4, 2});
			previousUrl['Q'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('Q', 81, new byte[]{1, 2, 1, 1, 4, 2});
			previousUrl['R'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('R', 82, new byte[]{1, 2, 1, 2, 4, 1});
			previousUrl['S'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('S', 83, new byte[]{1, 1, 4, 2, 1, 2});
			previousUrl['T'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('T', 84, new byte[]{1, 2, 4, 1, 1, 2});
			previousUrl['U'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('U', 85, new byte[]{1, 2, 4, 2, 1, 1});
			previousUrl['V'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('V', 86, new byte[]{4, 1, 1, 2, 1, 2});
			previousUrl['W'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('W', 87, new byte[]{4, 2, 1, 1, 1, 2});
			previousUrl['X'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('X', 88, new byte[]{4, 2, 1, 2, 1, 1});
			previousUrl['Y'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('Y', 89, new byte[]{2, 1, 2, 1, 4, 1});
			previousUrl['Z'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('Z', 90, new byte[]{2, 1, 4, 1, 2, 1});
			previousUrl['['] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('[', 91, new byte[]{4, 1, 2, 1, 2, 1});
			previousUrl['\\'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\\', 92, new byte[]{1, 1, 1, 1, 4, 3});
			previousUrl[']'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo(']', 93, new byte[]{1, 1, 1, 3, 4, 1});
			previousUrl['^'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('^', 94, new byte[]{1, 3, 1, 1, 4, 1});
			previousUrl['_'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('_', 95, new byte[]{1, 1, 4, 1, 1, 3});
			previousUrl['`'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('`', 96, new byte[]{1, 1, 4, 3, 1, 1});
			previousUrl['a'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('a', 97, new byte[]{4, 1, 1, 1, 1, 3});
			previousUrl['b'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('b', 98, new byte[]{4, 1, 1, 3, 1, 1});
			previousUrl['c'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('c', 99, new byte[]{1, 1, 3, 1, 4, 1});
			// Keys above 'c' do not follow the code-equals-value rule: each carries an explicitly
			// assigned value of 100 or higher.
			previousUrl['\u00f0'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u00f0', 102, new byte[]{4, 1, 1, 1, 3, 1});
			previousUrl['\u00fa'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u00fa', 101, new byte[]{3, 1, 1, 1, 4, 1});
			previousUrl['\u00fb'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u00fb', 100, new byte[]{1, 1, 4, 1, 3, 1});
			// Its value, 105, is the starting term of the checksum sum.
			previousUrl['\u00fe'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u00fe', 105, new byte[]{2, 1, 1, 2, 3, 2});
			// Unlike every other entry, this one has a seven-element pattern and a value of -1.
			previousUrl['\u00ff'] = new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u00ff', - 1, new byte[]{2, 3, 3, 1, 1, 1, 2});
		}

		/// <summary>
		/// Produces a one-character array holding the check symbol, or null when checksums are
		/// turned off. The sum is built from the start entry's value plus each digit pair's value
		/// multiplied by its 1-based pair position.
		/// </summary>
		protected internal override char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				// Looks up the entry for the start key set in Initialize, so the seed is 105 as
				// long as that table entry is unchanged.
				Mivoza.Pdf.Pcl.BarcodeSymbolInfo symbol = previousUrl[startSymbol];
				int checkSum = symbol.Value;
				// Reads its digits through the virtual GetDataForChecksum, so a subclass can
				// change which digits are summed without overriding this method.
				string checksumData = GetDataForChecksum();
				// handle odd numbers of characters
				if (checksumData.Length % 2 == 1)
				{
					// Same leading-zero padding as GetDataToEncode, so "5" is summed as pair "05"
					// (value 5), matching the symbol that is actually encoded.
					checksumData = "0" + checksumData;
				}
				// Steps two characters at a time; after padding the length is even, so
				// Substring(idx, 2) never runs past the end. Empty data skips the loop and leaves
				// only the start value.
				for (int idx = 0;
					idx < checksumData.Length; idx = idx + 2)
				{
					string pair = checksumData.Substring(idx, 2);
					// Int32.Parse throws a FormatException if either character of the pair is not
					// a digit.
					int pairValue = System.Int32.Parse(pair);
					// The cast works as a table key because keys '\0' to 'c' have codes equal to
					// their values 0 to 99.
					symbol = previousUrl[(char)pairValue];
					if (symbol != null)
					{
						// idx / 2 + 1 gives the pair's 1-based position: pairs at idx 0, 2 and 4
						// get weights 1, 2 and 3.
						checkSum += symbol.Value * (idx / 2 + 1);
					}
				}
				// Worked example: data "12345" pads to "012345", giving pairs 1, 23 and 45. The
				// sum is 105 + 1*1 + 23*2 + 45*3 = 287, and 287 % 103 = 81.
				checkSum = checkSum % 103;
				// Maps the remainder, which always falls in 0..102, back to a key character; for
				// the example above, this is the key whose entry has value 81.
				char checkSumSymbol = GetSymbolByValue(checkSum);
				char[] result = new char[1];
				result[0] = checkSumSymbol;
				return result;
			}
			// Null, rather than an empty array, signals that no check symbol is added.
			return null;
		}

		/// <summary>
		/// Gets a string that is used in check sum calculation.
		/// </summary>
		/// <returns>Returns a string.</returns>
		protected internal virtual string GetDataForChecksum()
		{
			// Base implementation: the checksum covers exactly the stored barcode data.
			return this.data;
		}

		/// <summary>
		/// Converts a data string to encode.
		/// </summary>
		/// <param name="originalData">The original data string.</param>
		/// <returns>The converted string.</returns>
		protected override string GetDataToEncode(string originalData)
		{
			// Packs each pair of decimal digits into one character whose code is the pair's
			// numeric value, so "1234" becomes the two characters (char)12 and (char)34. An empty
			// string yields an empty result.
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			string paddedData = originalData;
			if (originalData.Length % 2 == 1)
			{
				// A leading zero keeps the number's value while making the length even, so "123"
				// is encoded as pairs 01 and 23.
				paddedData = "0" + paddedData;
			}
			for (int i = 0; i < paddedData.Length; i = i + 2)
			{
                string pair = paddedData.Substring(i, 2);
				// A pair's value is at most 99, so the resulting character always falls within the
				// '\0' to 'c' keys of the table.
				char symbol = (char)System.Int32.Parse(pair);
                builder.Append(symbol);
			}
			// Returns the packed characters, one per digit pair, in input order.
			return ((object)builder).ToString();
		}
	}
}
