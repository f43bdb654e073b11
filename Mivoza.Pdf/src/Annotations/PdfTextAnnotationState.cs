namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Describes text annotations states
	/// </summary>
	public enum PdfTextAnnotationState
	{
		/// <summary>
		/// Do not use any state.
		/// </summary>
		NoState = 0,

		/// <summary>
		/// The annotation is marked.
		/// </summary>
		Marked = 1,

		/// <summary>
		/// The annotation is unmarked.
		/// </summary>
		Unmarked = 2,

		/// <summary>
		/// Indicates the conditional approval of a proposed change.
		/// </summary>
		Accepted = 3,

		/// <summary>
		/// Indicates the rejection of a proposed change.
		/// </summary>
		Rejected = 4,

		/// <summary>
		/// Indicates the cancellation of a proposed change.
		/// </summary>
		Cancelled = 5,

		/// <summary>
		/// Indicates the completion of a previously approved change pending final approval.
		/// </summary>
		Completed = 6,

		/// <summary>
		/// Do not use any state.
		/// </summary>
		None = 7
	}
}
