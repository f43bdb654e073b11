using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The values are contiguous from 0 to 23 in declaration order.
    /// </summary>
    internal enum StubFactory : int
    {
        activeValues = 0,
        lastUri = 1,
        activeGenerator = 2,
        nameCollection = 3,
        activePath = 4,
        optionsDisposed = 5,
        nextMessage = 6,
        rootOutput = 7,
        parentUri = 8,
        currentOutput = 9,
        valuesCollection = 10,
        variableCache = 11,
        currentUrl = 12,
        outputPosition = 13,
        filterPosition = 14,
        messageHeader = 15,
        parentGenerator = 16,
        activeLine = 17,
        pathAvailable = 18,
        reasonInitialized = 19,
        urlHeader = 20,
        urlList = 21,
        previousKeywords = 22,
        rootSession = 23,

        // Token kinds.
        Number = activeValues,
    }
}
