namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Specifies what fields are to be locked by a signature field that is locked.
	/// </summary>
	public enum PdfSignatureLockType
	{
		/// <summary>
		/// All fields should be locked.
		/// </summary>
		All,

		/// <summary>
		/// The fields specified in the fields array should be locked and all others unlocked.
		/// </summary>
		Include,

		/// <summary>
		/// The fields in the Fields array should remain unlocked and all others should be locked.
		/// </summary>
		Exclude
	}
}
