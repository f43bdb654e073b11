using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
	/// <summary>
	/// Threshold based binarization filter class.
	/// </summary>
	public class PdfThresholdFilter : PdfBinarizationFilter
	{
		private byte threshold;

		/// <summary>
		/// Initializes a new instance of the PdfThresholdFilter class with specified threshold.
		/// </summary>
		/// <param name="threshold">Threshold value.</param>
		public PdfThresholdFilter(byte threshold)
		{
			this.threshold = threshold;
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
					// Pixels equal to the threshold count as white, so a threshold of 0 gives an
					// all-white image.
					bitValue = (byte)(grayscaleImage.Bitmap[y * grayscaleImage.surfaceWidth + x] < this.threshold ? 0 : 1);
					
					// Black pixels are never written, so the output bitmap has to be all zeros
					// beforehand.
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
