using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
   /// <summary>
   /// Specifies a base class for POSTNET postal barcodes.
   /// </summary>
   public abstract class PdfPostalBarcode : Pdf1DBarcode
   {
      public PdfPostalBarcode()
         : base()
      {
      }

      public PdfPostalBarcode(string data)
         : base(data)
      {
      }

      /// <summary>
      /// Initializes the fields.
      /// </summary>
      protected override void Initialize()
      {
         enableCheckSum = true;
      }

      /// <summary>
      /// Renders the barcode.
      /// </summary>
      protected internal override void Render()
      {
         var barcodeSymbol = GetBarcodeSymbols();
         var barcodeWidth = GetBarcodeWidth();
         if (barcodeWidth == 0)
         {
            return;
         }

         var textWidth = 0d;
         var textHeight = 0d;
         var barcodeHeight = Height;
         barcodeHeight -= (QuietZoneBottom + QuietZoneTop) * xDimension;
         var barcodeWidth2 = Width;
         var barcodeTop = top + QuietZoneTop * xDimension;

         // get required data
         var barcodeText = GetBarcodeText();

         // adjust variables if TEXT and BARCODE it's top printed
         if (barcodeTextPosition != PdfBarcodeTextPosition.None)
         {
            textWidth = font.GetStringWidth(barcodeText);
            textHeight = font.Size;
            // One extra unit separates the text from the bars, whether the text is placed above or
            // below.
            barcodeHeight = barcodeHeight - textHeight - 1;

            if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
            {
               // When the text is above, the bars start below it. This value is not offset by the
               // top quiet zone, unlike the default.
               barcodeTop = top + textHeight + 1;
            }
         }

         // paint the background
         if (backgroundColor != null)
         {
            renderer.DrawBar(left, top, barcodeWidth2, Height, backgroundColor);
         }

         // This position is relative to this.left, because RenderCharacter adds this.left itself.
         var symbolLeft = QuietZoneLeft * xDimension;

         // draw the barcode
         for (int i = 0; i < barcodeSymbol.Length; i++)
         {
            // draw the character
            var symbolWitdh = RenderSymbol(barcodeSymbol[i], symbolLeft, barcodeTop, barcodeHeight, xDimension);
            symbolLeft += symbolWitdh + intercharacterGapSize * xDimension;
         }

         // draw text
         if (barcodeTextPosition != PdfBarcodeTextPosition.None)
         {
            var alignment = (barcodeTextPosition == PdfBarcodeTextPosition.Top ||
                barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded) ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

            renderer.DrawText(barcodeText, font, this.left, this.top + QuietZoneTop * xDimension, Width, Height - (QuietZoneBottom + QuietZoneTop) * xDimension, textWidth, alignment, textColor, backgroundColor);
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
         var fontInfo = previousUrl[symbol];

         var offset = left;

         // calculate correct left position afterwards fontWidth must be used
         left += this.left;

         if (fontInfo != null)
         {
            var symbolTemplate = fontInfo.Pattern;
            for (int i = 0; i < symbolTemplate.Length; i++)
            {
               // full tracker
               if (symbolTemplate[i] == 1)
               {
                  renderer.DrawBar(left + barWidthReduction / 2, top + height / 2, unit - barWidthReduction, height / 2, barColor);
               }

               // full bar
               if (symbolTemplate[i] == 2)
               {
                  renderer.DrawBar(left + barWidthReduction / 2, top, unit - barWidthReduction, height, barColor);
               }

               // high bar
               if (symbolTemplate[i] == 3)
               {
                  renderer.DrawBar(left + barWidthReduction / 2, top, unit - barWidthReduction, 0.625 * height, barColor);
               }

               // low bar
               if (symbolTemplate[i] == 0)
               {
                  renderer.DrawBar(left + barWidthReduction / 2, top + 0.375 * height, unit - barWidthReduction, 0.25 * height, barColor);
               }

               // medium size bar
               if (symbolTemplate[i] == 6)
               {
                  renderer.DrawBar(left + barWidthReduction / 2, top + 0.375 * height, unit - barWidthReduction, 0.625 * height, barColor);
               }

               // Each bar takes one unit, followed by a one-unit space. A pattern of n bars
               // therefore spans 2n - 1 units, for example 5 bars span 9 units.
               left += unit;

               // leave a space after every bar but the last
               if (i != symbolTemplate.Length - 1)
               {
                  left += unit;
               }
            }
         }

         return left - this.left - offset;
      }
   }
}
