/*
 * Describes one path drawn on a page: its steps, fill rule, pen, brush and whether it acts as a
 * clipping path. ToString and ToOperators both walk PathItems in order and write one step per
 * line, each line ending in CRLF.
 */
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfPathVisualObject : PdfVisualObject
	{
		#region Fields

		private PdfPathItemCollection _pathItems;

		private PdfFillMode _fillMode;

		private PdfPen _pen;

		private PdfBrush _brush;

		private bool _isClippingPath;
		#endregion

		#region Constructors

		internal PdfPathVisualObject()
		{
		}
		#endregion

		#region Properties

		public PdfPathItemCollection PathItems
		{
			get { return _pathItems; }
			internal set { _pathItems = value; }
		}

		public PdfFillMode FillMode
		{
			get { return _fillMode; }
			internal set { _fillMode = value; }
		}

		public PdfPen Pen
		{
			get { return _pen; }
			internal set { _pen = value; }
		}

		public PdfBrush Brush
		{
			get { return _brush; }
			internal set { _brush = value; }
		}

		public bool IsClippingPath
		{
			get { return _isClippingPath; }
			internal set { _isClippingPath = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// PathItems must be set before calling. An empty collection yields an empty string, and
		/// every line, the last one included, ends in CRLF.
		/// </summary>
		public override string ToString()
		{
			StringBuilder collection = new StringBuilder();

			for (int i = 0; i < _pathItems.Count; i++)
			{
				collection.Append(_pathItems[i] + "\r\n");
			}

			return collection.ToString();
		}

		internal string ToOperators()
		{
			StringBuilder collection = new StringBuilder();

			for (int i = 0; i < _pathItems.Count; i++)
			{
				// A step of an unlisted kind returns null, and concatenating null with CRLF leaves
				// just the line break.
				collection.Append(_pathItems[i].ToOperator() + "\r\n");
			}

			return collection.ToString();
		}

		#endregion
	}
}
