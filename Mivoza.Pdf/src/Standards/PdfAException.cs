using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Represents the PdfA standard exception.
    /// </summary>
    public class PdfAException : PdfException
    {
        private PdfAError error;

#if !MIVOZA_RT && !NETSTANDARD
        /// <summary>
        /// Initializes a new instance of the PdfAException class with a specified error code and error 
        /// message.
        /// </summary>
        /// <param name="errorCode">The error code that describes conformance error.</param>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        #endif
        public PdfAException(PdfAError errorCode, string message)
          : base(message)
        {
            this.error = errorCode;
        }

        /// <summary>
        /// Gets the error code that describes conformance error.
        /// </summary>
        public PdfAError ErrorCode
        {
            get
            {
                return this.error;
            }
        }
    }

#if !MIVOZA_RT && !NETSTANDARD
    /// <summary>
    /// The exception that is thrown when a conformance validation of a PDF stream or a PDF document to 
    /// requirements defined by PDF/A standard fails and when there is more than one error in the stream
    /// or document.
    /// </summary>
    #endif
    public class PdfAAggregateException : PdfAException
    {
        private PdfAExceptionCollection coll;

#if !MIVOZA_RT && !NETSTANDARD
        /// <summary>
        /// Initializes a new instance of the PdfAAggregateException class with a system defined error 
        /// code, a system supplied error message, and a collection of PdfAExceptions that represents the errors 
        /// that caused the current exception.
        /// </summary>
        /// <param name="errorCode">The error code that describes conformance error.</param>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="collection">The collection of PdfAExceptions that represents the errors 
        /// that caused the current exception.</param>
        #endif
        internal PdfAAggregateException(PdfAError errorCode, string message, List<PdfAException> collection)
          : base(errorCode, message)
        {
            this.coll = new PdfAExceptionCollection(collection);
        }

        /// <summary>
        /// Gets the collection of PdfAExceptions that represents the errors that caused the current exception.
        /// </summary>
        public PdfAExceptionCollection InnerExceptions
        {
            get
            {
                return this.coll;
            }
        }
    }
}
