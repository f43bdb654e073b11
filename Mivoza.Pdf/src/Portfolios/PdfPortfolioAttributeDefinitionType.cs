namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// Specifies <see cref="PdfPortfolio.AttributeDefinitions"/> attribute type.
    /// </summary>
    public enum PdfPortfolioAttributeDefinitionType
    {
        /// <summary>
        /// No type.
        /// <para>It means the portfolio is RDF without UI extensions.</para>
        /// </summary>
        NoType = -2,
        /// <summary>
        /// Unknown type.
        /// <para>Collection RDF (UI Extensions) and PDFPortfolioInfo (Conforming Document type) extensions are used together in the PDF portfolio.</para>
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// String type.
        /// </summary>
        String = 0,
        /// <summary>
        /// Date type.
        /// </summary>
        Date = 1,
        /// <summary>
        /// Number type.
        /// </summary>
        Number = 2,
        /// <summary>
        /// File name type.
        /// </summary>
        FileName = 3,
        /// <summary>
        /// Description type.
        /// </summary>
        Description = 4,
        /// <summary>
        /// Modification date type.
        /// </summary>
        ModDate = 5,
        /// <summary>
        /// Creation date type.
        /// </summary>
        CreationDate = 6,
        /// <summary>
        /// Size type.
        /// </summary>
        Size = 7,
    }
}
