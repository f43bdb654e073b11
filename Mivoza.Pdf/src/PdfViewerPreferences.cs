using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represents the PdfViewerPreferences class.
    /// </summary>
    public class PdfViewerPreferences
    {
        #region Fields

        private PdfCosDictionary dictionary;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the PdfViewerPreferences class.
        /// </summary>
        public PdfViewerPreferences()
           : this(new PdfCosDictionary())
        {
        }

        internal PdfViewerPreferences(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets Cos dictionary representing viewer preferences.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return this.dictionary;
            }
        }

        /// <summary>
        /// Gets or sets the HideToolbar preference.
        /// A flag specifying whether to hide the viewer application’s tool bars when the document is active.
        /// </summary>
        public bool HideToolbar
        {
            get
            {
                return this.dictionary.GetKeyValueAsBool(PdfNames.HideToolbar, false);
            }

            set
            {
                this.dictionary[PdfNames.HideToolbar] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the HideMenubar preference.
        /// A flag specifying whether to hide the viewer application’s menu bar when the document is active.
        /// </summary>
        public bool HideMenubar
        {
            get
            {
                return this.dictionary.GetKeyValueAsBool(PdfNames.HideMenubar, false);
            }

            set
            {
                this.dictionary[PdfNames.HideMenubar] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the HideWindowUI preference.
        /// A flag specifying whether to hide user interface elements in the document’s window (such as scroll bars and navigation controls), leaving only the document’s contents displayed.
        /// </summary>
        public bool HideWindowUI
        {
            get
            {
                return this.dictionary.GetKeyValueAsBool(PdfNames.HideWindowUI, false);
            }

            set
            {
                this.dictionary[PdfNames.HideWindowUI] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the FitWindow preference.
        /// A flag specifying whether to resize the document’s window to fit the size of the first displayed page.
        /// </summary>
        public bool FitWindow
        {
            get
            {
                return this.dictionary.GetKeyValueAsBool(PdfNames.FitWindow, false);
            }

            set
            {
                this.dictionary[PdfNames.FitWindow] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the CenterWindow preference.
        /// A flag specifying whether to position the document’s window in the center of the screen.
        /// </summary>
        public bool CenterWindow
        {
            get
            {
                return this.dictionary.GetKeyValueAsBool(PdfNames.CenterWindow, false);
            }

            set
            {
                this.dictionary[PdfNames.CenterWindow] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the DisplayDocumentTitle preference.
        /// A flag specifying whether the window’s title bar should display the document title taken from the Title entry of the document information dictionary.
        /// If false, the title bar should instead display the name of the PDF file containing the document.
        /// </summary>
        public bool DisplayDocumentTitle
        {
            get
            {
                return this.dictionary.GetKeyValueAsBool(PdfNames.DisplayDocTitle, false);
            }

            set
            {
                this.dictionary[PdfNames.DisplayDocTitle] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the NonFullScreenPageMode preference.
        /// The document’s page mode, specifying how to display the document on exiting full-screen mode.
        /// </summary>
        public PdfDisplayMode NonFullScreenPageMode
        {
            get
            {
                PdfDisplayMode result = PdfDisplayMode.UseNone;
                // Unrecognized names fall through and read as UseNone, same as a missing entry.
                string value = this.dictionary.GetKeyValueAsString(PdfNames.NonFullScreenPageMode, "/UseNone");
                if (value == "/UseNone")
                {
                    result = PdfDisplayMode.UseNone;
                }
                else if (value == "/UseOutlines")
                {
                    result = PdfDisplayMode.UseOutlines;
                }
                else if (value == "/UseThumbs")
                {
                    result = PdfDisplayMode.UseThumbs;
                }
                else if (value == "/FullScreen")
                {
                    result = PdfDisplayMode.FullScreen;
                }
                else if (value == "/UseOC")
                {
                    result = PdfDisplayMode.UseOC;
                }
                else if (value == "/UseAttachments")
                {
                    result = PdfDisplayMode.UseAttachments;
                }

                return result;
            }

            set
            {
                // Writes only when the value differs; since a missing entry reads as UseNone,
                // setting UseNone on a dictionary without the entry adds nothing.
                if (this.NonFullScreenPageMode != value)
                {
                    // The stored name is the enum member name with a leading slash, so enum member
                    // names must match the PDF names exactly, for example UseOutlines becomes
                    // /UseOutlines.
                    this.dictionary[PdfNames.NonFullScreenPageMode] = new PdfCosName(@"/" + value.ToString());
                }
            }
        }

        /// <summary>
        /// Gets or sets the PrintScaling preference.
        /// The page scaling option to be selected when a print dialog is displayed for this document.
        /// Default is AppDefault.
        /// </summary>
        public PdfPrintScaling PrintScaling
        {
            get
            {
                PdfPrintScaling result = PdfPrintScaling.AppDefault;
                // Any name other than /None, including a missing entry, reads as AppDefault.
                string value = this.dictionary.GetKeyValueAsString(PdfNames.PrintScaling, "/AppDefault");
                if (value == "/AppDefault")
                {
                    result = PdfPrintScaling.AppDefault;
                }
                else if (value == "/None")
                {
                    result = PdfPrintScaling.None;
                }

                return result;
            }

            set
            {
                // As with page mode, setting AppDefault when the entry is absent writes nothing.
                if (this.PrintScaling != value)
                {
                    this.dictionary[PdfNames.PrintScaling] = new PdfCosName(@"/" + value.ToString());
                }
            }
        }

        /// <summary>
        /// Gets or sets the DuplexPrinting preference. 
        /// The paper handling option to use when printing the file.
        /// Returns None if no preference is specified.
        /// </summary>
        public PdfDuplexPrinting DuplexPrinting
        {
            get
            {
                PdfDuplexPrinting result = PdfDuplexPrinting.None;
                // A missing Duplex entry reads as None, the value meaning no preference.
                string value = this.dictionary.GetKeyValueAsString(PdfNames.Duplex, "/None");
                if (value == "/None")
                {
                    result = PdfDuplexPrinting.None;
                }
                else if (value == "/Simplex")
                {
                    result = PdfDuplexPrinting.Simplex;
                }
                else if (value == "/DuplexFlipLongEdge")
                {
                    result = PdfDuplexPrinting.DuplexFlipLongEdge;
                }
                else if (value == "/DuplexFlipShortEdge")
                {
                    result = PdfDuplexPrinting.DuplexFlipShortEdge;
                }

                return result;
            }

            set
            {
                if (this.DuplexPrinting != value)
                {
                    // None is represented by removing the entry, not by writing a /None name.
                    if (value == PdfDuplexPrinting.None)
                    {
                        this.dictionary[PdfNames.Duplex] = null;
                    }
                    else
                    {
                        // Other values are written as their enum member name with a leading slash,
                        // for example /DuplexFlipLongEdge.
                        this.dictionary[PdfNames.Duplex] = new PdfCosName(@"/" + value.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the PickTrayByPdfSize preference.
        /// A flag specifying whether the PDF page size should be used to select the input paper tray when printing this document.
        /// Default is false.
        /// </summary>
        public bool PickTrayByPdfSize
        {
            get
            {
                return this.dictionary.GetKeyValueAsBool(PdfNames.PickTrayByPDFSize, false);
            }

            set
            {
                this.dictionary[PdfNames.PickTrayByPDFSize] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets the PrintPageRange preference.
        /// The page numbers used to initialize the print dialog box when the document is printed.
        /// The array must have an even number of elements. Setting null removes the preference.
        /// </summary>
        public int[] PrintPageRange
        {
            get
            {
                int[] result = null;
                PdfCosArray value = this.dictionary[PdfNames.PrintPageRange] as PdfCosArray;
                if (value != null)
                {
                    // Returns null when the entry is absent, so callers must distinguish null from
                    // an empty array.
                    result = value.ToIntArray();
                }

                return result;
            }

            set
            {
                if (value == null)
                {
                    // Null removes the entry, so a later read returns null.
                    this.dictionary[PdfNames.PrintPageRange] = null;
                }
                else
                {
                    // Values are pairs of page numbers, so an odd length is rejected; {1, 3, 5, 5}
                    // is two ranges.
                    if (value.Length % 2 == 1)
                    {
                        throw new System.ArgumentException("PrintPageRange array must have an even number of elements.");
                    }

                    this.dictionary[PdfNames.PrintPageRange] = new PdfCosArray(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the NumberOfCopies preference.
        /// The number of copies to be printed when the print dialog/prompt is displayed.
        /// </summary>
        public int NumberOfCopies
        {
            get
            {
                // A missing NumCopies entry reads as 1.
                return this.dictionary.GetIntValue("/NumCopies", 1);
            }

            set
            {
                // Stored as given, with no range check, unlike Level which clamps negatives.
                this.dictionary[PdfNames.NumCopies] = new PdfCosNumber(value);
            }
        }
        #endregion
    }
}
