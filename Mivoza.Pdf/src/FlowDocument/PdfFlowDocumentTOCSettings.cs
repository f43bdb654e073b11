using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Contains document table of contents settings.
	/// </summary>
	public class PdfFlowDocumentTOCSettings
	{
		private bool _GenerateDocumentOutline;
		private uint _MaxHeadingLevelForDocumentOutline;
		private bool _GenerateContentsPage;
		private uint _MaxHeadingLevelForContentsPage;
		private int _ContentsPagePosition;
		/// <summary>
		/// Maps a page to the text shown as its number in contents entries; it is not created here,
		/// so it stays null until set.
		/// </summary>
		private Dictionary<PdfPage, string> _ContentsPageNumbers;
		private PdfFont _ContentsTextFont;
		private PdfBrush _ContentsTextColor;
		private double _HeadingIndent;
		private char _EntryFiller;
		private PdfFlowContent _Title;

		/// <summary>
		/// Creates instance of PdfFlowDocumentTOCSettings.
		/// </summary>
		public PdfFlowDocumentTOCSettings()
		{
			// Outline generation is on by default while the contents page is off; the heading
			// level limits start at zero.
			_GenerateDocumentOutline = true;
			_MaxHeadingLevelForDocumentOutline = 0;
			_GenerateContentsPage = false;
			_MaxHeadingLevelForContentsPage = 0;
			// Contents entries default to 10-point Helvetica in black until a caller replaces the
			// font or brush.
			_ContentsTextFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			_ContentsTextColor = new PdfBrush(PdfRgbColor.Black);
			_HeadingIndent = 0;
			// The null character is the default filler between heading text and page number.
			_EntryFiller = '\0';
		}

		/// <summary>
		/// Gets or sets a value indicating whether to generate document outline.
		/// </summary>
		public bool GenerateDocumentOutline
		{
			get
			{
				return _GenerateDocumentOutline;
			}
			set
			{
				_GenerateDocumentOutline = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating maximum heading level included in the document outline.
		/// </summary>
		public uint MaxHeadingLevelForDocumentOutline
		{
			get
			{
				return _MaxHeadingLevelForDocumentOutline;
			}
			set
			{
				_MaxHeadingLevelForDocumentOutline = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to generate document contents page.
		/// </summary>
		public bool GenerateContentsPage
		{
			get
			{
				return _GenerateContentsPage;
			}
			set
			{
				_GenerateContentsPage = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating maximum heading level included in the document contents page.
		/// </summary>
		public uint MaxHeadingLevelForContentsPage
		{
			get { return _MaxHeadingLevelForContentsPage; }
			set { _MaxHeadingLevelForContentsPage = value; }
		}

		/// <summary>
		/// Gets or sets document contents page position.
		/// </summary>
		public int ContentsPagePosition
		{
			get { return _ContentsPagePosition; }
			set { _ContentsPagePosition = value; }
		}

		/// <summary>
		/// Gets or sets the heading entries page numbers dictionary.
		/// </summary>
		public Dictionary<PdfPage, string> ContentsPageNumbers
		{
			get
			{
				return _ContentsPageNumbers;
			}
			set
			{
				_ContentsPageNumbers = value;
			}
		}

		/// <summary>
		/// Gets or sets contents page entries font.
		/// </summary>
		public PdfFont ContentsTextFont
		{
			get
			{
				return _ContentsTextFont;
			}
			set
			{
				_ContentsTextFont = value;
			}
		}

		/// <summary>
		/// Gets or sets contents page entries text color.
		/// </summary>
		public PdfBrush ContentsTextColor
		{
			get
			{
				return _ContentsTextColor;
			}
			set
			{
				_ContentsTextColor = value;
			}
		}

		/// <summary>
		/// Gets or sets contents page heading indent from left side.
		/// </summary>
		public double ContentsHeadingIndent
		{
			get
			{
				return _HeadingIndent;
			}
			set
			{
				// A negative indent is rejected, while zero, the default, is accepted.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("HeadingIndent");
				}

				_HeadingIndent = value;
			}
		}

		/// <summary>
		/// Gets or sets contents page entry fill char that is inserted between heading text and page number.
		/// </summary>
		public char ContentsEntryFiller
		{
			get
			{
				return _EntryFiller;
			}
			set
			{
				_EntryFiller = value;
			}
		}

		/// <summary>
		/// Gets or sets custom title for contents page.
		/// </summary>
		public PdfFlowContent ContentsTitle
		{
			get { return _Title; }
			set { _Title = value; }
		}
	}
}
