using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents ICCBased color space.
	/// </summary>
	public class PdfIccColorSpace : PdfColorSpace
	{
		/// <summary>
		/// Creates new instance of colorspace from cos values.
		/// </summary>
		/// <param name="cosValues">A PdfCosObject array holding 2 or 3 elements.</param>
		internal PdfIccColorSpace(PdfCosArray cosValues) : base(cosValues)
		{
			// Slot 1 of an ICCBased array is the profile stream. Its /Alternate and /N entries are
			// read below.
			PdfCosStream profileStream = this.ColorSpaceArray[1] as PdfCosStream;

			// Creating colour profile based on alternate colour space will take precedence over number of component-based color profile.

			PdfCosObject cosAlternateCS = profileStream[PdfNames.Alternate];
			// An explicit /Alternate entry wins over one derived from /N.
			if (cosAlternateCS != null)
			{
				this.alternate = CreateFromCosColorSpace(cosAlternateCS);
			}

			if (this.alternate == null)
			{
				// When /N is missing it reads as 0, and any count other than 1, 3 or 4 leaves the
				// alternate null.
				int componentCount = profileStream.GetIntValue("/N", 0);
				switch (componentCount)
				{
					case 1: // DeviceGray																	
						this.alternate = new PdfGrayColorSpace();					
						break;
					case 3: // DeviceRGB																		
						this.alternate = new PdfRgbColorSpace();
						break;
					case 4: // DeviceCMYK													
						this.alternate = new PdfCmykColorSpace();						
						break;
				}
			}

            this.type = PdfColorSpaceType.IccBased;

            this.strokeOperator = "SCN";
            this.fillOperator = "scn";

		}

		/// <summary>
		/// Creates new instance of colorspace.
		/// </summary>
		public PdfIccColorSpace() : base(new PdfCosArray())
		{
			this.ColorSpaceArray.Add(new PdfCosName("/ICCBased"));
			PdfCosStream profileStream = new PdfCosStream();
            this.ColorSpaceArray.Add(profileStream);
			// Creating colour profile based on alternate colour space will take precedence over number of component-based color profile.            
            this.AlternateColorSpace = new PdfRgbColorSpace();
            // Sets /N to 3, which matches the RGB alternate set on the line before.
            this.ColorComponents = 3;

            this.type = PdfColorSpaceType.IccBased;

            this.strokeOperator = "SCN";
            this.fillOperator = "scn";
		}

        /// <summary>
        /// Gets the device-dependent color type of the color specified by this PdfColorSpace.
        /// </summary>
        internal override PdfColorSpaceType DeviceColorSpaceType
        {
            get
            {
                return this.alternate.DeviceColorSpaceType;
            }
        }


        /// <summary>
        /// Converts the specified double array of Icc color space input color components to an RGB array.
        /// </summary>
        /// <param name="color">The source array of double containing the input color components.</param>
        /// <param name="colorOffset">The index into the color array where the input color components begin.</param>
        /// <param name="rgb">The destination byte array to which the converted RGB components are written. The length of the converted array must be at least 3.</param>
        /// <param name="rgbOffset">The index into the destination byte array where writing of the converted color components begins.</param>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // Conversion ignores the profile and goes through the alternate space only.
            this.alternate.ConvertToRgb(color, colorOffset, rgb, rgbOffset);
        }

		internal override void ConvertToDeviceComponents(double[] sourceValues, int sourceOffset, double[] destination, int destinationOffset)
		{
			this.alternate.ConvertToDeviceComponents(sourceValues, sourceOffset, destination, destinationOffset);
		}

		internal override PdfColor CreateColor(double[] activeValues)
		{
			PdfIccColor color = new PdfIccColor(this);

			// The count comes from /N, so activeValues must hold at least that many entries.
			color.ColorComponents = new double[this.ColorComponents];
			Array.Copy(activeValues, color.ColorComponents, color.ColorComponents.Length);

			return color;
		}

        /// <summary>
        /// Gets the ICC stream binary data.
        /// </summary>
		public byte[] IccProfile
		{
			get
			{
				PdfCosStream profileStream = this.ColorSpaceArray[1] as PdfCosStream;
				return profileStream.Stream;
			}
			set
			{
				PdfCosStream profileStream = this.ColorSpaceArray[1] as PdfCosStream;
				profileStream.Stream = value;
			}
		}

        /// <summary>
        /// Gets or sets the alternate color space associated with the ICC color space.
        /// </summary>
        public PdfColorSpace AlternateColorSpace
        {
			get
			{
				return this.alternate;
			}
			set
			{
				PdfCosStream profileStream = this.ColorSpaceArray[1] as PdfCosStream;

				if (value == null)
				{
					// A null value removes /Alternate from the stream dictionary.
					profileStream[PdfNames.Alternate] = null;
				}

				this.alternate = value;
				if (this.alternate != null)
				{
					profileStream[PdfNames.Alternate] = this.alternate.ColorSpaceObject;
				}
			}
        }

        /// <summary>
        /// Gets or sets the number of components in colors associated with this color space.
        /// </summary>
		/// <returns>The number of components in colours associated with this color space.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">Number of components is not 1, 3 or 4.</exception>
        public int ColorComponents
        {
            get
            {
                PdfCosStream stream = this.ColorSpaceArray[1] as PdfCosStream;
                // A missing /N reads as 0.
                return stream.GetIntValue("/N", 0);
            }
            set
            {
                switch (value)
                {
                    case 1:
                        break;
                    case 3:
                        break;
                    case 4:
                        break;
                    default:                        
                        throw new ArgumentOutOfRangeException("ColorComponents", "ColorComponents must be 1, 3 or 4.");
                }

                PdfCosStream stream = this.ColorSpaceArray[1] as PdfCosStream;
                // Only the dictionary entry changes; the alternate and the profile data are left
                // as they are.
                stream[PdfNames.N] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the array defines the valid ranges of each color component value.
        /// The format is [min_1 max_1 ... min_n max_n], where n is the number of color component values required by the ICC profile.
        /// The default value of each min_i and max_i pair of elements is [0.0 1.0].
        /// </summary>
        public double[] Range
		{
			get
			{
				double[] range = null;
				PdfCosStream profileStream = this.ColorSpaceArray[1] as PdfCosStream;
				PdfCosArray cosRange = profileStream[PdfNames.Range] as PdfCosArray;
				if (cosRange != null)
				{
					range = cosRange.ToDoubleArray();
				}
				return range;
			}
			set
			{
				PdfCosStream profileStream = this.ColorSpaceArray[1] as PdfCosStream;
				if (value != null)
				{
					// The array is written as given and is not checked against /N.
					profileStream[PdfNames.Range] = new PdfCosArray(value);
				}
				else
				{
					profileStream[PdfNames.Range] = null;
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
                return this.ColorComponents;
            }
        }
        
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
        
        private PdfColorSpace alternate;       
	}
}
