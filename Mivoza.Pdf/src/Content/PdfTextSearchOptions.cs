using System;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Defines PDF text search options.
	/// </summary>
	[Flags]
	public enum PdfTextSearchOptions
	{
		/// <summary>
		/// Case insensitive search.
		/// </summary>
		CaseInsensitiveSearch = 0,

		/// <summary>
		/// Case sensitive search.
		/// </summary>
		CaseSensitiveSearch = 1,

		/// <summary>
		/// Whole word search.
		/// </summary>
		WholeWordSearch = 1 << 1,

		/// <summary>
		/// Regular expression search.
		/// </summary>
		RegExSearch = 1 << 2,

		/// <summary>
		/// Ignore new line space when searching text.
		/// </summary>
		IgnoreNewLineSpace = 1 << 3
	}
}
