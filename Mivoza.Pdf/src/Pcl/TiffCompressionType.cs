namespace Mivoza.Pdf.Pcl
{
	internal enum TiffCompressionType
	{
		/// <summary>
		/// Starts at 1, so default(TiffCompressionType) is 0 and matches no member.
		/// </summary>
		activeValues = 1,
		lastUri,
		activeGenerator,
		nameCollection,
		activePath,
		optionsDisposed,
		nextMessage,
		rootOutput,
		/// <summary>
		/// These two explicit values sit far outside the 1 to 8 run above.
		/// </summary>
		parentUri = 0x80b2,
		currentOutput = 0x8005,

		// TIFF compression schemes.
		None = activeValues,
		CcittRle = lastUri,
		CcittGroup3 = activeGenerator,
		CcittGroup4 = nameCollection,
		Lzw = activePath,
		AdobeDeflate = rootOutput,
		Deflate = parentUri,
	}
}
