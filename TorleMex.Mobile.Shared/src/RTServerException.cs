/*
 * An exception that keeps an optional HTTP status string next to the message and serves Message
 * from its own _message field instead of the base text. Called directly, the three-argument
 * constructor puts the status in front of the message, or uses "Unknown error" when both status
 * and message are null.
 */
using System;

namespace TorleMex.Mobile.Shared
{
    public class RTServerException : Exception
    {
        public RTServerException(String message) : this(message, null, null)
        {
            _message = message;
        }

        public RTServerException(String message, String httpStatus) : this(message, httpStatus, null)
        {
            _message = message;
        }

        /// <summary>
        /// Both fields are public and writable, so any holder of the exception can change what
        /// Message and HttpStatus return.
        /// </summary>
        public String _message = "";
        public String _httpStatus = "";

        public RTServerException(String message, String httpStatus, Exception e)
            : base(message, e)
        {
            // This is stored even when null, so HttpStatus then returns null rather than the ""
            // initializer.
            _httpStatus = httpStatus;
            // With status "404" and message "Not found", _message becomes "404 Not found"; with no
            // status and no message it becomes "Unknown error".
            if (httpStatus != null)
            {
                _message = (httpStatus + " " + message);
            }
            else
            {
                _message = (message ?? "Unknown error");
            }
        }

        public String HttpStatus
        {
            get
            {
                return _httpStatus;
            }
        }

        public override string Message
        {
            get
            {
                return _message;
            }
        }

    }
}
