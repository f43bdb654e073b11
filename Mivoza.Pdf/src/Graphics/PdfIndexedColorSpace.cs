using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents Indexed color space. In this space, a color is defined by a single integer representing a color index. The color index refers to a color value in a lookup table (color index table) which can have 1 to 256 colors.
	/// </summary>
	public class PdfIndexedColorSpace : PdfColorSpace
	{
        /// <summary>
        /// Creates new instance of color space from cos values.
        /// </summary>
        /// <param name="cosValues">A PdfCosObject array holding 4 elements.</param>
		internal PdfIndexedColorSpace(PdfCosArray cosValues) : base(cosValues)
		{			
            // Slot 1 is the base space that table entries are read in.
            PdfCosObject cosBase = this.ColorSpaceArray.GetElement(1);
            this.rootOutput = PdfColorSpace.CreateFromCosColorSpace(cosBase);
			// An ICCBased base is swapped for the plain device space of its alternate, so table
			// entries are converted without the profile. Other alternate types keep the ICC space.
			if (this.rootOutput is PdfIccColorSpace)
			{
                PdfIccColorSpace iccbCS = (PdfIccColorSpace)this.rootOutput;
                switch (iccbCS.AlternateColorSpace.Type)
				{
					case PdfColorSpaceType.Gray:
                        this.rootOutput = new PdfGrayColorSpace();						
						break;
					case PdfColorSpaceType.Rgb:
                        this.rootOutput = new PdfRgbColorSpace();						
						break;
					case PdfColorSpaceType.Cmyk:
                        this.rootOutput = new PdfCmykColorSpace();						
						break;
				}
			}

            this.type = PdfColorSpaceType.Indexed;
		}

        /// <summary>
        /// Creates new instance of the PdfIndexedColorSpace class.
        /// </summary>
		public PdfIndexedColorSpace() : base(new PdfCosArray())
		{
			this.ColorSpaceArray.Add(PdfNames.Indexed);
            this.rootOutput = new PdfRgbColorSpace();
			this.ColorSpaceArray.Add(this.rootOutput.ColorSpaceObject);
			// Slot 2 holds hival, the highest valid index; 0 means one color.
			this.ColorSpaceArray.Add(new PdfCosNumber(0));
			PdfCosStream tableStream = new PdfCosStream();
			// Three zero bytes give one RGB entry, matching hival 0 and the RGB base.
			tableStream.Stream = new byte[3];
			this.ColorSpaceArray.Add(tableStream);
            this.type = PdfColorSpaceType.Indexed;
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
        
        /// <summary>
        /// Gets or sets a color space in which index values are to be interpreted. 
		/// The underlying color space can be any device color space or CIE-based color space, 
		/// but not a special color space (Pattern, Indexed, Separation, or DeviceN).
        /// </summary>
        /// <exception cref="System.ArgumentNullException">BaseColorSpace is null.</exception>
        public PdfColorSpace BaseColorSpace
        {
            get
            {
                return this.rootOutput;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("BaseColorSpace", "BaseColorSpace cannot be null");
                }

                this.rootOutput = value;
				// Changing the base does not rebuild the cached tables built by Init.
				this.ColorSpaceArray[1] = this.rootOutput.ColorSpaceObject;
            }
        }

		/// <summary>
		/// Gets or sets the number of color values to be stored in color index table.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException">Number of colors is less than or equal to zero.</exception>
		public int ColorCount
		{
			get
			{
				// The stored value is hival, the highest index, so the count is one more: hival
				// 255 gives 256 colors.
				return this.ColorSpaceArray.GetElementAsInt(2) + 1;
			}
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("ColorCount", "ColorCount cannot be less than or equal to zero.");
				}

				// Stored as hival, so a count of 256 is written as 255.
				this.ColorSpaceArray[2] = new PdfCosNumber(value - 1);
			}
		}

        /// <summary>
        /// Gets or sets the color index table. Depending on the underlying color space the color index 
        /// table can have single component values (for example, DeviceGray or Gamma Calibrated Gray) 
        /// or three color component values (all other color spaces).
        /// </summary>
        /// <exception cref="System.ArgumentNullException">ColorTable is null.</exception>
        public byte[] ColorTable
        {
			get
			{
				byte[] colorTable = null;
				PdfCosStream profileStream = this.ColorSpaceArray[3] as PdfCosStream;
				if (profileStream != null)
				{
					// A stream table is returned decoded, so filters are already applied.
					colorTable = ((PdfBlockStream)profileStream.DecodedStream).ToArray();
				}
				else 
				{
					// The table may also be written inline as a string instead of a stream.
					PdfCosString profileString = this.ColorSpaceArray.GetElement(3) as PdfCosString;
					if (profileString != null)
					{
						colorTable = profileString.BinaryValue;
					}
				}

				return colorTable;
			}
			set
			{
                if (value == null)
                {
                    throw new ArgumentNullException("ColorTable", "ColorTable cannot be null");
                }

				PdfCosStream profileStream = this.ColorSpaceArray[3] as PdfCosStream;
				if (profileStream != null)
				{
					// The filter is removed because the new bytes are stored raw.
					profileStream[PdfNames.Filter] = null;
					profileStream.Stream = value;
				}
				else
				{
					PdfCosString profileString = this.ColorSpaceArray[3] as PdfCosString;
					if (profileString != null)
					{
						profileString.BinaryValue = value;
					}
				}
            }
        }
        
        /// <summary>
        /// Gets the color table converted to rgb values corresponding to color index values
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public byte[] RgbColorTable
        {
			get
			{
                return this.pcsBuffer;
			}
        }

		internal double[] DeviceColorTable
		{
			get
			{
				return this.afGroup;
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
                return 1;
            }
        }

        /// <summary>
        /// Gets the device-dependent color type of the color specified by this PdfColorSpace.
        /// </summary>
        internal override PdfColorSpaceType DeviceColorSpaceType
        {
            get
            {
                return this.rootOutput.DeviceColorSpaceType;
            }
        }

        /// <summary>
        /// Initialize the color space before conversion. Added to avoid performance problems.
        /// </summary>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public override void Init()
        {	
            // Both caches are built once and kept until the object is discarded. Changing the
            // table or base afterwards does not rebuild them.
            if (this.pcsBuffer == null)
            {					
				switch (this.rootOutput.Type)
                { 
                    case PdfColorSpaceType.Rgb:
						// RGB tables are already packed three bytes per entry, so the raw table is
						// used as is.
						this.pcsBuffer = this.ColorTable;
						break;
					case PdfColorSpaceType.CalRgb:
						this.pcsBuffer = this.ColorTable;
						break;
					case PdfColorSpaceType.Gray:
                        {
                            byte[] number = this.ColorTable;
                            // Each gray byte is repeated into R, G and B: the entry 0x80 becomes
                            // 0x80 0x80 0x80.
                            this.pcsBuffer = new byte[3 * number.Length];
    						for (int i = 0; i < number.Length; i++)
    						{
    							this.pcsBuffer[3 * i] = number[i];
    							this.pcsBuffer[3 * i + 1] = number[i];
    							this.pcsBuffer[3 * i + 2] = number[i];					
    						}
                        }
                        break;
                    case PdfColorSpaceType.CalGray:
                        {
                            byte[] number = this.ColorTable;
                            this.pcsBuffer = new byte[3 * number.Length];
    						for (int i = 0; i < number.Length; i++)
    						{
    							this.pcsBuffer[3 * i] = number[i];
    							this.pcsBuffer[3 * i + 1] = number[i];
    							this.pcsBuffer[3 * i + 2] = number[i];					
    						}
                        }
                        break;
					default:
						byte[] number2 = this.ColorTable;
						// Entries are limited by both hival and the table length, so a short table
						// does not read past its end.
						int count = this.GetTableEntryCount(number2, this.rootOutput.ColorComponentCount);
						this.pcsBuffer = new byte[3 * count];
						double[] array = new double[this.rootOutput.ColorComponentCount];
						for (int i = 0; i < count; i++)
						{
                            for (int j = 0; j < this.rootOutput.ColorComponentCount; j++)
							{
								// Table bytes run 0..255 and are scaled to 0..1 before conversion:
								// 255 becomes 1.0.
								array[j] = number2[i * this.rootOutput.ColorComponentCount + j] / 255.0;
							}

							this.rootOutput.ConvertToRgb(array, 0, this.pcsBuffer, i * 3);
						}

						break;
                }
            }
			
			// afGroup holds each entry's components in the base's device space as 0..1 doubles.
			// ConvertToDeviceComponents reads from it.
			if (this.afGroup == null)
			{
				switch (this.rootOutput.Type)
				{
					case PdfColorSpaceType.Gray:
						{
							byte[] densities = this.ColorTable;
							this.afGroup = new double[densities.Length];
							for (int i = 0; i < densities.Length; i++)
							{
								this.afGroup[i] = densities[i] / 255.0;
							}
						}
						break;
					case PdfColorSpaceType.Rgb:
						{
							// For RGB this also sets the RGB table to the raw table.
							this.pcsBuffer = this.ColorTable;
							this.afGroup = new double[this.pcsBuffer.Length];
							for (int i = 0; i < this.pcsBuffer.Length; i++)
							{
								this.afGroup[i] = this.pcsBuffer[i] / 255.0;
							}
						}
						break;
					case PdfColorSpaceType.CalGray:
						{
							byte[] densities = this.ColorTable;
							this.afGroup = new double[densities.Length];
							for (int i = 0; i < densities.Length; i++)
							{
								this.afGroup[i] = densities[i] / 255.0;
							}
						}
						break;
					case PdfColorSpaceType.CalRgb:
						{
							this.pcsBuffer = this.ColorTable;
							this.afGroup = new double[this.pcsBuffer.Length];
							for (int i = 0; i < this.pcsBuffer.Length; i++)
							{
								this.afGroup[i] = this.pcsBuffer[i] / 255.0;
							}
						}
						break;
					case PdfColorSpaceType.DeviceN:
						{
							byte[] colorTable = this.ColorTable;
							PdfDeviceNColorSpace deviceN = (PdfDeviceNColorSpace)this.rootOutput;
							// A DeviceN base writes components of its alternate space, so each
							// entry takes that many slots rather than the tint count.
							int gg = deviceN.AlternateColorSpace.ColorComponentCount;
							int componentCount = this.rootOutput.ColorComponentCount;
							int colorCount = this.GetTableEntryCount(colorTable, componentCount);
							double[] colorComponents = new double[componentCount];
							this.afGroup = new double[gg * colorCount];

							for (int i = 0; i < colorCount; i++)
							{
								for (int j = 0; j < this.rootOutput.ColorComponentCount; j++)
								{
									colorComponents[j] = colorTable[i * componentCount + j] / 255.0;
								}
								this.rootOutput.ConvertToDeviceComponents(colorComponents, 0, this.afGroup, i * gg);
							}
						}
						break;
					case PdfColorSpaceType.Cmyk:
					default:
						byte[] number2 = this.ColorTable;
						int cmykCC = this.rootOutput.ColorComponentCount;
						int count = this.GetTableEntryCount(number2, cmykCC);
						double[] array = new double[cmykCC];
						// A Separation base writes components of its alternate space, so the
						// buffer is sized by that count.
						int gg2 = cmykCC;
						PdfSeparationColorSpace se = this.rootOutput as PdfSeparationColorSpace;
						if (se != null)
						{
							gg2 = ((PdfSeparationColorSpace)this.rootOutput).AlternateColorSpace.ColorComponentCount;
						}
						this.afGroup = new double[gg2 * count];

						for (int i = 0; i < count; i++)
						{
							for (int j = 0; j < cmykCC; j++)
							{
								array[j] = number2[i * cmykCC + j] / 255.0;
							}

							this.rootOutput.ConvertToDeviceComponents(array, 0, this.afGroup, i * gg2);
						}
						break;
				}
			}
        }

        /// <summary>
        /// Converts the specified double array of indexed color space input color components to an RGB array. PdfIndexedColorSpace can convert color components down to rgb values. PdfSeparationColorSpace tints are logically equivalent to DeviceGray color spaces. PdfDeviceNColorSpace can handle tint values to produce RGB colors. 
        /// </summary>
        /// <param name="color">The source array of double containing the input color components.</param>
        /// <param name="colorOffset">The index into the color array where the input color components begin.</param>
        /// <param name="rgb">The destination byte array to which the converted RGB components are written. The length of the converted array must be at least 3.</param>
        /// <param name="rgbOffset">The index into the destination byte array where writing of the converted color components begins.</param>
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
			// The index picks a triple: index 2 reads bytes 6..8. Init must have run first,
			// because the RGB table is only built there.
			int num = 3 * (int)color[colorOffset];
			// Out-of-range indices leave the rgb bytes unchanged.
			if (num >= 0 && num < this.pcsBuffer.Length - 2)
			{
				rgb[rgbOffset] = this.pcsBuffer[num];
				rgb[rgbOffset + 1] = this.pcsBuffer[num + 1];
				rgb[rgbOffset + 2] = this.pcsBuffer[num + 2];
			}
        }

		internal override void ConvertToDeviceComponents(double[] sourceValues, int sourceOffset, double[] destination, int destinationOffset)
		{
			int index = (int)sourceValues[sourceOffset];			
			int count = this.rootOutput.ColorComponentCount;
			// Separation and DeviceN entries were stored with the alternate space's component count.
			PdfDeviceNColorSpace deviceN = this.rootOutput as PdfDeviceNColorSpace;
			PdfSeparationColorSpace separation = this.rootOutput as PdfSeparationColorSpace;
			if (deviceN != null)
			{
				count = deviceN.AlternateColorSpace.ColorComponentCount;
			}
			else if (separation != null)
			{
				count = separation.AlternateColorSpace.ColorComponentCount;
			}
			// The check is done in long so that count * index cannot overflow int. Out-of-range or
			// uninitialized lookups write nothing.
			if (index < 0 || this.afGroup == null || (long)count * index + count > this.afGroup.Length)
			{
				return;
			}

			for (int i = 0; i < count; i++)
			{
				destination[destinationOffset + i] = this.afGroup[count * index + i];
			}
		}

		internal override PdfColor CreateColor(double[] activeValues)
		{
			PdfIndexedColor color = new PdfIndexedColor(this);

			// The double is cut to an int before it is used as the index.
			color.ColorIndex = (int)activeValues[0];

			return color;
		}

		private int GetTableEntryCount(byte[] colorTable, int componentCount)
		{
			// Returns the number of usable entries: at most hival + 1, and no more than the full
			// entries the table holds. It is never negative.
			int count = this.ColorCount;
			if (componentCount > 0 && colorTable != null)
			{
				// With 3 components and a 10-byte table, only 3 full entries fit.
				count = Math.Min(count, colorTable.Length / componentCount);
			}

			return Math.Max(count, 0);
		}
        
        private PdfColorSpace rootOutput;
        private byte[] pcsBuffer;
		private double[] afGroup;
	}
}
