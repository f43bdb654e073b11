/*
 * Describes one form XObject drawn on a page: its ID, width, height, a corner point array, a
 * transparency group and the visual objects read from inside it, so page content can nest. Library
 * code fills each property through internal setters, and outside code can only read them.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfFormXObjectVisualObject : PdfVisualObject
	{
		#region Fields

		private string _formXObjectID;

		private double _width;

		private double _height;

		private PdfVisualObjectCollection _visualObjects;

		private PdfPoint[] _formXObjectCorners;

		private PdfGroupXObject _groupXObject;
		#endregion

		#region Constructor
		/// <summary>
		/// Sets only the type tag; the other fields stay null or zero until library code assigns
		/// them.
		/// </summary>
		internal PdfFormXObjectVisualObject()
		{
			type = PdfVisualObjectType.FormXObject;
		}
		#endregion

		#region Properties

		public string FormXObjectID
		{
			get { return _formXObjectID; }
			internal set { _formXObjectID = value; }
		}

		public double Width
		{
			get { return _width; }
			internal set { _width = value; }
		}

		public double Height
		{
			get { return _height; }
			internal set { _height = value; }
		}

		public PdfVisualObjectCollection VisualObjects
		{
			get { return _visualObjects; }
			internal set { _visualObjects = value; }
		}

		public PdfPoint[] FormXObjectCorners
		{
			get { return _formXObjectCorners; }
			internal set { _formXObjectCorners = value; }
		}

		public PdfGroupXObject TransparencyGroup
		{
			get { return _groupXObject; }
			internal set { _groupXObject = value; }
		}
		
		#endregion
	}
}
