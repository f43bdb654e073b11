/*
 * Converts points and rectangles between standard page space and a visual space. Standard space is
 * measured from the lower-left corner of the crop box, or the media box when no crop box is set,
 * with y growing upward. Visual space has y growing downward and undoes the page rotation. For
 * rotations 0, ±90, ±180 and ±270, each ToVisual form inverts its ToStandard counterpart. The file
 * also embeds pending TrueType font programs across a resource tree, merges two resource
 * dictionaries and looks up values inherited through /Parent links.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    internal class PageGeometry
    {
        internal static PdfPoint ToVisualPoint(PdfPoint point, PdfPage page)
        {
            PdfStandardRectangle pageBox = page.CropBox;

            if (pageBox == null)
            {
                pageBox = page.MediaBox;
            }
            // The coordinates are copied into a new point because the six-argument overload
            // overwrites the point it is given, so the caller's point stays unchanged.
            PdfPoint visualPoint = new PdfPoint(point.X, point.Y);
            ToVisualPoint(visualPoint, pageBox.LLX, pageBox.LLY, pageBox.URX, pageBox.URY, page.Rotation);
            return visualPoint;
        }

        /// <summary>
        /// Rewrites point in place. At rotation 0 with box (0,0,612,792), (100,700) becomes
        /// (100,92), measured from the top edge. Any rotation other than the eight listed cases
        /// leaves both coordinates at zero.
        /// </summary>
        internal static void ToVisualPoint(PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
        {
            double x = 0.0;
            double y = 0.0;
            switch (rotation)
            {
                case 0:
                    x = point.X - llx;
                    y = ury - point.Y;
                    break;

                // At 90 degrees the axes swap: visual x comes from the standard y and visual y
                // from the standard x, each offset from the lower-left corner.
                case 90:
                case -270:
                    x = point.Y - lly;
                    y = point.X - llx;
                    break;

                case 270:
                case -90:
                    x = ury - point.Y;
                    y = urx - point.X;
                    break;

                case 180:
                case -180:
                    x = urx - point.X;
                    y = point.Y - lly;
                    break;
            }
            point.X = x;
            point.Y = y;
        }

        internal static PdfPoint ToStandardPoint(PdfPoint point, PdfPage page)
        {
            PdfStandardRectangle pageBox = page.CropBox;

            if (pageBox == null)
            {
                pageBox = page.MediaBox;
            }
            double llx = pageBox.LLX;
            double lly = pageBox.LLY;
            double urx = pageBox.URX;
            double ury = pageBox.URY;
            int rotation = page.Rotation;
            PdfPoint result = ToStandardPoint(point, llx, lly, urx, ury, rotation);
            return result;
        }

        /// <summary>
        /// Inverse of the six-argument ToVisualPoint for each listed rotation: at rotation 0 in box
        /// (0,0,612,792), the visual (100,92) maps back to (100,700). Unlike ToVisualPoint, it
        /// returns a new point and leaves the argument alone; unlisted rotations yield (0,0).
        /// </summary>
        internal static PdfPoint ToStandardPoint(PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
        {
            double x = 0.0;
            double y = 0.0;
            switch (rotation)
            {
                case 0:
                    x = llx + point.X;
                    y = ury - point.Y;
                    break;

                case 90:
                case -270:
                    x = llx + point.Y;
                    y = lly + point.X;
                    break;

                case 270:
                case -90:
                    x = urx - point.Y;
                    y = ury - point.X;
                    break;

                case 180:
                case -180:
                    x = urx - point.X;
                    y = lly + point.Y;
                    break;
            }
            PdfPoint result = new PdfPoint(x, y);
            return result;
        }

        internal static PdfVisualRectangle ToVisualRectangle(PdfStandardRectangle rectangle, PdfPage page)
        {
            PdfPoint lowerLeft = rectangle.LL;
            PdfPoint visualLowerLeft = PageGeometry.ToVisualPoint(lowerLeft, page);
            PdfPoint upperRight = rectangle.UR;
            PdfPoint visualUpperRight = PageGeometry.ToVisualPoint(upperRight, page);
            // Under rotation the converted lower-left corner need not be the visual top-left. The
            // minimum coordinates therefore give the corner, and absolute differences give a
            // non-negative size.
            double left = Math.Min(visualLowerLeft.X, visualUpperRight.X);
            double top = Math.Min(visualLowerLeft.Y, visualUpperRight.Y);
            double width = Math.Abs(visualUpperRight.X - visualLowerLeft.X);
            double height = Math.Abs(visualUpperRight.Y - visualLowerLeft.Y);
            PdfVisualRectangle result = new PdfVisualRectangle(left, top, width, height);
            return result;
        }

        internal static PdfStandardRectangle ToStandardRectangle(PdfVisualRectangle rectangle, PdfPage page)
        {
            // The visual top-left and bottom-right corners are converted separately and passed to
            // the constructor in that order, without any reordering here.
            PdfPoint topLeft = new PdfPoint(rectangle.Left, rectangle.Top);
            PdfPoint standardTopLeft = PageGeometry.ToStandardPoint(topLeft, page);
            PdfPoint bottomRight = new PdfPoint(rectangle.Left + rectangle.Width, rectangle.Top + rectangle.Height);
            PdfPoint standardBottomRight = PageGeometry.ToStandardPoint(bottomRight, page);
            PdfStandardRectangle result = new PdfStandardRectangle(standardTopLeft.X, standardTopLeft.Y, standardBottomRight.X, standardBottomRight.Y);
            return result;
        }

        /// <summary>
        /// Finalizes fonts that still carry a /XFPDF:P holder. The held TrueTypeFontFile builds a
        /// program that is compressed into /FontFile2, plus a /CIDSet when the editor has one. The
        /// holder entry is then set to null, so a second call finds nothing left to do for that
        /// font. Form XObjects are handled by recursing into their own /Resources.
        /// </summary>
        internal static void EmbedPendingFonts(PdfCosDictionary resources)
        {
            // /SubsetInProgress marks a dictionary that is already being processed. When a form's
            // resources lead back to a dictionary higher in the recursion, the inner call returns
            // at once instead of recursing again.
            if (resources["/SubsetInProgress"] != null)
            {
                return;
            }
            resources["/SubsetInProgress"] = new PdfCosBoolean(true);
            PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
            if (fonts != null)
            {
                foreach (string item in fonts.Keys)
                {
                    // Keys come back as strings, and the matching name object is used to read each
                    // entry.
                    PdfCosName matchingName = PdfNames.GetMatchingName(item);
                    PdfCosDictionary font = fonts[matchingName] as PdfCosDictionary;
                    if (font != null)
                    {
                        PdfCosObjectHolder lineProvider = font["/XFPDF:P"] as PdfCosObjectHolder;
                        if (lineProvider != null)
                        {
                            TrueTypeFontFile fontEditor = lineProvider.Value as TrueTypeFontFile;
                            string encoding = font.GetStringValue("/Encoding", "");
                            // Only Identity-H fonts get a generated /ToUnicode map.
                            if (encoding == "/Identity-H")
                            {
                                font["/ToUnicode"] = fontEditor.CreateToUnicodeMap();
                            }
                            PdfBlockStream fontData = fontEditor.BuildFontProgram();
                            bool isSubset = fontEditor.IsSubset;
                            PdfBlockStream cidSetData = fontEditor.CidSet;
                            string baseFont = font.GetStringValue("/BaseFont", "");
                            // A font that is not subset loses its subset tag. Substring(8) drops
                            // the leading slash and the next seven characters, so /ABCDEF+Arial
                            // becomes /Arial. The same name is written to the descriptor's
                            // /FontName below.
                            if (!isSubset && baseFont.IndexOf("+") != -1)
                            {
                                baseFont = "/" + baseFont.Substring(8);
                                font[PdfNames.BaseFont] = new PdfCosName(baseFont);
                            }
                            PdfCosDictionary fontDescriptor = font[PdfNames.FontDescriptor] as PdfCosDictionary;
                            // A composite font keeps its descriptor on its first descendant font,
                            // so that is the fallback when the font has none of its own.
                            if (fontDescriptor == null)
                            {
                                PdfCosArray descendantFonts = font[PdfNames.DescendantFonts] as PdfCosArray;
                                if (descendantFonts != null)
                                {
                                    PdfCosDictionary descendantFont = (descendantFonts[0] as PdfCosDictionary);
                                    if (descendantFont != null)
                                    {
                                        fontDescriptor = (descendantFont[PdfNames.FontDescriptor] as PdfCosDictionary);
                                    }
                                }
                            }
                            if (fontDescriptor != null)
                            {
                                fontDescriptor[PdfNames.FontName] = new PdfCosName(baseFont);
                                PdfCosStream fontFile = new PdfCosStream();
                                fontFile.InternalStream = StreamFilters.FlateEncode(fontData);
                                fontFile[PdfNames.Filter] = PdfNames.FlateDecode;
                                // /Length1 records the uncompressed program length, while the
                                // stream itself holds the Flate-encoded bytes.
                                fontFile[PdfNames.Length1] = new PdfCosNumber(fontData.Length);
                                fontDescriptor[PdfNames.FontFile2] = fontFile;
                                if (cidSetData != null)
                                {
                                    PdfCosStream cidSet = new PdfCosStream();
                                    cidSet.InternalStream = StreamFilters.FlateEncode(cidSetData);
                                    cidSet[PdfNames.Filter] = PdfNames.FlateDecode;
                                    fontDescriptor[PdfNames.CIDSet] = cidSet;
                                }
                            }
                            font["/XFPDF:P"] = null;
                        }
                    }
                }
            }
            PdfCosDictionary xObjects = resources[PdfNames.XObject] as PdfCosDictionary;
            if (xObjects != null)
            {
                string[] keys = xObjects.Keys;
                PdfCosName xObjectName = null;
                for (int i = 0; i < keys.Length; i++)
                {
                    xObjectName = PdfNames.GetMatchingName(keys[i]);
                    PdfCosDictionary xObject = xObjects[xObjectName] as PdfCosDictionary;
                    if (xObject != null)
                    {
                        string subtype = xObject.GetStringValue("/Subtype", "");
                        if (subtype == "/Form")
                        {
                            PdfCosDictionary formResources = xObject[PdfNames.Resources] as PdfCosDictionary;
                            if (formResources != null)
                            {
                                PageGeometry.EmbedPendingFonts(formResources);
                            }
                        }
                    }
                }
            }
            // Removing the guard lets a later call process these resources again. The guard entry
            // is the only direct change made to this dictionary, and its modified flag is then
            // cleared.
            resources.RemoveKey("/SubsetInProgress");
            resources.IsModified = false;
        }

        /// <summary>
        /// Builds a new dictionary holding seven resource categories from both inputs. Categories
        /// from first are copied before those from second, so for a name present in both, the entry
        /// from second wins. Either input may be null. /ProcSet is set to the same four-name array
        /// whatever the inputs held.
        /// </summary>
        internal static PdfCosDictionary MergeResources(PdfCosDictionary first, PdfCosDictionary second)
        {
            PdfCosDictionary dest = new PdfCosDictionary();
            PageGeometry.MergeResourceCategory("/Font", dest, first);
            PageGeometry.MergeResourceCategory("/XObject", dest, first);
            PageGeometry.MergeResourceCategory("/ExtGState", dest, first);
            PageGeometry.MergeResourceCategory("/Shading", dest, first);
            PageGeometry.MergeResourceCategory("/Pattern", dest, first);
            PageGeometry.MergeResourceCategory("/Properties", dest, first);
            PageGeometry.MergeResourceCategory("/ColorSpace", dest, first);
            PageGeometry.MergeResourceCategory("/Font", dest, second);
            PageGeometry.MergeResourceCategory("/XObject", dest, second);
            PageGeometry.MergeResourceCategory("/ExtGState", dest, second);
            PageGeometry.MergeResourceCategory("/Shading", dest, second);
            PageGeometry.MergeResourceCategory("/Pattern", dest, second);
            PageGeometry.MergeResourceCategory("/Properties", dest, second);
            PageGeometry.MergeResourceCategory("/ColorSpace", dest, second);
            PdfCosArray procSet = new PdfCosArray();
            procSet.Add(new PdfCosName("/Pdf"));
            procSet.Add(new PdfCosName("/Text"));
            procSet.Add(new PdfCosName("/ImageB"));
            procSet.Add(new PdfCosName("/ImageC"));
            dest["/ProcSet"] = procSet;
            return dest;
        }

        private static void MergeResourceCategory(string category, PdfCosDictionary target, PdfCosDictionary source)
        {
            // A null source or a missing category adds nothing. A category entry that is not a
            // dictionary still creates an empty category in target.
            if (source == null || source[category] == null)
            {
                return;
            }
            PdfCosName matchingName = PdfNames.GetMatchingName(category);
            PdfCosDictionary targetCategory = target[matchingName] as PdfCosDictionary;
            if (targetCategory == null)
            {
                targetCategory = new PdfCosDictionary();
                target[category] = targetCategory;
            }
            source = (source[matchingName] as PdfCosDictionary);
            if (source != null)
            {
                string[] keys = source.Keys;
                foreach (string key in keys)
                {
                    targetCategory[key] = source[key];
                }
            }
        }

        /// <summary>
        /// Returns the node's own value for key, else the first value found walking up /Parent
        /// links, else null. A parent that names itself as its own parent ends the walk with null.
        /// </summary>
        internal static PdfCosObject FindInheritedValue(PdfCosDictionary node, PdfCosName key)
        {
            PdfCosDictionary parent = null;
            PdfCosObject value = node[key];
            if (value == null)
            {
                parent = (node[PdfNames.Parent] as PdfCosDictionary);
                while (parent != null)
                {
                    value = parent[key];
                    if (value != null)
                    {
                        break;
                    }
                    PdfCosDictionary nextParent = parent[PdfNames.Parent] as PdfCosDictionary;
                    if (nextParent == parent)
                    {
                        value = null;
                        break;
                    }
                    parent = nextParent;
                }
            }
            return value;
        }
    }
}
