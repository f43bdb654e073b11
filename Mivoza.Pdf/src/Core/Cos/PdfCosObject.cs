/*
 * Abstract base for COS values with a Type tag. By default DeepClone returns the same instance,
 * ClearContents and WriteObject do nothing, and IsLogicalMatch returns false.
 */
using System;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	public abstract class PdfCosObject
	{
		internal PdfCosObjectType type;

		public PdfCosObjectType Type
		{
			get
			{
				return this.type;
			}
		}

		public PdfCosObject()
		{
		}

		internal virtual PdfCosObject DeepClone()
		{
			return this;
		}

		internal virtual void ClearContents()
		{
		}

		internal virtual void WriteObject(SaveContext saveContext, long objectNumber)
		{
		}

		protected internal virtual bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			return false;
		}
	}
}
