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
		internal void WriteLiteralString(Stream stream, byte[] bytes)
		{
			stream.WriteByte((byte)'(');

			if (bytes != null)
			{
				for (int i = 0; i < bytes.Length; i++)
				{
					switch (bytes[i])
					{
						case (byte)'\n':
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'n');
						break;

						case (byte)'\r':
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'r');
						break;

						case (byte)'\t':
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'t');
						break;

						case (byte)'\b':
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'b');
						break;

						case (byte)'\f':
						stream.WriteByte((byte)'\\');
						stream.WriteByte((byte)'f');
						break;

						// Backslashes and both brackets are escaped so that a reader neither ends
						// the string early nor misreads an escape sequence.
						case (byte)'\\':
						stream.WriteByte((byte)'\\');
						stream.WriteByte(bytes[i]);
						break;

						case (byte)'(':
						stream.WriteByte((byte)'\\');
						stream.WriteByte(bytes[i]);
						break;

						case (byte)')':
						stream.WriteByte((byte)'\\');
						stream.WriteByte(bytes[i]);
						break;

						// All other bytes, including other control bytes and bytes above 127, are
						// written unchanged.
						default:
						stream.WriteByte(bytes[i]);
						break;
					}
				}
			}

			stream.WriteByte((byte)')');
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
