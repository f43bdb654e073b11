using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// One vertex of a shading mesh: x (X), y (Y) and its colour components or,
	/// with a Function, its single parameter (Values).
	/// </summary>
	internal class MeshVertex
	{
		internal double X { get; set; }

		internal double Y { get; set; }

		internal double[] Values { get; set; }

		internal MeshVertex()
		{
			this.Values = new double[GraphicShading.ValueCount];
		}
	}
}
