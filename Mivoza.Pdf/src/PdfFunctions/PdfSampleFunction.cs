/*
 * Evaluates a sampled PDF function by decoding its stream into a table of values normalized to
 * [0,1] and interpolating between neighbouring entries. The table is read lazily on the first
 * Calculate call and cached in sampleValues. Calculate clamps each input to Domain, maps it
 * through Encode onto table coordinates, and splits each coordinate into a lower index, an upper
 * index and a fraction. It then interpolates linearly for one input, bilinearly for two, or
 * recursively for more, before mapping through Decode and clamping to Range.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Sample function (PDF type 0) calculates output values by applying interpolation to table of sample values.
    /// </summary>
    public class PdfSampleFunction : PdfFunction
    {
        #region Members

        /// <summary>
        /// Decoded samples, each scaled to [0,1], with outputs interleaved and the first input
        /// dimension varying fastest after them; null until ReadSamples runs.
        /// </summary>
        private double[] sampleValues;

        #endregion

        #region Constructors

        /// <summary>
        /// Wraps an existing dictionary without writing to it; the property getters return whatever
        /// entries it already has.
        /// </summary>
        internal PdfSampleFunction(PdfCosDictionary dictionary) : base(dictionary)
        {
        }

        /// <summary>
        /// Creates sample function.
        /// </summary>
        public PdfSampleFunction() : base(new PdfCosStream())
        {
            // Type 0 marks a sampled function; the new stream starts without Size, so Size must be
            // set before Calculate or ReadSamples run.
            FunctionDictionary[PdfNames.FunctionType] = new PdfCosNumber(0);
        }

        /// <summary>
        /// Creates new instance of Sample function with specified parameters.
        /// </summary>
        /// <param name="size">Size of domain samples.</param>
        /// <param name="bitsPerSample">How many bits on sample value.</param>
        /// <param name="interpolationMode">The order of interpolation between samples.</param>
        /// <param name="encode">An array of double values specifying a linear mapping of input values into
        /// the domain of the function's sample table. Default value: [0 1].</param>
        /// <param name="decode">An array of double values specifying a linear mapping of function's output values 
        /// before positioning them in the range. The range is determined by Range property. 
        /// If it is default equals to [0,1].</param>
        /// <param name="samples">The array of sample values.</param>
        public PdfSampleFunction(int[] size, int bitsPerSample, PdfFunctionInterpolationMode interpolationMode,
                                 double[] encode, double[] decode, byte[] samples)
            : this()
        {
            // Size and Samples throw on null, so those two arguments are required, while null
            // encode or decode simply leave Calculate to use its defaults.
            Size = size;
            BitsPerSample = bitsPerSample;
            InterpolationMode = interpolationMode;
            Encode = encode;
            Decode = decode;
            Samples = samples;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the sample values.
        /// </summary>
        public byte[] Samples
        {
            // Returns the stream's stored bytes; ReadSamples reads DecodedStream instead.
            get { return (FunctionDictionary as PdfCosStream).Stream; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Samples");
                }
                (FunctionDictionary as PdfCosStream).Stream = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of samples for each dimension.
        /// </summary>
        public int[] Size
        {
            get
            {
                int[] retVal = null;
                // A missing or non-array /Size entry gives null rather than an exception.
                PdfCosArray size = FunctionDictionary[PdfNames.Size] as PdfCosArray;
                if(size != null)
                {
                    retVal = size.ToIntArray();
                }
                return retVal;
            } 
            set 
            {
                // NOTE: mandatory parameter.
                if(value == null)
                {
                    throw new ArgumentNullException("Size");
                }
                // Writing null to the setter for Encode or Decode stores null, so its getter
                // returns null and Calculate builds the default array.
                FunctionDictionary[PdfNames.Size] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets or sets the encode linear mapping array.
        /// </summary>
        public double[] Encode
        {
            get 
            {
                double[] retVal = null;
                PdfCosArray encode = FunctionDictionary[PdfNames.Encode] as PdfCosArray;
                if (encode != null)
                {
                    retVal = encode.ToDoubleArray();
                }
                return retVal; 
            }
            set 
            {
                if (value != null)
                {
                    FunctionDictionary[PdfNames.Encode] = new PdfCosArray(value);
                }
                else
                {
                    FunctionDictionary[PdfNames.Encode] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the decode array.
        /// </summary>
        public double[] Decode
        {
            get
            {
                double[] retVal = null;
                PdfCosArray decode = FunctionDictionary[PdfNames.Decode] as PdfCosArray;
                if (decode != null)
                {
                    retVal = decode.ToDoubleArray();
                }
                return retVal;
            }
            set
            {
                if (value != null)
                {
                    FunctionDictionary[PdfNames.Decode] = new PdfCosArray(value);
                }
                else
                {
                    FunctionDictionary[PdfNames.Decode] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of bits of sample.
        /// </summary>
        public int BitsPerSample
        {
            // Defaults to 0 when the entry is missing, and ReadSamples treats that as one bit per
            // sample in its length check.
            get { return FunctionDictionary.GetIntValue("/BitsPerSample", 0); }
            set
            {
                FunctionDictionary[PdfNames.BitsPerSample] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the interpolation mode.
        /// </summary>
        public PdfFunctionInterpolationMode InterpolationMode
        {
            // Defaults to 1 when /Order is absent.
            get { return (PdfFunctionInterpolationMode)FunctionDictionary.GetIntValue("/Order", 1); } 
            set
            {
                FunctionDictionary[PdfNames.Order] = new PdfCosNumber((int)value);
            }
        }

        #endregion

        #region Public overridden methods

        /// <summary>
        /// Calculates value of the function.
        /// </summary>
        /// <param name="input">An input value.</param>
        /// <returns>An output value.</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override double[] Calculate(double[] input)
        {
            // Samples are read once and cached for all later calls.
            if (sampleValues == null)
            {
                ReadSamples();
            }

            // These scratch arrays hold per-input values, so at most 32 inputs fit.
            int[] index1 = new int[32];
            int[] index2 = new int[32];
            int[] prods = new int[32];
            double[] e = new double[32];
            double x;
            int i;
            int[] size = Size;
            int m = InputCount;
            int n = OutputCount;
            double[] outputvalue = new double[n];

            double[] domain = Domain;
            double[] range = Range;

            double[] encode = Encode;
            // The default Encode maps each input onto the whole table axis, [0, size-1].
            if (encode == null)
            {
                encode = new double[2 * m];
                for (i = 0; i < m; i++)
                {
                    encode[2 * i] = 0;
                    encode[2 * i + 1] = size[i] - 1;
                }
            }

            double[] decode = Decode;
            // The default Decode copies Range, so normalized samples are stretched straight into
            // the output range.
            if (decode == null)
            {
                decode = new double[2 * n];
                for (i = 0; i < n; i++)
                {
                    decode[2 * i] = range[2 * i];
                    decode[2 * i + 1] = range[2 * i + 1];
                }
            }
            
            for (i = 0; i < m; i++)
            {
                x = input[i];
                // Clamps the input to its Domain pair before mapping.
                x = (x > domain[2 * i + 1]) ? domain[2 * i + 1] : ((x < domain[2 * i]) ? domain[2 * i] : x);
                x = LinearMapping.Map(x, domain[2 * i], domain[2 * i + 1], encode[2 * i], encode[2 * i + 1]);
                // Clamps the table coordinate so both neighbouring indices stay inside the axis.
                x = x > (size[i] - 1) ? (size[i] - 1) : ((x < 0) ? 0 : x);
                // Example: domain [0,1], size 5 and default encode map input 0.3 to 1.2, giving
                // index1 1, index2 2 and e 0.2; at an exact integer both indices match and e is 0.
                index1[i] = (int)Math.Floor(x);
                index2[i] = (int)Math.Ceiling(x);
                e[i] = x - index1[i];
            }

            // prods holds the step between neighbours along each input axis; with 3 outputs and
            // Size [4,5,6] it becomes [3,12,60].
            prods[0] = n;
            for (i = 1; i < m; i++)
            {
                prods[i] = prods[i - 1] * size[i - 1];
            }

            for (i = 0; i < n; i++)
            {
                // Single input: blend the two neighbouring samples for output i, which sit n
                // apart.
                if (m == 1)
                {
                    var n0 = sampleValues[index1[0] * n + i];
                    var n1 = sampleValues[index2[0] * n + i];
                    double n2 = n0 + (n1 - n0) * e[0];
                    // Samples are in [0,1], so they are mapped from that interval onto the Decode
                    // pair, then clamped to Range.
                    outputvalue[i] = LinearMapping.Map(n2, 0, 1, decode[2 * i], decode[2 * i + 1]);
                    outputvalue[i] = (outputvalue[i] > range[2 * i + 1])
                                         ? range[2 * i + 1]
                                         : ((outputvalue[i] < range[2 * i]) ? range[2 * i] : outputvalue[i]);
                }
                else if (m == 2)
                {
                    int j = n;
                    // xa is the stride of the second axis, one full row of size[0] entries of n
                    // outputs.
                    int xa = j * size[0];

                    double n0 = sampleValues[index1[0] * j + index1[1] * xa + i];
                    double n1 = sampleValues[index2[0] * j + index1[1] * xa + i];
                    double n2 = sampleValues[index1[0] * j + index2[1] * xa + i];
                    double n3 = sampleValues[index2[0] * j + index2[1] * xa + i];

                    // First blend along axis 0 on both rows, then blend those two results along
                    // axis 1.
                    double n4 = n0 + (n1 - n0) * e[0];
                    double n5 = n2 + (n3 - n2) * e[0];

                    double n6 = n4 + (n5 - n4) * e[1];

                    outputvalue[i] = LinearMapping.Map(n6, 0, 1, decode[2 * i], decode[2 * i + 1]);
                    outputvalue[i] = (outputvalue[i] > range[2 * i + 1])
                                         ? range[2 * i + 1]
                                         : ((outputvalue[i] < range[2 * i]) ? range[2 * i] : outputvalue[i]);
                }
                else
                {
                    // Three or more inputs use the recursive form, starting at the last axis with
                    // offset i.
                    x = InterpolateSamples(sampleValues, prods, index1, index2, e, m - 1, i);
                    outputvalue[i] = LinearMapping.Map(x, 0, 1, decode[2 * i], decode[2 * i + 1]);
                    outputvalue[i] = (outputvalue[i] > range[2 * i + 1])
                                         ? range[2 * i + 1]
                                         : ((outputvalue[i] < range[2 * i]) ? range[2 * i] : outputvalue[i]);
                }
            }
            return outputvalue;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Computes a multilinear blend over 2 to the power of (dimension+1) corner samples by
        /// recursing from the given axis down to axis 0.
        /// </summary>
        private double InterpolateSamples(double[] samples, int[] strides, int[] lowIndices, int[] highIndices,
                                                  double[] fractions, int dimension, int offset)
        {
            double n0, n1;
            // Each level adds its axis offset to the one built by the outer levels, so at axis 0
            // the index is the full flattened position.
            int index1 = (lowIndices[dimension] * strides[dimension]) + offset;
            int index2 = (highIndices[dimension] * strides[dimension]) + offset;

            // At axis 0 the two corners are read directly; above it, each side is the blend of the
            // lower axes.
            if (dimension == 0)
            {
                n0 = samples[index1];
                n1 = samples[index2];
            }
            else
            {
                n0 = InterpolateSamples(samples, strides, lowIndices, highIndices, fractions, dimension - 1, index1);
                n1 = InterpolateSamples(samples, strides, lowIndices, highIndices, fractions, dimension - 1, index2);
            }

            // Linear blend along this axis using its fraction, for example 0.2 and 0.7 with
            // fraction 0.5 give 0.45.
            return n0 + (n1 - n0)*fractions[dimension];
        }

        private void ReadSamples()
        {
            int i = 0;
            int m = OutputCount;
            int validmax = InputCount;
            int[] size = Size;
            // The table holds OutputCount values for every grid point, so count is outputs times
            // each Size entry.
            long count = m;
            for (i = 0; i < validmax; i++)
            {
                if (size[i] <= 0)
                {
                    throw new InvalidOperationException("Sample function size entries must be positive.");
                }
                // Example: 3 outputs and Size [4,5] give 60 samples.
                count *= size[i];
                // Checked each step so the later cast to int cannot overflow.
                if (count > int.MaxValue)
                {
                    throw new InvalidOperationException("Sample function table is too large.");
                }
            }            

            var sample = (FunctionDictionary as PdfCosStream).DecodedStream;
            int bits = BitsPerSample;
            // Rejects data with fewer bits than the table needs; 60 samples of 8 bits need at
            // least 60 bytes.
            if (count * Math.Max(bits, 1) > sample.Length * 8)
            {
                throw new InvalidOperationException("Sample function data is shorter than its sample table.");
            }
            // Safe narrowing, since count was kept within int.MaxValue.
            m = (int)count;
            sampleValues = new double[m];

            // The bit reader covers the sub-byte and 12-bit cases; 8 bits and multiples of 8 are
            // read from the stream byte by byte.
            var bitreader = new BitStreamReader(sample);
            double n = 0;
            UInt32 bitsData = 0;
            for (i = 0; i < m; i++)
            {
                // Each sample is divided by its largest value, 2 to the power of bits minus 1, so
                // every result lies in [0,1].
                switch (bits)
                {
                    case 1:
                        n = bitreader.ReadBits(1);
                        break;
                    case 2:
                        // Example: the 2-bit value 2 becomes 2/3.
                        n = bitreader.ReadBits(2)/3.0;
                        break;
                    case 4:
                        n = bitreader.ReadBits(4)/15.0;
                        break;
                    case 8:
                        n = sample.ReadByte()/255.0;
                        break;
                    case 12:
                        n = bitreader.ReadBits(12)/4095.0;
                        break;
                    case 16:
                        // Wider samples are assembled big-endian, most significant byte first, so
                        // bytes 0x01 0x00 give 256.
                        bitsData = ((UInt32)sample.ReadByte()) << 8;
                        bitsData |= (UInt32)sample.ReadByte();
                        n = bitsData/65535.0;
                        break;
                    case 24:
                        bitsData = ((UInt32)sample.ReadByte()) << 16;
                        bitsData |= ((UInt32)sample.ReadByte()) << 8;
                        bitsData |= ((UInt32)sample.ReadByte());
                        n = bitsData/16777215.0;
                        break;
                    case 32:
                        bitsData = ((UInt32)sample.ReadByte()) << 24;
                        bitsData |= ((UInt32)sample.ReadByte()) << 16;
                        bitsData |= ((UInt32)sample.ReadByte()) << 8;
                        bitsData |= ((UInt32)sample.ReadByte());
                        n = bitsData/4294967295.0;
                        break;
                }
                sampleValues[i] = n;
            }
        }
        #endregion
    }
}
