using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents heading element.
	/// </summary>
	public class PdfFlowHeadingContent : PdfFlowTextContent
	{
		private int _Level;
		private bool _AutoNumber;
		private int[] _Numbers;
		private string _TargetName;
		private PdfFlowHeadingContent _ParentHeading;
		private PdfPage _Page;

		/// <summary>
		/// Creates instance of PdfFlowHeadingContent.
		/// </summary>
		/// <param name="content">Formatteded content.</param>
		public PdfFlowHeadingContent(PdfFormattedContent content)
			: base(content)
		{
			_Level = 1;
			_AutoNumber = false;
			// An empty number array is used until numbers are assigned, so HeadingNumberAsString cannot index it
			// when AutoNumber is off.
			_Numbers = new int[] { };
		}

		internal PdfFlowHeadingContent(PdfFlowHeadingContent source)
			: base(new PdfFormattedContent(source.Content))
		{
			_Level = source._Level;
			_AutoNumber = source._AutoNumber;
			// The number array is shared with the source heading, not copied.
			_Numbers = source._Numbers;
			DestinationName = source.DestinationName;
			_TargetName = source._TargetName;
			_ParentHeading = source._ParentHeading;
			_Page = source._Page;
		}

		/// <summary>
		/// Gets or sets heading level.
		/// 1 - top level.
		/// 1..8 - level.
		/// value cannot be more than 8.
		/// </summary>
		public int Level
		{
			get { return _Level; }
			set
			{
				// Only levels 1 to 8 are accepted.
				if (value < 1 || value > 8)
				{
					throw new System.ArgumentOutOfRangeException("Level");
				}
				_Level = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether heading has auto number.
		/// </summary>
		public bool AutoNumber
		{
			get { return _AutoNumber; }
			set { _AutoNumber = value; }
		}

		internal int[] HeadingNumber
		{
			get { return _Numbers; }
			set { _Numbers = value; }
		}

		internal string HeadingNumberAsString
		{
			get
			{
				string number = "";

				if (_AutoNumber)
				{
					// With AutoNumber on, Numbers needs at least Level entries. Example: level 3
					// with numbers {2,1,4} gives "2.1.4.".
					for (int i = 0; i < _Level; i++)
					{
						number = number + _Numbers[i].ToString() + ".";
					}
				}

				return number;
			}
		}

		internal string HeadingDestinationName
		{
			get { return _TargetName; }
			set { _TargetName = value; }
		}

		internal PdfFlowHeadingContent ParentHeading
		{
			get { return _ParentHeading; }
			set { _ParentHeading = value; }
		}

		internal PdfPage DestinationPage
		{
			get { return _Page; }
			set { _Page = value; }
		}
	}
}
