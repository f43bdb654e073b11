namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines type of the projection.
	/// </summary>
	public enum Pdf3DProjectionType
	{
		/// <summary>
		/// Orthographic projection or parallel projection is a means of representing a three dimensional object in two dimensions.
		/// </summary>
		Orthographic,

		/// <summary>
		/// Perspective projection is an approximate representation, on a flat surface, of an image as it is seen by the eye.
		/// </summary>
		Perspective
	}
}
