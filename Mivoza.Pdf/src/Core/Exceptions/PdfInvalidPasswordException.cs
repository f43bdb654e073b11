using System;
namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Represents the errors that occur indicating that user or owner password is invalid.
    /// </summary>
    public class PdfInvalidPasswordException : PdfException
    {
        // Constructors

        /// <summary>
        /// Initializes instance of PdfInvalidPasswordException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        internal PdfInvalidPasswordException(string message) : this(message, null)
        {
        }

        /// <summary>
        /// Initializes instance of PdfInvalidPasswordException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The System.Exception that is the cause of this exception.</param>
        internal PdfInvalidPasswordException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
