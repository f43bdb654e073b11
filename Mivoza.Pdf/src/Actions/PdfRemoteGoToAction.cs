using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using System;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// The class represents PdfRemoteGoTo action.
    /// </summary>
    public class PdfRemoteGoToAction : PdfAction
    {
        string destinationName;
        PdfPageNumberDestination destination;

        /// <summary>
        /// Creates blank PdfRemoteGoToAction.
        /// </summary>
        public PdfRemoteGoToAction()
        {
            CosAction[PdfNames.S] = PdfNames.GoToR;
        }

        internal PdfRemoteGoToAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            // Any /D array is read as a page-number destination, because a remote document has no
            // local page objects.
            PdfCosArray destArray = cosAction[PdfNames.D] as PdfCosArray;
            if (destArray != null)
            {
                destination = new PdfPageNumberDestination(destArray);
            }
            else
            {
                // A string /D is kept only as text. A name-typed /D is ignored.
                PdfCosString destString = cosAction[PdfNames.D] as PdfCosString;
                if (destString != null)
                {
                    destinationName = destString.Value;
                }
            }
        }

        /// <summary>
        /// Read-only access to the destination name that was loaded. No setter writes a named
        /// remote destination.
        /// </summary>
        internal string DestinationName
        {
            get { return destinationName; }
        }


        /// <summary>
        /// Gets or set PdfPageNumberDestination to go to. Destination page represents page number in the remote document.
        /// </summary>
        public PdfPageNumberDestination Destination
        {
            get { return destination; }
            set
            {
                // Reassigning the same instance writes nothing.
                if (!ReferenceEquals(destination, value))
                {
                    destination = value;
                    if (destination == null)
                    {
                        CosAction[PdfNames.D] = null;
                    }
                    else
                    {
                        CosAction[PdfNames.D] = destination.DestinationArray;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets remote document file name.
        /// </summary>
        public string FileName
        {
            get
            {
                string fileName = "";

                // A file specification dictionary is read from /F first and then /UF. Otherwise /F
                // is read as a plain string.
                PdfCosDictionary fileSpec = CosAction[PdfNames.F] as PdfCosDictionary;
                if (fileSpec != null)
                {
                    fileName = fileSpec.GetStringValue("/F", "");
                    if (fileName == "")
                    {
                        fileName = fileSpec.GetStringValue("/UF", "");
                    }
                }
                else
                {
                    fileName = CosAction.GetStringValue("/F", "");
                }

                return fileName;
            }
            // Unlike PdfLaunchAction, this setter writes only the file specification and does not
            // write /UF or /Win.
            set
            {
                // A plain string /F is replaced by a new file specification dictionary.
                PdfCosDictionary fileSpec = CosAction[PdfNames.F] as PdfCosDictionary;
                if (fileSpec == null)
                {
                    fileSpec = new PdfCosDictionary();
                    fileSpec[PdfNames.Type] = PdfNames.Filespec;
                    CosAction[PdfNames.F] = fileSpec;
                }

                fileSpec[PdfNames.F] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets a flag specifying whether to open the destination document in a new window. 
        /// If this flag is false, the destination document will replace manner, opening the document in the same window.
        /// </summary>
        public bool NewWindow
        {
            // A missing /NewWindow reads as false.
            get { return CosAction.GetBoolValue("/NewWindow", false); }
            set { CosAction[PdfNames.NewWindow] = new PdfCosBoolean(value); }
        }
    }
}
