namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Describes scale strategy for orthographic camera.
	/// </summary>
	public enum Pdf3DProjectionOrthoScaleStrategy
	{
		/// <summary>
		/// Scaling is performed uniformly in the X and Y directions.
		/// </summary>
		Width,

		/// <summary>
		/// Scaling is performed uniformly in the X and Y directions.
		/// </summary>
		Height,

		/// <summary>
		/// Scaling is performed uniformly in the X and Y directions.
		/// </summary>
		Min,

		/// <summary>
		/// Scaling is performed uniformly in the X and Y directions.
		/// </summary>
		Max,

		/// <summary>
		/// Scaling is performed uniformly in the X and Y directions.
		/// </summary>
		Absolute
	}
}
