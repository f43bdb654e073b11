/*
 * Wraps a boolean as a COS object that writes "true" or "false", compares by value and clones into
 * a fresh instance. The shared True and False instances are built when the type loads, and the
 * properties rebuild them if either field is null.
 */
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
	#pragma warning disable 1591

	/// <summary>
	/// Boolean value written as "true" or "false".
	/// </summary>
	public class PdfCosBoolean : PdfCosObject
	{

	#region Constructors

		/// <summary>
		/// Leaves storedValue at its default, so a parameterless instance reads and writes as
		/// false.
		/// </summary>
		public PdfCosBoolean()
		{
			type = PdfCosObjectType.Bool;
		}

		public PdfCosBoolean(bool value) : this()
		{
			storedValue = value;
		}

	#endregion // Constructors

	#region Statics

		/// <summary>
		/// The shared True and False instances are mutable through Value, so changing them affects
		/// every place that uses them.
		/// </summary>
		private static PdfCosBoolean trueInstance = new PdfCosBoolean(true);

		private static PdfCosBoolean falseInstance = new PdfCosBoolean(false);

		public static PdfCosBoolean True
		{
			get
			{
				if (trueInstance == null)
				{
					trueInstance = new PdfCosBoolean(true);
				}
				return trueInstance;
			}
		}

		public static PdfCosBoolean False
		{
			get
			{
				if (falseInstance == null)
				{
					falseInstance = new PdfCosBoolean(false);
				}
				return falseInstance;
			}
		}

		#endregion // Statics

	#region Properties

		public bool Value
		{
			get{ return storedValue; }
			set{ storedValue = value; }
		}

		#endregion // Properties

	#region Overrides

		public override string ToString()
		{
			if (!storedValue)
			{
				return "false";
			}
			return "true";
		}

		internal override void WriteObject(SaveContext saveContext, long objectNumber)
		{
			// Writes the same text as ToString with no trailing space; a containing array adds the
			// separator itself.
			PdfTokenWriter.WriteText(saveContext.OutputStream, (storedValue) ? "true" : "false");
		}

		protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
		{
			PdfCosBoolean boolean = objectToMatch as PdfCosBoolean;
			if (boolean == null)
			{
				return false;
			}
			// Only the value is compared, so the shared True matches any new PdfCosBoolean(true).
			return boolean.Value == Value;
		}

		internal override PdfCosObject DeepClone()
		{
			// Returns a new instance even when cloning the shared True or False, so changing the
			// clone leaves them untouched.
			return new PdfCosBoolean(storedValue);
		}
		#endregion // Overrides

	#region Fields

		private bool storedValue;

		#endregion // Fields
	}

	#pragma warning restore 1591
}
