using System;

namespace Mivoza.Pdf.Redaction
{
    /// <summary>
    /// Specifies the page contents marked item types to redact. Multiple types can be combined using OR operator.
    /// </summary>
    [Flags]
    public enum PdfContentRedactType
    {
        /// <summary>
        /// Specifies that text must be redacted.
        /// </summary>
        Text = 1,
        /// <summary>
        /// Specifies that images must be redacted.
        /// </summary>
        Image = 2,
    }
}
