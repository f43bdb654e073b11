namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines rich media deactivation condition.
	/// </summary>
	public enum PdfRichMediaDeactivationCondition
	{
		/// <summary>
		/// Explicit deactivation
		/// </summary>
		ExplicitDeactivation,

		/// <summary>
		/// Deactivation occurs when page's Close event occurs.
		/// </summary>
		PageClose,

		/// <summary>
		/// Deactivation occurs when page become invisible.
		/// </summary>
		PageInvisible
	}
}
