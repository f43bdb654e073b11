using System.Text;

namespace Mivoza.Pdf.Graphics
{
   /// <summary>
   /// Represents an EAN 8 barcode.
   /// </summary>
   public class PdfEan8Barcode : PdfEanBarcode
   {
      public PdfEan8Barcode()
         : base()
      {
      }

      public PdfEan8Barcode(string data)
         : base(data)
      {
      }

      /// <summary>
      /// Initializes the fields.
      /// </summary>
      protected override void Initialize()
      {
         base.Initialize();

         separateCheckDigit = false;
         splitData = true;

         // Seven data digits plus the check digit fill two groups of four.
         this.requiredLength = new[] { 7 };

         groupEncodeCount = 4;
         groupDisplayCount = 4;
      }

      /// <summary>
      /// Gets the first digit of data string depending on the chosen type of the barcode.
      /// </summary>
      /// <returns>Returns first digit.</returns>
      protected override string GetFirstDigit()
      {
         // EAN-8 has no overhang digit, so no width is reserved on the left and every digit is
         // printed under the bars.
         return "";
      }

      /// <summary>
      /// Gets the barcode data encoding string.
      /// </summary>
      /// <param name="originalData">Specifies original data.</param>
      /// <returns>Returns components of the barcode for encoding.</returns>
      protected override string GetDataToEncode(string originalData)
      {
         StringBuilder builder = new StringBuilder();

         // left half digits are always encoded with odd parity
         for (int n = 0; n < 4; n++)
         {
            int input = originalData[n] - 48;
            builder.Append((char)input);
         }

         builder.Append(middleSymbol);
         // The remaining three data digits and the check digit form the right half.
         builder.Append(originalData.Substring(4));

         return builder.ToString();
      }
   }
}
