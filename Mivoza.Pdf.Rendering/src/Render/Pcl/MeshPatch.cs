using Mivoza.Pdf.Rendering.Core;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// A Coons or tensor-product patch: the 4 by 4 grid of control points (activeValues, row
	/// then column) and the colours of its four corners (lastUri).
	/// </summary>
	internal class MeshPatch
	{
		internal DoublePair[][] activeValues { get; set; }

		internal double[][] lastUri { get; set; }

		internal MeshPatch()
		{
			this.activeValues = new DoublePair[4][];
			for (int i = 0; i < 4; i++)
			{
				this.activeValues[i] = new DoublePair[4];
				for (int j = 0; j < 4; j++)
				{
					this.activeValues[i][j] = new DoublePair();
				}
			}
			this.lastUri = new double[4][];
			for (int i = 0; i < 4; i++)
			{
				this.lastUri[i] = new double[GraphicShading.ValueCount];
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
				result[4 * row] = this.activeValues[row][column];
			}
			return result;
		}
	}
}
