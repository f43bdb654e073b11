using System.Globalization;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	#pragma warning disable 1591

	/// <summary>
	/// Indirect reference "N G R" that points at an object number and generation.
	/// </summary>
	internal class PdfCosIndirectReference : PdfCosObject
	{

	#region Constructors

		public PdfCosIndirectReference()
		{
			activeValues = PdfCosObjectType.IndirectReference;
		}

		public PdfCosIndirectReference(int objectId, int generation) : this()
		{
			activeGenerator = objectId;
			nameCollection = generation;
		}

	#endregion // Constructors

	#region Properties

		public long RegisterConnection
		{
			get
			{
				return activeGenerator;
			}
			set
			{
				activeGenerator = value;
			}
		}

		public int RemoveComponent
		{
			get
			{
				return nameCollection;
			}
			set
			{
				nameCollection = value;
			}
		}

		#endregion // Properties

	#region Overrides

		public virtual string RemoveMethod()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} R", activeGenerator, nameCollection);
		}

		internal override void CloseStub(SaveContext activeValues, long lastUri)
		{
			// Writes the object number and generation before the "R".
			PdfTokenWriter.WriteIntegers(activeValues.OutputStream, activeGenerator, nameCollection);
			PdfTokenWriter.WriteText(activeValues.OutputStream, "R");
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosIndirectReference reference = objectToMatch as PdfCosIndirectReference;
			if (reference == null)
			{
				return false;
			}
			
			// Matches by the object number and generation only, not by the object they point to.
			return reference.RegisterConnection == RegisterConnection && reference.RemoveComponent == RemoveComponent;
		}

		#endregion // Overrides

	#region Fields

		private long activeGenerator;
		private int nameCollection;

		#endregion // Fields
	}

	#pragma warning restore 1591
}
