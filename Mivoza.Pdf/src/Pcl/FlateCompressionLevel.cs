namespace Mivoza.Pdf.Pcl
{
	internal enum FlateCompressionLevel
	{
		/// <summary>
		/// Several members share a value: activeValues and lastUri are both 0, and activeGenerator
		/// and nameCollection are both 1.
		/// </summary>
		activeValues,
		lastUri = 0,
		activeGenerator,
		nameCollection = 1,
		activePath,
		optionsDisposed,
		nextMessage,
		rootOutput,
		/// <summary>
		/// Level6 and currentOutput are both 6, and currentUrl and outputPosition are both 9, so
		/// ToString cannot tell them apart.
		/// </summary>
		Level6 = 6,
		currentOutput = 6,
		valuesCollection,
		variableCache = 8,
		currentUrl = 9,
		outputPosition = 9,

		// Compression levels by number.
		Level8 = variableCache,
	}
}
