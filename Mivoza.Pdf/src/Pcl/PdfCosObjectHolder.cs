/*
 * Wraps any object as a COS object; whatever value it holds, writing it outputs the keyword null.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfCosObjectHolder : PdfCosObject
	{
		private object heldObject;

		internal PdfCosObjectHolder()
		{
		}

		internal PdfCosObjectHolder(object value)
		{
			heldObject = value;
		}

		internal object Value
		{
			get { return heldObject; }
			set { heldObject = value; }
		}

		/// <summary>
		/// Returns the text "null" whatever Value holds.
		/// </summary>
		public virtual string RemoveMethod()
		{
			return "null";
		}

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.WriteText(saveContext.OutputStream, "null");
		}
	}
}
