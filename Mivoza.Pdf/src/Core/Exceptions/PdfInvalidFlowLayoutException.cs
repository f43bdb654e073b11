using System;
namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Represents the errors that occur in case of specifying an invalid layout.
    /// </summary>
    public class PdfInvalidFlowLayoutException : PdfException
    {
        // Constructors

        /// <summary>
        /// Initializes instance of PdfInvalidFlowLayoutException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        internal PdfInvalidFlowLayoutException(string message) : this(message, null)
        {
        }

        /// <summary>
        /// Initializes instance of PdfInvalidFlowLayoutException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The System.Exception that is the cause of this exception.</param>
        internal PdfInvalidFlowLayoutException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
