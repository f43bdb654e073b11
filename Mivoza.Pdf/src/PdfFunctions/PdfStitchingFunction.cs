using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// A stitching function (PDF type 3) combines the results of a collection of 1-input functions.
    /// Into the multiple-input function which can be characterized in terms of a partitioning of domain.
    /// Hence it is considered one-dimensional function and domain of it is [n0 n1).
    /// </summary>
    public class PdfStitchingFunction : PdfFunction
    {
        #region Members

        /// <summary>
        /// Functions used by stitching function.
        /// </summary>
        protected PdfFunctionCollection functions;

        #endregion

        #region Constructors

        internal PdfStitchingFunction(PdfCosDictionary dictionary) : base(dictionary)
        {
            // NOTE: mandatory argument.
            PdfCosArray functions = FunctionDictionary[PdfNames.Functions] as PdfCosArray;
            if (functions == null)
            {
                functions = new PdfCosArray();
                FunctionDictionary[PdfNames.Functions] = functions;
            }
            this.functions = new PdfFunctionCollection(functions);
        }

        /// <summary>
        /// Creates new instance of the PdfStitchingFunction function.
        /// </summary>
        public PdfStitchingFunction()
        {
            // NOTE: mandatory argument.
            var functions = new PdfCosArray();
            FunctionDictionary[PdfNames.Functions] = functions;
            this.functions = new PdfFunctionCollection(functions);
            // Marks the dictionary as PDF function type 3, stitching.
            FunctionDictionary[PdfNames.FunctionType] = new PdfCosNumber(3);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// A Collection of functions.
        /// </summary>
        public PdfFunctionCollection Functions
        {
            get
            {
                return functions;
            }
        }
        
        /// <summary>
        /// Specifies subintervals of domain to which each function is applied.
        /// </summary>
        public double[] Bounds 
        {
            get
            {
                double[] retVal = null;
                PdfCosArray bounds = FunctionDictionary[PdfNames.Bounds] as PdfCosArray;
                if (bounds != null)
                {
                    retVal = bounds.ToDoubleArray();
                }
                return retVal;
            } 
            set
            {
                // NOTE: mandatory argument.
                if(value == null)
                {
                    throw new ArgumentNullException("Bounds");
                }
                FunctionDictionary[PdfNames.Bounds] = new PdfCosArray(value);
            }
        }
        
        /// <summary>
        /// An array that, with bounds, maps the subint of function's domain to laims of input values appropriate to the functions.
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
                // NOTE: mandatory argument.
                if(value == null)
                {
                    throw new ArgumentNullException("Encode");
                }
                FunctionDictionary[PdfNames.Encode] = new PdfCosArray(value);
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
            int i;
            double n0, n1;
            int functions_collection_count = functions.Count;
            double[] bounds = Bounds;
            double[] domain = Domain;
            double[] encode = Encode;
            if(encode == null)
            {
                encode = new double[2 * functions_collection_count];
                // Default Encode maps every subdomain onto [0 1] of its function.
                for(i = 0; i < functions_collection_count; i++)
                {
                    encode[2 * i] = 0;
                    encode[2 * i + 1] = 1;
                }
            }

            // Clamps the caller's array in place, and the later mapping also overwrites input[0];
            // callers see their input changed.
            input[0] = (input[0] > domain[1]) ? domain[1] : ((input[0] < domain[0]) ? domain[0] : input[0]);
            
            // Picks the first function whose upper bound exceeds the input; an input equal to a
            // bound goes to the next function. If no bound is greater, i stays at the last
            // function.
            for (i = 0; i < functions_collection_count - 1; i++)
            {
                if (input[0] < bounds[i])
                {
                    break;
                }
            }
            
            // With one function Bounds is empty, so the whole domain is the interval.
            if ((i == 0) && (functions_collection_count == 1)) // special case when only one function.
            {
                n0 = domain[0];
                n1 = domain[1];
            }
            else if (i == 0) // first function
            {
                n0 = domain[0];
                n1 = bounds[0];
            }
            else if (i == functions_collection_count - 1) // last function
            {
                n0 = bounds[functions_collection_count - 2];
                n1 = domain[1];
            }
            else // middle functions.
            {
                n0 = bounds[i - 1];
                n1 = bounds[i];
            }
            // Maps the subinterval [n0 n1] onto that function's Encode pair. For example, domain
            // [0 1], bounds [0.5] and input 0.75 give 0.5 for the second function.
            input[0] = LinearMapping.Map(input[0], n0, n1, encode[2 * i], encode[2 * i + 1]);
            return functions[i].Calculate(input);
        }

        #endregion
    }
}
