using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Represents row in <see cref="Mivoza.Pdf.FlowDocument.PdfFlowTableContent"/> element.
    /// </summary>
    public class PdfFlowTableRow
    {

        #region private fields

        private PdfFlowTableContent _content;

        private PdfFlowTableCellCollection _cells;

        private PdfBrush _background;

        private double _minHeight;
        private bool _resizable;

        #endregion

        #region constructor

        /// <summary>
        /// Initializes new instance of the PdfFlowTableRow class.
        /// </summary>
        public PdfFlowTableRow()
        {
            // The collection is given this row as its owner.
            _cells = new PdfFlowTableCellCollection(this);
            // Rows may be split by default.
            _resizable = true;
        }

        /// <summary>
        /// Initializes new instance of the PdfFlowTableRow class.
        /// </summary>
        /// <param name="cellContents">Cells content</param>
        public PdfFlowTableRow(params object[] cellContents)
            : this()
        {
            if (cellContents != null)
            {
                for (int i = 0; i < cellContents.Length; i++)
                {
                    // Null entries are dropped, so the number of cells can be less than the number
                    // of arguments.
                    if (cellContents[i] != null)
                    {
                        _cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
                    }
                }
            }
        }

        #endregion

        #region internal properties

        /// <summary>
        /// True when any non-null cell reports CanSplit.
        /// </summary>
        internal bool CanSplit
        {
            get
            {
                bool enable = false;
                for (int i = 0; i < _cells.Count; i++)
                {
                    if (_cells[i] != null)
                    {
                        enable = enable || _cells[i].CanSplit;
                    }
                }
                return enable;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets table that contents row.
        /// </summary>
        public PdfFlowTableContent Table
        {
            get
            {
                return _content;
            }
            internal set
            {
                _content = value;
            }
        }

        /// <summary>
        /// Gets table row cells.
        /// </summary>
        public PdfFlowTableCellCollection Cells
        {
            get
            {
                return _cells;
            }
        }

        /// <summary>
        /// Gets or sets background of the table row.
        /// </summary>
        public PdfBrush Background
        {
            get
            {
                return _background;
            }
            set
            {
                _background = value;
            }
        }

        /// <summary>
        /// Gets or sets minimum height of the table row.
        /// </summary>
        public double MinHeight
        {
            get
            {
                // Zero means unset: the table's MinRowHeight is used while the row belongs to a
                // table.
                if (_minHeight > 0d)
                {
                    return _minHeight;
                }
                if (_content != null)
                {
                    return _content.MinRowHeight;
                }
                return _minHeight;
            }
            set
            {
                if (value < 0d)
                {
                    throw new System.ArgumentOutOfRangeException("MinHeight");
                }
                _minHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets a whether row may be resized to fit last page above footer.
        /// </summary>
        public bool EnableRowSplit
        {
            get
            {
                return _resizable;
            }
            set
            {
                _resizable = value;
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Copies the row with copies of its cells; null cell slots are kept so that column
        /// positions stay aligned.
        /// </summary>
        internal virtual PdfFlowTableRow Clone()
        {
            PdfFlowTableRow row = new PdfFlowTableRow();
            row.EnableRowSplit = _resizable;
            // Copies the raw field, so an unset height stays unset and still falls back to the new
            // row's table.
            row.MinHeight = _minHeight;
            row.Background = _background;
            for (int i = 0; i < _cells.Count; i++)
            {
                if (_cells[i] != null)
                {
                    row.Cells.Add(_cells[i].Clone());
                }
                else
                {
                    row.Cells.Add(null);
                }
            }
            return row;
        }

        #endregion

    }
}
