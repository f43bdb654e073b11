/*
 * A COS object whose text is written out as is; the setter rejects null or empty text, though the
 * parameterless constructor leaves the text null.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Pcl
{
	internal class PdfCosRawString : PdfCosObject
	{
		string text;

		internal PdfCosRawString() { }

		internal PdfCosRawString(string text)
		{
			Value = text;
		}

		internal string Value
		{
			get { return text; }
			set
			{
				if (value == null || value.Length == 0)
				{
					throw new ArgumentNullException("Value property cannot be null or empty.");
				}

				text = value;
			}
		}

		public override string ToString()
		{
			return text;
		}

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.WriteText(saveContext.OutputStream, ToString());
		}

		/// <summary>
		/// Two raw strings match when their texts are equal, and an object of any other type never
		/// matches.
		/// </summary>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosRawString invoker = objectToMatch as PdfCosRawString;

			if (invoker == null)
			{
				return false;
			}

			return invoker.Value == Value;
		}
	}
}
