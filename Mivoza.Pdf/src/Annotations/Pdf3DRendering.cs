/*
 * Exposes a 3D render-mode dictionary as typed properties. Every getter reads the wrapped
 * dictionary and every setter writes straight into it, so nothing is cached. One constructor
 * builds a new dictionary with defaults; the other wraps a dictionary read from a document, so
 * edits change it in place. Colors are stored as four-element arrays: a color-space name followed
 * by three components from 0 to 1. They are converted to and from bytes on each read and write.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
	public class Pdf3DRendering
	{
		#region Constructors


		/// <summary>
		/// Seeds the same defaults the getters fall back to (Solid, opacity 0.5, crease 45), so a
		/// new object reads the same whether or not these keys were written.
		/// </summary>
		public Pdf3DRendering()
		{
			cosDictionary = new PdfCosDictionaryContainer();
			cosDictionary[PdfNames.Type] = PdfNames._3DRenderMode;
			
			cosDictionary[PdfNames.Subtype] = PdfNames.GetMatchingName("/Solid");

			cosDictionary[PdfNames.O] = new PdfCosNumber(0.5);
			cosDictionary[PdfNames.CV] = new PdfCosNumber(45);

		}

		/// <summary>
		/// Wraps the given dictionary without copying it, so property setters modify that
		/// dictionary in place.
		/// </summary>
		internal Pdf3DRendering(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
		}

		#endregion
		
		#region Private Fields

		private PdfCosDictionary cosDictionary;

		#endregion

		#region Pdf

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return cosDictionary;
			}
			set
			{
				cosDictionary = value;
			}
		}

		#endregion

		public PdfRgbColor AuxiliaryColor
		{
			get
			{
				PdfRgbColor color = null;
				// Anything other than a four-element array, including a missing key, yields null.
				PdfCosArray array = cosDictionary[PdfNames.AC] as PdfCosArray;
				if (array != null && array.Length == 4)
				{
					// Element 0 is the color-space name, so the components start at index 1.
					// Adding 0.5 before the byte cast rounds the value: for example, 0.5 * 255 +
					// 0.5 = 128.0 gives 128.
					byte r = (byte)(array.GetElementAsNumber(1) * 255 + 0.5);
					byte g = (byte)(array.GetElementAsNumber(2) * 255 + 0.5);
					byte b = (byte)(array.GetElementAsNumber(3) * 255 + 0.5);
					color = new PdfRgbColor(r, g, b);
				}

				return color;
			}
			set
			{
				// Writing null removes the auxiliary color entry. Otherwise the bytes are scaled
				// back to the 0 to 1 range, so 128 becomes about 0.502.
				if (value != null)
				{
					PdfCosArray array = new PdfCosArray();
					array.Add(PdfNames.DeviceRGB);
					array.Add(new PdfCosNumber(value.R/255.0));
					array.Add(new PdfCosNumber(value.G/255.0));
					array.Add(new PdfCosNumber(value.B/255.0));

					cosDictionary[PdfNames.AC] = array;
				}
				else
				{
					cosDictionary[PdfNames.AC] = null;
				}
			}
		}

		/// <summary>
		/// Uses the same four-element layout and byte conversion as AuxiliaryColor, stored under
		/// the face color key.
		/// </summary>
		public PdfRgbColor FaceColor
		{
			get
			{
				PdfRgbColor color = null;
				PdfCosArray array = cosDictionary[PdfNames.FC] as PdfCosArray;
				if (array != null && array.Length == 4)
				{
					byte r = (byte)(array.GetElementAsNumber(1) * 255 + 0.5);
					byte g = (byte)(array.GetElementAsNumber(2) * 255 + 0.5);
					byte b = (byte)(array.GetElementAsNumber(3) * 255 + 0.5);
					color = new PdfRgbColor(r, g, b);
				}

				return color;
			}
			set
			{
				if (value != null)
				{
					PdfCosArray array = new PdfCosArray();
					array.Add(PdfNames.DeviceRGB);
					array.Add(new PdfCosNumber(value.R / 255.0));
					array.Add(new PdfCosNumber(value.G / 255.0));
					array.Add(new PdfCosNumber(value.B / 255.0));

					cosDictionary[PdfNames.FC] = array;
				}
				else
				{
					cosDictionary[PdfNames.FC] = null;
				}

			}
		}

		public Pdf3DRenderingMode Mode
		{

			get
			{

				Pdf3DRenderingMode mode = Pdf3DRenderingMode.Solid;
				// A missing subtype reads as Solid, and a name that matches none of the branches
				// also falls back to Solid.
				string name = cosDictionary.GetStringValue("/Subtype", "/Solid");

				if (name == "/Solid") mode = Pdf3DRenderingMode.Solid;
				else if (name == "/SolidWireframe") mode = Pdf3DRenderingMode.SolidWireframe;
				else if (name == "/Transparent") mode = Pdf3DRenderingMode.Transparent;
				else if (name == "/TransparentWireframe") mode = Pdf3DRenderingMode.TransparentWireframe;
				else if (name == "/BoundingBox") mode = Pdf3DRenderingMode.BoundingBox;
				else if (name == "/TransparentBoundingBox") mode = Pdf3DRenderingMode.TransparentBoundingBox;
				else if (name == "/TransparentBoundingBoxOutline") mode = Pdf3DRenderingMode.TransparentBoundingBoxOutline;
				else if (name == "/Wireframe") mode = Pdf3DRenderingMode.Wireframe;
				else if (name == "/ShadedWireframe") mode = Pdf3DRenderingMode.ShadedWireframe;
				else if (name == "/HiddenWireframe") mode = Pdf3DRenderingMode.HiddenWireframe;
				else if (name == "/Vertices") mode = Pdf3DRenderingMode.Vertices;
				else if (name == "/ShadedVertices") mode = Pdf3DRenderingMode.ShadedVertices;
				else if (name == "/Illustration") mode = Pdf3DRenderingMode.Illustration;
				else if (name == "/SolidOutline") mode = Pdf3DRenderingMode.SolidOutline;
				else if (name == "/ShadedIllustration") mode = Pdf3DRenderingMode.ShadedIllustration;
				
				return mode;

			}

			// Writes "/" plus the enum member's name, so SolidWireframe becomes /SolidWireframe.
			// The enum names must therefore match the subtype names the getter compares against.
			set
			{

				cosDictionary[PdfNames.Subtype] = PdfNames.GetMatchingName("/" + value.ToString());

			}
		}

		public double Opacity
		{
			get
			{
				return cosDictionary.GetNumberValue("/O", 0.5);

			}
			set
			{
				// Out-of-range values are clamped rather than rejected, so 1.7 is stored as 1 and
				// -0.2 as 0.
				if (value < 0) value = 0;
				if (value > 1) value = 1;

				cosDictionary[PdfNames.O] = new PdfCosNumber(value);
			}
		}

		public double CreaseValue
		{
			get
			{
				return cosDictionary.GetNumberValue("/CV", 45);
			}
			set
			{
				// Clamped to the range 0 to 360 in the same way as Opacity.
				if (value < 0) value = 0;
				if (value > 360) value = 360;

				cosDictionary[PdfNames.CV] = new PdfCosNumber(value);
			}
		}



	}
}
