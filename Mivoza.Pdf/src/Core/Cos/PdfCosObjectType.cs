namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// PDF cos object type. 
	/// </summary>
	public enum PdfCosObjectType
	{
		/// <summary>
		/// Indicates indirect object. 
		/// </summary>
		IndirectReference,

		/// <summary>
		/// Indicates possible indirect object. 
		/// </summary>
		CosContainer,

		/// <summary>
		/// Indicates general cos object. 
		/// </summary>
		Cos,

		/// <summary>
		/// Indicates object is dictionary. 
		/// </summary>
		Dictionary,

		/// <summary>
		/// Indicates object is array. 
		/// </summary>
		Array,

		/// <summary>
		/// Indicates object is number. 
		/// </summary>
		Number,

		/// <summary>
		/// Indicates object is string. 
		/// </summary>
		String,

		/// <summary>
		/// Indicates object is name. 
		/// </summary>
		Name,

		/// <summary>
		/// Indicates object is bool. 
		/// </summary>
		Bool,

		/// <summary>
		/// Indicates object is stream. 
		/// </summary>
		Stream,

		/// <summary>
		/// Indicates object is null. 
		/// </summary>
		Null
	}
}
