/*
 * Turns a PDF content stream into a list of visual objects: paths, images, shadings, text runs
 * and, if asked, wrapped form XObjects. Each object carries a copy of the CTM plus the clip,
 * alphas and soft-clip name in force when it was drawn. HandleOperator takes one operator at a
 * time. State operators change the top entry of the inherited graphics-state stack, and
 * path-construction operators add items to a pending path. Painting, clipping and end-path
 * operators turn that pending path into a path object. Text operators go to a
 * StyledTextFragmentParser whose fragments become text objects, while form XObjects are parsed by
 * a nested parser that shares the form chain and the context object.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Besides the inherited graphics-state stack, each parser keeps three things: the pending
    /// path, the objects produced so far, and the chain of forms being parsed. A nested parser made
    /// for a form gets its own path and object lists but the same form chain.
    /// </summary>
    internal class VisualObjectParser : PdfContentParser
    {
        #region Constructors

        /// <summary>
        /// Starts from a fresh PdfGraphicsState, for parsing where no state is inherited from a
        /// caller.
        /// </summary>
        internal VisualObjectParser()
            : this(new PdfGraphicsState())
        {
        }

        /// <summary>
        /// The form branch of HandleOperator calls this directly. There activeValues is the
        /// caller's state, with the form Matrix applied when present, so nested content starts from
        /// the transform and clip in force at the Do operator.
        /// </summary>
        internal VisualObjectParser(PdfGraphicsState activeValues)
            : base(activeValues)
        {
            // Objects are appended here in drawing order. The form branch reads a nested parser's
            // results straight from this field.
            m_visualObjects = new List<PdfVisualObject>();
            // The text parser is built on the same initial state. Before each font or show
            // operator, HandleOperator passes it the current top state again through
            // ResetGraphicsState.
            m_textParser = new StyledTextFragmentParser(activeValues);
            m_pathItems = new List<PdfPathItem>();
            // A parser made for a form has this list replaced by its parent's, so every nesting
            // level checks and updates one shared chain.
            m_formStack = new List<PdfCosStream>();
        }

        #endregion Constructors
        /// <summary>
        /// Each branch returns once it has handled its operator. An operator no branch matches
        /// simply falls out of the method with no effect. The same is true of a Do whose XObject is
        /// missing or has another subtype, and of an sh with no resolvable shading.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // The context's Resources, IncludeImageData and KeepGraphicContainers drive the
            // resource lookups, image decoding and form wrapping below.
            VisualObjectParserContext args = (context as VisualObjectParserContext);

            // Set on every call so the text parser shares this exact context object, and with it
            // any swap of Resources made while a form is parsed.
            m_textParser.Context = args;

            // Peek returns the top state itself, so the setters below change the state in force in
            // place. Only Save and Restore change which state is on top.
            PdfGraphicsState graphicsState = this.graphicsState.Peek();

            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // Pushes a copy of the current state. Later changes hit the copy, and
                // RestoreGraphicsState pops it to return to the values saved here.
                this.graphicsState.Push(new PdfGraphicsState(graphicsState));
                return;
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                this.graphicsState.Pop();
                return;
            }
            else if (op == PdfContentStreamOperatorType.SetGraphicsState)
            {
                // The gs operand names an ExtGState resource entry. Its name is recorded as
                // SoftClipName even when the lookup below finds no dictionary.
                PdfCosName state = objectOperands[0] as PdfCosName;
                graphicsState.SoftClipName = state.Value;
                PdfCosDictionary dictionary = FindExtGStateInResources((this.context as VisualObjectParserContext).Resources, state);
                if (dictionary != null)
                {
                    // ca sets the fill alpha and CA the stroke alpha. Each keeps its current value
                    // when its key is absent.
                    graphicsState.FillAlpha = dictionary.GetKeyValueAsNumber(PdfNames.ca, graphicsState.FillAlpha);
                    graphicsState.StrokeAlpha = dictionary.GetKeyValueAsNumber(PdfNames.CA, graphicsState.StrokeAlpha);
                    try
                    {
                        // BM defaults to /Normal. The leading slash is cut off and the rest is
                        // parsed case-insensitively against PdfBlendMode. Any exception, such as a
                        // name with no matching member, is swallowed and leaves BlendMode as it
                        // was.
                        string bm = dictionary.GetKeyValueAsString(PdfNames.BM, "/Normal");
                        graphicsState.BlendMode = (PdfBlendMode)Enum.Parse(typeof(PdfBlendMode), bm.Substring(1), true);
                    }
                    catch
                    {
                    }
                }
                return;
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                // The concatenation goes to the inherited handler on the top state. The CTM that
                // TransformPathItems and the corner calculations read later comes from that same
                // state.
                HandleConcatenateMatrix(graphicsState, doubleOperands);
                return;
            }
            else if (op == PdfContentStreamOperatorType.SetLineWidth)
            {
                // Width, cap, join and dash settings land on the top state. SetPathPen reads them
                // back when a stroke is painted, not when they are set.
                HandleSetLineWidth(graphicsState, doubleOperands);
                return;
            }
            else if (op == PdfContentStreamOperatorType.SetLineCap)
            {
                HandleSetLineCap(graphicsState, doubleOperands);
                return;
            }
            else if (op == PdfContentStreamOperatorType.SetLineJoin)
            {
                HandleSetLineJoin(graphicsState, doubleOperands);
                return;
            }
            else if (op == PdfContentStreamOperatorType.SetLineDashPattern)
            {
                HandleSetLineDashPattern(graphicsState, doubleOperands, objectOperands);
                return;
            }
            else
            {
                // Path construction only records items, and nothing is emitted until a painting,
                // clipping or end-path operator arrives. Operands are read from index 1, so
                // doubleOperands[1] and [2] hold the point. Points stay untransformed here and are
                // mapped through the CTM only at paint time, so a cm between construction and
                // painting moves every point.
                if (op == PdfContentStreamOperatorType.MoveTo || op == PdfContentStreamOperatorType.LineTo)
                {
                    PdfPathItem pathItem = new PdfPathItem(op == PdfContentStreamOperatorType.MoveTo ? PdfPathItemType.MoveTo : PdfPathItemType.LineTo)
                    {
                        Points = new PdfPoint[] { new PdfPoint(doubleOperands[1], doubleOperands[2]) }
                    };
                    m_pathItems.Add(pathItem);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.CCurveTo)
                {
                    // c carries three points, the two control points and the end point, read from
                    // indices 1 to 6.
                    PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.CCurveTo)
                    {
                        Points = new PdfPoint[] { new PdfPoint(doubleOperands[1], doubleOperands[2]), new PdfPoint(doubleOperands[3], doubleOperands[4]), new PdfPoint(doubleOperands[5], doubleOperands[6]) }
                    };
                    m_pathItems.Add(pathItem);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.VCurveTo || op == PdfContentStreamOperatorType.YCurveTo)
                {
                    // v and y carry two points each, read from indices 1 to 4. The item type tells
                    // later consumers which control point is implied.
                    PdfPathItem pathItem = new PdfPathItem(op == PdfContentStreamOperatorType.VCurveTo ? PdfPathItemType.VCurveTo : PdfPathItemType.YCurveTo)
                    {
                        Points = new PdfPoint[] { new PdfPoint(doubleOperands[1], doubleOperands[2]), new PdfPoint(doubleOperands[3], doubleOperands[4]) }
                    };
                    m_pathItems.Add(pathItem);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.Rectangle)
                {
                    // The re operands x, y, width and height are stored as two opposite corners.
                    // For example, 10 20 30 40 gives (10,20) and (40,60).
                    PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.Rectangle)
                    {
                        Points = new PdfPoint[] { new PdfPoint(doubleOperands[1], doubleOperands[2]), new PdfPoint(doubleOperands[1] + doubleOperands[3], doubleOperands[2] + doubleOperands[4]) }
                    };
                    m_pathItems.Add(pathItem);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.CloseSubpath)
                {
                    // Close-subpath items are created without setting Points.
                    PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.CloseSubpath);
                    m_pathItems.Add(pathItem);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.Stroke)
                {
                    // Strokes the pending path as it stands. CreatePdfElement also replaces the
                    // pending list with an empty one.
                    CreatePdfElement(graphicsState);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.CloseStroke)
                {
                    // s is handled as a close-subpath item followed by a plain stroke.
                    PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.CloseSubpath);
                    m_pathItems.Add(pathItem);
                    CreatePdfElement(graphicsState);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.FillNonZero || op == PdfContentStreamOperatorType.FillNonZero2 || op == PdfContentStreamOperatorType.FillOddEven)
                {
                    // All three fill operators go through CreatePdfBrush, which selects the
                    // even-odd rule only for FillOddEven.
                    CreatePdfBrush(graphicsState, op);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.FillNonZeroStroke || op == PdfContentStreamOperatorType.FillEvenOddStroke)
                {
                    // These produce a single object that carries both a pen and a brush.
                    CreatePdfStrokedAndFilledBrush(graphicsState, op);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.CloseFillNonZeroStroke || op == PdfContentStreamOperatorType.CloseFillEvenOddStroke)
                {
                    // The closing variants add a close-subpath item first, then paint exactly like
                    // the non-closing ones.
                    PdfPathItem pathItem = new PdfPathItem(PdfPathItemType.CloseSubpath);
                    m_pathItems.Add(pathItem);
                    CreatePdfStrokedAndFilledBrush(graphicsState, op);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.EndPath)
                {
                    // n normally emits an unpainted path. CreatePathVisualObject drops the items
                    // instead when the last object produced is a clipping path.
                    CreatePathVisualObject(graphicsState);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetClipNonZero || op == PdfContentStreamOperatorType.SetClipEvenOdd)
                {
                    // The clip takes effect at once and the pending items are kept. A following n
                    // then discards them, while a following paint operator still paints the same
                    // path.
                    CreateClippingPath(graphicsState, op);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.DisplayXObject)
                {
                    // Do names an XObject in the current resources. An unknown name produces no
                    // object and no error.
                    PdfCosName name = objectOperands[0] as PdfCosName;
                    PdfCosStream xObject = FindXObjectInResources(args.Resources, name);

                    if (xObject != null)
                    {
                        // Only /Image and /Form produce output. Any other value, or a missing
                        // /Subtype which reads as an empty string, falls through.
                        string subtype = xObject.GetStringValue("/Subtype", "");

                        if (subtype == "/Image")
                        {
                            // Pixel data is decoded only when IncludeImageData is set. Otherwise the
                            // image has an empty body but still gets its corners, size and DPI.
                            PdfVisualImage image = args.IncludeImageData ? PdfImageDecoder.Decode(xObject, false, true, null) : new PdfVisualImage();
                            // The Do operand's resource name becomes ImageID, so one XObject drawn
                            // twice yields two objects sharing an ID.
                            image.ImageID = name.Value;
                            // An image fills the unit square of its user space, so passing the
                            // corners (0,0), (1,0), (1,1), (0,1) through the CTM gives its placed
                            // outline. For example, CTM [200 0 0 100 50 50] maps (1,1) to
                            // (250,150).
                            PdfPoint[] imageCorners = new PdfPoint[4];
                            imageCorners[0] = new PdfPoint(0, 0);
                            imageCorners[1] = new PdfPoint(1, 0);
                            imageCorners[2] = new PdfPoint(1, 1);
                            imageCorners[3] = new PdfPoint(0, 1);
                            graphicsState.CTM.TransformPoints(imageCorners);
                            image.ImageCorners = imageCorners;
                            // Pixel dimensions are read from the dictionary even when no data was
                            // decoded. A missing key gives 0.
                            image.Width = xObject.GetIntValue(PdfNames.Width, 0);
                            image.Height = xObject.GetIntValue(PdfNames.Height, 0);
                            // DPI is pixels per 72 units of displayed size. For example, 600
                            // pixels over a DisplayWidth of 144 gives 600 * 72 / 144 = 300. A zero
                            // display size skips the division and leaves DpiX unassigned.
                            if (image.DisplayWidth != 0)
                            {
                                image.DpiX = image.Width * 72 / image.DisplayWidth;
                            }
                            if (image.DisplayHeight != 0)
                            {
                                image.DpiY = image.Height * 72 / image.DisplayHeight;
                            }
                            image.BitsPerComponent = xObject.GetIntValue(PdfNames.BitsPerComponent, 0);
                            // ColorSpace is assigned only when the key is present; otherwise the
                            // image keeps what it already had.
                            if (xObject[PdfNames.ColorSpace] != null)
                            {
                                image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(xObject[PdfNames.ColorSpace]);
                            }

                            // The object gets a new PdfMatrix built from the CTM and holds the
                            // active clip path by reference, together with the alphas and
                            // soft-clip name.
                            PdfVisualObject visualObject = new PdfImageVisualObject(image);
                            visualObject.CTM = new PdfMatrix(graphicsState.CTM);
                            visualObject.GraphicsState = new PdfVisualObjectGraphicsState();
                            visualObject.GraphicsState.ClippingPath = graphicsState.ActiveClipMask;
                            visualObject.GraphicsState.FillAlpha = graphicsState.FillAlpha;
                            visualObject.GraphicsState.StrokeAlpha = graphicsState.StrokeAlpha;
                            visualObject.GraphicsState.SoftClipName = graphicsState.SoftClipName;
                            m_visualObjects.Add(visualObject);
                            return;
                        }
                        if (subtype == "/Form")
                        {
                            // A form already in the chain being parsed, one that draws itself
                            // directly or through other forms, is skipped so the recursion ends.
                            if (m_formStack.Contains(xObject))
                            {
                                return;
                            }

                            // The form's /Matrix maps form space into the user space of the Do
                            // operator.
                            PdfCosArray matrix = xObject[PdfNames.Matrix] as PdfCosArray;

                            if (matrix != null)
                            {
                                PdfMatrix newMatrix = new PdfMatrix(matrix.ToDoubleArray());

                                // The state is copied before the Matrix is multiplied in, so the
                                // caller's top state keeps its own CTM. Without the copy, every
                                // object drawn after this Do would carry the form's matrix.
                                graphicsState = new PdfGraphicsState(graphicsState);

                                graphicsState.CTM.Multiply(newMatrix);
                            }

                            // The nested parser starts with empty path and object lists; only the
                            // form chain is shared with it.
                            VisualObjectParser parser = new VisualObjectParser(graphicsState);
                            parser.m_formStack = m_formStack;
                            // Parent is set to the resources in use before the form is parsed and
                            // cleared afterwards. Resources is swapped to the form for the
                            // nested parse and put back once it ends.
                            xObject[PdfNames.Parent] = args.Resources;
                            // Holds the caller's resources so they can be put back once the nested
                            // parse returns.
                            PdfCosDictionary oldRegisterXmlFile = args.Resources;

                            args.Resources = xObject;

                            // The nested parser uses the same context object, so IncludeImageData
                            // and KeepGraphicContainers apply at every depth.
                            parser.Context = args;

                            // Added just before parsing and removed in finally, so the chain stays
                            // balanced even when parsing the form throws.
                            m_formStack.Add(xObject);
                            try
                            {
                                parser.ParseContent(xObject.DecodedStream, true, true);
                            }
                            finally
                            {
                                m_formStack.RemoveAt(m_formStack.Count - 1);
                            }
                            xObject[PdfNames.Parent] = null;

                            args.Resources = oldRegisterXmlFile;

                            // When KeepGraphicContainers is set, the form's objects are wrapped in one form
                            // object. Otherwise they are added flat to this list, carrying the
                            // transforms and clipping they got during the nested parse.
                            if (args.KeepGraphicContainers)
                            {
                                // Without a /BBox, formCorners stays null and Width and Height
                                // stay 0.
                                PdfPoint[] formCorners = null;

                                double left = 0;
                                double top = 0;
                                double right = 0;
                                double bottom = 0;

                                PdfCosArray bbox = xObject[PdfNames.BBox] as PdfCosArray;
                                if (bbox != null)
                                {
                                    double[] nums = bbox.ToDoubleArray();

                                    // Min and Max normalise the box so reversed corners give the
                                    // same result, with top holding the smaller y. For example,
                                    // BBox [200 100 0 0] gives left 0, top 0, right 200 and bottom
                                    // 100, so Width 200 and Height 100.
                                    left = Math.Min(nums[0], nums[2]);
                                    top = Math.Min(nums[1], nums[3]);
                                    right = Math.Max(nums[0], nums[2]);
                                    bottom = Math.Max(nums[1], nums[3]);

                                    formCorners = new PdfPoint[4];
                                    formCorners[0] = new PdfPoint(left, top);
                                    formCorners[1] = new PdfPoint(right, top);
                                    formCorners[2] = new PdfPoint(right, bottom);
                                    formCorners[3] = new PdfPoint(left, bottom);

                                    // The corners go through the CTM that already includes the
                                    // form Matrix, giving the form's outline in the same space as
                                    // image corners.
                                    graphicsState.CTM.TransformPoints(formCorners);
                                }

                                // The nested parser's objects are copied in order into a new list,
                                // which becomes the wrapper's child collection.
                                List<PdfVisualObject> formVisualObjects = new List<PdfVisualObject>();

                                for (int i = 0; i < parser.m_visualObjects.Count; i++)
                                {
                                    formVisualObjects.Add(parser.m_visualObjects[i]);
                                }
                                PdfFormXObjectVisualObject visualObject = new PdfFormXObjectVisualObject();
                                // FormXObjectID is the resource name the Do operator used.
                                visualObject.FormXObjectID = name.Value;
                                visualObject.VisualObjects = new PdfVisualObjectCollection(formVisualObjects);
                                // The wrapper takes the CTM that includes the form Matrix, while
                                // its children keep the CTMs they were given during the nested
                                // parse.
                                visualObject.CTM = new PdfMatrix(graphicsState.CTM);
                                visualObject.GraphicsState = new PdfVisualObjectGraphicsState();
                                visualObject.GraphicsState.FillAlpha = graphicsState.FillAlpha;
                                visualObject.GraphicsState.StrokeAlpha = graphicsState.StrokeAlpha;
                                visualObject.GraphicsState.ClippingPath = graphicsState.ActiveClipMask;

                                visualObject.GraphicsState.SoftClipName = graphicsState.SoftClipName;
                                visualObject.FormXObjectCorners = formCorners;
                                visualObject.Width = right - left;
                                visualObject.Height = bottom - top;
                                // A /Group dictionary is turned into a transparency group and kept
                                // on the wrapper.
                                PdfCosDictionary group = xObject[PdfNames.Group] as PdfCosDictionary;
                                if (group != null)
                                {
                                    visualObject.TransparencyGroup = PdfGroupXObject.CreateFromDictionary(group);
                                }
                                m_visualObjects.Add(visualObject);
                                return;
                            }
                            // Flattened mode: the children join this parser's list in drawing
                            // order, with no wrapper, corners or group.
                            for (int i = 0; i < parser.m_visualObjects.Count; i++)
                            {
                                m_visualObjects.Add(parser.m_visualObjects[i]);
                            }
                            return;
                        }
                    }
                }
                else if (op == PdfContentStreamOperatorType.BeginImage)
                {
                    // The BI dictionary is parsed from the inherited workBuffer. Inline image
                    // dictionaries may use abbreviated keys, which is why /W and /H are tried
                    // below.
                    PdfCosDictionary image = objectParser.ParseDictionary(workBuffer, 0, 0);

                    PdfVisualImage imageClass = new PdfVisualImage();

                    // Inline images have no resource name, so ImageID is null, unlike images drawn
                    // through Do.
                    imageClass.ImageID = null;
                    // Corners come from the unit square and the CTM, exactly as for Do images.
                    PdfPoint[] imageCorners = new PdfPoint[4];
                    imageCorners[0] = new PdfPoint(0, 0);
                    imageCorners[1] = new PdfPoint(1, 0);
                    imageCorners[2] = new PdfPoint(1, 1);
                    imageCorners[3] = new PdfPoint(0, 1);
                    graphicsState.CTM.TransformPoints(imageCorners);
                    imageClass.ImageCorners = imageCorners;
                    // The full key is tried first, then the abbreviation. If neither is present
                    // the value stays 0.
                    imageClass.Width = image.GetIntValue("/Width", 0);
                    if (imageClass.Width == 0)
                    {
                        imageClass.Width = image.GetIntValue("/W", 0);
                    }
                    imageClass.Height = image.GetIntValue("/Height", 0);
                    if (imageClass.Height == 0)
                    {
                        imageClass.Height = image.GetIntValue("/H", 0);
                    }
                    // Same DPI formula as for Do images, using Width or Height after the fallback;
                    // a zero display size skips it.
                    if (imageClass.DisplayWidth != 0)
                    {
                        imageClass.DpiX = imageClass.Width * 72 / imageClass.DisplayWidth;
                    }
                    if (imageClass.DisplayHeight != 0)
                    {
                        imageClass.DpiY = imageClass.Height * 72 / imageClass.DisplayHeight;
                    }

                    // The inline dictionary, the IncludeImageData flag and the current resources
                    // wrapped as a container go to HandleInlineImage. Only the stream, colour
                    // space and bit depth are taken from its result.
                    PdfVisualImage xObject = HandleInlineImage(new PdfContentStreamContainer(args.Resources as PdfCosDictionaryContainer), image, args.IncludeImageData);

                    // On null the image object is still emitted, with size and corners but no
                    // stream or colour space.
                    if (xObject != null)
                    {
                        imageClass.ImageStream = xObject.ImageStream;
                        imageClass.ColorSpace = xObject.ColorSpace;
                        imageClass.BitsPerComponent = xObject.BitsPerComponent;
                    }
                    PdfVisualObject visualObject = new PdfImageVisualObject(imageClass);
                    visualObject.CTM = new PdfMatrix(graphicsState.CTM);
                    visualObject.GraphicsState = new PdfVisualObjectGraphicsState();
                    visualObject.GraphicsState.ClippingPath = graphicsState.ActiveClipMask;
                    visualObject.GraphicsState.FillAlpha = graphicsState.FillAlpha;
                    visualObject.GraphicsState.StrokeAlpha = graphicsState.StrokeAlpha;
                    visualObject.GraphicsState.SoftClipName = graphicsState.SoftClipName;
                    m_visualObjects.Add(visualObject);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
                {
                    // The colour space name is looked up in the current resources, so while a form
                    // is parsed it resolves against the form.
                    HandleSetStrokeColorSpace(graphicsState, args.Resources, objectOperands[0] as PdfCosName);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
                {
                    HandleSetFillColorSpace(graphicsState, args.Resources, objectOperands[0] as PdfCosName);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetStrokeColor)
                {
                    // Colour values set here become colour objects only at paint time, through
                    // CreateColor of the colour space in force then.
                    HandleSetStrokeColor(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
                {
                    // Numeric components are stored first. When the stroke space is Pattern and a
                    // name operand is present, the space is replaced by a fresh
                    // PdfPatternColorSpace carrying the pattern name, which is also kept as
                    // StrokePatternColorID. SetPathPen later builds a PdfPatternPen from it.
                    HandleSetStrokeColor(graphicsState, doubleOperands);
                    if (objectOperands.Count > 0 && graphicsState.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
                    {
                        PdfCosName name = objectOperands[0] as PdfCosName;
                        graphicsState.StrokePatternColorID = name.Value;
                        graphicsState.StrokeColorSpace = new PdfPatternColorSpace(null);
                        graphicsState.StrokeColorSpace.Name = name.Value;
                    }
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetFillColor)
                {
                    HandleSetFillColor(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetFillColorN)
                {
                    // Same handling as the stroke side. CreatePdfBrush and
                    // CreatePdfStrokedAndFilledBrush later turn it into a PdfPatternBrush.
                    HandleSetFillColor(graphicsState, doubleOperands);
                    if (objectOperands.Count > 0 && graphicsState.FillColorSpace.Type == PdfColorSpaceType.Pattern)
                    {
                        PdfCosName name = objectOperands[0] as PdfCosName;
                        graphicsState.FillPatternColorID = name.Value;
                        graphicsState.FillColorSpace = new PdfPatternColorSpace(null);
                        graphicsState.FillColorSpace.Name = name.Value;
                    }
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetRgbStroke)
                {
                    HandleSetRgbStroke(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetRgbFill)
                {
                    HandleSetRgbFill(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetCmykStroke)
                {
                    HandleSetCmykStroke(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetCmykFill)
                {
                    HandleSetCmykFill(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetGrayStroke)
                {
                    HandleSetGrayStroke(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetGrayFill)
                {
                    HandleSetGrayFill(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetShading)
                {
                    // An sh with no operand, or with a name that does not resolve to a dictionary
                    // container, produces nothing.
                    if (objectOperands.Count > 0)
                    {
                        PdfCosName name = objectOperands[0] as PdfCosName;
                        PdfCosDictionaryContainer shadingClass = FindShadingInResources(args.Resources, name) as PdfCosDictionaryContainer;
                        if (shadingClass != null)
                        {
                            // The shading object carries no path of its own; the only shape
                            // attached to it is the clip recorded with it.
                            PdfShading shading = PdfShading.CreateFromDictionary(shadingClass);
                            PdfShadingVisualObject visualObject = new PdfShadingVisualObject();
                            visualObject.Shading = shading;
                            visualObject.ShadingID = name.Value;
                            visualObject.CTM = new PdfMatrix(graphicsState.CTM);
                            visualObject.GraphicsState = new PdfVisualObjectGraphicsState();
                            visualObject.GraphicsState.ClippingPath = graphicsState.ActiveClipMask;
                            visualObject.GraphicsState.FillAlpha = graphicsState.FillAlpha;
                            visualObject.GraphicsState.StrokeAlpha = graphicsState.StrokeAlpha;
                            visualObject.GraphicsState.SoftClipName = graphicsState.SoftClipName;
                            m_visualObjects.Add(visualObject);
                            return;
                        }
                    }
                }
                else if (op == PdfContentStreamOperatorType.BeginText)
                {
                    // Text positioning and spacing operators only change the top state. Show
                    // operators copy those values onto each text object.
                    HandleBeginText(graphicsState);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetTextMatrix)
                {
                    HandleSetTextMatrix(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.MoveTextPosition)
                {
                    HandleMoveTextPosition(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
                {
                    HandleMoveTextPositionSetLeading(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
                {
                    HandleMoveStartNextTextLine(graphicsState);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetCharacterSpacing)
                {
                    HandleSetCharacterSpacing(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetWordSpacing)
                {
                    HandleSetWordSpacing(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetTextHorizontalScaling)
                {
                    HandleSetTextHorizontalScaling(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetTextLeading)
                {
                    HandleSetTextLeading(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetTextRendering)
                {
                    HandleSetTextRendering(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetTextRise)
                {
                    HandleSetTextRise(graphicsState, doubleOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
                {
                    // Tf is forwarded after the text parser is pointed at the current top state,
                    // so its font handling works on that state.
                    m_textParser.ResetGraphicsState(graphicsState);
                    m_textParser.HandleOperator(op, doubleOperands, objectOperands);
                    return;
                }
                else if (op == PdfContentStreamOperatorType.ShowText || op == PdfContentStreamOperatorType.ShowText2 || op == PdfContentStreamOperatorType.ShowText3
                  || op == PdfContentStreamOperatorType.ShowText4)
                {
                    // One show operator becomes zero or more fragments in the text parser, and
                    // each fragment becomes its own text object.
                    m_textParser.ResetGraphicsState(graphicsState);
                    m_textParser.HandleOperator(op, doubleOperands, objectOperands);
                    for (int i = 0; i < m_textParser.Fragments.Count; i++)
                    {
                        PdfTextVisualObject visualObject = new PdfTextVisualObject(m_textParser.Fragments[i]);
                        // Rendering mode, spacing, scaling, leading, rise and font come from the
                        // state at show time, so all fragments of one operator share them.
                        visualObject.RenderingMode = graphicsState.TextRenderingMode;
                        visualObject.CTM = new PdfMatrix(graphicsState.CTM);
                        // Tm is copied as it stands after the text parser has handled the
                        // operator.
                        visualObject.TextMatrix = new PdfMatrix(graphicsState.Tm);
                        visualObject.GraphicsState = new PdfVisualObjectGraphicsState();
                        visualObject.GraphicsState.ClippingPath = graphicsState.ActiveClipMask;
                        visualObject.GraphicsState.FillAlpha = graphicsState.FillAlpha;
                        visualObject.GraphicsState.StrokeAlpha = graphicsState.StrokeAlpha;
                        visualObject.GraphicsState.SoftClipName = graphicsState.SoftClipName;
                        visualObject.CharacterSpacing = graphicsState.CharacterSpacing;
                        visualObject.WordSpacing = graphicsState.WordSpacing;
                        visualObject.HorizontalScaling = graphicsState.HorizontalScaling;
                        visualObject.TextLeading = graphicsState.TextLeading;
                        visualObject.TextRise = graphicsState.TextRise;
                        visualObject.FontDictionary = graphicsState.FontDictionary;
                        visualObject.FontDictionaryID = graphicsState.FontDictionaryID;
                        m_visualObjects.Add(visualObject);
                    }
                    // Clearing the fragments stops them being emitted a second time by the next
                    // show operator.
                    m_textParser.Fragments.Clear();
                }
            }
        }
        #region Methods

        /// <summary>
        /// Sets the pen of a path from the stroke settings of the graphics state.
        /// </summary>
        /// <param name="activeValues">Current graphics state.</param>
        /// <param name="path">Path that receives the pen.</param>
        private void SetPathPen(PdfGraphicsState activeValues, PdfPathVisualObject path)
        {
            // In a Pattern stroke space, the colour from CreateColor is cast to a pattern colour. A
            // value of any other type gives the pen a null colour.
            if (activeValues.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                // Both pen kinds take LineWidth from the state.
                path.Pen = new PdfPatternPen((activeValues.StrokeColorSpace.CreateColor(activeValues.StrokeColor)) as PdfPatternColor, activeValues.LineWidth);
            }
            else
            {
                path.Pen = new PdfPen(activeValues.StrokeColorSpace.CreateColor(activeValues.StrokeColor), activeValues.LineWidth);
            }

            // Cap, join, dash array and dash phase are copied from the state onto the pen,
            // whichever branch built it.
            path.Pen.LineCap = activeValues.LineCap;
            path.Pen.LineJoin = activeValues.LineJoin;
            path.Pen.DashPattern = activeValues.DashPattern;
            path.Pen.DashOffset = activeValues.DashPhase;
        }

        /// <summary>
        /// Returns copies of the current path items with their points transformed by the current transformation matrix.
        /// </summary>
        /// <param name="activeValues">Current graphics state.</param>
        /// <returns></returns>
        private List<PdfPathItem> TransformPathItems(PdfGraphicsState activeValues)
        {
            // Each pending item is rebuilt with the PdfPathItem copy constructor, and its points
            // are replaced by their CTM images; items whose Points is null pass through as they
            // are. For example, with a CTM that translates by (100, 0), a MoveTo at (10, 20)
            // becomes (110, 20).
            List<PdfPathItem> result_item = new List<PdfPathItem>();
            for (int i = 0; i < m_pathItems.Count; i++)
            {
                PdfPathItem item = new PdfPathItem(m_pathItems[i]);
                if (item.Points != null)
                {
                    for (int j = 0; j < item.Points.Length; j++)
                    {
                        item.Points[j] = activeValues.CTM.TransformPoint(item.Points[j]);
                    }
                }
                result_item.Add(item);
            }
            return result_item;
        }

        /// <summary>
        /// Creates a stroked path object from the current path.
        /// </summary>
        /// <param name="activeValues">Current graphics state.</param>
        private void CreatePdfElement(PdfGraphicsState activeValues)
        {
            // The transformed copies become the object's items. The object also keeps its own
            // PdfMatrix of the CTM and gets a pen but no brush.
            List<PdfPathItem> itemList = TransformPathItems(activeValues);

            PdfPathVisualObject path = new PdfPathVisualObject();
            path.PathItems = new PdfPathItemCollection(itemList);
            SetPathPen(activeValues, path);
            path.CTM = new PdfMatrix(activeValues.CTM);
            path.GraphicsState = new PdfVisualObjectGraphicsState();
            path.GraphicsState.ClippingPath = activeValues.ActiveClipMask;
            path.GraphicsState.FillAlpha = activeValues.FillAlpha;
            path.GraphicsState.StrokeAlpha = activeValues.StrokeAlpha;
            path.GraphicsState.SoftClipName = activeValues.SoftClipName;
            m_visualObjects.Add(path);

            // A new list replaces the pending path, so the next construction operator starts a
            // fresh path.
            m_pathItems = new List<PdfPathItem>();
        }

        /// <summary>
        /// Creates a filled path object from the current path.
        /// </summary>
        /// <param name="activeValues">Current graphics state.</param>
        /// <param name="op">Fill operator.</param>
        private void CreatePdfBrush(PdfGraphicsState activeValues, PdfContentStreamOperatorType op)
        {
            List<PdfPathItem> itemList = TransformPathItems(activeValues);

            PdfPathVisualObject path = new PdfPathVisualObject();
            path.PathItems = new PdfPathItemCollection(itemList);
            // Only FillOddEven selects even-odd (Alternate); FillNonZero and FillNonZero2 both
            // give Winding.
            path.FillMode = op == PdfContentStreamOperatorType.FillOddEven ? PdfFillMode.Alternate : PdfFillMode.Winding;
            // A Pattern fill space gets a PdfPatternBrush from the cast colour, which is null if
            // CreateColor returns another type. Any other space gets a plain PdfBrush.
            if (activeValues.FillColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                path.Brush = new PdfPatternBrush((activeValues.FillColorSpace.CreateColor(activeValues.FillColor)) as PdfPatternColor);
            }
            else
            {
                path.Brush = new PdfBrush(activeValues.FillColorSpace.CreateColor(activeValues.FillColor));
            }

            path.CTM = new PdfMatrix(activeValues.CTM);
            path.GraphicsState = new PdfVisualObjectGraphicsState();
            path.GraphicsState.ClippingPath = activeValues.ActiveClipMask;
            path.GraphicsState.FillAlpha = activeValues.FillAlpha;
            path.GraphicsState.StrokeAlpha = activeValues.StrokeAlpha;

            path.GraphicsState.SoftClipName = activeValues.SoftClipName;
            m_visualObjects.Add(path);

            m_pathItems = new List<PdfPathItem>();
        }

        /// <summary>
        /// Creates a filled and stroked path object from the current path.
        /// </summary>
        /// <param name="activeValues">Current graphics state.</param>
        /// <param name="op">Fill and stroke operator.</param>
        private void CreatePdfStrokedAndFilledBrush(PdfGraphicsState activeValues, PdfContentStreamOperatorType op)
        {
            List<PdfPathItem> itemList = TransformPathItems(activeValues);

            PdfPathVisualObject path = new PdfPathVisualObject();
            path.PathItems = new PdfPathItemCollection(itemList);
            // Even-odd is chosen for both the closing and the non-closing even-odd operators.
            path.FillMode = (op == PdfContentStreamOperatorType.FillEvenOddStroke || op == PdfContentStreamOperatorType.CloseFillEvenOddStroke) ? PdfFillMode.Alternate : PdfFillMode.Winding;

            // Both pen and brush are built from the state at paint time, not from when colours or
            // widths were set.
            SetPathPen(activeValues, path);
            if (activeValues.FillColorSpace.Type == PdfColorSpaceType.Pattern)
            {
                path.Brush = new PdfPatternBrush((activeValues.FillColorSpace.CreateColor(activeValues.FillColor)) as PdfPatternColor);
            }
            else
            {
                path.Brush = new PdfBrush(activeValues.FillColorSpace.CreateColor(activeValues.FillColor));
            }

            path.CTM = new PdfMatrix(activeValues.CTM);
            path.GraphicsState = new PdfVisualObjectGraphicsState();
            path.GraphicsState.ClippingPath = activeValues.ActiveClipMask;
            path.GraphicsState.FillAlpha = activeValues.FillAlpha;
            path.GraphicsState.StrokeAlpha = activeValues.StrokeAlpha;

            path.GraphicsState.SoftClipName = activeValues.SoftClipName;
            m_visualObjects.Add(path);

            m_pathItems = new List<PdfPathItem>();
        }

        /// <summary>
        /// Creates a clipping path object from the current path and makes it the active clipping path.
        /// </summary>
        /// <param name="activeValues">Current graphics state.</param>
        /// <param name="op">Clipping operator.</param>
        private void CreateClippingPath(PdfGraphicsState activeValues, PdfContentStreamOperatorType op)
        {
            List<PdfPathItem> itemList = TransformPathItems(activeValues);

            PdfPathVisualObject path = new PdfPathVisualObject();
            path.PathItems = new PdfPathItemCollection(itemList);
            // The clip keeps the rule of its operator: W* gives Alternate and W gives Winding.
            path.FillMode = op == PdfContentStreamOperatorType.SetClipEvenOdd ? PdfFillMode.Alternate : PdfFillMode.Winding;

            // The flag lets CreatePathVisualObject recognise this object when the next n arrives.
            path.IsClippingPath = true;

            path.CTM = new PdfMatrix(activeValues.CTM);
            path.GraphicsState = new PdfVisualObjectGraphicsState();
            // The clip records the clip that was active before it, so successive clips form a
            // chain through ClippingPath.
            path.GraphicsState.ClippingPath = activeValues.ActiveClipMask;
            path.GraphicsState.FillAlpha = activeValues.FillAlpha;
            path.GraphicsState.StrokeAlpha = activeValues.StrokeAlpha;
            path.GraphicsState.SoftClipName = activeValues.SoftClipName;
            m_visualObjects.Add(path);

            // Set on the current top state, so the clip lasts until that state is popped and every
            // object created meanwhile references this path. The pending items are not cleared
            // here.
            activeValues.ActiveClipMask = path;
        }

        /// <summary>
        /// Ends the current path, creating an unpainted path object unless it was used as a clipping path.
        /// </summary>
        /// <param name="activeValues">Current graphics state.</param>
        private void CreatePathVisualObject(PdfGraphicsState activeValues)
        {
            // An n with no pending items does nothing.
            if (m_pathItems.Count == 0)
            {
                return;
            }

            PdfPathVisualObject path = null;

            // Only the most recent visual object is checked. If it is a clipping path, the pending
            // items are taken as that clip's path and dropped without creating an object.
            if (m_visualObjects.Count > 0)
            {
                path = (m_visualObjects[m_visualObjects.Count - 1] as PdfPathVisualObject);

                if (path != null && path.IsClippingPath)
                {
                    m_pathItems = new List<PdfPathItem>();
                    return;
                }
            }

            // Otherwise a path object is emitted with no pen or brush assigned, still carrying the
            // CTM, clip, alphas and soft-clip name.
            List<PdfPathItem> itemList = TransformPathItems(activeValues);

            path = new PdfPathVisualObject();
            path.PathItems = new PdfPathItemCollection(itemList);
            path.CTM = new PdfMatrix(activeValues.CTM);
            path.GraphicsState = new PdfVisualObjectGraphicsState();
            path.GraphicsState.ClippingPath = activeValues.ActiveClipMask;
            path.GraphicsState.FillAlpha = activeValues.FillAlpha;
            path.GraphicsState.StrokeAlpha = activeValues.StrokeAlpha;
            path.GraphicsState.SoftClipName = activeValues.SoftClipName;
            m_visualObjects.Add(path);

            m_pathItems = new List<PdfPathItem>();
        }
        #endregion Methods
        #region Fields
        /// <summary>
        /// Parser that handles the text operators.
        /// </summary>
        private StyledTextFragmentParser m_textParser;

        /// <summary>
        /// Items of the path currently being constructed.
        /// </summary>
        private List<PdfPathItem> m_pathItems;

        /// <summary>
        /// Visual objects found in the content.
        /// </summary>
        private List<PdfVisualObject> m_visualObjects;

        /// <summary>
        /// Form XObjects whose content is currently being parsed.
        /// </summary>
        private List<PdfCosStream> m_formStack;
        #endregion Fields
        #region Properties

        /// <summary>
        /// Returns the list field itself, not a copy, so it keeps growing if parsing continues
        /// after it is read.
        /// </summary>
        internal List<PdfVisualObject> VisualObjects
        {
            get
            {
                return m_visualObjects;
            }
        }

        #endregion properties
    }
}
