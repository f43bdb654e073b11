using System;
namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Represents the errors that occur during PDF document processing.
    /// </summary>
    public class PdfException : Exception
    {
        // Constructors

        /// <summary>
        /// Initializes instance of PdfException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        internal PdfException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes instance of PdfException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The System.Exception that is the cause of this exception.</param>
        internal PdfException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
