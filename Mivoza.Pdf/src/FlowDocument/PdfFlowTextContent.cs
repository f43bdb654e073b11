/*
 * Lays out a formatted text block inside outer and inner margins and breaks it when it does not
 * fit. TestLayoutCore wraps the text to the inner width and fills three rectangles: text, text
 * plus inner margins, and that plus outer margins. It returns 1 when all text fits, 0 when only
 * some lines fit, and -1 when none do. Split turns that result into the fitting part and the
 * remainder as new blocks. Draw paints either all the text or only the fitting lines. The pass
 * counter lets continuation passes skip the top margins.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents text content.
	/// </summary>
	public class PdfFlowTextContent : PdfFlowContent
	{
		private PdfFormattedContent _Content;
		/// <summary>
		/// Result of the last layout: 1 all fits, 0 partly fits, -1 nothing fits. Draw chooses what
		/// to paint from it.
		/// </summary>
		private int _ActualRectIndex;
		/// <summary>
		/// Counts layout passes since the last reset; only pass 1 reserves the top outer and inner
		/// margins.
		/// </summary>
		private int _ActualPass;

		/// <summary>
		/// Creates instance of PdfFlowTextContent.
		/// </summary>
		/// <param name="formattedContent">Formatted content.</param>
		public PdfFlowTextContent(PdfFormattedContent formattedContent) : base()
		{
			if (formattedContent == null)
			{
				throw new System.ArgumentNullException("formattedContent");
			}

			_Content = formattedContent;
			
			// The word-wrap state is cleared only when IsSplitPart is false, so content carried
			// over from a split keeps its state.
			if (!formattedContent.IsSplitPart)
			{
				formattedContent.ClearWordWrapState();
			}

			_ActualPass = 0;
		}

		internal PdfFormattedContent Content
		{
			get { return _Content; }
		}

		/// <summary>
		/// Gets flow block content height based on specified width.
		/// </summary>
		/// <param name="width">Available width.</param>
		/// <returns>Returns flow block content height.</returns>
		public override double GetContentHeight(double width)
		{
			// The height is cached per width, and the trial layout runs again only for a new
			// width.
			if (widthForContentHeight != width)
			{
				widthForContentHeight = width;

				double y = 0;

				PdfVisualRectangle[] rects = new PdfVisualRectangle[3] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

				this.ResetLayoutState();

				// A very large height lets all the text fit, so the outer rectangle gives the full
				// block height.
				this.TestLayoutCore(0, 0, width, 999999999, rects, ref y);

				_ActualPass = 0;

				contentHeight = rects[2].Height;
			}

			return contentHeight;
		}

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
			else if (process == 0)
			{
				// The split runs on a new PdfFormattedContent built from _Content. SplitByBox
				// returns the lines that fit the text rectangle, and second_part is then used as
				// the remainder.
				PdfFormattedContent second_part = new PdfFormattedContent(_Content);

				PdfFormattedContent first_part = second_part.SplitByBox(rects[0].Width, rects[0].Height, true);

				if (first_part != null)
				{
					// When the last item of the first part has IsLastLine set, its SpacingAfter is
					// zeroed before the first part is wrapped as new content.
					if (first_part.LastLayout[first_part.LastLayout.Count - 1].IsLastLine)
					{
						first_part.LastLayout[first_part.LastLayout.Count - 1].Paragraph.SpacingAfter = 0;
					}

					content[0] = new PdfFlowTextContent(first_part);
					content[1] = new PdfFlowTextContent(second_part);
				}
				else
				{
					content[0] = null;
					content[1] = this;
				}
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
			_ActualPass++;

			double hr = 0;

			usedHeight = 0;

			rects[2].Left = x;
			rects[2].Top = y;
			rects[2].Width = width;
			rects[2].Height = height;

			rects[1].Left = x + OuterMargins.Left;
			rects[1].Top = y + OuterMargins.Top;
			rects[1].Width = width;
			rects[1].Height = height;

			rects[0].Left = x + OuterMargins.Left + InnerMargins.Left;
			rects[0].Top = y + OuterMargins.Top + InnerMargins.Top;
			rects[0].Width = width;
			rects[0].Height = height;

			// Width inside the outer margins. Text wraps to this less the inner side margins; for
			// example, 500 wide with 20-point margins on every side wraps at 420.
			double border = width - OuterMargins.Left - OuterMargins.Right;

			rects[1].Width = border;
			double available_height = height;

			_Content.Wrap(border - InnerMargins.Left - InnerMargins.Right);

			rects[0].Width = border - InnerMargins.Left - InnerMargins.Right;

			double textavailable_height = available_height;

			double c_v_extra = 0;
			double c_v_adjust = 0;
			// On the first pass the top margins take room from the height; later passes leave them
			// out so continued text starts at y.
			if (_ActualPass == 1)
			{
				available_height = height - OuterMargins.Top;
				c_v_adjust = OuterMargins.Top;

				rects[1].Height = available_height;

				textavailable_height = available_height - InnerMargins.Top;

				rects[0].Height = textavailable_height;

				c_v_extra = InnerMargins.Top;

				hr = OuterMargins.Top;
			}

			double helper_height = _Content.Height;
			// Allows a 0.001 difference so rounding does not push text that exactly fills the
			// height into a split.
			if (helper_height <= textavailable_height || System.Math.Abs(helper_height - textavailable_height) < 0.001)
			{
				_ActualRectIndex = 1;

				rects[0].Height = helper_height;
				// The background box is capped at the available height, and the outer box below is
				// capped at the full height.
				rects[1].Height = helper_height + c_v_extra + InnerMargins.Bottom;
				if (rects[1].Height > available_height)
				{
					rects[1].Height = available_height;
				}

				rects[2].Height = rects[1].Height + c_v_adjust + OuterMargins.Bottom;
				if (rects[2].Height > height)
				{
					rects[2].Height = height;
				}

				hr += OuterMargins.Bottom;
			}
			else
			{
				double split_height = 0;

				// Too tall: count the lines that fit; split_height is their total height.
				int s_res = _Content.CountFittingLines(textavailable_height, out split_height);

				if (s_res > 0)
				{
					rects[0].Height = split_height;
					rects[1].Height = textavailable_height + c_v_extra;

					_ActualRectIndex = 0;
				}
				else
				{
					_ActualRectIndex = -1;
					// Reset so the next attempt is again treated as a first pass with top margins.
					_ActualPass = 0;
				}
			}

			if (_ActualPass > 1)
			{
				rects[0].Top = y;
				rects[1].Top = y;
				rects[2].Top = y;
			}

			// Used height is the top outer margin on pass 1, plus the bottom outer margin when all
			// text fits, plus the background box height.
			usedHeight = hr + rects[1].Height;

			return _ActualRectIndex;
		}

		internal override void Draw(PdfGraphics graphics, double x, double y, double availableWidth, double availableHeight, double availableViewHeight, PdfVisualRectangle[] rects)
		{
			PdfFormattedContent source = null;

			if (_ActualRectIndex == 1)
			{
				source = _Content;
			}
			else if (_ActualRectIndex == 0)
			{
				// Only the lines that fit the text rectangle are drawn; with -1 nothing is drawn.
				source = _Content.SplitByBox(rects[0].Width, rects[0].Height, true);
			}

			if (source != null)
			{
				if (this.Background != null)
				{
					graphics.DrawRectangle(this.Background, rects[1].Left, rects[1].Top, rects[1].Width, rects[1].Height);
				}

				graphics.DrawFormattedContent(source, rects[0].Left, rects[0].Top);
			}
		}

		/// <summary>
		/// Gets string text representation of flow content.
		/// </summary>
		public override string ToString()
		{
			return _Content.ToString();
		}
	}
}
