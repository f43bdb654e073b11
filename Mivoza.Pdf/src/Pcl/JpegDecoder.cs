/*
 * Decodes baseline and progressive JPEG data from a stream into 8-bit samples with one to four
 * components per pixel. The constructor sets up the tables, and Decode reads markers up to the
 * first scan header and then picks one of two paths. Progressive or non-interleaved images are
 * decoded whole: every scan's coefficients go into per-component planes, and TransformPlanes then
 * turns those planes into pixels. Baseline interleaved images are decoded lazily, one MCU row band
 * at a time, whenever ReadSample, ReadPixel or PeekSample run out of buffered rows. Both paths
 * share the cursor fields currentX, currentY, currentComponent and bufferRow, so Decode must run
 * before any read or WritePixels.
 */
namespace Mivoza.Pdf.Pcl {
	using System;
	using System.IO;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Services;
	using Mivoza.Pdf.Graphics;

	/// <summary>
	/// Holds all decoding state in instance fields, so one instance decodes one image from its
	/// stream.
	/// </summary>
	class JpegDecoder {
		/// <summary>
		/// Fixed-point rotation factors for InverseTransform; each product has half the divisor
		/// added and is then shifted right by 8 or 12, which rounds to nearest.
		/// </summary>
		const int cos1 = 4017;
		const int sin1 = 799;
		const int cos3 = 3406;
		/// <summary>
		/// Set by the frame reader; together with allComponentsInScan it decides whether the
		/// whole-plane path or the row-band path is used.
		/// </summary>
		bool progressive;
		bool allComponentsInScan;
		int frameMcuWidth;
		int frameMcuHeight;
		int paddedWidth;
		int paddedHeight;
		/// <summary>
		/// -1 means undecided: Decode then infers it, unless an Adobe segment has already set it
		/// from its flag byte. Any nonzero value turns on the Y/U/V to RGB step.
		/// </summary>
		int colorTransform;
		bool hasJfif;
		bool hasAdobe;
		/// <summary>
		/// MCUs between restart markers, as read by ReadRestartInterval; 0 means no restart markers
		/// are checked.
		/// </summary>
		int restartInterval;
		int quantTableCount;
		int dcTableCount;
		int acTableCount;
		int currentComponent;
		/// <summary>
		/// Four slots, because the frame readers reject headers with zero or more than four
		/// components.
		/// </summary>
		JpegComponent[] components = new JpegComponent[4];
		JpegScan scan = new JpegScan();
		short[][] quantTables = new short[4][];
		JpegHuffmanTable[] dcTables = new JpegHuffmanTable[4];
		JpegHuffmanTable[] acTables = new JpegHuffmanTable[4];
		const int sin3 = 2276;
		/// <summary>
		/// Row-band path: for each component, up to 32 rows of paddedWidth samples. 32 is the
		/// tallest MCU, 4 × 8, since sampling factors are capped at 4.
		/// </summary>
		int[][][] rowBuffers = new int[4][][];
		/// <summary>
		/// Whole-plane path: for each component, paddedWidth × paddedHeight ints. They hold parked
		/// coefficients during scans and hold pixel values after TransformPlanes.
		/// </summary>
		int[][] planes = new int[4][];
		/// <summary>
		/// Holds 768 entries, so clampTable[clampOffset + v] clamps any v from -256 to 511 into
		/// 0..255.
		/// </summary>
		int[] clampTable = new int[3*256];
		const int cos6 = 1567;
		const int sin6 = 3784;
		const int sqrt2 = 5793;
		const int sqrtHalf = 2896;
		/// <summary>
		/// Colour factors scaled by 65536; each sum adds 32768 and shifts right by 16, so results
		/// round to nearest.
		/// </summary>
		const int crToR = 91881;
		const int cbToG = -22553;
		const int crToG = -46802;
		const int cbToB = 116130;
		const int clampOffset = 256;
		int currentX;
		int currentY;
		int bufferRow;
		/// <summary>
		/// Counts down the MCUs left before the next restart marker; ResetScanState reloads it from
		/// restartInterval.
		/// </summary>
		int restartsLeft;
		/// <summary>
		/// The restart marker code expected next. It cycles through 208 to 215 and wraps back to
		/// 208 when it reaches 216.
		/// </summary>
		int expectedRestart;
		/// <summary>
		/// Progressive AC scans only: how many more blocks in the current band carry no new
		/// coefficients and only take correction bits.
		/// </summary>
		int eobRun;
		/// <summary>
		/// bitBuffer holds the current data byte, and bitCount says how many of its bits, from the
		/// top, are still unread.
		/// </summary>
		int bitBuffer;
		int bitCount;
		Stream source;
		bool cmykOutput;
		int clampReady;
		int width;
		int height;
		int componentCount;
		/// <summary>
		/// Starts at 1 and changes only when an Exif segment carries an orientation entry.
		/// </summary>
		int orientation;
		/// <summary>
		/// zigZag[k] is the row-major index in an 8×8 block of the k-th coefficient in stream
		/// order; for example, k = 2 lands at 8, which is row 1, column 0.
		/// </summary>
		static int[] zigZag = new int[] {0,  1,  8, 16,  9,  2,  3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13,  6,  7, 14, 21, 28,
											  35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63};

		internal int Width {
			get { return width; }
		}

		internal int Height {
			get { return height; }
		}

		internal int ComponentCount {
			get { return componentCount; }
		}

		internal int Orientation {
			get { return orientation; }
		}

		internal bool HasAdobeMarker {
			get { return hasAdobe; }
		}

		/// <summary>
		/// Only allocates tables and fills the clamp table. No bytes are read from the stream until
		/// Decode.
		/// </summary>
		internal JpegDecoder (Stream stream) {
			int i;

			source = stream;
			colorTransform = -1;
			progressive = allComponentsInScan = false;
			width = height = 0;
			orientation = 1;
			frameMcuWidth = frameMcuHeight = 0;
			componentCount = 0;
			currentComponent = 0;
			currentX = currentY = bufferRow = 0;

			rowBuffers[0] = new int[32][];
			rowBuffers[1] = new int[32][];
			rowBuffers[2] = new int[32][];
			rowBuffers[3] = new int[32][];

			quantTables[0] = new short[64];
			quantTables[1] = new short[64];
			quantTables[2] = new short[64];
			quantTables[3] = new short[64];
			dcTables[0] = new JpegHuffmanTable();
			dcTables[1] = new JpegHuffmanTable();
			dcTables[2] = new JpegHuffmanTable();
			dcTables[3] = new JpegHuffmanTable();
			acTables[0] = new JpegHuffmanTable();
			acTables[1] = new JpegHuffmanTable();
			acTables[2] = new JpegHuffmanTable();
			acTables[3] = new JpegHuffmanTable();

			for (i = 0; i < 4; i++) {
				int j;

				for (j = 0; j < 32; j++) { rowBuffers[i][j] = null; }
				planes[i] = null;
			}

			// Fills the clamp table: indices 0–255 give 0, 256–511 give index minus 256, and
			// 512–767 give 255. So clampTable[256 + 300] is 255 and clampTable[256 - 10] is 0.
			if (clampReady == 0) {
				for (i = -256; i < 0; i++) { clampTable[clampOffset + i] = 0; }
				for (i = 0; i < clampOffset; i++) { clampTable[clampOffset + i] = i; }
				for (i = clampOffset; i < 2 * clampOffset; i++) { clampTable[clampOffset + i] = 255; }
				clampReady = 1;
			}
		}


		/// <summary>
		/// Clears the per-image header state before reading markers. When cmyk is true,
		/// four-component data is converted to RGB in WritePixels.
		/// </summary>
		internal void Decode (bool cmyk) {
			cmykOutput = cmyk;
			progressive = allComponentsInScan = false;
			width = height = 0;
			componentCount = 0;
			quantTableCount = 0;
			dcTableCount = 0;
			acTableCount = 0;
			hasJfif = false;
			hasAdobe = false;
			restartInterval = 0;

			// If the headers fail or the end marker comes before any scan, currentY is set to
			// height so every later read reports the end at once.
			if (!ReadMarkers ()) {
				currentY = height;
				return;
			}

			// A single component has its sampling factors forced to 1, so its MCU is always one
			// 8×8 block whatever the header said.
			if (componentCount == 1) { components[0].horizontalSampling = components[0].verticalSampling = 1; }

			// MCU size is the largest sampling factor times 8. For example, Y at 2×2 with two 1×1
			// chroma components gives 16×16.
			frameMcuWidth	= components[0].horizontalSampling;
			frameMcuHeight = components[0].verticalSampling;
			for (int h = 1; h < componentCount; h++) {
				if (components[h].horizontalSampling > frameMcuWidth) { frameMcuWidth = components[h].horizontalSampling; }
				if (components[h].verticalSampling > frameMcuHeight) { frameMcuHeight = components[h].verticalSampling; }
			}
			frameMcuWidth	*= 8;
			frameMcuHeight *= 8;

			// Three components with a JFIF segment, or with ids other than the codes for R, G and
			// B, are converted; three components with those ids, and any other component count,
			// are not.
			if (colorTransform == -1) {
				if (componentCount == 3) {
					if (hasJfif) { colorTransform = 1; }
					else if (components[0].id == 82 /*R*/ &&
							 components[1].id == 71 /*G*/ &&
							 components[2].id == 66 /*B*/) { colorTransform = 0; }
					else { colorTransform = 1; }
				}
				else { colorTransform = 0; }
			}

			// A progressive frame, or a first scan that lacks some components, needs every scan
			// before any pixel is final, so whole planes are kept.
			if (progressive || !allComponentsInScan) {
				// Rounds up to whole MCUs. For example, width 100 with a 16-pixel MCU gives ((100
				// + 15) / 16) × 16 = 112.
				paddedWidth = ((width  + frameMcuWidth - 1) / frameMcuWidth) * frameMcuWidth;
				paddedHeight = ((height + frameMcuHeight - 1) / frameMcuHeight) * frameMcuHeight;
				// A plane too large to index with an int leaves the decoder empty: currentY =
				// height makes every read report the end.
				if ((long)paddedWidth * paddedHeight > int.MaxValue) {
					currentY = height;
					return;
				}
				for (int g = 0; g < componentCount; g++) {
					planes[g] = new int[paddedWidth * paddedHeight];
				}

				// The first scan header has already been read. Each ReadMarkers call reads the
				// next scan header, and the loop stops when it returns false, for example at the
				// end marker.
				do {
					expectedRestart = 208;
					ResetScanState ();
					DecodeScan ();
				}
				while (ReadMarkers ());

				// The inverse transform must wait until all scans are done, because later
				// progressive scans keep refining the same coefficients.
				TransformPlanes ();

				currentComponent		= 0;
				currentX	= 0;
				currentY	= 0;
			}
			else {
				// Row-band path: rows are only one MCU tall. bufferRow = frameMcuHeight makes the
				// first read call DecodeRowBand.
				paddedWidth = ((width + frameMcuWidth -  1) / frameMcuWidth) * frameMcuWidth;
				for (int g = 0; g < componentCount; g++) {
					for (int d = 0; d < frameMcuHeight; d++) {
						rowBuffers[g][d] = new int[paddedWidth];
					}
				}
				currentComponent		= 0;
				currentX	= 0;
				currentY	= 0;
				bufferRow		= frameMcuHeight;
				expectedRestart	= 208;

				ResetScanState ();
			}
		}

		/// <summary>
		/// With argb, output must be a PdfArgbStream whose Buffer holds at least width × height
		/// ints; otherwise the bytes are written row by row.
		/// </summary>
		internal void WritePixels (Stream output, bool argb) {
			int _componentCount = componentCount == 3 && cmykOutput ? 4 : componentCount;
			if (argb) {
				byte[] buff = new byte[_componentCount];
				PdfArgbStream stream = output as PdfArgbStream;
				int[] pixels = stream.Buffer;
				if (cmykOutput) {
					double r = 0.0;
					double g = 0.0;
					double b = 0.0;
					double[] cmyk = new double[4];
					byte ri = 0;
					byte gi = 0;
					byte bi = 0;
					// Each channel is scaled to 0..1 and converted, then the RGB result is
					// rounded; for example, 0.5 gives (byte)(127.5 + 0.5) = 128.
					for (int index = 0; index < width * height; index++) {
						ReadPixel (buff, 0);
						cmyk[0] = buff[0] / 255.0;
						cmyk[1] = buff[1] / 255.0;
						cmyk[2] = buff[2] / 255.0;
						cmyk[3] = buff[3] / 255.0;
						PdfColorUtility.ConvertCmykToRgb (cmyk, 0, ref r, ref g, ref b);
						ri = (byte)(r * 255 + 0.5);
						gi = (byte)(g * 255 + 0.5);
						bi = (byte)(b * 255 + 0.5);
						// Packs an opaque pixel: the alpha byte is set, then red, green and blue
						// are shifted into bits 16, 8 and 0.
						pixels[index] = unchecked(((int)-16777216) + (ri << 16) + (gi << 8) + bi);
					}
				}
				else {
					for (int index = 0; index < width * height; index++) {
						ReadPixel (buff, 0);
						// With fewer than three components, buff[0] is used for red, green and
						// blue alike, so grey stays grey.
						pixels[index] = unchecked(((int)-16777216) + (buff[0] << 16) + (buff[_componentCount >= 3 ? 1 : 0] << 8) + buff[_componentCount >= 3 ? 2 : 0]);
					}
				}
			}
			else {
				// One image row of width × _componentCount bytes is filled pixel by pixel and then
				// written in a single call.
				byte[] buff = new byte[_componentCount * width];
				for (int row = 0; row < height; row++) {
					for (int inline = 0, i = 0; inline < width; inline++) {
						ReadPixel (buff, i);
						i += _componentCount;
					}
					output.Write (buff, 0, buff.Length);
				}
			}
		}

		/// <summary>
		/// Drops the sample arrays so they can be reclaimed. A later read in either path would then
		/// find null arrays.
		/// </summary>
		internal void FreeBuffers () {
			for (int i = 0; i < 4; i++) {
				for (int j = 0; j < 32; j++) { rowBuffers[i][j] = null; }
				planes[i] = null;
			}
		}

		/// <summary>
		/// Returns one component value at a time, cycling through the components of a pixel before
		/// moving to the next pixel. Returns -1 once every row has been read.
		/// </summary>
		internal int ReadSample () {
			int p;

			if (currentY >= height) {
				return -1;
			}

			if (progressive || !allComponentsInScan) {
				p = planes[currentComponent][currentY * paddedWidth + currentX];
				if (++currentComponent == componentCount) {
					currentComponent = 0;
					if (++currentX == width) {
						currentX = 0;
						currentY++;
					}
				}
			}
			else {
				// The band is used up, so the next MCU row is decoded. A failure there ends the
				// image.
				if (bufferRow >= frameMcuHeight) {
					if (!DecodeRowBand ()) {
						currentY = height;
						return -1;
					}
					currentComponent		= 0;
					currentX	= 0;
					bufferRow		= 0;
				}

				p = rowBuffers[currentComponent][bufferRow][currentX];
				if (++currentComponent == componentCount) {
					currentComponent = 0;
					if (++currentX == width) {
						currentX = 0;
						currentY++;
						bufferRow++;
						// After the last row in the row-band path, the end-of-image marker is
						// consumed.
						if (currentY == height) {
							ReadEndOfImage ();
						}
					}
				}
			}
			return p;
		}

		/// <summary>
		/// Copies all componentCount values of the current pixel to pixel[offset..] as bytes and
		/// advances one pixel.
		/// </summary>
		internal void ReadPixel (byte[] pixel, int offset) {
			if (currentY >= height) {
				return;
			}

			if (progressive || !allComponentsInScan) {
				for (int a = 0; a < componentCount; a++) {
					pixel[a + offset] = (byte)planes[a][currentY * paddedWidth + currentX];
				}
				currentComponent = 0;
				if (++currentX == width) {
					currentX = 0;
					currentY++;
				}
			}
			else {
				if (bufferRow >= frameMcuHeight) {
					if (!DecodeRowBand ()) {
						currentY = height;
						return;
					}
					currentComponent		= 0;
					currentX	= 0;
					bufferRow		= 0;
				}
				for (int a = 0; a < componentCount; a++) {
					pixel[a + offset] = (byte)rowBuffers[a][bufferRow][currentX];
				}
				currentComponent = 0;
				if (++currentX == width) {
					currentX = 0;
					currentY++;
					bufferRow++;
					if (currentY == height) {
						ReadEndOfImage ();
					}
				}
			}
		}

		/// <summary>
		/// Returns the value ReadSample would return next without moving the cursor, although it
		/// may still decode a new band to get it.
		/// </summary>
		int PeekSample () {
			if (currentY >= height) {
				return -1;
			}

			if (progressive || !allComponentsInScan) {
				return planes[currentComponent][currentY * paddedWidth + currentX];
			}
			else {
				if (bufferRow >= frameMcuHeight) {
					if (!DecodeRowBand ()) {
						currentY = height;
						return -1;
					}
					currentComponent		= 0;
					currentX	= 0;
					bufferRow		= 0;
				}
				return rowBuffers[currentComponent][bufferRow][currentX];
			}
		}

		/// <summary>
		/// Runs at each scan start and after each restart marker. It zeroes the DC predictors and
		/// EOB run, and bitCount = 0 drops any leftover bits so the next bit starts on a fresh
		/// byte.
		/// </summary>
		void ResetScanState () {
			bitCount = 0;
			restartsLeft = restartInterval;
			for (int a = 0; a < componentCount; a++) { components[a].dcPredictor = 0; }
			eobRun = 0;
		}

		/// <summary>
		/// Decodes one row of MCUs, frameMcuHeight image rows tall, into rowBuffers. Each block is
		/// upsampled to full resolution and colour-converted as soon as its MCU is complete.
		/// Returns false on a bad restart marker or a failed block.
		/// </summary>
		bool DecodeRowBand () {
			int[] coefficients = new int[64];
			int[] blockA = new int[64];
			int[][] blockB;
			int Y, U, V;
			int R, G, B;
			for (int col = 0; col < width; col += frameMcuWidth) {
				// When the MCU count since the last restart is used up, the next marker must be
				// the expected restart code; any other code stops the band.
				if (restartInterval > 0 && restartsLeft == 0) {
					int j = ReadMarker ();
					if (j != expectedRestart) { return false; }
					if (++expectedRestart == 216) { expectedRestart = 208; }
					ResetScanState ();
				}

				for (int h = 0; h < componentCount; h++) {
					int _HorizScaleFactor = components[h].horizontalSampling;
					int _VertScaleFactor = components[h].verticalSampling;
					// kx and ky are the pixel area one block covers. For example, 1×1 chroma in a
					// 16×16 MCU gives kx = 16, so kx1 = 2 and each sample fills a 2×2 square.
					int kx = frameMcuWidth / _HorizScaleFactor;
					int ky = frameMcuHeight / _VertScaleFactor;
					int kx1 = kx >> 3;
					int ky1 = ky >> 3;

					blockB = rowBuffers[h];
					for (int y = 0; y < frameMcuHeight; y += ky) {
						for (int x = 0; x < frameMcuWidth; x += kx) {
							if (!DecodeBlock (dcTables[scan.dcTableIndex[h]], acTables[scan.acTableIndex[h]], ref components[h].dcPredictor, coefficients)) { return false; }
							InverseTransform (quantTables[components[h].quantTableIndex], coefficients, blockA);
							// Unscaled and 2×2 blocks use unrolled copies; any other factor pair
							// uses the general loop that repeats each sample kx1 × ky1 times.
							if (kx1 == 1 && ky1 == 1) {
								for (int j = 0, m = 0; j < 8; j++, m += 8) {
									int[] buff = blockB[y + j];
									buff[col + x + 0] = blockA[m + 0];
									buff[col + x + 1] = blockA[m + 1];
									buff[col + x + 2] = blockA[m + 2];
									buff[col + x + 3] = blockA[m + 3];
									buff[col + x + 4] = blockA[m + 4];
									buff[col + x + 5] = blockA[m + 5];
									buff[col + x + 6] = blockA[m + 6];
									buff[col + x + 7] = blockA[m + 7];
								}
							}
							else if (kx1 == 2 && ky1 == 2) {
								for (int i = 0, m = 0; i < 16; i += 2, m += 8) {
									int[] buff1 = blockB[y + i];
									int[] buff2 = blockB[y + i + 1];
									buff1[col + x + 0] = buff1[col + x + 1] = buff2[col + x + 0] = buff2[col + x + 1] = blockA[m + 0];
									buff1[col + x + 2] = buff1[col + x + 3] = buff2[col + x + 2] = buff2[col + x + 3] = blockA[m + 1];
									buff1[col + x + 4] = buff1[col + x + 5] = buff2[col + x + 4] = buff2[col + x + 5] = blockA[m + 2];
									buff1[col + x + 6] = buff1[col + x + 7] = buff2[col + x + 6] = buff2[col + x + 7] = blockA[m + 3];
									buff1[col + x + 8] = buff1[col + x + 9] = buff2[col + x + 8] = buff2[col + x + 9] = blockA[m + 4];
									buff1[col + x + 10] = buff1[col + x + 11] = buff2[col + x + 10] = buff2[col + x + 11] = blockA[m + 5];
									buff1[col + x + 12] = buff1[col + x + 13] = buff2[col + x + 12] = buff2[col + x + 13] = blockA[m + 6];
									buff1[col + x + 14] = buff1[col + x + 15] = buff2[col + x + 14] = buff2[col + x + 15] = blockA[m + 7];
								}
							}
							else {
								int m = 0;
								for (int i = 0, n = 0; i < 8; i++, n += ky1) {
									for (int j = 0, s = 0; j < 8; j++, s += kx1) {
										for (int yy = 0; yy < ky1; yy++) {
											int[] buff = blockB[y + yy + n];
											for (int xx = 0; xx < kx1; xx++) {
												buff[col + x + xx + s] = blockA[m];
											}
										}
										m++;
									}
								}
							}
						}
					}
				}

				// One MCU done. This counter is what triggers the restart check at the top of the
				// loop.
				restartsLeft--;
				// Runs after every component of this MCU is in rowBuffers, because each output
				// pixel needs all three inputs at the same position.
				if (colorTransform != 0) {
					if (componentCount == 3) {
						for (int y = 0; y < frameMcuHeight; y++) {
							int[] _block0 = rowBuffers[0][y];
							int[] _block1 = rowBuffers[1][y];
							int[] _block2 = rowBuffers[2][y];
							for (int x = 0; x < frameMcuWidth; x++) {
								Y = _block0[col + x];
								U = _block1[col + x] - 128;
								V = _block2[col + x] - 128;
								// For example, Y = 100 with U = V = 0 gives R = ((100 << 16) +
								// 32768) >> 16 = 100. The clamp table then keeps any result inside
								// 0..255.
								R = ((Y << 16) +       0 * U + crToR * V + 32768) >> 16; _block0[col + x] = clampTable[clampOffset + R];
								G = ((Y << 16) + cbToG * U + crToG * V + 32768) >> 16; _block1[col + x] = clampTable[clampOffset + G];
								B = ((Y << 16) + cbToB * U +       0 * V + 32768) >> 16; _block2[col + x] = clampTable[clampOffset + B];
							}
						}
					}
					else if (componentCount == 4) {
						for (int y = 0; y < frameMcuHeight; y++) {
							int[] _block0 = rowBuffers[0][y];
							int[] _block1 = rowBuffers[1][y];
							int[] _block2 = rowBuffers[2][y];
							for (int x = 0; x < frameMcuWidth; x++) {
								Y = _block0[col + x];
								U = _block1[col + x] - 128;
								V = _block2[col + x] - 128;
								// With four components, the first three are converted and then
								// inverted as 255 minus the value; the fourth component is left as
								// decoded.
								R = ((Y << 16) +       0 * U + crToR * V + 32768) >> 16; _block0[col + x] = 255 - clampTable[clampOffset + R];
								G = ((Y << 16) + cbToG * U + crToG * V + 32768) >> 16; _block1[col + x] = 255 - clampTable[clampOffset + G];
								B = ((Y << 16) + cbToB * U +       0 * V + 32768) >> 16; _block2[col + x] = 255 - clampTable[clampOffset + B];
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Decodes one scan into the coefficient planes, in place. Coefficients from earlier scans
		/// are read back first so progressive passes can refine them. The scan stops early on a bad
		/// restart marker or a failed block.
		/// </summary>
		void DecodeScan () {
			int id = 0;
			int[] coefficients = new int[64];
			int mcuWidth, mcuHeight;

			// A scan with one component walks that component's own blocks. Its MCU is one block,
			// measured in image pixels; for example, 1×1 chroma in a 16×16 frame MCU covers 16×16
			// pixels.
			if (scan.componentCount == 1) {
				for (id = 0; id < componentCount; ++id) if (scan.inScan[id]) break;
				mcuWidth  = frameMcuWidth  / components[id].horizontalSampling;
				mcuHeight = frameMcuHeight / components[id].verticalSampling;
			}
			else {
				mcuWidth  = frameMcuWidth;
				mcuHeight = frameMcuHeight;
			}

			for (int blockY = 0; blockY < height; blockY += mcuHeight) {
				for (int blockX = 0; blockX < width; blockX += mcuWidth) {

					if (restartInterval > 0 && restartsLeft == 0) {
						int j = ReadMarker ();
						if (j != expectedRestart) { return; }
						if (++expectedRestart == 216) { expectedRestart = 208; }
						ResetScanState ();
					}

					for (id = 0; id < componentCount; id++) {
						if (scan.inScan[id]) {
							int _mcuWidth = components[id].horizontalSampling;
							int _mcuHeight = components[id].verticalSampling;
							int blockW = frameMcuWidth / _mcuWidth;
							int blockH = frameMcuHeight / _mcuHeight;
							int blockH1 = blockH >> 3;

							for (int y = 0; y < mcuHeight; y += blockH) {
								for (int x = 0; x < mcuWidth; x += blockW) {
									int[] _block = planes[id];
									// Coefficients are parked at the block's top-left corner in
									// the plane: 8 values per row, with rows spaced by the
									// vertical scale factor. TransformPlanes reads them back from
									// the same spots.
									int k = (blockY + y) * paddedWidth + (blockX + x);
									for (int i = 0, m = 0; i < 8; i++, k += paddedWidth * blockH1) {
										coefficients[m + 0] = _block[k + 0];
										coefficients[m + 1] = _block[k + 1];
										coefficients[m + 2] = _block[k + 2];
										coefficients[m + 3] = _block[k + 3];
										coefficients[m + 4] = _block[k + 4];
										coefficients[m + 5] = _block[k + 5];
										coefficients[m + 6] = _block[k + 6];
										coefficients[m + 7] = _block[k + 7];
										m += 8;
									}

									// The block is handed over with its current coefficients. The
									// baseline decoder clears them, and the progressive decoder
									// adds to them.
									if (progressive) {
										if (!DecodeProgressiveBlock (dcTables[scan.dcTableIndex[id]], acTables[scan.acTableIndex[id]], ref components[id].dcPredictor, coefficients)) { return; }
									}
									else {
										if (!DecodeBlock (dcTables[scan.dcTableIndex[id]], acTables[scan.acTableIndex[id]], ref components[id].dcPredictor, coefficients)) { return; }
									}

									_block = planes[id];
									k = (blockY + y) * paddedWidth + (blockX + x);
									for (int i = 0, m = 0; i < 8; i++, k += paddedWidth * blockH1) {
										_block[k + 0] = coefficients[m + 0];
										_block[k + 1] = coefficients[m + 1];
										_block[k + 2] = coefficients[m + 2];
										_block[k + 3] = coefficients[m + 3];
										_block[k + 4] = coefficients[m + 4];
										_block[k + 5] = coefficients[m + 5];
										_block[k + 6] = coefficients[m + 6];
										_block[k + 7] = coefficients[m + 7];
										m += 8;
									}
								}
							}
						}
					}
					restartsLeft--;
				}
			}
		}

		/// <summary>
		/// Decodes one baseline block: a DC difference added to the component's running predictor,
		/// then run/size AC symbols placed through zigZag. Coefficients stay in natural order, not
		/// dequantized. Returns false when the bits run out or a code is not found, which the
		/// helpers signal with 9999.
		/// </summary>
		bool DecodeBlock (JpegHuffmanTable dcTable, JpegHuffmanTable acTable, ref int predictor, int[] block) {
			int a;
			int m = DecodeHuffman (dcTable);
			if (m == 9999) { return false; }
			if (m > 0) {
				m = ReceiveExtend (m);
				if (m == 9999) { return false; }
			}
			else { m = 0; }
			// The DC value is the previous block's DC for this component plus the decoded
			// difference; the predictor is updated through the ref parameter.
			block[0] = (predictor += m);

			int k;
			for (k = 1; k < 64; k++) { block[k] = 0; }
			k = 1;

			while (k < 64) {
				a = 0;
				int n;
				// Symbol 240 means sixteen zeros. Up to three of them in a row are folded into the
				// run before the next symbol is handled; symbol 0 ends the block.
				for (n = DecodeHuffman (acTable); n == 240 && a < 16 * 3; a += 16, n =  DecodeHuffman (acTable)) ;
				if (n == 9999) { return false; }
				if (n == 0) { break; }

				a += (n >> 4) & 15;
				m = n & 15;
				m = ReceiveExtend (m);
				if (m == 9999) { return false; }

				// The high nibble of the symbol is the zero-run length and the low nibble is the
				// bit size of the value. A run that would pass index 63 places nothing.
				k += a;
				if (k < 64) {
					int z = zigZag[k++];
					block[z] = m;
				}
			}
			return true;
		}

		/// <summary>
		/// Decodes one block of a progressive scan covering coefficients spectralStart to
		/// spectralEnd. Values are added shifted left by approximationLow. Coefficients that are
		/// already nonzero from earlier scans get one correction bit each time the walk passes
		/// them.
		/// </summary>
		bool DecodeProgressiveBlock (JpegHuffmanTable dcTable, JpegHuffmanTable acTable, ref int predictor, int[] block) {
			int dcValue;
			int m, k, i;
			int a = scan.spectralStart;

			// Handles the DC coefficient. The first pass decodes a difference against the
			// predictor; a refinement pass reads one extra bit.
			if (a == 0) {
				if (scan.approximationHigh == 0) {
					m = DecodeHuffman (dcTable);
					if (m == 9999) { return false; }
					if (m > 0) {
						m = ReceiveExtend (m);
						if (m == 9999) { return false; }
					}
					else { m = 0; }
					dcValue = (predictor += m);
				}
				else {
					k = ReadBit ();
					if (k == -1) { return false; }
					dcValue = k;
				}
				block[0] += dcValue << scan.approximationLow;
				a++;
			}

			if (scan.spectralEnd == 0) {
				return true;
			}

			// This block falls inside an end-of-band run, so it gets no new values, only
			// correction bits for its nonzero coefficients.
			if (eobRun > 0) {
				for (; a <= scan.spectralEnd; a++) {
					int z = zigZag[a];
					if (block[z] != 0) {
						k = ReadBit ();
						if (k == -1) { return false; }
						if (k != 0) {
							block[z] += (block[z] > 0 ? 1 : -1) << scan.approximationLow;
						}
					}
				}
				eobRun--;
				return true;
			}

			while (a <= scan.spectralEnd) {
				int r = DecodeHuffman (acTable);
				if (r == 9999) { return false; }
				// Sixteen zero coefficients are skipped. Nonzero ones met on the way take a
				// correction bit and do not count toward the sixteen.
				if (r == 240) {
					for (int l = 0; l < 16;) {
						int z = zigZag[a++];
						if (block[z] == 0) { l++; }
						else {
							k = ReadBit ();
							if (k == -1) { return false; }
							if (k != 0) {
								block[z] += (block[z] > 0 ? 1 : -1) << scan.approximationLow;
							}
						}
					}
				}
				else if ((r & 15) == 0) {
					int z = r >> 4;
					eobRun = 0;
					for (int l = 0; l < z; l++) {
						k = ReadBit ();
						if (k == -1) { return false; }
						eobRun <<= 1;
						eobRun |= k;
					}
					eobRun += 1 << z;

					for (; a <= scan.spectralEnd; a++) {
						z = zigZag[a];
						if (block[z] != 0) {
							k = ReadBit ();
							if (k == -1) { return false; }
							if (k != 0) {
								block[z] += (block[z] > 0 ? 1 : -1) << scan.approximationLow;
							}
						}
					}
					eobRun--;
					break;
				}
				else {
					// Skips run zero coefficients, refining nonzero ones along the way, then
					// places the new value in the next zero position.
					int run = (r >> 4) & 15;
					int t = r & 15;
					i = ReceiveExtend (t);
					if (i == 9999) { return false; }

					int z;
					int l = 0;
					do {
						z = zigZag[a++];
						while (block[z] != 0) {
							k = ReadBit ();
							if (k == -1) { return false; }
							if (k != 0) { block[z] += (block[z] > 0 ? 1 : -1) << scan.approximationLow; }
							z = zigZag[a++];
						}
						l++;
					}
					while (l <= run);

					block[z] = i << scan.approximationLow;
				}
			}
			return true;
		}

		/// <summary>
		/// Turns the parked coefficients of each MCU into pixels in place, upsampling where needed,
		/// then colour-converts that MCU. Each block's coefficients are read out before its pixel
		/// area is overwritten.
		/// </summary>
		void TransformPlanes() {
			int[] coefficients = new int[64];
			int[] blockA = new int[64];

			for (int b = 0; b < paddedHeight; b += frameMcuHeight) {
				for (int a = 0; a < paddedWidth; a += frameMcuWidth) {
					int R, G, B;
					int Y, U, V;

					for (int h = 0; h < componentCount; h++) {
						int k, i;
						short[] _quantumTable = quantTables[components[h].quantTableIndex];
						int _HorizScaleFactor = components[h].horizontalSampling;
						int _VertScaleFactor = components[h].verticalSampling;
						int kx = frameMcuWidth / _HorizScaleFactor;
						int ky = frameMcuHeight / _VertScaleFactor;
						int kx1 = kx >> 3;
						int ky1 = ky >> 3;
						for (int y = 0; y < frameMcuHeight; y += ky) {
							for (int x = 0; x < frameMcuWidth; x += kx) {
								int[] _block = planes[h];
								// Uses the same parked layout DecodeScan wrote: 8 values per row,
								// with rows ky1 plane rows apart.
								int m = (b + y) * paddedWidth + (a + x);
								for (i = 0, k = 0; i < 8; i++, m += paddedWidth * ky1) {
									coefficients[k + 0] = _block[m + 0];
									coefficients[k + 1] = _block[m + 1];
									coefficients[k + 2] = _block[m + 2];
									coefficients[k + 3] = _block[m + 3];
									coefficients[k + 4] = _block[m + 4];
									coefficients[k + 5] = _block[m + 5];
									coefficients[k + 6] = _block[m + 6];
									coefficients[k + 7] = _block[m + 7];
									k += 8;
								}
								InverseTransform (_quantumTable, coefficients, blockA);

								_block = planes[h];
								m = (b + y) * paddedWidth + (a + x);
								if (kx1 == 1 && ky1 == 1) {
									for (int j = 0, n = 0; j < 8; j++, m += paddedWidth, n += 8) {
										_block[m + 0] = blockA[n + 0] & 255;
										_block[m + 1] = blockA[n + 1] & 255;
										_block[m + 2] = blockA[n + 2] & 255;
										_block[m + 3] = blockA[n + 3] & 255;
										_block[m + 4] = blockA[n + 4] & 255;
										_block[m + 5] = blockA[n + 5] & 255;
										_block[m + 6] = blockA[n + 6] & 255;
										_block[m + 7] = blockA[n + 7] & 255;
									}
								}
								else if (kx1 == 2 && ky1 == 2) {
									int m1 = m + paddedWidth;
									for (int j = 0, n = 0; j < 16; j += 2, m += paddedWidth * 2, m1 += paddedWidth * 2, n += 8) {
										_block[m + 0] = _block[m + 1] = _block[m1 + 0] = _block[m1 + 1] = blockA[n + 0] & 255;
										_block[m + 2] = _block[m + 3] = _block[m1 + 2] = _block[m1 + 3] = blockA[n + 1] & 255;
										_block[m + 4] = _block[m + 5] = _block[m1 + 4] = _block[m1 + 5] = blockA[n + 2] & 255;
										_block[m + 6] = _block[m + 7] = _block[m1 + 6] = _block[m1 + 7] = blockA[n + 3] & 255;
										_block[m + 8] = _block[m + 9] = _block[m1 + 8] = _block[m1 + 9] = blockA[n + 4] & 255;
										_block[m + 10] = _block[m + 11] = _block[m1 + 10] = _block[m1 + 11] = blockA[n + 5] & 255;
										_block[m + 12] = _block[m + 13] = _block[m1 + 12] = _block[m1 + 13] = blockA[n + 6] & 255;
										_block[m + 14] = _block[m + 15] = _block[m1 + 14] = _block[m1 + 15] = blockA[n + 7] & 255;
									}
								}
								else {
									int n = 0;
									for (int j = 0, o = 0; j < 8; j++, o += ky1) {
										for (int l = 0, p = 0; l < 8; l++, p += kx1) {
											int m1 = m + p;
											for (i = 0; i < ky1; ++i) {
												for (k = 0; k < kx1; ++k) {
													_block[m1 + k] = blockA[n] & 255;
												}
												m1 += paddedWidth;
											}
											n++;
										}
										m += paddedWidth * ky1;
									}
								}
							}
						}
					}

					// Runs after all components of this MCU have become pixels, using the same
					// fixed-point formula as DecodeRowBand.
					if (colorTransform != 0) {
						if (componentCount == 3) {
							for (int y = 0; y < frameMcuHeight; y ++) {
								int[] _block0 = planes[0];
								int Y_offset = (b + y) * paddedWidth + a;
								int[] _block1 = planes[1];
								int U_offset = (b + y) * paddedWidth + a;
								int[] _block2 = planes[2];
								int V_offset = (b + y) * paddedWidth + a;
								for (int x = 0; x < frameMcuWidth; x++) {
									Y = _block0[Y_offset];
									U = _block1[U_offset] - 128;
									V = _block2[V_offset] - 128;
									R = ((Y << 16) +       0 * U + crToR    * V + 32768) >> 16;   _block0[Y_offset++] = clampTable[clampOffset + R];
									G = ((Y << 16) + cbToG * U + crToG * V + 32768) >> 16; _block1[U_offset++] = clampTable[clampOffset + G];
									B = ((Y << 16) + cbToB * U +       0 * V + 32768) >> 16; _block2[V_offset++] = clampTable[clampOffset + B];
								}
							}
						}
						else if (componentCount == 4) {
							for (int y = 0; y < frameMcuHeight; y ++) {
								int[] _block0 = planes[0];
								int Y_offset = (b + y) * paddedWidth + a;
								int[] _block1 = planes[1];
								int U_offset = (b + y) * paddedWidth + a;
								int[] _block2 = planes[2];
								int V_offset = (b + y) * paddedWidth + a;
								for (int x = 0; x < frameMcuWidth; x++) {
									Y = _block0[Y_offset];
									U = _block1[U_offset] - 128;
									V = _block2[V_offset] - 128;
									R = ((Y << 16) +       0 * U + crToR    * V + 32768) >> 16;   _block0[Y_offset++] = 255 - clampTable[clampOffset + R];
									G = ((Y << 16) + cbToG * U + crToG * V + 32768) >> 16; _block1[U_offset++] = 255 - clampTable[clampOffset + G];
									B = ((Y << 16) + cbToB * U +       0 * V + 32768) >> 16; _block2[V_offset++] = 255 - clampTable[clampOffset + B];
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Dequantizes block in place, runs a fixed-point 8-point transform over rows and then
		/// columns, and writes level-shifted, clamped samples to output. block is overwritten along
		/// the way.
		/// </summary>
		void InverseTransform (short[] table, int[] block, int[] output) {
			int a, b, c, d, e, f, g, h, i, j;

			// Quantization tables are stored in natural order by ReadQuantizationTables, so they
			// line up with the coefficients index for index.
			for (j = 0; j < 64; j++) { block[j] *= table[j]; }

			for (j = 0; j < 64; j += 8) {
				// A row with only a DC term has the same value at all 8 positions, so the
				// butterflies are skipped.
				if (block[j + 1] == 0 && block[j + 2] == 0 && block[j + 3] == 0 && block[j + 4] == 0 &&
					block[j + 5] == 0 && block[j + 6] == 0 && block[j + 7] == 0) {
					int v = (sqrt2 * block[j] + 512) >> 10;
					block[j + 0] = v;
					block[j + 1] = v;
					block[j + 2] = v;
					block[j + 3] = v;
					block[j + 4] = v;
					block[j + 5] = v;
					block[j + 6] = v;
					block[j + 7] = v;
				}
				else {
					a = (sqrt2  * block[j + 0] + 128) >> 8;
					b = (sqrt2  * block[j + 4] + 128) >> 8;
					c = block[j + 2];
					d = block[j + 6];

					e = (sqrtHalf * (block[j + 1] - block[j + 7]) + 128) >> 8;
					h = (sqrtHalf * (block[j + 1] + block[j + 7]) + 128) >> 8;
					f = block[j + 3] << 4;
					g = block[j + 5] << 4;

					i = (a - b + 1) >> 1; a = (a + b + 1) >> 1; b = i;
					i = (c * sin6 + d * cos6 + 128) >> 8; c = (c * cos6 - d * sin6 + 128) >> 8; d = i;
					i = (e - g + 1) >> 1; e = (e + g + 1) >> 1; g = i;
					i = (h + f + 1) >> 1; f = (h - f + 1) >> 1; h = i;
					i = (a - d + 1) >> 1; a = (a + d + 1) >> 1; d = i;
					i = (b - c + 1) >> 1; b = (b + c + 1) >> 1; c = i;
					i = (e * sin3 + h * cos3 + 2048) >> 12; e = (e * cos3 - h * sin3 + 2048) >> 12; h = i;
					i = (f * sin1 + g * cos1 + 2048) >> 12; f = (f * cos1 - g * sin1 + 2048) >> 12; g = i;

					block[j + 0] = a + h;
					block[j + 7] = a - h;
					block[j + 1] = b + g;
					block[j + 6] = b - g;
					block[j + 2] = c + f;
					block[j + 5] = c - f;
					block[j + 3] = d + e;
					block[j + 4] = d - e;
				}
			}

			// The column pass uses larger shifts, which removes the scaling the row pass kept for
			// precision.
			for (j = 0; j < 8; j++) {
				if (	block[j + 8] == 0 && block[j + 16] == 0 && block[j + 24] == 0 && block[j + 32] == 0 &&
						block[j + 40] == 0 && block[j + 48] == 0 && block[j + 56] == 0) {
					int v = (sqrt2 * block[j] + 8192) >> 14;
					block[j + 0] = v;
					block[j + 8] = v;
					block[j + 16] = v;
					block[j + 24] = v;
					block[j + 32] = v;
					block[j + 40] = v;
					block[j + 48] = v;
					block[j + 56] = v;
				}
				else {
					a = (sqrt2  * block[j +  0] + 2048) >> 12;
					b = (sqrt2  * block[j + 32] + 2048) >> 12;
					c = block[j + 16];
					d = block[j + 48];

					e = (sqrtHalf * (block[j + 8] - block[j + 56]) + 2048) >> 12;
					h = (sqrtHalf * (block[j + 8] + block[j + 56]) + 2048) >> 12;
					f = block[j + 24];
					g = block[j + 40];

					i = (a - b + 1) >> 1; a = (a + b + 1) >> 1; b = i;
					i = (c * sin6 + d * cos6 + 2048) >> 12; c = (c * cos6 - d * sin6 + 2048) >> 12; d = i;
					i = (e - g + 1) >> 1; e = (e + g + 1) >> 1; g = i;
					i = (h + f + 1) >> 1; f = (h - f + 1) >> 1; h = i;
					i = (a - d + 1) >> 1; a = (a + d + 1) >> 1; d = i;
					i = (b - c + 1) >> 1; b = (b + c + 1) >> 1; c = i;
					i = (e * sin3 + h * cos3 + 2048) >> 12; e = (e * cos3 - h * sin3 + 2048) >> 12; h = i;
					i = (f * sin1 + g * cos1 + 2048) >> 12; f = (f * cos1 - g * sin1 + 2048) >> 12; g = i;

					block[j +  0] = a + h;
					block[j + 56] = a - h;
					block[j +  8] = b + g;
					block[j + 48] = b - g;
					block[j + 16] = c + f;
					block[j + 40] = c - f;
					block[j + 24] = d + e;
					block[j + 32] = d - e;
				}
			}

			// (value + 8) >> 4 removes the remaining scale, and the extra 128 re-centres samples
			// on 128 before clamping. An index outside the table leaves that output entry
			// unchanged.
			for (j = 0; j < 64; ++j) {
				int k = 128 + 256 + ((block[j] + 8) >> 4);
				if (k >= 0 && k < clampTable.Length) {
					output[j] = clampTable[k];
				}
			}
		}

		/// <summary>
		/// Reads a canonical Huffman code one bit at a time, up to 16 bits. For example, with no
		/// 1-bit codes and one 2-bit code, bits 00 match firstCode[2] = 0 and return
		/// symbols[firstSymbol[2]]. Returns 9999 when the bits run out or no code matches.
		/// </summary>
		int DecodeHuffman (JpegHuffmanTable table) {
			short bits = 0;
			int i;
			int code = 0;
			do {
				i = ReadBit ();
				if (i == -1) { return 9999; }
				bits = unchecked((short)((bits << 1) + i));
				code++;
				if (bits - table.firstCode[code] < table.codeCount[code]) {
					bits -= table.firstCode[code];
					return table.symbols[table.firstSymbol[code] + bits];
				}
			}
			while (code < 16);
			return 9999;
		}

		/// <summary>
		/// Reads length bits as a value with a sign. A leading 0 means negative; for example,
		/// length 3 with bits 010 = 2 is below 4, so it gives 2 - 7 = -5, while 110 gives 6.
		/// </summary>
		int ReceiveExtend (int length) {
			int i;
			int bit;
			int j = 0;

			for (i = 0; i < length; ++i) {
				bit = ReadBit ();
				if (bit == -1) { return 9999; }
				j = (j << 1) + bit;
			}

			if (j < (1 << (length - 1))) {
				j -= (1 << length) - 1;
			}
			return j;
		}

		/// <summary>
		/// Returns the next entropy-coded bit, most significant first, or -1 at the end of the
		/// stream. A 0xFF byte counts as data only when a 0 byte follows it, after any fill 0xFF
		/// bytes; anything else is a marker, which ends the data.
		/// </summary>
		int ReadBit () {
			int result;
			if (bitCount == 0) {
				int x = ReadByte ();
				if (x == -1) { return -1; }
				if (x == 255) {
					int y = ReadByte ();
					while (y == 255) { y = ReadByte (); }
					if (y != 0) { return -1; }
				}

				bitBuffer = x;
				bitCount = 8;
			}

			result = (bitBuffer >> (bitCount - 1)) & 1;
			bitCount--;

			return result;
		}

		/// <summary>
		/// Reads segments until a scan header has been read, which returns true. It returns false
		/// at the end marker, on any segment that fails to parse, or on an unknown code below 224.
		/// </summary>
		internal bool ReadMarkers () {
			bool activeEntry = false;
			int code = 0;

			while (!activeEntry) {
				code = ReadMarker ();
				switch (code) {
				case 192:
				case 193:
					if (!ReadBaselineFrame ()) { return false; }
					break;
				case 194:
					if (!ReadProgressiveFrame ()) { return false; }
					break;
				case 196:
					if (!ReadHuffmanTables ()) { return false; }
					break;
				case 219:
					if (!ReadQuantizationTables ()) { return false; }
					break;
				case 218:
					if (!ReadScanHeader ()) { return false; }
					activeEntry = true;
					break;
				case 221:
					if (!ReadRestartInterval ()) { return false; }
					break;
				case 224:
					if (!ReadJfifSegment ()) { return false; }
					break;
				case 225:
					ReadExifSegment ();
					break;
				case 238:
					if (!ReadAdobeSegment ()) { return false; }
					break;
				case 217:
					return false;
				case 216:
					break;
				default:
					// Unknown codes from 224 up are skipped by their length word, which counts its
					// own two bytes.
					if (code >= 224) {
						for (int i = ReadWord () - 2, j = 0; j < i; j++) { ReadByte (); }
					}
					else { return false; }
					break;
				}
			}
			return true;
		}

		/// <summary>
		/// Reads the frame header: precision, height, width, and one id, sampling byte and table
		/// index per component. Only 8-bit precision and 1 to 4 components are accepted.
		/// </summary>
		bool ReadBaselineFrame () {
			ReadWord ();
			int P = ReadByte ();
			height = ReadWord ();
			width = ReadWord ();
			componentCount = ReadByte ();
			if (componentCount <= 0 || componentCount > 4) {
				componentCount = 0;
				return false;
			}
			if (P != 8) { return false; }
			if (height < 0 || width < 0) { return false; }

			for (int k = 0; k < componentCount; k++) {
				components[k] = new JpegComponent();
				components[k].id = ReadByte ();
				int b = ReadByte ();
				components[k].horizontalSampling = (b >> 4) & 15;
				components[k].verticalSampling = b & 15;
				components[k].quantTableIndex = ReadByte ();
				if (!HasValidSampling (components[k])) { return false; }
			}
			progressive = false;
			return true;
		}

		bool ReadProgressiveFrame () {
			ReadWord ();
			int P = ReadByte ();
			height = ReadWord ();
			width = ReadWord ();
			componentCount = ReadByte ();
			if (componentCount <= 0 || componentCount > 4) {
				componentCount = 0;
				return false;
			}
			if (P != 8) { return false; }
			if (height < 0 || width < 0) { return false; }

			for (int l = 0; l < componentCount; l++) {
				components[l] = new JpegComponent();
				components[l].id = ReadByte ();
				int b = ReadByte ();
				components[l].horizontalSampling = (b >> 4) & 15;
				components[l].verticalSampling = b & 15;
				components[l].quantTableIndex = ReadByte ();
				if (!HasValidSampling (components[l])) { return false; }
			}
			progressive = true;
			return true;
		}

		static bool HasValidSampling (JpegComponent component) {
			return component.horizontalSampling >= 1 && component.horizontalSampling <= 4 &&
				   component.verticalSampling >= 1 && component.verticalSampling <= 4 &&
				   component.quantTableIndex >= 0 && component.quantTableIndex < 4;
		}

		/// <summary>
		/// Reads a scan header and marks which frame components it includes. It also sets each
		/// included component's Huffman table indices and the spectral and approximation fields the
		/// progressive decoder uses.
		/// </summary>
		bool ReadScanHeader () {
			int i;
			int l = ReadWord () - 2;
			scan.componentCount = ReadByte ();
			if (scan.componentCount <= 0 || scan.componentCount > 4) {
				scan.componentCount = 0;
				return false;
			}
			l--;
			// After the count byte, the segment must hold two bytes per component plus three more;
			// for example, 3 components need 9 bytes.
			if (l != (2 * scan.componentCount + 3)) { return false; }
			allComponentsInScan = (scan.componentCount == componentCount);

			for (i = 0; i < componentCount; i++) { scan.inScan[i] = false; }

			for (int h = 0; h < scan.componentCount; h++) {
				int j = ReadByte ();// Csk

				// If selectors come in frame order the match is immediate; otherwise the frame
				// components are searched, and an unknown selector rejects the scan.
				if (h < componentCount && j == components[h].id) { i = h; }
				else {
					for (i = 0; i < componentCount; i++) {
						if (j == components[i].id) { break; }
					}
					if (i == componentCount) { return false; }
				}
				scan.inScan[i] = true;

				int g = ReadByte ();
				scan.dcTableIndex[i] = (g >> 4) & 15;
				scan.acTableIndex[i] = g & 15;
				if (scan.dcTableIndex[i] >= 4 || scan.acTableIndex[i] >= 4) { return false; }
			}
			scan.spectralStart = ReadByte ();
			scan.spectralEnd = ReadByte ();
			if (scan.spectralStart < 0 || scan.spectralEnd > 63 || scan.spectralStart > scan.spectralEnd) { return false; }
			int c = ReadByte ();
			scan.approximationHigh = (c >> 4) & 15;
			scan.approximationLow = c & 15;
			return true;
		}

		/// <summary>
		/// Each table has a flag nibble, 0 for 8-bit or 1 for 16-bit entries, and a table index
		/// below 4. Entries arrive in zigzag order and are stored in natural order.
		/// </summary>
		bool ReadQuantizationTables () {
			int l = ReadWord () - 2;
			while (l > 0) {
				int tq = ReadByte (); // Pq+Tq
				int Pq = (tq >> 4) & 15;
				tq &= 15;
				if (Pq > 1 || tq >= 4) { return false; }
				if (tq == quantTableCount) { quantTableCount = tq + 1; }

				for (int i = 0; i < 64; i++) {
					if (Pq != 0) { quantTables[tq][zigZag[i]] = unchecked((short)ReadWord ()); }
					else { quantTables[tq][zigZag[i]] = unchecked((short)ReadByte ()); }
				}

				// A 16-bit table takes 1 + 128 bytes and an 8-bit table takes 1 + 64, so several
				// tables in one segment are read in turn.
				if (Pq != 0) { l -= 65 + 64; }
				else { l -= 1 + 64; }
			}
			return true;
		}

		/// <summary>
		/// Bit 4 of the class byte selects an AC table, otherwise DC. For each code length 1–16 the
		/// method records the first code, the count and the first symbol index, then reads the
		/// symbols.
		/// </summary>
		bool ReadHuffmanTables () {
			int Xq, Wq;
			int Uq;
			JpegHuffmanTable huffmanTable;

			int length = ReadWord () - 2;
			while (length > 0) {
				int komp;
				komp = ReadByte ();
				length--;
				if ((komp & 15) >= 4) { return false; }

				if ((komp & 16) != 0) {
					komp &= 15;
					if (komp >= acTableCount) { acTableCount = komp + 1; }
					huffmanTable = acTables[komp];
				}
				else {
					komp &= 15;
					if (komp >= dcTableCount) { dcTableCount = komp + 1; }
					huffmanTable = dcTables[komp];
				}

				Xq = 0;
				Wq = 0;
				for (int i = 1; i <= 16; i++) {
					Uq = ReadByte ();
					huffmanTable.firstSymbol[i] = Xq;
					huffmanTable.firstCode[i] = unchecked((short)Wq);
					huffmanTable.codeCount[i] = unchecked((short)Uq);
					Xq += Uq;
					// Canonical codes: the next length starts at (first code + count) << 1. For
					// example, one 2-bit code starting at 0 makes the 3-bit codes start at 2.
					Wq = unchecked((short)((Wq + Uq) << 1));
				}
				length -= 16;
				if (Xq > 256) { return false; }

				for (int i = 0; i < Xq; i++) {
					huffmanTable.symbols[i] = ReadByte ();
				}
				length -= Xq;
			}
			return true;
		}

		/// <summary>
		/// The restart segment must have length 4; its word value becomes restartInterval.
		/// </summary>
		bool ReadRestartInterval () {
			int cr = ReadWord ();
			if (cr != 4) { return false; }
			restartInterval = ReadWord ();
			return true;
		}

		/// <summary>
		/// Sets hasJfif when the first five payload bytes are the JFIF tag with a terminating zero
		/// byte, and skips the rest of the segment.
		/// </summary>
		bool ReadJfifSegment () {
			int i, trm;
			char[] str = new char[5];

			trm = ReadWord ();
			trm -= 2;
			if (trm >= 5) {
				for (i = 0; i < 5; i++) {
					int r = ReadByte ();
					if (r == -1) { return false; }
					str[i] = (char)r;
				}
				trm -= 5;
				if (str[0] == 'J' && str[1] == 'F' && str[2] == 'I' && str[3] == 'F' && str[4] == '\0') { hasJfif = true; }
			}

			while (trm > 0) {
				int r = ReadByte ();
				if (r == -1) { return false; }
				trm--;
			}
			return true;
		}

		/// <summary>
		/// Accepts the segment only if its first 12 payload bytes contain the text Adobe. The 12th
		/// byte becomes colorTransform, which overrides the inference in Decode.
		/// </summary>
		bool ReadAdobeSegment () {
			int length;
			int i;
			char[] adobe = new char[12];

			length = ReadWord ();
			if (length < 14) { return false; }

			for (i = 0; i < 12; i++) {
				int r = ReadByte ();
				if (r == -1) { return false; }
				adobe[i] = (char)r;
			}

			if (new string (adobe).IndexOf ("Adobe") == -1) { return false; }
			colorTransform = adobe[11];
			hasAdobe = true;

			for (i = 14; i < length; i++) {
				if (ReadByte () == -1) { return false; }
			}
			return true;
		}

		/// <summary>
		/// Reads the whole segment into memory. If it starts with the expected four-byte signature
		/// and a zero word, a TIFF-style reader parses it, and an orientation entry in the first
		/// directory sets orientation.
		/// </summary>
		void ReadExifSegment () {
			byte[] buffer = new byte[64];
			int _chunkLength = PdfNumberReader.ReadUShort (source, buffer);
			byte[] _data = new byte[_chunkLength - 2];
			source.Read (_data, 0, _data.Length);
			MemoryStream _stream = new MemoryStream (_data);
			_stream.Read (buffer, 0, 4);
			if (buffer[0] != 0x45 || buffer[1] != 0x78 || buffer[2] != 0x69 || buffer[3] != 0x66) { return; }
			if (PdfNumberReader.ReadUShort (_stream, buffer) != 0) { return; }
			long _offset = _stream.Position;
			ExifTiffReader _reader = new ExifTiffReader ();
			_reader.Read (_stream, _offset, false, false);
			TiffDirectoryEntry _orientation = null;
			if (_reader.Directories[0].Entries.TryGetValue (TiffTagNumber.Orientation, out _orientation)) {
				orientation = (int)_orientation.ValueOffset;
			}
		}

		bool ReadEndOfImage () {
			int j = ReadMarker ();
			if (j != 217) { return false; }
			return true;
		}

		/// <summary>
		/// Skips to the next 0xFF, then past any fill 0xFF bytes. It retries when the next byte is
		/// 0, because that pair is stuffed data. Returns the marker code, or -1 at the end of the
		/// stream.
		/// </summary>
		int ReadMarker () {
			int i;
			do {
				do {
					i = ReadByte ();
				}
				while (i != 255 && i != -1);

				do {
					i = ReadByte ();
				}
				while (i == 255);
			}
			while (i == 0);
			return i;
		}

		/// <summary>
		/// Big-endian 16-bit read; for example, bytes 0x01 0x2C give 300. Returns -1 if either byte
		/// is missing.
		/// </summary>
		int ReadWord () {
			int p, b;

			p = ReadByte ();
			if (p == -1) { return -1; }

			b = ReadByte ();
			if (b == -1) { return -1; }

			return (p << 8) + b;
		}

		int ReadByte () {
			return source.ReadByte ();
		}
	}
}
