using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
	/// <summary>
	/// Ordered dithering binarization filter class.
	/// </summary>
	public class PdfOrderedDitheringFilter : PdfBinarizationFilter
	{
		protected byte[,] matrix;
		private int rows;
		private int columns;

		/// <summary>
		/// Initializes a new instance of the PdfOrderedDitheringFilter class with default threshold matrix.
		/// </summary>
		public PdfOrderedDitheringFilter()
		{
			// Values are compared directly with gray levels; a pixel is white when its value is at
			// least the entry at (y mod 4, x mod 4).
			this.matrix = new byte[,] 
                {
                    {  15, 143, 47, 175 },
                    { 207,  79, 239, 111 },
                    {  63, 191,  31, 159 },
                    { 255, 127, 223,  95 }
                };
			this.rows = 4;
			this.columns = 4;
		}

		internal PdfOrderedDitheringFilter(byte[,] matrix)
		{
			this.matrix = matrix;
			// Any rectangular matrix is tiled over the image by row and column modulo its size.
			this.rows = matrix.GetLength(0);
			this.columns = matrix.GetLength(1);
		}

		/// <summary>
		/// Converts image from PdfGrayscaleByteRenderingSurface to PdfBlackWhiteByteRenderingSurface.
		/// </summary>
		/// <param name="grayscaleImage">Input image.</param>
		/// <param name="blackWhiteImage">Output image.</param>
		internal override void Apply(PdfGrayscaleByteRenderingSurface grayscaleImage, PdfBlackWhiteByteRenderingSurface blackWhiteImage)
		{
			int x, y;
			byte bitPack = 0, bitValue = 0;

			int bytesPerScanline = (blackWhiteImage.surfaceWidth + 7) / 8;

			for (y = 0; y < grayscaleImage.surfaceHeight; y++)
			{
				for (x = 0; x < grayscaleImage.surfaceWidth; x++)
				{
					// A threshold of 255 turns only pure white (255) pixels white.
					bitValue = (byte)(grayscaleImage.Bitmap[y * grayscaleImage.surfaceWidth + x] < matrix[y % rows, x % columns] ? 0 : 1);

					if (bitValue == 1)
					{
						bitPack = blackWhiteImage.Bitmap[y * bytesPerScanline + x / 8];
						bitPack |= (byte) (bitValue << (7 - x % 8));
						blackWhiteImage.Bitmap[y * bytesPerScanline + x / 8] = bitPack;
					}
				}
			}
		}
	}
}
