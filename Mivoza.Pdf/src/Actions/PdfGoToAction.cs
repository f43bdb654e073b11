/*
 * Wraps a /GoTo action and keeps Destination in step with its /D entry. The loading constructor
 * turns /D into a page-number, page-direct or named destination. The setter writes back either the
 * named destination's string object or the destination's array.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// The class represents GoTo action.
    /// </summary>
    public class PdfGoToAction : PdfAction
    {
        PdfDestination destination;

        /// <summary>
        /// Creates blank PdfGoToAction.
        /// </summary>
        public PdfGoToAction()
        {
            CosAction[PdfNames.S] = PdfNames.GoTo;
        }

        internal PdfGoToAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            PdfCosArray destArray = cosAction[PdfNames.D] as PdfCosArray;
            if (destArray != null)
            {
                // A leading number means a page index, as in [3 /Fit]; any other first element,
                // such as a page reference, gives a direct page destination.
                if (destArray[0] is PdfCosNumber)
                {
                    destination = new PdfPageNumberDestination(destArray);
                }
                else
                {
                    destination = new PdfPageDirectDestination(destArray);
                }
            }
            else
            {
                // A string /D names a destination; any other /D type leaves Destination null.
                PdfCosString destString = cosAction[PdfNames.D] as PdfCosString;
                if (destString != null)
                {
                    destination = new PdfNamedDestination();
                    ((PdfNamedDestination)destination).NameObject = destString;
                }
            }
        }

        /// <summary>
        /// Gets or set PdfDestination to go to.
        /// </summary>
        public PdfDestination Destination
        {
            get { return destination; }
            set
            {
                // Assigning the instance already held does nothing, so /D is not rewritten from
                // it.
                if (!ReferenceEquals(destination, value))
                {
                    destination = value;
                    if (destination == null)
                    {
                        CosAction[PdfNames.D] = null;
                    }
                    else
                    {
                        // Named destinations are stored as their string object; all other kinds
                        // use DestinationArray.
                        PdfNamedDestination namedDestination = destination as PdfNamedDestination;
                        if (namedDestination != null)
                        {
                            CosAction[PdfNames.D] = namedDestination.NameObject;
                        }
                        else
                        {
                            CosAction[PdfNames.D] = destination.DestinationArray;
                        }
                    }
                }
            }
        }
    }
}
