/*
 * Wraps a /Named action and maps its /N name to and from PdfActionName. A new action is written
 * with /NextPage so its dictionary always has a name.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// The class represents Named action. Predefined named actions supported by conforming reader.
    /// </summary>
    public class PdfNamedAction : PdfAction
    {
        /// <summary>
        /// Creates blank PdfNamedAction.
        /// </summary>
        public PdfNamedAction()
        {
            CosAction[PdfNames.S] = PdfNames.Named;
            // Writes /N through the setter, so a blank action has a name.
            NamedAction = PdfActionName.NextPage;
        }

        internal PdfNamedAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {

        }

        /// <summary>
        /// Gets or sets action name.
        /// </summary>
        public PdfActionName NamedAction
        {
            get
            {
                // A missing or unmatched /N reads as FirstPage, the same as a real /FirstPage.
                PdfActionName retVal = PdfActionName.FirstPage;

                string s = CosAction.GetStringValue("/N", "");

                if (s == "/FirstPage")
                {
                    retVal = PdfActionName.FirstPage;
                }
                else if (s == "/LastPage")
                {
                    retVal = PdfActionName.LastPage;
                }
                else if (s == "/NextPage")
                {
                    retVal = PdfActionName.NextPage;
                }
                else if (s == "/PrevPage")
                {
                    retVal = PdfActionName.PrevPage;
                }
                else if (s == "/Print")
                {
                    retVal = PdfActionName.Print;
                }

                return retVal;
            }
            set
            {
                // The enum name gets a slash prefix, so PrevPage becomes "/PrevPage" before the
                // name lookup.
                CosAction[PdfNames.N] = PdfNames.GetMatchingName("/" + value.ToString());
            }
        }
    }
}
