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
		private bool currentOutput;

		private bool valuesCollection;

		private long variableCache;

		private PdfStream currentUrl;

		internal bool IsGeneratedContent
		{
			get
			{
				return this.currentOutput;
			}
			set
			{
				this.currentOutput = value;
			}
		}

		internal bool IsInlineImage
		{
			get
			{
				return this.valuesCollection;
			}
			set
			{
				this.valuesCollection = value;
			}
		}

		internal long DataOffset
		{
			get
			{
				return this.variableCache;
			}
			set
			{
				this.variableCache = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfStream InternalStream
		{
			get
			{
				return this.currentUrl;
			}
			set
			{
				this.currentUrl = value;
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
				PdfStream pdfStream = this.currentUrl.Clone();
				if (!this.valuesCollection)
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
				// Adds one null per filter so that indexing by filter position cannot go out of
				// range. An existing DecodeParms array was copied above, so the stored array is
				// left unchanged.
				for (i = 0; i < item.Length; i++)
				{
					item1.Add(PdfCosNull.Instance);
				}
				for (i = 0; i < item.Length; i++)
				{
					// Every Filter entry must be a name, or this throws. For DCT filters the
					// stream dictionary itself is passed in as the parameters.
					string value1 = (item[i] as PdfCosName).Value;
					if (value1 == "/DCTDecode" || value1 == "/DCT")
					{
						item1[i] = this;
					}
				}
				if (this.valuesCollection)
				{
					pdfStream.Position = this.currentUrl.Position;
				}
				PdfBlockStream pdfBlockStream = new PdfBlockStream();
				StreamFilters.Decode(pdfStream, item, item1, this.valuesCollection, ref pdfBlockStream);
				if (this.valuesCollection)
				{
					this.currentUrl.Position = pdfStream.Position;
				}
				return pdfBlockStream;
			}
		}

		public byte[] Stream
		{
			get
			{
				if (this.currentUrl == null)
				{
					return null;
				}
				// Throws unless the internal stream is a PdfBlockStream.
				return (this.currentUrl as PdfBlockStream).ToArray();
			}
			set
			{
				if (value != null)
				{
					this.currentUrl = new PdfBlockStream();
					this.currentUrl.Write(value, 0, value.Length);
					return;
				}
				this.currentUrl = null;
			}
		}

		public PdfCosStream()
		{
		}

		internal PdfCosStream(Dictionary<PdfCosName, PdfCosObject> activeValues) : base(activeValues)
		{
		}

		public override string ToString()
		{
			IFormatProvider invariantCulture = CultureInfo.InvariantCulture;
			object[] registerConnection = new object[3];
			registerConnection[0] = this.ObjectNumber;
			registerConnection[1] = this.GenerationNumber;
			registerConnection[2] = base.ToString();
			return string.Format(invariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", registerConnection);
		}

		internal override void WriteObject(SaveContext activeValues, long lastUri)
		{
			if (this.IsModified || !activeValues.NewlineAfterContent)
			{
				if (activeValues.SaveId != this.saveContextID)
				{
					this.saveContextID = activeValues.SaveId;
					PdfStream pdfStream = this.currentUrl;
					if (pdfStream != null)
					{
						pdfStream.Position = 0L;
						// The stream is transformed using its object number, and /Length is set to
						// the length of the result before the dictionary is written.
						pdfStream = activeValues.SecurityHandler.EncryptObjectData(pdfStream, (int)this.ObjectNumber, 0) as PdfStream;
						this["/Length"] = new PdfCosNumber((double)pdfStream.Length);
					}
					activeValues.ObjectOffsets[this.ObjectNumber] = activeValues.OutputStream.Position;
					System.IO.Stream registerXmlFile = activeValues.OutputStream;
					long[] registerConnection = new long[1];
					registerConnection[0] = this.ObjectNumber;
					PdfTokenWriter.WriteIntegers(registerXmlFile, registerConnection);
					PdfTokenWriter.WriteText(activeValues.OutputStream, "0 obj\n");
					this.WriteDictionary(activeValues, this.ObjectNumber);
					if (pdfStream != null)
					{
						PdfTokenWriter.WriteText(activeValues.OutputStream, "\nstream\n");
						pdfStream.WriteTo(activeValues.OutputStream);
						PdfTokenWriter.WriteText(activeValues.OutputStream, "\nendstream");
					}
					PdfTokenWriter.WriteText(activeValues.OutputStream, "\nendobj\r\n");
				}
			}
		}
	}
}
