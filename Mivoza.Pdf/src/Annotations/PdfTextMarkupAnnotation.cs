/*
 * Models a markup annotation over text whose subtype is highlight, squiggly, strike-out or
 * underline. It rebuilds the normal appearance stream whenever the subtype, rectangle or color
 * changes. Each setter first writes the annotation dictionary and then calls
 * CreateAppearanceStream, which reads those entries back through the getters, so the order of
 * these two steps matters. The appearance is a Flate-compressed form XObject sized to the
 * annotation rectangle. It can carry a blend or opacity graphics state and draws commands chosen
 * by the markup type.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents the markup annotation that represents highlighting, strikethrough, or underlining text.
	/// </summary>
	public class PdfTextMarkupAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Initializes a new instance of PdfTextMarkupAnnotation class.
		/// </summary>
		public PdfTextMarkupAnnotation()
		{
			// The defaults are a highlight subtype, a 1x1 rectangle and color components (1, 1,
			// 0), which TextMarkupColor reads back as RGB 255, 255, 0.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Highlight;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 1, 0 });
			annotationType = PdfAnnotationType.TextMarkup;
			// The appearance is built last because it reads the subtype, rectangle and color set
			// just above.
			CreateAppearanceStream();
		}

		/// <summary>
		/// A loaded dictionary keeps whatever appearance it already has; no stream is generated
		/// here.
		/// </summary>
		internal PdfTextMarkupAnnotation(PdfCosDictionary dictionary) : base(dictionary) { }

		/// <summary>
		/// Represents markup annotation text markup type.
		/// </summary>
		public PdfTextMarkupAnnotationType TextMarkupType
		{
			get
			{
				PdfTextMarkupAnnotationType type = PdfTextMarkupAnnotationType.Highlight;
				// A missing or unrecognised subtype keeps the initial Highlight value.
				string subType = AnnotationDictionary.GetStringValue("/Subtype", "");

				if (subType == "/Highlight")
				{
					type = PdfTextMarkupAnnotationType.Highlight;
				}
				else if (subType == "/Squiggly")
				{
					type = PdfTextMarkupAnnotationType.Squiggly;
				}
				else if (subType == "/StrikeOut")
				{
					type = PdfTextMarkupAnnotationType.StrikeOut;
				}
				else if (subType == "/Underline")
				{
					type = PdfTextMarkupAnnotationType.Underline;
				}

				return type;
			}
			set
			{
				// Comparing with the current type skips an unneeded rebuild of the appearance.
				if (value != TextMarkupType)
				{
					// The enum name gets a leading slash, for example StrikeOut becomes
					// "/StrikeOut", which is one of the strings the getter matches.
					AnnotationDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
					CreateAppearanceStream();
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
				base.StandardRectangle = value;

				// The quad points list the upper-left, upper-right, lower-left and lower-right
				// corners. For example, LLX 10, LLY 20, URX 110, URY 40 gives 10 40 110 40 10 20
				// 110 20.
				AnnotationDictionary[PdfNames.QuadPoints] = new PdfCosArray(new double[] { value.LLX, value.URY, value.URX, value.URY, value.LLX, value.LLY, value.URX, value.LLY });
				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the text markup color.
		/// </summary>
		public PdfColor TextMarkupColor
		{
			get
			{
				PdfColor color = null;
				PdfCosArray colorArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;

				if (colorArray != null)
				{
					// The component count selects the color space: 1 is gray, 3 is RGB and 4 is
					// CMYK; any other length returns null.
					double[] values = colorArray.ToDoubleArray();

					switch (values.Length)
					{
						case 1:
							color = new PdfGrayColor(values[0]);
							break;
						case 3:
							// Each 0 to 1 component is scaled to a byte and rounded, so 0.5 gives
							// 255 * 0.5 + 0.5 = 128.
							color = new PdfRgbColor((byte)(255 * values[0] + 0.5), (byte)(255 * values[1] + 0.5), (byte)(255 * values[2] + 0.5));
							break;
						case 4:
							color = new PdfCmykColor(values[0], values[1], values[2], values[3]);
							break;
					}
				}

				return color;
			}
			set
			{
				if (value != null)
				{
					// Only these three spaces produce the 1, 3 or 4 component arrays that the
					// getter can read back.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("TextMarkupColor", "TextMarkupColor must be Gray, RGB or CMYK.");
					}

					double[] values = value.Components;

					AnnotationDictionary[PdfNames.C] = new PdfCosArray(values);
				}
				else
				{
					// With no color, CreateAppearanceStream writes no drawing commands, leaving
					// only any graphics state operator in the stream.
					AnnotationDictionary[PdfNames.C] = null;
				}

				CreateAppearanceStream();
			}
		}

		internal override void CreateAppearanceStream()
		{
			PdfCosStream pictureStream = new PdfCosStream();
			pictureStream[PdfNames.Type] = PdfNames.XObject;
			pictureStream[PdfNames.Subtype] = PdfNames.Form;
			pictureStream[PdfNames.FormType] = new PdfCosNumber(1.0);

			PdfCosArray procSetArray = new PdfCosArray();
			procSetArray.Add(PdfNames.PDF);

			PdfCosDictionary resourcesDictionary = new PdfCosDictionary();
			resourcesDictionary[PdfNames.ProcSet] = procSetArray;

			string veil = "";

			// A highlight always gets the multiply blend state regardless of Opacity. Other types
			// get a graphics state only when Opacity is at least 0 and below 1.
			if (TextMarkupType == PdfTextMarkupAnnotationType.Highlight)
			{
				PdfCosDictionaryContainer extGState = new PdfCosDictionaryContainer();
				extGState[PdfNames.Type] = PdfNames.ExtGState;
				extGState[PdfNames.BM] = PdfNames.Multiply;
				PdfCosDictionary extGStates = new PdfCosDictionary();
				extGStates["/MultiplyBlendMode"] = extGState;
				resourcesDictionary[PdfNames.ExtGState] = extGStates;

				// The operator that applies the named state is written first, so it affects all
				// drawing that follows.
				veil = "/MultiplyBlendMode gs\r\n";
			}
			else if (Opacity < 1 && Opacity >= 0)
			{
				PdfCosDictionaryContainer extGState = new PdfCosDictionaryContainer();
				extGState[PdfNames.Type] = PdfNames.ExtGState;
				extGState[PdfNames.CA] = new PdfCosNumber(Opacity);
				extGState[PdfNames.ca] = new PdfCosNumber(Opacity);
				extGState[PdfNames.BM] = PdfNames.Multiply;
				PdfCosDictionary extGStates = new PdfCosDictionary();
				extGStates["/Opacity"] = extGState;
				resourcesDictionary[PdfNames.ExtGState] = extGStates;

				veil = "/Opacity gs\r\n";
			}

			pictureStream[PdfNames.Resources] = resourcesDictionary;

			PdfStandardRectangle pictureStandardRectangle = StandardRectangle;
			double pageWidth = pictureStandardRectangle.Width;
			double pageHeight = pictureStandardRectangle.Height;
			int rotation = Rotation;

			// For quarter-turn rotations, width and height are swapped so the bounding box covers
			// the rotated area. For example, a 100x20 rectangle at 90 degrees gives a BBox of 0 0
			// 20 100.
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				pageWidth = pictureStandardRectangle.Height;
				pageHeight = pictureStandardRectangle.Width;
			}

			double[] pictureBRectangle = new double[] { 0, 0, pageWidth, pageHeight };
			pictureStream[PdfNames.BBox] = new PdfCosArray(pictureBRectangle);
			double[] matrix = ContentStreamWriter.GetNormalizationMatrix(pictureBRectangle, rotation);
			pictureStream[PdfNames.Matrix] = new PdfCosArray(matrix);

			pictureStream.InternalStream = new PdfBlockStream();
			PdfTokenWriter.WriteText(pictureStream.InternalStream, veil);

			PdfColor color = TextMarkupColor;

			if (color != null)
			{
				// doubleBuffer receives the color components, and cvalue is how many there are.
				// The last WriteColor argument is false only for highlight, which fills, while the
				// other types stroke.
				int cvalue = color.WriteComponents(doubleBuffer, 0);

				switch (TextMarkupType)
				{
					case PdfTextMarkupAnnotationType.Highlight:
						PdfTokenWriter.WriteColor(pictureStream.InternalStream, doubleBuffer, 0, cvalue, false);
						PdfTokenWriter.WriteText(pictureStream.InternalStream, "0 0 ");
						PdfTokenWriter.WriteNumbers(pictureStream.InternalStream, new double[] { pageWidth, pageHeight });
						PdfTokenWriter.WriteText(pictureStream.InternalStream, "re f");
						break;
					case PdfTextMarkupAnnotationType.Underline:
						PdfTokenWriter.WriteText(pictureStream.InternalStream, "1 w ");
						PdfTokenWriter.WriteColor(pictureStream.InternalStream, doubleBuffer, 0, cvalue, true);
						// The underline is a 1-unit-wide line at y 0.5, so it spans y 0 to 1 at
						// the bottom of the box.
						PdfTokenWriter.WriteText(pictureStream.InternalStream, "0 0.5 m ");
						PdfTokenWriter.WriteNumbers(pictureStream.InternalStream, new double[] { pageWidth });
						PdfTokenWriter.WriteText(pictureStream.InternalStream, "0.5 l S");
						break;
					case PdfTextMarkupAnnotationType.StrikeOut:
						PdfTokenWriter.WriteColor(pictureStream.InternalStream, doubleBuffer, 0, cvalue, true);
						PdfTokenWriter.WriteText(pictureStream.InternalStream, "0 ");
						// The strike-out is drawn across the middle of the box, at half its
						// height.
						PdfTokenWriter.WriteNumbers(pictureStream.InternalStream, new double[] { pageHeight / 2 });
						PdfTokenWriter.WriteText(pictureStream.InternalStream, "m ");
						PdfTokenWriter.WriteNumbers(pictureStream.InternalStream, new double[] { pageWidth, pageHeight / 2 });
						PdfTokenWriter.WriteText(pictureStream.InternalStream, " l S");
						break;
					case PdfTextMarkupAnnotationType.Squiggly:
						PdfTokenWriter.WriteColor(pictureStream.InternalStream, doubleBuffer, 0, cvalue, true);
						PdfTokenWriter.WriteText(pictureStream.InternalStream, "0 0 m ");

						// The squiggle alternates between y 2 and y 0 every 2 units. For example,
						// a width of 7 gives points (2,2), (4,0) and (6,2) and stops before 7.
						bool upValue = true;
						double step = 2;

						for (double i = step; i < pageWidth; i += step)
						{
							PdfTokenWriter.WriteNumbers(pictureStream.InternalStream, new double[] { i, upValue ? step : 0 });
							PdfTokenWriter.WriteText(pictureStream.InternalStream, "l ");
							upValue = !upValue;
						}

						PdfTokenWriter.WriteText(pictureStream.InternalStream, "S");
						break;
				}
			}

			// Compression runs only after all content is written, and the Filter entry is set to
			// match it.
			pictureStream.InternalStream = StreamFilters.FlateEncode(pictureStream.InternalStream);
			pictureStream[PdfNames.Filter] = PdfNames.FlateDecode;

			PdfCosDictionary picturenL = new PdfCosDictionary();
			picturenL[PdfNames.N] = pictureStream;

			// The new AP dictionary holds only N, so it replaces any earlier appearance entries.
			AnnotationDictionary[PdfNames.AP] = picturenL;

			appearance = new PdfAnnotationAppearance(pictureStream);
		}
	}
}
