/*
 * Builds a shading pattern dictionary in memory. Type and PatternType 2 are written at
 * construction, and the Shading and Matrix entries are written whenever their properties are set.
 * Reads of Matrix parse the stored array again on each call, so the dictionary is the only store
 * for the matrix.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    // Represents shading pattern.
    public class PdfShadingPattern : PdfPattern
    {
        // Private value for storing pattern container.
        private PdfCosDictionaryContainer patternDictionary;

        // Private value for storing shading.
        private PdfShading shading;

        // Initializes new shading pattern.
        public PdfShadingPattern()
        {
            patternDictionary = new PdfCosDictionaryContainer();

            patternDictionary[PdfNames.Type] = PdfNames.Pattern;

            patternDictionary[PdfNames.PatternType] = new PdfCosNumber(2);
        }

        // Initializes new shading pattern with specified shading.
        public PdfShadingPattern(PdfShading shading)
            : this()
        {
            // Going through the property writes the shading's dictionary into the pattern at once.
            Shading = shading;
        }

        // Gets reference to pattern container.
        internal override PdfCosDictionaryContainer CosDictionary
        {
            get { return patternDictionary; }
        }

        // Gets or sets shading used in pattern.
        public PdfShading Shading
        {
            get { return shading; }
            set
            {
                // The shading object is kept in a field as well as stored by its dictionary, so
                // the getter returns the same object that was set.
                shading = value;

                if (shading != null)
                {
                    patternDictionary[PdfNames.Shading] = shading.ShadingDictionary;
                }
                else
                {
                    patternDictionary[PdfNames.Shading] = null;
                }
            }
        }

        // Gets or sets pattern matrix.
        public PdfMatrix Matrix
        {
            get
            {
                PdfMatrix matrix = null;

                // An absent Matrix entry, or one that is not an array, gives null.
                PdfCosArray matrixArray = patternDictionary[PdfNames.Matrix] as PdfCosArray;

                if (matrixArray != null)
                {
                    double[] numArray = matrixArray.ToDoubleArray();

                    matrix = new PdfMatrix(numArray);
                }

                return matrix;
            }
            set
            {
                PdfCosArray matrixArray = null;

                if (value != null)
                {
                    // Entries are written in the order M11 M12 M21 M22 TX TY. For example, a pure
                    // shift by 5 and 7 with identity scale gives [1 0 0 1 5 7].
                    double[] numArray = new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY };

                    matrixArray = new PdfCosArray(numArray);
                }

                patternDictionary[PdfNames.Matrix] = matrixArray;
            }
        }
    }
}
