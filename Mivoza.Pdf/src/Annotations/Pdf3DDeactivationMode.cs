namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines the 3D annotation deactivation mode.
	/// </summary>
	public enum Pdf3DDeactivationMode
	{
		/// <summary>
		/// 3D annotation is deactivated when page Close event occurs.
		/// </summary>
		PageClose,

		/// <summary>
		/// 3D annotation is deactivated when page become invisible.
		/// </summary>
		PageInvisible,

		/// <summary>
		/// 3D annotation should be explicitly deactivated.
		/// </summary>
		ExplicitDeactivation
	}
}
