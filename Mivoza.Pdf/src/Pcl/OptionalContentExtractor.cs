/*
 * Copies out the content of one optional-content layer. The base parser feeds operators to
 * HandleOperator, which tracks the graphics state stack. When a BDC tagged /OC resolves to a
 * property list whose /Name equals LayerName, operators are re-serialized into OutputStream until
 * the matching EMC. On entering, it first writes the saved graphics states, each followed by q,
 * and reopens a text object if needed; on leaving, it closes the text object, writes EMC and one Q
 * per saved state. Resources named by the copied operators are gathered into the Resources
 * dictionary, and inline images are consumed byte by byte so their data reaches the output
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Pcl
{
    internal class OptionalContentExtractor : PdfContentParser
    {
        /// <summary>
        /// Compared with the /Name of each /OC property list. A missing /Name reads as "", so a
        /// null LayerName never matches.
        /// </summary>
        string layerName;
        /// <summary>
        /// 0 means nothing is being copied. Entering the layer and every nested BMC or BDC inside
        /// it add one, and each EMC subtracts one. Copying stops when an EMC takes it from 1 to 0.
        /// </summary>
        int outputDepth;
        /// <summary>
        /// Set by BT and cleared by ET. It decides whether a text object must be reopened on entry
        /// and closed at the final EMC.
        /// </summary>
        bool insideText;
        /// <summary>
        /// Serializes COS operands and inline-image dictionaries into the stream given to it in the
        /// constructor.
        /// </summary>
        SaveContext cosWriter;
        PdfBlockStream outputStream;
        /// <summary>
        /// Collected resources for the extracted content. The constructor links the seven
        /// sub-dictionaries below into it, so lookups made during parsing appear here by the same
        /// names the copied operators use.
        /// </summary>
        PdfCosDictionary resources;
        PdfCosDictionary xObjects;
        PdfCosDictionary fonts;
        PdfCosDictionary colorSpaces;
        PdfCosDictionary extGStates;
        PdfCosDictionary shadings;
        PdfCosDictionary patterns;
        PdfCosDictionary properties;

        internal OptionalContentExtractor()
            : this(new PdfGraphicsState())
        {
        }

        internal OptionalContentExtractor(PdfGraphicsState initialState)
            : base(initialState)
        {
            // The output stream is created before cosWriter, which is built over it.
            outputStream = new PdfBlockStream();
            cosWriter = new SaveContext(0, outputStream, new NullSecurityHandler(), false);
            outputDepth = 0;
            insideText = false;
            xObjects = new PdfCosDictionary();
            fonts = new PdfCosDictionary();
            colorSpaces = new PdfCosDictionary();
            extGStates = new PdfCosDictionary();
            shadings = new PdfCosDictionary();
            patterns = new PdfCosDictionary();
            properties = new PdfCosDictionary();
            resources = new PdfCosDictionary();
            // Each sub-dictionary must exist before it is linked, because the handlers add entries
            // to the sub-dictionary objects rather than to the outer dictionary.
            resources[PdfNames.XObject] = xObjects;
            resources[PdfNames.Font] = fonts;
            resources[PdfNames.ColorSpace] = colorSpaces;
            resources[PdfNames.ExtGState] = extGStates;
            resources[PdfNames.Shading] = shadings;
            resources[PdfNames.Pattern] = patterns;
            resources[PdfNames.Properties] = properties;
        }

        internal string LayerName
        {
            get
            {
                return layerName;
            }
            set
            {
                layerName = value;
            }
        }
        internal PdfBlockStream OutputStream
        {
            get
            {
                return outputStream;
            }
            set
            {
                outputStream = value;
            }
        }
        internal PdfCosDictionary Resources
        {
            get
            {
                return resources;
            }
            // Replacing this dictionary does not redirect the handlers, which keep filling the
            // sub-dictionaries created in the constructor.
            set
            {
                resources = value;
            }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Most handlers change the top state in place, so later operators and the layer's
            // entry setup see the current values.
            PdfGraphicsState graphicsState = this.graphicsState.Peek();
            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // q pushes a copy so that Q can return to the earlier state by popping it.
                this.graphicsState.Push(new PdfGraphicsState(graphicsState));
            }
            else if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                this.graphicsState.Pop();
            }
            else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                HandleConcatenateMatrix(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineWidth)
            {
                HandleSetLineWidth(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineCap)
            {
                HandleSetLineCap(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetLineJoin)
            {
                HandleSetLineJoin(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                // An XObject is collected only while copying, because only copied Do operators
                // need it in the output resources.
                if (outputDepth > 0)
                {
                    PdfCosName imageName = objectOperands[0] as PdfCosName;
                    PdfCosStream xObject = FindXObjectInResources(context as PdfCosDictionary, imageName);
                    if (xObject != null)
                    {
                        xObjects[imageName] = xObject;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginText)
            {
                insideText = true;
                // BT starts a new text object with a fresh text matrix.
                graphicsState.Tm = new PdfMatrix();
            }
            else if (op == PdfContentStreamOperatorType.EndText)
            {
                insideText = false;
            }
            else if (op == PdfContentStreamOperatorType.SetTextRendering)
            {
                HandleSetTextRendering(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextMatrix)
            {
                HandleSetTextMatrix(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveStartNextTextLine)
            {
                HandleMoveStartNextTextLine(graphicsState);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPosition)
            {
                HandleMoveTextPosition(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.MoveTextPositionSetLeading)
            {
                HandleMoveTextPositionSetLeading(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetTextFontAndSize)
            {
                // Fonts are collected even outside the layer. Entry into a layer inside a text
                // object rewrites Tf from FontDictionaryID, so that name must resolve in the
                // output resources.
                PdfCosName fontName = objectOperands[0] as PdfCosName;
                PdfCosDictionary font = FindFontInResources(context as PdfCosDictionary, fontName);
                if (font != null)
                {
                    this.fonts[fontName] = font;
                }
                // Numeric operands arrive with their count first. "/F1 12 Tf" gives doubleOperands
                // [1, 12], so index 1 is the size.
                graphicsState.FontSize = doubleOperands[1];
                graphicsState.FontDictionaryID = fontName.Value;
            }
            else if (op == PdfContentStreamOperatorType.SetGraphicsState)
            {
                // ExtGStates are collected on every use, not only while copying.
                PdfCosName gsName = objectOperands[0] as PdfCosName;
                PdfCosDictionary gs = FindExtGStateInResources(context as PdfCosDictionary, gsName);
                if (gs != null)
                {
                    this.extGStates[gsName] = gs;
                }
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                HandleSetStrokeColorSpace(graphicsState, context as PdfCosDictionary, objectOperands[0] as PdfCosName);

                PdfCosName csName = objectOperands[0] as PdfCosName;
                // The name is stored so WriteGraphicsState can restate the color space on entry to
                // a layer.
                graphicsState.StrokeColorSpaceID = csName.Value;

                // Device color spaces are not resource entries, so only other names are looked up
                // and collected.
                if (csName.Value != "/DeviceRGB" && csName.Value != "/DeviceCMYK" && csName.Value != "/DeviceGray")
                {
                    PdfCosObject colorSpace = FindColorSpaceInResources(context as PdfCosDictionary, csName);
                    if (colorSpace != null)
                    {
                        this.colorSpaces[csName] = colorSpace;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                HandleSetFillColorSpace(graphicsState, context as PdfCosDictionary, objectOperands[0] as PdfCosName);

                PdfCosName csName = objectOperands[0] as PdfCosName;
                graphicsState.FillColorSpaceID = csName.Value;

                if (csName.Value != "/DeviceRGB" && csName.Value != "/DeviceCMYK" && csName.Value != "/DeviceGray")
                {
                    PdfCosObject colorSpace = FindColorSpaceInResources(context as PdfCosDictionary, csName);
                    if (colorSpace != null)
                    {
                        this.colorSpaces[csName] = colorSpace;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetShading)
            {
                // A shading is collected only while copying, in the same way as XObjects.
                if (outputDepth > 0)
                {
                    PdfCosName shName = objectOperands[0] as PdfCosName;
                    PdfCosDictionary sh = FindShadingInResources(context as PdfCosDictionary, shName);
                    if (sh != null)
                    {
                        this.shadings[shName] = sh;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage) // BI
            {
                // Parses the key/value pairs that follow BI. While copying, they are rewritten
                // between BI and ID.
                PdfCosDictionary dict = objectParser.ParseDictionary(workBuffer, 0L, 0);
                if (outputDepth > 0)
                {
                    PdfTokenWriter.WriteText(outputStream, "\nBI\n");
                    dict.WriteEntries(cosWriter, 0L);
                    PdfTokenWriter.WriteText(outputStream, "\nID");
                }
                // Consumes the single separator byte after ID. A CR followed by LF is taken as one
                // separator, so neither byte is treated as image data.
                int b = objectParser.Stream.ReadByte();
                if (outputDepth > 0)
                {
                    outputStream.WriteByte((byte)b);
                }
                if (b == 13 && objectParser.Stream.Peek() == 10)
                {
                    b = objectParser.Stream.ReadByte();
                    if (outputDepth > 0)
                    {
                        outputStream.WriteByte((byte)b);
                    }
                }

                // For unfiltered images whose size is known, the data length is computed and
                // copied blindly. This keeps bytes inside the samples that happen to spell EI from
                // ending the image.
                long byteCount = 0;
                long rowBytes = 0;
                int width = dict.GetIntValue(PdfNames.W, 0);
                int height = dict.GetIntValue(PdfNames.H, 0);
                int bpc = dict.GetIntValue("/BPC", 0);
                // A missing /CS reads as "/Mask" and is then handled like a 1-bit gray image.
                string cm = dict.GetStringValue("/CS", "/Mask");

                bool hasFilter = dict.GetStringValue("/F", "") != "" || dict.GetStringValue("/Filter", "") != "";

                if (width > 0 && height > 0 && bpc > 0 && !hasFilter)
                {
                    // Only the abbreviated names /RGB, /CMYK and /Gray give a length. For example,
                    // W 10, H 4, BPC 8, /RGB gives 30 bytes per row and 120 in all. Any other
                    // space leaves rowBytes at 0, and the data is scanned for EI instead.
                    if (bpc == 8)
                    {
                        switch (cm)
                        {
                            case "/RGB":
                                rowBytes = (long)width * 3;
                                break;
                            case "/CMYK":
                                rowBytes = (long)width * 4;
                                break;
                            case "/Gray":
                                rowBytes = width;
                                break;
                        }
                    }
                    if (bpc == 1)
                    {
                        if (cm == "/Gray" || cm == "/Mask")
                        {
                            // Rows are padded to whole bytes. A width of 10 at 1 bit gives (10 +
                            // 7) / 8 = 2 bytes per row.
                            rowBytes = (width + 7L) / 8;
                        }
                    }
                    // Checks that rowBytes * height fits in a long before multiplying.
                    if (rowBytes > 0 && height <= long.MaxValue / rowBytes)
                    {
                        byteCount = rowBytes * height;
                    }
                }

                if (byteCount > 0)
                {
                    // Copies through a buffer of at most 4096 bytes.
                    var bytes = new byte[(int)Math.Min(byteCount, 4096L)];
                    long remaining = byteCount;
                    while (remaining > 0)
                    {
                        int read = objectParser.Stream.Read(bytes, 0, (int)Math.Min(remaining, (long)bytes.Length));
                        // Stops early when the stream ends before the computed length.
                        if (read <= 0)
                        {
                            break;
                        }
                        if (outputDepth > 0)
                        {
                            outputStream.Write(bytes, 0, read);
                        }
                        remaining -= read;
                    }
                }
                else
                {
                    // With no known length, one byte is read to seed the EI scan below.
                    b = objectParser.Stream.ReadByte();
                    if (outputDepth > 0)
                    {
                        outputStream.WriteByte((byte)b);
                    }
                }

                // tempb holds the byte before the current one. EI is accepted only when followed
                // by whitespace and preceded by whitespace, '>' or '~', the last two being the end
                // markers of the ASCIIHex and ASCII85 filters.
                int tempb = 0;
                while (b != -1)
                {
                    if (b == (int)'E')
                    {
                        b = objectParser.Stream.ReadByte();
                        if (outputDepth > 0)
                        {
                            outputStream.WriteByte((byte)b);
                        }
                        if (b == (int)'I' && PdfSyntaxHelper.IsWhiteSpace(objectParser.Stream.Peek()))
                        {
                            if (PdfSyntaxHelper.IsWhiteSpace(tempb) || tempb == (int)'>' || tempb == (int)'~')
                            {
                                if (outputDepth > 0)
                                {
                                    outputStream.WriteByte((byte)'\n');
                                }
                                break;
                            }
                        }
                    }
                    tempb = b;
                    b = objectParser.Stream.ReadByte();
                    if (outputDepth > 0)
                    {
                        outputStream.WriteByte((byte)b);
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColor)
            {
                HandleSetStrokeColor(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorN)
            {
                // Numeric components go to the color handler. A name operand is a pattern, which
                // is collected and recorded so WriteGraphicsState can restate it.
                HandleSetStrokeColor(graphicsState, doubleOperands);
                if (objectOperands.Count > 0)
                {
                    PdfCosName psName = objectOperands[0] as PdfCosName;
                    PdfCosDictionary ps = FindPatternInResources(context as PdfCosDictionary, psName);
                    if (ps != null)
                    {
                        this.patterns[psName] = ps;
                    }
                    graphicsState.StrokePatternColorID = psName.Value;
                }
            }
            else if (op == PdfContentStreamOperatorType.SetFillColor)
            {
                HandleSetFillColor(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorN)
            {
                HandleSetFillColor(graphicsState, doubleOperands);
                if (objectOperands.Count > 0)
                {
                    PdfCosName psName = objectOperands[0] as PdfCosName;
                    PdfCosDictionary ps = FindPatternInResources(context as PdfCosDictionary, psName);
                    if (ps != null)
                    {
                        this.patterns[psName] = ps;
                    }
                    graphicsState.FillPatternColorID = psName.Value;
                }
            }
            else if (op == PdfContentStreamOperatorType.SetRgbStroke)
            {
                HandleSetRgbStroke(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetRgbFill)
            {
                HandleSetRgbFill(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykStroke)
            {
                HandleSetCmykStroke(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetCmykFill)
            {
                HandleSetCmykFill(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayStroke)
            {
                HandleSetGrayStroke(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.SetGrayFill)
            {
                HandleSetGrayFill(graphicsState, doubleOperands);
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // Already copying means any nested BDC also counts toward the depth.
                bool startOutput = outputDepth > 0;
                PdfCosDictionary propertyList = null;

                PdfCosName tag = objectOperands[0] as PdfCosName;
                PdfCosName propertyName = objectOperands[1] as PdfCosName;
                // An inline dictionary operand is not a name, so it yields no property list and
                // cannot start a layer.
                if (propertyName != null)
                {
                    propertyList = FindPropertyInResources(context as PdfCosDictionary, propertyName);
                }
                if (tag.Value == "/OC" && propertyList != null)
                {
                    string name = propertyList.GetStringValue("/Name", "");
                    if (name == layerName)
                    {

                        startOutput = true;
                        // Setup runs only when the layer starts from depth 0. Entering a matching
                        // layer nested inside another copied one just adds depth.
                        if (outputDepth == 0)
                        {
                            PdfTokenWriter.WriteText(outputStream, "\n");

                            // Pops the whole stack into a list with states[0] at the bottom, then
                            // pushes it back in the same order so the stack is left unchanged.
                            int stateCount = this.graphicsState.Count;
                            List<PdfGraphicsState> states = new List<PdfGraphicsState>();
                            while (this.graphicsState.Count > 0)
                            {
                                states.Insert(0, this.graphicsState.Pop());
                            }

                            // Writes every state below the current one, each followed by q. With
                            // three states on the stack, this gives state0 q state1 q, and the
                            // current state is written next.
                            for (int i = 0; i < stateCount - 1; i++)
                            {
                                WriteGraphicsState(outputStream, states[i]);
                                PdfTokenWriter.WriteText(outputStream, "q\n");
                            }

                            for (int i = 0; i < states.Count; i++)
                            {
                                this.graphicsState.Push(states[i]);
                            }

                            WriteGraphicsState(outputStream, graphicsState);

                            // WriteGraphicsState closes its own text object. If the layer begins
                            // inside BT, a new BT is opened and font, rendering mode and text
                            // matrix are restated so the copied text operators work.
                            if (insideText)
                            {

                                PdfTokenWriter.WriteText(outputStream, "BT\n");

                                if (!string.IsNullOrEmpty(graphicsState.FontDictionaryID))
                                {
                                    PdfTokenWriter.WriteText(outputStream, graphicsState.FontDictionaryID + " ");
                                    PdfTokenWriter.WriteNumbers((Stream)outputStream, new[] { graphicsState.FontSize });
                                    PdfTokenWriter.WriteText(outputStream, "Tf\n");
                                }

                                PdfTokenWriter.WriteIntegers(outputStream, new long[] { (int)graphicsState.TextRenderingMode });
                                PdfTokenWriter.WriteText(outputStream, "Tr\n");
                                PdfTokenWriter.WriteNumbers((Stream)outputStream, new[] { graphicsState.Tm.M11, graphicsState.Tm.M12, graphicsState.Tm.M21, graphicsState.Tm.M22, graphicsState.Tm.TX, graphicsState.Tm.TY });
                                PdfTokenWriter.WriteText(outputStream, "Tm\n");
                            }
                        }
                    }
                }
                if (startOutput)
                {
                    // Increments before the generic writer below runs, so the opening BDC itself
                    // is copied.
                    outputDepth++;
                }
                // The property list is collected so the copied BDC's name resolves in the output
                // resources.
                if (outputDepth > 0 && propertyList != null)
                {
                    this.properties[propertyName] = propertyList;
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                // BMC counts only while copying, so that its EMC can be paired with it.
                if (outputDepth > 0)
                {
                    outputDepth++;
                }
            }
            else if (op == PdfContentStreamOperatorType.EndMarkedContent)
            {
                // The final EMC is written here. Because the depth drops to 0 below, the generic
                // writer skips it and it is not written twice.
                if (outputDepth == 1)
                {
                    if (insideText)
                    {
                        // Closes the text object that was opened on entry while inside text.
                        PdfTokenWriter.WriteText(outputStream, "ET\n");
                    }

                    PdfTokenWriter.WriteText(outputStream, "\nEMC\n");

                    // Writes one Q for each state below the top. This matches the q count written
                    // on entry when the stack depth is the same as at the BDC.
                    for (int i = 0; i < this.graphicsState.Count - 1; i++)
                    {
                        PdfTokenWriter.WriteText(outputStream, "Q\n");
                    }
                }
                if (outputDepth > 0)
                {
                    outputDepth--;
                }
            }

            // Copies every operator while inside the layer. BI is excluded because it was written
            // byte by byte above.
            if (outputDepth > 0 && op != PdfContentStreamOperatorType.BeginImage)
            {
                // For SCN and scn, the color components come before the pattern name. Every other
                // operator writes its object operands first and then its numbers.
                if (op == PdfContentStreamOperatorType.SetStrokeColorN || op == PdfContentStreamOperatorType.SetFillColorN)
                {
                    if (doubleOperands[0] > 0)
                    {
                        // doubleOperands[0] is the count and the numbers start at index 1. "1 0 0
                        // 1 50 50 cm" arrives as [6, 1, 0, 0, 1, 50, 50].
                        PdfTokenWriter.WriteNumbers((Stream)outputStream, doubleOperands, 1, (int)doubleOperands[0]);
                    }
                    for (int i = 0; i < objectOperands.Count; i++)
                    {
                        objectOperands[i].WriteObject(cosWriter, 0L);
                        outputStream.WriteByte((byte)(' '));
                    }
                }
                else
                {
                    for (int i = 0; i < objectOperands.Count; i++)
                    {
                        objectOperands[i].WriteObject(cosWriter, 0L);
                        outputStream.WriteByte((byte)(' '));
                    }
                    if (doubleOperands[0] > 0)
                    {
                        PdfTokenWriter.WriteNumbers((Stream)outputStream, doubleOperands, 1, (int)doubleOperands[0]);
                    }
                }

                string opName = PdfContentStreamOperator.ToOpCode(op);
                PdfTokenWriter.WriteText(outputStream, opName + "\n");
            }
        }

        /// <summary>
        /// Writes one saved state as operators: the CTM as cm, line cap, join, width and miter
        /// limit, color spaces and colors, and dash pattern, followed by a BT/ET block for the text
        /// state.
        /// </summary>
        void WriteGraphicsState(Stream stream, PdfGraphicsState state)
        {
            ContentStreamWriter.ConcatenateMatrix(stream, state.CTM.M11, state.CTM.M12, state.CTM.M21, state.CTM.M22, state.CTM.TX, state.CTM.TY);
            ContentStreamWriter.SetLineCap(stream, (int)state.LineCap);
            ContentStreamWriter.SetLineJoin(stream, (int)state.LineJoin);
            ContentStreamWriter.SetLineWidth(stream, state.LineWidth);
            ContentStreamWriter.SetMiterLimit(stream, state.MiterLimit);
            ContentStreamWriter.SetStrokeColorSpace(stream, state.StrokeColorSpaceID);
            // A pattern color is chosen either by the /Pattern name or by the resolved space's
            // type. It is then written with the pattern name through SCN.
            if (state.StrokeColorSpaceID == "/Pattern" || (state.StrokeColorSpace != null && state.StrokeColorSpace.Type== PdfColorSpaceType.Pattern))
            {
                ContentStreamWriter.SetStrokeColorN(stream, state.StrokeColorSpace, state.StrokePatternColorID, state.StrokeColor, 0, state.StrokeColor.Length);
            }
            else
            {
                ContentStreamWriter.SetStrokeColor(stream, state.StrokeColorSpace, state.StrokeColor, 0, state.StrokeColor.Length);
            }
            ContentStreamWriter.SetFillColorSpace(stream, state.FillColorSpaceID);
            if (state.FillColorSpaceID == "/Pattern" || (state.FillColorSpace != null && state.FillColorSpace.Type == PdfColorSpaceType.Pattern))
            {
                ContentStreamWriter.SetFillColorN(stream, state.FillColorSpace, state.FillPatternColorID, state.FillColor, 0, state.FillColor.Length);
            }
            else
            {
                ContentStreamWriter.SetFillColor(stream, state.FillColorSpace, state.FillColor, 0, state.FillColor.Length);
            }
            ContentStreamWriter.SetDashPattern(stream, state.DashPattern, state.DashPhase);


            // Tf and Tr are text state parameters that last beyond ET, so setting them inside this
            // block carries them into later text.
            PdfTokenWriter.WriteText(stream, "BT\n");

            if (!string.IsNullOrEmpty(state.FontDictionaryID))
            {
                PdfTokenWriter.WriteText(stream, state.FontDictionaryID + " ");
                PdfTokenWriter.WriteNumbers(stream, new[] { state.FontSize });
                PdfTokenWriter.WriteText(stream, "Tf\n");
            }

            PdfTokenWriter.WriteIntegers(stream, new long[] { (int)state.TextRenderingMode });
            PdfTokenWriter.WriteText(stream, "Tr\n");
            PdfTokenWriter.WriteNumbers(stream, new[] { state.Tm.M11, state.Tm.M12, state.Tm.M21, state.Tm.M22, state.Tm.TX, state.Tm.TY });
            PdfTokenWriter.WriteText(stream, "Tm\n");

            PdfTokenWriter.WriteText(stream, "ET\n");
        }
    }
}
