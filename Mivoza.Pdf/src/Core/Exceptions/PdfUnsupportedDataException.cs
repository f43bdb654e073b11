using System;
namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Represents the errors that occur in case of specifying data which cannot be processed with API functionality.
    /// </summary>
    public class PdfUnsupportedDataException : PdfException
    {
        // Constructors

        /// <summary>
        /// Initializes instance of PdfUnsupportedDataException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        internal PdfUnsupportedDataException(string message) : this(message, null)
        {
        }

        /// <summary>
        /// Initializes instance of PdfUnsupportedDataException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The System.Exception that is the cause of this exception.</param>
        internal PdfUnsupportedDataException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
