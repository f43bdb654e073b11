namespace Mivoza.Pdf.Graphics
{
    public abstract partial class PdfFont
    {
        /// <summary>
        /// Width of one character in 1/1000 em.
        /// </summary>
        internal abstract double GetCharWidth(char c);

        /// <summary>
        /// Line height in points at the current size.
        /// </summary>
        internal abstract double LineHeight { get; }

        /// <summary>
        /// Height of a text line in points, used to place underline and strikethrough.
        /// </summary>
        internal abstract double TextHeight { get; }

        /// <summary>
        /// True when the font is written into page content as plain text operators.
        /// </summary>
        internal abstract bool IsPlainText { get; }

        /// <summary>
        /// Encoded string data for a Tj operator, enclosed in its delimiters.
        /// </summary>
        internal abstract byte[] GetEncodedStringData(string text);

        /// <summary>
        /// Name of the font, as written in /BaseFont; also the key of the font in resource dictionaries.
        /// </summary>
        internal virtual string ResourceName
        {
            get { return this.Name; }
        }
    }
}
