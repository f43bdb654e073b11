namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents activation mode.
	/// </summary>
	public enum Pdf3DActivationMode
	{
		/// <summary>
		/// Instantiate when page containing annotaation is opened.
		/// </summary>
		PageOpen,
		/// <summary>
		/// Instantiate when page containing annotaation is visible.
		/// </summary>
		PageVisible,
		/// <summary>
		/// Instantiate on explicit call.
		/// </summary>
		ExplicitActivation
	}
}
