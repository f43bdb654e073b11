/*
 * Wraps a COS object as a numbered indirect object for saving. A save pass first calls
 * AssignNumber (directly or through AssignObjectNumber) to give the object its number. It then
 * calls WriteObject (or Write), which emits an "N 0 obj ... endobj" block and records in the save
 * context's offset table where that block starts. Two save ids, compared with the context's
 * SaveId, let each step happen at most once per save, so an object reached several times is
 * numbered and written once.
 */
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	internal class IndirectObject : PdfCosObject, IIndirectObject
	{
		private PdfCosObject wrappedObject;

		private long objectNumber;

		private long generation;

		protected int numberedSaveId;

		protected int writtenSaveId;

		internal PdfCosObject WrappedObject
		{
			get
			{
				return this.wrappedObject;
			}
		}

		/// <summary>
		/// The setter discards the value. Numbers are only assigned through AssignNumber.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long Number
		{
			get
			{
				return this.ObjectNumber;
			}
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

		internal long Generation
		{
			get
			{
				return this.generation;
			}
			set
			{
				this.generation = value;
			}
		}

		/// <summary>
		/// Numbers the object only on the first call within a save. Example: the SaveId changes and
		/// nextNumber is 5, so the object takes 5 and 6 is returned; a second call in the same save
		/// returns its argument unchanged and the object keeps 5.
		/// </summary>
		internal long AssignNumber(SaveContext saveContext, long nextNumber)
		{
			if (saveContext.SaveId != this.numberedSaveId)
			{
				this.numberedSaveId = saveContext.SaveId;
				this.objectNumber = nextNumber;
				nextNumber += 1;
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
			if (saveContext.SaveId != this.writtenSaveId)
			{
				this.writtenSaveId = saveContext.SaveId;
				// The offset is taken before anything is written, so it points at the start of the
				// object header. The objectNumber argument is not used; the stored number is
				// written and passed on.
				saveContext.ObjectOffsets[this.objectNumber] = saveContext.OutputStream.Position;
				Stream outputStream = saveContext.OutputStream;
				long[] numArray = new long[1];
				numArray[0] = this.objectNumber;
				PdfTokenWriter.WriteIntegers(outputStream, numArray);
				PdfTokenWriter.WriteText(saveContext.OutputStream, "0 obj\n");
				this.WrappedObject.WriteObject(saveContext, this.objectNumber);
				PdfTokenWriter.WriteText(saveContext.OutputStream, "\nendobj\n");
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void Write(object saveContext, long objectNumber)
		{
            this.WriteObject(saveContext as SaveContext, objectNumber);
		}

		internal IndirectObject(PdfCosObject wrappedObject)
		{
			this.type = PdfCosObjectType.CosContainer;
			this.wrappedObject = wrappedObject;
		}
	}
}
