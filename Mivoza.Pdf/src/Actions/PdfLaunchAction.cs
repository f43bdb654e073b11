using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using System;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// The class represents PdfLaunchAction that launches an application or a document.
    /// </summary>
    public class PdfLaunchAction : PdfAction
    {
        /// <summary>
        /// Creates blank PdfLaunchAction.
        /// </summary>
        public PdfLaunchAction()
        {
            CosAction[PdfNames.S] = PdfNames.Launch;
        }

        internal PdfLaunchAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {

        }

        /// <summary>
        /// Gets or sets the file name of the application or document to launch.
        /// </summary>
        public string FileName
        {
            get
            {
                string fileName = "";

                // The file name is read from /Win /F first. If that is empty, it comes from the /F
                // file specification dictionary. If /F is not a dictionary, /F is read directly as
                // a string.
                PdfCosDictionary win = CosAction[PdfNames.Win] as PdfCosDictionary;
                if (win != null)
                {
                    fileName = win.GetStringValue("/F", "");
                }

                // An empty /Win /F counts as missing, so the name falls back to /F.
                if (fileName == "")
                {
                    PdfCosDictionary fileSpec = CosAction[PdfNames.F] as PdfCosDictionary;
                    if (fileSpec != null)
                    {
                        fileName = fileSpec.GetStringValue("/F", "");
                    }
                    else
                    {
                        fileName = CosAction.GetStringValue("/F", "");
                    }
                }

                return fileName;
            }
            // Writes the same value to both /F and /Win /F so that readers of either location see
            // it.
            set
            {
                // A plain string /F is not a dictionary, so it is replaced with a new file
                // specification.
                PdfCosDictionary fileSpec = CosAction[PdfNames.F] as PdfCosDictionary;
                if (fileSpec == null)
                {
                    fileSpec = new PdfCosDictionary();
                    fileSpec[PdfNames.Type] = PdfNames.Filespec;
                    CosAction[PdfNames.F] = fileSpec;
                }

                fileSpec[PdfNames.F] = new PdfCosString(value);

                PdfCosDictionary win = CosAction[PdfNames.Win] as PdfCosDictionary;
                if (win == null)
                {
                    win = new PdfCosDictionary();
                    CosAction[PdfNames.Win] = win;
                }

                win[PdfNames.F] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets a parameter string to be passed to the launched application.
        /// </summary>
        public string Parameters
        {
            // Parameters exist only under /Win. Without /Win, the getter returns an empty string.
            get
            {
                string parametersString = "";

                PdfCosDictionary win = CosAction[PdfNames.Win] as PdfCosDictionary;
                if (win != null)
                {
                    parametersString = win.GetStringValue("/P", "");
                }

                return parametersString;
            }
            set
            {
                // Setting parameters creates /Win if needed, without a file name.
                PdfCosDictionary win = CosAction[PdfNames.Win] as PdfCosDictionary;
                if (win == null)
                {
                    win = new PdfCosDictionary();
                    CosAction[PdfNames.Win] = win;
                }

                win[PdfNames.P] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets a flag specifying whether to open the destination document in a new window. 
        /// If this flag is false, the destination document will replace manner, opening the document in the same window
        /// </summary>
        public bool NewWindow
        {
            // A missing /NewWindow reads as false.
            get { return CosAction.GetBoolValue("/NewWindow", false); }
            set { CosAction[PdfNames.NewWindow] = new PdfCosBoolean(value); }
        }
    }
}
