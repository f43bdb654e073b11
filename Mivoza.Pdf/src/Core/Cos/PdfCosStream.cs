/*
 * Adds raw stream data, held as a PdfStream, to an indirect dictionary. Stream exposes and
 * replaces the bytes. DecodedStream applies the listed filters to a copy of the data. WriteObject
 * encrypts the data, updates /Length, and writes the dictionary followed by the data block.
 * ToString gives a short text form with the data left out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	public class PdfCosStream : PdfCosDictionaryContainer
	{
		private bool isGeneratedContent;

		private bool isInlineImage;

		private long dataOffset;

		private PdfStream internalStream;

		internal bool IsGeneratedContent
		{
			get
			{
				return this.isGeneratedContent;
			}
			set
			{
				this.isGeneratedContent = value;
			}
		}

		internal bool IsInlineImage
		{
			get
			{
				return this.isInlineImage;
			}
			set
			{
				this.isInlineImage = value;
			}
		}

		internal long DataOffset
		{
			get
			{
				return this.dataOffset;
			}
			set
			{
				this.dataOffset = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfStream InternalStream
		{
			get
			{
				return this.internalStream;
			}
			set
			{
				this.internalStream = value;
			}
		}

		/// <summary>
		/// Returns a decoded copy that combines Filter and DecodeParms given as either a single
		/// value or an array. Only when IsInlineImage is set does reading move the underlying
		/// stream position forward.
		/// </summary>
		public PdfStream DecodedStream
		{
			get
			{
				int i;
				// Decoding reads a clone, so a stream that is not an inline image keeps its
				// position.
				PdfStream pdfStream = this.internalStream.Clone();
				if (!this.isInlineImage)
				{
					pdfStream.Position = 0L;
				}
				PdfCosArray item = this[PdfNames.Filter] as PdfCosArray;
				if (item == null)
				{
					PdfCosName _item = this[PdfNames.Filter] as PdfCosName;
					item = new PdfCosArray();
					if (_item != null)
					{
						item.Add(_item);
					}
				}
				PdfCosArray item1 = this[PdfNames.DecodeParms] as PdfCosArray;
				if (item1 == null)
				{
					PdfCosDictionary pdfCosDictionary = this[PdfNames.DecodeParms] as PdfCosDictionary;
					if (pdfCosDictionary != null)
					{
						item1 = new PdfCosArray();
						item1.Add(pdfCosDictionary);
					}
				}
				else
				{
					// The DecodeParms array is copied so the padding below does not change the
					// stored entry.
					PdfCosArray pdfCosArray = new PdfCosArray();
					for (i = 0; i < item1.Length; i++)
					{
						pdfCosArray.Add(item1[i]);
					}
					item1 = pdfCosArray;
				}
				if (item1 == null)
				{
					item1 = new PdfCosArray();
				}
				// Pads with one null per filter after any existing entries; for example, two
				// filters and [d1] give [d1, null, null]. Slots at the index of a DCT filter then
				// hold this stream itself.
				for (i = 0; i < item.Length; i++)
				{
					item1.Add(PdfCosNull.Instance);
				}
				for (i = 0; i < item.Length; i++)
				{
					string value1 = (item[i] as PdfCosName).Value;
					if (value1 == "/DCTDecode" || value1 == "/DCT")
					{
						item1[i] = this;
					}
				}
				if (this.isInlineImage)
				{
					pdfStream.Position = this.internalStream.Position;
				}
				PdfBlockStream pdfBlockStream = new PdfBlockStream();
				StreamFilters.Decode(pdfStream, item, item1, this.isInlineImage, ref pdfBlockStream);
				if (this.isInlineImage)
				{
					this.internalStream.Position = pdfStream.Position;
				}
				return pdfBlockStream;
			}
		}

		public byte[] Stream
		{
			get
			{
				if (this.internalStream == null)
				{
					return null;
				}
				// Returns null when no data is held.
				return (this.internalStream as PdfBlockStream).ToArray();
			}
			set
			{
				if (value != null)
				{
					// The bytes go into a new block stream that replaces any previous one, and
					// assigning null removes the data. The modified flag is not touched.
					this.internalStream = new PdfBlockStream();
					this.internalStream.Write(value, 0, value.Length);
					return;
				}
				this.internalStream = null;
			}
		}

		public PdfCosStream()
		{
		}

		internal PdfCosStream(Dictionary<PdfCosName, PdfCosObject> items) : base(items)
		{
		}

		public override string ToString()
		{
			IFormatProvider invariantCulture = CultureInfo.InvariantCulture;
			object[] formatArgs = new object[3];
			formatArgs[0] = this.ObjectNumber;
			formatArgs[1] = this.GenerationNumber;
			formatArgs[2] = base.ToString();
			// The data itself is shown only as "...".
			return string.Format(invariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", formatArgs);
		}

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			if (this.IsModified || !saveContext.NewlineAfterContent)
			{
				if (saveContext.SaveId != this.saveContextID)
				{
					this.saveContextID = saveContext.SaveId;
					PdfStream pdfStream = this.internalStream;
					if (pdfStream != null)
					{
						// Reading starts from the beginning. The encrypted result is what gets
						// written, so /Length is set from its length before the dictionary is
						// written. Setting /Length also marks the stream modified.
						pdfStream.Position = 0L;
						pdfStream = saveContext.SecurityHandler.EncryptObjectData(pdfStream, (int)this.ObjectNumber, 0) as PdfStream;
						this["/Length"] = new PdfCosNumber((double)pdfStream.Length);
					}
					saveContext.ObjectOffsets[this.ObjectNumber] = saveContext.OutputStream.Position;
					System.IO.Stream outputStream = saveContext.OutputStream;
					long[] numArray = new long[1];
					numArray[0] = this.ObjectNumber;
					PdfTokenWriter.WriteIntegers(outputStream, numArray);
					PdfTokenWriter.WriteText(saveContext.OutputStream, "0 obj\n");
					// WriteDictionary is called directly because the container's WriteObject would
					// write a second "obj" header.
					this.WriteDictionary(saveContext, this.ObjectNumber);
					if (pdfStream != null)
					{
						PdfTokenWriter.WriteText(saveContext.OutputStream, "\nstream\n");
						pdfStream.WriteTo(saveContext.OutputStream);
						PdfTokenWriter.WriteText(saveContext.OutputStream, "\nendstream");
					}
					PdfTokenWriter.WriteText(saveContext.OutputStream, "\nendobj\r\n");
				}
			}
		}
	}
}
