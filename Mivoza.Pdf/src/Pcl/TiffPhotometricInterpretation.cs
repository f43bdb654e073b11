/*
 * Numbers TIFF photometric interpretation values; readable names cover 0, 1, 2, 3 and 5.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    internal enum TiffPhotometricInterpretation : int
    {
        activeValues = 0,
        lastUri = 1,
        activeGenerator = 2,
        nameCollection = 3,
        activePath = 4,
        optionsDisposed = 5,
        nextMessage = 6,
        rootOutput = 8,

        // TIFF photometric interpretations.
        WhiteIsZero = activeValues,
        BlackIsZero = lastUri,
        Rgb = activeGenerator,
        Palette = nameCollection,
        /// <summary>
        /// Separated is 5; values 4, 6 and 8 have no readable alias.
        /// </summary>
        Separated = optionsDisposed,
    }
}
