using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents DeviceN color space that can have any number of color channels and color components.
	/// </summary>
	public class PdfDeviceNColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Creates new instance of DeviceN colorspace.
		/// </summary>
		/// <param name="cosValues">A PdfCosObject array holding 4 or 5 elements.</param>
		internal PdfDeviceNColorSpace(PdfCosArray cosValues)
			: base(cosValues)
		{
			// Slot 1 of the DeviceN array holds the colorant names; if it is not an array, null is
			// passed to the name collection.
			PdfCosArray colorants = base.ColorSpaceArray[1] as PdfCosArray;
			this.nameCollection = new PdfDeviceNColorantNameCollection(colorants);

			// Slot 2 is the alternate space, which tint values are mapped into before any RGB
			// conversion.
			PdfCosObject cosAlternateCS = base.ColorSpaceArray.GetElement(2);
			this.activePath = PdfColorSpace.CreateFromCosColorSpace(cosAlternateCS);

			// The tint transform is read only when slot 3 is a dictionary; any other object leaves
			// the function unset.
			PdfCosDictionary cosTintTransform = base.ColorSpaceArray[3] as PdfCosDictionary;
			if (cosTintTransform != null)
			{
				this.activeGenerator = PdfFunction.CreateFromCosFunction(cosTintTransform);
			}

			// The attributes dictionary is optional, so slot 4 is read only when the array has
			// more than four entries.
			if (base.ColorSpaceArray.Length > 4)
			{
				PdfCosDictionary dictionary = base.ColorSpaceArray[4] as PdfCosDictionary;
				if (dictionary != null)
				{
					this.optionsDisposed = new PdfDeviceNAttributes(dictionary);
				}
			}

			this.type = PdfColorSpaceType.DeviceN;
			this.strokeOperator = "SCN";
			this.fillOperator = "scn";

			// Cache of single-tint results keyed by the tint value, filled by ConvertToRgb.
			this.nextMessage = new Dictionary<double, byte[]>();
		}

		/// <summary>
		/// Creates new instance of the DeviceN colourspace class.
		/// </summary>
		public PdfDeviceNColorSpace()
			: base(new PdfCosArray())
		{
			// Order of the Add calls fixes the array layout [/DeviceN names alternate
			// tintTransform] that the indexers rely on.
			this.ColorSpaceArray.Add(new PdfCosName("/DeviceN"));

			PdfCosArray names = new PdfCosArray();
			this.ColorSpaceArray.Add(names);

			this.nameCollection = new PdfDeviceNColorantNameCollection(names);

			// The default alternate is CMYK, so the function range below lists four 0..1 pairs,
			// one per CMYK output.
			this.activePath = new PdfCmykColorSpace();
			this.ColorSpaceArray.Add(this.activePath.ColorSpaceObject);

			this.activeGenerator = new PdfPostScriptFunction();
			this.activeGenerator.Domain = new double[] { 0, 1 };
			this.activeGenerator.Range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 };

			((PdfPostScriptFunction)this.activeGenerator).PostScript = new byte[] { (byte)'{', (byte)'d', (byte)'u', (byte)'p', (byte)' ', (byte)'d', (byte)'u', (byte)'p', (byte)' ', (byte)'d', (byte)'u', (byte)'p', (byte)'}' }; 
			// Slot 3 holds the function's object.
			this.ColorSpaceArray.Add(this.activeGenerator.FunctionDictionary);

			this.type = PdfColorSpaceType.DeviceN;
			this.strokeOperator = "SCN";
			this.fillOperator = "scn";
			this.nextMessage = new Dictionary<double, byte[]>();
		}

        /// <summary>
        /// Gets the device-dependent color type of the color specified by this PdfColorSpace.
        /// </summary>
        internal override PdfColorSpaceType DeviceColorSpaceType
        {
			get 
			{
				return this.activePath.DeviceColorSpaceType;
			}
        }

        /// <summary>
        /// Converts the specified double array to a RGB array PdfDeviceNColorSpace can handle tint values to produce RGB colors. Any output color component less than 0.0 or greater than 1.0 will be clipped.
        /// </summary>
        /// <param name="color">The source array of double containing the input color components.</param>
        /// <param name="colorOffset">The index into the color array where the input color components begin.</param>
        /// <param name="rgb">The destination byte array to which the converted RGB components are written. The length of the converted array must be at least 3. The order of bytes is red, green, blue.</param>
        /// <param name="rgbOffset">The index into the destination byte array where writing of the converted color components begins.</param>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
			// With more than one tint the result is computed every time; the cache is used only
			// for single-tint colors.
			double[] input = new double[this.ColorComponentCount];
			Array.Copy(color, colorOffset, input, 0, input.Length);
			if (input.Length > 1)
			{
				// The components starting at colorOffset are passed to the function.
				double[] output = this.activeGenerator.Calculate(input);
				this.activePath.ConvertToRgb(output, 0, rgb, rgbOffset);
			}
			else
			{
				byte[] resultRgb;
				// A single tint repeats often, for example across the pixels of one image, so its
				// RGB triple is reused. For tint 0.5 the first call stores three bytes and later
				// calls copy them back.
				if (this.nextMessage.ContainsKey(input[0]))
				{
					resultRgb = this.nextMessage[input[0]];
					for (int i = 0; i < 3; i++)
					{
						rgb[rgbOffset + i] = resultRgb[i];					
					}

					return;
				}

				double[] output = this.activeGenerator.Calculate(input);
				this.activePath.ConvertToRgb(output, 0, rgb, rgbOffset);

				// A copy is stored because the caller's rgb buffer may be reused for other pixels.
				resultRgb = new byte[3];
                for (int i = 0; i < 3; i++)
                {
					resultRgb[i] = rgb[rgbOffset + i];
                }

				this.nextMessage[input[0]] = resultRgb;
			}
        }

		internal override void ConvertToDeviceComponents(double[] sourceValues, int sourceOffset, double[] destination, int destinationOffset)
		{
			// Tint values are mapped into the alternate space, which then writes its own
			// components into the output array.
			double[] input = new double[this.ColorComponentCount];
			Array.Copy(sourceValues, sourceOffset, input, 0, input.Length);
			double[] output = this.activeGenerator.Calculate(input);
			this.activePath.ConvertToDeviceComponents(output, 0, destination, destinationOffset);
		}

		internal override PdfColor CreateColor(double[] activeValues)
		{
			PdfDeviceNColor color = new PdfDeviceNColor(this);

			// The component count comes from the number of colorant names, so activeValues must
			// hold at least that many entries.
			color.ColorComponents = new double[this.ColorComponentCount];
			Array.Copy(activeValues, color.ColorComponents, color.ColorComponents.Length);

			return color;
		}

		private PdfFunction  activeGenerator;
        private PdfDeviceNColorantNameCollection nameCollection;
        private PdfColorSpace activePath;

        private PdfDeviceNAttributes optionsDisposed;
		private Dictionary<double, byte[]> nextMessage;

        /// <summary>
        /// Gets the PDF cos value underlying this color space.
        /// </summary>
		internal PdfCosArray ColorSpaceArray
		{
			get
			{
                return this.ColorSpaceObject as PdfCosArray;
			}
		}

        /// <summary>
        /// Gets or sets the tint transform function of DeviceN colorspace.
        /// </summary>
		public PdfFunction TintTransform
		{
			get
			{
				return this.activeGenerator;
			}
			set
			{
                if (value == null)
                {
                    throw new ArgumentNullException("TintTransform", "TintTransform cannot be null");
                }

				this.activeGenerator = value;
                // Keeps the PDF array in step with the field so the written object matches the
                // function in use.
                this.ColorSpaceArray[3] = this.activeGenerator.FunctionDictionary;
			}
		}

        /// <summary>
        /// Gets the collection of registered DeviceN colorant name collection.
        /// </summary>
        public PdfDeviceNColorantNameCollection ColorantNames
        {
			get
			{
				return this.nameCollection;
			}
        }

        /// <summary>
        /// Gets or sets color specifications in PdfCmykColorSpace, PdfGrayColorSpace, PdfIccColorSpace, PdfLabColorSpace, PdfRgbSpace.
        /// </summary>
        public PdfColorSpace AlternateColorSpace
        {
			get
			{
                return this.activePath;
			}
			set
			{
                if (value == null)
                {
                    throw new ArgumentNullException("AlternateColorSpace", "AlternateColorSpace cannot be null");
                }

                this.activePath = value;
                // Keeps slot 2 of the PDF array in step with the field.
                this.ColorSpaceArray[2] = this.activePath.ColorSpaceObject;
			}
        }

        /// <summary>
        /// Gets or sets the PdfDeviceNAttributes dictionary encapsulate the DeviceN colorant procedure. 
        /// </summary>
        public PdfDeviceNAttributes Attributes
        {
			get
			{
                return this.optionsDisposed;
			}
			set
			{
				// Clearing removes slot 4 only when it exists, so the array drops back to four
				// entries.
				if (value == null && this.ColorSpaceArray.Length == 5)
				{
					this.ColorSpaceArray.RemoveAt(4);
				}

				this.optionsDisposed = value;
				if (this.optionsDisposed != null)
				{
					// Writes slot 4 of the array.
					this.ColorSpaceArray[4] = this.optionsDisposed.CosDictionary;
				}
			}
        }

        /// <summary>
        /// Gets the number of components in colors associated with this color space.
        /// </summary>
		/// <returns>The number of components in colors associated with this color space.</returns>
		public override int ColorComponentCount
		{
			get
			{
				// The count follows the colorant names, not the alternate space.
				return this.nameCollection.Count;
			}
		}
	}
}
