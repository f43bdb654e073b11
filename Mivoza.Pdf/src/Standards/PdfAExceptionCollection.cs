using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Represents a collection of PdfAExceptions that represents the errors 
    /// that caused conformance exception to be thrown.
    /// </summary>
    public class PdfAExceptionCollection : ReadOnlyCollection<PdfAException>
    {
        internal PdfAExceptionCollection(List<PdfAException> errors)
          : base(errors)
        {
        }
    }

    /// <summary>
    /// Base class for standard-specific pdf formatters.
    /// </summary>
    public abstract class PdfStandardFormatter
    {
        #if !MIVOZA_RT && !NETSTANDARD
        /// <summary>
        /// Initializes a new instance of the PdfStandardFormatter class.
        /// </summary>
        #endif
        protected PdfStandardFormatter()
        {
        }

        internal virtual void Validate(PdfFixedDocument doc, bool metadataOnly)
        {
        }

        internal virtual void UpdateMetadata(PdfFixedDocument doc)
        {
        }
    }
}
