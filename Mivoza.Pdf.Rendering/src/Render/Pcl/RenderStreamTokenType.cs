namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Token kinds returned by the RenderStreamLexer lexer (numbers, keywords such as R, true,
	/// false, obj, endobj, stream, endstream, null, trailer, xref and startxref, and delimiters).
	/// </summary>
	internal enum RenderStreamTokenType
	{
		Integer,
		Real,
		Reference,
		True,
		False,
		Trailer,
		Obj,
		EndObj,
		Null,
		Stream,
		EndStream,
		StartXref,
		Xref,
		OtherKeyword,
		EndOfStream,
		Invalid,
		DictionaryStart,
		DictionaryEnd,
		ArrayStart,
		ArrayEnd,
		ProcedureStart,
		ProcedureEnd,
		Name,
		String
	}
}
