/*
 * Represents a PDF indirect reference made of an object number and a generation number, and writes
 * it as the object number, the generation and R.
 */
using System.Globalization;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	#pragma warning disable 1591

	internal class PdfCosIndirectReference : PdfCosObject
	{

	#region Constructors

		public PdfCosIndirectReference()
		{
			type = PdfCosObjectType.IndirectReference;
		}

		/// <summary>
		/// The int object id is widened and stored as a long.
		/// </summary>
		public PdfCosIndirectReference(int objectId, int generation) : this()
		{
			this.objectNumber = objectId;
			this.generation = generation;
		}

	#endregion // Constructors

	#region Properties

		public long ObjectNumber
		{
			get
			{
				return objectNumber;
			}
			set
			{
				objectNumber = value;
			}
		}

		public int Generation
		{
			get
			{
				return generation;
			}
			set
			{
				generation = value;
			}
		}

		#endregion // Properties

	#region Overrides

		/// <summary>
		/// Object 12 with generation 0 gives "12 0 R".
		/// </summary>
		public virtual string ToReferenceString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} R", objectNumber, generation);
		}

		/// <summary>
		/// Writes this reference's own object number; the objectNumber parameter is not used here.
		/// </summary>
		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
            PdfTokenWriter.WriteIntegers(saveContext.OutputStream, this.objectNumber, generation);
			PdfTokenWriter.WriteText(saveContext.OutputStream, "R");
		}

		/// <summary>
		/// Two references match only when both the object number and the generation are equal.
		/// </summary>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosIndirectReference reference = objectToMatch as PdfCosIndirectReference;
			if (reference == null)
			{
				return false;
			}
			
			return reference.ObjectNumber == ObjectNumber && reference.Generation == Generation;
		}

		#endregion // Overrides

	#region Fields

		private long objectNumber;
		private int generation;

		#endregion // Fields
	}

	#pragma warning restore 1591
}
