/*
 * Holds a tiling pattern in a form XObject whose content stream dictionary is rewritten as a
 * pattern dictionary. Drawing goes through the form's Graphics, and the size and step settings
 * live in that dictionary. Subclasses add PaintType after this constructor runs. Matrix, XStep and
 * YStep are read back from the dictionary on each call, and replacing PatternContainer points
 * every member at the new object.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    // Represents base tiling pattern.
    public abstract class PdfTilingPattern : PdfPattern
    {
        // Private value for storing pattern container.
        protected PdfFormXObject patternContainer;

        // Initializes new pattern.
        public PdfTilingPattern(double width, double height)
        {
            patternContainer = new PdfFormXObject(width, height);

            // Type becomes Pattern and Subtype is nulled, so the stream is described as a pattern
            // rather than as a form.
            patternContainer.ContentStreamContainer[PdfNames.Type] = PdfNames.Pattern;

            patternContainer.ContentStreamContainer[PdfNames.Subtype] = null;

            // PatternType 1 marks a tiling pattern, which is the kind CreateFromDictionary reads
            // back as tiling.
            patternContainer.ContentStreamContainer[PdfNames.PatternType] = new PdfCosNumber(1);

            patternContainer.ContentStreamContainer[PdfNames.TilingType] = new PdfCosNumber(1);

            // The steps start equal to the cell size, so tiles meet edge to edge. For example, a
            // 10 by 20 pattern repeats every 10 units across and every 20 units up.
            patternContainer.ContentStreamContainer[PdfNames.XStep] = new PdfCosNumber(width);

            patternContainer.ContentStreamContainer[PdfNames.YStep] = new PdfCosNumber(height);
        }

        // Gets or set pattern container.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfFormXObject PatternContainer
        {
            get { return patternContainer; }
            // The setter does no checks. A null container makes every other member throw when
            // accessed.
            set { patternContainer = value; }
        }

        // Gets reference to pattern container.
        internal override PdfCosDictionaryContainer CosDictionary
        {
            get { return patternContainer.ContentStreamContainer; }
        }

        // Gets reference to graphics.
        public PdfGraphics Graphics
        {
            get { return patternContainer.Graphics; }
        }

        // Gets tiling pattern width.
        public double Width
        {
            // Width and Height come from the form, so changing XStep or YStep leaves them
            // unchanged.
            get { return patternContainer.Width; }
        }

        // Gets tiling pattern height.
        public double Height
        {
            get { return patternContainer.Height; }
        }

        // Gets or sets horizontal spacing in tiling pattern.
        public double XStep
        {
            // An absent entry reads as 0.
            get { return patternContainer.ContentStreamContainer.GetNumberValue("/XStep", 0); }
            set { patternContainer.ContentStreamContainer[PdfNames.XStep] = new PdfCosNumber(value); }
        }

        // Gets or sets vertical spacing in tiling pattern.
        public double YStep
        {
            get { return patternContainer.ContentStreamContainer.GetNumberValue("/YStep", 0); }
            set { patternContainer.ContentStreamContainer[PdfNames.YStep] = new PdfCosNumber(value); }
        }

        // Gets or sets pattern matrix.
        public PdfMatrix Matrix
        {
            get
            {
                PdfMatrix matrix = null;

                PdfCosArray matrixArray = patternContainer.ContentStreamContainer[PdfNames.Matrix] as PdfCosArray;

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
                    // The entries use the same six-entry order as the shading pattern's matrix.
                    double[] numArray = new double[] { value.M11, value.M12, value.M21, value.M22, value.TX, value.TY };

                    matrixArray = new PdfCosArray(numArray);
                }

                patternContainer.ContentStreamContainer[PdfNames.Matrix] = matrixArray;
            }
        }
    }
}
