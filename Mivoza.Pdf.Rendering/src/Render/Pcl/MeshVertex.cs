using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// One vertex of a shading mesh: x (activeValues), y (lastUri) and its colour components or,
	/// with a Function, its single parameter (activeGenerator).
	/// </summary>
	internal class MeshVertex
	{
		internal double activeValues { get; set; }

		internal double lastUri { get; set; }

		internal double[] activeGenerator { get; set; }

		internal MeshVertex()
		{
			this.activeGenerator = new double[GraphicShading.ValueCount];
		}
	}
}
