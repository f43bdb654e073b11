/*
 * Wraps one image found on a page; the image is given at construction, tagged as Image, and
 * read-only afterwards.
 */
namespace Mivoza.Pdf.Content
{
	public class PdfImageVisualObject : PdfVisualObject
	{
		#region Fields

		private PdfVisualImage _image;
		#endregion

		#region Constructors

		internal PdfImageVisualObject(PdfVisualImage image)
		{
			_image = image;
			type = PdfVisualObjectType.Image;
		}
		#endregion

		#region Properties

		public PdfVisualImage Image
		{
			get { return _image; }
		}

		#endregion
	}
}
