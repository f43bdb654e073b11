namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines the lighting style of a 3D model's scene.
	/// </summary>
	public enum Pdf3DLightingStyle
	{
		/// <summary>
		/// White light over a black background positioned in front of the object.
		/// </summary>
		Artwork,

		/// <summary>
		/// Use scene's light sources by default.
		/// </summary>
		None,

		/// <summary>
		/// White light positioned behind the viewer.
		/// </summary>
		White,

		/// <summary>
		/// White light over a blue background positioned in front of the object.
		/// </summary>
		Day,

		/// <summary>
		/// White light over a black background positioned behind the viewer.
		/// </summary>
		Night,

		/// <summary>
		/// White ambient and directional light sources each positioned 25 degrees to the left and right of the 3D model.
		/// </summary>
		Hard,

		/// <summary>
		/// Red ambient and directional light sources positioned in front of and to the right of the 3D model and a
		/// green-gray ambient and directional light sources positioned behind and to the left of the 3D model.
		/// </summary>
		Primary,

		/// <summary>
		/// Blue ambient and directional light sources positioned in front of and to the right of the 3D model and a white
		/// ambient and directional light sources positioned behind and to the left of the 3D model.
		/// </summary>
		Blue,

		/// <summary>
		/// Red ambient and directional light sources positioned in front of and to the right of the 3D model and a blue
		/// ambient and directional light sources positioned behind and to the left the 3D model.
		/// </summary>
		Red,

		/// <summary>
		/// A red light source in front of the 3D model, a green light to the rear, a blue light to the right of the 3D model,
		/// and a yellow light to the left of the 3D model.
		/// </summary>
		Cube,

		/// <summary>
		/// White ambient and directional light sources each positioned at infinity in the default view direction.
		/// </summary>
		CAD,

		/// <summary>
		/// White ambient and directional light sources each positioned in the same direction as the camera's maximum
		/// extents. This light rig is option-dependent.
		/// </summary>
		Headlamp
	}
}
