namespace Mivoza.Pdf.Rendering.Imaging
{
	/// <summary>
	/// Sierra Lite ditherring binarization filter class.
	/// </summary>
	public class PdfSierraLiteDitheringFilter : PdfErrorDiffusionDitheringFilter
	{
		/// <summary>
		/// Initializes a new instance of the Sierra Lite ditherring binarization filter class.
		/// </summary>
		public PdfSierraLiteDitheringFilter()
			: base(new int[][]
			{
				new int[] {    2    },      
				new int[] { 1, 1 }
			})
		{ }
	}
}
