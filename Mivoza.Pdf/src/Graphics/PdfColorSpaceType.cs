namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// PDF color space types.
	/// </summary>
	public enum PdfColorSpaceType
	{
		/// <summary>
		/// Unknown color space.
		/// </summary>
		Unknown,

		/// <summary>
		/// RGB color model. 
		/// </summary>
		Rgb,

		/// <summary>
		/// Cmyk color model.
		/// </summary>
		Cmyk,

		/// <summary>
		/// Gray color model.
		/// </summary>
		Gray,

		/// <summary>
		/// CIE-based gray color space.
		/// </summary>
		CalGray,

		/// <summary>
		/// CIE-based ABC color space. 
		/// </summary>
		CalRgb,

		/// <summary>
		/// CIE-based three-component 𝐿 ∗ 𝑎 ∗ 𝑏 ∗ color space.
		/// </summary>
		Lab,

		/// <summary>
		/// ICC-based color space.
		/// </summary>
		IccBased,

		/// <summary>
		/// Indexed color space.
		/// </summary>
		Indexed,

		/// <summary>
		/// Separation color space.
		/// </summary>
		Separation,

		/// <summary>
		/// DeviceN color space. 
		/// </summary>
		DeviceN,

		/// <summary>
		///  A special color space in which the colors themselves are described by separate operands.
		/// </summary>
		Pattern,

		// Other names the callers use.
		DeviceGray = Gray,
		DeviceRgb = Rgb,
		DeviceCmyk = Cmyk,
		RGB = Rgb,
		CMYK = Cmyk,
		ICCBased = IccBased,
		ICCBasedColorSpace = IccBased,
		LabColorSpace = Lab,
		CalGrayColorSpace = CalGray,
		CalRGBColorSpace = CalRgb,
	}
}
