namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a brush with hatch style, color background and hatch color.
    /// </summary>
    public class PdfHatchBrush : PdfPatternBrush
    {
        #region .ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfHatchBrush"/>.
        /// </summary>
        public PdfHatchBrush()
            : this(20.0d, 20.0d)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfHatchBrush"/>.
        /// </summary>
        /// <param name="style">Specifies the default hatch style.</param>
        public PdfHatchBrush(PdfHatchBrushStyle style)
            : this()
        {
            this.Style = style;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfHatchBrush"/>.
        /// </summary>
        /// <param name="width">Specifies width of hatch brush in points.</param>
        /// <param name="height">Specifies height of hatch brush in points.</param>
        public PdfHatchBrush(double width, double height)
            : this(width, height, PdfHatchBrushStyle.Cross)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfHatchBrush"/>.
        /// </summary>
        /// <param name="width">Specifies width of hatch brush in points.</param>
        /// <param name="height">Specifies height of hatch brush in points.</param>
        /// <param name="style">Specifies the default hatch style.</param>
        public PdfHatchBrush(double width, double height, PdfHatchBrushStyle style)
            : base(new PdfPatternColor(new PdfPatternColorSpace(new PdfColoredTilingPattern(width, height))))
        {
            // The hatch defaults to a 1-point black pen over a transparent background, with a 20
            // by 20 tile when the parameterless constructor is used.
            this._hatchStyle = style;
            this._hatchColor = new PdfPen(PdfRgbColor.Black, 1.0d);
            this._hatchBackgroundColor = null;
            // The tile is drawn at once, so the brush can be used as soon as it is constructed.
            this.InitializeTiles();
        }
        #endregion

        #region Public members
        /// <summary>
        /// Gets or sets the hatch style for current instance of the <see cref="PdfHatchBrush"/> class.
        /// </summary>
        public PdfHatchBrushStyle Style
        {
            get {
                return this._hatchStyle;
            }
            set {
                // The tile is redrawn only when the style actually changes, whereas setting either
                // color always redraws it.
                if (this._hatchStyle != value)
                {
                    this._hatchStyle = value;
                    this.InitializeTiles();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of hatching of current instance of the <see cref="PdfHatchBrush"/> class.
        /// </summary>
        public PdfPen HatchColor
        {
            get {
                return this._hatchColor;
            }
            set {
                this._hatchColor = value;
                this.InitializeTiles();
            }
        }

        /// <summary>
        /// Gets or sets the background color of hatching of current instance of the <see cref="PdfHatchBrush"/> class.
        /// </summary>
        public PdfBrush HatchBackgroundColor
        {
            get {
                return this._hatchBackgroundColor;
            }
            set {
                this._hatchBackgroundColor = value;
                this.InitializeTiles();
            }
        }

        /// <summary>
        /// Gets the width of the underlying tiling pattern of current instance of the <see cref="PdfHatchBrush"/> class .
        /// </summary>
        public double Width
        {
            get {
                return ((this.color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Width; }
        }

        /// <summary>
        /// Gets a height of the underlying tiling pattern of current instance of the <see cref="PdfHatchBrush"/> class.
        /// </summary>
        public double Height
        {
            get {
                return ((this.color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Height; }
        }
        #endregion

        #region Private members
        /// <summary>
        /// This method clears the tile's graphics and redraws the whole tile, so each change
        /// replaces the old drawing instead of painting over it.
        /// </summary>
        private void InitializeTiles()
        {
            double width = this.Width;
            double height = this.Height;

            PdfGraphics g = ((this.color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Graphics;
            g.Clear();
            g.Container.RestoreVisualCoordinateSystem();

            // With no background brush the tile has no fill, and whatever lies beneath shows
            // through between the hatch lines.
            if (this._hatchBackgroundColor != null)
                g.DrawRectangle(this._hatchBackgroundColor, 0.0d, 0.0d, width, height);

            // A null hatch pen leaves the tile with its background only, whatever the style.
            if (this._hatchColor != null)
            {
                switch (this._hatchStyle)
                {
                    case PdfHatchBrushStyle.Cross:
                        this.SetCross(g, width, height);
                        break;
                    case PdfHatchBrushStyle.DiagonalCross:
                        this.SetDiagonalCross(g, width, height);
                        break;
                    case PdfHatchBrushStyle.ForwardDiagonal:
                        this.SetForwardDiagonal(g, width, height);
                        break;
                    case PdfHatchBrushStyle.BackwardDiagonal:
                        this.SetBackwardDiagonal(g, width, height);
                        break;
                    case PdfHatchBrushStyle.Horizontal:
                        this.SetHorizontal(g, width, height);
                        break;
                    case PdfHatchBrushStyle.Vertical:
                        this.SetVertical(g, width, height);
                        break;
                    case PdfHatchBrushStyle.CheckerBoard:
                        this.SetCheckerBoard(g, width, height);
                        break;
                    case PdfHatchBrushStyle.LargeDiamond:
                        // The Large variants draw the shape over the full tile, while the Small
                        // variants draw it at half size, centered; for a 20 by 20 tile the small
                        // shape sits at (5,5) and measures 10 by 10.
                        this.SetSmallDiamond(g, 0.0d, 0.0d, width, height);
                        break;
                    case PdfHatchBrushStyle.SmallDiamond:
                        this.SetSmallDiamond(g, width / 4.0d, height / 4.0d, width / 2.0d, height / 2.0d);
                        break;
                    case PdfHatchBrushStyle.LargeDisc:
                        this.SetSmallDisc(g, 0.0d, 0.0d, width, height);
                        break;
                    case PdfHatchBrushStyle.SmallDisc:
                        this.SetSmallDisc(g, width / 4.0d, height / 4.0d, width / 2.0d, height / 2.0d);
                        break;
                    case PdfHatchBrushStyle.LargeCircle:
                        this.SetSmallCircle(g, 0.0d, 0.0d, width, height);
                        break;
                    case PdfHatchBrushStyle.SmallCircle:
                        this.SetSmallCircle(g, width / 4.0d, height / 4.0d, width / 2.0d, height / 2.0d);
                        break;
                }
            }
        }
        /// <summary>
        /// Rendering method supports HatchBrushStyle Cross
        /// </summary>
        private void SetCross(PdfGraphics g, double width, double height)
        {
            g.DrawLine(this._hatchColor, width / 2.0d, 0.0d, width / 2.0d, height);
            g.DrawLine(this._hatchColor, 0.0, height / 2.0, width, height / 2.0);
        }
        /// <summary>
        /// Rendering method supports HatchBrushStyle DiagonalCross
        /// </summary>
        private void SetDiagonalCross(PdfGraphics g, double width, double height)
        {
            g.DrawLine(this._hatchColor, 0, 0, width, height);
            g.DrawLine(this._hatchColor, 0, height, width, 0);
        }
        /// <summary>
        /// Rendering method supports HatchBrushStyle ForwardDiagonal
        /// </summary>
        private void SetForwardDiagonal(PdfGraphics g, double width, double height)
        {

            // The diagonal is drawn three times, offset by one tile, so the parts of the line that
            // cross the tile edges are repeated; this keeps the stripes joined where tiles meet.
            g.DrawLine(this._hatchColor, -width, height, width, -height);
            g.DrawLine(this._hatchColor, 0, height, width, 0);
            g.DrawLine(this._hatchColor, 0, 2 * height, 2 * width, 0);
        }
        /// <summary>
        /// Rendering method supports HatchBrushStyle BackwardDiagonal
        /// </summary>
        private void SetBackwardDiagonal(PdfGraphics g, double width, double height)
        {
            // As in the forward diagonal, the neighbouring copies cover the corners of the tile,
            // so the stripes line up from one tile to the next.
            g.DrawLine(this._hatchColor, -width, 0, width, 2 * height);
            g.DrawLine(this._hatchColor, 0, 0, width, height);
            g.DrawLine(this._hatchColor, 0, -height, 2 * width, height);
        }
        /// <summary>
        /// Rendering method supports HatchBrushStyle Horizontal
        /// </summary>
        private void SetHorizontal(PdfGraphics g, double width, double height)
        {
            g.DrawLine(this._hatchColor, 0.0, height / 2.0, width, height / 2.0);
        }
        /// <summary>
        /// Rendering method supports HatchBrushStyle Vertical
        /// </summary>
        private void SetVertical(PdfGraphics g, double width, double height)
        {
            g.DrawLine(this._hatchColor, width / 2.0d, 0.0d, width / 2.0d, height);
        }
        /// <summary>
        /// Rendering method supports HatchBrushStyle CheckerBoard
        /// </summary>
        private void SetCheckerBoard(PdfGraphics g, double width, double height)
        {
            PdfBrush checkerBrush = null;
            // Filled shapes need a brush, so one is built from the pen's color; a pattern color
            // needs a PdfPatternBrush because a plain brush would not carry its pattern.
            PdfPatternColor pc = this._hatchColor.Color as PdfPatternColor;
            if (pc != null)
            {
                checkerBrush = new PdfPatternBrush(pc);
            }
            else
            {
                checkerBrush = new PdfBrush(this._hatchColor.Color);
            }

            // Two opposite quarter tiles are filled; as the tiles repeat, they form the
            // alternating checker squares.
            g.DrawRectangle(checkerBrush, 0, 0, width / 2.0d, height / 2.0d);
            g.DrawRectangle(checkerBrush, width / 2.0, height / 2.0, width / 2.0, height / 2.0);
        }
        /// <summary>
        /// Rendering method supports HatchBrushStyle SmallDiamond
        /// </summary>
        private void SetSmallDiamond(PdfGraphics g, double x, double y, double width, double height)
        {
            PdfBrush checkerBrush = null;
            PdfPatternColor pc = this._hatchColor.Color as PdfPatternColor;
            if (pc != null)
            {
                checkerBrush = new PdfPatternBrush(pc);
            }
            else
            {
                checkerBrush = new PdfBrush(this._hatchColor.Color);
            }

            PdfPath path = new PdfPath();
            // The diamond joins the midpoints of the four sides of the box given by x, y, width
            // and height.
            path.StartSubpath(x, y + height / 2.0);
            path.AddLineTo(x + width / 2.0, y);
            path.AddLineTo(x + width, y + height / 2.0);
            path.AddLineTo(x + width / 2.0, y + height);
            path.CloseSubpath();
            g.DrawPath(checkerBrush, path);
        }
        /// <summary>
        /// Rendering method supports HatchBrushStyle SmallDisc
        /// </summary>
        private void SetSmallDisc(PdfGraphics g, double x, double y, double width, double height)
        {
            PdfBrush checkerBrush = null;
            PdfPatternColor pc = this._hatchColor.Color as PdfPatternColor;
            if (pc != null)
            {
                checkerBrush = new PdfPatternBrush(pc);
            }
            else
            {
                checkerBrush = new PdfBrush(this._hatchColor.Color);
            }

            g.DrawEllipse(checkerBrush, x, y, width, height);
        }
        /// <summary>
        /// Rendering method supports HatchBrushStyle SmallCircle
        /// </summary>
        private void SetSmallCircle(PdfGraphics g, double x, double y, double width, double height)
        {
            // Circles are stroked with the hatch pen, whereas discs are filled with a brush built
            // from the pen's color.
            g.DrawEllipse(this._hatchColor, x, y, width, height);
        }
        #endregion

        #region Private members
        PdfHatchBrushStyle _hatchStyle;
        PdfPen _hatchColor;
        PdfBrush _hatchBackgroundColor;
        #endregion
    }
}
