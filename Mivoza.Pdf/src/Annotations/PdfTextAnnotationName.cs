namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the name of a predefined icon for a text annotation.
	/// </summary>
	public class PdfTextAnnotationName
	{
		/// <summary>
		/// Creates a predefined icon resembling a note.
		/// </summary>
		public const string Comment = "Comment";

		/// <summary>
		/// Creates a predefined icon resembling a checkmark.
		/// </summary>
		public const string Check = "Check";

		/// <summary>
		/// Creates a predefined icon resembling a circle.
		/// </summary>
		public const string Circle = "Circle";

		/// <summary>
		/// Creates a predefined icon resembling an X.
		/// </summary>
		public const string Cross = "Cross";

		/// <summary>
		/// Creates a predefined icon resembling a question mark.
		/// </summary>
		public const string Help = "Help";

		/// <summary>
		/// Creates a predefined icon resembling a caret symbol.
		/// </summary>
		public const string Insert = "Insert";

		/// <summary>
		/// Creates a predefined icon resembling a key.
		/// </summary>
		public const string Key = "Key";

		/// <summary>
		/// Creates a predefined icon resembling a paragraph symbol that is reversed.
		/// </summary>
		public const string NewParagraph = "NewParagraph";

		/// <summary>
		/// Creates a predefined icon resembling a note.
		/// </summary>
		public const string Note = "Note";

		/// <summary>
		/// Creates a predefined icon resembling a paragraph symbol.
		/// </summary>
		public const string Paragraph = "Paragraph";

		/// <summary>
		/// Creates a predefined icon resembling a right arrow.
		/// </summary>
		public const string RightArrow = "RightArrow";

		/// <summary>
		/// Creates a predefined icon resembling a right pointing hand.
		/// </summary>
		public const string RightPointer = "RightPointer";

		/// <summary>
		/// Creates a predefined icon resembling a star.
		/// </summary>
		public const string Star = "Star";

		/// <summary>
		/// Creates a predefined icon resembling an up arrow.
		/// </summary>
		public const string UpArrow = "UpArrow";

		/// <summary>
		/// Creates a predefined icon resembling an up and left-pointing arrow.
		/// </summary>
		public const string UpLeftArrow = "UpLeftArrow";

		/// <summary>
		/// Returns true only when the name exactly matches one of the predefined icon constants;
		/// the comparison is ordinal and case-sensitive, so "comment" or a name with a leading
		/// slash returns false.
		/// </summary>
		internal static bool IsStandardName(string name)
		{
			// Null or an empty string matches none of the constants and yields false.
			return name == Comment || name == Check || name == Circle || name == Cross || name == Help ||
				name == Insert || name == Key || name == NewParagraph || name == Note || name == Paragraph ||
				name == RightArrow || name == RightPointer || name == Star || name == UpArrow || name == UpLeftArrow;
		}
	}
}
