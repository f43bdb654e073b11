using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Pharmacentical Central Number barcode object.
	/// </summary>
	public class PdfPznBarcode : PdfCode39Barcode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPznBarcode"/> class.
		/// </summary>
		public PdfPznBarcode() {}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPznBarcode"/> class using the specified data.
		/// </summary>
		/// <param name="data">The barcode data.</param>
		public PdfPznBarcode(string data)
		{
			this.Data = data;
		}

		protected override void Initialize()
		{
			base.Initialize();

			allowedSymbols = "0123456789";
			requiredLength = new int[] {6};
			showCheckSum = true;
		}

		/// <summary>
		/// The weights run 2, 3, 4 and upward over the pattern indexes of the encoded data, and the
		/// sum is taken mod 11. Example: 123456 gives 1*2+2*3+3*4+4*5+5*6+6*7 = 112, and 112 % 11 =
		/// 2.
		/// </summary>
		internal protected override char[] GetCheckSumSymbols()
		{
			int weight;
			int i;

			weight = 0;
			i = 2;

			string dataToEncode;

			dataToEncode = GetDataToEncode(data);

			for (int j = 0; j < dataToEncode.Length; j += 1)
			{
				BarcodeCharacter bc;

				bc = (BarcodeCharacter)previousUrl[dataToEncode[j]];

				weight += (bc.Value * i);
				i += 1;
			}

			weight %= 11;

			// A remainder of 10 has no single digit, so no check symbol is produced. Null is also
			// returned when no symbol maps to the value.
			if (weight != 10)
			{
				char ch;
				ch = GetSymbolByValue(weight);
				if (ch != 0)
				{
					char[] cs;
					cs = new char[1];
					cs[0] = ch;
					return cs;
				}
			}

			return null;
		}

		protected override string GetBarcodeSymbols()
		{
			string result;
			result = base.GetBarcodeSymbols();

			// Inserts a dash after the first symbol, which is the start character when one is
			// present.
			result = result.Insert(1, "-");

			return result;
		}

		protected override string GetBarcodeText()
		{
			char checksum;
			checksum = '\0';

			if (showCheckSum)
			{
				char[] chars;
				chars = GetCheckSumSymbols();

				if (chars != null)
				{
					checksum = chars[0];
				}
			}

			string result;
			result = "PZN-" + data;

			// '\0' means no check digit, and nothing is appended in that case.
			if (checksum != 0)
			{
				result += checksum;
			}

			return result;
		}
	}
}
