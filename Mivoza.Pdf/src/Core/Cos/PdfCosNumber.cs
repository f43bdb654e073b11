/*
 * Holds a PDF numeric value as a double, with value-based equality and invariant-culture text.
 */
using System;
using System.Globalization;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	#pragma warning disable 1591

	public class PdfCosNumber : PdfCosObject
	{

	#region Constructors

		public PdfCosNumber()
		{
			type = PdfCosObjectType.Number;
		}

		public PdfCosNumber(double value) : this()
		{
			storedValue = value;
		}

	#endregion // Constructors

	#region Properties

		public Double Value
		{
			get{ return storedValue; }
			set{ storedValue = value; }
		}

		#endregion // Properties

		#region Overrides

		/// <summary>
		/// Invariant culture keeps the decimal point a period. The format drops trailing zeros and
		/// rounds to nine decimals, so 2.0 gives "2" and 1.0/3 gives "0.333333333".
		/// </summary>
		public override string ToString()
		{
			return storedValue.ToString("0.#########", CultureInfo.InvariantCulture);
		}

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			PdfTokenWriter.WriteNumbers(saveContext.OutputStream, storedValue);
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosNumber number = objectToMatch as PdfCosNumber;
			if (number == null)
			{
				return false;
			}
			return number.Value == Value;
		}

		internal override PdfCosObject DeepClone()
		{
			return new PdfCosNumber(storedValue);
		}
		#endregion // Overrides

	#region Override Object

		/// <summary>
		/// Two numbers are equal when their doubles are equal, and the hash comes from the same
		/// double, so numbers can serve as hash keys.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj as PdfCosNumber == null)
				return false;
			else
				return storedValue == (obj as PdfCosNumber).Value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
		#endregion //Override Object

	#region Fields

		private double storedValue;

		#endregion // Fields
	}

	#pragma warning restore 1591
}
