using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents an annotation that links to external web locations or to destinations in the current document.
	/// </summary>
	public class PdfLinkAnnotation : PdfAnnotation
	{
		private PdfAction action;
		private PdfDestination destination;

		/// <summary>
		/// Initializes new instance of the PdfLinkAnnotation class.
		/// </summary>
		public PdfLinkAnnotation()
		{
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Link;
			AnnotationDictionary[PdfNames.H] = PdfNames.I;
			// A placeholder unit rectangle so the annotation has a valid /Rect before its bounds
			// are assigned.
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[]{0, 0, 1, 1});

			annotationType = PdfAnnotationType.Link;
		}

		internal PdfLinkAnnotation(PdfCosDictionary annotationDictionary)
			: base(annotationDictionary)
		{
			//initialize action
			PdfCosDictionary dictionary = AnnotationDictionary[PdfNames.A] as PdfCosDictionary;

			if (dictionary != null)
			{
				action = PdfAction.CreateAction(dictionary);
			}

			//initialize direct destination
			PdfCosArray destinationArray = AnnotationDictionary[PdfNames.Dest] as PdfCosArray;

			if (destinationArray != null)
			{
				//try to get page index

				if (destinationArray[0] is PdfCosNumber)
				{
					destination = new PdfPageNumberDestination(destinationArray);
				}
				else
				{
					destination = new PdfPageDirectDestination(destinationArray);
				}
			}
			else
			{
				//try to get named destination
				PdfCosString destinationString = AnnotationDictionary[PdfNames.Dest] as PdfCosString;

				if (destinationString != null)
				{
					// A string or a name under /Dest both produce a named destination. Any other
					// type leaves the destination null.
					destination = new PdfNamedDestination();
					(destination as PdfNamedDestination).NameObject = destinationString;
				}
				else
				{
					PdfCosName destinationName = AnnotationDictionary[PdfNames.Dest] as PdfCosName;

					if (destinationName != null)
					{
						destination = new PdfNamedDestination();
						(destination as PdfNamedDestination).NameObject = destinationName;
					}
				}
			}

			annotationType = PdfAnnotationType.Link;
		}

		/// <summary>
		/// Gets or sets the action to be performed when the annotation is activated. Value can be null.
		/// </summary>
		public PdfAction Action
		{
			get
			{
				return action;
			}

			set
			{
				// Reference equality skips the dictionary write when the same instance is assigned
				// again. A different object with equal content is still written.
				if (!object.ReferenceEquals(action, value))
				{
					action = value;

					if (action != null)
					{
						// Action and destination exclude each other. Setting one removes the other
						// from both the dictionary and the cached field, so the object never
						// carries both /A and /Dest.
						AnnotationDictionary[PdfNames.A] = action.CosAction;
						//remove destination if one exists
						AnnotationDictionary[PdfNames.Dest] = null;
						destination = null;
					}
					else
					{
						AnnotationDictionary[PdfNames.A] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a destination to be displayed when the annotation is opened (for example, when
		/// the user activates the link).
		/// </summary>
		public PdfDestination Destination
		{
			get
			{
				return destination;
			}
			set
			{
				if (!object.ReferenceEquals(destination, value))
				{
					destination = value;

					if (destination != null)
					{
						// This mirrors the Action setter. Assigning a destination clears any
						// action.
						AnnotationDictionary[PdfNames.Dest] = destination.DestinationArray;
						//remove action if one exists
						AnnotationDictionary[PdfNames.A] = null;
						action = null;
					}
					else
					{
						AnnotationDictionary[PdfNames.Dest] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a link's annotation highlight style.
		/// </summary>
		public PdfLinkAnnotationHighlightStyle HighlightStyle
		{
			get
			{
				PdfLinkAnnotationHighlightStyle style = PdfLinkAnnotationHighlightStyle.None;

				string styleValue = AnnotationDictionary.GetStringValue("/H", "");

				switch(styleValue)
				{
					case "/N":
						//no highlight
						style = PdfLinkAnnotationHighlightStyle.None;
						break;
					case "/I":
						style = PdfLinkAnnotationHighlightStyle.Invert;
						break;
					case "/O":
						style = PdfLinkAnnotationHighlightStyle.Outline;
						break;
					case "/P":
						style = PdfLinkAnnotationHighlightStyle.Push;
						break;
					// Unknown or missing /H values read back as None. The constructor writes /I by
					// default.
					default:
						style = PdfLinkAnnotationHighlightStyle.None;
						break;
				}

				return style;
			}
			set
			{
				// Writes "/" plus the first letter of the enum member name, e.g. Invert becomes
				// "/I" and Outline becomes "/O". The getter's switch depends on these letters, so
				// renaming or adding members must keep their first letters distinct.
				AnnotationDictionary[PdfNames.H] = new PdfCosName("/" + value.ToString().Substring(0, 1));
			}
		}

		/// <summary>
		/// Gets or sets the border color. Value can be null.
		/// </summary>
		public PdfColor BorderColor
		{
			get
			{
				PdfColor color = null;

				PdfCosArray arr = AnnotationDictionary[PdfNames.C] as PdfCosArray;

				if (arr != null)
				{
					double[] values = arr.ToDoubleArray();

					// Arrays of any length other than 1, 3 or 4 give a null colour.
					switch (values.Length)
					{
						case 1:
							color = new PdfGrayColor(values[0]);
							break;
						case 3:
							// Components are scaled from 0..1 to bytes, with rounding. For
							// example, 0.5 becomes (byte)128.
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
					if(value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
					}

					double[] colorValues = value.Components;

					AnnotationDictionary[PdfNames.C] = new PdfCosArray(colorValues);
				}
				else
				{
					AnnotationDictionary[PdfNames.C] = null;
				}

				// The appearance is rebuilt after every colour change, including when the colour
				// is set to null, so the drawn border stays in sync.
				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Gets or sets the width, in points, of the annotation border. If border width is 0 border is invisible.
		/// </summary>
		public double BorderWidth
		{
			get
			{
				// Without a /BS dictionary, or without /W inside it, the width reads as 1.
				double borderWidth = 1;

				PdfCosDictionary borderStyleDictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

				if (borderStyleDictionary != null)
				{
					borderWidth = borderStyleDictionary.GetNumberValue("/W", 1);
				}

				return borderWidth;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}

				// The appearance is rebuilt only when the width actually changes. Assigning 1 to a
				// link with no /BS writes nothing.
				if(value != BorderWidth)
				{
					PdfCosDictionary dictionary = AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;

					if (dictionary == null)
					{
						dictionary = new PdfCosDictionary();
						AnnotationDictionary[PdfNames.BS] = dictionary;
						// A new border style dictionary gets /S set to S (solid) along with the
						// width.
						dictionary[PdfNames.S] = PdfNames.S;
					}

				
					dictionary[PdfNames.W] = new PdfCosNumber(value);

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

				// Changing the rectangle resizes the bounding box, so the appearance is redrawn.
				CreateAppearanceStream();
			}
		}

		/// <summary>
		/// Rebuilds the normal appearance (/AP /N) as a compressed form XObject. The border is
		/// stroked only when a colour is set and the width is greater than 0.
		/// </summary>
		internal override void CreateAppearanceStream()
		{
			PdfCosStream apearanceStream = new PdfCosStream();

			apearanceStream[PdfNames.Type] = PdfNames.XObject;
			apearanceStream[PdfNames.Subtype] = PdfNames.Form;
			apearanceStream[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procSet = new PdfCosArray();
			procSet.Add(PdfNames.PDF);

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procSet;

			apearanceStream[PdfNames.Resources] = resources;

			//set bounds

			//for rotation 0 and 180 image has same rectangle
			//for rotation 90 and 270 image has switched width and height

			PdfStandardRectangle baseRectangle = StandardRectangle;

			double width = baseRectangle.Width;
			double height = baseRectangle.Height;

			//get rotation value
			int rotation = this.Rotation;

			// For a quarter turn, the form's bounding box takes the page rectangle with width and
			// height swapped. A 100x20 rectangle rotated 90 becomes a 20x100 box.
			if (rotation == 90 || rotation == -90 || rotation == 270 || rotation == -270)
			{
				width = baseRectangle.Height;
				height = baseRectangle.Width;
			}

			double[] bounds = new double[] { 0, 0, width, height };

			apearanceStream[PdfNames.BBox] = new PdfCosArray(bounds);


			//set matrix
			double[] matrix = ContentStreamWriter.GetNormalizationMatrix(bounds, rotation);

			apearanceStream[PdfNames.Matrix] = new PdfCosArray(matrix);

			//create stream
			apearanceStream.InternalStream = new PdfBlockStream();

			//draw border
			double borderWidth = BorderWidth;

			// The border colour getter is called twice here, so the colour array is parsed twice.
			if (this.BorderColor != null && borderWidth > 0)
			{
				int length = this.BorderColor.WriteComponents(doubleBuffer, 0);

				PdfTokenWriter.WriteColor(apearanceStream.InternalStream, doubleBuffer, 0, length, true);

				PdfTokenWriter.WriteNumbers(apearanceStream.InternalStream, borderWidth);
				PdfTokenWriter.WriteText(apearanceStream.InternalStream, "w\n");

				// The rectangle is inset by half the border width so a stroke centred on its path
				// stays inside the bounding box. For example, a width of 2 in a 100x20 box draws
				// "1 1 98 18 re".
				PdfTokenWriter.WriteNumbers(apearanceStream.InternalStream, borderWidth / 2, borderWidth / 2, width - borderWidth, height - borderWidth);
				PdfTokenWriter.WriteText(apearanceStream.InternalStream, "re S\n");
			}

			//compress apearance stream
			apearanceStream.InternalStream = StreamFilters.FlateEncode(apearanceStream.InternalStream);

			// /FlateDecode must match the compression applied just above, or readers will
			// misdecode the stream.
			apearanceStream[PdfNames.Filter] = PdfNames.FlateDecode;

			//create apearance dictionary
			PdfCosDictionary apearanceDictionary = new PdfCosDictionary();
			apearanceDictionary[PdfNames.N] = apearanceStream;

			AnnotationDictionary[PdfNames.AP] = apearanceDictionary;

			appearance = new PdfAnnotationAppearance(apearanceStream);
		}
	}
}
