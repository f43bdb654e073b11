namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Token kinds returned by the PdfLexer lexer (numbers, keywords such as R, true,
	/// false, obj, endobj, stream, endstream, null, trailer, xref and startxref, and delimiters).
	/// </summary>
	internal enum PdfTokenType
	{
		activeValues,
		lastUri,
		activeGenerator,
		nameCollection,
		activePath,
		optionsDisposed,
		nextMessage,
		rootOutput,
		parentUri,
		currentOutput,
		valuesCollection,
		variableCache,
		currentUrl,
		outputPosition,
		filterPosition,
		messageHeader,
		parentGenerator,
		activeLine,
		pathAvailable,
		reasonInitialized,
		urlHeader,
		urlList,
		previousKeywords,
		rootSession
	}
}
