/*
 * Holds raw bytes as a PDF string object and renders them as hexadecimal digits between angle
 * brackets, both for display and when writing a file.
 */
using System;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	#pragma warning disable 1591

	public class PdfCosBinaryString : PdfCosObject
	{

	#region Constructors

		public PdfCosBinaryString()
		{
			type = PdfCosObjectType.String;
		}

		public PdfCosBinaryString(byte[] value)
			: this()
		{
			storedValue = value;
		}

	#endregion // Constructors

	#region Properties

		public byte[] Value
		{
			get{ return storedValue; }
			set{ storedValue = value; }
		}

	#endregion // Properties

	#region Overrides

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			if (storedValue != null)
			{
				for (int i = 0; i < storedValue.Length; i++)
				{
					builder.AppendFormat("{0:X02}", storedValue[i]);
				}
			}

			return "<" + builder.ToString() + ">";
		}

		/// <summary>
		/// The bytes first pass through the security handler with this object number and generation
		/// 0. Each resulting byte then becomes two upper-case hex digits, high nibble first, so
		/// 0x3C is written as 3C. A null result writes &lt;&gt;.
		/// </summary>
		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			string hexDigits = "0123456789ABCDEF";

			int valueStart = 0;

			byte[] output = saveContext.SecurityHandler.EncryptObjectData(storedValue, (int)objectNumber, 0);

			saveContext.OutputStream.WriteByte((byte)'<');
			if (output != null)
			{
				for (int i = 0; i < output.Length; i++)
				{
					valueStart = (output[i] >> 4) & 0xF;
					saveContext.OutputStream.WriteByte((byte)hexDigits[valueStart]);

					valueStart = output[i] & 0xF;
					saveContext.OutputStream.WriteByte((byte)hexDigits[valueStart]);
				}
			}
			saveContext.OutputStream.WriteByte((byte)'>');
		}

		/// <summary>
		/// Reports no match for any object, including another binary string with the same bytes.
		/// </summary>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			return false;
		}

		/// <summary>
		/// The copy refers to the same byte array.
		/// </summary>
		internal override PdfCosObject DeepClone()
		{
			return new PdfCosBinaryString(storedValue);
		}

		#endregion // Overrides

	#region Fields

		private byte[] storedValue;

		#endregion // Fields
	}

	#pragma warning restore 1591
}
