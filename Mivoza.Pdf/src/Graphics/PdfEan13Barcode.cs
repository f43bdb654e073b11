/*
 * Sets up the shared EAN drawing code for twelve input digits: one check digit is added, the first
 * digit picks the left-half parity, and six digits print on each side.
 */
namespace Mivoza.Pdf.Graphics
{
   /// <summary>
   /// Represents a EAN 13 barcode.
   /// </summary>
   public class PdfEan13Barcode : PdfEanBarcode
   {
      public PdfEan13Barcode()
         : base()
      {
      }

      public PdfEan13Barcode(string data)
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

         this.requiredLength = new[] { 12 };

         groupEncodeCount = 6;
         groupDisplayCount = 6;
      }
   }
}
