namespace Mivoza.Pdf.Graphics
{
   /// <summary>
   /// Represents a FedEx Ground 96 barcode.
   /// </summary>
   public class PdfFedExGround96Barcode : PdfCode128CBarcode
   {
      public PdfFedExGround96Barcode()
         : base()
      {
      }

      public PdfFedExGround96Barcode(string data)
         : base(data)
      {
      }

      /// <summary>
      /// Initializes the fields.
      /// </summary>
      protected override void Initialize()
      {
         base.Initialize();

         allowedSymbols = "0123456789";

         requiredLength = new[] { 21 };

         showCheckSum = true;
         enableCheckSum = true;
      }

      protected override string GetBarcodeText()
      {
         var barcodeData = GetDataForChecksum();
         // Data has 21 digits, and with the check digit this gives 22, printed as (7) 7 8.
         return $"({barcodeData.Substring(0, 7)}) {barcodeData.Substring(7, 7)} {barcodeData.Substring(14)}";
      }

      /// <summary>
      /// Gets the barcode data followed by its check digit.
      /// </summary>
      /// <returns>Returns the data with the check digit appended.</returns>
      protected internal override string GetDataForChecksum()
      {
         // Only digits 8 to 21 contribute to the check digit. data must have at least 21
         // characters or Substring throws.
         string trackingData = data.Substring(7, 14);
         int oddSum = 0;
         int evenSum = 0;

         for (int i = 0; i < trackingData.Length; i++)
         {
            if (i % 2 == 0)
            {
               oddSum += trackingData[i] - 48;
            }
            else
            {
               evenSum += 3 * (trackingData[i] - 48);
            }
         }

         // Here the first of the 14 digits is weighted 1 and the next 3, alternating. For example,
         // a sum of 47 gives (10 - 7) % 10 = 3, and a sum of 40 gives 0.
         int checkDigit = (oddSum + evenSum) % 10;
         checkDigit = (10 - checkDigit) % 10;

         return data + (char)(checkDigit + 48);
      }

      /// <summary>
      /// Retrieves the barcode bar and spaces symbol.
      /// </summary>
      /// <returns>Returns the barcode text.</returns>
      protected override string GetBarcodeSymbols()
      {
         string startCharacter = (startSymbol == 0 || !showStartStopCharacters) ? "" : new string(startSymbol, 1);
         string endCharacter = (stopSymbol == 0 || !showStartStopCharacters) ? "" : new string(stopSymbol, 1);
         // This control symbol is placed between the start symbol and the encoded data, and the
         // check symbol is appended after the data.
         string controlSymbol = new string('ð', 1);

         var checkSymbols = GetCheckSumSymbols();
         var finalData = GetDataForChecksum();

         string input = GetDataToEncode(finalData);
         input = startCharacter + controlSymbol + input + checkSymbols[0] + endCharacter;

         return input;
      }
   }
}
