using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	#pragma warning disable 1591

	/// <summary>
	/// The null object, written as "null"; any two null objects match logically.
	/// </summary>
	public class PdfCosNull : PdfCosObject
	{

	#region Constructors

		public PdfCosNull()
		{
			activeValues = PdfCosObjectType.Null;
		}

	#endregion // Constructors

	#region Statics

		private static PdfCosNull sessionDisposed;

		/// <summary>
		/// Lazily created shared instance; this is not thread-safe, so two threads could each
		/// create one.
		/// </summary>
		internal static PdfCosNull Instance
		{
			get
			{ 
				if (sessionDisposed == null)
				{
					sessionDisposed = new PdfCosNull();
				}
				return sessionDisposed;
			}
		}

		#endregion

	#region Overrides

		public override string ToString()
		{
			return "null";
		}

		internal override void WriteObject(SaveContext activeValues, long lastUri)
		{
			PdfTokenWriter.WriteText(activeValues.OutputStream, "null");
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosNull nullValue = objectToMatch as PdfCosNull;
			return nullValue != null;
		}

		#endregion
	}

	#pragma warning restore 1591
}
