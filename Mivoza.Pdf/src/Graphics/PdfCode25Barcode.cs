namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the code 2 of 5 barcode.
	/// </summary>
	public class PdfCode25Barcode : Pdf1DBarcode
	{
		/// <summary>
		/// Initializes a new instance of PdfCode25Barcode class and sets the default properties.
		/// </summary>
		public PdfCode25Barcode()
		{
		}
		/// <summary>
		/// Initializes a new instance of PdfCode25Barcode class, sets the default properties and the barcode value.
		/// </summary>
		public PdfCode25Barcode(string data): base(data)
		{
			
		}


		/// <summary>
		/// Set to 3 by Initialize. Any pattern element greater than 1 is drawn at moduleWidth times
		/// this ratio.
		/// </summary>
		protected double wideToNarrowRatio;

		/// <summary>
		/// Gets or sets a ratio of a wide to a narrow barcode elements. The narrow element width is defined by the BarWidth property.
		/// </summary>
		public double WideToNarrowRatio
		{
			get{return wideToNarrowRatio;}
			set{wideToNarrowRatio=value;}
		}

		/// <summary>
		/// Initializes the code25 bar specific properties.
		/// </summary>
		protected override void Initialize()
		{

			startSymbol='\u00fe';
			stopSymbol='\u00ff';
			// The checksum below assumes every character is a digit.
			allowedSymbols="0123456789";
			wideToNarrowRatio=3d;
			// Each digit pattern has nine elements alternating bar, space, bar. A 3 marks a wide
			// element and a 1 a narrow one.
			previousUrl['0']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('0', 0,new byte[]{1,1,1,1,3,1,3,1,1});
			previousUrl['1']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('1', 1,new byte[]{3,1,1,1,1,1,1,1,3});
			previousUrl['2']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('2', 2,new byte[]{1,1,3,1,1,1,1,1,3});
			previousUrl['3']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('3', 3,new byte[]{3,1,3,1,1,1,1,1,1});
			previousUrl['4']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('4', 4,new byte[]{1,1,1,1,3,1,1,1,3});
			previousUrl['5']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('5', 5,new byte[]{3,1,1,1,3,1,1,1,1});
			previousUrl['6']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('6', 6,new byte[]{1,1,3,1,3,1,1,1,1});
			previousUrl['7']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('7', 7,new byte[]{1,1,1,1,1,1,3,1,3});
			previousUrl['8']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('8', 8,new byte[]{3,1,1,1,1,1,3,1,1});
			previousUrl['9']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('9', 9,new byte[]{1,1,3,1,1,1,3,1,1});
			//start
			previousUrl['\u00fe']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u00fe', 0,new byte[]{3,1,3,1,1});
			// The stop pattern has five elements, like the start pattern. Both are stored with the
			// value 0.
			previousUrl['\u00ff']=new Mivoza.Pdf.Pcl.BarcodeSymbolInfo('\u00ff', 0,new byte[]{3,1,1,1,3});
		}

		/// <summary>
		/// Calculates a checksum.
		/// </summary>
		/// <returns>Returns a checksum.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			if(enableCheckSum)
			{
				char[] returnValue=new char[1];
				int checkSumValue=0;
				bool isOdd=true;
				// Weights run from the rightmost digit: 3, 1, 3 and so on. For "123", the sum is
				// 3·3 + 2·1 + 1·3 = 14, which gives the check digit 10 − 4 = 6.
				for(int i=data.Length-1;i>=0;i--)
				{
					int multiplier=isOdd?3:1;
					// A non-digit character gives a value outside 0..9 and silently distorts the
					// sum.
					int s=data[i]-'0';
					checkSumValue+=s*multiplier;
					isOdd=!isOdd;
				}
				// This branch avoids producing 10 when the sum is already a multiple of 10. Empty
				// data also lands here and yields '0'.
				if(checkSumValue%10==0)
				{
					returnValue[0]='0';
				}
				else
				{
					returnValue[0]=(char)('0'+(10-checkSumValue%10));
				}
				return returnValue;
			}
			return null;
		}

		/// <summary>
		/// Gets a width of a single line representing the symbol width in pixels.
		/// </summary>
		/// <param name="symbol">Symbol.</param>
		/// <returns>The widtd in pixels.</returns>
		internal override double GetSymbolWidth(char symbol)
		{
			Mivoza.Pdf.Pcl.BarcodeSymbolInfo symbolInfo=previousUrl[symbol];
			if(symbolInfo==null)
			{
				// An unknown symbol takes up no width.
				return 0d;
			}
			return symbolInfo.GetWidth(wideToNarrowRatio);
		}

		/// <summary>
		/// Draws the the specified symbol.
		/// </summary>
		/// <param name="symbol">The symbol to draw.</param>
		/// <param name="x">X start position.</param>
		/// <param name="y">Y start position.</param>
		/// <param name="height">Barcode height.</param>
		/// <param name="moduleWidth">One module width</param>
		/// <returns>Returns a width of the drawn barcode element.</returns>
		internal override double RenderSymbol(char symbol, double x, double y, double height, double moduleWidth)
		{
			Mivoza.Pdf.Pcl.BarcodeSymbolInfo symbolInfo=previousUrl[symbol];
			double start=x;
			// The left offset shifts the drawing and is subtracted again in the result. The
			// returned width therefore excludes it.
			x+=left;
			if(symbolInfo!=null)
			{
				for(int i=0;i<symbolInfo.Pattern.Length; i++)
				{
					// Even indices are bars and odd indices are spaces. Only the bars are painted.
					if(i%2==0)
					{
						if(symbolInfo.Pattern[i]>1)
						{
							// The bar is narrowed by barWidthReduction and centred by half of it.
							// The position still advances by the full width, so the layout is
							// unchanged.
							this.renderer.DrawBar(x+barWidthReduction/2d, y, moduleWidth*wideToNarrowRatio-barWidthReduction, height, barColor);
							x+=moduleWidth*wideToNarrowRatio;
						}
						else
						{
							this.renderer.DrawBar(x+barWidthReduction/2d, y, moduleWidth-barWidthReduction, height, barColor);
							x+=moduleWidth;
						}
					}
					else
					{
						// Only the distinction between 1 and greater than 1 matters here. A stored
						// 3 is drawn at wideToNarrowRatio, not at triple width.
						if(symbolInfo.Pattern[i]>1)
						{
							x+=moduleWidth*wideToNarrowRatio;
						}
						else
						{
							x+=moduleWidth;
						}
					}
				}
			}
			// The result is the advance caused by the pattern alone. When symbolInfo is null, this
			// is 0.
			return x-left-start;
		}
	
	}
}
