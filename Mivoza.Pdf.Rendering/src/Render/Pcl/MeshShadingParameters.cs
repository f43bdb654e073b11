using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Stream parameters of a mesh shading (types 4 to 7): VerticesPerRow,
	/// BitsPerFlag, BitsPerCoordinate, BitsPerComponent,
	/// the x range (XMin, XMax), the y range (YMin, YMax)
	/// and the decode range of each colour component (ColorMin, ColorMax).
	/// </summary>
	internal class MeshShadingParameters
	{
		internal int VerticesPerRow { get; set; }

		internal int BitsPerFlag { get; set; }

		internal int BitsPerCoordinate { get; set; }

		internal int BitsPerComponent { get; set; }

		internal double XMin { get; set; }

		internal double XMax { get; set; }

		internal double YMin { get; set; }

		internal double YMax { get; set; }

		internal double[] ColorMin { get; set; }

		internal double[] ColorMax { get; set; }

		internal MeshShadingParameters()
		{
			this.ColorMin = new double[GraphicShading.ValueCount];
			this.ColorMax = new double[GraphicShading.ValueCount];
		}
	}
}
