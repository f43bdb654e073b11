/*
 * Models a table cell holding one text string, which can measure its own height for a given width,
 * split itself across a height limit, and draw its background, borders and text. Measuring,
 * splitting and drawing all work inside the same inner box: the cell rectangle minus the inner
 * margins and half of each border pen's width. GetCellHeight stores its last result in the
 * inherited widthForCellHeight and cellHeight fields. Split returns a pair of copies made with the
 * copy constructor: the first part fits the given height and the second carries what is left. Draw
 * turns the cell's near, center and far alignments into string layout options.
 */
namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents PDF flow table string cell element.
	/// </summary>
	public class PdfFlowTableStringCell : PdfFlowTableCell
	{
		private string content;
		private bool multiline;
		/// <summary>
		/// Passed to PdfTextEngine when measuring and splitting, and to the layout options when
		/// drawing, but only in multiline mode.
		/// </summary>
		private bool forceLongWordsWrap;
		private Mivoza.Pdf.Graphics.PdfBrush color;
		private Mivoza.Pdf.Graphics.PdfFont font;

		/// <summary>
		/// Initializes a new instance of PdfFlowTableStringCell class.
		/// </summary>
		public PdfFlowTableStringCell()
			: this("")
		{
		}

		/// <summary>
		/// Initializes a new instance of PdfFlowTableStringCell class.
		/// </summary>
		/// <param name="content">Cell content text.</param>
		public PdfFlowTableStringCell(string content)
			: this(content, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of PdfFlowTableStringCell class.
		/// </summary>
		/// <param name="content">Cell content text.</param> 
		/// <param name="multiline">Indicates that cell text supports multiline.</param>
		public PdfFlowTableStringCell(string content, bool multiline)
		{
			this.content = content;
			this.multiline = multiline;

			// Cells built through these constructors start with 10-point Helvetica and a black
			// brush.
			this.font = new Mivoza.Pdf.Graphics.PdfStandardFont(Mivoza.Pdf.Graphics.PdfStandardFontFace.Helvetica, 10);
			this.color = new Mivoza.Pdf.Graphics.PdfBrush(Mivoza.Pdf.Graphics.PdfRgbColor.Black);
		}

		/// <summary> 
		/// Initializes a new instance of PdfFlowTableStringCell class.
		/// </summary> 
		/// <param name="source">Table cell to be copied.</param>
		public PdfFlowTableStringCell(PdfFlowTableStringCell source)
		{
			// Font and brush references are shared with the source. Margins and borders get new
			// objects, so Split can zero a part's margin without changing the original cell.
			this.content = source.content;
			this.multiline = source.multiline;
			this.forceLongWordsWrap = source.forceLongWordsWrap;

			this.Background = source.Background;
			this.color = source.color;
			this.font = source.font;

			this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);
			if (source.Borders != null)
			{
				this.Borders = new PdfFlowContentBorders(source.Borders);
				// RegisterConnection is copied only when the source has borders.
				this.RegisterConnection = source.RegisterConnection;
			}
			this.BordersIsSet = source.BordersIsSet;

			this.HorizontalAlign = source.HorizontalAlign;
			// RemoveMethod and ViewDialog are set to false rather than copied from the source.
			this.RemoveMethod = false;
			this.VerticalAlign = source.VerticalAlign;
			this.ViewDialog = false;

			this.ColSpan = source.ColSpan;
			this.RowSpan = source.RowSpan;
		}

		/// <summary>
		/// Gets or sets the Content value of PdfFlowTableStringCell type.
		/// </summary>
		public string Content
		{
			get
			{
				return this.content;
			}
			set
			{
				this.content = value;
			}
		}

		/// <summary>
		/// Gets or sets the Multiline value of PdfFlowTableStringCell type.
		/// </summary>
		public bool Multiline
		{
			get
			{
				return this.multiline;
			}
			set
			{
				this.multiline = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether breaks long words into lines.
		/// </summary>
		public bool ForceLongWordsWrap
		{
			get
			{
				return this.forceLongWordsWrap;
			}
			set
			{
				this.forceLongWordsWrap = value;
			}
		}

		/// <summary>
		/// Gets or sets the Color value of PdfFlowTableStringCell type.
		/// </summary>
		public Mivoza.Pdf.Graphics.PdfBrush Color
		{
			get
			{
				return this.color;
			}
			set
			{
				this.color = value;
			}
		}

		/// <summary>
		/// Gets or sets the Font value of PdfFlowTableStringCell type.
		/// </summary>
		public Mivoza.Pdf.Graphics.PdfFont Font
		{
			get
			{
				return this.font;
			}
			set
			{
				this.font = value;
			}
		}

		/// <summary> 
		///	Clones flow element.
		/// </summary> 
		/// <returns>Cloned flow element object.</returns>
		internal override PdfFlowTableCell Clone()
		{
			return new PdfFlowTableStringCell(this);
		}

		/// <summary>
		/// Makes a copy that keeps all formatting, spans and borders but has empty text.
		/// </summary>
		internal override PdfFlowTableCell CloneEmpty()
		{
			PdfFlowTableStringCell store = Clone() as PdfFlowTableStringCell;

			store.content = "";

			return store;
		}

		/// <summary>
		/// Returns the cached height while the width is unchanged, and recomputes it when a
		/// different width is asked for.
		/// </summary>
		internal override double GetCellHeight(double width)
		{
			if (this.widthForCellHeight != width)
			{
				this.widthForCellHeight = width;
				this.cellHeight = 0;

				Mivoza.Pdf.Graphics.PdfPen topBorder = this.GetTopBorder();
				double topBorderWidthHalf = topBorder != null ? topBorder.Width / 2 : 0;

				Mivoza.Pdf.Graphics.PdfPen rightBorder = this.GetRightBorder();
				double rightBorderWidthHalf = rightBorder != null ? rightBorder.Width / 2 : 0;

				Mivoza.Pdf.Graphics.PdfPen bottomBorder = this.GetBottomBorder();
				double bottomBorderWidthHalf = bottomBorder != null ? bottomBorder.Width / 2 : 0;

				Mivoza.Pdf.Graphics.PdfPen leftBorder = this.GetLeftBorder();
				double leftBorderWidthHalf = leftBorder != null ? leftBorder.Width / 2 : 0;

				// Null or empty text, or a missing font, falls back to the base cell's height
				// instead of measuring text.
				if (!string.IsNullOrEmpty(this.content) && this.font != null)
				{
					// Example for one line: margins of 2 at top and bottom and 1-point borders
					// give 2 + 2 + 0.5 + 0.5, and a 10-point font brings the height to 15.
					this.cellHeight = this.InnerMargins.Top + this.InnerMargins.Bottom + topBorderWidthHalf + bottomBorderWidthHalf;

					if (this.multiline)
					{
						// Wrapped text is measured against the inner width, which is the width
						// minus the side margins and half of each side border.
						this.cellHeight += Mivoza.Pdf.Graphics.Text.PdfTextEngine.GetStringHeight(this.content,
							this.font,
							width - this.InnerMargins.Left - this.InnerMargins.Right - leftBorderWidthHalf - rightBorderWidthHalf,
							this.forceLongWordsWrap);
					}
					else
					{
						// A single line uses the font size as its line height.
						this.cellHeight += this.font.Size;
					}
				}
				else
				{
					this.cellHeight = base.GetCellHeight(width);
				}
			}

			return this.cellHeight;
		}

		/// <summary>
		/// Returns two new cells that keep this cell's spans and formatting. The first has its
		/// bottom margin set to 0 and the second has its top margin set to 0, so the two parts join
		/// with no gap.
		/// </summary>
		internal override PdfFlowTableCell[] Split(double width, double height)
		{
			PdfFlowTableStringCell cell1 = null;
			PdfFlowTableStringCell cell2 = this;

			if (this.multiline)
			{
				Mivoza.Pdf.Graphics.PdfPen topBorder = this.GetTopBorder();
				double topBorderWidthHalf = topBorder != null ? topBorder.Width / 2 : 0;

				Mivoza.Pdf.Graphics.PdfPen leftBorder = this.GetLeftBorder();
				double leftBorderWidthHalf = leftBorder != null ? leftBorder.Width / 2 : 0;

				Mivoza.Pdf.Graphics.PdfPen rightBorder = this.GetRightBorder();
				double rightBorderWidthHalf = rightBorder != null ? rightBorder.Width / 2 : 0;

				// The available height subtracts only the top margin and half the top border,
				// because the first part's bottom margin is set to 0 below.
				string str = Mivoza.Pdf.Graphics.Text.PdfTextEngine.GetStringInBox(this.content,
					this.font,
					width - this.InnerMargins.Left - this.InnerMargins.Right - leftBorderWidthHalf - rightBorderWidthHalf,
					height - this.InnerMargins.Top - topBorderWidthHalf,
					this.forceLongWordsWrap);

				// An empty result means no line fits. In that case the first part is an empty
				// placeholder and all of the text moves to the second part.
				if (str != "")
				{
					cell1 = new PdfFlowTableStringCell(this);
					cell1.content = str;
					cell1.InnerMargins.Bottom = 0;
					cell1.ColSpan = this.ColSpan;
					cell1.RowSpan = this.RowSpan;

					cell2 = new PdfFlowTableStringCell(this);
					// The remainder starts right after the fitted text, so the fitted text is
					// treated as a prefix of the content. Example: "Alpha Beta" with "Alpha "
					// fitted leaves "Beta".
					cell2.content = this.content.Substring(str.Length);
					cell2.InnerMargins.Top = 0;
					cell2.ColSpan = this.ColSpan;
					cell2.RowSpan = this.RowSpan;
				}
				else
				{
					cell1 = new PdfFlowTableStringCell(this);
					cell1.content = "";
					cell1.InnerMargins.Bottom = 0;
					cell1.ColSpan = this.ColSpan;
					cell1.RowSpan = this.RowSpan;
					cell1.IsEmptySplitPart = true;

					cell2 = new PdfFlowTableStringCell(this);
					cell2.InnerMargins.Top = 0;
					cell2.ColSpan = this.ColSpan;
					cell2.RowSpan = this.RowSpan;
				}
			}
			else
			{
				// Single-line text is not divided. The whole string goes into one part, chosen by
				// comparing the full measured height with the limit.
				double calculatedHeight = this.GetCellHeight(width);

				// The test is strict, so a height equal to the limit takes the else branch and the
				// text moves to the second part.
				if (calculatedHeight < height)
				{
					cell1 = new PdfFlowTableStringCell(this);
					cell1.InnerMargins.Bottom = 0;
					cell1.ColSpan = this.ColSpan;
					cell1.RowSpan = this.RowSpan;

					cell2 = new PdfFlowTableStringCell(this);
					cell2.content = "";
					cell2.InnerMargins.Top = 0;
					cell2.ColSpan = this.ColSpan;
					cell2.RowSpan = this.RowSpan;
					cell2.IsEmptySplitPart = true;
				}
				else
				{
					cell1 = new PdfFlowTableStringCell(this);
					cell1.content = "";
					cell1.InnerMargins.Bottom = 0;
					cell1.ColSpan = this.ColSpan;
					cell1.RowSpan = this.RowSpan;
					cell1.IsEmptySplitPart = true;

					cell2 = new PdfFlowTableStringCell(this);
					cell2.InnerMargins.Top = 0;
					cell2.ColSpan = this.ColSpan;
					cell2.RowSpan = this.RowSpan;
				}
			}

			return new PdfFlowTableCell[] { cell1, cell2 };
		}

		internal override void Draw(Mivoza.Pdf.Graphics.PdfGraphics graphics, int index, 
			double x, double y, double width, double height)
		{
			// The background is drawn first, then the borders, then the text, so the text appears
			// on top.
			this.DrawBackground(graphics, index, x, y, width, height);

			Mivoza.Pdf.Graphics.PdfPen topBorder = this.GetTopBorder();
			double topBorderWidthHalf = topBorder != null ? topBorder.Width / 2 : 0;

			Mivoza.Pdf.Graphics.PdfPen rightBorder = this.GetRightBorder();
			double rightBorderWidthHalf = rightBorder != null ? rightBorder.Width / 2 : 0;

			Mivoza.Pdf.Graphics.PdfPen bottomBorder = this.GetBottomBorder();
			double bottomBorderWidthHalf = bottomBorder != null ? bottomBorder.Width / 2 : 0;

			Mivoza.Pdf.Graphics.PdfPen leftBorder = this.GetLeftBorder();
			double leftBorderWidthHalf = leftBorder != null ? leftBorder.Width / 2 : 0;

			this.DrawBorders(graphics, topBorder, rightBorder, bottomBorder, leftBorder, x, y, width, height);

			// Only null is checked here, so an empty string still goes to DrawString.
			if (this.content != null && this.font != null && this.color != null)
			{
				Mivoza.Pdf.Graphics.PdfStringAppearanceOptions drawStringAppearance = new Mivoza.Pdf.Graphics.PdfStringAppearanceOptions();
				drawStringAppearance.Brush = this.color;
				drawStringAppearance.Font = this.font;

				Mivoza.Pdf.Graphics.PdfStringLayoutOptions drawStringLayout = new Mivoza.Pdf.Graphics.PdfStringLayoutOptions();
				// The default anchor is the top-left corner of the inner box.
				drawStringLayout.X = x + this.InnerMargins.Left + leftBorderWidthHalf;
				drawStringLayout.Y = y + this.InnerMargins.Top + topBorderWidthHalf;

				Mivoza.Pdf.Graphics.PdfGraphicAlign horizontalAlign = this.GetHorizontalAlign(index);
				switch (horizontalAlign)
				{
					case Mivoza.Pdf.Graphics.PdfGraphicAlign.Near:
						drawStringLayout.HorizontalAlign = Mivoza.Pdf.Graphics.PdfStringHorizontalAlign.Left;
						break;

					case Mivoza.Pdf.Graphics.PdfGraphicAlign.Center:
						drawStringLayout.HorizontalAlign = Mivoza.Pdf.Graphics.PdfStringHorizontalAlign.Center;
						if (!this.multiline)
						{
							// Centered single-line text is anchored at the cell's horizontal
							// midpoint, ignoring margins. Example: x = 50 and width = 100 give an
							// anchor at 100.
							drawStringLayout.X = x + width / 2;
						}
						break;

					case Mivoza.Pdf.Graphics.PdfGraphicAlign.Far:
						drawStringLayout.HorizontalAlign = Mivoza.Pdf.Graphics.PdfStringHorizontalAlign.Right;
						if (!this.multiline)
						{
							// Right-aligned single-line text is anchored at the inner right edge.
							drawStringLayout.X = x + width - this.InnerMargins.Right - rightBorderWidthHalf;
						}
						break;
				}

				Mivoza.Pdf.Graphics.PdfGraphicAlign verticalAlign = this.GetVerticalAlign(index);
				switch (verticalAlign)
				{
					case Mivoza.Pdf.Graphics.PdfGraphicAlign.Near:
						drawStringLayout.VerticalAlign = Mivoza.Pdf.Graphics.PdfStringVerticalAlign.Top;
						break;

					case Mivoza.Pdf.Graphics.PdfGraphicAlign.Center:
						drawStringLayout.VerticalAlign = Mivoza.Pdf.Graphics.PdfStringVerticalAlign.Middle;
						if (!this.multiline)
						{
							// Centered single-line text is anchored at the vertical midpoint of
							// the whole cell.
							drawStringLayout.Y = y + height / 2;
						}
						break;

					case Mivoza.Pdf.Graphics.PdfGraphicAlign.Far:
						drawStringLayout.VerticalAlign = Mivoza.Pdf.Graphics.PdfStringVerticalAlign.Bottom;
						if (!this.multiline)
						{
							drawStringLayout.Y = y + height - this.InnerMargins.Bottom - bottomBorderWidthHalf;
						}
						break;
				}

				// Multiline text keeps the top-left anchor and gets the inner box size, so the
				// string layout wraps and aligns the text inside that box rather than around a
				// point.
				if (this.multiline)
				{
					drawStringLayout.Width = width - this.InnerMargins.Left - this.InnerMargins.Right - leftBorderWidthHalf - rightBorderWidthHalf;
					drawStringLayout.Height = height - this.InnerMargins.Top - this.InnerMargins.Bottom - topBorderWidthHalf - bottomBorderWidthHalf;
					drawStringLayout.ForceLongWordsWrap = this.forceLongWordsWrap;
				}

				graphics.DrawString(this.content, drawStringAppearance, drawStringLayout);
			}
		}
	}
}
