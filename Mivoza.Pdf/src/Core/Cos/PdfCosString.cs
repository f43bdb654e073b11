using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents PDF COS object of type string.
	/// </summary>
	public class PdfCosString : PdfCosObject
	{
		string storedValue;

		byte[] binaryValue;

		public PdfCosString()
		{
			type = PdfCosObjectType.String;
		}

		public PdfCosString(string value)
			: this()
		{
			storedValue = value;
		}

		internal PdfCosString(byte[] bytes)
			: this()
		{
			binaryValue = bytes;
		}
		/// <summary>
		/// Gets or sets string value.
		/// Value is used to encode PDF string object when saving to document.
		/// </summary>
		public string Value
		{
			get
			{
				return storedValue;
			}
			set
			{
				storedValue = value;
				binaryValue = null;
			}
		}
		/// <summary>
		/// Gets or sets binary value.
		/// BinaryValue represents string object as binary array
		/// and has precedence over Value when encoding object when storing to PDF document.
		/// When Value is set, BinaryValue will be set to null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] BinaryValue
		{
			get
			{
				return binaryValue;
			}
			internal set
			{
				binaryValue = value;
			}
		}

		public override string ToString()
		{
			return storedValue;
		}

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			var value = PdfStrings.EncodeTextString(storedValue);

			// Binary content takes precedence, so the text is built first and then discarded when
			// bytes are present.
			if (binaryValue != null)
			{
				value = binaryValue;
			}

			if (value != null)
			{
				// The object number is narrowed to int before the bytes are transformed, so values
				// above int.MaxValue wrap.
				value = saveContext.SecurityHandler.EncryptObjectData(value, (int)objectNumber, 0);
			}

			WriteLiteralString(saveContext.OutputStream, value);
		}

		/// <summary>
		/// Writes a literal string in parentheses; a null array yields "()".
		/// </summary>
		internal void WriteLiteralString(Stream activeValues, byte[] lastUri)
		{
			activeValues.WriteByte((byte)'(');

			if (lastUri != null)
			{
				for (int i = 0; i < lastUri.Length; i++)
				{
					switch (lastUri[i])
					{
						case (byte)'\n':
						activeValues.WriteByte((byte)'\\');
						activeValues.WriteByte((byte)'n');
						break;

						case (byte)'\r':
						activeValues.WriteByte((byte)'\\');
						activeValues.WriteByte((byte)'r');
						break;

						case (byte)'\t':
						activeValues.WriteByte((byte)'\\');
						activeValues.WriteByte((byte)'t');
						break;

						case (byte)'\b':
						activeValues.WriteByte((byte)'\\');
						activeValues.WriteByte((byte)'b');
						break;

						case (byte)'\f':
						activeValues.WriteByte((byte)'\\');
						activeValues.WriteByte((byte)'f');
						break;

						// Backslashes and both brackets are escaped so that a reader neither ends
						// the string early nor misreads an escape sequence.
						case (byte)'\\':
						activeValues.WriteByte((byte)'\\');
						activeValues.WriteByte(lastUri[i]);
						break;

						case (byte)'(':
						activeValues.WriteByte((byte)'\\');
						activeValues.WriteByte(lastUri[i]);
						break;

						case (byte)')':
						activeValues.WriteByte((byte)'\\');
						activeValues.WriteByte(lastUri[i]);
						break;

						// All other bytes, including other control bytes and bytes above 127, are
						// written unchanged.
						default:
						activeValues.WriteByte(lastUri[i]);
						break;
					}
				}
			}

			activeValues.WriteByte((byte)')');
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosString tempValue = objectToMatch as PdfCosString;

			if (tempValue == null)
			{
				return false;
			}

			// Both Value and BinaryValue are compared.
			return tempValue.Value == Value && (tempValue.BinaryValue == BinaryValue ||
				(tempValue.BinaryValue != null && BinaryValue != null && tempValue.BinaryValue.SequenceEqual(BinaryValue)));
		}

		/// <summary>
		/// The copy takes the text and a copy of any binary content.
		/// </summary>
		internal override PdfCosObject DeepClone()
		{
			return new PdfCosString(storedValue) { BinaryValue = binaryValue == null ? null : (byte[])binaryValue.Clone() };
		}
	}
}
