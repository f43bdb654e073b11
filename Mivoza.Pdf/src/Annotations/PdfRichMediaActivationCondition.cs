namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines rich media activation condition.
	/// </summary>
	public enum PdfRichMediaActivationCondition
	{
		/// <summary>
		/// Explicit activation.
		/// </summary>
		ExplicitActivation,

		/// <summary>
		/// Activation occurs when page's Open event occurs.
		/// </summary>
		PageOpen,

		/// <summary>
		/// Activation occurs when page become visible.
		/// </summary>
		PageVisible
	}
}
