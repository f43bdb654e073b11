/*
 * Holds the values of one CFF DICT. CffFontProgram.Load fills one for the Top DICT and one per
 * font DICT of a CID-keyed font. Of its fields, only fontMatrix and registry are read by the shown
 * code, in CharStringInterpreter.ReadGlyph.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class CffFontDictionary
    {
        internal uint activeValues;
        internal uint lastUri;
        internal uint activeGenerator;
        internal uint nameCollection;
        internal uint activePath;
        internal uint optionsDisposed;
        internal bool nextMessage;
        internal double rootOutput;
        internal double parentUri;
        internal double currentOutput;
        internal int valuesCollection;
        internal int variableCache;
        /// <summary>
        /// Stays null in a font DICT without a usable FontMatrix. ReadGlyph checks for null before
        /// using it.
        /// </summary>
        internal PdfMatrix fontMatrix;
        internal bool outputPosition;
        internal PdfPoint messageHeader;
        internal uint parentGenerator;
        internal double[] activeLine;
        internal double pathAvailable;
        internal uint reasonInitialized;
        internal uint urlHeader;
        internal uint urlList;
        internal uint previousKeywords;
        internal uint rootSession;
        internal int filterInitialized;
        internal uint sessionDisposed;
        /// <summary>
        /// Load overwrites this only when the Top DICT has a ROS operator. ReadGlyph applies the
        /// CID mapping only when the value differs from 65535.
        /// </summary>
        internal uint registry;
        internal uint outputDisposed;
        internal int namesID;
        internal int childReason;
        internal int urlCount;
        internal int sessionCollection;
        internal uint managerToken;
        internal uint childData;
        internal uint filterPosition = 1;
        internal uint firstContainer;
        internal uint containerAvailable;
        internal uint versionList;

        /// <summary>
        /// All fields not set here keep their defaults, except filterPosition, which starts at 1.
        /// </summary>
        internal CffFontDictionary()
        {
            // For the Top DICT, Load always replaces this value. For a font DICT it is replaced
            // only when the DICT holds six FontMatrix operands.
            this.fontMatrix = null;
            this.variableCache = 2;

            // The 0xFFFF assignments below act as unset markers, so a real value is told apart
            // from a field never written.
            managerToken = 8720;

            // registry's 0xFFFF is the same value, 65535, that ReadGlyph tests to tell a CID-keyed
            // font from a name-keyed one.
            activeValues =
            lastUri =
            activeGenerator =
            nameCollection =
            activePath =
            optionsDisposed =
            sessionDisposed =
            registry =
            outputDisposed =
            versionList = 0xFFFF;
        }
    }
}
