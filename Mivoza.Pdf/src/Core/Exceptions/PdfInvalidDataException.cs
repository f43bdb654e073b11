using System;
namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Represents the errors that occur in case of specifying invalid data, reading of which causes an exception.
    /// </summary>
    public class PdfInvalidDataException : PdfException
    {
        // Constructors

        /// <summary>
        /// Initializes instance of PdfInvalidDataException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        internal PdfInvalidDataException(string message) : this(message, null)
        {
        }

        /// <summary>
        /// Initializes instance of PdfInvalidDataException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The System.Exception that is the cause of this exception.</param>
        internal PdfInvalidDataException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
