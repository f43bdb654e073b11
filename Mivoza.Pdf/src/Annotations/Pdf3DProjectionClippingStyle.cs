namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines a range of distances from the camera such that only content within this range are displayed in the 3D scene.
	/// </summary>
	public enum Pdf3DProjectionClippingStyle
	{
		/// <summary>
		/// ~Near~ specifies a clipping parameter explicitly.
		/// </summary>
		ExplicitNearFar,

		/// <summary>
		/// PDF consumer chooses a value for ~Near~ to ensure that the maximum valid depth range is used.
		/// </summary>
		AutomaticNearFar
	}
}
