/*
 * Reads a soft-mask dictionary into one object holding the mask form XObject from G, a backdrop
 * colour from BC, a luminosity flag from S and an optional transfer function from TR.
 * FromDictionary creates the object and fills every property except SoftMaskSurface, which it
 * leaves null. The mask form's transparency group decides only how many components the default
 * backdrop has when BC is missing.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Render.Pcl;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicSoftMask
    {

		private PdfFormXObject _mask;
		private double[] _backdropColor;
		private bool _luminosity;
		private PdfRenderingSurface _softMaskSurface;
		private PdfFunction _transferFunction;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfFormXObject Mask
		{
			get { return _mask; }
			set { _mask = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Luminosity
		{
			get { return _luminosity; }
			set { _luminosity = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public double[] BackdropColor
		{
			get { return _backdropColor; }
			set { _backdropColor = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfRenderingSurface SoftMaskSurface
		{
			get { return _softMaskSurface; }
			set { _softMaskSurface = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfFunction TransferFunction
		{
			get { return _transferFunction; }
			set { _transferFunction = value; }
		}

		/// <summary>
		/// Returns null when the G entry is not a stream.
		/// </summary>
		internal static GraphicSoftMask FromDictionary(PdfCosDictionary cosObject)
		{
			GraphicSoftMask softMaskObject = null;
			PdfCosStream formCosObject = cosObject[PdfNames.G] as PdfCosStream;
			if (formCosObject != null)
			{
				softMaskObject = new GraphicSoftMask();
				softMaskObject.Mask = new PdfFormXObject(formCosObject);
				// The cast yields null when the form has no transparency group or one of another
				// type, and the gray fallback below then applies.
				var transGroup = softMaskObject.Mask.TransparencyGroup as PdfTransparencyGroup;
				// Falls back to gray when the group gives no colour space. This only sets how many
				// zeros the default backdrop has.
				PdfColorSpace colorSpace = new PdfGrayColorSpace();
				if (transGroup != null && transGroup.ColorSpace != null)
				{
					colorSpace = transGroup.ColorSpace;
				}
				PdfCosArray cosArray = cosObject[PdfNames.BC] as PdfCosArray;
				if (cosArray != null)
				{
					// The BC values are taken as they are; their count is not checked against the
					// colour space's component count.
					softMaskObject.BackdropColor = CosArrayConverter.ToDoubleArray(cosArray);
				}
				else
				{
					// A new double array of n entries holds n zeros, so with the gray fallback the
					// backdrop is a single 0.
					softMaskObject.BackdropColor = new double[colorSpace.ColorComponentCount];
				}
				// Any S value other than Luminosity, including none at all, gives false.
				softMaskObject.Luminosity = cosObject.GetKeyValueAsString(PdfNames.S, "") == "/Luminosity";

				PdfCosDictionary transferFunctionDict = cosObject[PdfNames.TR] as PdfCosDictionary;
				if (transferFunctionDict != null)
				{
					// A TR entry that is not a dictionary object, or no TR at all, leaves
					// TransferFunction null.
					softMaskObject._transferFunction = PdfFunction.CreateFromCosFunction(transferFunctionDict);
				}
			}
			return softMaskObject;
		}
	}
}
