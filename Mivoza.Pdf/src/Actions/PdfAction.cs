using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// PDF action base class.
    /// </summary>
    public abstract class PdfAction
    {
        PdfCosDictionary cosDictionary;
        PdfActionCollection nextActions;

        /// <summary>
        /// PdfAction base class constructor.
        /// </summary>
        protected PdfAction() : this(new PdfCosDictionary())
        {
        }

        /// <summary>
        /// PdfAction created from cos object.
        /// </summary>
        /// <param name="cosAction">PdfCosDictionary object representing action.</param>
        protected PdfAction(PdfCosDictionary cosAction)
        {
            // The wrapper shares this dictionary rather than copying it, so every property setter
            // below writes straight into the document object.
            cosDictionary = cosAction;

            // A /Next entry that is a single dictionary is stored as a one-element array, so the
            // collection shares the array the document holds, as after setting Actions. Loading
            // alone leaves the action's modified flag as it was.
            PdfCosArray nextArray = cosAction[PdfNames.Next] as PdfCosArray;
            PdfCosDictionary nextDictionary = cosAction[PdfNames.Next] as PdfCosDictionary;
            if (nextDictionary != null)
            {
                bool modified = cosAction.IsModified;
                nextArray = new PdfCosArray();
                nextArray.Add(nextDictionary);
                cosAction[PdfNames.Next] = nextArray;
                nextArray.IsModified = false;
                cosAction.IsModified = modified;
            }
            if (nextArray != null)
            {
                nextActions = new PdfActionCollection(nextArray);
            }
        }

        /// <summary>
        /// PdfCosObject representing this action.
        /// </summary>
        public PdfCosDictionary CosAction
        {
            get { return cosDictionary; }
        }

        /// <summary>
        /// Actions to be performed after this action has completed.
        /// </summary>
        public PdfActionCollection Actions
        {
            get { return nextActions; }
            // The collection and the /Next entry are replaced together, so later edits to the
            // collection also reach the document through its shared array.
            set
            {
                nextActions = value;
                if (value != null)
                {
                    cosDictionary[PdfNames.Next] = value.CosArray;
                }
                else
                {
                    cosDictionary[PdfNames.Next] = null;
                }
            }
        }

        /// <summary>
        /// Internal factory to create actions based on PdfCosObject.
        /// </summary>
        /// <param name="cosAction">PdfCosDictionary object representing action.</param>
        /// <returns>PdfAction object. Could be derived class depending on type of action.</returns>
        public static PdfAction CreateAction(PdfCosDictionary cosAction)
        {
            PdfAction pdfAction = null;

            if (cosAction != null)
            {
                // GetStringValue yields the given default, an empty string, when /S is absent, and an
                // empty string matches no branch.
                string s = cosAction.GetStringValue("/S", "");

                if (s == "/GoTo")
                {
                    pdfAction = new PdfGoToAction(cosAction);
                }
                else if (s == "/GoToR")
                {
                    pdfAction = new PdfRemoteGoToAction(cosAction);
                }
                else if (s == "/Launch")
                {
                    pdfAction = new PdfLaunchAction(cosAction);
                }
                else if (s == "/URI")
                {
                    pdfAction = new PdfUriAction(cosAction);
                }
                else if (s == "/JavaScript")
                {
                    pdfAction = new PdfJavaScriptAction(cosAction);
                }
                else if (s == "/SubmitForm")
                {
                    pdfAction = new PdfSubmitFormAction(cosAction);
                }
                else if (s == "/ResetForm")
                {
                    pdfAction = new PdfResetFormAction(cosAction);
                }
                else if (s == "/Hide")
                {
                    pdfAction = new PdfHideAction(cosAction);
                }
                else if (s == "/Named")
                {
                    pdfAction = new PdfNamedAction(cosAction);
                }
                else if (s == "/GoTo3DView")
                {
                    pdfAction = new PdfGoTo3DViewAction(cosAction);
                }
            }

            return pdfAction;
        }
    }
}
