/*
 * Holds the state shared by all barcodes: colours, quiet zones, module dimensions, position and a
 * BarcodeRenderer whose Graphics is the drawing target. Derived classes override validation,
 * sizing and Render, and base each of these on the fields here. They turn symbol patterns into bar
 * runs with GetBarsArray and then draw them with RenderBars. RenderBars sends every filled bar
 * through the renderer's DrawBar in the bar colour.
 */
using System;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    public abstract class PdfBarcode
    {
        /// <summary>
        /// The Graphics property reads and writes this renderer's Graphics, so the target must be
        /// set there before RenderBars can draw.
        /// </summary>
        internal BarcodeRenderer renderer;
        protected double left;
        internal double top;
        protected PdfColor backgroundColor;
        protected PdfColor barColor;
        protected PdfColor textColor;
        protected string data;

        protected PdfBarcodeQuietZones quietZones;
        protected double xDimension;
        protected double yDimension;

        public PdfBarcode()
        {
            // Defaults are white background, black bars and text, 0.864 module width, 50-point
            // height and 3-point quiet zones on every side.
            this.backgroundColor = new PdfRgbColor(255, 255, 255);
            this.barColor = new PdfRgbColor(0, 0, 0);
            this.textColor = new PdfRgbColor(0, 0, 0);

            this.renderer = new BarcodeRenderer();

            this.xDimension = 0.864;
            this.yDimension = 50; // 50 points.

            this.quietZones = new PdfBarcodeQuietZones();
            this.quietZones.Left = this.quietZones.Right = this.quietZones.Top = this.quietZones.Bottom = 3; // 3 points
        }

        internal PdfGraphics Graphics
        {
            get
            {
                return this.renderer.Graphics;
            }
            set
            {
                this.renderer.Graphics = value;
            }
        }

        internal double QuietZoneLeft
        {
            get
            {
                return this.quietZones.Left;
            }
        }

        internal double QuietZoneRight
        {
            get
            {
                return this.quietZones.Right;
            }
        }

        internal double QuietZoneTop
        {
            get
            {
                return this.quietZones.Top;
            }
        }

        internal double QuietZoneBottom
        {
            get
            {
                return this.quietZones.Bottom;
            }
        }

        internal double Left
        {
            get
            {
                return this.left;
            }
            set
            {
                this.left = value;
            }
        }

        internal double Top
        {
            get
            {
                return this.top;
            }
            set
            {
                this.top = value;
            }
        }

        public double Width
        {
            get
            {
                // Computed on each read by the virtual GetActualWidth and GetActualHeight, which
                // return 0 here until a subclass overrides them.
                return GetActualWidth();
            }
        }

        public double Height
        {
            get
            {
                return GetActualHeight();
            }
        }

        public PdfColor BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
            set
            {
                this.backgroundColor = value;
            }
        }

        public PdfColor BarColor
        {
            get
            {
                return this.barColor;
            }
            set
            {
                this.barColor = value;
            }
        }

        public PdfColor TextColor
        {
            get
            {
                return this.textColor;
            }
            set
            {
                this.textColor = value;
            }
        }

        public string Data
        {
            get
            {
                return this.data;
            }
            set
            {
                // Validation runs before assignment, so a rejected value leaves the previous data
                // untouched; the base ValidateData accepts anything, null included.
                if (!ValidateData(value))
                {
                    throw new System.ArgumentOutOfRangeException("Data", "Unsupported characters in barcode data or invalid data length.");
                }
                this.data = value;
            }
        }

        public PdfBarcodeQuietZones QuietZones
        {
            get
            {
                return this.quietZones;
            }
        }

        public double XDimension
        {
            get
            {
                return this.xDimension;
            }
            set
            {
                // Zero or negative widths throw and keep the old value; YDimension applies the
                // same rule but is virtual, so subclasses may replace it.
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException("XDimension", "XDimension cannot be less than or equal to zero.");
                }
                this.xDimension = value;
            }
        }

        public virtual double YDimension
        {
            get
            {
                return this.yDimension;
            }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException("YDimension", "YDimension cannot be less than or equal to zero.");
                }
                this.yDimension = value;
            }
        }

        protected virtual void Initialize() { }

        protected virtual double GetActualWidth()
        {
            return 0;
        }

        protected virtual double GetActualHeight()
        {
            return 0;
        }

        protected internal virtual bool ValidateData(string rawData)
        {
            return true;
        }

        protected internal virtual void Render() { }

        internal virtual double RenderSymbol(char character, double x, double y, double width, double height)
        {
            return 0;
        }

        /// <summary>
        /// Entries of bars are run widths in modules; each is multiplied by barWidth, and runs
        /// alternate bar and space, starting with a bar when evenIsBar is true. Example: {2,1,3}
        /// with barWidth 0.5 draws a bar 1 wide at left, skips 0.5, then draws a bar 1.5 wide at
        /// left+1.5, and returns 3.
        /// </summary>
        protected internal double RenderBars(byte[] bars, double left, double top, double barWidth, double barHeight, bool evenIsBar)
        {
            double startLeft = left;
            bool isBarLocal = evenIsBar;

            for (int i = 0; i < bars.Length; i++)
            {
                if (isBarLocal)
                {
                    this.renderer.DrawBar(left, top, bars[i] * barWidth, barHeight, this.barColor);
                }

                // Spaces advance the position too, so a trailing space counts in the returned
                // width.
                left += bars[i] * barWidth;

                isBarLocal = !isBarLocal;
            }

            return left - startLeft;
        }

        /// <summary>
        /// Splits the lowest bitCount bits of bitCode into runs of equal bits, reading from bit 0
        /// upward and filling the array from its end backward. The run of the highest bits
        /// therefore lands first, and stopBarWidth, when above zero, is the last entry. Example:
        /// bitCode 6 (0110), bitCount 4, barCount 3 gives {1,2,1}. Fewer runs than barCount leave
        /// leading zeros; more make the index go negative and throw.
        /// </summary>
        protected internal byte[] GetBarsArray(Int32 bitCode, Byte bitCount, Int32 barCount, Byte stopBarWidth)
        {
            Byte[] bars = new Byte[stopBarWidth > 0 ? barCount + 1 : barCount];

            Int32 i = bars.Length - 1;

            if (stopBarWidth > 0)
            {
                bars[i] = stopBarWidth;
                i--;
            }

            Byte barLenght = 0;

            // Starting from bit 0's own value makes the first bit extend the first run instead of
            // closing an empty one.
            Int32 color = bitCode & 1;
            for (int j = 0; j < bitCount; j++)
            {
                Int32 currentColor = bitCode >> j & 1;
                if (currentColor == color)
                {
                    barLenght++;
                }
                else
                {
                    bars[i] = barLenght;
                    i--;
                    barLenght = 1;
                }
                color = currentColor;
            }

            // The final run never meets a differing bit inside the loop, so it is written here.
            bars[i] = barLenght;

            return bars;
        }
    }
}
