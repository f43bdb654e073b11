/*
 * Writes a PNG image from raw samples read off a PdfStream. Encode emits the signature, then a
 * header chunk built by CreateHeader, an optional palette chunk, one compressed data chunk from
 * WriteImageData, and an empty end chunk. CreateHeader works out the number of components per
 * pixel, and WriteImageData uses that count to size each row, so the header has to be built first.
 */
namespace Mivoza.Pdf.Imaging.Png
{
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Pcl;
    using Mivoza.Pdf.Graphics;
    using System.IO;
    using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PngEncoder : ImageEncoder
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PngEncoder(int width, int height, PdfStream input)
			: base(width, height, input)
		{
			// Each sample defaults to one byte. CreateHeader writes this value into the header,
			// and WriteImageData uses it to size each row.
			bitsPerComponent = 8;
		}

		#region Private variables

		private static readonly byte[] png_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		/// <summary>
		/// When this is set, the header gets color type 3 and these bytes become the palette chunk
		/// body unchanged.
		/// </summary>
		private byte[] _palette;
		private PdfColorSpaceType _colorSpaceType;

		#endregion

		#region Public properties

		internal byte[] Palette
		{
			get
			{
				return _palette;
			}
			set
			{
				_palette = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfColorSpaceType ColorSpaceType
		{
			get
			{
				return _colorSpaceType;
			}
			set
			{
				_colorSpaceType = value;
			}
		}

		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Encode(Stream outputStream)
		{
			outputStream.Write(PngEncoder.png_signature, 0, PngEncoder.png_signature.Length);

			int components = 1;
			// CreateHeader overwrites components, and the value it leaves sets the row width in
			// WriteImageData.
			byte[] headerData = CreateHeader(ref components);
			
			WriteChunk(outputStream, "IHDR", headerData);

			if (_palette != null)
			{
				WriteChunk(outputStream, "PLTE", _palette);
			}
			
			WriteImageData(outputStream, components);

			WriteChunk(outputStream, "IEND", null);
		}

		// write block and computer crc
		private void WriteChunk(Stream theOutputStream, string type, byte[] body)
		{
			// A null body gives a zero-length chunk, as used for the end chunk.
			int length = (body == null) ? 0 : body.Length;

			// The length is written big-endian, most significant byte first.
			theOutputStream.WriteByte((byte)((length >> 24) & 0xFF));
			theOutputStream.WriteByte((byte)((length >> 16) & 0xFF));
			theOutputStream.WriteByte((byte)((length >> 8) & 0xFF));
			theOutputStream.WriteByte((byte)((length) & 0xFF));

			byte[] typeBytes = WinAnsiEncoding.Instance.GetBytes(type);
			theOutputStream.Write(typeBytes, 0, typeBytes.Length);

			if (body != null)
			{
                theOutputStream.Write(body, 0, body.Length);
            }
			// The checksum covers the type and the body but not the length field.
			Crc32 crc = new Crc32();
			crc.Update(typeBytes, 0, typeBytes.Length);
			
			if (body != null)
			{
				crc.Update(body, 0, body.Length);
			}

			int checksum = crc.Value;

			theOutputStream.WriteByte((byte)((checksum >> 24) & 0xFF));
			theOutputStream.WriteByte((byte)((checksum >> 16) & 0xFF));
			theOutputStream.WriteByte((byte)((checksum >> 8) & 0xFF));
			theOutputStream.WriteByte((byte)((checksum) & 0xFF));
		}

		private void WriteImageData(Stream theOutputStream, int bytesPerPixel)
		{
			// This buffer is used only to re-read the compressed data for the checksum.
			byte[] buffer = new byte[65536];
			PdfBlockStream data = new PdfBlockStream();
			// The row size rounds bits up to whole bytes. For 10 pixels with 3 components at 8
			// bits, that is 240 bits, and (240+7)/8 = 30. For 10 pixels with one 1-bit component,
			// (10+7)/8 = 2.
			int bytesPerRow = ((width * bytesPerPixel * bitsPerComponent) + 7) / 8;
			byte[] previousRow = new byte[bytesPerRow];
			int row;

			for (row = 0; row < height; ++row)
			{
				// A leading zero byte selects no filter, so each row's raw samples follow
				// unchanged.
				data.WriteByte(0);
				input.Read(previousRow, 0, previousRow.Length);
				data.Write(previousRow, 0, previousRow.Length);
			}

			// All rows are compressed together into a single data chunk.
			data = StreamFilters.FlateEncode(data);
			long length = data.Length;

			theOutputStream.WriteByte((byte)((length >> 24) & 0xFF));
			theOutputStream.WriteByte((byte)((length >> 16) & 0xFF));
			theOutputStream.WriteByte((byte)((length >> 8) & 0xFF));
			theOutputStream.WriteByte((byte)((length) & 0xFF));

			// The chunk is written inline here, so the compressed stream goes straight to the
			// output instead of being passed as a byte array.
			byte[] typeBytes = new byte[] { 73, 68, 65, 84 };
			theOutputStream.Write(typeBytes, 0, typeBytes.Length);
			data.WriteTo(theOutputStream);

			Crc32 crc = new Crc32();
			crc.Update(typeBytes, 0, typeBytes.Length);
			// Reading from the start makes the checksum cover the whole compressed body.
			data.Position = 0;

			int read;

			while ((read = data.Read(buffer, 0, buffer.Length)) > 0)
			{
				crc.Update(buffer, 0, read);
			}

			int checksum = crc.Value;

			theOutputStream.WriteByte((byte)((checksum >> 24) & 0xFF));
			theOutputStream.WriteByte((byte)((checksum >> 16) & 0xFF));
			theOutputStream.WriteByte((byte)((checksum >> 8) & 0xFF));
			theOutputStream.WriteByte((byte)((checksum) & 0xFF));
		}

		private byte[] CreateHeader(ref int components)
		{
			components = 1;
			byte type = 0;

            // A palette takes priority over every other test.
            if (_palette != null)
			{
				type = 3;
				components = 1;
			}
			else
			{
                // Grayscale wins if any one test holds. For example, a 4x2 image with 8 input
                // bytes has one byte per pixel.
                if (_colorSpaceType == PdfColorSpaceType.Gray || input.Length == width * height || bitsPerComponent == 1)
				{
					type = 0;
					components = 1;
				}
				else
				{
					// Four bytes per pixel selects RGBA. For example, a 4x2 image with 32 bytes.
					if (input.Length == width * height * 4)
					{
						type = 6;
						components = 4;
					}
					else
					{
						// Any other input length falls through to three-component RGB.
						type = 2;
						components = 3;
					}
				}
			}

			// write header
			byte[] headerData = new byte[13];
			headerData[0] = (byte)((width >> 24) & 0xFF);
			headerData[1] = (byte)((width >> 16) & 0xFF);
			headerData[2] = (byte)((width >> 8) & 0xFF);
			headerData[3] = (byte)((width) & 0xFF);
			headerData[4] = (byte)((height >> 24) & 0xFF);
			headerData[5] = (byte)((height >> 16) & 0xFF);
			headerData[6] = (byte)((height >> 8) & 0xFF);
			headerData[7] = (byte)((height) & 0xFF);
			headerData[8] = (byte)bitsPerComponent;
			headerData[9] = type;
			// The compression, filter and interlace methods are all zero.
			headerData[10] = 0;
            headerData[11] = 0;
            headerData[12] = 0;
			return headerData;
		}
	}
}
