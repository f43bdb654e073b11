/*
 * Code 128C barcode that takes exactly 13 digits. It shows the data as "(01)" followed by the
 * digits and a check digit, and encodes a leading (char)240 symbol, then "01", the digits and the
 * same check digit. The check digit weights the digits 3 and 1 in turn, starting from the
 * rightmost digit.
 */
namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Scc-14 barcode object.
	/// </summary>
	public class PdfScc14Barcode : PdfCode128CBarcode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfScc14Barcode"/> class.
		/// </summary>
		public PdfScc14Barcode() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfScc14Barcode"/> class using the specified data.
		/// </summary>
		/// <param name="data">The barcode data.</param>
		public PdfScc14Barcode(string data) : base(data) { }

		protected override void Initialize()
		{
			base.Initialize();

			allowedSymbols = "0123456789";
			requiredLength = new int[] { 13 };
			showCheckSum = true;
			enableCheckSum = true;
		}

		internal protected override char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				char[] chars;

				chars = new char[1];

				int weigth;
				bool isOdd;
				weigth = 0;
				isOdd = true;

				// Example: "0000000000010". The rightmost 0 gets weight 3 and the 1 gets weight 1,
				// so the sum is 1; 1 % 10 = 1, giving 10 - 1 = 9 and check digit '9'.
				for (int i = data.Length - 1; i >= 0; i -= 1)
				{
					int multiplier;
					int val;

					multiplier = isOdd ? 3 : 1;

					val = (int)data[i] - 48;
					weigth += (int)(val * multiplier);
					isOdd = !isOdd;
				}

				int mod;

				mod = weigth % 10;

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

		protected override string GetBarcodeText()
		{
			string checksum;
			checksum = "";

			if (showCheckSum)
			{
				char[] chars;
				chars = GetCheckSumSymbols();

				if (chars != null)
				{
					checksum = new string(chars[0], 1);
				}
			}

			return "(01)" + data + checksum;
		}

		protected override string GetBarcodeSymbols()
		{
			string start;
			// Start and stop characters appear only when they are set and showStartStopCharacters
			// is on.
			start = (this.startSymbol != 0 && showStartStopCharacters) ? new string(startSymbol, 1) : "";

			string stop;
			stop = (this.stopSymbol != 0 && this.showStartStopCharacters) ? new string(stopSymbol, 1) : "";

			string ai;
			ai = new string((char)240, 1);

			char[] cs;
			cs = GetCheckSumSymbols();
			// cs[0] needs a non-null result, so this relies on enableCheckSum staying true as
			// Initialize sets it.
			string checksum = new string(cs[0], 1);

			// The bar data carries "01" as plain digits, while the display text shows it as
			// "(01)".
			return start + ai + "01" + data + checksum + stop;
		}
	}
}
