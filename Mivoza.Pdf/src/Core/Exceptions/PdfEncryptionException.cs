using System;
namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Represents the errors that occur during encryption or decryption of PDF documents.
    /// </summary>
    public class PdfEncryptionException : PdfException
    {
        // Constructors

        /// <summary>
        /// Initializes instance of PdfEncryptionException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        internal PdfEncryptionException(string message) : this(message, null)
        {
        }

        /// <summary>
        /// Initializes instance of PdfEncryptionException class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The System.Exception that is the cause of this exception.</param>
        internal PdfEncryptionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
