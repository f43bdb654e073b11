/*
 * Draws EAN barcodes. The digit string gets a computed check digit and is turned into a string of
 * symbol characters. Each symbol is looked up in previousUrl for its bar and space widths and then
 * drawn bar by bar. GetBarcodeText builds the printed digits, GetDataToEncode maps them to
 * parity-coded symbols, and GetBarcodeSymbols wraps them in start and stop guards. Render hands
 * non-embedded text to the base renderer; for embedded text it draws the bars itself, with
 * shortened data bars and digit groups beside them. An optional 2- or 5-digit supplement is
 * counted in GetActualWidth and drawn at the right end by RenderSupplement.
 */
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
   /// <summary>
   /// Represents a base class for all variable length numeric EAN barcodes.
   /// </summary>
   public abstract class PdfEanBarcode : Pdf1DBarcode
   {
      /// <summary>
      /// When true, the overhang first digit is drawn in the full bar-height box; when false, its
      /// box is inset by half the font size at the top and is one font size shorter.
      /// </summary>
      private bool firstDigitOnSameBaseline;
      /// <summary>
      /// Null or empty means no supplement. Otherwise the setter ensures exactly 2 or 5 digits,
      /// which GetSupplementParity and GetSupplementSymbols rely on.
      /// </summary>
      protected string supplement;
      protected PdfBarcodeTextPosition supplementTextPosition;
      /// <summary>
      /// Bar height of the supplement symbols as used by RenderSupplement; the setter rejects zero
      /// and negative values.
      /// </summary>
      protected double supplementYDimension;
      /// <summary>
      /// Offset that RenderSymbol applies to certain digit symbols; both constructors set it to 0,
      /// which makes that offset zero.
      /// </summary>
      private double barAdjustment;

      /// <summary>
      /// groupEncodeCount digits of digitModuleCount modules each give the width of one printed
      /// text group; groupDisplayCount is how many characters of the text go into the first group
      /// when splitData is on.
      /// </summary>
      protected int groupEncodeCount, groupDisplayCount;
      /// <summary>
      /// Modules per encoded digit, multiplied by xDimension to size the text boxes in Render.
      /// </summary>
      private int digitModuleCount;
      /// <summary>
      /// separateCheckDigit prints the check digit on its own, right-aligned past the bars, and
      /// strips it from the grouped text. splitData prints the text as two groups on either side of
      /// the middle guard and keeps the middle symbol at full height.
      /// </summary>
      protected bool separateCheckDigit, splitData;
      /// <summary>
      /// Inserted by GetDataToEncode between the left and right halves; Render draws it at full
      /// height as a guard.
      /// </summary>
      protected char middleSymbol;
      private byte[][] parityPatterns;
      /// <summary>
      /// Supplement digits use the same 0/16 offsets. The 2-digit table is indexed by the value mod
      /// 4, and the 5-digit table by the weighted sum from GetSupplementParity.
      /// </summary>
      private byte[][] supplement2Parity;
      private byte[][] supplement5Parity;
      /// <summary>
      /// Gap in modules between the main bars and the supplement. GetSupplementWidth adds it and
      /// RenderSupplement subtracts it again to find where the supplement symbols start.
      /// </summary>
      private double supplementGap;

      public PdfEanBarcode()
         : base()
      {
         barAdjustment = 0;
         firstDigitOnSameBaseline = false;
      }

      public PdfEanBarcode(string data)
         : base(data)
      {
         barAdjustment = 0;
         firstDigitOnSameBaseline = false;
      }

      /// <summary>
      /// Gets or sets a value indicating how the first digit of the data is rendered.
      /// </summary>
      public bool FirstDigitOnSameBaseline
      {
         get { return firstDigitOnSameBaseline; }
         set { firstDigitOnSameBaseline = value; }
      }

      /// <summary>
      /// Gets or sets a optional supplement for an EAN barcode.
      /// </summary>
      public string Supplement
      {
         get
         {
            return supplement;
         }
         set
         {
            // Null and empty values skip validation and clear the supplement. Characters are
            // checked before length, so "12a" fails with the invalid-characters message, not the
            // length one.
            if (value != null && value.Length > 0)
            {
               for (int i = 0; i < value.Length; i++)
               {
                  if (allowedSymbols.IndexOf(value[i]) == -1)
                  {
                     throw new System.ArgumentOutOfRangeException("Supplement", "Invalid characters in data supplement");
                  }
               }

               // Only the two lengths that GetSupplementParity and GetSupplementSymbols can encode
               // are accepted.
               if (value.Length != 2 && value.Length != 5)
               {
                  throw new System.ArgumentOutOfRangeException("Supplement", "Supplement allows only 2 or 5 digits.");
               }
            }

            supplement = value;
         }
      }

      /// <summary>
      /// Gets or sets a value indicating position of the supplement text. Default is <see cref="PdfBarcodeTextPosition.Top"/>.
      /// </summary>
      public PdfBarcodeTextPosition SupplementTextPosition
      {
         get { return supplementTextPosition; }
         set { supplementTextPosition = value; }
      }

      /// <summary>
      /// Gets or sets a height of the supplement rectangles.
      /// </summary>
      public double SupplementYDimension
      {
         get
         {
            return supplementYDimension;
         }
         set
         {
            if (value <= 0)
            {
               throw new System.ArgumentOutOfRangeException("SupplementYDimension", "SupplementYDimension can not be less than or equal to zero.");
            }

            supplementYDimension = value;
         }
      }

      /// <summary>
      /// Initializes the fields.
      /// </summary>
      protected override void Initialize()
      {
         // Sets the defaults for every EAN variant; PdfEan13Barcode and PdfEan8Barcode call this
         // first and then override the layout fields.
         digitModuleCount = 7;
         supplementGap = 10;

         // The font size also drives bar layout: Render shortens data bars by half of it, and
         // GetActualHeight adds it.
         font.Size = 8;

         // Start, middle and stop are characters above the digit range that serve only as keys
         // into previousUrl.
         startSymbol = 'ý';
         middleSymbol = 'þ';

         stopSymbol = 'ÿ';

         allowedSymbols = "0123456789";

         intercharacterGapSize = 0;

         // The check digit is computed and appended to both the printed and the encoded text by
         // GetBarcodeText.
         enableCheckSum = true;
         showCheckSum = true;

         barcodeTextPosition = PdfBarcodeTextPosition.BottomEmbedded;

         // set default value - done for EAN barcodes that need Supplement differently positioned
         supplementTextPosition = PdfBarcodeTextPosition.Top;

         // init position
         parityPatterns = new byte[10][];
         parityPatterns[0] = new byte[] { 0, 0, 0, 0, 0, 0 };
         parityPatterns[1] = new byte[] { 0, 0, 16, 0, 16, 16 };
         parityPatterns[2] = new byte[] { 0, 0, 16, 16, 0, 16 };
         parityPatterns[3] = new byte[] { 0, 0, 16, 16, 16, 0 };
         parityPatterns[4] = new byte[] { 0, 16, 0, 0, 16, 16 };
         parityPatterns[5] = new byte[] { 0, 16, 16, 0, 0, 16 };
         parityPatterns[6] = new byte[] { 0, 16, 16, 16, 0, 0 };
         parityPatterns[7] = new byte[] { 0, 16, 0, 16, 0, 16 };
         parityPatterns[8] = new byte[] { 0, 16, 0, 16, 16, 0 };
         parityPatterns[9] = new byte[] { 0, 16, 16, 0, 16, 0 };

         // init supplement position filter
         supplement2Parity = new byte[4][];
         supplement2Parity[0] = new byte[] { 0, 0 };
         supplement2Parity[1] = new byte[] { 0, 16 };
         supplement2Parity[2] = new byte[] { 16, 0 };
         supplement2Parity[3] = new byte[] { 16, 16 };

         // init supplement position filter
         supplement5Parity = new byte[10][];
         supplement5Parity[0] = new byte[] { 16, 16, 0, 0, 0 };
         supplement5Parity[1] = new byte[] { 16, 0, 16, 0, 0 };
         supplement5Parity[2] = new byte[] { 16, 0, 0, 16, 0 };
         supplement5Parity[3] = new byte[] { 16, 0, 0, 0, 16 };
         supplement5Parity[4] = new byte[] { 0, 16, 16, 0, 0 };
         supplement5Parity[5] = new byte[] { 0, 0, 16, 16, 0 };
         supplement5Parity[6] = new byte[] { 0, 0, 0, 16, 16 };
         supplement5Parity[7] = new byte[] { 0, 16, 0, 16, 0 };
         supplement5Parity[8] = new byte[] { 0, 16, 0, 0, 16 };
         supplement5Parity[9] = new byte[] { 0, 0, 16, 0, 16 };

         // init character to code array table
         previousUrl['ð'] = new EanBarcodeSymbol('ð', 0, new byte[] { 1, 1, 2 });
         // Patterns list module widths, with even positions drawn as bars. A leading 0 is a
         // zero-width bar that RenderSymbol skips, so ñ, the middle symbol and the parity digits
         // begin with a space.
         previousUrl['ñ'] = new EanBarcodeSymbol('ñ', 1, new byte[] { 0, 1, 1 });
         previousUrl['ý'] = new EanBarcodeSymbol('ý', 0, new byte[] { 1, 1, 1 });
         previousUrl['þ'] = new EanBarcodeSymbol('þ', 0, new byte[] { 0, 1, 1, 1, 1, 1 });
         previousUrl['ÿ'] = new EanBarcodeSymbol('ÿ', 0, new byte[] { 1, 1, 1 });
         // Plain '0' to '9' are used as-is for right-half digits and begin with a bar.
         previousUrl['0'] = new EanBarcodeSymbol('0', 0, new byte[] { 3, 2, 1, 1 });
         previousUrl['1'] = new EanBarcodeSymbol('1', 1, new byte[] { 2, 2, 2, 1 });
         previousUrl['2'] = new EanBarcodeSymbol('2', 2, new byte[] { 2, 1, 2, 2 });
         previousUrl['3'] = new EanBarcodeSymbol('3', 3, new byte[] { 1, 4, 1, 1 });
         previousUrl['4'] = new EanBarcodeSymbol('4', 4, new byte[] { 1, 1, 3, 2 });
         previousUrl['5'] = new EanBarcodeSymbol('5', 5, new byte[] { 1, 2, 3, 1 });
         previousUrl['6'] = new EanBarcodeSymbol('6', 6, new byte[] { 1, 1, 1, 4 });
         previousUrl['7'] = new EanBarcodeSymbol('7', 7, new byte[] { 1, 3, 1, 2 });
         previousUrl['8'] = new EanBarcodeSymbol('8', 8, new byte[] { 1, 2, 1, 3 });
         previousUrl['9'] = new EanBarcodeSymbol('9', 9, new byte[] { 3, 1, 1, 2 });

         // odd parity character definition
         previousUrl['\u0000'] = new EanBarcodeSymbol('\u0000', 0, new byte[] { 0, 3, 2, 1, 1 });
         // A digit value plus offset 0 selects these odd-parity left-half symbols.
         previousUrl['\u0001'] = new EanBarcodeSymbol('\u0001', 1, new byte[] { 0, 2, 2, 2, 1 });
         previousUrl['\u0002'] = new EanBarcodeSymbol('\u0002', 2, new byte[] { 0, 2, 1, 2, 2 });
         previousUrl['\u0003'] = new EanBarcodeSymbol('\u0003', 3, new byte[] { 0, 1, 4, 1, 1 });
         previousUrl['\u0004'] = new EanBarcodeSymbol('\u0004', 4, new byte[] { 0, 1, 1, 3, 2 });
         previousUrl['\u0005'] = new EanBarcodeSymbol('\u0005', 5, new byte[] { 0, 1, 2, 3, 1 });
         previousUrl['\u0006'] = new EanBarcodeSymbol('\u0006', 6, new byte[] { 0, 1, 1, 1, 4 });
         previousUrl['\u0007'] = new EanBarcodeSymbol('\u0007', 7, new byte[] { 0, 1, 3, 1, 2 });
         previousUrl['\u0008'] = new EanBarcodeSymbol('\u0008', 8, new byte[] { 0, 1, 2, 1, 3 });
         previousUrl['\t'] = new EanBarcodeSymbol('\t', 9, new byte[] { 0, 3, 1, 1, 2 });

         // even parity character definition
         previousUrl['\u0010'] = new EanBarcodeSymbol('\u0010', 0, new byte[] { 0, 1, 1, 2, 3 });
         previousUrl['\u0011'] = new EanBarcodeSymbol('\u0011', 1, new byte[] { 0, 1, 2, 2, 2 });
         previousUrl['\u0012'] = new EanBarcodeSymbol('\u0012', 2, new byte[] { 0, 2, 2, 1, 2 });
         previousUrl['\u0013'] = new EanBarcodeSymbol('\u0013', 3, new byte[] { 0, 1, 1, 4, 1 });
         previousUrl['\u0014'] = new EanBarcodeSymbol('\u0014', 4, new byte[] { 0, 2, 3, 1, 1 });
         previousUrl['\u0015'] = new EanBarcodeSymbol('\u0015', 5, new byte[] { 0, 1, 3, 2, 1 });
         previousUrl['\u0016'] = new EanBarcodeSymbol('\u0016', 6, new byte[] { 0, 4, 1, 1, 1 });
         previousUrl['\u0017'] = new EanBarcodeSymbol('\u0017', 7, new byte[] { 0, 2, 1, 3, 1 });
         previousUrl['\u0018'] = new EanBarcodeSymbol('\u0018', 8, new byte[] { 0, 3, 1, 2, 1 });
         previousUrl['\u0019'] = new EanBarcodeSymbol('\u0019', 9, new byte[] { 0, 2, 1, 1, 3 });
      }

      /// <summary>
      /// Gets the first digit of data string depending on the chosen type of the barcode.
      /// </summary>
      /// <returns>Returns first digit.</returns>
      protected virtual string GetFirstDigit()
      {
         // Takes the first character of the full printed text (prefix, data and check digit).
         // Render and GetActualWidth treat a result of non-zero width as a digit printed left of
         // the bars.
         var barcode = GetBarcodeText();

         return barcode.Substring(0, 1);
      }

      /// <summary>
      /// Gets a width of the barcode.
      /// </summary>
      /// <returns>Returns a width of the barcode.</returns>
      protected override double GetActualWidth()
      {
         var barcodeWidth = base.GetActualWidth();

         // For embedded text, room is added left of the bars for the first digit. Room is also
         // added right of them, either for the separate check digit or for a second first-digit
         // width. Example: a first digit 5 points wide with no separate check digit adds 10
         // points.
         if (barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded || barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
         {
            var overhang = GetFirstDigit();
            if (overhang.Length > 0)
            {
               barcodeWidth += font.GetStringWidth(overhang);
            }

            if (separateCheckDigit)
            {
               var checkSymbols = GetCheckSumSymbols();
               barcodeWidth += font.GetStringWidth(new string(checkSymbols));
            }
            else
            {
               if (overhang.Length > 0)
               {
                  barcodeWidth += font.GetStringWidth(overhang);
               }
            }
         }

         // adjust for supplement
         barcodeWidth += GetSupplementWidth();

         return barcodeWidth;
      }

      /// <summary>
      /// Gets a height of the barcode.
      /// </summary>
      /// <returns>Returns a height of the barcode.</returns>
      protected override double GetActualHeight()
      {
         // Example: yDimension 50, no quiet zones, font size 8. Top or Bottom text gives 58,
         // embedded text gives 54, and None gives 50.
         var height = yDimension + (QuietZoneBottom + QuietZoneTop) * xDimension;

         if (barcodeTextPosition != PdfBarcodeTextPosition.None)
         {
            var fontSize = font.Size;

            if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
            {
               height += fontSize;
            }

            if (barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded || barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
            {
               height += fontSize / 2;
            }
         }

         return height;
      }

      /// <summary>
      /// Retrieves characters used in checksum.
      /// </summary>
      protected internal override char[] GetCheckSumSymbols()
      {
         return GetCheckSumSymbols(data);
      }

      /// <summary>
      /// Retrieves characters used in checksum.
      /// </summary>
      protected char[] GetCheckSumSymbols(string checksumData)
      {
         // Always returns one character: the check digit computed over the prefix plus the given
         // data.
         var result = new char[1];

         // find check digit
         // start on the right
         int checksum = 0;

         // Weights run 3, 1, 3, … from the rightmost character, so the digit just before the check
         // digit gets weight 3.
         bool third = true;

         var finalData = GetDataPrefix() + checksumData;

         int index;
         // Example: 123456789012 gives 2*3 + 1*1 + 0*3 + 9*1 + 8*3 + 7*1 + 6*3 + 5*1 + 4*3 + 3*1 +
         // 2*3 + 1*1 = 92, so the check digit is 10 - 2 = 8.
         for (index = finalData.Length - 1; index >= 0; index--)
         {
            // if we are at the third just "multiply by 3" else "multiply by 1"
            int mul = third ? 3 : 1;
            // Subtracting 48 maps the characters '0' to '9' to the values 0 to 9.
            int digit = finalData[index] - 48;
            checksum += (digit * mul);

            // swap mul
            third = !third;
         }

         // check digit is zero when the sum is a multiple of 10
         if (checksum % 10 == 0)
         {
            // A sum such as 90 gives 0 here; the other branch would produce 10, which is not a
            // single digit.
            result[0] = '0';
         }
         else
         {
            result[0] = (char)(48 + (10 - (checksum % 10)));
         }

         return result;
      }

      /// <summary>
      /// Gets value of the barcode data.
      /// </summary>
      /// <returns>Returns value of the barcode data.</returns>
      protected override string GetBarcodeText()
      {
         char[] checkSymbol = null;

         string checkSymbolsText = "";
         // With checksums disabled, the text is just prefix plus data, and GetDataToEncode
         // receives one character fewer.
         if (enableCheckSum)
         {
            checkSymbol = GetCheckSumSymbols();

            foreach (char c in checkSymbol)
            {
               checkSymbolsText += c;
            }
         }

         // Example: data 123456789012 with no prefix gives 1234567890128, which is both printed
         // and encoded.
         return GetDataPrefix() + data + checkSymbolsText;
      }

      /// <summary>
      /// Gets the data prefix depending on the barcode type.
      /// </summary>
      /// <returns>Store barcode's prefix value.</returns>
      protected virtual string GetDataPrefix()
      {
         return "";
      }

      /// <summary>
      /// Retrieves the barcode bar and spaces symbol.
      /// </summary>
      /// <returns>Returns the barcode text.</returns>
      protected override string GetBarcodeSymbols()
      {
         // A start or stop symbol of char 0, or showStartStopCharacters turned off, drops that
         // guard from the symbol string. That also shifts the index Render treats as the middle
         // guard.
         string startCharacter = (startSymbol == 0 || !showStartStopCharacters) ? "" : new string(startSymbol, 1);
         string endCharacter = (stopSymbol == 0 || !showStartStopCharacters) ? "" : new string(stopSymbol, 1);
         string input = GetBarcodeText();

         input = startCharacter + GetDataToEncode(input) + endCharacter;
         return input;
      }

      /// <summary>
      /// Gets the barcode data encoding string.
      /// </summary>
      /// <param name="originalData">Specifies original data.</param>
      /// <returns>Returns components of the barcode for encoding.</returns>
      protected override string GetDataToEncode(string originalData)
      {
         StringBuilder builder = new StringBuilder();

         // first digit selects the parity pattern of the left half
         int number = originalData[0] - 48;
         // The first digit is not drawn as bars itself; it only selects this parity row, so it
         // must be '0' to '9' to index the ten rows.
         byte[] chars = parityPatterns[number];

         // The characters after the first are halved: 13 characters give 6 left of the middle
         // symbol and the remaining 6 after it.
         int wordLength = (originalData.Length - 1) / 2;
         for (int kindex = 1; kindex <= wordLength; kindex++)
         {
            int code = originalData[kindex] - 48;
            code += chars[kindex - 1];
            builder.Append((char)code);
         }

         builder.Append(middleSymbol);
         // The right half is copied as plain digit characters, which previousUrl draws bar-first.
         builder.Append(originalData.Substring(wordLength + 1));

         return builder.ToString();
      }

      /// <summary>
      /// Gets the index of the parity pattern used by the supplement.
      /// </summary>
      /// <returns>Returns "filter" value for finding supplement position.</returns>
      private int GetSupplementParity()
      {
         // Called only when the supplement is non-empty, so the setter's 2-or-5 rule holds.
         int supplementFilter = 0;

         // check if it's 2 digit supplement
         if (supplement.Length == 2)
         {
            int intData = int.Parse(supplement);
            // Example: 12 % 4 = 0, so supplement2Parity[0] {0,0} encodes both digits with the
            // odd-parity symbols.
            supplementFilter = intData % 4;
         }

         // check if it's 5 digit supplement
         if (supplement.Length == 5)
         {
            int evenDigit = supplement[0] - 48;
            int oddDigit = supplement[1] - 48;
            int evenDigit1 = supplement[2] - 48;
            int oddDigit1 = supplement[3] - 48;
            int evenDigit2 = supplement[4] - 48;
            // Positions 1, 3 and 5 are weighted 3, and positions 2 and 4 are weighted 9. Example:
            // 54321 gives (5+3+1)*3 + (4+2)*9 = 27 + 54 = 81, which selects row 1.
            int evenSum = (evenDigit + evenDigit1 + evenDigit2) * 3;
            int oddSum = (oddDigit + oddDigit1) * 9;
            supplementFilter = (evenSum + oddSum) % 10;
         }

         return supplementFilter;
      }

      /// <summary>
      /// Prepares the symbol intervals for the supplement.
      /// </summary>
      /// <returns>Returns symbols for printing the supplement</returns>
      private string GetSupplementSymbols()
      {
         // Builds ð, then each digit plus its 0/16 offset, with ñ between digits: 2 digits give 4
         // symbols and 5 digits give 10.
         StringBuilder f = new StringBuilder();

         // generate start char
         f.Append('ð');

         int n = GetSupplementParity();

         byte[] intervalCode;

         // check if 2 digit supplement or 5 digit supplement
         if (supplement.Length == 2)
         {
            intervalCode = supplement2Parity[n];
         }
         else
         {
            intervalCode = supplement5Parity[n];
         }

         for (int s = 0; s < supplement.Length; s++)
         {
            int input = supplement[s] - 48;
            input += intervalCode[s];
            f.Append((char)input);

            // append interval char
            if (s != supplement.Length - 1)
            {
               f.Append('ñ');
            }
         }

         return f.ToString();
      }

      /// <summary>
      /// Gets the width of supplement.
      /// </summary>
      /// <returns>Returns width of supplement.</returns>
      private double GetSupplementWidth()
      {
         var supplementWidth = 0d;

         if (supplement != null && supplement.Length > 0)
         {
            // The same symbol list is rebuilt in RenderSupplement, so the measured and drawn
            // supplements agree.
            var symbols = GetSupplementSymbols();

            for (int i = 0; i < symbols.Length; i++)
            {
               var fontInfo = previousUrl[symbols[i]];
               supplementWidth += fontInfo.GetWidth(1) * xDimension;
            }

            // The gap sits before the supplement and the right quiet zone after it;
            // RenderSupplement subtracts the gap to get the span it draws from the right edge.
            supplementWidth += supplementGap * xDimension + QuietZoneRight * xDimension;
         }

         return supplementWidth;
      }

      /// <summary>
      /// Renders the barcode.
      /// </summary>
      protected internal override void Render()
      {
         var barStrokeValue = xDimension;
         var barHeight = yDimension;

         var barcodeHeight = GetActualHeight();
         var barcodeWidth = Width;
         var supplementHeight = 0d;
         var supplementWidth = 0d;

         // Non-embedded text goes through base.Render plus the supplement. Embedded text is drawn
         // here in order: bars, overhang first digit, grouped data text, optional separate check
         // digit, then the supplement.
         var barcodeText = GetBarcodeText();

         // Despite their names, supplementHeight holds a text width here and supplementWidth holds
         // the font size; below, the font size serves as the height of the text band cut from the
         // bars.
         supplementHeight = font.GetStringWidth(barcodeText);
         supplementWidth = font.Size;

         if (barcodeTextPosition != PdfBarcodeTextPosition.TopEmbedded && barcodeTextPosition != PdfBarcodeTextPosition.BottomEmbedded)
         {
            base.Render();

            // Passes the bar area without the quiet zones, in which the supplement is centred
            // vertically.
            RenderSupplement(barcodeHeight - (QuietZoneBottom + QuietZoneTop) * barStrokeValue, supplementWidth);
         }
         else
         {
            var barcodeSymbol = GetBarcodeSymbols();
            var barcodeSymbolWidth = GetBarcodeWidth();
            // A zero-width symbol string draws nothing, not even the background.
            if (barcodeSymbolWidth == 0)
            {
               return;
            }

            // adjust the barcode y position
            var barcodeTop = top + QuietZoneTop * barStrokeValue;

            // paint the background
            if (backgroundColor != null)
            {
               renderer.DrawBar(left, top, barcodeWidth, barcodeHeight, backgroundColor);
            }

            // From here on, barcodeHeight is the area inside the quiet zones and serves as the box
            // for all text.
            barcodeHeight -= (QuietZoneBottom + QuietZoneTop) * barStrokeValue;

            double firstDigit = font.GetStringWidth(GetFirstDigit());

            // get checksum width
            double lastDigit = 0;
            char[] checkSymbols;
            if (separateCheckDigit)
            {
               checkSymbols = GetCheckSumSymbols();
               lastDigit = font.GetStringWidth(new string(checkSymbols));
            }

            // Bars start after the left quiet zone and the first-digit overhang. Positions are
            // relative to left because RenderSymbol adds it.
            var characterLeft = firstDigit + QuietZoneLeft * barStrokeValue;
            double symbolHeight = 0;
            double padding = 0;
            double alignY = 0;

            // draw the barcode
            for (int i = 0; i < barcodeSymbol.Length; i++)
            {
               // guard bars are drawn longer than the data bars
               if (i == 0 || i == barcodeSymbol.Length - 1 || (splitData && i == barcodeSymbol.Length / 2))
               {
                  padding = 0;
               }
               else
               {
                  // Data bars lose half the font size in height. With 15 symbols (start, 6 left,
                  // middle, 6 right, stop), index 7 is the middle guard, so indices 0, 7 and 14
                  // stay full height.
                  padding = supplementWidth / 2;
               }

               if (barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
               {
                  // For TopEmbedded, guard bars move down by half the font size and data bars by
                  // the full font size, so both end at the same bottom and text fits above. For
                  // other positions alignY stays 0 and data bars stop short at the bottom.
                  alignY = padding + supplementWidth / 2;
               }

               // draw the character
               symbolHeight = RenderSymbol(barcodeSymbol[i], characterLeft, barcodeTop + alignY, barHeight - padding, barStrokeValue);
               // RenderSymbol returns the horizontal advance, although the variable is named
               // symbolHeight, so symbols are laid end to end.
               characterLeft += symbolHeight;
            }

            PdfStringVerticalAlign verticalAlign = barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

            // draw first overhang digit
            if (firstDigit > 0)
            {
               // Off the shared baseline, the digit box is inset half a font size from the top and
               // is one font size shorter.
               var textTop = firstDigitOnSameBaseline ? barcodeTop : barcodeTop + supplementWidth / 2;
               var textHeight = firstDigitOnSameBaseline ? barcodeHeight : barcodeHeight - supplementWidth;
               renderer.DrawText(GetFirstDigit(), font, left + QuietZoneLeft * barStrokeValue, textTop, firstDigit, textHeight, firstDigit, PdfStringHorizontalAlign.Left, verticalAlign, textColor, null);
            }

            // adjust rightmost position
            var digitAdjustment = 3 * barStrokeValue;

            // draw data over the barcode
            if (splitData)
            {
               // startIndex skips the first character when GetFirstDigit has non-zero width and is
               // already drawn left of the bars.
               int startIndex = firstDigit > 0 ? 1 : 0;

               // Each group box is groupEncodeCount digits of digitModuleCount modules, for
               // example 6 * 7 = 42 modules, placed 3 modules (digitAdjustment) past the overhang.
               var barcodeInfoWidth = digitModuleCount * barStrokeValue * groupEncodeCount;
               // Example: 1234567890128 prints 234567 in the first box and 890128 in the second.
               var barcodeInfo = barcodeText.Substring(startIndex, groupDisplayCount);

               supplementHeight = font.GetStringWidth(barcodeInfo);
               renderer.DrawText(barcodeInfo, font, left + QuietZoneLeft * barStrokeValue + firstDigit + digitAdjustment, barcodeTop, barcodeInfoWidth, barcodeHeight, supplementHeight, verticalAlign, textColor, null);

               barcodeInfo = barcodeText.Substring(groupDisplayCount + startIndex);

               // remove check digit
               if (separateCheckDigit)
               {
                  barcodeInfo = barcodeInfo.Substring(0, barcodeInfo.Length - 1);
               }

               supplementHeight = font.GetStringWidth(barcodeInfo);

               // The second box starts after the first box plus another digitAdjustment and one
               // more module.
               renderer.DrawText(barcodeInfo, font, left + QuietZoneLeft * barStrokeValue + firstDigit + digitAdjustment + barcodeInfoWidth + digitAdjustment + barStrokeValue, barcodeTop, barcodeInfoWidth, barcodeHeight, supplementHeight, verticalAlign, textColor, null);
            }
            else
            {
               // Without splitting, one box spans 7 modules per required data digit plus 3
               // modules; supplementHeight is reused as that width.
               supplementHeight = digitModuleCount * barStrokeValue * requiredLength[0] + digitAdjustment;

               var barcodeInfo = barcodeText;

               // remove overhang digit
               if (firstDigit > 0)
               {
                  barcodeInfo = barcodeInfo.Substring(1);
               }

               // remove check digit
               if (separateCheckDigit)
               {
                  barcodeInfo = barcodeInfo.Substring(0, barcodeInfo.Length - 1);
               }

               renderer.DrawText(barcodeInfo, font, left + QuietZoneLeft * barStrokeValue + firstDigit + 1 + digitAdjustment, barcodeTop, supplementHeight, barcodeHeight, supplementHeight, verticalAlign, textColor, null);
            }

            // draw check digit
            if (separateCheckDigit)
            {
               verticalAlign = barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

               // The check digit is right-aligned at the base bar width minus both quiet zones,
               // measured past the overhang.
               var alignX = base.GetActualWidth() - (QuietZoneLeft + QuietZoneRight) * barStrokeValue;

               var barcodeInfo = barcodeText.Substring(barcodeText.Length - 1);

               renderer.DrawText(barcodeInfo, font, left + QuietZoneLeft * barStrokeValue + firstDigit + alignX, barcodeTop + supplementWidth / 2, lastDigit, barcodeHeight - supplementWidth, lastDigit, PdfStringHorizontalAlign.Right, verticalAlign, textColor, null);
            }

            // print supplement
            RenderSupplement(barcodeHeight, supplementWidth);
         }
      }

      /// <summary>
      /// Draws specified barcode symbol.
      /// </summary>
      /// <param name="symbol">Specifies character symbol.</param>
      /// <param name="left">Specifies a left position to draw character.</param>
      /// <param name="top">Specifies a top position to draw character.</param>
      /// <param name="height">Specifies a height whole character should fit into.</param>
      /// <param name="unit">Specifies a barcode unit used to scale the widths of the bars.</param>
      /// <returns>Returns a character's width in barcode units.</returns>
      internal override double RenderSymbol(char symbol, double left, double top, double height, double unit)
      {
         // width is the sign applied to the adjustment on each advance and flips after every drawn
         // element; the cases below preset it for particular digits.
         int width = 1;
         double fontWidth = 0;
         EanBarcodeSymbol fontInfo;
         // For the listed symbols, fontWidth becomes plus or minus barAdjustment. Below it turns
         // into scale, which narrows each drawn bar and shifts each advance with alternating sign.
         switch (symbol)
         {
            case '\u0001':
               fontWidth = barAdjustment;
               width = -1;
               break;
            case '\u0002':
               fontWidth = barAdjustment;
               width = -1;
               break;
            case '\u0007':
               fontWidth = -barAdjustment;
               width = 1;
               break;
            case '\u0008':
               fontWidth = -barAdjustment;
               width = 1;
               break;
            case '\u0011':
               fontWidth = -barAdjustment;
               width = 1;
               break;
            case '\u0012':
               fontWidth = -barAdjustment;
               width = 1;
               break;
            case '\u0017':
               fontWidth = barAdjustment;
               width = -1;
               break;
            case '\u0018':
               fontWidth = barAdjustment;
               width = -1;
               break;
            case '1':
               fontWidth = -barAdjustment;
               width = 1;
               break;
            case '2':
               fontWidth = -barAdjustment;
               width = 1;
               break;
            case '7':
               fontWidth = barAdjustment;
               width = -1;
               break;
            case '8':
               fontWidth = barAdjustment;
               width = -1;
               break;
            default:
               break;
         }

         // get font info
         fontInfo = (EanBarcodeSymbol)previousUrl[symbol];

         // offset keeps the relative start so that the return value is the advance alone.
         double offset = left;

         // calculate correct left position afterwards fontWidth must be used
         left = this.left + left;

         // When the lookup gives null, nothing is drawn and 0 is returned.
         if (fontInfo != null)
         {
            var symbolPattern = fontInfo.Pattern;
            var scale = unit * fontWidth;

            for (int i = 0; i < symbolPattern.Length; i++)
            {
               // Even positions are bars and odd positions are spaces.
               if (i % 2 == 0)
               {
                  // stop paint for negative or empty symbol width
                  if (symbolPattern[i] * unit - barWidthReduction > 0)
                  {
                     // The bar is narrowed by barWidthReduction, split evenly on both sides.
                     renderer.DrawBar(left + barWidthReduction / 2, top, symbolPattern[i] * unit - barWidthReduction - scale, height, barColor);
                  }
               }

               // Zero entries neither advance nor flip the sign, so the next entry keeps its odd
               // index and acts as a space. Example: {0,3,2,1,1} at unit 1 with no reduction or
               // adjustment draws bars of 2 and 1 and returns 7.
               if (symbolPattern[i] > 0)
               {
                  // adjust offsets for supplement
                  left += symbolPattern[i] * unit + width * scale;
                  width = -width;
               }
            }
         }

         return left - this.left - offset;
      }

      /// <summary>
      /// Prints symbol's coding and supplement based on supplement's text position.
      /// </summary>
      /// <param name="barcodeHeight">Specifies the barcode height of the printed text.</param>
      /// <param name="supplementTextHeight">Specifies the supplement text height of the printed text.</param>
      private void RenderSupplement(double barcodeHeight, double supplementTextHeight)
      {
         // Does nothing when there is no supplement.
         if (supplement != null && supplement.Length > 0)
         {
            var unit = xDimension;

            var supplementSymbolHeight = supplementYDimension;

            // roundY is the supplement's total block height: its bars plus the text height when
            // text is shown.
            var roundY = supplementSymbolHeight;

            if (supplementTextPosition != PdfBarcodeTextPosition.None)
            {
               roundY += supplementTextHeight;
            }

            // This is the supplement symbols plus the right quiet zone; subtracting it from Width
            // places the supplement at the right end.
            var cancelSymbolWidth = GetSupplementWidth() - supplementGap * unit;

            // supplement starts at the right side of the barcode
            var symbolWidth = Width - cancelSymbolWidth;

            var cancelFontWidth = 0d;
            // The block is centred vertically in barcodeHeight, below the top quiet zone.
            var cancelY = top + QuietZoneTop * unit + (barcodeHeight - roundY) / 2;
            var textTopAlign = cancelY;
            // With text on top, the bars drop by the text height so the text sits above them.
            if (supplementTextPosition == PdfBarcodeTextPosition.Top || supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded)
            {
               textTopAlign += supplementTextHeight;
            }

            var symbols = GetSupplementSymbols();

            // render supplement
            for (int i = 0; i < symbols.Length; i++)
            {
               // RenderSymbol takes x relative to left and returns the advance, so symbolWidth
               // walks across the supplement.
               cancelFontWidth = RenderSymbol(symbols[i], symbolWidth, textTopAlign, supplementSymbolHeight, unit);
               symbolWidth += cancelFontWidth;
            }

            // optional print supplement
            if (supplementTextPosition != PdfBarcodeTextPosition.None)
            {
               PdfStringVerticalAlign verticalAlign = supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded || supplementTextPosition == PdfBarcodeTextPosition.Top ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

               var supplementValueWidth = font.GetStringWidth(supplement);

               // The text box covers the same horizontal span and the full block height, aligned
               // to the top or bottom.
               renderer.DrawText(supplement, font, this.left + Width - cancelSymbolWidth, cancelY, cancelSymbolWidth, roundY, supplementValueWidth, verticalAlign, textColor, null);
            }
         }
      }
   }
}
