namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines audio sample data encoding.
	/// </summary>
	public enum PdfSoundAnnotationDataEncoding
	{
		/// <summary>
		/// 8 or 16 bit per sample unsigned integer.
		/// </summary>
		Raw,

		/// <summary>
		/// 8 or 16 bit per sample signed integer.
		/// </summary>
		Signed,

		/// <summary>
		/// 8-bit per sample companding audio as defined by ITU-T G.711 specification.
		/// </summary>
		MuLaw,

		/// <summary>
		/// 8-bit per sample companding audio as defined by ITU-T G.711 specification.
		/// </summary>
		ALaw
	}
}
