using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents a table column.
    /// </summary>
    public class PdfFlowTableColumn
    {
        private double width;
        /// <summary>
        /// Stored without interpretation; the doc text below describes it, and this class never
        /// computes a width.
        /// </summary>
        private bool widthIsRelativeToTable;
        private PdfGraphicAlign horizontalAlign;
        private PdfGraphicAlign verticalAlign;
        private PdfBrush background;

        /// <summary>
        /// Creates a new instance of a table column.
        /// </summary>
        public PdfFlowTableColumn() : this(0.0)
        {
        }

        /// <summary>
        /// Creates a new instance of a table column from another table column.
        /// </summary>
        /// <param name="source">
        /// A <see cref="PdfFlowTableColumn"/> instance to copy from.
        /// </param>
        public PdfFlowTableColumn(PdfFlowTableColumn source)
        {
            // A shallow copy: the background brush is shared with the source.
            this.width = source.width;
            this.widthIsRelativeToTable = source.widthIsRelativeToTable;
            this.horizontalAlign = source.horizontalAlign;
            this.verticalAlign = source.verticalAlign;
            this.background = source.background;
        }

        /// <summary>
        /// Creates a new instance of a table column.
        /// </summary>
        /// <param name="width">
        /// The width of the column.
        /// </param>
        public PdfFlowTableColumn(double width) : this(width, false)
        {
        }

        /// <summary>
        /// Creates a new instance of a table column.
        /// </summary>
        /// <param name="width">
        /// The width of the column.
        /// </param>
        /// <param name="widthIsRelativeToTable">
        /// Value that specifies whether the width is relative to the table.
        /// If the value is true, the width is absolute and specified by width parameter, otherwise
        /// the width is equal to the sum of width parameter value and the table width.
        /// </param>
        public PdfFlowTableColumn(double width, bool widthIsRelativeToTable) : this(width, PdfGraphicAlign.Near, PdfGraphicAlign.Near, null)
        {
            // Runs after the chained constructor has set it to false.
            this.widthIsRelativeToTable = widthIsRelativeToTable;
        }

        /// <summary>
        /// Creates a new instance of a table column.
        /// </summary>
        /// <param name="width">
        /// The width of the column.
        /// </param>
        /// <param name="horizontalAlign">
        /// The horizontal align.
        /// </param>
        /// <param name="verticalAlign">
        /// The vertical align.
        /// </param>
        /// <param name="background">
        /// The background brush.
        /// </param>
        public PdfFlowTableColumn(double width, PdfGraphicAlign horizontalAlign, PdfGraphicAlign verticalAlign, PdfBrush background)
        {
            this.width = width;
            this.widthIsRelativeToTable = false;
            this.horizontalAlign = horizontalAlign;
            this.verticalAlign = verticalAlign;
            this.background = background;
        }

        /// <summary>
        /// Gets or sets a table column width.
        /// </summary>
        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating that width is relative to the table.
        /// If the value is true, the width is absolute and specified by a <see cref="Width"/> property,
        /// otherwise the width is equal to the sum of a <see cref="Width"/> property value and the table width.
        /// </summary>
        public bool WidthIsRelativeToTable
        {
            get
            {
                return this.widthIsRelativeToTable;
            }
            set
            {
                this.widthIsRelativeToTable = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of a table column.
        /// </summary>
        public PdfGraphicAlign HorizontalAlign
        {
            get
            {
                return this.horizontalAlign;
            }
            set
            {
                this.horizontalAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of a table column.
        /// </summary>
        public PdfGraphicAlign VerticalAlign
        {
            get
            {
                return this.verticalAlign;
            }
            set
            {
                this.verticalAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets column background.
        /// </summary>
        public PdfBrush Background
        {
            get
            {
                return this.background;
            }
            set
            {
                this.background = value;
            }
        }
    }
}
