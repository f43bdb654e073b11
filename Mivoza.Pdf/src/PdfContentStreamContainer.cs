/*
 * Keeps one COS dictionary holding a content stream's data and uses it as the single shared store
 * for that stream's Resources dictionary. The Add methods register a font, XObject, color space,
 * graphics state, pattern or shading under the matching Resources sub-dictionary. They create
 * Resources and the sub-dictionary on first use and return the resource name that content-stream
 * operators use. The Get methods go the other way, resolving a name to its object through
 * FindResource. FindResource searches this container first and then each dictionary reached
 * through the Parent chain. The two coordinate-system hooks do nothing here and exist only to be
 * overridden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents a container for a PDF content stream and its resources.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfContentStreamContainer
    {
        //--------------------------------------------------------------------

        /// <summary>
        /// A PDF stream that contains all data associated with this graphics container.
        /// </summary>
        protected PdfCosDictionaryContainer contentStreamContainer;

        //--------------------------------------------------------------------

        /// <summary>
        /// Initializes a new instance of the PdfContentStreamContainer class.
        /// </summary>
        /// <param name="contentStreamContainer">A PDF stream that contains data associated with this graphics container.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfContentStreamContainer(PdfCosDictionaryContainer contentStreamContainer)
        {
            // The reference is stored as given, without a copy or a check; every Add and Get
            // method indexes it directly, so a null container only fails at the first such call.
            this.contentStreamContainer = contentStreamContainer;
        }

        //--------------------------------------------------------------------

        /// <summary>
        /// Gets or sets a PDF stream that contains all data associated with this graphics container.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosDictionaryContainer ContentStreamContainer
        {
            get
            {
                return contentStreamContainer;
            }
            // Replacing the container redirects all later registrations and lookups to the new
            // dictionary; names handed out for the old one are not carried over and may not
            // resolve there.
            set
            {
                contentStreamContainer = value;
            }
        }

        //--------------------------------------------------------------------

        internal virtual void ResetPdfCoordinateSystem()
        {
        }

        //--------------------------------------------------------------------

        internal virtual void RestoreVisualCoordinateSystem()
        {
        }

        //--------------------------------------------------------------------

        internal string AddXObjectResource(PdfCosDictionary formXObject)
        {
            // Resources is created lazily and written back at once, so the sub-dictionary added
            // next is reachable from the container and later calls find it instead of making
            // another.
            PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            // If Resources already had an XObject entry that is not a dictionary, the `as` cast
            // yields null and that entry is overwritten with a new, empty dictionary.
            PdfCosDictionary xObject = resources[PdfNames.XObject] as PdfCosDictionary;
            if (xObject == null)
            {
                xObject = new PdfCosDictionary();
                resources[PdfNames.XObject] = xObject;
            }

            string XObjectName = "";
            // Scans every registered XObject so that drawing the same form twice reuses its
            // existing name rather than adding a second entry; the cost is linear in the number of
            // XObjects already present.
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in xObject.Items)
            {
                if (entry.Value == formXObject)
                {
                    XObjectName = entry.Key.Value;
                    break;
                }
            }

            // Only when the scan found nothing is a new name made, so an object never gets two
            // names through this method.
            if (XObjectName.Length == 0)
            {
                // Picks the lowest free /XO name; for example, with /XO0 and /XO1 taken, iter goes
                // 0, 1, 2 and /XO2 is returned. Names of other forms, such as ones read from an
                // existing file, never block this search.
                int iter = 0;
                XObjectName = string.Format("/XO{0}", iter);
                while (xObject[XObjectName] != null)
                {
                    iter++;
                    XObjectName = string.Format("/XO{0}", iter);
                }

                // Registration happens before returning, so the name is valid for
                // GetXObjectResource on this container straight away.
                xObject[XObjectName] = formXObject;
            }
            return XObjectName;
        }

        //--------------------------------------------------------------------

        internal string AddColorSpaceResource(PdfColorSpace pdfColorSpace)
        {
            // Rgb, Cmyk and Gray spaces are never stored in Resources; their Name is returned
            // directly, so for them no Resources or ColorSpace dictionary is created.
            if (pdfColorSpace.Type == PdfColorSpaceType.Rgb || pdfColorSpace.Type == PdfColorSpaceType.Cmyk || pdfColorSpace.Type == PdfColorSpaceType.Gray)
            {
                return pdfColorSpace.Name;
            }

            // Every other color-space type takes the same lazy-create path as XObjects, ending in
            // the ColorSpace sub-dictionary.
            PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary colorSpace = resources[PdfNames.ColorSpace] as PdfCosDictionary;
            if (colorSpace == null)
            {
                colorSpace = new PdfCosDictionary();
                resources[PdfNames.ColorSpace] = colorSpace;
            }

            string colorSpaceName = "";
            // Matches on the color space's ColorSpaceObject object by reference, so registering
            // the same PdfColorSpace twice gives back the same name.
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in colorSpace.Items)
            {
                // if color space is already registered

                if (entry.Value == pdfColorSpace.ColorSpaceObject)
                {
                    colorSpaceName = entry.Key.Value;
                    break;
                }
            }

            // register color space locally

            if (colorSpaceName.Length == 0)
            {
                // Free-name search as for XObjects, with the /CS prefix; with only /CS0 present
                // the loop stops at iter 1 and gives /CS1.
                int iter = 0;
                colorSpaceName = string.Format("/CS{0}", iter);
                while (colorSpace[colorSpaceName] != null)
                {
                    iter++;
                    colorSpaceName = string.Format("/CS{0}", iter);
                }

                // The stored value is the ColorSpaceObject itself, which is what the scan above
                // compares against on later calls.
                colorSpace[colorSpaceName] = pdfColorSpace.ColorSpaceObject;
            }
            return colorSpaceName;
        }

        //--------------------------------------------------------------------

        internal string AddFontResource(PdfFont font)
        {
            // A missing Resources dictionary is added here as well, so registering a font on a
            // fresh container also creates Resources.
            PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            // Same lookup-or-register scheme as for XObjects, keyed on the font's FontDictionary
            // object and named /F0, /F1, and so on.
            PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            string fontName = "";
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in fonts.Items)
            {
                if (entry.Value == font.FontDictionary)
                {
                    fontName = entry.Key.Value;
                    break;
                }
            }

            // Example: fonts holding /F0 for another font and nothing else give /F1 for a new
            // font; calling again with the same font returns /F1 from the scan.
            if (fontName.Length == 0)
            {
                int iter = 0;
                fontName = string.Format("/F{0}", iter);
                while (fonts[fontName] != null)
                {
                    iter++;
                    fontName = string.Format("/F{0}", iter);
                }
                fonts[fontName] = font.FontDictionary;
            }
            return fontName;
        }

        //--------------------------------------------------------------------

        internal string AddGraphicsStateResource(PdfExtendedGraphicState graphicState)
        {
            // Resources is created lazily here just as in the other Add methods.
            PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            // Graphic states are matched by the reference of DictionaryContainer and named /GS0, /GS1, and
            // so on.
            PdfCosDictionary extGStates = resources[PdfNames.ExtGState] as PdfCosDictionary;
            if (extGStates == null)
            {
                extGStates = new PdfCosDictionary();
                resources[PdfNames.ExtGState] = extGStates;
            }

            string extGStateName = "";
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in extGStates.Items)
            {
                if (entry.Value == graphicState.DictionaryContainer)
                {
                    extGStateName = entry.Key.Value;
                    break;
                }
            }

            // An ExtGState entry is added only when the DictionaryContainer was not found, so
            // repeated use of one state keeps a single /GS name.
            if (extGStateName.Length == 0)
            {
                int iter = 0;
                extGStateName = string.Format("/GS{0}", iter);
                while (extGStates[extGStateName] != null)
                {
                    iter++;
                    extGStateName = string.Format("/GS{0}", iter);
                }
                extGStates[extGStateName] = graphicState.DictionaryContainer;
            }
            return extGStateName;
        }

        //--------------------------------------------------------------------

        internal string AddPatternResource(PdfPattern pattern)
        {
            // Resources is created lazily here just as in the other Add methods.
            PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            // Patterns are matched by the reference of CosDictionary and named /PAT0, /PAT1, and so
            // on.
            PdfCosDictionary patterns = resources[PdfNames.Pattern] as PdfCosDictionary;
            if (patterns == null)
            {
                patterns = new PdfCosDictionary();
                resources[PdfNames.Pattern] = patterns;
            }

            string patternName = "";
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in patterns.Items)
            {
                if (entry.Value == pattern.CosDictionary)
                {
                    patternName = entry.Key.Value;
                    break;
                }
            }

            // With /PAT0 to /PAT2 taken, the loop advances iter to 3 and registers the pattern as
            // /PAT3.
            if (patternName.Length == 0)
            {
                int iter = 0;
                patternName = string.Format("/PAT{0}", iter);
                while (patterns[patternName] != null)
                {
                    iter++;
                    patternName = string.Format("/PAT{0}", iter);
                }
                patterns[patternName] = pattern.CosDictionary;
            }
            return patternName;
        }

        //--------------------------------------------------------------------

        internal string AddShadingResource(PdfShading shading)
        {
            // Resources is created lazily here just as in the other Add methods.
            PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            // Shadings are matched by the reference of ShadingDictionary and named /SH0, /SH1, and so
            // on.
            PdfCosDictionary shadings = resources[PdfNames.Shading] as PdfCosDictionary;
            if (shadings == null)
            {
                shadings = new PdfCosDictionary();
                resources[PdfNames.Shading] = shadings;
            }

            string shadingName = "";
            foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in shadings.Items)
            {
                if (entry.Value == shading.ShadingDictionary)
                {
                    shadingName = entry.Key.Value;
                    break;
                }
            }

            // If the scan found no entry for this ShadingDictionary, the lowest free /SH name is
            // taken, in the same way as for the other resource kinds.
            if (shadingName.Length == 0)
            {
                int iter = 0;
                shadingName = string.Format("/SH{0}", iter);
                while (shadings[shadingName] != null)
                {
                    iter++;
                    shadingName = string.Format("/SH{0}", iter);
                }
                shadings[shadingName] = shading.ShadingDictionary;
            }
            return shadingName;
        }

        //--------------------------------------------------------------------

        private PdfCosObject FindResource(PdfCosName resourceType, PdfCosName resourceName)
        {
            // Returns null when no dictionary in the chain has the name under this resource type;
            // callers then get null from their Get method.
            PdfCosObject result = null;

            PdfCosDictionary resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            // The walk starts at the container itself, so a resource on this container shadows one
            // of the same name higher up the Parent chain.
            PdfCosDictionary parent = contentStreamContainer;
            PdfCosDictionary temp;
            // Each pass checks one level: if its Resources lacks the name, the next Parent becomes
            // current; for example, a font missing here but present in the parent's Resources is
            // returned on the second pass.
            while (result == null)
            {
                if (resources != null)
                {
                    temp = resources[resourceType] as PdfCosDictionary;
                    if (temp != null)
                    {
                        // A missing name gives null here, which keeps the loop going to the parent
                        // instead of stopping.
                        result = temp[resourceName];
                    }
                }
                if (result == null)
                {
                    // The search ends when a level has no Parent entry, or one that is not a
                    // dictionary.
                    parent = parent[PdfNames.Parent] as PdfCosDictionary;
                    if (parent == null)
                    {
                        break;
                    }
                    else
                    {
                        // A parent without Resources sets resources to null, so that level is
                        // skipped and the walk moves on to its own Parent.
                        resources = parent[PdfNames.Resources] as PdfCosDictionary;
                    }
                }
            }
            return result;
        }

        //--------------------------------------------------------------------

        /// <summary>
        /// Gets the graphics state resource for this graphics container.
        /// </summary>
        /// <param name="gsID">The graphics state ID.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosDictionary GetGraphicsStateResource(PdfCosName gsID)
        {
            // The `as` cast means a found entry that is not a dictionary is reported as null, just
            // like a missing one.
            return FindResource(PdfNames.ExtGState, gsID) as PdfCosDictionary;
        }

        //--------------------------------------------------------------------

        /// <summary>
        /// Gets the XObject resource for this graphics container.
        /// </summary>
        /// <param name="xObjectID">The XObject ID.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosStream GetXObjectResource(PdfCosName xObjectID)
        {
            // Only stream objects count as XObjects here; a dictionary stored under the name comes
            // back as null.
            return FindResource(PdfNames.XObject, xObjectID) as PdfCosStream;
        }

        //--------------------------------------------------------------------

        /// <summary>
        /// Gets the font resource for this graphics container.
        /// </summary>
        /// <param name="fontID">The font ID.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetFontResource(PdfCosName fontID)
        {
            return FindResource(PdfNames.Font, fontID) as PdfCosDictionary;
        }

        //--------------------------------------------------------------------

        /// <summary>
        /// Gets the color space resource for this graphics container.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosObject GetColorSpaceResource(PdfCosName colorSpaceID)
        {
            // Returned without a cast, so whatever object kind is stored under the name is passed
            // through unchanged.
            return FindResource(PdfNames.ColorSpace, colorSpaceID);
        }

        //--------------------------------------------------------------------

        /// <summary>
        /// Gets the pattern resource for this graphics container.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetPatternResource(PdfCosName patternID)
        {
            // As with the other lookups, a non-dictionary entry under the name is returned as
            // null.
            return FindResource(PdfNames.Pattern, patternID) as PdfCosDictionary;
        }

        //--------------------------------------------------------------------

        /// <summary>
        /// Gets the shading resource for this graphics container.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionary GetShadingResource(PdfCosName shadingID)
        {
            // Resolves through the same Parent chain, so a shading registered on an ancestor is
            // found when this container lacks it.
            return FindResource(PdfNames.Shading, shadingID) as PdfCosDictionary;
        }
    }
}
