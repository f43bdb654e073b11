/*
 * Base colour space that keeps the COS object it was read from, a generated resource name, the
 * stroke and fill operators and a type tag, with defaults that subclasses override.
 * CreateFromCosColorSpace is the factory: it reads a COS name or array and returns the matching
 * subclass. ToRgbColor passes a colour's components through ConvertToRgb into a byte buffer owned
 * by the instance, then builds the RGB colour from the first three bytes. The base class itself
 * reports one component, a gray device type, no colour creation and an empty RGB conversion.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	public class PdfColorSpace
	{
		/// <summary>
		/// Scratch output for ConvertToRgb, reused by every ToRgbColor call on this instance;
		/// ToRgbColor reads only bytes 0 to 2.
		/// </summary>
		protected byte[] workBuffer;
        protected string strokeOperator;
        protected string fillOperator;
		private PdfCosObject cosObject;
		protected string name;
		protected PdfColorSpaceType type;

		internal PdfColorSpace(PdfCosObject cosObject)
		{
			this.cosObject = cosObject;
			type = PdfColorSpaceType.Unknown;
			// "/CS_" followed by the 32 upper-case hex digits of a new GUID, so each instance gets
			// its own name unless Name is assigned.
			name ="/CS_" + Guid.NewGuid().ToString("N").ToUpper();
			strokeOperator = "SC";
			fillOperator = "sc";
			workBuffer = new byte[8];
		}

		internal string StrokeOperator
		{
			get
			{
				return strokeOperator;
			}
		}

		internal string FillOperator
		{
			get
			{
				return fillOperator;
			}
		}

		internal PdfCosObject ColorSpaceObject
		{
			get
			{
				return cosObject;
			}

			set
			{
				cosObject = value;
			}
		}

		/// <summary>
		/// The colour space array, for spaces that are written as one.
		/// </summary>
		internal PdfCosArray ColorSpaceArray
		{
			get
			{
				// Null when the space wraps a name, wraps nothing, or was built without an array.
				return cosObject as PdfCosArray;
			}
		}

		public PdfCosObject CosObject
		{
			get
			{
				return cosObject;
			}
		}

		internal virtual string Name
		{
			get
			{
				return name;
			}

			set
			{
				name = value;
			}
		}

		public PdfColorSpaceType Type
		{
			get
			{
				return type;
			}
		}

		/// <summary>
		/// PdfColor.Components sizes its array from this count, so a subclass that writes more
		/// values must raise it.
		/// </summary>
		public virtual int ColorComponentCount
		{
			get
			{
				return 1;
			}
		}

		internal virtual PdfColorSpaceType DeviceColorSpaceType
		{
			get
			{
				return PdfColorSpaceType.Gray;
			}
		}

		internal virtual PdfRgbColor ToRgbColor(double[] components)
		{
			// Because the base ConvertToRgb writes nothing, the buffer keeps whatever it already
			// held, which starts as zeros.
			ConvertToRgb(components, 0, workBuffer, 0);

			PdfRgbColor rgbColor;

			rgbColor = new PdfRgbColor(workBuffer[0], workBuffer[1], workBuffer[2]);
			return rgbColor;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void Init()
		{
		}

		internal virtual PdfColor CreateColor(double[] components)
		{
			return null;
		}

		/// <summary>
		/// Converts components of this space to components of its base space. The base copies them unchanged.
		/// </summary>
		internal virtual void ConvertToDeviceComponents(double[] sourceValues, int sourceOffset, double[] destination, int destinationOffset)
		{
			// Copies ColorComponentCount values. Both arrays need that many slots past their
			// offsets, or Array.Copy throws.
			Array.Copy(sourceValues, sourceOffset, destination, destinationOffset, ColorComponentCount);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static PdfColorSpace CreateFromCosColorSpace(PdfCosObject cosColorSpace)
		{
			PdfColorSpace pdfColorSpace;

			pdfColorSpace = null;

			PdfCosName cosName;

			// Only a name or an array is recognised. Any other COS object, including null, returns
			// null.
			cosName = cosColorSpace as PdfCosName;

			if (cosName != null)
			{
				// Full device names and their short forms are both accepted. Any other name
				// returns null.
				if (cosName.Value == "/DeviceRGB" || cosName.Value == "/RGB")
				{
					pdfColorSpace = new PdfRgbColorSpace();
				}
				else if (cosName.Value == "/DeviceCMYK" || cosName.Value == "/CMYK")
				{
					pdfColorSpace = new PdfCmykColorSpace();
				}
				else if (cosName.Value == "/DeviceGray" || cosName.Value == "/G")
				{
					pdfColorSpace = new PdfGrayColorSpace();
				}
			}
			else
			{
				PdfCosArray cosArray;
				cosArray = cosColorSpace as PdfCosArray;

				// An empty array also returns null. The first element picks the subclass; for the
				// three device names the array itself is not passed on.
				if (cosArray != null && cosArray.Length > 0)
				{
					string baseColorType;
					baseColorType = cosArray.GetElementAsString(0);

					if (baseColorType == "/DeviceRGB")
					{
						pdfColorSpace = new PdfRgbColorSpace();
					}
					else if (baseColorType == "/DeviceCMYK")
					{
						pdfColorSpace = new PdfCmykColorSpace();
					}
					else if (baseColorType == "/DeviceGray")
					{
						pdfColorSpace = new PdfGrayColorSpace();
					}
					else if (baseColorType == "/ICCBased")
					{
						pdfColorSpace = new PdfIccColorSpace(cosArray);
					}
					else if (baseColorType == "/Indexed" || baseColorType == "/I")
					{
						pdfColorSpace = new PdfIndexedColorSpace(cosArray);
					}
					else if (baseColorType == "/Separation")
					{
						pdfColorSpace = new PdfSeparationColorSpace(cosArray);
					}
					else if (baseColorType == "/Lab")
					{
						pdfColorSpace = new PdfLabColorSpace(cosArray);
					}
					else if (baseColorType == "/CalGray")
					{
						pdfColorSpace = new PdfCalGrayColorSpace(cosArray);
					}
					else if (baseColorType == "/CalRGB")
					{
						pdfColorSpace = new PdfCalRgbColorSpace(cosArray);
					}
					else if (baseColorType == "/DeviceN")
					{
						pdfColorSpace = new PdfDeviceNColorSpace(cosArray);
					}
					else if (baseColorType == "/Pattern")
					{
						// The pattern space is given null, not the array.
						pdfColorSpace = new PdfPatternColorSpace(null);
					}
					else
					{
						// An unrecognised family still yields a generic space that wraps the
						// array, with type Unknown and one component.
						pdfColorSpace = new PdfColorSpace(cosArray);
					}
				}
			}

			return pdfColorSpace;
		}
	}
}
