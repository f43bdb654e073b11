using System;
namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Represents the errors that occur when the document page content stream contains incorrect data.
    /// </summary>
    public class PdfInvalidPageContentException : PdfException
    {
        // Constructors

        /// <summary>
        /// Initializes instance of PdfInvalidPageContentException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public PdfInvalidPageContentException(string message) : this(message, null)
        {
        }

        /// <summary>
        /// Initializes instance of PdfInvalidPageContentException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The System.Exception that is the cause of this exception.</param>
        internal PdfInvalidPageContentException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
