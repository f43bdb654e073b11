/*
 * Walks a content stream and collects the images it draws, both image XObjects and inline images,
 * into Images. HandleOperator tracks the graphics state stack and the current transformation
 * matrix, so each image's corners are the unit square mapped through the CTM at the moment it is
 * drawn. Form XObjects are parsed recursively by a child parser that starts from the current state
 * and shares the list of open forms. The child's images are appended afterwards. DecodeImageData
 * chooses between fully decoded images and light records that keep a reference to the source
 * XObject.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Pcl
{
    internal class ImageExtractionParser: PdfContentParser
    {
        /// <summary>
        /// When true, image XObjects go through PdfImageDecoder; when false, only their attributes
        /// and the XObject are recorded. The value is also passed to HandleInlineImage and to child
        /// parsers.
        /// </summary>
        private bool decodeImageData;
        private List<PdfVisualImage> images;
        /// <summary>
        /// Form XObjects being parsed along the current nesting chain. Child parsers share this
        /// same list, so a form that draws itself, directly or through other forms, is skipped
        /// instead of recursing without end.
        /// </summary>
        private List<PdfCosStream> openForms = new List<PdfCosStream>();
        internal ImageExtractionParser()
            : base()
        {
            images = new List<PdfVisualImage>();
        }

        /// <summary>
        /// Starts from the given graphics state; form XObjects use this so their content inherits
        /// the caller's drawing state.
        /// </summary>
        internal ImageExtractionParser(PdfGraphicsState activeValues):
            base(activeValues)
        {
            images = new List<PdfVisualImage>();
        }

        internal bool DecodeImageData
        {
            get { return decodeImageData; }
            set { decodeImageData = value; }
        }

        internal List<PdfVisualImage> Images
        {
            get { return images; }
        }

        /// <summary>
        /// Acts only on the q, Q, cm, Do and BI operators. Every other operator is ignored, so text
        /// and path state are not tracked.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {

            if (op == PdfContentStreamOperatorType.SaveGraphicsState)
            {
                // q pushes a copy of the top state, so changes made before the matching Q do not
                // leak into the outer state.
                PdfGraphicsState gState = graphicsState.Peek();
                graphicsState.Push(new PdfGraphicsState(gState));
                return;
            }

            if (op == PdfContentStreamOperatorType.RestoreGraphicsState)
            {
                this.graphicsState.Pop();
                return;
            }

            if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
            {
                PdfMatrix m = new PdfMatrix(doubleOperands[1], doubleOperands[2], doubleOperands[3], doubleOperands[4], doubleOperands[5], doubleOperands[6]);
                PdfGraphicsState gState = graphicsState.Peek();

                // Multiplies into the top state's CTM in place, so the change is undone by the
                // next Q.
                gState.CTM.Multiply(m);
                return;
            }

            if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                PdfCosName xobjectName = objectOperands[0] as PdfCosName;
                // The name is looked up in the resources of the current context dictionary.
                PdfCosStream xobject = FindXObjectInResources(context as PdfCosDictionary, xobjectName);
                if (xobject != null)
                {
                    PdfGraphicsState state = graphicsState.Peek();
                    string xobjectSubType = xobject.GetStringValue("/Subtype", "");

                    if (xobjectSubType == "/Image")
                    {
                        PdfVisualImage image;
                        if (this.decodeImageData)
                            image = PdfImageDecoder.Decode(xobject, false, true, null);
                        else
                        {
                            // Without decoding, the record keeps only bit depth, color space, mask
                            // flag and the XObject itself; a missing /BitsPerComponent reads as 0.
                            image = new PdfVisualImage();
                            image.BitsPerComponent = xobject.GetIntValue(PdfNames.BitsPerComponent, 0);
                            PdfCosObject cs = xobject[PdfNames.ColorSpace];
                            if (cs != null)
                                image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(cs);
                            image.IsImageMask = xobject.GetKeyValueAsBool(PdfNames.ImageMask, false);
                            image.ImageXObject = xobject;
                        }
                        image.ImageID = xobjectName.Value;
                        // The unit square mapped by the CTM gives where the image lands. With a
                        // scale of 200 by 100 and an offset of (50, 60), the corners are (50,60),
                        // (250,60), (250,160) and (50,160).
                        PdfPoint[] points = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
                        state.CTM.TransformPoints(points);
                        image.ImageCorners = points;
                        image.Width = xobject.GetIntValue("/Width", 0);
                        image.Height = xobject.GetIntValue("/Height", 0);
                        // Dots per inch are pixels times 72 over the display size. For example,
                        // 300 pixels over a width of 216 gives 100. A zero display size leaves the
                        // value unset instead of dividing by zero.
                        if (image.DisplayWidth != 0)
                            image.DpiX = image.Width * 72 / image.DisplayWidth;
                        if (image.DisplayHeight != 0)
                            image.DpiY = image.Height * 72 / image.DisplayHeight;
                        images.Add(image);
                    }
                    else if (xobjectSubType == "/Form" && !openForms.Contains(xobject))
                    {
                        // A form's /Matrix is applied to a copy of the state, leaving the caller's
                        // state unchanged; without /Matrix the current state is passed as it is.
                        PdfCosArray matr = xobject[PdfNames.Matrix] as PdfCosArray;
                        if (matr != null)
                        {
                            PdfMatrix xobjectMatrix = new PdfMatrix(matr.ToDoubleArray());
                            state = new PdfGraphicsState(state);
                            state.CTM.Multiply(xobjectMatrix);
                        }

                        ImageExtractionParser factory = new ImageExtractionParser(state);
                        // /Parent points to the current context only while the nested parse runs,
                        // and is set back to null afterwards.
                        xobject[PdfNames.Parent] = context as PdfCosDictionary;
                        factory.Context = xobject;
                        factory.DecodeImageData = decodeImageData;
                        factory.openForms = openForms;
                        // The form is pushed before parsing and popped in finally, so the shared
                        // list stays balanced even if parsing throws.
                        openForms.Add(xobject);
                        try
                        {
                            factory.ParseContent(xobject.DecodedStream, false, true);
                        }
                        finally
                        {
                            openForms.RemoveAt(openForms.Count - 1);
                        }
                        xobject[PdfNames.Parent] = null;
                        // Images found inside the form follow the ones found so far, in the order
                        // the child found them.
                        for (int i = 0; i < factory.Images.Count; i++)
                            images.Add(factory.Images[i]);
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // For BI, the inline image dictionary is parsed from the work buffer.
                PdfCosDictionary imageParameters = this.objectParser.ParseDictionary(this.workBuffer, 0, 0);

                PdfVisualImage image = new PdfVisualImage();
                // Inline images have no resource name, so ImageID stays null.
                image.ImageID = null;
                PdfPoint[] points = new PdfPoint[] { new PdfPoint(0, 0), new PdfPoint(1, 0), new PdfPoint(1, 1), new PdfPoint(0, 1) };
                PdfGraphicsState gState = graphicsState.Peek();
                gState.CTM.TransformPoints(points);
                image.ImageCorners = points;
                image.Width = imageParameters.GetIntValue("/Width", 0);
                // Inline images may use abbreviated keys, so /W and /H are tried when the full
                // names read as 0.
                if (image.Width == 0)
                    image.Width = imageParameters.GetIntValue("/W", 0);
                image.Height = imageParameters.GetIntValue("/Height", 0);
                if (image.Height == 0)
                    image.Height = imageParameters.GetIntValue("/H", 0);
                if (image.DisplayWidth != 0)
                    image.DpiX = image.Width * 72 / image.DisplayWidth;
                if (image.DisplayHeight != 0)
                    image.DpiY = image.Height * 72 / image.DisplayHeight;

                // Consumes the single whitespace byte after ID, plus the LF of a CR LF pair, so
                // the inline data is read from its first byte.
                int stopByte = this.objectParser.Stream.ReadByte();
                if (stopByte == 0x0D && this.objectParser.Stream.Peek() == 0x0A)
                    stopByte = this.objectParser.Stream.ReadByte();
                PdfVisualImage imageStub = HandleInlineImage(new PdfContentStreamContainer(context as PdfCosDictionaryContainer), imageParameters, decodeImageData);
                // When HandleInlineImage returns an image, its stream, color space and bit depth
                // are used. Otherwise they come from the dictionary, full key first and
                // abbreviation second.
                if (imageStub != null)
                {
                    image.ImageStream = imageStub.ImageStream;
                    image.ColorSpace = imageStub.ColorSpace;
                    image.BitsPerComponent = imageStub.BitsPerComponent;
                }
                else
                {
                    PdfCosObject cs = imageParameters[PdfNames.ColorSpace];
                    if (cs == null)
                        cs = imageParameters["/CS"];
                    if (cs != null)
                        image.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(cs);
                    image.BitsPerComponent = imageParameters.GetIntValue(PdfNames.BitsPerComponent, 0);
                    if (image.BitsPerComponent == 0)
                        image.BitsPerComponent = imageParameters.GetIntValue("/BPC", 0);
                }
                this.images.Add(image);
            }
        }    
    }
}
