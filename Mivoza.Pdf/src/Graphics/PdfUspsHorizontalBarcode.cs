/*
 * Draws a USPS barcode rotated so that its bars run horizontally and stack downward. Initialize
 * sets 9 pt bars 72 pt long, one-unit quiet zones and no text. Width and height are therefore
 * swapped relative to a normal barcode: width comes from the bar length plus the top and bottom
 * quiet zones. Render draws one bar per symbol, stepping down by two bar thicknesses each time.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Horizontal barcode object for United States Postal Service (USPS).
	/// </summary>
	public class PdfUspsHorizontalBarcode : Pdf1DBarcode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsHorizontalBarcode"/> class.
        /// </summary>
        public PdfUspsHorizontalBarcode() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfUspsHorizontalBarcode"/> class using the specified data.
        /// </summary>
        /// <param name="data">The barcode data</param>
        public PdfUspsHorizontalBarcode(string data) : base(data) { }

        protected override void Initialize()
        {
            // Quiet zones are measured in xDimension units, as the width and offset calculations
            // below multiply them by it.
            QuietZones.Left = QuietZones.Right = QuietZones.Top = QuietZones.Bottom = 1d;
			stopSymbol = 'E';
			barcodeTextPosition = PdfBarcodeTextPosition.None;
			allowedSymbols = "1";
			// 0.125 inch and 1 inch at 72 points per inch give 9 pt and 72 pt.
			xDimension = 0.125d * 72d;
			yDimension = 1.0d * 72d;
			intercharacterGapSize = 0d;
			previousUrl['1'] = new BarcodeCharacter('1', 1, new byte[] { 1, 1 });
			previousUrl['E'] = new BarcodeCharacter('E', 1, new byte[] { 1 });
		}

		protected override double GetActualWidth()
		{
			double width;
			// With the defaults: 72 + (1 + 1) * 9 = 90 points. Text above or below adds the font
			// size.
			width = yDimension + (quietZones.Bottom + quietZones.Top) * xDimension;

			if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
			{
				if (font != null)
				{
					width += font.Size;
				}
			}

			return width;
		}

		protected override double GetActualHeight()
		{
			// Height is the module count times xDimension, because the symbol runs vertically.
			return GetBarcodeWidth() * xDimension;
		}

		protected internal override void Render()
		{
			string bars = GetBarcodeSymbols();

			double barcodeWidth = GetActualWidth();

			// The width is 0 only if the dimensions and quiet zones are set so; nothing is drawn
			// then.
			if (barcodeWidth == 0)
			{
				return;
			}

			double textWidth = 0;
            double textFontSize = 0;

			double actualHeight = Height;
			double actualWidth = Width;
			// Bars start below the bottom quiet zone, measured from top.
			double barsOffsetY = top + quietZones.Bottom * xDimension;

			string barcodeText = GetBarcodeText();

			if (barcodeTextPosition != PdfBarcodeTextPosition.None)
			{
				textWidth = font.GetStringWidth(barcodeText);
				textFontSize = font.Size;
			}

			if (backgroundColor != null)
			{
				renderer.DrawBar(left, top, actualWidth, actualHeight, backgroundColor);
			}

			// The box passed to DrawText excludes the top and bottom quiet zones.
			actualHeight -= (quietZones.Bottom + quietZones.Top) * xDimension;

			if (barcodeTextPosition != PdfBarcodeTextPosition.None)
			{
				if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
				{
					if (barcodeTextPosition == PdfBarcodeTextPosition.Top)
					{
						barsOffsetY += textFontSize + 1.0d;
					}
				}
			}

			double barsOffsetX;
			barsOffsetX = left + quietZones.Left * xDimension;

			// Every character of bars gets the same bar, whatever the character is. The gap
			// between bars equals one bar thickness, hence the 2 * xDimension step.
			for (int i = 0; i < bars.Length; i += 1)
			{
				renderer.DrawBar(barsOffsetX, barsOffsetY, yDimension, xDimension, barColor);
				barsOffsetY += 2 * xDimension;
			}

			if (barcodeTextPosition != PdfBarcodeTextPosition.None)
			{
				PdfStringVerticalAlign vAlign;
				vAlign = barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;
				renderer.DrawText(barcodeText, font, left, top + quietZones.Bottom * xDimension, barcodeWidth, actualHeight, textWidth, vAlign, textColor, backgroundColor);
			}
		}

		protected override string GetDataToEncode(string originalData)
		{
			// Produces one '1' fewer than the input length. Example: "111" gives "11". Empty input
			// makes PadLeft throw ArgumentOutOfRangeException.
			return "".PadLeft((originalData.Length - 1), '1');
		}
	}
}
