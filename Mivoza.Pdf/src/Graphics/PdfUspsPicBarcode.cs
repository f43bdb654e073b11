/*
 * Code 128C barcode for 21- or 29-digit data that appends a check digit. GetDataForChecksum
 * computes the digit and returns the data with it appended. GetBarcodeText groups that result into
 * space-separated blocks for display. GetBarcodeSymbols encodes (char)240, the data with its check
 * digit, and the check symbol from GetCheckSumSymbols.
 */
using System;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Pic barcode object for United States Postal Service (USPS).
	/// </summary>
	public class PdfUspsPicBarcode : PdfCode128CBarcode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfUspsPicBarcode"/> class.
		/// </summary>
		public PdfUspsPicBarcode() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfUspsPicBarcode"/> class using the specified data.
		/// </summary>
		/// <param name="data">The barcode data.</param>
		public PdfUspsPicBarcode(string data) : base(data) { }

		protected override void Initialize()
		{
			base.Initialize();

			allowedSymbols = "0123456789";

			// With the appended check digit these become 22 or 30 digits, which the grouping in
			// GetBarcodeText expects.
			requiredLength = new int[] { 21, 29 };
			showCheckSum = true;
			enableCheckSum = true;
		}

		protected override string GetBarcodeText()
		{
			string humanReadableData;
			humanReadableData = GetDataForChecksum();

			// Substring(20) needs at least 20 characters. A 22-digit value starting "91" splits
			// 4/4/4/4/4/2.
			if (humanReadableData.StartsWith("91"))
			{
				return  humanReadableData.Substring(0, 4) + " " +
						humanReadableData.Substring(4, 4) + " " +
						humanReadableData.Substring(8, 4) + " " +
						humanReadableData.Substring(12, 4) + " " +
						humanReadableData.Substring(16, 4) + " " +
						humanReadableData.Substring(20);
			}
			else
			{
				// A 30-digit value takes the longer branch and splits 3/5/4/4/4/4/4/2; a 22-digit
				// value splits 3/5/4/4/4/2.
				return  humanReadableData.Substring(0, 3) + " " +
						humanReadableData.Substring(3, 5) + " " +
						humanReadableData.Substring(8, 4) + " " +
						humanReadableData.Substring(12, 4) + " " +
						humanReadableData.Substring(16, 4) + " " +
						(humanReadableData.Length > 24
							? humanReadableData.Substring(20, 4) + " " +
							  humanReadableData.Substring(24, 4) + " " +
							  humanReadableData.Substring(28)
							: humanReadableData.Substring(20));
			}
		}

		internal protected override string GetDataForChecksum()
		{
			string humanReadableData;
			humanReadableData = data;

			if (humanReadableData.StartsWith("420"))
			{
				// A value starting "420" drops its first eight characters for the weighting only;
				// the returned string still includes them.
				humanReadableData = humanReadableData.Substring(8);
			}

			int c_even;
			int c_odd;

			c_even = 0;
			c_odd = 0;

			for (int i = 0; i < humanReadableData.Length; i++)
			{
				// Positions are counted from the left: even indexes weigh 3 and odd indexes weigh
				// 1.
				if ((i % 2) == 0)
				{
					c_even += 3 * (humanReadableData[i] - 48);
				}
				else
				{
					c_odd += (humanReadableData[i] - 48);
				}
			}

			int check;

			check = (c_odd + c_even) % 10;
			// The outer % 10 turns a result of 10 into 0. Example: "000000000000000000001" has its
			// 1 at index 20, so the sum is 3 and the check digit is 7.
			check = (10 - check) % 10;

			return data + (char)(check + 48);
		}

		protected override string GetBarcodeSymbols()
		{
			string start;
			start = (this.startSymbol != 0 && showStartStopCharacters) ? new string(startSymbol, 1) : "";

			string stop;
			stop = (this.stopSymbol != 0 && this.showStartStopCharacters) ? new string(stopSymbol, 1) : "";

			string ai;
			ai = new string((char)240, 1);

			char[] cs;
			cs = GetCheckSumSymbols();

			string actualData;
			actualData = GetDataForChecksum();

			// cs[0] must exist, so GetCheckSumSymbols has to return a non-empty array here.
			return start + ai + GetDataToEncode(actualData) + cs[0] + stop;
		}
	}
}
