namespace Mivoza.Pdf.Render.Pcl
{
	/// <summary>
	/// Surfaces that store one packed int per pixel.
	/// </summary>
	internal interface TemplateManager
	{
		int[] Bitmap { get; }
	}
}
