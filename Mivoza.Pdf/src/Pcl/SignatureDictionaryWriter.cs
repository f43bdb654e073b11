/*
 * Writes a signature dictionary whose Contents value is a placeholder. WriteObject writes each
 * entry and records where the Contents value starts and ends and where the ByteRange value starts.
 * The constructor that copies a dictionary deep-clones every entry, rewrites an existing Contents
 * as raw hex and sets ByteRange to a fixed-width bracketed blank. ContentsStart, ContentsEnd and
 * ByteRangeOffset hold positions only after WriteObject has run.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;

namespace Mivoza.Pdf.Pcl
{
	internal class SignatureDictionaryWriter : PdfCosDictionaryContainer
	{
		private PdfDigitalSignature signature;
		private long contentsStart;
		private long contentsEnd;
		private long byteRangeOffset;

		internal SignatureDictionaryWriter(PdfDigitalSignature signature)
		{
			this.signature = signature;
		}

		internal SignatureDictionaryWriter(PdfCosDictionary dictionary)
		{
			string[] arrayOfKeys = dictionary.Keys;

			foreach (string key in arrayOfKeys)
			{
				this[key] = dictionary[key].DeepClone(); 
			}
			{
				PdfCosString value = dictionary[PdfNames.Contents] as PdfCosString;

				if (value != null)
				{
					string val = PdfStrings.ToHexString(value.BinaryValue);
					this[PdfNames.Contents] = new PdfCosRawString(val);
				}

				// Replaces any copied ByteRange, so the written ByteRange is always this
				// same-width blank.
				this[PdfNames.ByteRange] = new PdfCosRawString("[                                ]");
			}
		}

		internal long ContentsStart
		{
			get { return contentsStart; }
			set { contentsStart = value; }
		}

		internal long ContentsEnd
		{
			get { return contentsEnd; }
			set { contentsEnd = value; }
		}

		internal long ByteRangeOffset
		{
			get { return byteRangeOffset; }
			set { byteRangeOffset = value; }
		}

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			// size is the count of zero bytes turned into the hex placeholder, which replaces any
			// Contents set by the constructor.
			int size = 4096;

			string val = PdfStrings.ToHexString(new byte[size]);
			
			this[PdfNames.Contents] = new PdfCosRawString(val);

			// The table is indexed by the ObjectNumber property and must already be long enough
			// for it. The objectNumber parameter is only passed on to each value's WriteObject.
			saveContext.ObjectOffsets[ObjectNumber] = saveContext.OutputStream.Position;

			PdfTokenWriter.WriteIntegers(saveContext.OutputStream, ObjectNumber);
			PdfTokenWriter.WriteText(saveContext.OutputStream, "0 obj\n");
			PdfTokenWriter.WriteText(saveContext.OutputStream, "<<\n");

			foreach (var kvp in Items)
			{
				// A container value is written as an indirect reference, "n 0 R"; WriteIntegers
				// supplies the space before 0.
				var container = kvp.Value as PdfCosDictionaryContainer;
				if (container != null)
				{
					PdfTokenWriter.WriteText(saveContext.OutputStream, kvp.Key.Value + " ");
					PdfTokenWriter.WriteIntegers(saveContext.OutputStream, container.ObjectNumber);
					PdfTokenWriter.WriteText(saveContext.OutputStream, "0 R\n");
				}
				else
				{
					PdfTokenWriter.WriteText(saveContext.OutputStream, kvp.Key.Value + " ");

					// Both positions are taken after the key and its space, so byteRangeOffset and
					// contentsStart point at the value's first byte. contentsEnd points just past
					// the Contents value.
					if (kvp.Key.Equals(PdfNames.ByteRange))
					{
  						byteRangeOffset = saveContext.OutputStream.Position;
					}

					if (kvp.Key.Equals(PdfNames.Contents))
					{
						contentsStart = saveContext.OutputStream.Position;
					}
					kvp.Value.WriteObject(saveContext, objectNumber);


					if (kvp.Key.Equals(PdfNames.Contents))
					{
						contentsEnd = saveContext.OutputStream.Position;
					}
				}
			}
			PdfTokenWriter.WriteText(saveContext.OutputStream, ">>");
			PdfTokenWriter.WriteText(saveContext.OutputStream, "\nendobj\r\n");
		}
	}
}
