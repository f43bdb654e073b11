using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System;

namespace Mivoza.Pdf.Render.Pcl
{
	internal class SurfaceCompositor
	{
		internal static void CompositeSurface(PdfRenderingSurface activeValues, PdfRenderingSurface lastUri, int activeGenerator,  byte[] nameCollection) 
		{

			// Find destination rectangle
			int x, y, nrows, ncols;
			BoundingBox rect = BoundingBox.Intersect(activeValues.Bounds, lastUri.Bounds);
			x = rect.X1;
			y = rect.Y1;
			ncols = rect.X2 - rect.X1;
			nrows = rect.Y2 - rect.Y1;
			if ((ncols | nrows) == 0)
				return;

			int destStride = lastUri.ChannelCount * ncols;

			// Allocate memory for certain rows (optimal for performance)
			byte[] scanlineMem = new byte[destStride];

			while (nrows-- > 0) 
			{
				lastUri.GetSpan(x - lastUri.X, y - lastUri.Y, ncols, scanlineMem, 0);
				BlendSpan(activeValues, x, y, scanlineMem, 0, activeValues.ChannelCount, ncols, activeGenerator, nameCollection);
				y++;
			}
		}

		internal static void CompositeSurfaceAt(PdfRenderingSurface activeValues, PdfRenderingSurface lastUri, int activeGenerator, int nameCollection, byte[] activePath) 
		{
			// Find destination rectangle
			int x, y, nrows, ncols;
			BoundingBox rect = new BoundingBox(lastUri.Bounds);
			rect.X1 += activeGenerator;
			rect.Y1 += nameCollection;
			rect.X2 += activeGenerator;
			rect.Y2 += nameCollection;
			rect = BoundingBox.Intersect(rect, activeValues.Bounds);

			x = rect.X1;
			y = rect.Y1;
			ncols = rect.X2 - rect.X1;
			nrows = rect.Y2 - rect.Y1;

			if (ncols == 0 || nrows == 0)
				return;

			int destStride = lastUri.ChannelCount * ncols;

			// Allocate memory for certain rows (optimal for performance)
			byte[] scanlineMem = new byte[destStride];

			while (nrows-- > 0) 
			{
				lastUri.GetSpan(x - lastUri.X - activeGenerator, y - lastUri.Y - nameCollection, ncols, scanlineMem, 0);
				if (activeValues.ColorSpace != null)
				{
					FillSpanWithCoverage(activeValues, x, y, scanlineMem, 0, activeValues.ChannelCount, ncols, activePath);
				}
				else
				{
					BlendSpan(activeValues, x, y, scanlineMem, 0, activeValues.ChannelCount, ncols, 255, activePath);
				}
				y++;
			}
		}

		internal static void CompositeSurfaceInRect(PdfRenderingSurface activeValues, PdfRenderingSurface lastUri, int activeGenerator, BoundingBox nameCollection, byte[] activePath) 
		{
			// Find destination rectangle
			BoundingBox.Intersect(nameCollection, activeValues.Bounds, ref nameCollection);
			BoundingBox.Intersect(nameCollection, lastUri.Bounds, ref nameCollection);

			int x = nameCollection.X1;
			int y = nameCollection.Y1;
			int ncols = nameCollection.X2 - nameCollection.X1;
			int nrows = nameCollection.Y2 - nameCollection.Y1;

			if (ncols == 0 || nrows == 0)
				return; 

			int destStride = lastUri.ChannelCount * ncols;

			// Allocate memory for certain rows (optimal for performance)
			byte[] scanlineMem = new byte[destStride];

			while (nrows-- > 0) 
			{
				lastUri.GetSpan(x - lastUri.X, y - lastUri.Y, ncols, scanlineMem, 0);
				BlendSpan(activeValues, x, y, scanlineMem, 0, activeValues.ChannelCount, ncols, activeGenerator, activePath);
				y++;
			}

		}

		internal static void FillSpanWithCoverage(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, int nextMessage, byte[] rootOutput) 
		{
			switch (optionsDisposed) 
			{
				case 1:
					throw new NotImplementedException();

				case 2:
					FillSpanWithCoverage2(activeValues, lastUri, activeGenerator, nameCollection, activePath, nextMessage, rootOutput);
					break;

				case 4:
					FillSpanWithCoverage4(activeValues, lastUri, activeGenerator, nameCollection, activePath, nextMessage, rootOutput);
					break;

                default:
                    throw new NotImplementedException();
			}
		}

		internal static void FillSpanWithCoverage2(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, byte[] nextMessage)
		{
			// Coverage is widened from 0..255 to 0..256 by adding the top bit, so 255 becomes 256
			// and a later shift by 8 acts as an exact divide. For example, 255 + (255 >> 7) = 256
			// and 128 + 1 = 129.
			int covers = nextMessage[1] + (nextMessage[1] >> 7);
			int sourceAlpha = nextMessage[0];
			int maskAlpha = 0;
			byte[] desBuffer = new byte[optionsDisposed * 2];

			// Get destination buffer containing span of pixels
			activeValues.GetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, desBuffer, 0);

			for (int index = 0; index < optionsDisposed; index++)
			{
				maskAlpha = nameCollection[activePath++];

				// Mask and coverage are both widened and then multiplied, so full mask with full
				// coverage gives (256 * 256) >> 8 = 256. This exact 256 is what selects the
				// plain-copy branch below.
				maskAlpha = ((maskAlpha + (maskAlpha >> 7)) * covers) >> 8;
				if (maskAlpha > 0)
				{
					if (maskAlpha != 256)
					{
						// The lerp is dest + (src - dest) * a / 256 on the same 0..256 scale. With
						// src 200, dest 100 and a 128: ((100 * 128) + (100 << 8)) >> 8 = 150.
						desBuffer[2 * index] = (byte) ((((sourceAlpha - desBuffer[2 * index]) * maskAlpha) + (desBuffer[2 * index] << 8)) >> 8);
						// The second byte of each two-byte pixel moves toward 255 by the same
						// weight, so it acts as alpha while the first byte takes the solid value.
						desBuffer[2 * index + 1] = (byte) ((((255 - desBuffer[2 * index + 1]) * maskAlpha) + (desBuffer[2 * index + 1] << 8)) >> 8);
					}
					else
					{
						desBuffer[2 * index] = (byte) sourceAlpha;
						desBuffer[2 * index + 1] = 255;
					}
				}
			}
			// Set destination buffer containing span of pixels
			activeValues.SetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, desBuffer, 0);
		}

		internal static void FillSpanWithCoverage4(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, byte[] nextMessage)
		{
			// FillSpanWithCoverage4 reads the colour as three components plus a coverage byte at index 3.
			// The same widening to 0..256 is used as in FillSpanWithCoverage2.
			int covers = nextMessage[3] + (nextMessage[3] >> 7);
			int sourceFirst = nextMessage[0];
			int sourceSecond = nextMessage[1];
			int sourceThird = nextMessage[2];
			int maskAlpha = 0;
			byte[] desBuffer = new byte[optionsDisposed * 4];

			// Get destination buffer containing span of pixels
			activeValues.GetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, desBuffer, 0);

			for (int index = 0; index < optionsDisposed; index++)
			{
				maskAlpha = nameCollection[activePath++];

				maskAlpha = ((maskAlpha + (maskAlpha >> 7)) * covers) >> 8;
				if (maskAlpha > 0)
				{
					// The test uses < 256 where FillSpanWithCoverage2 uses != 256. Both reach the copy branch
					// only when maskAlpha is exactly 256, because the product cannot go higher.
					if (maskAlpha < 256)
					{
						desBuffer[4 * index] = (byte) ((((sourceFirst - desBuffer[4 * index]) * maskAlpha) + (desBuffer[4 * index] << 8)) >> 8);
						desBuffer[4 * index + 1] = (byte) ((((sourceSecond - desBuffer[4 * index + 1]) * maskAlpha) + (desBuffer[4 * index + 1] << 8)) >> 8);
						desBuffer[4 * index + 2] = (byte) ((((sourceThird - desBuffer[4 * index + 2]) * maskAlpha) + (desBuffer[4 * index + 2] << 8)) >> 8);
						desBuffer[4 * index + 3] = (byte) ((((255 - desBuffer[4 * index + 3]) * maskAlpha) + (desBuffer[4 * index + 3] << 8)) >> 8);
					}
					else
					{
						// At full weight the colour bytes are copied straight from the colour
						// array and alpha is forced to 255, skipping the rounding of the lerp.
						desBuffer[4 * index] = nextMessage[0];
						desBuffer[4 * index + 1] = nextMessage[1];
						desBuffer[4 * index + 2] = nextMessage[2];
						desBuffer[4 * index + 3] = 255;
					}
				}
			}
			// Set destination buffer containing span of pixels
			activeValues.SetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, desBuffer, 0);
		}

		internal static void BlendSpan(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, int nextMessage, int rootOutput, byte[] parentUri)
		{

			// Exactly 255 opacity takes the premultiplied source-over path. Zero or negative
			// opacity draws nothing, because the else branch acts only when the value is above 0.
			if (rootOutput == 255)
			{
				switch (optionsDisposed)
				{
					case 1:
						SourceOverSpan1(activeValues, lastUri, activeGenerator, nameCollection, activePath, nextMessage, parentUri);
						break;

					case 2:
						SourceOverSpan2(activeValues, lastUri, activeGenerator, nameCollection, activePath, nextMessage, parentUri);
						break;

					case 4:
						SourceOverSpan4(activeValues, lastUri, activeGenerator, nameCollection, activePath, nextMessage, parentUri);
						break;

					default:
						SourceOverSpanN(activeValues, lastUri, activeGenerator, nameCollection, activePath, optionsDisposed, nextMessage, parentUri);
						break;
				}
			}
			else
			{
				if (rootOutput > 0)
				{
					switch (optionsDisposed)
					{
						case 2:
							SourceOverSpanWithOpacity2(activeValues, lastUri, activeGenerator, nameCollection, activePath, nextMessage, rootOutput, parentUri);
							break;

						case 4:
							SourceOverSpanWithOpacity4(activeValues, lastUri, activeGenerator, nameCollection, activePath, nextMessage, rootOutput, parentUri);
							break;

						default:
							SourceOverSpanWithOpacityN(activeValues, lastUri, activeGenerator, nameCollection, activePath, optionsDisposed, nextMessage, rootOutput, parentUri);
							break;
					}
				}
			}
		}

		internal static void SourceOverSpan1(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, byte[] nextMessage)
		{
			int covers = 0;
			int index = 0;

			// Retrieve destination buffer
			activeValues.GetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, nextMessage, 0);

			for (; index < optionsDisposed; index++)
			{
				// The weight is taken from the current byte, the only channel of a one-byte pixel,
				// which therefore also serves as its alpha.
				covers = BlendMath.WidenAlpha(255 - nameCollection[activePath]);

				// Premultiplied source-over: the result is src + dest * (255 - srcAlpha). This is
				// only right if the source is premultiplied; otherwise the sum can exceed 255 and
				// wrap in the byte cast.
				nextMessage[index] = (byte) (nameCollection[activePath++] + BlendMath.ScaleByAlpha(nextMessage[index], covers));
			}

			// Set destination buffer
			activeValues.SetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, nextMessage, 0);
		}

		internal static void SourceOverSpan2(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, byte[] nextMessage)
		{
			int covers = 0;
			int index = 0;

			// Retrieve destination buffer
			activeValues.GetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, nextMessage, 0);

			for (; index < optionsDisposed; index++)
			{
				// The source alpha is the second byte of each two-byte pixel. It is read before
				// activePath advances, so it still points at this pixel.
				covers = BlendMath.WidenAlpha(255 - nameCollection[activePath + 1]);

				nextMessage[2 * index] = (byte) (nameCollection[activePath++] + BlendMath.ScaleByAlpha(nextMessage[2 * index], covers));
				nextMessage[2 * index + 1] = (byte) (nameCollection[activePath++] + BlendMath.ScaleByAlpha(nextMessage[2 * index + 1], covers));
			}

			// Set destination buffer
			activeValues.SetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, nextMessage, 0);
		}

		internal static void SourceOverSpan4(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, byte[] nextMessage)
		{
			int covers = 0;
			int index = 0;

			// Retrieve destination buffer
			activeValues.GetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, nextMessage, 0);

			for (; index < optionsDisposed; index++)
			{
				// For four-byte pixels, alpha is the last byte of the source pixel. It is read
				// ahead of the four increments of activePath.
				covers = BlendMath.WidenAlpha(255 - nameCollection[activePath + 3]);

				nextMessage[4 * index] = (byte) (nameCollection[activePath++] + BlendMath.ScaleByAlpha(nextMessage[4 * index], covers));
				nextMessage[4 * index + 1] = (byte) (nameCollection[activePath++] + BlendMath.ScaleByAlpha(nextMessage[4 * index + 1], covers));
				nextMessage[4 * index + 2] = (byte) (nameCollection[activePath++] + BlendMath.ScaleByAlpha(nextMessage[4 * index + 2], covers));
				nextMessage[4 * index + 3] = (byte) (nameCollection[activePath++] + BlendMath.ScaleByAlpha(nextMessage[4 * index + 3], covers));
			}

			// Set destination buffer
			activeValues.SetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, nextMessage, 0);
		}

		internal static void SourceOverSpanN(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, int nextMessage, byte[] rootOutput)
		{
			int covers = 0;
			int index = 0;

			// Source blending loop (byte color components)
			while (nextMessage-- > 0)
			{ 
				// Alpha is taken as the last channel of a pixel of optionsDisposed bytes. This
				// generic path serves any channel count other than 1, 2 or 4.
				covers = BlendMath.WidenAlpha(255 - nameCollection[activePath + optionsDisposed - 1]);

				index = 0;														
				// The destination pixel is read into offset 128 of the scratch buffer, and the
				// result is built at offset 0. The buffer must be at least 128 + channel bytes, so
				// pixels are capped at 128 channels.
				activeValues.GetPixel(lastUri, activeGenerator, rootOutput, 128);
				for (; index < optionsDisposed; index++)
				{
					rootOutput[index] = (byte) (nameCollection[activePath++] + BlendMath.ScaleByAlpha(rootOutput[128 + index], covers));
				}

				// Set destination pixel
				activeValues.SetPixel(lastUri, activeGenerator, rootOutput, 0);

				// Advance destination pointers
				lastUri++;
			}
		}

		internal static void SourceOverSpanWithOpacity2(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, int nextMessage, byte[] rootOutput)
		{
			// The constant opacity is widened once, outside the loop, so every pixel uses the same
			// 0..256 scale.
			nextMessage = BlendMath.WidenAlpha(nextMessage);
			int maskAlpha = 0;

			while (optionsDisposed-- > 0)
			{
				// The effective weight is the source alpha scaled by the constant opacity. Each
				// channel is then interpolated toward the source by that weight.
				maskAlpha = BlendMath.ScaleByAlpha(nameCollection[activePath + 1], nextMessage);

				activeValues.GetPixel(lastUri - activeValues.X, activeGenerator - activeValues.Y, rootOutput, 0);

				rootOutput[0] = (byte) BlendMath.Interpolate(nameCollection[activePath++], rootOutput[0], maskAlpha);
				rootOutput[1] = (byte) BlendMath.Interpolate(nameCollection[activePath++], rootOutput[1], maskAlpha);

				// Set destination pixel
				activeValues.SetPixel(lastUri - activeValues.X, activeGenerator - activeValues.Y, rootOutput, 0);

				// Advance destination pointer
				lastUri++;
			}
		}

		internal static void SourceOverSpanWithOpacity4(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, int nextMessage, byte[] rootOutput)
		{
			nextMessage = BlendMath.WidenAlpha(nextMessage);
			int maskAlpha = 0;

			while (optionsDisposed-- > 0)
			{
				maskAlpha = BlendMath.ScaleByAlpha(nameCollection[activePath + 3], nextMessage);

				activeValues.GetPixel(lastUri - activeValues.X, activeGenerator - activeValues.Y, rootOutput, 0);

				rootOutput[0] = (byte) BlendMath.Interpolate(nameCollection[activePath++], rootOutput[0], maskAlpha);
				rootOutput[1] = (byte) BlendMath.Interpolate(nameCollection[activePath++], rootOutput[1], maskAlpha);
				rootOutput[2] = (byte) BlendMath.Interpolate(nameCollection[activePath++], rootOutput[2], maskAlpha);
				rootOutput[3] = (byte) BlendMath.Interpolate(nameCollection[activePath++], rootOutput[3], maskAlpha);

				// Set destination pixel
				activeValues.SetPixel(lastUri - activeValues.X, activeGenerator - activeValues.Y, rootOutput, 0);

				// Advance destination pointer
				lastUri++;
			}
		}

		internal static void SourceOverSpanWithOpacityN(PdfRenderingSurface activeValues, int lastUri, int activeGenerator, byte[] nameCollection, int activePath, int optionsDisposed, int nextMessage, int rootOutput, byte[] parentUri)
		{
			int index = 0;
			rootOutput = BlendMath.WidenAlpha(rootOutput);

			int helperMask = 0;

			while (nextMessage-- > 0)
			{
				// Generic-channel version of the opacity blend. It uses the same split scratch
				// buffer as SourceOverSpanN: the input is read at offset 128 and the output written
				// at offset 0.
				helperMask = BlendMath.ScaleByAlpha(nameCollection[activePath + optionsDisposed - 1], rootOutput);
				index = 0;
				// Retrieve destination pixel
				int rez  = activeValues.GetPixel(lastUri, activeGenerator, parentUri, 128);

				for (; index < optionsDisposed; index++)
				{
					parentUri[index] = (byte) BlendMath.Interpolate(nameCollection[activePath++], parentUri[128 + index], helperMask);
				}

				// Set destination pixel
				activeValues.SetPixel(lastUri, activeGenerator, parentUri, 0);

				// Advance destination pointers
				lastUri++;
			}
		}

		internal static void CompositeSurfaceWithMask(PdfRenderingSurface activeValues, PdfRenderingSurface lastUri, PdfRenderingSurface activeGenerator)
		{
            // Find destination rectangle
            BoundingBox rect = BoundingBox.Intersect(activeValues.Bounds, lastUri.Bounds);
            rect = BoundingBox.Intersect(rect, activeGenerator.Bounds);

            int x = rect.X1;
			int y = rect.Y1;
			int ncols = rect.X2 - rect.X1;
			int nrows = rect.Y2 - rect.Y1;

			if (ncols == 0 || nrows == 0)
				return;

			// This is bytes per pixel of the source, not a row stride. It only chooses the
			// per-pixel routine, so the three surfaces are assumed to share one layout.
			int destStride = lastUri.ChannelCount; // bytes per pixel

			while (nrows-- > 0)
			{
				CompositeMaskedSpan(activeValues, lastUri, activeGenerator, x, y, destStride, ncols);
				y++;
			}
		}

		static internal void CompositeMaskedSpan(PdfRenderingSurface activeValues, PdfRenderingSurface lastUri, PdfRenderingSurface activeGenerator, int nameCollection, int activePath, int optionsDisposed, int nextMessage)
		{
			switch (optionsDisposed)
			{
				case 2:
					CompositeMaskedSpan2(activeValues, lastUri, activeGenerator, nameCollection, activePath, nextMessage);
					break;

				case 4:
					CompositeMaskedSpan4(activeValues, lastUri, activeGenerator, nameCollection, activePath, nextMessage);
					break;

				default:
					CompositeMaskedSpanN(activeValues, lastUri, activeGenerator, nameCollection, activePath, optionsDisposed, nextMessage);
					break;
			}
		}

		static internal void CompositeMaskedSpan2(PdfRenderingSurface activeValues, PdfRenderingSurface lastUri, PdfRenderingSurface activeGenerator, int nameCollection, int activePath, int optionsDisposed)
		{
			byte[] bytesSource = new byte[2];
			byte[] bytesTarget = new byte[2];
			byte[] bytesMask = new byte[1];

			while (optionsDisposed-- > 0)
			{
				lastUri.GetPixel(nameCollection - lastUri.X, activePath - lastUri.Y, bytesSource, 0);
				int rez = activeValues.GetPixel(nameCollection - activeValues.X, activePath - activeValues.Y, bytesTarget, 0);
				int rez2 = activeGenerator.GetPixel(nameCollection - activeGenerator.X, activePath - activeGenerator.Y, bytesMask, 0);
				int color = bytesMask[0];

				// The mask value is widened before it scales the source alpha. The remainder 255 -
				// scaled alpha is the weight the existing destination keeps.
				color = BlendMath.WidenAlpha(color);
				int covers = BlendMath.ScaleByAlpha(bytesSource[1], color);

				covers = 255 - covers;
				covers = BlendMath.WidenAlpha(covers);

				// Alpha (index 1) and the value channel go through the same formula. Together they
				// give src * mask + dest * (1 - src alpha * mask).
				bytesTarget[1] = (byte) BlendMath.MixChannels(bytesSource[1], color, bytesTarget[1], covers);
				bytesTarget[0] = (byte) BlendMath.MixChannels(bytesSource[0], color, bytesTarget[0], covers);

				// Set destination pixel
				activeValues.SetPixel(nameCollection - activeValues.X, activePath - activeValues.Y, bytesTarget, 0);

				// Advance destination pointer
				nameCollection++;
			}
		}

		static internal void CompositeMaskedSpan4(PdfRenderingSurface activeValues, PdfRenderingSurface lastUri, PdfRenderingSurface activeGenerator, int nameCollection, int activePath, int optionsDisposed)
		{
			int color;
			int covers;

			byte[] sourcePixels = new byte[optionsDisposed * lastUri.ChannelCount];
			byte[] targetPixel = new byte[optionsDisposed * activeValues.ChannelCount];
			byte[] maskPixels = new byte[optionsDisposed];

			lastUri.GetSpan(nameCollection - lastUri.X, activePath - lastUri.Y, optionsDisposed, sourcePixels, 0);
			int sourcePosition = 0;

			activeValues.GetSpan(nameCollection - activeValues.X, activePath - activeValues.Y, optionsDisposed, targetPixel, 0);
			int targetPosition = 0;


			activeGenerator.GetSpan(nameCollection - activeGenerator.X, activePath - activeGenerator.Y, optionsDisposed, maskPixels, 0);
			int maskPosition = 0;

			int indexPos = optionsDisposed;
			while (indexPos-- > 0)
			{
				color = maskPixels[maskPosition];
				if (color > 0)
				{
					// When both mask and source are fully opaque the source pixel is copied as it
					// is. This skips the arithmetic and avoids its rounding error.
					if (color == 255 && sourcePixels[sourcePosition + 3] == 255)
					{
						targetPixel[targetPosition + 3] = sourcePixels[sourcePosition + 3];
						targetPixel[targetPosition] = sourcePixels[sourcePosition];
						targetPixel[targetPosition + 1] = sourcePixels[sourcePosition + 1];
						targetPixel[targetPosition + 2] = sourcePixels[sourcePosition + 2];
					}
					else
					{

						color = BlendMath.WidenAlpha(color);
						covers = BlendMath.ScaleByAlpha(sourcePixels[sourcePosition + 3], color);
						covers = 255 - covers;
						covers = BlendMath.WidenAlpha(covers);

						targetPixel[targetPosition + 3] = (byte) BlendMath.MixChannels(sourcePixels[sourcePosition + 3], color, targetPixel[targetPosition + 3], covers);
						targetPixel[targetPosition] = (byte) BlendMath.MixChannels(sourcePixels[sourcePosition], color, targetPixel[targetPosition], covers);
						targetPixel[targetPosition + 1] = (byte) BlendMath.MixChannels(sourcePixels[sourcePosition + 1], color, targetPixel[targetPosition + 1], covers);
						targetPixel[targetPosition + 2] = (byte) BlendMath.MixChannels(sourcePixels[sourcePosition + 2], color, targetPixel[targetPosition + 2], covers);
					}
				}
				maskPosition++;
				// The positions step by 4 whatever ChannelCount reports. This routine is reached
				// only through CompositeMaskedSpan's case 4.
				sourcePosition += 4;
				targetPosition += 4;
			}

			// Set destination pixel
			activeValues.SetSpan(nameCollection - activeValues.X, activePath - activeValues.Y, optionsDisposed, targetPixel, 0);
		}
		static internal void CompositeMaskedSpanN(PdfRenderingSurface activeValues, PdfRenderingSurface lastUri, PdfRenderingSurface activeGenerator, int nameCollection, int activePath, int optionsDisposed, int nextMessage)
		{
			int color;
			int covers;
			byte[] sourceBuffer = new byte[lastUri.ChannelCount];
			byte[] destinationBuffer = new byte[activeValues.ChannelCount];
			byte[] maskBuffer = new byte[1];
			int color_index = 0;

			while (nextMessage-- > 0)
			{
				color_index = 0;
				// These coordinates are passed without subtracting the surface origin, unlike
				// CompositeMaskedSpan2 and CompositeMaskedSpan4.
				int rez = lastUri.GetPixel(nameCollection, activePath, sourceBuffer, 0);
				activeValues.GetPixel(nameCollection, activePath, destinationBuffer, 0);
				int rez2 = activeGenerator.GetPixel(nameCollection, activePath, maskBuffer, 0);
				color = maskBuffer[0];

				color = BlendMath.WidenAlpha(color);
				// Alpha is taken as the last byte of the source pixel. Because the loop below runs
				// over every channel including alpha, the alpha channel is blended with the same
				// formula.
				covers = BlendMath.ScaleByAlpha(sourceBuffer[sourceBuffer.Length - 1], color);
				covers = 255 - covers;
				covers = BlendMath.WidenAlpha(covers);
				for (; color_index < optionsDisposed; color_index++)
				{
					destinationBuffer[color_index] = (byte) BlendMath.MixChannels(sourceBuffer[color_index],
																	   color,
																	   destinationBuffer[color_index],
																	   covers);
				}

				// Set destination pixel
				activeValues.SetPixel(nameCollection, activePath, destinationBuffer, 0);

				// Advance destination pointer
				nameCollection++;
			}
		}

		internal static void CompositeSurfaceWithBlendMode(PdfRenderingSurface activeValues, PdfRenderingSurface lastUri, int activeGenerator, byte[] nameCollection, PdfBlendMode activePath)
		{
			// Find destination rectangle
			int x, y, nrows, ncols;
			BoundingBox rect = BoundingBox.Intersect(activeValues.Bounds, lastUri.Bounds);
			x = rect.X1;
			y = rect.Y1;
			ncols = rect.X2 - rect.X1;
			nrows = rect.Y2 - rect.Y1;
			if ((ncols | nrows) == 0)
				return;

			int destStride = lastUri.ChannelCount * ncols;

			// Allocate memory for certain rows (optimal for performance)
			byte[] scanlineMem = new byte[destStride];

			// The non-separable modes (Hue and the modes after it in the enum) need three colour
			// channels and an alpha, so they apply only to four-byte surfaces. Anything else goes
			// to the per-channel path.
			if (lastUri.ChannelCount == 4 && activePath >= PdfBlendMode.Hue)
			{
				while (nrows-- > 0)
				{
					lastUri.GetSpan(x - lastUri.X, y - lastUri.Y, ncols, scanlineMem, 0);
					BlendNonSeparableSpan(activeValues, x, y, scanlineMem, 0, ncols, activePath, nameCollection);
					y++;
				}
			}
			else
			{
				while (nrows-- > 0)
				{
					lastUri.GetSpan(x - lastUri.X, y - lastUri.Y, ncols, scanlineMem, 0);
					BlendSeparableSpan(activeValues, x, y, scanlineMem, 0, ncols, activePath, nameCollection);
					y++;
				}
			}
		}

        // Blend modes are described in the PDF 1.7 Reference - http://www.adobe.com/devnet/pdf/pdf_reference.html
        // and at http://www.w3.org/TR/2006/WD-SVGCompositing-20060918/ - W3C 
        // The data format is premultiplied Alpha (i.e. color components are premultiplied with Alpha) 

		internal static void BlendSeparableSpan(PdfRenderingSurface activeValues, int lastUri, int activeGenerator,  byte[] nameCollection, int activePath, int optionsDisposed, PdfBlendMode nextMessage, byte[] rootOutput)
		{
			// Here layerAlpha holds bytes per pixel, not an alpha value. Alpha is taken as the
			// last byte of each pixel.
			int layerAlpha = activeValues.ChannelCount;
			activeValues.GetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, rootOutput, 0);
			int arrayDest = 0;
			int index;

			for (int indexH = optionsDisposed, alphaIndex = layerAlpha - 1; indexH-- > 0; activePath += layerAlpha, arrayDest += layerAlpha)
			{
				int sourceAlpha = nameCollection[activePath + alphaIndex];
				int backdropAlpha = rootOutput[arrayDest + alphaIndex];
				// This is the product of the two alphas, as a 0..255 value. It is the share of the
				// pixel where source and backdrop overlap and the blend result counts.
				int coverMaskingAlpha = BlendMath.Multiply(sourceAlpha, backdropAlpha);

				// 0xFF00 / alpha is a fixed-point 255/alpha, used to un-premultiply. For example,
				// alpha 128 gives 510, and a component of 64 becomes (64 * 510) >> 8 = 127. A zero
				// alpha gives 0, so no division by zero occurs.
				int convertedSource = sourceAlpha != 0 ? 0xFF00 / sourceAlpha : 0;
				int convertedBackdrop = backdropAlpha != 0 ? 0xFF00 / backdropAlpha : 0;

				index = 0;
				for (; index < alphaIndex; index++)
				{
					int sourceComponent = (nameCollection[activePath + index]*convertedSource) >> 8;
					int backdropComponent = (rootOutput[arrayDest + index]*convertedBackdrop) >> 8;
					int colorM = 255;

					#region Color Blend modes
					switch (nextMessage)
					{
					case PdfBlendMode.Normal:
						colorM = sourceComponent;
						break;

					case PdfBlendMode.Multiply:
						colorM = BlendMath.Multiply(backdropComponent, sourceComponent);
						break;

					case PdfBlendMode.Screen:
						colorM = BlendMath.Screen(backdropComponent, sourceComponent);
						break;

					case PdfBlendMode.Overlay:
						colorM = BlendMath.HardLight(sourceComponent, backdropComponent);
						break;

					case PdfBlendMode.Darken:
						colorM = backdropComponent < sourceComponent ? backdropComponent : sourceComponent;
						break;

					case PdfBlendMode.Lighten:
						colorM = backdropComponent > sourceComponent ? backdropComponent : sourceComponent;
						break;

					case PdfBlendMode.ColorDodge:
						colorM = BlendMath.ColorDodge(backdropComponent, sourceComponent);
						break;

					case PdfBlendMode.ColorBurn:
						colorM = BlendMath.ColorBurn(backdropComponent, sourceComponent);
						break;

					case PdfBlendMode.HardLight:
						colorM = BlendMath.HardLight(backdropComponent, sourceComponent);
						break;

					case PdfBlendMode.SoftLight:
						colorM = BlendMath.SoftLight(backdropComponent, sourceComponent);
						break;

					case PdfBlendMode.Difference:
						colorM = Math.Abs(backdropComponent - sourceComponent);
						break;

					case PdfBlendMode.Exclusion:
						colorM = backdropComponent + sourceComponent - ((BlendMath.Multiply(backdropComponent, sourceComponent)) << 1);
						break;
			 
					default:
						break;
					}
					#endregion

					// PDF compositing with premultiplied data: (1 - as)·Cb + (1 - ab)·Cs +
					// as·ab·B(cb, cs). The first two terms use the stored premultiplied values;
					// only the blend term uses the un-premultiplied ones.
					rootOutput[arrayDest + index] = (byte)(
					(BlendMath.Multiply(255 - sourceAlpha, rootOutput[arrayDest + index])) +
					(BlendMath.Multiply(255 - backdropAlpha, nameCollection[activePath + index])) +
					(BlendMath.Multiply(coverMaskingAlpha, colorM)));
				}

				// When the channel loop finishes, index equals alphaIndex, so this writes the
				// union alpha ab + as - ab·as.
				rootOutput[arrayDest + index] = (byte) (backdropAlpha + sourceAlpha - coverMaskingAlpha);
			}
			// Set destination buffer
			activeValues.SetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, rootOutput, 0);
		}

        // This function handles the non-separable blend modes for 4 byte per pixel surfaces.
        // The data format is premultiplied Alpha (i.e. color components are premultiplied with Alpha) 

		internal static void BlendNonSeparableSpan(PdfRenderingSurface activeValues, int lastUri, int activeGenerator,  byte[] nameCollection, int activePath, int optionsDisposed, PdfBlendMode nextMessage, byte[] rootOutput)
		{
			// Get destination buffer containing span of pixels
			activeValues.GetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, rootOutput, 0);
			int arrayDest = 0;
			// These default to white. They are always overwritten, because the Hue case also
			// covers any unlisted mode.
			int tempRed = 255;
			int tempGreen = 255;
			int tempBlue = 255;

			// Source blending loop
			int index = optionsDisposed;
			while (index-- > 0)
			{
				int sourceAlpha = nameCollection[activePath + 3];
				int backdropAlpha = rootOutput[arrayDest + 3];
				int convergeAlpha = BlendMath.Multiply(sourceAlpha, backdropAlpha);

				int convertedSource = sourceAlpha != 0 ? 0xFF00 / sourceAlpha : 0;
				int convertedBackdrop = backdropAlpha != 0 ? 0xFF00 / backdropAlpha : 0;

				// Adjust pixel value! Pixels are pre multiplied with ALPHA-channels 
				int sourceRed = (nameCollection[activePath]*convertedSource) >> 8;
				int sourceGreen = (nameCollection[activePath + 1]*convertedSource) >> 8;
				int sourceBlue = (nameCollection[activePath + 2]*convertedSource) >> 8;

				int backdropRed = (rootOutput[arrayDest]*convertedBackdrop) >> 8;
				int backdropGreen = (rootOutput[arrayDest + 1]*convertedBackdrop) >> 8;
				int backdropBlue = (rootOutput[arrayDest + 2]*convertedBackdrop) >> 8;

				#region Color Blend modes

				switch (nextMessage)
				{
					case PdfBlendMode.Saturation:
						BlendMath.SetSaturation(backdropRed, backdropGreen, backdropBlue, sourceRed, sourceGreen, sourceBlue, out tempRed, out tempGreen, out tempBlue);
						break;

					case PdfBlendMode.Color:
						BlendMath.Luminosity(backdropRed, backdropGreen, backdropBlue, sourceRed, sourceGreen, sourceBlue, out tempRed, out tempGreen, out tempBlue);
						break;

					case PdfBlendMode.Luminosity:
						BlendMath.SetLuminosity(backdropRed, backdropGreen, backdropBlue, sourceRed, sourceGreen, sourceBlue, out tempRed, out tempGreen, out tempBlue);
						break;

					case PdfBlendMode.Hue:
					default:
						BlendMath.Color(backdropRed, backdropGreen, backdropBlue, sourceRed, sourceGreen, sourceBlue, out tempRed, out tempGreen, out tempBlue);
						break;
				}

				rootOutput[arrayDest + 2] = (byte) ((BlendMath.Multiply(255 - sourceAlpha, rootOutput[arrayDest + 2]) +
										(BlendMath.Multiply(255 - backdropAlpha, nameCollection[activePath + 2])) +
										(BlendMath.Multiply(convergeAlpha, tempBlue))));

				rootOutput[arrayDest + 1] = (byte) ((BlendMath.Multiply(255 - sourceAlpha, rootOutput[arrayDest + 1]) +
										(BlendMath.Multiply(255 - backdropAlpha, nameCollection[activePath + 1])) +
										(BlendMath.Multiply(convergeAlpha, tempGreen))));

				rootOutput[arrayDest] = (byte) ((BlendMath.Multiply(255 - sourceAlpha, rootOutput[arrayDest]) +
									(BlendMath.Multiply(255 - backdropAlpha, nameCollection[activePath])) +
									(BlendMath.Multiply(convergeAlpha, tempRed))));

				// The union alpha is written last, because each colour line above still reads the
				// old backdrop alpha through backdropAlpha, which was captured earlier.
				rootOutput[arrayDest + 3] = (byte) (backdropAlpha + sourceAlpha - convergeAlpha);
				#endregion

				// Advance source and destination pointers
				activePath += 4;
				arrayDest += 4;
			}

			// Set destination buffer containing span of pixels
			activeValues.SetSpan(lastUri - activeValues.X, activeGenerator - activeValues.Y, optionsDisposed, rootOutput, 0);
		}
	}
}
