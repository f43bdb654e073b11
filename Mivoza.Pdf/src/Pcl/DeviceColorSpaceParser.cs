/*
 * Detects whether a content stream uses the DeviceRGB, DeviceCMYK or DeviceGray color spaces,
 * either by naming them with the color space operators or by using the RGB, CMYK and gray color
 * operators. Form XObjects painted by the XObject operator are parsed by a child parser, and the
 * child's results are OR-ed into this parser's results. Inline image data is skipped byte by byte
 * up to its end marker, so image bytes are never read as operators. A flag only ever changes from
 * false to true, so the results build up across all nested streams.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Represents content parser that detects the device color spaces used in content streams.
    /// </summary>
    internal class DeviceColorSpaceParser : PdfContentParser
    {
        private bool usesDeviceRgb;
        private bool usesDeviceCmyk;
        private bool usesDeviceGray;
        /// <summary>
        /// Holds the form XObjects on the current nesting path. Child parsers share this set by
        /// reference, so a form that paints itself, directly or through other forms, is not entered
        /// again. Each form is removed once its parse ends, so the same form can still be parsed
        /// when a later, separate operator paints it.
        /// </summary>
        private HashSet<object> activeForms = new HashSet<object>();
        /// <summary>
        /// Initialize new instance of DeviceColorSpaceParser class.
        /// </summary>
        internal DeviceColorSpaceParser()
        {
        }
        /// <summary>
        /// Gets value indicating whether device RGB color space is used in content streams.
        /// </summary>
        internal bool UsesDeviceRgb
        {
            get
            {
                return this.usesDeviceRgb;
            }
        }
        /// <summary>
        /// Gets value indicating whether device CMYK color space is used in content streams.
        /// </summary>
        internal bool UsesDeviceCmyk
        {
            get
            {
                return this.usesDeviceCmyk;
            }
        }
        /// <summary>
        /// Gets value indicating whether device gray color space is used in content streams.
        /// </summary>
        internal bool UsesDeviceGray
        {
            get
            {
                return this.usesDeviceGray;
            }
        }
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                PdfCosName name = objectOperands[0] as PdfCosName;
                var xobj = FindXObjectInResources(this.context as PdfCosDictionary, name);
                if (xobj != null)
                {
                    string subtype = xobj.GetStringValue("/Subtype", "");
                    // Add returns false when this form is already being parsed further up the
                    // path, which breaks a cycle instead of recursing forever.
                    if (subtype == "/Form" && this.activeForms.Add(xobj))
                    {
                        DeviceColorSpaceParser parser = new DeviceColorSpaceParser();
                        parser.activeForms = this.activeForms;

                        // Links the form to the current context through its Parent entry only
                        // while the nested parse runs. The entry is set back to null right after
                        // the parse returns.
                        xobj[PdfNames.Parent] = context as PdfCosDictionary;

                        parser.Context = xobj;
                        parser.ParseContent(xobj.DecodedStream, false, true);

                        xobj[PdfNames.Parent] = null;
                        this.activeForms.Remove(xobj);
                        // The child starts with all flags false, so OR-ing its flags in only adds
                        // the spaces found inside the form.
                        this.usesDeviceRgb = this.usesDeviceRgb || parser.UsesDeviceRgb;
                        this.usesDeviceCmyk = this.usesDeviceCmyk || parser.UsesDeviceCmyk;
                        this.usesDeviceGray = this.usesDeviceGray || parser.UsesDeviceGray;
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // Skip inline image stream processing:

                // Skip all the data up to "EI":
                this.objectParser.ParseDictionary(this.workBuffer, 0, 0);

                // The dictionary parse stops after the data marker. A CR directly followed by LF
                // is read as one line end, so the LF is not treated as image data.
                int data = this.objectParser.Stream.ReadByte();

                if (data == 13 && this.objectParser.Stream.Peek() == 10)
                {
                    data = this.objectParser.Stream.ReadByte();
                }

                int prev = 0;

                while (data != -1)
                {
                    // EI counts as the end of the image only when it is followed by white space
                    // and preceded by white space or '>'. For example, the bytes "\nEI " end the
                    // loop, while "aEI " does not.
                    if (data == 'E')
                    {
                        data = this.objectParser.Stream.ReadByte();

                        if (data == 'I')
                        {
                            if (PdfSyntaxHelper.IsWhiteSpace(this.objectParser.Stream.Peek()))
                            {
                                if (PdfSyntaxHelper.IsWhiteSpace(prev) || prev == '>')
                                {
                                    break; // data found! 
                                }
                                else if (prev == '~')
                                {
                                    // When the byte before EI is '~', the method returns at once.
                                    // This has the same effect as the break, because nothing
                                    // follows the loop.
                                    return;
                                }
                            }
                        }
                    }

                    // prev keeps the byte read before the next candidate 'E' for the check above.
                    prev = data;

                    // skip:

                    data = this.objectParser.Stream.ReadByte();
                }
            }
            else if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
            {
                PdfCosName cs = objectOperands[0] as PdfCosName;

                // Names are compared with their leading slash. A color space resource name, such
                // as "/CS0", leaves all three flags unchanged.
                this.usesDeviceRgb = this.usesDeviceRgb || cs.Value == "/DeviceRGB";
                this.usesDeviceCmyk = this.usesDeviceCmyk || cs.Value == "/DeviceCMYK";
                this.usesDeviceGray = this.usesDeviceGray || cs.Value == "/DeviceGray";
            }
            else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
            {
                PdfCosName cs = objectOperands[0] as PdfCosName;

                this.usesDeviceRgb = this.usesDeviceRgb || cs.Value == "/DeviceRGB";
                this.usesDeviceCmyk = this.usesDeviceCmyk || cs.Value == "/DeviceCMYK";
                this.usesDeviceGray = this.usesDeviceGray || cs.Value == "/DeviceGray";
            }
            else if (op == PdfContentStreamOperatorType.SetRgbStroke || op == PdfContentStreamOperatorType.SetRgbFill)
            {
                // These operators set DeviceRGB directly, so no color space operator appears
                // before them in the stream.
                this.usesDeviceRgb = true;
            }
            else if (op == PdfContentStreamOperatorType.SetCmykStroke || op == PdfContentStreamOperatorType.SetCmykFill)
            {
                this.usesDeviceCmyk = true;
            }
            else if (op == PdfContentStreamOperatorType.SetGrayStroke || op == PdfContentStreamOperatorType.SetGrayFill)
            {
                this.usesDeviceGray = true;
            }
        }
    }
}
