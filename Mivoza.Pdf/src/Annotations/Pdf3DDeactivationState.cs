namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines the 3D annotation deactivation state.
	/// </summary>
	public enum Pdf3DDeactivationState
	{
		/// <summary>
		/// Model is not instantiated.
		/// </summary>
		Uninstantiated,

		/// <summary>
		/// Model is instantiated.
		/// </summary>
		Instantiated,

		/// <summary>
		/// Model is live instance.
		/// </summary>
		Live
	}
}
