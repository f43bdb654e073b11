/*
 * Turns a dictionary into an indirect PDF object with an object number and a generation number,
 * plus a number from the file and an original number. Saving takes two steps, both keyed by the
 * SaveContext's SaveId. First, AssignNumber numbers the object once per save. Then WriteObject
 * writes "N 0 obj ... endobj" once per save and records its byte offset. Type is set to Cos rather
 * than Dictionary.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	public class PdfCosDictionaryContainer : PdfCosDictionary, IIndirectObject
	{
		private long objectNumber;

		private long generationNumber;

		private long fileObjectNumber;

		private long originalObjectNumber;

		/// <summary>
		/// These hold the save ids last seen by AssignNumber and by the write methods. When a field
		/// equals the current SaveId, the matching call does nothing.
		/// </summary>
		protected int setObjectNumberContextID;

		protected int saveContextID;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get
			{
				return this.objectNumber;
			}
			// The setter ignores the value. Use AssignNumber or ObjectNumber instead.
			set
			{
			}
		}

		internal long ObjectNumber
		{
			get
			{
				return this.objectNumber;
			}
			set
			{
				this.objectNumber = value;
			}
		}

		internal long GenerationNumber
		{
			get
			{
				return this.generationNumber;
			}
			set
			{
				this.generationNumber = value;
			}
		}

		internal long FileObjectNumber
		{
			get
			{
				return this.fileObjectNumber;
			}
			set
			{
				this.fileObjectNumber = value;
			}
		}

		public long OriginalObjectNumber
		{
			get
			{
				return this.originalObjectNumber;
			}
			internal set
			{
				this.originalObjectNumber = value;
			}
		}

		public PdfCosDictionaryContainer()
		{
			this.fileObjectNumber = 0L;
			// The base constructor has already marked the empty dictionary modified; only the type
			// changes here.
			this.type = PdfCosObjectType.Cos;
		}

		internal PdfCosDictionaryContainer(Dictionary<PdfCosName, PdfCosObject> items) : base(items)
		{
			this.fileObjectNumber = 0L;
			this.type = PdfCosObjectType.Cos;
		}

		public PdfCosDictionaryContainer(PdfCosDictionary dictionary)
		{
			this.fileObjectNumber = 0L;
			this.type = PdfCosObjectType.Cos;
			// Copies entries key by key through the string indexer, so values are shared with the
			// source and not cloned.
			string[] keys = dictionary.Keys;
			int num = 0;
			while (num < keys.Length)
			{
				string str = keys[num];
				this[str] = dictionary[str];
				num++;
			}
			// Clears only this object's own flag; modified nested dictionaries or arrays still
			// make IsModified return true.
			this.IsModified = false;
		}

		internal override void ClearContents()
		{
			// Empties the map without marking the dictionary modified.
			base.Items.Clear();
		}

		internal virtual long AssignNumber(SaveContext saveContext, long nextNumber)
		{
			// Example: with nextNumber 5 and NewlineAfterContent off, the object gets 5 and 6 is
			// returned. A second call in the same save returns its argument unchanged.
			if (saveContext.SaveId != this.setObjectNumberContextID)
			{
				this.setObjectNumberContextID = saveContext.SaveId;
				// When NewlineAfterContent is set and FileObjectNumber is nonzero, that number is reused and no
				// new number is consumed. Otherwise the next number is taken.
				if (!saveContext.NewlineAfterContent)
				{
					this.objectNumber = nextNumber;
					nextNumber += 1L;
				}
				else if (this.fileObjectNumber != 0L)
				{
					this.objectNumber = this.fileObjectNumber;
				}
				else
				{
					this.objectNumber = nextNumber;
					nextNumber += 1L;
				}
			}
			return nextNumber;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public long AssignObjectNumber(object saveContext, long objectNumber)
		{
			return this.AssignNumber(saveContext as SaveContext, objectNumber);
		}

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			// When NewlineAfterContent is set, only changed dictionaries are written again. At most one write
			// happens per save pass.
			if (this.IsModified || !saveContext.NewlineAfterContent)
			{
				if (saveContext.SaveId != this.saveContextID)
				{
					this.saveContextID = saveContext.SaveId;
					// The offset is taken before the header is written, so it points at the "N 0
					// obj" line.
					saveContext.ObjectOffsets[this.objectNumber] = saveContext.OutputStream.Position;
					System.IO.Stream outputStream = saveContext.OutputStream;
					long[] numArray = new long[1];
					numArray[0] = this.objectNumber;
					PdfTokenWriter.WriteIntegers(outputStream, numArray);
					PdfTokenWriter.WriteText(saveContext.OutputStream, "0 obj\n");
					base.WriteObject(saveContext, this.objectNumber);
					PdfTokenWriter.WriteText(saveContext.OutputStream, "\nendobj\r\n");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
            this.WriteObject(saveContext as SaveContext, objectNumber);
		}
	}
}
