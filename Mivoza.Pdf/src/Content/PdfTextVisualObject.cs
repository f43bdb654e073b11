/*
 * Carries one run of page text together with the text state values stored with it: rendering mode,
 * character and word spacing, horizontal scaling, leading, rise and the text matrix. The
 * constructor fixes the text fragment. Library code fills in the state values and the internal
 * font ID and dictionary afterwards.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.Content
{
	public class PdfTextVisualObject : PdfVisualObject
	{
		#region Fields

		private PdfTextFragment _textFragment;
		private PdfTextRenderingMode _renderingMode;

		private double _characterSpacing;
		private double _wordSpacing;
		private double _horizontalScaling;
		private double _textLeading;
		private double _textRise;

		private PdfMatrix _matrix;

		private string _emuLookupTableName;
		private PdfCosDictionary _emuDictionary;

		#endregion

		#region Constructors

		internal PdfTextVisualObject(PdfTextFragment textFragment)
		{
			_textFragment = textFragment;
			type = PdfVisualObjectType.Text;
		}
		#endregion

		#region Properties

		public PdfTextFragment TextFragment
		{
			get { return _textFragment; }
		}

		public PdfTextRenderingMode RenderingMode
		{
			get { return _renderingMode; }
			internal set { _renderingMode = value; }
		}

		public double CharacterSpacing
		{
			get { return _characterSpacing; }
			internal set { _characterSpacing = value; }
		}

		public double WordSpacing
		{
			get { return _wordSpacing; }
			internal set { _wordSpacing = value; }
		}

		public double HorizontalScaling
		{
			get { return _horizontalScaling; }
			internal set { _horizontalScaling = value; }
		}

		public double TextLeading
		{
			get { return _textLeading; }
			internal set { _textLeading = value; }
		}

		public double TextRise
		{
			get { return _textRise; }
			internal set { _textRise = value; }
		}

		public PdfMatrix TextMatrix
		{
			get { return _matrix; }
			internal set { _matrix = value; }
		}

		/// <summary>
		/// Internal only, like FontDictionary below; its value is kept in _emuLookupTableName.
		/// </summary>
		internal string FontDictionaryID
		{
			get { return _emuLookupTableName; }
			set { _emuLookupTableName = value; }
		}

		internal PdfCosDictionary FontDictionary
		{
			get { return _emuDictionary; }
			set { _emuDictionary = value; }
		}


		#endregion

		#region Methods

		/// <summary>
		/// A missing fragment yields an empty string rather than null, so any text object can be
		/// printed safely.
		/// </summary>
		public override string ToString()
		{
			if (_textFragment == null)
			{
				return "";
			}
			else
			{
				return _textFragment.ToString();

			}
		}

		#endregion
	}
}
