/*
 * Sets up a digits-only postal barcode of 5, 9 or 11 characters. Initialize registers a bar
 * pattern for each digit and for '*', which serves as both the start and the stop symbol.
 * GetCheckSumSymbols adds one check digit computed from the plain digit sum.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Postnet barcode object.
	/// </summary>
	public class PdfPostNetBarcode : PdfPostalBarcode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPostNetBarcode"/> class.
		/// </summary>
		public PdfPostNetBarcode() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPostNetBarcode"/> class using the specified data.
		/// </summary>
		/// <param name="data">The barcode data.</param>
		public PdfPostNetBarcode(string data) : base(data) { }

		protected override void Initialize()
		{
			base.Initialize();

			// (char)42 is '*', the key registered at the end of this method.
			startSymbol = stopSymbol = (char)42;

			enableCheckSum = true;
			allowedSymbols = "0123456789";
			requiredLength = new int[] {5, 9, 11};

			previousUrl['0'] = new PostalBarcodeCharacter('0', 0, new byte[] { 2, 2, 1, 1, 1 });
			previousUrl['1'] = new PostalBarcodeCharacter('1', 1, new byte[] { 1, 1, 1, 2, 2 });
			previousUrl['2'] = new PostalBarcodeCharacter('2', 2, new byte[] { 1, 1, 2, 1, 2 });
			previousUrl['3'] = new PostalBarcodeCharacter('3', 3, new byte[] { 1, 1, 2, 2, 1 });
			previousUrl['4'] = new PostalBarcodeCharacter('4', 4, new byte[] { 1, 2, 1, 1, 2 });
			previousUrl['5'] = new PostalBarcodeCharacter('5', 5, new byte[] { 1, 2, 1, 2, 1 });
			previousUrl['6'] = new PostalBarcodeCharacter('6', 6, new byte[] { 1, 2, 2, 1, 1 });
			previousUrl['7'] = new PostalBarcodeCharacter('7', 7, new byte[] { 2, 1, 1, 1, 2 });
			previousUrl['8'] = new PostalBarcodeCharacter('8', 8, new byte[] { 2, 1, 1, 2, 1 });
			previousUrl['9'] = new PostalBarcodeCharacter('9', 9, new byte[] { 2, 1, 2, 1, 1 });

			// start/stop
			previousUrl['*'] = new PostalBarcodeCharacter('*', 0, new byte[] { 2 });
		}

		internal protected override char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				char[] chars = new char[1];

				int weigth;
				weigth = 0;

				// Each digit counts once, so the loop direction has no effect. Example: "12345"
				// sums to 15; 15 % 10 = 5 and 10 - 5 = 5, so the check digit is '5'.
				for (int i = data.Length - 1; i >= 0; i -= 1)
				{
					int val;

					val = (int)data[i] - 48;
					weigth += val;
				}

				int mod;

				mod = weigth % 10;

				// A sum ending in 0 gives '0' rather than the out-of-range value 10.
				if (mod == 0)
				{
					chars[0] = '0';
				}
				else
				{
					chars[0] = (char)(48 + (10 - mod));
				}

				return chars;
			}

			return null;
		}
	}
}
