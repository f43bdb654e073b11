/*
 * Turns SVG attribute and style text into values the drawing can use: lengths, referenced nodes,
 * transform matrices, pens and brushes, and the centre form of elliptical arcs. Every lookup
 * starts in OwnValue, which checks the node's attribute, then its style, then the document style
 * sheet. Load adds inheritance by walking up the ancestors, and the reference helpers find their
 * target with FindById, searching from the document root. CreatePenBrush chains Load, ParsePaint
 * and ParseColor, and CalculateCP uses VectorAngle for its angles. The class keeps no state except
 * the read-only colour-name table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// SVG attribute helpers of the SVG drawing: lengths, references (xlink:href, url(#id)),
    /// transform lists, presentation properties and paint (stroke and fill), and the endpoint to
    /// centre conversion of elliptical arcs.
    /// </summary>
    internal class SvgRenderer
    {
        internal SvgRenderer()
        {
        }

        /// <summary>
        /// A length: a number with an optional unit (px, pt, pc, mm, cm, in at 90 user units per
        /// inch, or %, whose number is returned as it is). Anything else gives the default.
        /// </summary>
        internal static double ParseNumber(string text, double defaultValue)
        {
            bool percent;
            // The percent flag is dropped, so "50%" returns 50 here with nothing to tell it apart
            // from a plain 50.
            return ParseLength(text, defaultValue, out percent);
        }

        internal static double ParseNumber(XmlNode node, XmlName name, double defaultValue)
        {
            bool percent;
            return ParseNumber(node, name, defaultValue, out percent);
        }

        /// <summary>
        /// The length in the node's attribute (or its style); percent tells whether it was given
        /// in %.
        /// </summary>
        internal static double ParseNumber(XmlNode node, XmlName name, double defaultValue, out bool percent)
        {
            // Only the node's own value is read, with no inheritance from ancestors, unlike Load.
            return ParseLength(OwnValue(node, name), defaultValue, out percent);
        }

        /// <summary>
        /// Units are matched by an ordinal, case-sensitive suffix test, and the first match in
        /// table order wins. For example, "2in" gives 2 * 90 = 180 and "10mm" gives 35.43307. Text
        /// that is only a unit, such as "px", leaves an empty number, which fails to parse and
        /// gives the default.
        /// </summary>
        private static double ParseLength(string text, double defaultValue, out bool percent)
        {
            percent = false;
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }
            text = text.Trim();
            double scale = 1;
            // The two arrays are parallel. The scales are user units per unit at 90 per inch: pt
            // is 90 / 72 = 1.25, pc is 12 pt = 15, and mm is 90 / 25.4 ≈ 3.543307.
            string[] units = new string[] { "px", "pt", "pc", "mm", "cm", "in", "%" };
            double[] scales = new double[] { 1, 1.25, 15, 3.543307, 35.43307, 90, 1 };
            for (int i = 0; i < units.Length; i++)
            {
                if (text.EndsWith(units[i], StringComparison.Ordinal))
                {
                    text = text.Substring(0, text.Length - units[i].Length).Trim();
                    scale = scales[i];
                    percent = units[i] == "%";
                    break;
                }
            }
            double value;
            // The invariant culture makes '.' the decimal point whatever the thread culture is.
            // Float allows a sign, an exponent and surrounding spaces, but not thousands
            // separators.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                // The flag is reset so that an unparseable "abc%" is not reported as a percentage.
                percent = false;
                return defaultValue;
            }
            return value * scale;
        }

        /// <summary>
        /// The node's own value of a property: its attribute, else its style declaration, else
        /// the document style sheet (#id, .class, then element name).
        /// </summary>
        private static string OwnValue(XmlNode node, XmlName name)
        {
            string value;
            // The attribute has the highest priority, then the inline style, then the style sheet.
            if (node.Attributes.TryGetValue(name, out value))
            {
                return value;
            }
            Dictionary<string, string> style = node.Style;
            if (style != null && style.TryGetValue(name.Value, out value))
            {
                return value;
            }
            Dictionary<string, Dictionary<string, string>> css = node.Document == null ? null : node.Document.Css;
            if (css != null)
            {
                // Selectors are tried in the order id, each class in attribute order, then element
                // name, and the first rule that sets the property wins. Only single simple
                // selectors that match a dictionary key exactly are found.
                List<string> selectors = new List<string>();
                string id;
                if (node.Attributes.TryGetValue(new XmlName("id"), out id))
                {
                    selectors.Add("#" + id);
                }
                string classes;
                if (node.Attributes.TryGetValue(new XmlName("class"), out classes))
                {
                    foreach (string c in classes.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        selectors.Add("." + c);
                    }
                }
                selectors.Add(node.Name.LocalName);
                foreach (string selector in selectors)
                {
                    Dictionary<string, string> rules;
                    if (css.TryGetValue(selector, out rules) && rules.TryGetValue(name.Value, out value))
                    {
                        return value;
                    }
                }
            }
            // Null means "not set". This is different from an empty value, and Load relies on the
            // difference to keep searching.
            return null;
        }

        /// <summary>
        /// A presentation property: the node's own value, else the nearest ancestor's ("inherit"
        /// looks further up). An empty string when no node sets it.
        /// </summary>
        internal static string Load(XmlNode node, XmlName name)
        {
            // Both an unset value and "inherit" move the search to the parent, until the root is
            // passed.
            for (XmlNode current = node; current != null; current = current.ParentNode)
            {
                string value = OwnValue(current, name);
                if (value != null && value.Trim() != "inherit")
                {
                    return value.Trim();
                }
            }
            // An empty string rather than null lets callers test Length or Trim without null
            // checks. CreatePenBrush reads an empty fill as black.
            return "";
        }

        /// <summary>
        /// The node an attribute such as xlink:href="#id" points to, or null.
        /// </summary>
        internal static XmlNode GetRefferedNode(XmlNode node, XmlName name)
        {
            // The named attribute is tried first, then a plain href. Only same-document "#id"
            // references resolve; anything else gives null.
            string reference = OwnValue(node, name);
            if (reference == null)
            {
                reference = OwnValue(node, new XmlName("href"));
            }
            if (reference == null || !reference.Trim().StartsWith("#", StringComparison.Ordinal))
            {
                return null;
            }
            return FindById(node, reference.Trim().Substring(1));
        }

        /// <summary>
        /// The node a property such as clip-path="url(#id)" points to, or null.
        /// </summary>
        internal static XmlNode GetUrlReferredNode(XmlNode node, XmlName name)
        {
            return FindByUrl(node, OwnValue(node, name));
        }

        private static XmlNode FindByUrl(XmlNode node, string value)
        {
            if (value == null)
            {
                return null;
            }
            value = value.Trim();
            if (!value.StartsWith("url(", StringComparison.Ordinal))
            {
                return null;
            }
            int end = value.IndexOf(')');
            // Takes the text between "url(" and the first ')', or up to the end if there is none,
            // then strips spaces and quotes. For example, url('#grad') gives #grad.
            string reference = value.Substring(4, (end < 0 ? value.Length : end) - 4).Trim().Trim('\'', '"');
            if (!reference.StartsWith("#", StringComparison.Ordinal))
            {
                return null;
            }
            return FindById(node, reference.Substring(1));
        }

        private static XmlNode FindById(XmlNode node, string id)
        {
            // With a document, the search starts at its root. Without one, the loop climbs to the
            // topmost ancestor of the node.
            XmlNode root = node.Document != null ? node.Document.Root : node;
            while (root.ParentNode != null && node.Document == null)
            {
                root = root.ParentNode;
            }
            // An explicit stack replaces recursion. Children are pushed in reverse so they pop in
            // document order, which makes this a pre-order walk where the first matching id in the
            // document wins.
            Stack<XmlNode> pending = new Stack<XmlNode>();
            pending.Push(root);
            XmlName idName = new XmlName("id");
            while (pending.Count > 0)
            {
                XmlNode current = pending.Pop();
                string value;
                // Ids are compared exactly, with case and spaces significant.
                if (current.Attributes.TryGetValue(idName, out value) && value == id)
                {
                    return current;
                }
                for (int i = current.ChildNodes.Count - 1; i >= 0; i--)
                {
                    pending.Push(current.ChildNodes[i]);
                }
            }
            return null;
        }

        /// <summary>
        /// The transform list of the attribute (matrix, translate, scale, rotate, skewX, skewY),
        /// applied right to left as SVG does; null when the node has none.
        /// </summary>
        internal static PdfMatrix ParseTransformMatrix(XmlNode node, XmlName name)
        {
            string value = OwnValue(node, name);
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // Once the attribute is present, a non-null matrix is returned even if no function
            // parses. Null therefore only means the attribute is absent or empty.
            PdfMatrix result = new PdfMatrix();
            int position = 0;
            while (position < value.Length)
            {
                // Each pass reads one "name(args)" group. A missing '(' or ')' stops parsing, and
                // the rest of the text is ignored.
                int open = value.IndexOf('(', position);
                int close = open < 0 ? -1 : value.IndexOf(')', open);
                if (open < 0 || close < 0)
                {
                    break;
                }
                // The name is the text since the previous ')', trimmed of separators, so commas
                // between functions are allowed. Names are case-sensitive, and unknown ones add no
                // step.
                string kind = value.Substring(position, open - position).Trim(' ', ',', '\t', '\r', '\n');
                string[] parts = value.Substring(open + 1, close - open - 1).Split(new char[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                double[] a = new double[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    // A failed TryParse stores 0, so a bad argument counts as zero instead of
                    // rejecting the function.
                    double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out a[i]);
                }
                PdfMatrix step = null;
                switch (kind)
                {
                    case "matrix":
                        if (a.Length >= 6)
                        {
                            step = new PdfMatrix(a[0], a[1], a[2], a[3], a[4], a[5]);
                        }
                        break;
                    case "translate":
                        if (a.Length >= 1)
                        {
                            // translate(tx) alone gives ty = 0, and scale(s) alone scales both
                            // axes by s.
                            step = new PdfMatrix(1, 0, 0, 1, a[0], a.Length > 1 ? a[1] : 0);
                        }
                        break;
                    case "scale":
                        if (a.Length >= 1)
                        {
                            step = new PdfMatrix(a[0], 0, 0, a.Length > 1 ? a[1] : a[0], 0, 0);
                        }
                        break;
                    case "rotate":
                        if (a.Length >= 1)
                        {
                            // With a centre point, rotate(a, cx, cy) is built as translate,
                            // rotate, translate back. With only two arguments the centre is
                            // ignored.
                            step = new PdfMatrix();
                            if (a.Length >= 3)
                            {
                                step.Translate(a[1], a[2]);
                            }
                            step.Rotate(a[0]);
                            if (a.Length >= 3)
                            {
                                step.Translate(-a[1], -a[2]);
                            }
                        }
                        break;
                    case "skewX":
                        if (a.Length >= 1)
                        {
                            // The angle is in degrees. For example, skewX(45) puts tan(45°) = 1
                            // into the matrix.
                            step = new PdfMatrix(1, 0, Math.Tan(a[0] * Math.PI / 180), 1, 0, 0);
                        }
                        break;
                    case "skewY":
                        if (a.Length >= 1)
                        {
                            step = new PdfMatrix(1, Math.Tan(a[0] * Math.PI / 180), 0, 1, 0, 0);
                        }
                        break;
                }
                if (step != null)
                {
                    // Steps are multiplied into the result in the order they appear in the text.
                    result.Multiply(step);
                }
                position = close + 1;
            }
            return result;
        }

        /// <summary>
        /// The pen and brush of a shape from its stroke and fill (colours, "none", url(#id) of a
        /// gradient, whose first stop colour is used), stroke-width and the opacities. Fill is
        /// black and stroke none when not given.
        /// </summary>
        internal static void CreatePenBrush(XmlNode node, XmlName strokeName, XmlName fillName, PdfVisualRectangle bounds, out PdfPen pen, out PdfBrush brush)
        {
            pen = null;
            brush = null;

            string fill = Load(node, fillName);
            // A fill unset on the node and all its ancestors defaults to black. "none",
            // "transparent" or an unparseable colour leaves the brush null.
            PdfRgbColor fillColor = fill.Length == 0 ? new PdfRgbColor(0, 0, 0) : ParsePaint(node, fill);
            if (fillColor != null)
            {
                brush = new PdfBrush(fillColor);
            }

            // An unset stroke gives an empty string, which ParsePaint turns into null, so there is
            // no pen by default.
            PdfRgbColor strokeColor = ParsePaint(node, Load(node, strokeName));
            if (strokeColor != null)
            {
                // The stroke width is inherited through Load and defaults to 1. A percentage is
                // taken as its bare number, and a width of zero or less drops the pen.
                double width = ParseNumber(Load(node, new XmlName("stroke-width")), 1);
                if (width > 0)
                {
                    pen = new PdfPen(strokeColor, width);
                }
            }
        }

        private static PdfRgbColor ParsePaint(XmlNode node, string paint)
        {
            paint = paint.Trim();
            if (paint.Length == 0 || paint == "none" || paint == "transparent")
            {
                return null;
            }
            // Only the first stop element's stop-color is used, read without inheritance and
            // defaulting to black. If the gradient is missing or has no stop, text after ')' is
            // parsed as a fallback, so "url(#g) red" gives red.
            if (paint.StartsWith("url(", StringComparison.Ordinal))
            {
                XmlNode gradient = FindByUrl(node, paint);
                if (gradient != null)
                {
                    foreach (XmlNode stop in gradient.ChildNodes)
                    {
                        if (stop.Type != XmlNodeType.Text && stop.Name.LocalName == "stop")
                        {
                            return ParseColor(OwnValue(stop, new XmlName("stop-color")) ?? "black");
                        }
                    }
                }
                int fallback = paint.IndexOf(')');
                return fallback >= 0 && fallback + 1 < paint.Length ? ParsePaint(node, paint.Substring(fallback + 1)) : null;
            }
            return ParseColor(paint);
        }

        /// <summary>
        /// Names are matched case-insensitively, and each value is 0xRRGGBB.
        /// </summary>
        private static readonly Dictionary<string, int> namedColors = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "black", 0x000000 }, { "silver", 0xC0C0C0 }, { "gray", 0x808080 }, { "grey", 0x808080 }, { "white", 0xFFFFFF },
            { "maroon", 0x800000 }, { "red", 0xFF0000 }, { "purple", 0x800080 }, { "fuchsia", 0xFF00FF }, { "magenta", 0xFF00FF },
            { "green", 0x008000 }, { "lime", 0x00FF00 }, { "olive", 0x808000 }, { "yellow", 0xFFFF00 }, { "navy", 0x000080 },
            { "blue", 0x0000FF }, { "teal", 0x008080 }, { "aqua", 0x00FFFF }, { "cyan", 0x00FFFF }, { "orange", 0xFFA500 },
            { "brown", 0xA52A2A }, { "pink", 0xFFC0CB }, { "gold", 0xFFD700 }, { "darkgray", 0xA9A9A9 }, { "darkgrey", 0xA9A9A9 },
            { "lightgray", 0xD3D3D3 }, { "lightgrey", 0xD3D3D3 }, { "darkred", 0x8B0000 }, { "darkgreen", 0x006400 },
            { "darkblue", 0x00008B }, { "lightblue", 0xADD8E6 }, { "lightgreen", 0x90EE90 }, { "violet", 0xEE82EE }
        };

        /// <summary>
        /// #rgb, #rrggbb, rgb(r, g, b) with numbers or percentages, or a colour name; null when
        /// the text is none of these.
        /// </summary>
        private static PdfRgbColor ParseColor(string text)
        {
            text = text.Trim();
            int rgb;
            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                string hex = text.Substring(1);
                // Each short-form digit is doubled, so #f80 becomes ff8800.
                if (hex.Length == 3)
                {
                    hex = new string(new char[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
                }
                // The byte casts keep the low eight bits of each shift. For 0xFF8800: >> 16 gives
                // 0xFF, and >> 8 gives 0xFF88, which casts to 0x88.
                if (hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                {
                    return new PdfRgbColor((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
                }
                return null;
            }
            if (text.StartsWith("rgb(", StringComparison.Ordinal))
            {
                string[] parts = text.Substring(4).TrimEnd(')').Split(',');
                if (parts.Length != 3)
                {
                    return null;
                }
                byte[] components = new byte[3];
                for (int i = 0; i < 3; i++)
                {
                    bool percent;
                    // Components go through ParseLength, so an unparseable one becomes 0. A
                    // percentage scales to 0–255: 50% gives 127.5, which Math.Round rounds to
                    // even, giving 128.
                    double value = ParseLength(parts[i], 0, out percent);
                    if (percent)
                    {
                        value = value * 255 / 100;
                    }
                    // Clamping keeps values such as 300 or -5 within a byte instead of letting
                    // them wrap.
                    components[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(value)));
                }
                return new PdfRgbColor(components[0], components[1], components[2]);
            }
            if (namedColors.TryGetValue(text, out rgb))
            {
                return new PdfRgbColor((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
            }
            return null;
        }

        /// <summary>
        /// Centre form of an elliptical arc from the current point to end (SVG arc parameters):
        /// [0] and [1] the radii (enlarged when too small to reach the end), [2] and [3] the
        /// centre, [4] minus the start angle and [5] minus the sweep, in degrees of the
        /// unrotated ellipse.
        /// </summary>
        internal static double[] CalculateCP(PdfPoint start, PdfPoint end, double rx, double ry, double angle, bool largeArc, bool clockwise)
        {
            // Negative radii are used by their magnitude.
            rx = Math.Abs(rx);
            ry = Math.Abs(ry);
            double phi = angle * Math.PI / 180;
            double cos = Math.Cos(phi);
            double sin = Math.Sin(phi);
            double dx = (start.X - end.X) / 2;
            double dy = (start.Y - end.Y) / 2;
            // The half chord is rotated by minus the ellipse angle, so (x1, y1) is measured along
            // the ellipse's own axes.
            double x1 = cos * dx + sin * dy;
            double y1 = -sin * dx + cos * dy;

            // A lambda above 1 means the ellipse cannot span the chord. Scaling both radii by its
            // square root makes it fit exactly. For example, start (0,0), end (4,0), rx = ry = 1
            // and angle 0 give x1 = -2, lambda = 4 and radii 2.
            double lambda = (x1 * x1) / (rx * rx) + (y1 * y1) / (ry * ry);
            if (lambda > 1)
            {
                rx *= Math.Sqrt(lambda);
                ry *= Math.Sqrt(lambda);
            }

            double numerator = rx * rx * ry * ry - rx * rx * y1 * y1 - ry * ry * x1 * x1;
            double denominator = rx * rx * y1 * y1 + ry * ry * x1 * x1;
            // Max(0, …) absorbs small negative rounding results. In the example above the
            // numerator is 16 - 0 - 16 = 0, so the centre lies on the chord midpoint (2,0). A zero
            // denominator, when start equals end, also gives 0.
            double coefficient = denominator == 0 ? 0 : Math.Sqrt(Math.Max(0, numerator / denominator));
            // Of the two possible centres, the flags pick one by the sign of the coefficient.
            if (largeArc == clockwise)
            {
                coefficient = -coefficient;
            }
            double cx1 = coefficient * rx * y1 / ry;
            double cy1 = -coefficient * ry * x1 / rx;

            // The centre is rotated back by the ellipse angle and moved to the chord midpoint.
            double cx = cos * cx1 - sin * cy1 + (start.X + end.X) / 2;
            double cy = sin * cx1 + cos * cy1 + (start.Y + end.Y) / 2;

            // The start and end vectors are divided by the radii so the angles are taken on a unit
            // circle. In the example, the start vector (-1, 0) gives theta = 180.
            double theta = VectorAngle(1, 0, (x1 - cx1) / rx, (y1 - cy1) / ry);
            double sweep = VectorAngle((x1 - cx1) / rx, (y1 - cy1) / ry, (-x1 - cx1) / rx, (-y1 - cy1) / ry);
            // VectorAngle returns (-180, 180], so a full turn is added or removed to make the sign
            // of the sweep match the direction flag: positive when clockwise, otherwise negative
            // or zero.
            if (!clockwise && sweep > 0)
            {
                sweep -= 360;
            }
            else if (clockwise && sweep < 0)
            {
                sweep += 360;
            }

            return new double[] { rx, ry, cx, cy, -theta, -sweep };
        }

        private static double VectorAngle(double ux, double uy, double vx, double vy)
        {
            // The atan2 of the cross product and the dot product gives the signed angle from u to
            // v without normalising the vectors. For example, u = (1,0) and v = (0,1) give
            // atan2(1, 0) = 90.
            double angle = Math.Atan2(ux * vy - uy * vx, ux * vx + uy * vy);
            return angle * 180 / Math.PI;
        }
    }
}
