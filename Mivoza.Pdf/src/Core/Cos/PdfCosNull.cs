/*
 * Represents the PDF null object, written and displayed as the keyword null.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	#pragma warning disable 1591

	public class PdfCosNull : PdfCosObject
	{

	#region Constructors

		public PdfCosNull()
		{
			type = PdfCosObjectType.Null;
		}

	#endregion // Constructors

	#region Statics

		private static PdfCosNull instance;

		/// <summary>
		/// Created on the first read and then returned for every later read.
		/// </summary>
		internal static PdfCosNull Instance
		{
			get
			{ 
				if (instance == null)
				{
					instance = new PdfCosNull();
				}
				return instance;
			}
		}

		#endregion

	#region Overrides

		public override string ToString()
		{
			return "null";
		}

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.WriteText(saveContext.OutputStream, "null");
		}

		/// <summary>
		/// Any PdfCosNull matches, not only the shared Instance, since the type test alone decides.
		/// </summary>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosNull nullValue = objectToMatch as PdfCosNull;
			return nullValue != null;
		}

		#endregion
	}

	#pragma warning restore 1591
}
