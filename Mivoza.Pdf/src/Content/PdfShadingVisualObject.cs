/*
 * Records one shading painted on a page as its ID string and the shading object. Both are set
 * internally after construction, and the type tag is Shading.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfShadingVisualObject : PdfVisualObject
	{
		#region Fields

		private string _shadingID;

		private PdfShading _shading;
		#endregion

		#region Constructors
		internal PdfShadingVisualObject()
		{
			type = PdfVisualObjectType.Shading;
		}
		#endregion

		#region Properties

		public string ShadingID
		{
			get { return _shadingID; }
			internal set { _shadingID = value; }
		}

		public PdfShading Shading
		{
			get { return _shading; }
			internal set { _shading = value; }
		}
		
		#endregion
	}
}
