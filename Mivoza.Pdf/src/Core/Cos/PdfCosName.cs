/*
 * Represents a PDF name whose stored text includes the leading slash, with value equality so names
 * can be compared and used as hash keys.
 */
using System;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	#pragma warning disable 1591

	public class PdfCosName : PdfCosObject
	{

	#region Constructors

		public PdfCosName()
		{
			type = PdfCosObjectType.Name;
		}

		public PdfCosName(string value) : this()
		{
			Value = value;
		}

	#endregion // Constructors

	#region Properties

		public string Value
		{
			get{ return storedValue; }
			// Null or empty text throws ArgumentNullException, and text without a leading slash,
			// such as "Type", throws ArgumentException.
			set
			{
				if (value == null || value.Length == 0)
				{
					throw new ArgumentNullException("Value cannot be null or empty.");
				}

				if (!value.StartsWith("/"))
				{
					throw new ArgumentException("PDF names must start with /.");
				}

				storedValue = value;
			}
		}

		#endregion // Properties

	#region Overrides

		public override string ToString()
		{
			return storedValue;
		}

		/// <summary>
		/// A name used where text is expected gives its value, for example "/Type".
		/// </summary>
		public static implicit operator string(PdfCosName name)
		{
			return (object)name == null ? null : name.storedValue;
		}

		/// <summary>
		/// The stored text is passed through PdfSyntaxHelper.EscapeName before output, so the
		/// written form can differ from ToString.
		/// </summary>
		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.WriteText(saveContext.OutputStream, PdfSyntaxHelper.EscapeName(storedValue, true));
		}

		/// <summary>
		/// Compares by the Value text, so two separate /Type names match.
		/// </summary>
		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosName name = objectToMatch as PdfCosName;
			if (name == null)
			{
				return false;
			}
			return name.Value == Value;
		}

		internal override PdfCosObject DeepClone()
		{
			return new PdfCosName(storedValue);
		}

		#endregion // Overrides

	#region Object.Override

		/// <summary>
		/// Equals and GetHashCode both go by the stored text, which keeps the hash consistent with
		/// equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			PdfCosName name = obj as PdfCosName;
			if (name == null)
				return false;
			else
				return storedValue.CompareTo(name.Value) == 0 ? true : false;
		}

		public override int GetHashCode()
		{
			return storedValue.GetHashCode();
		}
		#endregion //Object.Override

	#region Fields

		private string storedValue;

		#endregion // Fields
	}

	#pragma warning restore 1591
}
