/*
 * Lays out one image as a flow block. The image is sized from explicit points, from percentages of
 * the available area, or from the area itself, keeping its aspect ratio, and is then placed by the
 * alignment settings. TestLayoutCore fills three rectangles: the image, the image plus inner
 * margins, and that plus outer margins. Draw then uses them, so Draw must get the same rects array
 * after a layout. GetContentHeight and Split run a trial layout and reset the pass counter
 * afterwards. The image is never divided; it either fits in the given area or moves on whole.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents image content.
	/// </summary>
	public class PdfFlowImageContent : PdfFlowContent
	{
		private PdfImage _Image;
		/// <summary>
		/// Result of the last layout: 1 when the image is placed, -1 when it was rejected on a
		/// first pass.
		/// </summary>
		private int _ActualRectIndex;
		/// <summary>
		/// Counts TestLayoutCore calls since the last reset. Only the first pass may reject the
		/// image, so a later pass places it even when it overflows.
		/// </summary>
		private int _ActualPass;
		/// <summary>
		/// When true, nonzero width and height are read as percentages of the width and height
		/// passed to the layout.
		/// </summary>
		private bool _UsePercentages;
		private double _Width;
		private double _Height;
		private PdfGraphicAlign _HorizontalAlign;
		private PdfGraphicAlign _VerticalAlign;

		/// <summary>
		/// Creates instance of PdfFlowImageContent.
		/// </summary>
		/// <param name="image">Image.</param>
		public PdfFlowImageContent(PdfImage image)
			: this(image, 0, 0)
		{
		}

		/// <summary>
		/// Creates instance of PdfFlowImageContent.
		/// </summary>
		/// <param name="image">PdfImage.</param>
		/// <param name="imageWidth">Image width.</param>
		/// <param name="imageHeight">Image height.</param>
		public PdfFlowImageContent(PdfImage image, double imageWidth, double imageHeight)
		{
			if (image == null)
			{
				throw new System.ArgumentNullException("image");
			}

			_Image = image;
			// A width and height of 0 both mean the image is scaled to fill the available area. A
			// single 0 means that side follows from the other through the aspect ratio.
			_Width = imageWidth;
			_Height = imageHeight;
			_ActualPass = 0;
			_UsePercentages = false;
			_HorizontalAlign = PdfGraphicAlign.Near;
			_VerticalAlign = PdfGraphicAlign.Near;
		}

		/// <summary>
		/// Gets or sets a value indicating whether to treat size property as relative to available content area.
		/// </summary>
		public bool SizeIsRelativeToAvailableSpace
		{
			get { return _UsePercentages; }
			set { _UsePercentages = value; }
		}

		/// <summary>
		/// Gets or sets image width.
		/// </summary>
		public double ImageWidth
		{
			get
			{
				return _Width;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentOutOfRangeException("Width");
				}

				_Width = value;
			}
		}

		/// <summary>
		/// Gets or sets image height.
		/// </summary>
		public double ImageHeight
		{
			get
			{
				return _Height;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentOutOfRangeException("Height");
				}

				_Height = value;
			}
		}

		/// <summary>
		/// Gets or sets horizontal image alignment relative to available content width.
		/// </summary>
		public PdfGraphicAlign HorizontalAlign
		{
			get
			{
				return _HorizontalAlign;
			}
			set
			{
				_HorizontalAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets vertical image alignment relative to available content height.
		/// </summary>
		public PdfGraphicAlign VerticalAlign
		{
			get
			{
				return _VerticalAlign;
			}
			set
			{
				_VerticalAlign = value;
			}
		}

		/// <summary>
		/// Gets flow block content height based on specified width.
		/// </summary>
		/// <param name="width">Available width.</param>
		/// <returns>Returns flow block content height.</returns>
		public override double GetContentHeight(double width)
		{
			// The height is cached per width, and the trial layout runs again only when the width
			// differs from the last call.
			if (widthForContentHeight != width)
			{
				widthForContentHeight = width;

				double y = 0;

				PdfVisualRectangle[] rects = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

				this.ResetLayoutState();

				// A very large height keeps the trial from rejecting the image for lack of room,
				// so the outer rectangle gives the full block height.
				this.TestLayoutCore(0, 0, width, 999999999, rects, ref y);

				// Cleared so the trial does not count as the first pass of the real layout.
				_ActualPass = 0;

				contentHeight = rects[2].Height;
			}

			return contentHeight;
		}

		internal override PdfGraphicAlign GetHorizontalAlign()
		{
			return _HorizontalAlign;
		}

		/// <summary>
		/// Returns [this, null] when the image fits the given area and [null, this] otherwise, so
		/// the whole image moves to the next area.
		/// </summary>
		internal override PdfFlowContent[] Split(double availableWidth, double availableHeight)
		{
			PdfFlowContent[] content = new PdfFlowContent[2];

			double content_height = 0;
			var rects = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
			this.ResetLayoutState();

			int process = this.TestLayoutCore(0, 0, availableWidth, availableHeight, rects, ref content_height);
			_ActualPass = 0;

			if (process == 1)
			{
				content[0] = this;
				content[1] = null;
			}
			else
			{
				content[0] = null;
				content[1] = this; 
			}
				return content;
		}

		internal override void ResetLayoutState()
		{
			_ActualPass = 0;
		}

		internal override int TestLayoutCore(double x, double y, double width, double height, PdfVisualRectangle[] rects, ref double usedHeight)
		{
			PdfPoint imagelocationpoint = new PdfPoint();
			PdfSize imageSize = new PdfSize();
			PdfPoint reclocationpoint = new PdfPoint();
			PdfSize recsize = new PdfSize();

			usedHeight = 0;

			_ActualPass++;

			// Width-to-height ratio; for example, an image 200 wide and 100 high gives 2.
			double ratio = _Image.Width * 1d / _Image.Height;

			if (_Width == 0 && _Height == 0)
			{
				double inside_width = width - InnerMargins.Left - InnerMargins.Right - OuterMargins.Left - OuterMargins.Right;
				double inside_height = height - InnerMargins.Top - InnerMargins.Bottom - OuterMargins.Top - OuterMargins.Bottom;

				imageSize.Width = inside_width;
				imageSize.Height = inside_height;

				// With ratio 2 and an inside area of 500 by 700, height_h is 250, which fits, so
				// the size is 500 by 250. With an inside height of 200, height_h exceeds it, so
				// the width becomes 400 and the height stays 200.
				double height_h = inside_width / ratio;

				if (height_h > inside_height)
				{
					imageSize.Width = inside_height * ratio;
				}
				else
				{
					imageSize.Height = height_h;
				}
			}
			else
			{
				if (_UsePercentages)
				{
					// For example, an available width of 500 with _Width 50 gives 250.
					imageSize.Width = width * _Width / 100;
					imageSize.Height = height * _Height / 100;
				}
				else
				{
					imageSize.Width = _Width;
					imageSize.Height = _Height;
				}

				// A side given as 0 is derived from the other side by the ratio, after any
				// percentage scaling.
				if (_Height == 0)
				{
					imageSize.Height = imageSize.Width / ratio;
				}
				else if (_Width == 0)
				{
					imageSize.Width = imageSize.Height * ratio;
				}
			}

			_ActualRectIndex = 1;

			// Width is checked against all horizontal margins, but height only against the top
			// margins.
			if (imageSize.Width + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right > width)
			{
				//if not fit page width
				if (_ActualPass == 1)
				{
					// Rejected only on the first pass; on a later pass the index stays 1 and the
					// image is placed anyway.
					_ActualRectIndex = -1;
				}
			}
			else
			{
				if (imageSize.Height + InnerMargins.Top + OuterMargins.Top > height)
				{
					if (_ActualPass == 1)
					{
						_ActualRectIndex = -1;
					}
				}
			}

			// When rejected, the location and the box size stay zero, so rects[1] is empty and
			// rects[2] holds only the outer margins.
			if (_ActualRectIndex == 1)
			{
				recsize.Width = imageSize.Width + InnerMargins.Left + InnerMargins.Right;
				recsize.Height = imageSize.Height + InnerMargins.Top + InnerMargins.Bottom;
				
				//horizontal align
				switch (_HorizontalAlign)
				{
					case PdfGraphicAlign.Near:
					{
						imagelocationpoint.X = OuterMargins.Left + InnerMargins.Left;
						break;
					}
					case PdfGraphicAlign.Center:
					{
						// Centering uses the full width without margins and is then clamped so the
						// image does not start inside the left margins.
						imagelocationpoint.X = ((width) - (imageSize.Width)) / 2;
						if (imagelocationpoint.X < InnerMargins.Left + OuterMargins.Left)
						{
							imagelocationpoint.X = InnerMargins.Left + OuterMargins.Left;
						}
						break;
					}
					case PdfGraphicAlign.Far:
					{
						imagelocationpoint.X = (width) - imageSize.Width - InnerMargins.Right - OuterMargins.Right;
						break;
					}
				}

				//vertical align
				switch (_VerticalAlign)
				{
					case PdfGraphicAlign.Near:
					{
						imagelocationpoint.Y = OuterMargins.Top + InnerMargins.Top;
						// Near reports only the space the block takes; Center and Far claim the
						// whole available height.
						usedHeight = imageSize.Height + InnerMargins.Top + InnerMargins.Bottom + OuterMargins.Top + OuterMargins.Bottom;
						break;
					}
					case PdfGraphicAlign.Center:
					{
						imagelocationpoint.Y = (height - imageSize.Height) / 2;
						if (imagelocationpoint.Y < InnerMargins.Top + OuterMargins.Top)
						{
							imagelocationpoint.Y = InnerMargins.Top + OuterMargins.Top;
						}
						usedHeight = height;
						break;
					}
					case PdfGraphicAlign.Far:
					{
						imagelocationpoint.Y = (height) - imageSize.Height - InnerMargins.Bottom - OuterMargins.Bottom;
						usedHeight = height;
						break;
					}
				}

				reclocationpoint.X = imagelocationpoint.X - InnerMargins.Left;
				reclocationpoint.Y = imagelocationpoint.Y - InnerMargins.Top;
			}

			// rects[0] is the image itself, rects[1] the background box with inner margins, and
			// rects[2] the outer box that GetContentHeight reads.
			rects[0].Left = x + imagelocationpoint.X;
			rects[0].Top = y + imagelocationpoint.Y;
			rects[0].Width = imageSize.Width;
			rects[0].Height = imageSize.Height;

			rects[1].Left = x + reclocationpoint.X;
			rects[1].Top = y + reclocationpoint.Y;
			rects[1].Width = recsize.Width;
			rects[1].Height = recsize.Height;

			rects[2].Left = x + reclocationpoint.X - OuterMargins.Left;
			rects[2].Top = y + reclocationpoint.Y - OuterMargins.Top;
			rects[2].Width = (recsize.Width) + OuterMargins.Left + OuterMargins.Right;
			rects[2].Height = (recsize.Height) + OuterMargins.Top + OuterMargins.Bottom;
			return _ActualRectIndex;
		}

		/// <summary>
		/// Paints the background over rects[1], then the image in rects[0], as filled by the last
		/// TestLayoutCore.
		/// </summary>
		internal override void Draw(PdfGraphics graphics, double x, double y, double availableWidth, double availableHeight, double availableViewHeight, PdfVisualRectangle[] rects)
		{
			if (this.Background != null)
			{
				graphics.DrawRectangle(this.Background, rects[1].Left, rects[1].Top, rects[1].Width, rects[1].Height);
			}
			graphics.DrawImage(_Image, rects[0].Left, rects[0].Top, rects[0].Width, rects[0].Height);
		}
	}
}
