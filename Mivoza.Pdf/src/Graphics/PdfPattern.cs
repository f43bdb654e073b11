/*
 * Base type for fill patterns, with a factory that turns a pattern dictionary read from a document
 * into a colored or uncolored tiling pattern object.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    // Fill pattern.
    public abstract class PdfPattern
    {
        // Initializes new pattern.
        protected PdfPattern()
        {
        }

        // Gets reference to container.
        internal virtual PdfCosDictionaryContainer CosDictionary
        {
            // The base has no backing dictionary. Tiling and shading patterns override this to
            // return their own.
            get { return null; }
        }

        #region internal

        // Creates the pattern stored in specified dictionary.
        internal static PdfPattern CreateFromDictionary(PdfCosDictionary patternDictionary)
        {
            PdfPattern pattern = null;

            // PatternType defaults to 0 when absent, which matches no case, so the result is null.
            // Type 2 is recognised but also returns null, because no shading pattern is built
            // here.
            switch (patternDictionary.GetIntValue(PdfNames.PatternType, 0))
            {
                case 1: // tiling pattern

                    // The dictionary is wrapped as a form XObject so the tiling subclasses can use
                    // it as their container.
                    PdfFormXObject patternObject = new PdfFormXObject(patternDictionary as PdfCosStream);

                    // A PaintType other than 1 or 2, including a missing one, leaves pattern null.
                    switch (patternDictionary.GetIntValue(PdfNames.PaintType, 0))
                    {
                        case 1: // colored tiling pattern

                            // The 1 by 1 size only satisfies the constructor. The container is
                            // replaced right after, so Width, Height and the steps come from the
                            // loaded dictionary.
                            pattern = new PdfColoredTilingPattern(1, 1);

                            ((PdfColoredTilingPattern)pattern).PatternContainer = patternObject;

                            break;

                        case 2: // uncolored tiling pattern

                            pattern = new PdfUncoloredTilingPattern(1, 1);

                            ((PdfUncoloredTilingPattern)pattern).PatternContainer = patternObject;

                            break;
                    }

                    break;

                case 2: // shading pattern
                    break;
            }

            return pattern;
        }

        #endregion
    }
}
