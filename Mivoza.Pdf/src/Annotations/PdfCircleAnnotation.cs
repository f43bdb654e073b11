/*
 * Keeps the circle annotation's state in its annotation dictionary and rebuilds the appearance
 * stream whenever the rectangle, border width, either color or (through the base Opacity setter)
 * the opacity changes. The color getters turn the /IC and /C arrays into gray, RGB or CMYK colors
 * by component count, and the setters accept only those three color spaces. CreateAppearanceStream
 * reads these properties, builds a form XObject with four Bézier curves tracing an ellipse,
 * compresses it with Flate and stores it as the normal appearance under /AP.
 */
using System;
using System.Diagnostics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents a circle annotation.
	/// </summary>
	[DebuggerDisplay("{annotationType}")]
	public class PdfCircleAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Creates new instance of PdfCircleAnnotation.
		/// </summary>
		public PdfCircleAnnotation()
		{
			// A new annotation starts with a 1×1 rectangle and a red border (1, 0, 0), and gets
			// its /AP straight away.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Circle;
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[4] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[3] { 1, 0, 0 });
			annotationType = PdfAnnotationType.Circle;
			this.CreateAppearanceStream();

		}

		/// <summary>
		/// Wraps an existing dictionary without regenerating its appearance, so any /AP it already
		/// has is kept.
		/// </summary>
		internal PdfCircleAnnotation(PdfCosDictionary annotationDictionary)
			: base(annotationDictionary)
		{
			annotationType = PdfAnnotationType.Circle;
		}

		/// <summary>
		/// Gets or sets the annotation interior color.
		/// </summary>
		public PdfColor InteriorColor
		{
			get
			{
				PdfColor color = null;
				PdfCosArray colorArray = AnnotationDictionary[PdfNames.IC] as PdfCosArray;
				if (colorArray != null)
				{
					double[] components = colorArray.ToDoubleArray();
					// Arrays with any component count other than 1, 3 or 4 give null, which the
					// appearance code treats as no color.
					switch (components.Length)
					{
						case 1:
							color = new PdfGrayColor(components[0]);
							break;

						case 3:
							// RGB components in 0–1 are scaled to bytes with rounding, e.g. 0.5
							// gives 255 * 0.5 + 0.5 = 128.
							color = new PdfRgbColor((byte)(255 * components[0] + 0.5), (byte)(255 * components[1] + 0.5), (byte)(255 * components[2] + 0.5));
							break;

						case 4:
							color = new PdfCmykColor(components[0], components[1], components[2], components[3]);
							break;
					}
				}

				return color;
			}

			set
			{
                if (this.InteriorColor != value)
				{
					if (value != null)
					{
						// Other color spaces are rejected before the dictionary is changed, so a
						// failed set leaves /IC and the appearance as they were.
						if (value.ColorSpace.Type != PdfColorSpaceType.Gray
							&& value.ColorSpace.Type != PdfColorSpaceType.Rgb
							&& value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
						{
							throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
						}

						double[] components = value.Components;
						AnnotationDictionary[PdfNames.IC] = new PdfCosArray(components);
					}
					else
					{
						// Clearing /IC makes the getter return null, so the rebuilt ellipse has no
						// fill.
						AnnotationDictionary[PdfNames.IC] = null;
					}

					this.CreateAppearanceStream();
				}
			}
		}

		/// <summary>
		/// Gets or sets the annotation border color.
		/// </summary>
		public PdfColor BorderColor
		{
			get
			{
				PdfColor borderColor = null;
				PdfCosArray colorArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (colorArray != null)
				{
					double[] components = colorArray.ToDoubleArray();
					switch (components.Length)
					{
						case 1:
							borderColor = new PdfGrayColor(components[0]);
							break;

						case 3:
							borderColor = new PdfRgbColor((byte)(255 * components[0] + 0.5), (byte)(255 * components[1] + 0.5), (byte)(255 * components[2] + 0.5));
							break;

						case 4:
							borderColor = new PdfCmykColor(components[0], components[1], components[2], components[3]);
							break;
					}
				}

				return borderColor;
			}
			set
			{
				// Unlike InteriorColor, this setter always rebuilds the appearance, even when the
				// color is unchanged.
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray
						&& value.ColorSpace.Type != PdfColorSpaceType.Rgb
						&& value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
					}

					double[] components = value.Components;
					AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
				}
				else
				{
					AnnotationDictionary[PdfNames.C] = null;
				}

				this.CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the annotation border width.
		/// </summary>
		public double BorderWidth
		{
			get
			{
				// Defaults to 1.0 when there is no /BS dictionary or it has no /W entry.
				double width = 1.0;
				PdfCosDictionary borderStyleDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (borderStyleDictionary != null)
				{
					width = borderStyleDictionary.GetNumberValue("/W", 1.0);
				}

				return width;
			}
			set
			{
				// Zero is allowed; it removes the stroke from the appearance.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}

				if (value != BorderWidth)
				{
					PdfCosDictionary borderStyleDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					// The border style dictionary is created only on the first width change.
					if (borderStyleDictionary == null)
					{
						borderStyleDictionary = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.BS] = borderStyleDictionary;
						borderStyleDictionary[PdfNames.S] = PdfNames.S;
					}

					borderStyleDictionary[PdfNames.W] = new PdfCosNumber(value); 
					this.CreateAppearanceStream();
				}
			}
		}

		internal override PdfStandardRectangle StandardRectangle
		{
			get
			{
				return base.StandardRectangle;
			}
			set
			{
				// A new rectangle changes the bounding box, so the appearance has to be rebuilt.
				base.StandardRectangle = value;
				this.CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Called with new appearance is needed.
		/// </summary>
		internal override void CreateAppearanceStream()
		{
            PdfCosStream appearanceStream = new PdfCosStream();
            appearanceStream[PdfNames.Type] = PdfNames.XObject;
            appearanceStream[PdfNames.Subtype] = PdfNames.Form;
            appearanceStream[PdfNames.FormType] = new PdfCosNumber(1.0);
            PdfCosArray procset = new PdfCosArray();
            procset.Add(PdfNames.PDF);
            PdfCosDictionary resourcesDictionaries = new PdfCosDictionary();
            resourcesDictionaries[PdfNames.ProcSet] = procset;
            string opacityGsString = "";
            // The ExtGState and its gs operator are added only for opacities in [0, 1); full
            // opacity needs no graphics state.
            if (Opacity < 1.0 && Opacity >= 0.0)
            {
                PdfCosDictionaryContainer extGsDictionary = new PdfCosDictionaryContainer();
                extGsDictionary[PdfNames.Type] = PdfNames.ExtGState;
                extGsDictionary[PdfNames.CA] = new PdfCosNumber(Opacity);
                extGsDictionary[PdfNames.ca] = new PdfCosNumber(Opacity);
                PdfCosDictionary dicrionary = new PdfCosDictionary();
                dicrionary["/Opacity"] = extGsDictionary;
                resourcesDictionaries[PdfNames.ExtGState] = dicrionary;
                opacityGsString = "/Opacity gs\r\n";
            }
            appearanceStream[PdfNames.Resources] = resourcesDictionaries;

            PdfStandardRectangle pciture = this.StandardRectangle;

            double width = pciture.Width;
            double height = pciture.Height;
            int rotation = this.Rotation;
            // Quarter-turn rotations swap the sides, e.g. a 100×50 rectangle at rotation 90 gives
            // the box 0 0 50 100.
            if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
            {
                width = pciture.Height;
                height = pciture.Width;
            }

            double[] boundingbox = new double[] { 0, 0, width, height };
            appearanceStream[PdfNames.BBox] = new PdfCosArray(boundingbox);
            // The matrix computed for this box and rotation is stored as the form's /Matrix.
            double[] matrix = ContentStreamWriter.GetNormalizationMatrix(boundingbox, rotation);
            appearanceStream[PdfNames.Matrix] = new PdfCosArray(matrix);
            appearanceStream.InternalStream = new PdfBlockStream();
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, opacityGsString);

            double borderWidth = this.BorderWidth;
            // The paint operator is picked by index: a border adds 2 and an interior color adds 1.
            // Both give 3 ("B"), a border only gives "S", a fill only gives "f", and neither
            // leaves an empty string, so the path is built but never painted.
            string[] kind = new string[4] { "", "f", "S", "B" };
            int index = 0;
            if (this.BorderColor != null && borderWidth > 0)
            {
                // The components go through the shared doubleBuffer; the boolean is true for the
                // border color and false for the interior color.
                int count = this.BorderColor.WriteComponents(this.doubleBuffer, 0);
                PdfTokenWriter.WriteColor(appearanceStream.InternalStream, this.doubleBuffer, 0, count, true);
                index = 2;
            }

            if (this.InteriorColor != null)
            {
                int count = this.InteriorColor.WriteComponents(this.doubleBuffer, 0);
                PdfTokenWriter.WriteColor(appearanceStream.InternalStream, this.doubleBuffer, 0, count, false);
                index++;
            }

            // With width 0 no w operator is written, and index stays below 2, so nothing is
            // stroked.
            if (borderWidth > 0)
            {
                PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, borderWidth);
                PdfTokenWriter.WriteText(appearanceStream.InternalStream, "w\n");
            }

            // The usual factor for placing Bézier control points so that each of the four curves
            // approximates a quarter of an ellipse.
            double k = 0.5522999763488770;
            double x = width / 2;
            double y = height / 2;
            // The radii are shrunk by half the border width plus 1 so the stroke stays inside the
            // box, e.g. width 100 and border 2 give center 50 and a = 48, so the stroke reaches x
            // = 99.
            double a = (width - borderWidth) / 2 - 1;
            double b = (height - borderWidth) / 2 - 1;

            // The path starts at the rightmost point and runs counterclockwise through the top,
            // left and bottom points back to the start.
            PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, x + a, y);
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, "m\n");
            PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, x + a, y + b * k, x + a * k, y + b, x, y + b);
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, "c\n");
            PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, x - a * k, y + b, x - a, y + b * k, x - a, y);
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, "c\n");
            PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, x - a, y - b * k, x - a * k, y - b, x, y - b);
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, "c\n");
            PdfTokenWriter.WriteNumbers(appearanceStream.InternalStream, x + a * k, y - b, x + a, y - b * k, x + a, y);
            PdfTokenWriter.WriteText(appearanceStream.InternalStream, "c\n");

            PdfTokenWriter.WriteText(appearanceStream.InternalStream, kind[index] + "\n");

            // The stream is compressed after all operators are written, and /Filter is set to
            // FlateDecode to match.
            appearanceStream.InternalStream = StreamFilters.FlateEncode(appearanceStream.InternalStream);
            appearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

            PdfCosDictionary appearanceDictionary = new PdfCosDictionary();
            appearanceDictionary[PdfNames.N] = appearanceStream;
            // Replaces any earlier /AP dictionary and keeps the appearance field in step with it.
            AnnotationDictionary[PdfNames.AP] = appearanceDictionary;
            appearance = new PdfAnnotationAppearance(appearanceStream);
		}
	}
}
