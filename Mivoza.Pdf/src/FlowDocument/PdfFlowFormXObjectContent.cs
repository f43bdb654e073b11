/*
 * Places a form XObject as one indivisible block in flow layout and draws it scaled into the
 * computed box. TestLayoutCore derives the box from the form's Width and Height or from the
 * configured size. It checks the box against the area and fills the content, inner and outer
 * rectangles. GetContentHeight and Split each run one trial between two resets of the _section
 * counter. Draw uses the rectangles from a layout pass to paint the background and then the form.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Provides methods to specify the form XObject content.
    /// </summary>
    public class PdfFlowFormXObjectContent : PdfFlowContent
    {
        /// <summary>
        /// The form's Width and Height give the natural size and aspect ratio, and Draw renders
        /// this same object.
        /// </summary>
        PdfFormXObject _formXObject;

        /// <summary>
        /// Number of TestLayoutCore calls since the last ResetLayoutState; _fitResult holds the
        /// outcome of the latest call, 1 or -1.
        /// </summary>
        int _section;
        int _fitResult;

        /// <summary>
        /// When true, the configured width and height are read as percentages of the available
        /// space.
        /// </summary>
        bool _sizeRelativeToAvailableSpace;
        PdfGraphicAlign _horizontalAlign;
        PdfGraphicAlign _verticalAlign;

        /// <summary>
        /// Zero in one dimension means it is derived from the other through the aspect ratio; zero
        /// in both means the form's own size is used.
        /// </summary>
        double _formXObjectWidth;
        double _formXObjectHeight;


        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowFormXObjectContent"/> class with the specified PdfFormXObject.
        /// </summary>
        /// <param name="formXObject">The PdfFormXObject instance to be placed in the flow content.</param>
        public PdfFlowFormXObjectContent(PdfFormXObject formXObject)
            : this(formXObject, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfFlowFormXObjectContent"/> class with the specified PdfFormXObject, width and height.
        /// </summary>
        /// <param name="formXObject">The PdfFormXObject instance to be placed in the flow content.</param>
        /// <param name="width">The width of the form XObject.</param>
        /// <param name="height">The height of the form XObject.</param>
        public PdfFlowFormXObjectContent(PdfFormXObject formXObject, double width, double height)
        {
            if (formXObject == null)
            {
                throw new ArgumentNullException("image");
            }

            _formXObject = formXObject;
            _formXObjectWidth = width;
            _formXObjectHeight = height;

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
        /// Gets or sets the width of the PdfFormXObject.
        /// </summary>
        public double FormXObjectWidth
        {
            get { return _formXObjectWidth; }
            set
            {
                // Zero remains valid here because layout gives it a meaning, while negative values
                // throw.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("FormXObjectWidth");
                }

                _formXObjectWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the PdfFormXObject.
        /// </summary>
        public double FormXObjectHeight
        {
            get { return _formXObjectHeight; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("FormXObjectHeight");
                }

                _formXObjectHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the XObject horizontal align relative to available space.
        /// </summary>
        public PdfGraphicAlign HorizontalAlign
        {
            get { return _horizontalAlign; }
            set { _horizontalAlign = value; }
        }

        /// <summary>
        /// Gets or sets the XObject vertical align relative to available space.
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
            // The result is recomputed only when the width differs from the one last measured;
            // otherwise the cached height is returned.
            if (widthForContentHeight != width)
            {
                widthForContentHeight = width;

                double height = 0;
                PdfVisualRectangle[] r = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

                ResetLayoutState();

                // With an effectively unbounded height, only the width test can fail, and the fit
                // result is not used anyway.
                TestLayoutCore(0, 0, width, 999999999, r, ref height);

                _section = 0;

                // The height is taken from the outer rectangle, because with Center or Far
                // vertical alignment the out value would be the 999999999 passed in.
                contentHeight = r[2].Height;
            }

            return contentHeight;
        }

        internal override PdfFlowContent[] Split(double width, double height)
        {
            // Element 0 is what stays in the current area and element 1 is what moves on; the form
            // is never divided, so exactly one element is set.
            PdfFlowContent[] p = new PdfFlowContent[2];

            double contentHeight;
            PdfVisualRectangle[] r = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };
            int result;

            contentHeight = 0;

            ResetLayoutState();
            result = TestLayoutCore(0, 0, width, height, r, ref contentHeight);

            // The second reset makes the next real layout call a first attempt again.
            _section = 0;

            // Example: a form 250 wide with no margins in an area 200 wide fails on the first
            // attempt, so Split returns { null, this }.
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

            // Only the first call after ResetLayoutState (_section equal to 1) can report that the
            // content does not fit.
            _section += 1;

            // For a form 200 wide and 100 high the ratio is 2; it is used only when one configured
            // dimension is 0.
            double aspectRatio = _formXObject.Width * 1d / _formXObject.Height;

            if (_formXObjectWidth == 0 && _formXObjectHeight == 0)
            {
                sc.Width = _formXObject.Width;
                sc.Height = _formXObject.Height;
            }
            else
            {
                if (_sizeRelativeToAvailableSpace)
                {
                    // Percent example: in an area 600 by 800, settings of 50 and 25 give a box of
                    // 300 by 200.
                    sc.Width = width * _formXObjectWidth / 100;
                    sc.Height = height * _formXObjectHeight / 100;
                }
                else
                {
                    sc.Width = _formXObjectWidth;
                    sc.Height = _formXObjectHeight;
                }

                // With a configured width of 300 and ratio 2, the height becomes 150; with a
                // configured height of 150 instead, the width becomes 300.
                if (_formXObjectHeight == 0)
                {
                    sc.Height = sc.Width / aspectRatio;
                }
                else if (_formXObjectWidth == 0)
                {
                    sc.Width = sc.Height * aspectRatio;
                }
            }

            // A later attempt without a reset keeps this value of 1, so the form is laid out even
            // when it overflows the area.
            _fitResult = 1;

            // Horizontal room counts the inner and outer margins on both sides; with a box of 300
            // and margins of 5 and 10 per side it needs 330.
            if (sc.Width + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right > width)
            {
                if (_section == 1)
                {
                    _fitResult = -1;
                }
            }
            else if (sc.Height + InnerMargins.Top + OuterMargins.Top > height)
            {
                // The height test runs only when the width passed, and it adds only the top inner
                // and outer margins.
                if (_section == 1)
                {
                    _fitResult = -1;
                }
            }

            // When the first attempt fails, this block is skipped and the rectangles are built
            // from the initial point and size values.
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
                        // Centers the box in the whole width, for example (600 - 300) / 2 = 150,
                        // and clamps it to no less than the left margins.
                        pi.X = (width - sc.Width) / 2;

                        if (pi.X < InnerMargins.Left + OuterMargins.Left)
                        {
                            pi.X = InnerMargins.Left + OuterMargins.Left;
                        }

                        break;

                    case PdfGraphicAlign.Far:
                        // Far alignment places the box against the right margins: 600 - 300 - 5 -
                        // 10 gives 285.
                        pi.X = width - sc.Width - InnerMargins.Right - OuterMargins.Right;
                        break;
                }

                switch (_verticalAlign)
                {
                    case PdfGraphicAlign.Near:
                        pi.Y = OuterMargins.Top + InnerMargins.Top;
                        // Near reports the box plus all vertical margins as the used height, while
                        // Center and Far report the full available height.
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

                // The inner rectangle begins one inner margin before the content on each axis.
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
            // Outer width and height add the outer margins to the inner size; this is the height
            // GetContentHeight returns.
            p[2].Width = si.Width + OuterMargins.Left + OuterMargins.Right;
            p[2].Height = si.Height + OuterMargins.Top + OuterMargins.Bottom;

            return _fitResult;
        }

        internal override void Draw(PdfGraphics g, double left, double top, double width, double height, PdfVisualRectangle[] r)
        {
            if (Background != null)
            {
                // The background covers the inner rectangle, so the inner margins are filled while
                // the outer margins stay clear.
                g.DrawRectangle(Background, r[1].Left, r[1].Top, r[1].Width, r[1].Height);
            }

            // The form is scaled to the content rectangle, so a configured size stretches or
            // shrinks it, and with no configured size it is drawn at its own size.
            g.DrawFormXObject(_formXObject, r[0].Left, r[0].Top, r[0].Width, r[0].Height);
        }
    }
}
