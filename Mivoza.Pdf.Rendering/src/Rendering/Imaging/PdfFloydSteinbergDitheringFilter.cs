namespace Mivoza.Pdf.Rendering.Imaging
{
	/// <summary>
	/// Floyd-Steinberg ditherring binarization filter class.
	/// </summary>
	public class PdfFloydSteinbergDitheringFilter : PdfErrorDiffusionDitheringFilter
	{
		/// <summary>
		/// Initializes a new instance of the Floyd-Steinberg ditherring binarization filter class:
		/// 7/16 of the error goes right, 3/16, 5/16 and 1/16 to the row below.
		/// </summary>
		public PdfFloydSteinbergDitheringFilter()
			: base(new int[][]
			{
				new int[] {    7    },
				new int[] { 3, 5, 1 }
			})
		{ }
	}
}
