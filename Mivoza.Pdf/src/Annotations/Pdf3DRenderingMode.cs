namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines 3D model rendering mode.
	/// </summary>
	public enum Pdf3DRenderingMode
	{
		/// <summary>
		/// Shaded rendering of model’s faces using either its realize colours or the scene background colour.
		/// </summary>
		Solid,

		/// <summary>
		/// Shaded rendering of model’s faces using scene’s background colour and wireframe lines.
		/// </summary>
		SolidWireframe,

		/// <summary>
		/// Shaded rendering of model's faces using transparency based on the scene background colour.
		/// </summary>
		Transparent,

		/// <summary>
		/// Shaded rendering of model’s faces using transparency based on the scene background colour and wireframe lines.
		/// </summary>
		TransparentWireframe,

		/// <summary>
		/// Shaded rendering of the bounding box of the entire model.
		/// </summary>
		BoundingBox,

		/// <summary>
		/// Shaded rending of the bounding boxes of individual nodes in the model.
		/// </summary>
		TransparentBoundingBox,

		/// <summary>
		/// Shaded rendering of the bounding box of the entire model using the scene background colour.
		/// </summary>
		TransparentBoundingBoxOutline,

		/// <summary>
		/// Line rendering of the faces of the model.
		/// </summary>
		Wireframe,

		/// <summary>
		/// Shaded rendering of faces using the scene background colour and line rendering of the faces using the model’s
		/// realize colours.
		/// </summary>
		ShadedWireframe,

		/// <summary>
		/// Line rendering of the front faces using model’s realized colours and invisibly render the back faces.
		/// </summary>
		HiddenWireframe,

		/// <summary>
		/// Points rendering of vertices.
		/// </summary>
		Vertices,
		/// <summary>
		/// These members continue the implicit numbering after Vertices, so each value depends on
		/// its position. Inserting or reordering entries anywhere above shifts every later value.
		/// Add new modes only at the end.
		/// </summary>
		ShadedVertices,
		Illustration,
		SolidOutline,
		ShadedIllustration
	}
}
