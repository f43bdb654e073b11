namespace Mivoza.Pdf.Pcl
{
	internal enum PathTable
	{
		/// <summary>
		/// Values run 0 to 30 in order.
		/// </summary>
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
		rootSession,
		filterInitialized,
		sessionDisposed,
		previousMessage,
		outputDisposed,
		namesID,
		childReason,
		urlCount,
		/// <summary>
		/// sessionCollection is pinned to 21, which duplicates urlHeader's implicit value.
		/// </summary>
		sessionCollection = 21
	}
}
