using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Stream parameters of a mesh shading (types 4 to 7): VerticesPerRow (activeValues),
	/// BitsPerFlag (lastUri), BitsPerCoordinate (activeGenerator), BitsPerComponent
	/// (nameCollection), the x range (activePath, optionsDisposed), the y range (nextMessage,
	/// rootOutput) and the decode range of each colour component (parentUri, currentOutput).
	/// </summary>
	internal class MeshShadingParameters
	{
		internal int activeValues { get; set; }

		internal int lastUri { get; set; }

		internal int activeGenerator { get; set; }

		internal int nameCollection { get; set; }

		internal double activePath { get; set; }

		internal double optionsDisposed { get; set; }

		internal double nextMessage { get; set; }

		internal double rootOutput { get; set; }

		internal double[] parentUri { get; set; }

		internal double[] currentOutput { get; set; }

		internal MeshShadingParameters()
		{
			this.parentUri = new double[GraphicShading.ValueCount];
			this.currentOutput = new double[GraphicShading.ValueCount];
		}
	}
}
