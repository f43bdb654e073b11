namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents state of PDF 3D annotation.
	/// </summary>
	public enum Pdf3DActivationState
	{
		/// <summary>
		/// The annotation'appearance and initial view have been drawn.
		/// </summary>
		Instantiated,
		/// <summary>
		/// The user has activated the annotation.
		/// </summary>
		Live
	}
}
