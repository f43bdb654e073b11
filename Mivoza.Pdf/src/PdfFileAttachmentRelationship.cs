namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents file attachment relationship as described by PDF 2.0 specification.
	/// </summary>
	public enum PdfFileAttachmentRelationship
	{
		/// <summary>
		/// Source file or master file.
		/// </summary>
		Source,
		/// <summary>
		/// Transformed content.
		/// </summary>
		Data,
		/// <summary>
		/// Alternative representation.
		/// </summary>
		Alternative,
		/// <summary>
		/// Complementary reference files.
		/// </summary>
		Supplement,
		/// <summary>
		/// Unspecified relationship.
		/// </summary>
		Unspecified
	}
}
