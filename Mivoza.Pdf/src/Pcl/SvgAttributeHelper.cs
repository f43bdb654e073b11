/*
 * Converts SVG attribute and style text into PDF drawing objects: colours, gradient shadings, pens
 * and brushes, transform matrices and arc geometry. GetStyleProperty finds the cascaded value of a
 * property by walking from a node up through its ancestors, checking the attribute, the inline
 * style and the document CSS at each level. GetPenAndBrush and FindGradient both use it, and
 * GetPenAndBrush passes url(...) paint values on to GetGradientColor. Gradient building goes
 * through FindGradient, which resolves the id reference and follows xlink:href. Then
 * CreateLinearGradient or CreateRadialGradient maps the coordinates into a bounding rectangle and
 * wraps a shading built on CreateStopFunction in a pattern colour. Scalar parsing is shared:
 * ParseLength converts units to points and ParseColor handles hex, rgb() and named colours.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Xml;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Has no fields of its own; the node-based helpers take the XmlNode to read as their first
    /// argument and work through its Attributes, Style, ParentNode and Document members.
    /// </summary>
    internal class SvgAttributeHelper
    {
        /// <summary>
        /// Resolves a reference held in attribute lastUri of activeValues to an element with the
        /// matching id that sits directly inside a defs element. Returns null when the attribute is
        /// absent or nothing matches. Unlike FindGradient it reads the raw attribute, not the
        /// cascaded style property, so the reference is not inherited from ancestors.
        /// </summary>
        internal static XmlNode FindReferencedElement(XmlNode activeValues, XmlName lastUri)
        {
            XmlNode node = null;

            XmlName id = new XmlName("id");

            string uri = null;

            // TryGetValue leaves uri null when the attribute is missing; the whole search is then
            // skipped and null is returned.
            if (activeValues.Attributes.TryGetValue(lastUri, out uri))
            {
                // Strips the url( wrapper by dropping four leading characters and the final one,
                // so "url(#grad1)" becomes "#grad1". The closing parenthesis is expected to be the
                // last character.
                if (uri.StartsWith("url("))
                    uri = uri.Substring(4, uri.Length - 5);

                // A leading hash is removed so the value compares with a bare id: "#grad1" becomes
                // "grad1". Values that have neither url( nor # are compared as they are.
                if (uri.StartsWith("#"))
                    uri = uri.Substring(1);

                // Searching starts at the parent, not at activeValues itself, and climbs toward
                // the root, so the nearest enclosing scope is examined first.
                for (XmlNode parent = activeValues.ParentNode; parent != null; parent = parent.ParentNode)
                {
                    for (int i = 0; i < parent.ChildNodes.Count; ++i)
                    {
                        // Only children of a defs element are candidates here; an element with the
                        // id placed directly under an ancestor is not found by this method.
                        if (parent.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode def = parent.ChildNodes[i];
                            for (int j = 0; j < def.ChildNodes.Count; ++j)
                            {
                                string idValue = null;
                                def.ChildNodes[j].Attributes.TryGetValue(id, out idValue);
                                // Children without an id get null from TryGetValue, which cannot
                                // equal the non-null uri, so they are passed over.
                                if (idValue == uri)
                                {
                                    node = def.ChildNodes[j];
                                    // This break leaves only the loop over the defs children; the
                                    // remaining children of the same ancestor are still scanned
                                    // before the check below ends the climb.
                                    break;
                                }
                            }
                        }
                    }
                    // Once any child of this ancestor has produced a match, higher ancestors are
                    // not searched.
                    if (node != null)
                        break;
                }
            }

            return node;
        }

        /// <summary>
        /// Resolves a clipPath reference held in the raw attribute lastUri. Unlike
        /// FindReferencedElement, it accepts a clipPath that is a direct child of an ancestor as
        /// well as one inside defs. Returns null when the attribute is absent or no clipPath has
        /// the id.
        /// </summary>
        internal static XmlNode FindClipPath(XmlNode activeValues, XmlName lastUri)
        {
            XmlNode node = null;

            XmlName id = new XmlName("id");

            string uri = null;

            if (activeValues.Attributes.TryGetValue(lastUri, out uri))
            {
                if (uri.StartsWith("url("))
                    uri = uri.Substring(4, uri.Length - 5);

                if (uri.StartsWith("#"))
                    uri = uri.Substring(1);

                // Search scope and order are the same as in FindReferencedElement: from the parent
                // upward, nearest ancestor first.
                for (XmlNode parent = activeValues.ParentNode; parent != null; parent = parent.ParentNode)
                {
                    for (int i = 0; i < parent.ChildNodes.Count; ++i)
                    {
                        // A clipPath that is a sibling of activeValues or of any ancestor matches
                        // here, and the break ends the scan of this ancestor's children at once.
                        if (parent.ChildNodes[i].Name.Value == "clipPath")
                        {
                            string idValue = null;
                            parent.ChildNodes[i].Attributes.TryGetValue(id, out idValue);
                            if (idValue == uri)
                            {
                                node = parent.ChildNodes[i];
                                break;
                            }
                        }

                        if (parent.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode def = parent.ChildNodes[i];
                            for (int j = 0; j < def.ChildNodes.Count; ++j)
                            {
                                string idValue = null;
                                def.ChildNodes[j].Attributes.TryGetValue(id, out idValue);
                                // Both the tag and the id must match, so an element of another
                                // type that shares the id is ignored.
                                if (def.ChildNodes[j].Name.Value == "clipPath" && idValue == uri)
                                {
                                    node = def.ChildNodes[j];
                                    break;
                                }
                            }
                        }
                    }
                    if (node != null)
                        break;
                }

            }

            return node;
        }

        /// <summary>
        /// Finds the linearGradient or radialGradient that a paint property such as fill or stroke
        /// refers to. The reference comes from GetStyleProperty, so it can be inherited from
        /// ancestors or set through inline style or CSS. If the gradient found has xlink:href, the
        /// referenced gradient is resolved recursively and returned instead. Before that, the
        /// listed geometry attributes of the referring gradient are copied onto it.
        /// </summary>
        internal static XmlNode FindGradient(XmlNode activeValues, XmlName lastUri)
        {
            XmlNode node = null;

            XmlName id = new XmlName("id");

            // GetStyleProperty returns an empty string rather than null when the property is not
            // set, so the Length test below serves as the not-found check.
            string uri = GetStyleProperty(activeValues, lastUri);

            if (uri.Length > 0)
            {
                if (uri.StartsWith("url("))
                    uri = uri.Substring(4, uri.Length - 5);

                if (uri.StartsWith("#"))
                    uri = uri.Substring(1);

                // As in FindClipPath, gradients are accepted both as direct children of an
                // ancestor and inside a defs child, nearest ancestor first.
                for (XmlNode parent = activeValues.ParentNode; parent != null; parent = parent.ParentNode)
                {
                    for (int i = 0; i < parent.ChildNodes.Count; ++i)
                    {
                        if (parent.ChildNodes[i].Name.Value == "linearGradient" ||
                            parent.ChildNodes[i].Name.Value == "radialGradient")
                        {
                            string idValue = null;
                            parent.ChildNodes[i].Attributes.TryGetValue(id, out idValue);
                            if (idValue == uri)
                            {
                                node = parent.ChildNodes[i];
                                break;
                            }
                        }

                        if (parent.ChildNodes[i].Name.Value == "defs")
                        {
                            XmlNode def = parent.ChildNodes[i];
                            for (int j = 0; j < def.ChildNodes.Count; ++j)
                            {
                                string idValue = null;
                                def.ChildNodes[j].Attributes.TryGetValue(id, out idValue);
                                if (def.ChildNodes[j].Name.Value == "linearGradient" ||
                                    def.ChildNodes[j].Name.Value == "radialGradient")
                                {
                                    if (idValue == uri)
                                    {
                                        node = def.ChildNodes[j];
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (node != null)
                        break;
                }

            }

            // xlink:href is followed only for a gradient found by id. The recursive call looks up
            // the href through GetStyleProperty on the found node and searches from that node's
            // parent upward.
            if (node != null)
            {
                XmlName href = new XmlName("xlink:href");
                if (node.Attributes.ContainsKey(href))
                {
                    // Example: gradient "b" with x1="0.2" and xlink:href="#a" returns gradient "a"
                    // with its x1 set to 0.2, so b's geometry is combined with a's stops. A chain
                    // b to a to c is followed to its end because each recursion repeats this step.
                    var node2 = FindGradient(node, href);

                    // Attributes are copied only when the target was found. Attributes absent on
                    // the referring node leave the target's own values in place. The write goes
                    // into the target node's Attributes dictionary.
                    if (node2 != null)
                        CopyAttributes(node, node2, "gradientUnits", "x1", "y1", "x2", "y2", "cx", "cy", "r", "fx", "fy");

                    // When the href target is not found, node becomes null, so the referring
                    // gradient is dropped as well and the caller gets null.
                    node = node2;
                }
            }

            return node;
        }

        /// <summary>
        /// Copies each named attribute from activeValues to node2 when activeValues has it,
        /// overwriting any value node2 already holds; names missing on the source leave the target
        /// unchanged.
        /// </summary>
        private static void CopyAttributes(XmlNode activeValues, XmlNode node2, params string[] activeGenerator)
        {
            for (int i = 0; i < activeGenerator.Length; ++i)
            {
                XmlName name = new XmlName(activeGenerator[i]);

                if (activeValues.Attributes.ContainsKey(name))
                {
                    node2.Attributes[name] = activeValues.Attributes[name];
                }
            }
        }

        /// <summary>
        /// Builds a pattern colour for the gradient referenced by property lastUri of activeValues,
        /// mapped into the rectangle activeGenerator. nameCollection is returned when no gradient
        /// is found or the element is neither gradient type. A gradient without stops makes the
        /// builder return null, which replaces the default.
        /// </summary>
        internal static PdfColor GetGradientColor(XmlNode activeValues, XmlName lastUri, PdfVisualRectangle activeGenerator, PdfColor nameCollection)
        {
            PdfColor color = nameCollection;
            XmlNode node = FindGradient(activeValues, lastUri);

            if (node != null)
            {
                // The element name decides which builder runs; a node can match at most one of the
                // two names.
                if (node.Name.Value == "linearGradient")
                    color = CreateLinearGradient(node, activeGenerator);

                if (node.Name.Value == "radialGradient")
                    color = CreateRadialGradient(node, activeGenerator);
            }

            return color;
        }

        /// <summary>
        /// Builds an axial shading from a linearGradient. The vector defaults to (0,0) to (1,0), a
        /// left-to-right run across the box. Values written with % are divided by 100, so "100%"
        /// and "1" mean the same.
        /// </summary>
        private static PdfColor CreateLinearGradient(XmlNode activeValues, PdfVisualRectangle lastUri)
        {
            bool percent;
            // Each coordinate is parsed with its units through ParseLength. Every call resets the
            // percent flag, so the flag describes only the attribute just read.
            double x1 = GetLengthAttribute(activeValues, new XmlName("x1"), 0, out percent) / (percent ? 100 : 1);
            double y1 = GetLengthAttribute(activeValues, new XmlName("y1"), 0, out percent) / (percent ? 100 : 1);
            double x2 = GetLengthAttribute(activeValues, new XmlName("x2"), 1, out percent) / (percent ? 100 : 1);
            double y2 = GetLengthAttribute(activeValues, new XmlName("y2"), 0, out percent) / (percent ? 100 : 1);

            string gradientUnits;
            // With no gradientUnits attribute the numbers are treated as fractions of the bounding
            // box. Any other value leaves them as absolute coordinates.
            if (!activeValues.Attributes.TryGetValue(new XmlName("gradientUnits"), out gradientUnits))
                gradientUnits = "objectBoundingBox";

            // Example: a box with Left 10, Top 20, Width 200 and Height 100, with the default x2
            // of 1, gives x1 = 10, y1 = 20, x2 = 210, y2 = 20.
            if (gradientUnits == "objectBoundingBox")
            {
                x1 = lastUri.Left + lastUri.Width * x1;
                y1 = lastUri.Top + lastUri.Height * y1;
                x2 = lastUri.Left + lastUri.Width * x2;
                y2 = lastUri.Top + lastUri.Height * y2;
            }


            // The stop function is built after the geometry; a gradient with no child nodes yields
            // null and no colour is produced.
            PdfFunction function = CreateStopFunction(activeValues);
            if (function == null)
                return null;

            PdfAxialShading axial = new PdfAxialShading();
            // Both extend flags are set, so areas before the start point and past the end point
            // take the first and last stop colours instead of staying unpainted.
            axial.ExtendStart = true;
            axial.ExtendEnd = true;
            // The shading uses an RGB colour space, matching the PdfRgbColor values that
            // CreateStopFunction collects.
            axial.ColorSpace = new PdfRgbColorSpace();
            axial.Function = function;
            axial.StartPoint = new PdfPoint(x1, y1);
            axial.EndPoint = new PdfPoint(x2, y2);


            // The shading is wrapped as a pattern colour. GetPenAndBrush detects the Pattern colour
            // space and builds a pattern pen or brush from it.
            PdfShadingPattern axialPattern = new PdfShadingPattern(axial);
            PdfPatternColorSpace axialPatternColorSpace = new PdfPatternColorSpace(axialPattern);
            PdfPatternColor axialPatternColor = new PdfPatternColor(axialPatternColorSpace);

            return axialPatternColor;
        }

        /// <summary>
        /// Builds a radial shading from a radialGradient. Centre and radius default to 0.5: the
        /// middle of the box, with a radius of half its width. The focus fx, fy defaults to the
        /// already parsed cx, cy.
        /// </summary>
        private static PdfColor CreateRadialGradient(XmlNode activeValues, PdfVisualRectangle lastUri)
        {
            bool percent;
            double cx = GetLengthAttribute(activeValues, new XmlName("cx"), 0.5, out percent) / (percent ? 100 : 1);
            double cy = GetLengthAttribute(activeValues, new XmlName("cy"), 0.5, out percent) / (percent ? 100 : 1);
            double r = GetLengthAttribute(activeValues, new XmlName("r"), 0.5, out percent) / (percent ? 100 : 1);
            // The default passed for fx is cx after its own percent division, so a missing fx puts
            // the focus on the centre. If fx is itself written with %, only its own flag decides
            // the division.
            double fx = GetLengthAttribute(activeValues, new XmlName("fx"), cx, out percent) / (percent ? 100 : 1);
            double fy = GetLengthAttribute(activeValues, new XmlName("fy"), cy, out percent) / (percent ? 100 : 1);

            string gradientUnits;
            if (!activeValues.Attributes.TryGetValue(new XmlName("gradientUnits"), out gradientUnits))
                gradientUnits = "objectBoundingBox";

            // Example: a box with Left 0, Top 0, Width 200 and Height 100, with the defaults,
            // gives centre (100, 50) and r = 100. The radius is scaled by Width alone, so a box
            // that is not square still gets a circle, not an ellipse.
            if (gradientUnits == "objectBoundingBox")
            {
                cx = lastUri.Left + lastUri.Width * cx;
                cy = lastUri.Top + lastUri.Height * cy;
                r = lastUri.Width * r;
                fx = lastUri.Left + lastUri.Width * fx;
                fy = lastUri.Top + lastUri.Height * fy;
            }

            PdfFunction function = CreateStopFunction(activeValues);
            if (function == null)
                return null;


            // The shading runs from a zero-radius circle at the focus to the full circle around
            // the centre; with the focus on the centre this gives a plain circular blend.
            PdfRadialShading radial = new PdfRadialShading();
            radial.ExtendStart = true;
            radial.ExtendEnd = true;
            radial.ColorSpace = new PdfRgbColorSpace();
            radial.Function = function;
            radial.StartCircleCenter = new PdfPoint(fx, fy);
            radial.StartCircleRadius = 0;
            radial.EndCircleCenter = new PdfPoint(cx, cy);
            radial.EndCircleRadius = r;

            PdfShadingPattern radialPattern = new PdfShadingPattern(radial);
            PdfPatternColorSpace radialPatternColorSpace = new PdfPatternColorSpace(radialPattern);
            PdfPatternColor radialPatternColor = new PdfPatternColor(radialPatternColorSpace);

            return radialPatternColor;
        }

        /// <summary>
        /// Turns the stop children of a gradient into a PDF function over the domain 0 to 1 that
        /// yields an RGB colour. Returns null only when the gradient has no child nodes. Stop
        /// offsets are taken in document order, without sorting.
        /// </summary>
        private static PdfFunction CreateStopFunction(XmlNode activeValues)
        {
            PdfFunction function = null;

            List<double> positions = new List<double>();
            List<PdfColor> colors = new List<PdfColor>();

            bool isPercent = false;

            // Every child node is read as a stop; offset defaults to 0 and stop-color to black
            // when missing.
            for (int i = 0; i < activeValues.ChildNodes.Count; ++i)
            {
                var node = activeValues.ChildNodes[i];

                // A percent offset is scaled down, so "50%" and "0.5" both give 0.5.
                double position = (GetLengthAttribute(node, new XmlName("offset"), 0, out isPercent));

                if (isPercent)
                    position = position / 100;

                positions.Add(position);
                PdfColor color = GetColorAttribute(node, new XmlName("stop-color"), PdfRgbColor.Black);
                colors.Add(color);
            }

            // An empty list leaves nothing to interpolate, and the gradient builders then return
            // null instead of a colour.
            if (positions.Count == 0)
                return null;

            // Padding makes the function cover 0 to 1, so the first colour is repeated at 0 when
            // the first offset is later. Example: offsets 0.2 and 0.8 become 0, 0.2, 0.8, 1, with
            // colours c0, c0, c1, c1.
            if (positions[0] > 0)
            {
                positions.Insert(0, 0);
                colors.Insert(0, colors[0]);
            }

            // Likewise, the last colour is repeated at 1 when the last offset ends before it. A
            // single stop at 0 therefore becomes positions 0 and 1 with the same colour twice.
            if (positions[positions.Count - 1] < 1)
            {
                positions.Add(1);
                colors.Add(colors[colors.Count - 1]);
            }


            // Exactly two positions, which after padding means 0 and 1, are served by one
            // exponential function with exponent 1: a linear blend from C0 to C1.
            if (positions.Count == 2)
            {
                PdfExponentialFunction exponential = new PdfExponentialFunction();
                exponential.Exponent = 1;
                exponential.Domain = new double[] { 0, 1 };
                exponential.C0 = colors[0].Components;
                exponential.C1 = colors[1].Components;

                function = exponential;
            }
            else
            {
                // With more positions, a stitching function joins one linear piece per adjacent
                // pair, so k positions give k - 1 pieces.
                PdfStitchingFunction stitching = new PdfStitchingFunction();
                stitching.Domain = new double[] { 0, 1 };

                List<double> encodes = new List<double>();

                for (int i = 0; i < colors.Count - 1; ++i)
                {
                    PdfExponentialFunction exponential = new PdfExponentialFunction();
                    exponential.Exponent = 1;
                    exponential.Domain = new double[] { 0, 1 };
                    exponential.C0 = colors[i].Components;
                    exponential.C1 = colors[i + 1].Components;
                    stitching.Functions.Add(exponential);

                    // Each piece maps its own sub-interval onto its full 0 to 1 domain, hence one
                    // 0, 1 pair per piece.
                    encodes.Add(0);
                    encodes.Add(1);
                }

                stitching.Encode = encodes.ToArray();

                // Bounds hold only the inner break points, so the outer 0 and 1 are removed.
                // Example: positions 0, 0.2, 0.8, 1 give three pieces and Bounds 0.2, 0.8.
                positions.RemoveAt(positions.Count - 1);
                positions.RemoveAt(0);
                stitching.Bounds = positions.ToArray();

                function = stitching;
            }

            return function;
        }

        /// <summary>
        /// Builds the pen and brush for an element. lastUri names the stroke property,
        /// activeGenerator the fill property, and nameCollection is the box that gradients are
        /// mapped into. activePath receives the pen, or null when there is no stroke colour or the
        /// width is 0. optionsDisposed receives the brush, or null when fill is none or
        /// fill-opacity is 0.
        /// </summary>
        internal static void GetPenAndBrush(XmlNode activeValues, XmlName lastUri, XmlName activeGenerator, PdfVisualRectangle nameCollection, out PdfPen activePath, out PdfBrush optionsDisposed)
        {
            PdfColor strokeColor = null;
            // Stroke has no default: an unset stroke comes back as an empty string, ParseColor
            // returns the null default for it, and no pen is made.
            string stroke = GetStyleProperty(activeValues, lastUri);
            if (stroke.StartsWith("url"))
            {
                // A url(...) value is resolved as a gradient with a null default, so an unresolved
                // reference also means no pen.
                strokeColor = GetGradientColor(activeValues, lastUri, nameCollection, null);
            }
            else
            {
                strokeColor = ParseColor(stroke, null);
            }

            // Width defaults to 1 and is parsed with its units; "2mm" gives about 5.67.
            string strokeWidth = GetStyleProperty(activeValues, new XmlName("stroke-width"));
            double pWidth = 1;
            if (strokeWidth.Length > 0)
            {
                pWidth = ParseLength(strokeWidth, pWidth);
            }

            // An unset or unknown cap or join value keeps Flat and Miter.
            string strokeLineCap = GetStyleProperty(activeValues, new XmlName("stroke-linecap"));
            PdfLineCap pLineCap = PdfLineCap.Flat;
            if (strokeLineCap.Length > 0)
            {
                pLineCap = ParseLineCap(strokeLineCap, pLineCap);
            }

            string strokeLineJoin = GetStyleProperty(activeValues, new XmlName("stroke-linejoin"));
            PdfLineJoin pLineJoin = PdfLineJoin.Miter;
            if (strokeLineJoin.Length > 0)
            {
                pLineJoin = ParseLineJoin(strokeLineJoin, pLineJoin);
            }


            // The dash offset is parsed as a bare number without units; a value that fails to
            // parse leaves it at 0.
            string strokeDashOffset = GetStyleProperty(activeValues, new XmlName("stroke-dashoffset"));
            double dashOffset = 0;
            if (strokeDashOffset.Length > 0)
            {
                double.TryParse(strokeDashOffset, NumberStyles.Float, CultureInfo.InvariantCulture, out dashOffset);
            }

            // A null dash array is passed to the pen when the property is unset.
            string strokeDashArray = GetStyleProperty(activeValues, new XmlName("stroke-dasharray"));
            double[] dashArray = null;
            if (strokeDashArray.Length > 0)
            {
                List<double> dashes = new List<double>(8);
                // Only commas split the list, and tokens that do not parse as numbers are dropped.
                // Example: "5,3" gives dashes 5 and 3.
                string[] tokens = strokeDashArray.Split(new char[] { ',' } );

                double dash = 0;

                for (int i = 0; i < tokens.Length; ++i)
                {
                    if (double.TryParse(tokens[i], NumberStyles.Float, CultureInfo.InvariantCulture, out dash))
                        dashes.Add(dash);
                }

                dashArray = dashes.ToArray();
            }



            // Fill defaults to black, so an element with no fill set is still painted.
            PdfColor fillColor = PdfRgbColor.Black;
            string fill = GetStyleProperty(activeValues, activeGenerator);
            if (fill.StartsWith("url"))
            {
                fillColor = GetGradientColor(activeValues, activeGenerator, nameCollection, null);
            }
            else
            {
                // The value "none" makes ParseColor return null, which removes the brush.
                fillColor = ParseColor(fill, PdfRgbColor.Black);
            }

            // fill-opacity only decides whether to paint at all: opacity 0 removes the brush, and
            // any other value, including one that fails to parse, leaves the brush as it is.
            string fillOpacity = GetStyleProperty(activeValues, new XmlName("fill-opacity"));

            double opacity = 1;
            if (fillOpacity.Length > 0)
            {
                if (!double.TryParse(fillOpacity, NumberStyles.Float, CultureInfo.InvariantCulture, out opacity))
                    opacity = 1;
            }

            if (opacity == 0)
                fillColor = null;

            // A colour in the Pattern colour space gets a pattern brush, so gradients paint as
            // shadings; any other colour space gets a plain brush.
            optionsDisposed = fillColor != null ? (fillColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfBrush(fillColor) : new PdfPatternBrush(fillColor as PdfPatternColor)) : null;
            // The pen follows the same choice, with the extra rule that a width of exactly 0
            // suppresses the stroke.
            activePath = (strokeColor != null && pWidth != 0) ? (strokeColor.ColorSpace.Type != PdfColorSpaceType.Pattern ? new PdfPen(strokeColor, pWidth) : new PdfPatternPen(strokeColor as PdfPatternColor, pWidth)) : null;

            // Cap, join and dash settings are applied only when a pen exists.
            if (activePath != null)
            {
                activePath.LineCap = pLineCap;
                activePath.LineJoin = pLineJoin;
                activePath.DashOffset = dashOffset;
                activePath.DashPattern = dashArray;
            }
        }

        /// <summary>
        /// Maps an SVG stroke-linecap keyword to a PdfLineCap. "butt" and any unknown value return
        /// the default passed in, so "butt" gives Flat only when the caller supplies Flat. Matching
        /// is exact and case-sensitive.
        /// </summary>
        internal static PdfLineCap ParseLineCap(string activeValues, PdfLineCap lastUri)
        {
            switch (activeValues)
            {
                case "butt":
                    break;
                case "round":
                    lastUri = PdfLineCap.Round;
                    break;
                case "square":
                    lastUri = PdfLineCap.Square;
                    break;
            }

            return lastUri;
        }

        /// <summary>
        /// Works like ParseLineCap for stroke-linejoin: "round" and "bevel" are mapped, while
        /// "miter" and unknown values return the supplied default.
        /// </summary>
        internal static PdfLineJoin ParseLineJoin(string activeValues, PdfLineJoin lastUri)
        {
            switch (activeValues)
            {
                case "miter":
                    break;
                case "round":
                    lastUri = PdfLineJoin.Round;
                    break;
                case "bevel":
                    lastUri = PdfLineJoin.Bevel;
                    break;
            }

            return lastUri;
        }

        /// <summary>
        /// Convenience overload that discards the percent flag.
        /// </summary>
        internal static double ParseLength(string activeValues, double lastUri)
        {
            bool percentage = false;
            return ParseLength(activeValues, lastUri, out percentage);
        }

        /// <summary>
        /// Parses a length and returns it in points, reporting through activeGenerator whether a %
        /// sign was present. The percent value is not divided here; callers do that. Example:
        /// "2.54cm" gives 72, "1in" gives 72, "10px" gives 10, and "50%" gives 50 with the flag
        /// set.
        /// </summary>
        internal static double ParseLength(string activeValues, double lastUri, out bool activeGenerator)
        {
            activeGenerator = false;

            double myNumber = lastUri;

            double ratio = 1;

            activeValues = activeValues.Trim();

            // The % sign is removed before the unit checks, so "50%" then falls through to a plain
            // number.
            if (activeValues.EndsWith("%"))
            {
                activeGenerator = true;
                activeValues = activeValues.Substring(0, activeValues.Length - 1);
            }

            // Centimetres and millimetres convert at 72 points per inch, so 10mm gives about
            // 28.35.
            if (activeValues.EndsWith("cm"))
            {
                ratio = 72.0 / 2.54;
                activeValues = activeValues.Substring(0, activeValues.Length - 2);
            }
            else if (activeValues.EndsWith("mm"))
            {
                ratio = 72.0 / 25.4;
                activeValues = activeValues.Substring(0, activeValues.Length - 2);
            }
            else if (activeValues.EndsWith("in"))
            {
                ratio = 72.0;
                activeValues = activeValues.Substring(0, activeValues.Length - 2);
            }
            else if (activeValues.EndsWith("pt") || activeValues.EndsWith("px") || activeValues.EndsWith("em"))
            {
                activeValues = activeValues.Substring(0, activeValues.Length - 2);
            }

            // The invariant culture keeps the dot as the decimal separator whatever the machine's
            // locale.
            double.TryParse(activeValues, NumberStyles.Float, CultureInfo.InvariantCulture, out myNumber);

            return myNumber * ratio;
        }

        /// <summary>
        /// Overload of GetLengthAttribute that ignores whether the value was a percentage.
        /// </summary>
        internal static double GetLengthAttribute(XmlNode activeValues, XmlName lastUri, double activeGenerator)
        {
            bool unit;
            return GetLengthAttribute(activeValues, lastUri, activeGenerator, out unit);
        }

        /// <summary>
        /// Reads attribute lastUri of activeValues as a length. activeGenerator is returned
        /// untouched when the attribute is absent, and nameCollection then stays false. Only the
        /// node's own attribute is read, not inherited style.
        /// </summary>
        internal static double GetLengthAttribute(XmlNode activeValues, XmlName lastUri, double activeGenerator, out bool nameCollection)
        {
            nameCollection = false;

            double number = activeGenerator;


            string uint32Encoding = null;

            if (activeValues.Attributes.TryGetValue(lastUri, out uint32Encoding))
            {
                number = ParseLength(uint32Encoding, activeGenerator, out nameCollection);
            }

            return number;
        }

        /// <summary>
        /// Reads attribute lastUri of activeValues as a colour through ParseColor. The default
        /// activeGenerator is kept when the attribute is absent, and "none" returns null.
        /// </summary>
        internal static PdfColor GetColorAttribute(XmlNode activeValues, XmlName lastUri, PdfColor activeGenerator)
        {
            PdfColor color = activeGenerator;


            string hex7 = null;

            if (activeValues.Attributes.TryGetValue(lastUri, out hex7))
            {
                color = ParseColor(hex7, color);
            }

            return color;
        }

        /// <summary>
        /// Parses an SVG colour value into an RGB colour. "none" gives null, an empty or
        /// unrecognised value gives the default lastUri, and the hex, rgb(...) and named forms give
        /// a new PdfRgbColor. Surrounding whitespace is trimmed first.
        /// </summary>
        internal static PdfColor ParseColor(string activeValues, PdfColor lastUri)
        {
            PdfColor color = lastUri;

            activeValues = activeValues.Trim();

            // "none" is checked before the other forms and returns null, which GetPenAndBrush
            // turns into no pen or no brush.
            if (activeValues == "none")
            {
                color = null;
            }
            else if (activeValues != "")
            {
                // For hex values, a 7-character value has two digits per channel; any other length
                // is read with one digit per channel.
                if (activeValues.StartsWith("#"))
                {
                    int red = 0;
                    int green = 0;
                    int blue = 0;

                    // Example: "#ff8800" reads ff, 88 and 00 as 255, 136 and 0, while "#f80" reads
                    // f, 8 and 0.
                    int length = (activeValues.Length == 7) ? 2 : 1;
                    int.TryParse(activeValues.Substring(1, length), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out red);
                    int.TryParse(activeValues.Substring(1 + length, length), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out green);
                    int.TryParse(activeValues.Substring(1 + 2 * length, length), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out blue);
                    // A single digit is widened to a full byte by multiplying by 16 and adding
                    // itself: f gives 255 and 8 gives 136, so "#f80" equals "#ff8800".
                    if (length == 1)
                    {
                        red = red * 16 + red;
                        green = green * 16 + green;
                        blue = blue * 16 + blue;
                    }
                    // A channel whose digits failed to parse stays 0.
                    color = new PdfRgbColor((byte)(red), (byte)(green), (byte)blue);
                }
                else if (activeValues.StartsWith("rgb"))
                {


                    //"rgb" 3 args
                    activeValues = activeValues.Substring(3);

                    // After the three letters and both parentheses are dropped, "rgb(255, 0, 0)"
                    // becomes "255, 0, 0"; NumberStyles.Integer accepts the spaces around each
                    // number.
                    activeValues = activeValues.Replace("(", "");
                    activeValues = activeValues.Replace(")", "");

                    // Only exactly three components produce a colour; any other count leaves the
                    // default.
                    string[] myString = activeValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (myString.Length == 3)
                    {
                        int red = 0;
                        int green = 0;
                        int blue = 0;

                        int.TryParse(myString[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out red);
                        int.TryParse(myString[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out green);
                        int.TryParse(myString[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out blue);

                        color = new PdfRgbColor((byte)(red), (byte)(green), (byte)(blue));
                    }
                }
                else if (activeValues == "aliceblue")
                {
                    color = new PdfRgbColor((byte)(240), (byte)(248), (byte)(255));
                }
                else if (activeValues == "antiquewhite")
                {
                    color = new PdfRgbColor((byte)(250), (byte)(235), (byte)(215));
                }
                else if (activeValues == "aqua")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(255), (byte)(255));
                }
                else if (activeValues == "aquamarine")
                {
                    color = new PdfRgbColor((byte)(127), (byte)(255), (byte)(212));
                }
                else if (activeValues == "azure")
                {
                    color = new PdfRgbColor((byte)(240), (byte)(255), (byte)(255));
                }
                else if (activeValues == "beige")
                {
                    color = new PdfRgbColor((byte)(245), (byte)(245), (byte)(220));
                }
                else if (activeValues == "bisque")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(228), (byte)(196));
                }
                else if (activeValues == "black")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(0), (byte)(0));
                }
                else if (activeValues == "blanchedalmond")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(235), (byte)(205));
                }
                else if (activeValues == "blue")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(0), (byte)(255));
                }
                else if (activeValues == "blueviolet")
                {
                    color = new PdfRgbColor((byte)(138), (byte)(43), (byte)(226));
                }
                else if (activeValues == "brown")
                {
                    color = new PdfRgbColor((byte)(165), (byte)(42), (byte)(42));
                }
                else if (activeValues == "burlywood")
                {
                    color = new PdfRgbColor((byte)(222), (byte)(184), (byte)(135));
                }
                else if (activeValues == "cadetblue")
                {
                    color = new PdfRgbColor((byte)(95), (byte)(158), (byte)(160));
                }
                else if (activeValues == "chartreuse")
                {
                    color = new PdfRgbColor((byte)(127), (byte)(255), (byte)(0));
                }
                else if (activeValues == "chocolate")
                {
                    color = new PdfRgbColor((byte)(210), (byte)(105), (byte)(30));
                }
                else if (activeValues == "coral")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(127), (byte)(80));
                }
                else if (activeValues == "cornflowerblue")
                {
                    color = new PdfRgbColor((byte)(100), (byte)(149), (byte)(237));
                }
                else if (activeValues == "cornsilk")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(248), (byte)(220));
                }
                else if (activeValues == "crimson")
                {
                    color = new PdfRgbColor((byte)(220), (byte)(20), (byte)(60));
                }
                else if (activeValues == "cyan")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(255), (byte)(255));
                }
                else if (activeValues == "darkblue")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(0), (byte)(139));
                }
                else if (activeValues == "darkcyan")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(139), (byte)(139));
                }
                else if (activeValues == "darkgoldenrod")
                {
                    color = new PdfRgbColor((byte)(184), (byte)(134), (byte)(11));
                }
                else if (activeValues == "darkgray")
                {
                    color = new PdfRgbColor((byte)(169), (byte)(169), (byte)(169));
                }
                else if (activeValues == "darkgreen")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(100), (byte)(0));
                }
                else if (activeValues == "darkgrey")
                {
                    color = new PdfRgbColor((byte)(169), (byte)(169), (byte)(169));
                }
                else if (activeValues == "darkkhaki")
                {
                    color = new PdfRgbColor((byte)(189), (byte)(183), (byte)(107));
                }
                else if (activeValues == "darkmagenta")
                {
                    color = new PdfRgbColor((byte)(139), (byte)(0), (byte)(139));
                }
                else if (activeValues == "darkolivegreen")
                {
                    color = new PdfRgbColor((byte)(85), (byte)(107), (byte)(47));
                }
                else if (activeValues == "darkorange")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(140), (byte)(0));
                }
                else if (activeValues == "darkorchid")
                {
                    color = new PdfRgbColor((byte)(153), (byte)(50), (byte)(204));
                }
                else if (activeValues == "darkred")
                {
                    color = new PdfRgbColor((byte)(139), (byte)(0), (byte)(0));
                }
                else if (activeValues == "darksalmon")
                {
                    color = new PdfRgbColor((byte)(233), (byte)(150), (byte)(122));
                }
                else if (activeValues == "darkseagreen")
                {
                    color = new PdfRgbColor((byte)(143), (byte)(188), (byte)(143));
                }
                else if (activeValues == "darkslateblue")
                {
                    color = new PdfRgbColor((byte)(72), (byte)(61), (byte)(139));
                }
                else if (activeValues == "darkslategray")
                {
                    color = new PdfRgbColor((byte)(47), (byte)(79), (byte)(79));
                }
                else if (activeValues == "darkslategrey")
                {
                    color = new PdfRgbColor((byte)(47), (byte)(79), (byte)(79));
                }
                else if (activeValues == "darkturquoise")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(206), (byte)(209));
                }
                else if (activeValues == "darkviolet")
                {
                    color = new PdfRgbColor((byte)(148), (byte)(0), (byte)(211));
                }
                else if (activeValues == "deeppink")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(20), (byte)(147));
                }
                else if (activeValues == "deepskyblue")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(191), (byte)(255));
                }
                else if (activeValues == "dimgray")
                {
                    color = new PdfRgbColor((byte)(105), (byte)(105), (byte)(105));
                }
                else if (activeValues == "dimgrey")
                {
                    color = new PdfRgbColor((byte)(105), (byte)(105), (byte)(105));
                }
                else if (activeValues == "dodgerblue")
                {
                    color = new PdfRgbColor((byte)(30), (byte)(144), (byte)(255));
                }
                else if (activeValues == "firebrick")
                {
                    color = new PdfRgbColor((byte)(178), (byte)(34), (byte)(34));
                }
                else if (activeValues == "floralwhite")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(250), (byte)(240));
                }
                else if (activeValues == "forestgreen")
                {
                    color = new PdfRgbColor((byte)(34), (byte)(139), (byte)(34));
                }
                else if (activeValues == "fuchsia")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(0), (byte)(255));
                }
                else if (activeValues == "gainsboro")
                {
                    color = new PdfRgbColor((byte)(220), (byte)(220), (byte)(220));
                }
                else if (activeValues == "ghostwhite")
                {
                    color = new PdfRgbColor((byte)(248), (byte)(248), (byte)(255));
                }
                else if (activeValues == "gold")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(215), (byte)(0));
                }
                else if (activeValues == "goldenrod")
                {
                    color = new PdfRgbColor((byte)(218), (byte)(165), (byte)(32));
                }
                else if (activeValues == "gray")
                {
                    color = new PdfRgbColor((byte)(128), (byte)(128), (byte)(128));
                }
                else if (activeValues == "green")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(128), (byte)(0));
                }
                else if (activeValues == "greenyellow")
                {
                    color = new PdfRgbColor((byte)(173), (byte)(255), (byte)(47));
                }
                else if (activeValues == "grey")
                {
                    color = new PdfRgbColor((byte)(128), (byte)(128), (byte)(128));
                }
                else if (activeValues == "honeydew")
                {
                    color = new PdfRgbColor((byte)(240), (byte)(255), (byte)(240));
                }
                else if (activeValues == "hotpink")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(105), (byte)(180));
                }
                else if (activeValues == "indianred")
                {
                    color = new PdfRgbColor((byte)(205), (byte)(92), (byte)(92));
                }
                else if (activeValues == "indigo")
                {
                    color = new PdfRgbColor((byte)(75), (byte)(0), (byte)(130));
                }
                else if (activeValues == "ivory")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(255), (byte)(240));
                }
                else if (activeValues == "khaki")
                {
                    color = new PdfRgbColor((byte)(240), (byte)(230), (byte)(140));
                }
                else if (activeValues == "lavender")
                {
                    color = new PdfRgbColor((byte)(230), (byte)(230), (byte)(250));
                }
                else if (activeValues == "lavenderblush")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(240), (byte)(245));
                }
                else if (activeValues == "lawngreen")
                {
                    color = new PdfRgbColor((byte)(124), (byte)(252), (byte)(0));
                }
                else if (activeValues == "lemonchiffon")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(250), (byte)(205));
                }
                else if (activeValues == "lightblue")
                {
                    color = new PdfRgbColor((byte)(173), (byte)(216), (byte)(230));
                }
                else if (activeValues == "lightcoral")
                {
                    color = new PdfRgbColor((byte)(240), (byte)(128), (byte)(128));
                }
                else if (activeValues == "lightcyan")
                {
                    color = new PdfRgbColor((byte)(224), (byte)(255), (byte)(255));
                }
                else if (activeValues == "lightgoldenrodyellow")
                {
                    color = new PdfRgbColor((byte)(250), (byte)(250), (byte)(210));
                }
                else if (activeValues == "lightgray")
                {
                    color = new PdfRgbColor((byte)(211), (byte)(211), (byte)(211));
                }
                else if (activeValues == "lightgreen")
                {
                    color = new PdfRgbColor((byte)(144), (byte)(238), (byte)(144));
                }
                else if (activeValues == "lightgrey")
                {
                    color = new PdfRgbColor((byte)(211), (byte)(211), (byte)(211));
                }
                else if (activeValues == "lightpink")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(182), (byte)(193));
                }
                else if (activeValues == "lightsalmon")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(160), (byte)(122));
                }
                else if (activeValues == "lightseagreen")
                {
                    color = new PdfRgbColor((byte)(32), (byte)(178), (byte)(170));
                }
                else if (activeValues == "lightskyblue")
                {
                    color = new PdfRgbColor((byte)(135), (byte)(206), (byte)(250));
                }
                else if (activeValues == "lightslategray")
                {
                    color = new PdfRgbColor((byte)(119), (byte)(136), (byte)(153));
                }
                else if (activeValues == "lightslategrey")
                {
                    color = new PdfRgbColor((byte)(119), (byte)(136), (byte)(153));
                }
                else if (activeValues == "lightsteelblue")
                {
                    color = new PdfRgbColor((byte)(176), (byte)(196), (byte)(222));
                }
                else if (activeValues == "lightyellow")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(255), (byte)(224));
                }
                else if (activeValues == "lime")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(255), (byte)(0));
                }
                else if (activeValues == "limegreen")
                {
                    color = new PdfRgbColor((byte)(50), (byte)(205), (byte)(50));
                }
                else if (activeValues == "linen")
                {
                    color = new PdfRgbColor((byte)(250), (byte)(240), (byte)(230));
                }
                else if (activeValues == "magenta")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(0), (byte)(255));
                }
                else if (activeValues == "maroon")
                {
                    color = new PdfRgbColor((byte)(128), (byte)(0), (byte)(0));
                }
                else if (activeValues == "mediumaquamarine")
                {
                    color = new PdfRgbColor((byte)(102), (byte)(205), (byte)(170));
                }
                else if (activeValues == "mediumblue")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(0), (byte)(205));
                }
                else if (activeValues == "mediumorchid")
                {
                    color = new PdfRgbColor((byte)(186), (byte)(85), (byte)(211));
                }
                else if (activeValues == "mediumpurple")
                {
                    color = new PdfRgbColor((byte)(147), (byte)(112), (byte)(219));
                }
                else if (activeValues == "mediumseagreen")
                {
                    color = new PdfRgbColor((byte)(60), (byte)(179), (byte)(113));
                }
                else if (activeValues == "mediumslateblue")
                {
                    color = new PdfRgbColor((byte)(123), (byte)(104), (byte)(238));
                }
                else if (activeValues == "mediumspringgreen")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(250), (byte)(154));
                }
                else if (activeValues == "mediumturquoise")
                {
                    color = new PdfRgbColor((byte)(72), (byte)(209), (byte)(204));
                }
                else if (activeValues == "mediumvioletred")
                {
                    color = new PdfRgbColor((byte)(199), (byte)(21), (byte)(133));
                }
                else if (activeValues == "midnightblue")
                {
                    color = new PdfRgbColor((byte)(25), (byte)(25), (byte)(112));
                }
                else if (activeValues == "mintcream")
                {
                    color = new PdfRgbColor((byte)(245), (byte)(255), (byte)(250));
                }
                else if (activeValues == "mistyrose")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(228), (byte)(225));
                }
                else if (activeValues == "moccasin")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(228), (byte)(181));
                }
                else if (activeValues == "navajowhite")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(222), (byte)(173));
                }
                else if (activeValues == "navy")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(0), (byte)(128));
                }
                else if (activeValues == "oldlace")
                {
                    color = new PdfRgbColor((byte)(253), (byte)(245), (byte)(230));
                }
                else if (activeValues == "olive")
                {
                    color = new PdfRgbColor((byte)(128), (byte)(128), (byte)(0));
                }
                else if (activeValues == "olivedrab")
                {
                    color = new PdfRgbColor((byte)(107), (byte)(142), (byte)(35));
                }
                else if (activeValues == "orange")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(165), (byte)(0));
                }
                else if (activeValues == "orangered")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(69), (byte)(0));
                }
                else if (activeValues == "orchid")
                {
                    color = new PdfRgbColor((byte)(218), (byte)(112), (byte)(214));
                }
                else if (activeValues == "palegoldenrod")
                {
                    color = new PdfRgbColor((byte)(238), (byte)(232), (byte)(170));
                }
                else if (activeValues == "palegreen")
                {
                    color = new PdfRgbColor((byte)(152), (byte)(251), (byte)(152));
                }
                else if (activeValues == "paleturquoise")
                {
                    color = new PdfRgbColor((byte)(175), (byte)(238), (byte)(238));
                }
                else if (activeValues == "palevioletred")
                {
                    color = new PdfRgbColor((byte)(219), (byte)(112), (byte)(147));
                }
                else if (activeValues == "papayawhip")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(239), (byte)(213));
                }
                else if (activeValues == "peachpuff")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(218), (byte)(185));
                }
                else if (activeValues == "peru")
                {
                    color = new PdfRgbColor((byte)(205), (byte)(133), (byte)(63));
                }
                else if (activeValues == "pink")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(192), (byte)(203));
                }
                else if (activeValues == "plum")
                {
                    color = new PdfRgbColor((byte)(221), (byte)(160), (byte)(221));
                }
                else if (activeValues == "powderblue")
                {
                    color = new PdfRgbColor((byte)(176), (byte)(224), (byte)(230));
                }
                else if (activeValues == "purple")
                {
                    color = new PdfRgbColor((byte)(128), (byte)(0), (byte)(128));
                }
                else if (activeValues == "red")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(0), (byte)(0));
                }
                else if (activeValues == "rosybrown")
                {
                    color = new PdfRgbColor((byte)(188), (byte)(143), (byte)(143));
                }
                else if (activeValues == "royalblue")
                {
                    color = new PdfRgbColor((byte)(65), (byte)(105), (byte)(225));
                }
                else if (activeValues == "saddlebrown")
                {
                    color = new PdfRgbColor((byte)(139), (byte)(69), (byte)(19));
                }
                else if (activeValues == "salmon")
                {
                    color = new PdfRgbColor((byte)(250), (byte)(128), (byte)(114));
                }
                else if (activeValues == "sandybrown")
                {
                    color = new PdfRgbColor((byte)(244), (byte)(164), (byte)(96));
                }
                else if (activeValues == "seagreen")
                {
                    color = new PdfRgbColor((byte)(46), (byte)(139), (byte)(87));
                }
                else if (activeValues == "seashell")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(245), (byte)(238));
                }
                else if (activeValues == "sienna")
                {
                    color = new PdfRgbColor((byte)(160), (byte)(82), (byte)(45));
                }
                else if (activeValues == "silver")
                {
                    color = new PdfRgbColor((byte)(192), (byte)(192), (byte)(192));
                }
                else if (activeValues == "skyblue")
                {
                    color = new PdfRgbColor((byte)(135), (byte)(206), (byte)(235));
                }
                else if (activeValues == "slateblue")
                {
                    color = new PdfRgbColor((byte)(106), (byte)(90), (byte)(205));
                }
                else if (activeValues == "slategray")
                {
                    color = new PdfRgbColor((byte)(112), (byte)(128), (byte)(144));
                }
                else if (activeValues == "slategrey")
                {
                    color = new PdfRgbColor((byte)(112), (byte)(128), (byte)(144));
                }
                else if (activeValues == "snow")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(250), (byte)(250));
                }
                else if (activeValues == "springgreen")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(255), (byte)(127));
                }
                else if (activeValues == "steelblue")
                {
                    color = new PdfRgbColor((byte)(70), (byte)(130), (byte)(180));
                }
                else if (activeValues == "tan")
                {
                    color = new PdfRgbColor((byte)(210), (byte)(180), (byte)(140));
                }
                else if (activeValues == "teal")
                {
                    color = new PdfRgbColor((byte)(0), (byte)(128), (byte)(128));
                }
                else if (activeValues == "thistle")
                {
                    color = new PdfRgbColor((byte)(216), (byte)(191), (byte)(216));
                }
                else if (activeValues == "tomato")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(99), (byte)(71));
                }
                else if (activeValues == "turquoise")
                {
                    color = new PdfRgbColor((byte)(64), (byte)(224), (byte)(208));
                }
                else if (activeValues == "violet")
                {
                    color = new PdfRgbColor((byte)(238), (byte)(130), (byte)(238));
                }
                else if (activeValues == "wheat")
                {
                    color = new PdfRgbColor((byte)(245), (byte)(222), (byte)(179));
                }
                else if (activeValues == "white")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(255), (byte)(255));
                }
                else if (activeValues == "whitesmoke")
                {
                    color = new PdfRgbColor((byte)(245), (byte)(245), (byte)(245));
                }
                else if (activeValues == "yellow")
                {
                    color = new PdfRgbColor((byte)(255), (byte)(255), (byte)(0));
                }
                else if (activeValues == "yellowgreen")
                {
                    color = new PdfRgbColor((byte)(154), (byte)(205), (byte)(50));
                }
            }

            // A name not in the list falls through every branch and keeps the default colour from
            // lastUri.
            return color;
        }

        /// <summary>
        /// Splits a CSS declaration list into property-value pairs. Example: "fill:red; stroke :
        /// blue;" gives fill mapped to red and stroke mapped to blue. A property that repeats keeps
        /// its last value, and names and values are trimmed but keep their case.
        /// </summary>
        internal static Dictionary<string, string> ParseStyle(string activeValues)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();

            string[] names = activeValues.Split(new char[] { ';' });

            string key = "";

            for (int i = 0; i < names.Length; ++i)
            {
                string[] tokens = names[i].Split(new char[] { ':' });
                key = tokens[0].Trim();

                // Segments without a name, such as the empty one after a trailing semicolon, are
                // skipped.
                if (key != "")
                {
                    values[key] = tokens[1].Trim();
                }
            }

            return values;
        }

        /// <summary>
        /// Parses an SVG transform list from attribute lastUri into a PdfMatrix, calling the matrix
        /// operations in the order they are written. Returns null when the attribute is absent, so
        /// callers can tell no transform from an identity one. translate, rotate, scale and matrix
        /// are handled; other names are passed over.
        /// </summary>
        internal static PdfMatrix GetTransform(XmlNode activeValues, XmlName lastUri)
        {
            PdfMatrix matrix = null;

            string transform = null;

            if (activeValues.Attributes.TryGetValue(lastUri, out transform) == true)
            {
                matrix = new PdfMatrix();

                // Splitting on both parentheses alternates names and argument lists:
                // "translate(10,20) scale(2)" gives "translate", "10,20", " scale" and "2". The
                // loop steps two at a time and trims each name.
                string[] transforms = transform.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
                // The bound Length - 1 ensures each name has an argument entry after it; a
                // trailing name without arguments is ignored.
                for (int i = 0; i < transforms.Length - 1; i = i + 2)
                {
                    string name = transforms[i].Trim();

                    if (name == "translate")
                    {
                        // Arguments may be separated by spaces, commas or both. A missing y
                        // translation stays 0.
                        string[] values = transforms[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        double translateX = 0;
                        double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out translateX);
                        double translateY = 0;
                        if (values.Length > 1)
                        {
                            double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out translateY);
                        }

                        matrix.Translate(translateX, translateY);
                    }
                    else if (name == "rotate")
                    {
                        double angle = 0;
                        // The whole argument string is parsed as a single angle in degrees.
                        double.TryParse(transforms[i + 1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out angle);
                        matrix.Rotate(angle);
                    }
                    else if (name == "scale")
                    {
                        string[] values = transforms[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        double scaleX = 0;
                        double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out scaleX);
                        // A single scale factor is used for both axes, so "scale(2)" doubles x and
                        // y.
                        double scaleY = scaleX;
                        if (values.Length > 1)
                        {
                            double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out scaleY);
                        }

                        matrix.Scale(scaleX, scaleY);
                    }
                    else if (name == "matrix")
                    {
                        // The six numbers are taken in SVG order a, b, c, d, e, f and passed as
                        // m11, m12, m21, m22, dx and dy to a matrix that is multiplied into the
                        // accumulated one.
                        string[] values = transforms[i + 1].Trim().Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        double m11 = 0;
                        double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out m11);
                        double m12 = 0;
                        double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out m12);
                        double m21 = 0;
                        double.TryParse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture, out m21);
                        double m22 = 0;
                        double.TryParse(values[3], NumberStyles.Float, CultureInfo.InvariantCulture, out m22);
                        double dx = 0;
                        double.TryParse(values[4], NumberStyles.Float, CultureInfo.InvariantCulture, out dx);
                        double dy = 0;
                        double.TryParse(values[5], NumberStyles.Float, CultureInfo.InvariantCulture, out dy);

                        matrix.Multiply(new PdfMatrix(m11, m12, m21, m22, dx, dy));
                    }
                }
            }

            return matrix;
        }

        /// <summary>
        /// Looks up the cascaded value of property lastUri for activeValues, returning an empty
        /// string when no level sets it. The walk starts at the node itself and climbs through its
        /// ancestors. At each level it checks, in this order of priority, the attribute, the inline
        /// Style map, the CSS rule for the node's class and the CSS rule for its element name. The
        /// first level that supplies the property ends the walk, so nearer ancestors win over
        /// farther ones.
        /// </summary>
        internal static string GetStyleProperty(XmlNode activeValues, XmlName lastUri)
        {
            string name = "";
            Dictionary<string, string> values = new Dictionary<string, string>();

            XmlName claz = new XmlName("class");
            // values gathers entries from every level visited, but only the key lastUri.Value is
            // read back; the other keys only decide which later entries are skipped.
            for (XmlNode parent = activeValues; parent != null; parent = parent.ParentNode)
            {
                // The attribute is stored unconditionally, so at a given level it takes priority
                // over inline style and CSS, which are added only for keys not yet present.
                if (parent.Attributes.TryGetValue(lastUri, out name) == true)
                {
                    values[lastUri.Value] = name;
                }

                // Inline declarations are added only for properties not already present.
                if (parent.Style != null)
                {
                    foreach (var style in parent.Style)
                    {
                        if (!values.ContainsKey(style.Key))
                        {
                            values[style.Key] = style.Value;
                        }
                    }
                }

                // Css is consulted only when the document has a style sheet. Class rules are
                // applied before element-name rules, so a class rule wins when both set the same
                // property.
                if (parent.Document.Css != null)
                {
                    string clazz = null;
                    // The class rule is looked up under the key "." plus the class attribute
                    // value, and the element rule under the bare tag name, such as "path".
                    if (parent.Attributes.TryGetValue(claz, out clazz) && parent.Document.Css.ContainsKey("." + clazz))
                    {
                        Dictionary<string, string> style = parent.Document.Css["." + clazz];
                        foreach (var value in style)
                        {
                            if (!values.ContainsKey(value.Key))
                            {
                                values[value.Key] = value.Value;
                            }
                        }
                    }

                    if (parent.Document.Css.ContainsKey(parent.Name.Value))
                    {
                        Dictionary<string, string> style = parent.Document.Css[parent.Name.Value];
                        foreach (var value in style)
                        {
                            if (!values.ContainsKey(value.Key))
                            {
                                values[value.Key] = value.Value;
                            }
                        }
                    }
                }
                

                // Finding the property at this level stops the climb. When no level has it, the
                // last failed TryGetValue leaves name null.
                if (values.TryGetValue(lastUri.Value, out name) == true)
                    break;
            }

            // The null left by a failed lookup becomes an empty string, so callers can use Length
            // or StartsWith without a null check.
            if (name == null)
            {
                name = "";
            }

            return name;
        }

        // Convert from an endpoint parameterized to a center parameterized arc.
        // http://www.w3.org/TR/SVG/implnote.html#ArcImplementationNotes
        internal static double[] ArcEndpointToCenter(PdfPoint activeValues, PdfPoint lastUri, double activeGenerator, double nameCollection, double activePath, bool optionsDisposed, bool nextMessage)
        {
            // activeValues and lastUri are the arc's start and end points, activeGenerator and
            // nameCollection the x and y radii, and activePath the x-axis rotation in degrees.
            // optionsDisposed is the large-arc flag and nextMessage the sweep flag. The result
            // holds rx and ry after any enlargement, then the centre x and y, then the start angle
            // and the angle extent, both in degrees.
            double[] values = new double[6];

            double x1 = activeValues.X;
            double y1 = activeValues.Y;
            double x2 = lastUri.X;
            double y2 = lastUri.Y;

            // Step 1: Compute (x1‘, y1‘)
            double x1_ = (x1 - x2) / 2;
            double y1_ = (y1 - y2) / 2;

            // The rotation is converted to radians, and the half-difference vector is rotated by
            // minus phi into the ellipse's own axes, giving (x1', y1').
            double phi = activePath * System.Math.PI / 180;
            double cosphi = System.Math.Cos(phi);
            double sinphi = System.Math.Sin(phi);
            double x1_p = cosphi * x1_ + sinphi * y1_;
            double y1_p = -sinphi * x1_ + cosphi * y1_;


            // Step 2: Compute (cx‘, cy‘)
            activeGenerator = System.Math.Abs(activeGenerator);
            // Negative radii are made positive before they are used.
            nameCollection = System.Math.Abs(nameCollection);
            double rx_sq = activeGenerator * activeGenerator;
            double ry_sq = nameCollection * nameCollection;
            double x1_p_sq = x1_p * x1_p;
            double y1_p_sq = y1_p * y1_p;

            // Ensure radii are large enough
            double radii_check = x1_p_sq / rx_sq + y1_p_sq / ry_sq;
            // When the endpoints are too far apart for the given radii, both radii are scaled by
            // the same factor so the ellipse just fits. Example: start (0,0), end (2,0) and radii
            // 0.5 give x1' = -1 and radii_check = 4, so both radii become 1.
            if (radii_check > 1)
            {
                activeGenerator = System.Math.Sqrt(radii_check) * activeGenerator;
                nameCollection = System.Math.Sqrt(radii_check) * nameCollection;
                rx_sq = activeGenerator * activeGenerator;
                ry_sq = nameCollection * nameCollection;
            }

            // The centre can lie on either side of the chord; equal flags pick the negative root.
            double sign = (optionsDisposed == nextMessage) ? -1 : 1;
            double sq = ((rx_sq * ry_sq) - (rx_sq * y1_p_sq) - (ry_sq * x1_p_sq)) / ((rx_sq * y1_p_sq) + (ry_sq * x1_p_sq));
            // Rounding can make the numerator slightly negative when the radii were just enlarged
            // to fit. Clamping it to 0 keeps Sqrt from returning NaN, and the centre then falls on
            // the midpoint of the chord.
            sq = (sq < 0) ? 0 : sq;
            double coef = (sign * System.Math.Sqrt(sq));
            // (cx', cy') is the centre in the rotated frame, before it is moved back.
            double cx_p = coef * ((activeGenerator * y1_p) / nameCollection);
            double cy_p = coef * -((nameCollection * x1_p) / activeGenerator);


            // Step 3: Compute (cx, cy) from (cx‘, cy‘)
            double sx2 = (x1 + x2) / 2;
            double sy2 = (y1 + y2) / 2;
            // The rotation is undone and the chord midpoint added, which places the centre in the
            // original coordinates.
            double cx = sx2 + (cosphi * cx_p - sinphi * cy_p);
            double cy = sy2 + (sinphi * cx_p + cosphi * cy_p);


            // Step 4: Compute p1 and p2
            double ux = (x1_p - cx_p) / activeGenerator;
            double uy = (y1_p - cy_p) / nameCollection;
            double vx = (-x1_p - cx_p) / activeGenerator;
            double vy = (-y1_p - cy_p) / nameCollection;
            double n;
            double p;

            // Compute the angle start
            n = System.Math.Sqrt((ux * ux) + (uy * uy));
            // The start angle runs from the x axis to u, the vector from the centre toward the
            // start point scaled by the radii. Acos gives 0 to 180 degrees, and the sign of uy
            // selects the half-plane.
            p = ux; // (1 * ux) + (0 * uy)
            sign = (uy < 0) ? -1.0 : 1.0;
            double vangle = sign * System.Math.Acos(p / n);
            vangle = vangle * 180 / System.Math.PI;

            // Compute the angle extent
            n = System.Math.Sqrt((ux * ux + uy * uy) * (vx * vx + vy * vy));
            p = ux * vx + uy * vy;
            // The extent is the angle from u to v, with its sign taken from the cross product.
            sign = (ux * vy - uy * vx < 0) ? -1.0 : 1.0;
            double angle = sign * System.Math.Acos(p / n);
            angle = angle * 180 / System.Math.PI;

            // The extent's sign is forced to match the sweep flag: negative with the flag clear,
            // positive with it set. Example: start (0,0), end (2,0), radius 1 and both flags clear
            // give centre (1,0), start angle 180 and extent -180. With only the sweep flag set the
            // extent is 180.
            if (!nextMessage && angle > 0)
            {
                angle -= 360;
            }
            else if (nextMessage && angle < 0)
            {
                angle += 360;
            }
            // The C# remainder keeps the sign of the dividend, so a negative extent stays negative
            // after the modulo.
            angle %= 360;
            vangle %= 360;

            // Output layout that callers index into: the radii first, then the centre, then the
            // two angles.
            values[0] = activeGenerator;
            values[1] = nameCollection;
            values[2] = cx;
            values[3] = cy;
            values[4] = vangle;
            values[5] = angle;

            return values;
        }

    }
}
