using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Imaging
{
	/// <summary>
	/// Error diffusion dithering filter class.
	/// </summary>
	public class PdfErrorDiffusionDitheringFilter : PdfBinarizationFilter
	{
		private byte threshold;
		private int[][] coefficients;
		private int coefficientsSum;

		private PdfErrorDiffusionDitheringFilter()
		{
			this.threshold = 128;
		}

		/// <summary>
		/// Initializes a new instance of the PdfErrorDiffusionDitheringFilter class with specified coefficients.
		/// </summary>
		/// <param name="coefficients">Coefficients to be used in segment diffusion error. Diffusion error is added to 
		/// all neighbouring pixels according to specified coefficients.</param>
		protected PdfErrorDiffusionDitheringFilter(int[][] coefficients)
			: this()
		{
			this.coefficients = coefficients;
			this.coefficientsSum = 0;
			
			for (int i = 0; i < coefficients.Length; i++)
			{
				for (int j = 0; j < coefficients[i].Length; j++)
				{
					this.coefficientsSum += coefficients[i][j];
				}
			}
		}

		/// <summary>
		/// Converts image from PdfGrayscaleByteRenderingSurface to PdfBlackWhiteByteRenderingSurface.
		/// </summary>
		/// <param name="grayscaleImage">Input image.</param>
		/// <param name="blackWhiteImage">Output image.</param>
		internal override void Apply(PdfGrayscaleByteRenderingSurface grayscaleImage, PdfBlackWhiteByteRenderingSurface blackWhiteImage)
		{
			int x, y;
			byte bitPack = 0, nextBits = 0, bitValue = 0;
			int error = 0;

			// Output rows are packed one bit per pixel and padded to whole bytes, e.g. a width of
			// 10 gives 2 bytes per scanline.
			int bytesPerScanline = (blackWhiteImage.surfaceWidth + 7) / 8;

			for (y = 0; y < grayscaleImage.surfaceHeight; y++)
			{
				for (x = 0; x < grayscaleImage.surfaceWidth; x++)
				{
					// Reads the value already adjusted by error pushed from earlier pixels, so the
					// scan order, left to right then top to bottom, must not change.
					nextBits = grayscaleImage.Bitmap[y * grayscaleImage.surfaceWidth + x];

					if (nextBits >= this.threshold)
					{
						bitValue = 1;
						// pixel error calculation, as we change the pixel to white = 255 (+)
						// error calculation must be -(255 - grayscaleValue) = grayscaleValue - 255 (-)
						error = nextBits - 255;
					}
					else
					{
						bitValue = 0;
						// Setting the pixel to black (0) leaves an error equal to the gray value
						// itself, which is positive and brightens the neighbours.
						error = nextBits;
					}

					// Diffusion writes into the input bitmap, so the grayscale surface is modified
					// by this call.
					ErrorDiffusion(error, grayscaleImage.Bitmap, x, y, grayscaleImage.surfaceWidth, grayscaleImage.surfaceHeight);

					// Only white bits are set; the output bitmap must start zeroed, because black
					// pixels are never written.
					if (bitValue == 1)
					{
						bitPack = blackWhiteImage.Bitmap[y * bytesPerScanline + x / 8];
						bitPack |= (byte) (bitValue << (7 - x % 8));
						blackWhiteImage.Bitmap[y * bytesPerScanline + x / 8] = bitPack;
					}
				}
			}
		}

		/// <summary>
		/// Row 0 of the coefficients goes to the pixels right of the current one; each later row
		/// goes to the next scanline, centred under x. Each share is error * coefficient / sum,
		/// using integer division.
		/// </summary>
		internal void ErrorDiffusion(int error, byte[] bitmap, int x, int y, int width, int height)
		{
			int newPixel;

			int[] firstRow = this.coefficients[0];
			int i = 1;

			for (int j = 0, jlen = firstRow.Length; j < jlen; j++)
			{
				if (x + i >= width)
				{
					break;
				}

				// With Sierra Lite the sum is 4, so an error of 100 adds 100*2/4 = 50 to the right
				// neighbour.
				newPixel = bitmap[y * width + x + i] + error * firstRow[j] / this.coefficientsSum;
				// saturated arithmetics
				newPixel = newPixel < 0 ? 0 : newPixel > 255 ? 255 : newPixel;
				bitmap[y * width + x + i] = (byte) newPixel;
				i++;
			}

			for (int r = 1; r < this.coefficients.Length; r++)
			{
				if (y + r >= height)
				{
					// next lines are out of image, no calculation required
					return;
				}
				// The y parameter is a local copy, so advancing it only moves the target row for
				// the following coefficient row.
				y++;

				firstRow = this.coefficients[r];

				// For a row of length 2, shift starts at -1, so the weights go to x-1 and x; with
				// Sierra Lite each gets 100*1/4 = 25 of an error of 100.
				for (int j = 0, jlen = firstRow.Length, shift = - (jlen >> 1); j < jlen; j++) // shift = j - jlen/2
				{
					if (x + shift >= width)
					{
						break;
					}
					// Pixels left of column 0 are skipped, but shift still advances so the later
					// weights stay aligned.
					if (x + shift >= 0)
					{
						newPixel = bitmap[y * width + x + shift] + error * firstRow[j] / this.coefficientsSum;
						// saturated arithmetics
						newPixel = newPixel < 0 ? 0 : newPixel > 255 ? 255 : newPixel;
						bitmap[y * width + x + shift] = (byte) newPixel;
					}
					shift++;
				}
			}
		}
	}
}
