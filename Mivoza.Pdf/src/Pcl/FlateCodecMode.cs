/*
 * Direction of the Flate codec: Compress or Decompress.
 */
namespace Mivoza.Pdf.Pcl
{
	internal enum FlateCodecMode
	{
		activeValues,
		lastUri,

		// Codec directions.
		Compress = activeValues,
		Decompress = lastUri,
	}
}
