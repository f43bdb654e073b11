/*
 * A PDF stream object whose body is produced at save time by a callback that reads from a source
 * stream. Length is created as an indirect number, and WriteObject fills in the count of bytes the
 * callback wrote once the body is out. ClosesSource decides whether the source is disposed after
 * that write.
 */
using System;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	internal class CallbackCosStream : PdfCosStream
	{
		protected Stream source;

		private bool closesSource;

		internal StreamDataWriter WriteCallback;

		internal bool ClosesSource
		{
			get
			{
				return this.closesSource;
			}
			set
			{
				this.closesSource = value;
			}
		}

		internal CallbackCosStream(Stream source, bool closesSource)
		{
			this.source = source;
			this.closesSource = closesSource;
			// Length is indirect because its value is known only after the body is written, which
			// happens after the dictionary.
			PdfCosNumber pdfCosNumber = new PdfCosNumber();
			IndirectObject pdfCosInteger = new IndirectObject(pdfCosNumber);
			this[PdfNames.Length] = pdfCosInteger;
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

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			if (this.IsModified || !saveContext.NewlineAfterContent)
			{
				// saveContextID keeps the object from being written twice within one save with the
				// same SaveId.
				if (saveContext.SaveId != this.saveContextID)
				{
					this.saveContextID = saveContext.SaveId;
					// Records where the object starts so the cross-reference data can point at it.
					saveContext.ObjectOffsets[this.ObjectNumber] = saveContext.OutputStream.Position;
					Stream registerXmlFile = saveContext.OutputStream;
					long[] registerConnection = new long[1];
					registerConnection[0] = this.ObjectNumber;
					PdfTokenWriter.WriteIntegers(registerXmlFile, registerConnection);
					PdfTokenWriter.WriteText(saveContext.OutputStream, "0 obj\n");
					this.WriteDictionary(saveContext, this.ObjectNumber);
					PdfTokenWriter.WriteText(saveContext.OutputStream, "\nstream\n");
					long position = saveContext.OutputStream.Position;
					if (this.WriteCallback != null)
					{
						this.WriteCallback(this.source, saveContext, this.ObjectNumber);
					}
					// Length counts only the callback's bytes, from after "stream\n" to before
					// "\nendstream"; positions 1000 and 1450 give 450.
					long num = saveContext.OutputStream.Position;
					PdfTokenWriter.WriteText(saveContext.OutputStream, "\nendstream");
					PdfTokenWriter.WriteText(saveContext.OutputStream, "\nendobj\n");
					IndirectObject item = this[PdfNames.Length] as IndirectObject;
					(item.WrappedObject as PdfCosNumber).Value = (double)(num - position);
					if (this.closesSource)
					{
						this.source.Dispose();
					}
				}
			}
		}
	}
}
