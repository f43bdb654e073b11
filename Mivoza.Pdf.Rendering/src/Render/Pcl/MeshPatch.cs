using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// A Coons or tensor-product patch: the 4 by 4 grid of control points (ControlPoints, row
	/// then column) and the colours of its four corners (CornerColors).
	/// </summary>
	internal class MeshPatch
	{
		internal DoublePair[][] ControlPoints { get; set; }

		internal double[][] CornerColors { get; set; }

		internal MeshPatch()
		{
			this.ControlPoints = new DoublePair[4][];
			for (int i = 0; i < 4; i++)
			{
				this.ControlPoints[i] = new DoublePair[4];
				for (int j = 0; j < 4; j++)
				{
					this.ControlPoints[i][j] = new DoublePair();
				}
			}
			this.CornerColors = new double[4][];
			for (int i = 0; i < 4; i++)
			{
				this.CornerColors[i] = new double[GraphicShading.ValueCount];
			}
		}

		/// <summary>
		/// One column of the grid laid out with a stride of 4 (row r at index 4 * r), for the
		/// curve split along v. The entries are the grid's own points, so the split writes into
		/// the grid.
		/// </summary>
		internal DoublePair[] Column(int column)
		{
			DoublePair[] result = new DoublePair[13];
			for (int row = 0; row < 4; row++)
			{
				result[4 * row] = this.ControlPoints[row][column];
			}
			return result;
		}
	}
}
