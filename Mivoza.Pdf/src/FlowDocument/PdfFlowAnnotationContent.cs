/*
 * Places an annotation as one indivisible block in flow layout, sizes and aligns it inside the
 * available area, and then attaches it to the page being drawn. TestLayoutCore builds the box from
 * the annotation's own rectangle or from the configured width and height. It checks the box
 * against the area and fills three rectangles: the content, the content plus inner margins, and
 * that plus outer margins. GetContentHeight and Split each reset the _section counter, run
 * TestLayoutCore once and reset it again, so every measurement starts as a first attempt. Draw
 * takes the rectangles from a layout pass, paints the background in the inner one and positions
 * the annotation by the content one.
 */
using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Provides methods to specify the annotation content.
    /// </summary>
    public class PdfFlowAnnotationContent : PdfFlowContent
    {
        /// <summary>
        /// The annotation that Draw adds to the page and positions; its own VisualRectangle
        /// supplies the natural size and the aspect ratio used in layout.
        /// </summary>
        PdfAnnotation _image;

        /// <summary>
        /// Counts TestLayoutCore calls since the last ResetLayoutState; only when it equals 1 can
        /// an oversized annotation be reported as not fitting.
        /// </summary>
        int _section;
        /// <summary>
        /// Result of the latest TestLayoutCore call: 1 when the box was placed, -1 when it did not
        /// fit on the first attempt.
        /// </summary>
        int _fitResult;

        /// <summary>
        /// When true, the configured width and height are percentages of the available width and
        /// height rather than absolute sizes.
        /// </summary>
        bool _sizeRelativeToAvailableSpace;
        PdfGraphicAlign _horizontalAlign;
        PdfGraphicAlign _verticalAlign;

        /// <summary>
        /// A value of 0 means this dimension is derived from the other one through the aspect
        /// ratio; when both are 0 the annotation's own size is used.
        /// </summary>
        double _contentWidth;
        double _contentHeight;


        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowAnnotationContent"/> class with the specified annotation.
        /// </summary>
        /// <param name="annotation">The PdfAnnotation annotation to be placed in the flow content.</param>
        public PdfFlowAnnotationContent(PdfAnnotation annotation)
            : this(annotation, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowAnnotationContent"/> class with the specified annotaion, width and height.
        /// </summary>
        /// <param name="annotation">The PdfAnnotation annotation to be placed in the flow content.</param>
        /// <param name="width">The width of the annotation.</param>
        /// <param name="height">The height of the annotation.</param>
        public PdfFlowAnnotationContent(PdfAnnotation annotation, double width, double height)
        {
            if (annotation == null)
            {
                throw new ArgumentNullException("image");
            }

            _image = annotation;
            _contentWidth = width;
            _contentHeight = height;

            _section = 0;

            _sizeRelativeToAvailableSpace = false;
            _horizontalAlign = PdfGraphicAlign.Near;
            _verticalAlign = PdfGraphicAlign.Near;
        }

        /// <summary>
        /// Gets or sets whether the width and height specify a percentage of available space.
        /// </summary>
        public bool SizeIsRelativeToAvailableSpace
        {
            get { return _sizeRelativeToAvailableSpace; }
            set { _sizeRelativeToAvailableSpace = value; }
        }

        /// <summary>
        /// Gets or sets the width of the annotation.
        /// </summary>
        public double AnnotationWidth
        {
            get { return _contentWidth; }
            set
            {
                // Negative sizes are rejected, but zero stays allowed because TestLayoutCore reads
                // it as "derive from the aspect ratio" or "use the natural size".
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("AnnotationWidth");
                }

                _contentWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the annotation.
        /// </summary>
        public double AnnotationHeight
        {
            get { return _contentHeight; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("AnnotationHeight");
                }

                _contentHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the annotation horizontal align relative to available space.
        /// </summary>
        public PdfGraphicAlign HorizontalAlign
        {
            get { return _horizontalAlign; }
            set { _horizontalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the annotation vertical align relative to available space.
        /// </summary>
        public PdfGraphicAlign VerticalAlign
        {
            get { return _verticalAlign; }
            set { _verticalAlign = value; }
        }

        /// <summary>
        /// Returns the associated with content height.
        /// </summary>
        /// <param name="width">The available width to place the content into.</param>
        /// <returns>The height of the content.</returns>
        public override double GetContentHeight(double width)
        {
            // The result is cached per width, so a repeated call with the same width returns the
            // stored height without running layout again.
            if (widthForContentHeight != width)
            {
                widthForContentHeight = width;

                double height = 0;
                PdfVisualRectangle[] r = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

                ResetLayoutState();

                // The huge height makes the vertical fit test pass, so only the width can make
                // this trial fail; the return value is ignored here.
                TestLayoutCore(0, 0, width, 999999999, r, ref height);

                _section = 0;

                // The outer rectangle's height is used instead of the out value, because with
                // Center or Far vertical alignment the out value equals the whole available
                // height, which here is 999999999.
                contentHeight = r[2].Height;
            }

            return contentHeight;
        }

        internal override PdfFlowContent[] Split(double width, double height)
        {
            // Element 0 holds what goes into the current area and element 1 what is deferred to
            // the next; the annotation is never cut, so one element is null.
            PdfFlowContent[] p = new PdfFlowContent[2];

            double contentHeight;
            PdfVisualRectangle[] r = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
            int result;

            contentHeight = 0;

            ResetLayoutState();
            result = TestLayoutCore(0, 0, width, height, r, ref contentHeight);

            // Resetting again leaves the next layout call as a first attempt, so it can still
            // report that the content does not fit.
            _section = 0;

            // Example: a box 300 wide tested in an area 200 wide on the first attempt returns -1,
            // giving { null, this }, so the whole annotation moves on.
            if (result == 1)
            {
                p[0] = this;
                p[1] = null;
            }
            else
            {
                p[0] = null;
                p[1] = this;
            }

            return p;
        }

        internal override void ResetLayoutState()
        {
            _section = 0;
        }

        internal override int TestLayoutCore(double left, double top, double width, double height, PdfVisualRectangle[] p, ref double contentHeight)
        {
            PdfPoint pc = new PdfPoint();
            PdfSize sc = new PdfSize();

            PdfPoint pi = new PdfPoint();
            PdfSize si = new PdfSize();

            contentHeight = 0;

            _section += 1;

            double annotationWidth = _image.VisualRectangle.Width;
            double annotationHeight = _image.VisualRectangle.Height;

            // Width over height of the annotation's own rectangle; a 100 by 50 rectangle gives 2.
            // It matters only when one configured dimension is 0.
            double aspectRatio = annotationWidth * 1d / annotationHeight;

            if (_contentWidth == 0 && _contentHeight == 0)
            {
                sc.Width = annotationWidth;
                sc.Height = annotationHeight;
            }
            else
            {
                if (_sizeRelativeToAvailableSpace)
                {
                    // Percent example: an available width of 400 with _contentWidth 50 gives 200
                    // points; a 0 percent height is replaced below through the aspect ratio.
                    sc.Width = width * _contentWidth / 100;
                    sc.Height = height * _contentHeight / 100;
                }
                else
                {
                    sc.Width = _contentWidth;
                    sc.Height = _contentHeight;
                }

                // Fills in the missing dimension: a width of 200 with aspect ratio 2 gives a
                // height of 100, and a height of 100 gives a width of 200 the other way round.
                if (_contentHeight == 0)
                {
                    sc.Height = sc.Width / aspectRatio;
                }
                else if (_contentWidth == 0)
                {
                    sc.Width = sc.Height * aspectRatio;
                }
            }

            // Fitting is the default; a failed check changes it only when _section is 1, so a
            // later attempt without a reset places the annotation even when it is too large.
            _fitResult = 1;

            // The width must hold the box plus inner and outer margins on both sides; for example,
            // 200 + 5 + 5 + 10 + 10 = 230 must not exceed the available width.
            if (sc.Width + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right > width)
            {
                if (_section == 1)
                {
                    _fitResult = -1;
                }
            }
            else if (sc.Height + InnerMargins.Top + OuterMargins.Top > height)
            {
                // The vertical test is reached only when the width check passed, and it adds only
                // the top margins to the box height.
                if (_section == 1)
                {
                    _fitResult = -1;
                }
            }

            // After a failed first attempt the position and size values keep their initial values,
            // and the rectangles below are built from them.
            if (_fitResult == 1)
            {
                si.Width = sc.Width + InnerMargins.Left + InnerMargins.Right;
                si.Height = sc.Height + InnerMargins.Top + InnerMargins.Bottom;

                switch (_horizontalAlign)
                {
                    case PdfGraphicAlign.Near:
                        pi.X = OuterMargins.Left + InnerMargins.Left;
                        break;

                    case PdfGraphicAlign.Center:
                        // Centers the box in the full width, for example (500 - 200) / 2 = 150,
                        // then clamps it so it never starts inside the left margins.
                        pi.X = (width - sc.Width) / 2;

                        if (pi.X < InnerMargins.Left + OuterMargins.Left)
                        {
                            pi.X = InnerMargins.Left + OuterMargins.Left;
                        }

                        break;

                    case PdfGraphicAlign.Far:
                        // Right-aligns the box: with a width of 500, a box of 200 and right
                        // margins of 5 and 10, X becomes 285.
                        pi.X = width - sc.Width - InnerMargins.Right - OuterMargins.Right;
                        break;
                }

                switch (_verticalAlign)
                {
                    case PdfGraphicAlign.Near:
                        pi.Y = OuterMargins.Top + InnerMargins.Top;
                        // Only Near alignment reports a height that wraps the box and its margins;
                        // Center and Far claim the whole available height.
                        contentHeight = sc.Height + InnerMargins.Top + InnerMargins.Bottom + OuterMargins.Top + OuterMargins.Bottom;
                        break;

                    case PdfGraphicAlign.Center:
                        pi.Y = (height - sc.Height) / 2;

                        if (pi.Y < InnerMargins.Top + OuterMargins.Top)
                        {
                            pi.Y = InnerMargins.Top + OuterMargins.Top;
                        }

                        contentHeight = height;
                        break;

                    case PdfGraphicAlign.Far:
                        pi.Y = height - sc.Height - InnerMargins.Bottom - OuterMargins.Bottom;
                        contentHeight = height;
                        break;
                }

                // Steps back by the inner margins to get the corner of the rectangle that the
                // background fills.
                pc.X = pi.X - InnerMargins.Left;
                pc.Y = pi.Y - InnerMargins.Top;
            }

            // content position
            p[0].Left = left + pi.X;
            p[0].Top = top + pi.Y;
            p[0].Width = sc.Width;
            p[0].Height = sc.Height;

            // content inner position
            p[1].Left = left + pc.X;
            p[1].Top = top + pc.Y;
            p[1].Width = si.Width;
            p[1].Height = si.Height;

            // content outher position
            p[2].Left = left + pc.X - OuterMargins.Left;
            p[2].Top = top + pc.Y - OuterMargins.Top;
            // The outer rectangle is the one GetContentHeight measures.
            p[2].Width = si.Width + OuterMargins.Left + OuterMargins.Right;
            p[2].Height = si.Height + OuterMargins.Top + OuterMargins.Bottom;

            return _fitResult;
        }

        internal override void Draw(PdfGraphics g, double left, double top, double width, double height, PdfVisualRectangle[] r)
        {
            if (Background != null)
            {
                // The background fills the inner rectangle, which is the content plus inner
                // margins.
                g.DrawRectangle(Background, r[1].Left, r[1].Top, r[1].Width, r[1].Height);
            }

            // Only a page container receives the annotation; any other container gets just the
            // background.
            PdfPage page = g.Container as PdfPage;

            if (page != null)
            {
                // The annotation joins the page's collection before its position is set.
                page.Annotations.Add(_image);

                // A text annotation takes only a location at the content's top-left corner and
                // keeps its own size, so the computed width and height are not applied to it.
                if (_image is PdfTextAnnotation)
                {
                    (_image as PdfTextAnnotation).Location = new PdfPoint(r[0].Left, r[0].Top);
                    return;
                }

                // A file attachment annotation is handled the same way: it is moved to the corner
                // and not resized.
                if (_image is PdfFileAttachmentAnnotation)
                {
                    (_image as PdfFileAttachmentAnnotation).Location = new PdfPoint(r[0].Left, r[0].Top);
                    return;
                }

                // Every other annotation type is moved and resized to the content rectangle.
                _image.VisualRectangle = r[0];
            }
        }
    }
}
