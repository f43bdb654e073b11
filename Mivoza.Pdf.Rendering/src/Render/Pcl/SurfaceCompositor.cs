/*
 * Composites one rendering surface onto another, one row at a time, over the rectangle where their
 * bounds overlap. Each entry point clips that rectangle, copies a source row into a scanline with
 * GetSpan, and passes it to a span routine picked by channel count, opacity or blend mode. The
 * span routine reads the matching destination pixels, mixes them, and writes them back with
 * SetSpan or SetPixel. Variants can shift the source by an offset and fill a flat colour by
 * coverage, add an extra clip rectangle, weight by a separate mask surface, or apply a PDF blend
 * mode to premultiplied pixels. The caller's buffer is scratch space that span routines overwrite
 * with destination bytes.
 */
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using System;

namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Holds only static methods and no fields, so no state survives between calls; scratch arrays
	/// are either allocated per call or supplied by the caller.
	/// </summary>
	internal class SurfaceCompositor
	{
		/// <summary>
		/// Blends the whole overlap of source onto destination. Rows go through BlendSpan: opacity
		/// 255 gives plain source-over, 1 to 254 gives the opacity-weighted blend, and 0 or less
		/// leaves the destination untouched. With opacity 255 and 1, 2 or 4 channels, buffer must
		/// hold a whole destination row, because the span routine reads the row into it.
		/// </summary>
		internal static void CompositeSurface(PdfRenderingSurface destination, PdfRenderingSurface source, int opacity,  byte[] buffer) 
		{

			// Find destination rectangle
			int x, y, nrows, ncols;
			// x and y stay in shared coordinates, and each GetSpan call subtracts the surface's
			// own X and Y. For a source at (10,20) and an overlap starting at (15,20), the first
			// row is read from local column 5, row 0.
			BoundingBox rect = BoundingBox.Intersect(destination.Bounds, source.Bounds);
			x = rect.X1;
			y = rect.Y1;
			ncols = rect.X2 - rect.X1;
			nrows = rect.Y2 - rect.Y1;
			// The bitwise OR is zero only when both sizes are zero, so a rectangle with just one
			// zero side still enters the loop with empty spans.
			if ((ncols | nrows) == 0)
				return;

			// Sized by the source's channel count, because the scanline holds source pixels, not
			// destination ones.
			int destStride = source.ChannelCount * ncols;

			// Allocate memory for certain rows (optimal for performance)
			byte[] scanlineMem = new byte[destStride];

			while (nrows-- > 0) 
			{
				source.GetSpan(x - source.X, y - source.Y, ncols, scanlineMem, 0);
				// The destination's channel count is passed, so the span routine steps through the
				// source row using the destination's pixel size.
				BlendSpan(destination, x, y, scanlineMem, 0, destination.ChannelCount, ncols, opacity, buffer);
				y++;
			}
		}

		/// <summary>
		/// Draws source shifted by (offsetX, offsetY) in destination space. If the destination has
		/// a colour space, the source bytes act as coverage for the flat colour; otherwise the
		/// source is blended over at full opacity.
		/// </summary>
		internal static void CompositeSurfaceAt(PdfRenderingSurface destination, PdfRenderingSurface source, int offsetX, int offsetY, byte[] color) 
		{
			// Find destination rectangle
			int x, y, nrows, ncols;
			BoundingBox rect = new BoundingBox(source.Bounds);
			// The source bounds are moved first and then clipped. Bounds (0,0)-(4,4) with offset
			// (10,5) become (10,5)-(14,9) before the intersection with the destination.
			rect.X1 += offsetX;
			rect.Y1 += offsetY;
			rect.X2 += offsetX;
			rect.Y2 += offsetY;
			rect = BoundingBox.Intersect(rect, destination.Bounds);

			x = rect.X1;
			y = rect.Y1;
			ncols = rect.X2 - rect.X1;
			nrows = rect.Y2 - rect.Y1;

			if (ncols == 0 || nrows == 0)
				return;

			int destStride = source.ChannelCount * ncols;

			// Allocate memory for certain rows (optimal for performance)
			byte[] scanlineMem = new byte[destStride];

			while (nrows-- > 0) 
			{
				// Subtracting the offset as well as the origin maps back into source space. In the
				// example above, with source.X 0, destination x 10 becomes source column 0.
				source.GetSpan(x - source.X - offsetX, y - source.Y - offsetY, ncols, scanlineMem, 0);
				if (destination.ColorSpace != null)
				{
					// FillSpanWithCoverage takes one coverage byte per pixel from the scanline,
					// which matches a one-channel source.
					FillSpanWithCoverage(destination, x, y, scanlineMem, 0, destination.ChannelCount, ncols, color);
				}
				else
				{
					BlendSpan(destination, x, y, scanlineMem, 0, destination.ChannelCount, ncols, 255, color);
				}
				y++;
			}
		}

		/// <summary>
		/// Like CompositeSurface, but the blended area is further limited to rect. Each Intersect
		/// call writes its result back into rect, so the second call clips the already clipped box
		/// against the source; swapping the two clips would give the same box.
		/// </summary>
		internal static void CompositeSurfaceInRect(PdfRenderingSurface destination, PdfRenderingSurface source, int opacity, BoundingBox rect, byte[] buffer) 
		{
			// Find destination rectangle
			BoundingBox.Intersect(rect, destination.Bounds, ref rect);
			BoundingBox.Intersect(rect, source.Bounds, ref rect);

			int x = rect.X1;
			int y = rect.Y1;
			int ncols = rect.X2 - rect.X1;
			int nrows = rect.Y2 - rect.Y1;

			// Unlike CompositeSurface, this returns when either side is zero.
			if (ncols == 0 || nrows == 0)
				return; 

			int destStride = source.ChannelCount * ncols;

			// Allocate memory for certain rows (optimal for performance)
			byte[] scanlineMem = new byte[destStride];

			while (nrows-- > 0) 
			{
				source.GetSpan(x - source.X, y - source.Y, ncols, scanlineMem, 0);
				BlendSpan(destination, x, y, scanlineMem, 0, destination.ChannelCount, ncols, opacity, buffer);
				y++;
			}

		}

		/// <summary>
		/// Dispatches on the destination's channel count. Only two- and four-byte pixels are
		/// handled; any other count throws NotImplementedException on the first row.
		/// </summary>
		internal static void FillSpanWithCoverage(PdfRenderingSurface destination, int x, int y, byte[] coverage, int coverageOffset, int channelCount, int count, byte[] color) 
		{
			switch (channelCount) 
			{
				case 1:
					throw new NotImplementedException();

				case 2:
					FillSpanWithCoverage2(destination, x, y, coverage, coverageOffset, count, color);
					break;

				case 4:
					FillSpanWithCoverage4(destination, x, y, coverage, coverageOffset, count, color);
					break;

                default:
                    throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Fills a span of two-byte pixels: byte 0 moves toward color[0] and byte 1 toward 255,
		/// weighted per pixel by coverage times color[1]. Adding the top bit widens 0..255 to
		/// 0..256, so 255 gives 256, 128 gives 129, and 127 stays 127.
		/// </summary>
		internal static void FillSpanWithCoverage2(PdfRenderingSurface destination, int x, int y, byte[] coverage, int coverageOffset, int count, byte[] color)
		{
			int covers = color[1] + (color[1] >> 7);
			int sourceAlpha = color[0];
			int maskAlpha = 0;
			byte[] desBuffer = new byte[count * 2];

			// Get destination buffer containing span of pixels
			destination.GetSpan(x - destination.X, y - destination.Y, count, desBuffer, 0);

			for (int index = 0; index < count; index++)
			{
				maskAlpha = coverage[coverageOffset++];

				// This is the combined weight on a 0..256 scale. Coverage 255 with color[1] 255
				// gives (256*256)>>8 = 256, which takes the copy branch; coverage 128 gives
				// (129*256)>>8 = 129.
				maskAlpha = ((maskAlpha + (maskAlpha >> 7)) * covers) >> 8;
				// A zero weight leaves the destination bytes as they were read.
				if (maskAlpha > 0)
				{
					if (maskAlpha != 256)
					{
						// A linear step from the old byte toward the target by maskAlpha/256; the
						// difference can be negative, and the arithmetic shift still rounds down.
						// Old 0, target 200, weight 129: (200*129)>>8 = 100. Old 200, target 0,
						// weight 128: (-25600+51200)>>8 = 100.
						desBuffer[2 * index] = (byte) ((((sourceAlpha - desBuffer[2 * index]) * maskAlpha) + (desBuffer[2 * index] << 8)) >> 8);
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
			destination.SetSpan(x - destination.X, y - destination.Y, count, desBuffer, 0);
		}

		/// <summary>
		/// Uses the same per-pixel weighting as FillSpanWithCoverage2, over four-byte pixels: bytes
		/// 0 to 2 move toward color[0..2] and byte 3 moves toward 255.
		/// </summary>
		internal static void FillSpanWithCoverage4(PdfRenderingSurface destination, int x, int y, byte[] coverage, int coverageOffset, int count, byte[] color)
		{
			// FillSpanWithCoverage4 reads the colour as three components plus a coverage byte at index 3.
			// The same widening to 0..256 is used as in FillSpanWithCoverage2.
			int covers = color[3] + (color[3] >> 7);
			int sourceFirst = color[0];
			int sourceSecond = color[1];
			int sourceThird = color[2];
			int maskAlpha = 0;
			byte[] desBuffer = new byte[count * 4];

			// Get destination buffer containing span of pixels
			destination.GetSpan(x - destination.X, y - destination.Y, count, desBuffer, 0);

			for (int index = 0; index < count; index++)
			{
				maskAlpha = coverage[coverageOffset++];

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
						// At weight 256 the colour bytes are copied directly, skipping the
						// arithmetic.
						desBuffer[4 * index] = color[0];
						desBuffer[4 * index + 1] = color[1];
						desBuffer[4 * index + 2] = color[2];
						desBuffer[4 * index + 3] = 255;
					}
				}
			}
			// Set destination buffer containing span of pixels
			destination.SetSpan(x - destination.X, y - destination.Y, count, desBuffer, 0);
		}

		/// <summary>
		/// Chooses a span routine from opacity and channel count. Opacity of exactly 255 uses the
		/// plain source-over routines. Any other positive value, including values above 255, uses
		/// the opacity routines, where a one-byte pixel falls to the generic N routine. Zero or
		/// negative opacity returns without touching the destination.
		/// </summary>
		internal static void BlendSpan(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int channelCount, int count, int opacity, byte[] buffer)
		{

			if (opacity == 255)
			{
				switch (channelCount)
				{
					case 1:
						SourceOverSpan1(destination, x, y, source, sourceOffset, count, buffer);
						break;

					case 2:
						SourceOverSpan2(destination, x, y, source, sourceOffset, count, buffer);
						break;

					case 4:
						SourceOverSpan4(destination, x, y, source, sourceOffset, count, buffer);
						break;

					default:
						SourceOverSpanN(destination, x, y, source, sourceOffset, channelCount, count, buffer);
						break;
				}
			}
			else
			{
				if (opacity > 0)
				{
					switch (channelCount)
					{
						case 2:
							SourceOverSpanWithOpacity2(destination, x, y, source, sourceOffset, count, opacity, buffer);
							break;

						case 4:
							SourceOverSpanWithOpacity4(destination, x, y, source, sourceOffset, count, opacity, buffer);
							break;

						default:
							SourceOverSpanWithOpacityN(destination, x, y, source, sourceOffset, channelCount, count, opacity, buffer);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Source-over for one-byte premultiplied pixels: each result is the source byte plus the
		/// destination byte, weighted through BlendMath by 255 minus that source byte. The
		/// destination span is read into buffer and rewritten in place, so buffer must hold count
		/// bytes.
		/// </summary>
		internal static void SourceOverSpan1(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int count, byte[] buffer)
		{
			int covers = 0;
			int index = 0;

			// Retrieve destination buffer
			destination.GetSpan(x - destination.X, y - destination.Y, count, buffer, 0);

			for (; index < count; index++)
			{
				// The weight is taken from the current byte, the only channel of a one-byte pixel,
				// which therefore also serves as its alpha.
				covers = BlendMath.WidenAlpha(255 - source[sourceOffset]);

				buffer[index] = (byte) (source[sourceOffset++] + BlendMath.ScaleByAlpha(buffer[index], covers));
			}

			// Set destination buffer
			destination.SetSpan(x - destination.X, y - destination.Y, count, buffer, 0);
		}

		/// <summary>
		/// Two-byte version. Both bytes of a pixel share one weight taken from the source's second
		/// byte, and buffer must hold 2*count bytes.
		/// </summary>
		internal static void SourceOverSpan2(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int count, byte[] buffer)
		{
			int covers = 0;
			int index = 0;

			// Retrieve destination buffer
			destination.GetSpan(x - destination.X, y - destination.Y, count, buffer, 0);

			for (; index < count; index++)
			{
				// The source alpha is the second byte of each two-byte pixel. It is read before
				// sourceOffset advances, so it still points at this pixel.
				covers = BlendMath.WidenAlpha(255 - source[sourceOffset + 1]);

				// sourceOffset advances once per byte, so two per pixel, while the destination
				// position is computed from index.
				buffer[2 * index] = (byte) (source[sourceOffset++] + BlendMath.ScaleByAlpha(buffer[2 * index], covers));
				buffer[2 * index + 1] = (byte) (source[sourceOffset++] + BlendMath.ScaleByAlpha(buffer[2 * index + 1], covers));
			}

			// Set destination buffer
			destination.SetSpan(x - destination.X, y - destination.Y, count, buffer, 0);
		}

		/// <summary>
		/// Four-byte version. buffer must hold 4*count bytes, because the whole destination span is
		/// read into it.
		/// </summary>
		internal static void SourceOverSpan4(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int count, byte[] buffer)
		{
			int covers = 0;
			int index = 0;

			// Retrieve destination buffer
			destination.GetSpan(x - destination.X, y - destination.Y, count, buffer, 0);

			for (; index < count; index++)
			{
				// For four-byte pixels, alpha is the last byte of the source pixel. It is read
				// ahead of the four increments of sourceOffset.
				covers = BlendMath.WidenAlpha(255 - source[sourceOffset + 3]);

				buffer[4 * index] = (byte) (source[sourceOffset++] + BlendMath.ScaleByAlpha(buffer[4 * index], covers));
				buffer[4 * index + 1] = (byte) (source[sourceOffset++] + BlendMath.ScaleByAlpha(buffer[4 * index + 1], covers));
				buffer[4 * index + 2] = (byte) (source[sourceOffset++] + BlendMath.ScaleByAlpha(buffer[4 * index + 2], covers));
				buffer[4 * index + 3] = (byte) (source[sourceOffset++] + BlendMath.ScaleByAlpha(buffer[4 * index + 3], covers));
			}

			// Set destination buffer
			destination.SetSpan(x - destination.X, y - destination.Y, count, buffer, 0);
		}

		/// <summary>
		/// Generic source-over that works one pixel at a time with GetPixel and SetPixel instead of
		/// spans. buffer therefore needs room for only one pixel at offset 0 and another at offset
		/// 128.
		/// </summary>
		internal static void SourceOverSpanN(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int channelCount, int count, byte[] buffer)
		{
			int covers = 0;
			int index = 0;

			// Source blending loop (byte color components)
			while (count-- > 0)
			{ 
				// Alpha is taken as the last channel of a pixel of channelCount bytes. This
				// generic path serves any channel count other than 1, 2 or 4.
				covers = BlendMath.WidenAlpha(255 - source[sourceOffset + channelCount - 1]);

				// Reset for each pixel, because the inner loop leaves index at channelCount.
				index = 0;														
				// The unblended destination pixel goes to offset 128 and results are written from
				// offset 0. Inputs are therefore not overwritten before they are read, as long as
				// channelCount is at most 128.
				destination.GetPixel(x, y, buffer, 128);
				for (; index < channelCount; index++)
				{
					buffer[index] = (byte) (source[sourceOffset++] + BlendMath.ScaleByAlpha(buffer[128 + index], covers));
				}

				// Set destination pixel
				destination.SetPixel(x, y, buffer, 0);

				// Advance destination pointers
				x++;
			}
		}

		/// <summary>
		/// Opacity blend for two-byte pixels. Opacity is widened once; then, for each pixel, the
		/// source alpha in byte 1 is scaled by it to give the interpolation weight used for both
		/// bytes. Only the first two bytes of buffer are used.
		/// </summary>
		internal static void SourceOverSpanWithOpacity2(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int count, int opacity, byte[] buffer)
		{
			opacity = BlendMath.WidenAlpha(opacity);
			int maskAlpha = 0;

			while (count-- > 0)
			{
				maskAlpha = BlendMath.ScaleByAlpha(source[sourceOffset + 1], opacity);

				destination.GetPixel(x - destination.X, y - destination.Y, buffer, 0);

				// Each call reads the source byte before sourceOffset moves on, so the pair of
				// calls consumes exactly one pixel.
				buffer[0] = (byte) BlendMath.Interpolate(source[sourceOffset++], buffer[0], maskAlpha);
				buffer[1] = (byte) BlendMath.Interpolate(source[sourceOffset++], buffer[1], maskAlpha);

				// Set destination pixel
				destination.SetPixel(x - destination.X, y - destination.Y, buffer, 0);

				// Advance destination pointer
				x++;
			}
		}

		/// <summary>
		/// Four-byte form of the same blend; the weight comes from source byte 3, scaled by the
		/// widened opacity.
		/// </summary>
		internal static void SourceOverSpanWithOpacity4(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int count, int opacity, byte[] buffer)
		{
			opacity = BlendMath.WidenAlpha(opacity);
			int maskAlpha = 0;

			while (count-- > 0)
			{
				maskAlpha = BlendMath.ScaleByAlpha(source[sourceOffset + 3], opacity);

				destination.GetPixel(x - destination.X, y - destination.Y, buffer, 0);

				buffer[0] = (byte) BlendMath.Interpolate(source[sourceOffset++], buffer[0], maskAlpha);
				buffer[1] = (byte) BlendMath.Interpolate(source[sourceOffset++], buffer[1], maskAlpha);
				buffer[2] = (byte) BlendMath.Interpolate(source[sourceOffset++], buffer[2], maskAlpha);
				buffer[3] = (byte) BlendMath.Interpolate(source[sourceOffset++], buffer[3], maskAlpha);

				// Set destination pixel
				destination.SetPixel(x - destination.X, y - destination.Y, buffer, 0);

				// Advance destination pointer
				x++;
			}
		}

		/// <summary>
		/// Also serves one-byte pixels, which BlendSpan sends here when opacity is not 255. buffer
		/// needs at least 128 + channelCount bytes.
		/// </summary>
		internal static void SourceOverSpanWithOpacityN(PdfRenderingSurface destination, int x, int y, byte[] source, int sourceOffset, int channelCount, int count, int opacity, byte[] buffer)
		{
			int index = 0;
			opacity = BlendMath.WidenAlpha(opacity);

			int helperMask = 0;

			while (count-- > 0)
			{
				// Generic-channel version of the opacity blend. It uses the same split scratch
				// buffer as SourceOverSpanN: the input is read at offset 128 and the output written
				// at offset 0.
				helperMask = BlendMath.ScaleByAlpha(source[sourceOffset + channelCount - 1], opacity);
				index = 0;
				// Retrieve destination pixel
				int rez  = destination.GetPixel(x, y, buffer, 128);

				for (; index < channelCount; index++)
				{
					buffer[index] = (byte) BlendMath.Interpolate(source[sourceOffset++], buffer[128 + index], helperMask);
				}

				// Set destination pixel
				destination.SetPixel(x, y, buffer, 0);

				// Advance destination pointers
				x++;
			}
		}

		/// <summary>
		/// Blends source over destination, weighted by a third surface, over the overlap of all
		/// three bounds. Each row goes to CompositeMaskedSpan, which picks a routine from the
		/// source's channel count.
		/// </summary>
		internal static void CompositeSurfaceWithMask(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask)
		{
            // Find destination rectangle
            BoundingBox rect = BoundingBox.Intersect(destination.Bounds, source.Bounds);
            rect = BoundingBox.Intersect(rect, mask.Bounds);

            int x = rect.X1;
			int y = rect.Y1;
			int ncols = rect.X2 - rect.X1;
			int nrows = rect.Y2 - rect.Y1;

			if (ncols == 0 || nrows == 0)
				return;

			// Despite the name, this is bytes per pixel, not per row, and it is passed on as the
			// channel count.
			int destStride = source.ChannelCount; // bytes per pixel

			while (nrows-- > 0)
			{
				CompositeMaskedSpan(destination, source, mask, x, y, destStride, ncols);
				y++;
			}
		}

		static internal void CompositeMaskedSpan(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int channelCount, int count)
		{
			switch (channelCount)
			{
				case 2:
					CompositeMaskedSpan2(destination, source, mask, x, y, count);
					break;

				case 4:
					CompositeMaskedSpan4(destination, source, mask, x, y, count);
					break;

				default:
					CompositeMaskedSpanN(destination, source, mask, x, y, channelCount, count);
					break;
			}
		}

		/// <summary>
		/// For each pixel, the mask byte is widened into a weight for the source. The destination
		/// weight becomes 255 minus the source alpha scaled by that mask weight, widened again.
		/// Each destination byte is then mixed by BlendMath.MixChannels from the source byte and
		/// the destination byte with those two weights. The small arrays are allocated once per
		/// span and reused for every pixel.
		/// </summary>
		static internal void CompositeMaskedSpan2(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int count)
		{
			byte[] bytesSource = new byte[2];
			byte[] bytesTarget = new byte[2];
			byte[] bytesMask = new byte[1];

			while (count-- > 0)
			{
				source.GetPixel(x - source.X, y - source.Y, bytesSource, 0);
				int rez = destination.GetPixel(x - destination.X, y - destination.Y, bytesTarget, 0);
				int rez2 = mask.GetPixel(x - mask.X, y - mask.Y, bytesMask, 0);
				// Only the first mask byte is read, so the mask is treated as one channel.
				int color = bytesMask[0];

				color = BlendMath.WidenAlpha(color);
				int covers = BlendMath.ScaleByAlpha(bytesSource[1], color);

				covers = 255 - covers;
				covers = BlendMath.WidenAlpha(covers);

				bytesTarget[1] = (byte) BlendMath.MixChannels(bytesSource[1], color, bytesTarget[1], covers);
				bytesTarget[0] = (byte) BlendMath.MixChannels(bytesSource[0], color, bytesTarget[0], covers);

				// Set destination pixel
				destination.SetPixel(x - destination.X, y - destination.Y, bytesTarget, 0);

				// Advance destination pointer
				x++;
			}
		}

		/// <summary>
		/// Four-byte version that reads the source, destination and mask rows as whole spans, and
		/// writes the destination back once at the end instead of pixel by pixel.
		/// </summary>
		static internal void CompositeMaskedSpan4(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int count)
		{
			int color;
			int covers;

			byte[] sourcePixels = new byte[count * source.ChannelCount];
			byte[] targetPixel = new byte[count * destination.ChannelCount];
			// One byte per pixel, so the mask surface is read as single-channel.
			byte[] maskPixels = new byte[count];

			source.GetSpan(x - source.X, y - source.Y, count, sourcePixels, 0);
			int sourcePosition = 0;

			destination.GetSpan(x - destination.X, y - destination.Y, count, targetPixel, 0);
			int targetPosition = 0;


			mask.GetSpan(x - mask.X, y - mask.Y, count, maskPixels, 0);
			int maskPosition = 0;

			int indexPos = count;
			while (indexPos-- > 0)
			{
				color = maskPixels[maskPosition];
				// A zero mask byte leaves the pixel as it was read.
				if (color > 0)
				{
					// A full mask over an opaque source replaces the destination pixel with the
					// source bytes, skipping the mixing arithmetic.
					if (color == 255 && sourcePixels[sourcePosition + 3] == 255)
					{
						targetPixel[targetPosition + 3] = sourcePixels[sourcePosition + 3];
						targetPixel[targetPosition] = sourcePixels[sourcePosition];
						targetPixel[targetPosition + 1] = sourcePixels[sourcePosition + 1];
						targetPixel[targetPosition + 2] = sourcePixels[sourcePosition + 2];
					}
					else
					{

						// Applies the same weights as CompositeMaskedSpan2 to all four bytes.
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
			destination.SetSpan(x - destination.X, y - destination.Y, count, targetPixel, 0);
		}
		/// <summary>
		/// Generic masked blend that reads and writes one pixel at a time. Alpha comes from the
		/// last byte of the source pixel. The loop covers channelCount bytes, which
		/// CompositeSurfaceWithMask sets to the source's channel count.
		/// </summary>
		static internal void CompositeMaskedSpanN(PdfRenderingSurface destination, PdfRenderingSurface source, PdfRenderingSurface mask, int x, int y, int channelCount, int count)
		{
			int color;
			int covers;
			byte[] sourceBuffer = new byte[source.ChannelCount];
			byte[] destinationBuffer = new byte[destination.ChannelCount];
			byte[] maskBuffer = new byte[1];
			int color_index = 0;

			while (count-- > 0)
			{
				color_index = 0;
				// These coordinates are passed without subtracting the surface origin, unlike
				// CompositeMaskedSpan2 and CompositeMaskedSpan4.
				int rez = source.GetPixel(x, y, sourceBuffer, 0);
				destination.GetPixel(x, y, destinationBuffer, 0);
				int rez2 = mask.GetPixel(x, y, maskBuffer, 0);
				color = maskBuffer[0];

				color = BlendMath.WidenAlpha(color);
				covers = BlendMath.ScaleByAlpha(sourceBuffer[sourceBuffer.Length - 1], color);
				covers = 255 - covers;
				covers = BlendMath.WidenAlpha(covers);
				for (; color_index < channelCount; color_index++)
				{
					destinationBuffer[color_index] = (byte) BlendMath.MixChannels(sourceBuffer[color_index],
																	   color,
																	   destinationBuffer[color_index],
																	   covers);
				}

				// Set destination pixel
				destination.SetPixel(x, y, destinationBuffer, 0);

				// Advance destination pointer
				x++;
			}
		}

		/// <summary>
		/// Blends source over destination with a PDF blend mode, choosing the path once for the
		/// whole area rather than per row. Only four-byte sources can take the non-separable path.
		/// The test compares enum values, so modes whose values are at or above Hue go there; every
		/// other case uses the separable routine.
		/// </summary>
		internal static void CompositeSurfaceWithBlendMode(PdfRenderingSurface destination, PdfRenderingSurface source, int opacity, byte[] buffer, PdfBlendMode blendMode)
		{
			// Find destination rectangle
			int x, y, nrows, ncols;
			BoundingBox rect = BoundingBox.Intersect(destination.Bounds, source.Bounds);
			x = rect.X1;
			y = rect.Y1;
			ncols = rect.X2 - rect.X1;
			nrows = rect.Y2 - rect.Y1;
			if ((ncols | nrows) == 0)
				return;

			int destStride = source.ChannelCount * ncols;

			// Allocate memory for certain rows (optimal for performance)
			byte[] scanlineMem = new byte[destStride];

			if (source.ChannelCount == 4 && blendMode >= PdfBlendMode.Hue)
			{
				while (nrows-- > 0)
				{
					source.GetSpan(x - source.X, y - source.Y, ncols, scanlineMem, 0);
					BlendNonSeparableSpan(destination, x, y, scanlineMem, 0, ncols, blendMode, buffer);
					y++;
				}
			}
			else
			{
				while (nrows-- > 0)
				{
					source.GetSpan(x - source.X, y - source.Y, ncols, scanlineMem, 0);
					BlendSeparableSpan(destination, x, y, scanlineMem, 0, ncols, blendMode, buffer);
					y++;
				}
			}
		}

        // Blend modes are described in the PDF 1.7 Reference - http://www.adobe.com/devnet/pdf/pdf_reference.html
        // and at http://www.w3.org/TR/2006/WD-SVGCompositing-20060918/ - W3C 
        // The data format is premultiplied Alpha (i.e. color components are premultiplied with Alpha) 

		internal static void BlendSeparableSpan(PdfRenderingSurface destination, int x, int y,  byte[] source, int sourceOffset, int count, PdfBlendMode blendMode, byte[] buffer)
		{
			// Despite its name, layerAlpha is the destination's bytes per pixel. The last byte of
			// each pixel is alpha and the bytes before it are colour, and both the source and
			// destination offsets step by this count.
			int layerAlpha = destination.ChannelCount;
			destination.GetSpan(x - destination.X, y - destination.Y, count, buffer, 0);
			int arrayDest = 0;
			int index;

			for (int indexH = count, alphaIndex = layerAlpha - 1; indexH-- > 0; sourceOffset += layerAlpha, arrayDest += layerAlpha)
			{
				int sourceAlpha = source[sourceOffset + alphaIndex];
				int backdropAlpha = buffer[arrayDest + alphaIndex];
				// This term is shared by the blended-colour weight and the result alpha.
				int coverMaskingAlpha = BlendMath.Multiply(sourceAlpha, backdropAlpha);

				// A fixed-point reciprocal that undoes premultiplication:
				// component*(0xFF00/alpha)>>8 is about component*255/alpha. With alpha 128 and a
				// stored 64: 65280/128 = 510, 64*510 = 32640, and >>8 gives 127. Zero alpha gives
				// 0 instead of dividing by zero.
				int convertedSource = sourceAlpha != 0 ? 0xFF00 / sourceAlpha : 0;
				int convertedBackdrop = backdropAlpha != 0 ? 0xFF00 / backdropAlpha : 0;

				index = 0;
				for (; index < alphaIndex; index++)
				{
					int sourceComponent = (source[sourceOffset + index]*convertedSource) >> 8;
					int backdropComponent = (buffer[arrayDest + index]*convertedBackdrop) >> 8;
					int colorM = 255;

					#region Color Blend modes
					switch (blendMode)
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
						// Overlay calls HardLight with source and backdrop in the opposite order
						// from the HardLight case.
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
			 
					// Modes not listed keep colorM at 255; a two-byte surface with Hue, for
					// instance, reaches this branch through the separable path.
					default:
						break;
					}
					#endregion

					// Combines the stored premultiplied bytes with the blended unpremultiplied
					// colour. The backdrop is weighted by 255 minus the source alpha, the source
					// by 255 minus the backdrop alpha, and the blend result by the shared alpha
					// product.
					buffer[arrayDest + index] = (byte)(
					(BlendMath.Multiply(255 - sourceAlpha, buffer[arrayDest + index])) +
					(BlendMath.Multiply(255 - backdropAlpha, source[sourceOffset + index])) +
					(BlendMath.Multiply(coverMaskingAlpha, colorM)));
				}

				// After the loop, index equals alphaIndex, so this writes the alpha byte: the
				// union of the two alphas, their sum minus their product.
				buffer[arrayDest + index] = (byte) (backdropAlpha + sourceAlpha - coverMaskingAlpha);
			}
			// Set destination buffer
			destination.SetSpan(x - destination.X, y - destination.Y, count, buffer, 0);
		}

        // This function handles the non-separable blend modes for 4 byte per pixel surfaces.
        // The data format is premultiplied Alpha (i.e. color components are premultiplied with Alpha) 

		internal static void BlendNonSeparableSpan(PdfRenderingSurface destination, int x, int y,  byte[] source, int sourceOffset, int count, PdfBlendMode blendMode, byte[] buffer)
		{
			// Get destination buffer containing span of pixels
			destination.GetSpan(x - destination.X, y - destination.Y, count, buffer, 0);
			// Handles non-separable modes on four-byte premultiplied pixels. Bytes 0 to 2 are
			// unpremultiplied and passed together to a BlendMath routine chosen by mode, then
			// composited back with the same three-term formula as the separable path.
			int arrayDest = 0;
			// Each switch branch assigns these through out parameters, so the initial 255 is
			// always replaced.
			int tempRed = 255;
			int tempGreen = 255;
			int tempBlue = 255;

			// Source blending loop
			int index = count;
			while (index-- > 0)
			{
				int sourceAlpha = source[sourceOffset + 3];
				int backdropAlpha = buffer[arrayDest + 3];
				int convergeAlpha = BlendMath.Multiply(sourceAlpha, backdropAlpha);

				int convertedSource = sourceAlpha != 0 ? 0xFF00 / sourceAlpha : 0;
				int convertedBackdrop = backdropAlpha != 0 ? 0xFF00 / backdropAlpha : 0;

				// Adjust pixel value! Pixels are pre multiplied with ALPHA-channels 
				int sourceRed = (source[sourceOffset]*convertedSource) >> 8;
				int sourceGreen = (source[sourceOffset + 1]*convertedSource) >> 8;
				int sourceBlue = (source[sourceOffset + 2]*convertedSource) >> 8;

				int backdropRed = (buffer[arrayDest]*convertedBackdrop) >> 8;
				int backdropGreen = (buffer[arrayDest + 1]*convertedBackdrop) >> 8;
				int backdropBlue = (buffer[arrayDest + 2]*convertedBackdrop) >> 8;

				#region Color Blend modes

				// The case labels and the BlendMath routines they call are paired as written. Hue
				// and any mode not listed use the default call.
				switch (blendMode)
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

				// Each write reads only its own byte, and both alphas were saved in locals, so the
				// channels could be written in any order; alpha is still written last.
				buffer[arrayDest + 2] = (byte) ((BlendMath.Multiply(255 - sourceAlpha, buffer[arrayDest + 2]) +
										(BlendMath.Multiply(255 - backdropAlpha, source[sourceOffset + 2])) +
										(BlendMath.Multiply(convergeAlpha, tempBlue))));

				buffer[arrayDest + 1] = (byte) ((BlendMath.Multiply(255 - sourceAlpha, buffer[arrayDest + 1]) +
										(BlendMath.Multiply(255 - backdropAlpha, source[sourceOffset + 1])) +
										(BlendMath.Multiply(convergeAlpha, tempGreen))));

				buffer[arrayDest] = (byte) ((BlendMath.Multiply(255 - sourceAlpha, buffer[arrayDest]) +
									(BlendMath.Multiply(255 - backdropAlpha, source[sourceOffset])) +
									(BlendMath.Multiply(convergeAlpha, tempRed))));

				buffer[arrayDest + 3] = (byte) (backdropAlpha + sourceAlpha - convergeAlpha);
				#endregion

				// Advance source and destination pointers
				sourceOffset += 4;
				// Both offsets move by one four-byte pixel, keeping the source and destination
				// aligned.
				arrayDest += 4;
			}

			// Set destination buffer containing span of pixels
			destination.SetSpan(x - destination.X, y - destination.Y, count, buffer, 0);
		}
	}
}
