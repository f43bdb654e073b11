using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Pcl;


namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an imported page content as a form XObject, configured and ready to use with any Mivoza.Pdf document.
    /// </summary>
    public class PdfPageContent : PdfFormXObject
    {
        internal PdfPageContent(PdfCosDictionary activeValues)
            : base(new PdfCosStream())
        {
            //create the content using a unique name
            string uniqueFileName = Guid.NewGuid().ToString("N").ToUpper();
            ContentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
            ContentStreamContainer[PdfNames.Name] = new PdfCosName("/PageContent_" + uniqueFileName);

            //configure the content
            LoadFromPage(activeValues);
        }

        /// <summary>
        /// Builds the form from a page dictionary: content streams, bounding box, resources,
        /// rotation matrix and the visible size.
        /// </summary>
        private void LoadFromPage(PdfCosDictionary activeValues)
        {

            PdfCosArray quoteText = null;
            // Contents may be one stream, an array of streams, or absent; all three are brought to
            // an array form.
            var completeRemoval = activeValues[PdfNames.Contents] as PdfCosStream;
            if (completeRemoval == null)
            {
                quoteText = activeValues[PdfNames.Contents] as PdfCosArray;
                if (quoteText == null)
                {
                    quoteText = new PdfCosArray();
                }
            }
            else
            {
                quoteText = new PdfCosArray();
                quoteText.Add(completeRemoval);
            }


            //determine the source page media box
            PdfCosArray mediaBox = activeValues[PdfNames.MediaBox] as PdfCosArray;
            //determine the source page crop box
            PdfCosArray cropBox = activeValues[PdfNames.CropBox] as PdfCosArray;
            // With no crop box the media box stands in, so later reads of the four corners rely on
            // one of them being present.
            if (cropBox == null)
            {
                cropBox = mediaBox;
            }

            //configure all dictionary entries
            PdfCosStream internalContentStreamContainer = ContentStreamContainer as PdfCosStream;
            internalContentStreamContainer[PdfNames.Type] = PdfNames.XObject;
            internalContentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
            internalContentStreamContainer[PdfNames.BBox] = cropBox;

            //configure the Content
            if (quoteText.Length > 1)
            {
                //merge the streams if contents is an array of streams
                internalContentStreamContainer.InternalStream = new PdfBlockStream();

                for (int i = 0; i < quoteText.Length; i++)
                {
                    // Every element of a contents array is expected to be a stream; any other
                    // entry makes this null.
                    completeRemoval = quoteText[i] as PdfCosStream;
                    //decode all streams from this array and store it
                    completeRemoval.DecodedStream.WriteTo(internalContentStreamContainer.InternalStream);
                    //all PDF written as ASCII, this write just whitespace character, 
                    //insures independence form filters such as ASCIIHex 
                    internalContentStreamContainer.InternalStream.WriteByte((byte)Characters.Space);
                }

                //encode the stream by appling the Flate filter
                internalContentStreamContainer.InternalStream = StreamFilters.FlateEncode(internalContentStreamContainer.InternalStream);
                internalContentStreamContainer[PdfNames.Filter] = PdfNames.FlateDecode;
            }
            else if (quoteText.Length == 1)
            {
                //use the first stream dictionary any raw encoded data
                internalContentStreamContainer.InternalStream = (quoteText[0] as PdfCosStream).InternalStream;
                internalContentStreamContainer[PdfNames.Filter] = (quoteText[0] as PdfCosStream)[PdfNames.Filter];
            }
            else
            {
                //no contents, use an empty stream
                internalContentStreamContainer.InternalStream = new PdfBlockStream();
            }

            //configure the resources
            PdfCosDictionary pageContentResources = activeValues[PdfNames.Resources] as PdfCosDictionary;
            if (pageContentResources != null)
            {
                // Resources are shared by reference with the source page, so fonts and images
                // named in the content still resolve.
                internalContentStreamContainer[PdfNames.Resources] = pageContentResources;
            }

            //calculate the transformation matrix
            double x1 = cropBox.GetElementAsNumber(0);
            double y1 = cropBox.GetElementAsNumber(1);
            double x2 = cropBox.GetElementAsNumber(2);
            double y2 = cropBox.GetElementAsNumber(3);
            double[] viewBox = new double[4];
            double[] quoteDevice = null;

            viewBox[0] = x1;
            viewBox[1] = y1;
            viewBox[2] = x2;
            viewBox[3] = y2;

            // Rotate is brought into the range 0 to 359; values that are not a multiple of 90 match
            // no case, which leaves the matrix null and the source size entries unset.
            int settingsRotate = activeValues.GetIntValue("/Rotate", 0);
            settingsRotate = ((settingsRotate % 360) + 360) % 360;

            switch (settingsRotate)
            {
                case -90:
                case 270:
                    //source page width, swapped because of the rotate
                    internalContentStreamContainer["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(y2 - y1));
                    //source page height, swapped because of the rotate
                    internalContentStreamContainer["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(x2 - x1));
                    // The matrix turns the page content a quarter turn so it stands upright; with
                    // crop box 0 0 612 792 it is 0 1 -1 0 792 0, mapping point (612,0) to
                    // (792,612).
                    quoteDevice = new double[] { 0, 1, -1, 0, y2, -x1 };
                    break;

                case 90:
                    //source page width, swapped because of the rotate
                    internalContentStreamContainer["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(y2 - y1));
                    //source page height, swapped because of the rotate
                    internalContentStreamContainer["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(x2 - x1));
                    // Here the turn goes the other way; with crop box 0 0 612 792 it is 0 -1 1 0 0
                    // 612, mapping point (0,0) to (0,612).
                    quoteDevice = new double[] { 0, -1, 1, 0, -y1, x2 };
                    break;
                case 180:
                    //source page width, via the width of the crop box, because of the rotation
                    internalContentStreamContainer["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(x2 - x1));
                    //source page height, via the height of the crop box, because of the rotation
                    internalContentStreamContainer["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(y2 - y1));
                    // A half turn about the crop box; with crop box 0 0 612 792 it maps (612,792)
                    // back to (0,0).
                    quoteDevice = new double[] { -1, 0, 0, -1, x2, y2 };
                    break;
                case 0:
                    //source page width, via the width of the crop box
                    internalContentStreamContainer["/XFSPDF:SourceWidth"] = new PdfCosNumber(Math.Abs(x2 - x1));
                    //source page height, via the height of the crop box
                    internalContentStreamContainer["/XFSPDF:SourceHeight"] = new PdfCosNumber(Math.Abs(y2 - y1));
                    // No rotation, only a shift that moves the crop box corner (x1,y1) to the
                    // origin.
                    quoteDevice = new double[] { 1, 0, 0, 1, -x1, -y1 };
                    break;
            }
            // The bounding box is replaced by a fresh array holding the crop box numbers, not the
            // shared source array assigned earlier.
            internalContentStreamContainer[PdfNames.BBox] = new PdfCosArray(viewBox);
            internalContentStreamContainer[PdfNames.Matrix] = new PdfCosArray(quoteDevice);
        }

        /// <summary>
        /// Gets the width of the page in device units.
        /// </summary>
        public override double Width
        {
            get
            {
                // Returns the crop box width stored during configuration, already swapped for
                // quarter turns, or 0 if it was never set.
                return this.contentStreamContainer.GetNumberValue("/XFSPDF:SourceWidth", 0);
            }
        }

        /// <summary>
        /// Gets the heighth of the page in device units.
        /// </summary>
        public override double Height
        {
            get
            {
                // Returns the crop box height stored during configuration, already swapped for
                // quarter turns, or 0 if it was never set.
                return this.contentStreamContainer.GetNumberValue("/XFSPDF:SourceHeight", 0);
            }
        }
    }
}
