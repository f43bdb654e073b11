using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// Represent specifies visual page labeling.
    /// </summary>
    public class PdfPageLabelingRange
    {
        private PdfCosDictionary cosDictionary;
        /// <summary>
        /// The document page number is stored only in this field, not in the dictionary, and the
        /// internal constructor leaves it at 0.
        /// </summary>
        private int documentPageNumber;

        /// <summary>
        /// Initializes a new instance of PdfPageLabelingRange class.
        /// </summary>
        public PdfPageLabelingRange()
        {
            cosDictionary = new PdfCosDictionary();
            // Defaults give a label numbering from 1 in Arabic digits with no prefix, starting at
            // the first page.
            DocumentPageNumber = 0;
            LabelPageNumber = 1;
            Prefix = "";
            PageLabelNumberStyle = PdfPageLabelNumberStyle.Arabic;
        }

        /// <summary>
        /// Initializes a new instance of PdfPageLabelingRange class.
        /// </summary>
        /// <param name="cosDictionary">The page labels dictionary.</param>
        internal PdfPageLabelingRange(PdfCosDictionary cosDictionary)
        {
            this.cosDictionary = cosDictionary;
        }

        /// <summary>
        /// Gets or sets range COS dictionary.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return cosDictionary;
            }
            set
            {
                cosDictionary = value;
            }
        }

        /// <summary>
        /// Gets or sets document page number.
        /// </summary>
        public int DocumentPageNumber
        {
            get
            {
                return documentPageNumber;
            }
            set
            {
                documentPageNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the page number that is associated with the document page number.
        /// </summary>
        public int LabelPageNumber
        {
            get
            {
                // A missing St entry reads as 1.
                return cosDictionary.GetIntValue("/St", 1);
            }
            set
            {
                cosDictionary[PdfNames.St] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the PDF label prefix.
        /// </summary>
        public string Prefix
        {
            get
            {
                return cosDictionary.GetStringValue("/P", "");
            }
            set
            {
                // An empty prefix is still written as an empty string entry.
                cosDictionary[PdfNames.P] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Gets or sets the page label number style.
        /// </summary>
        public PdfPageLabelNumberStyle PageLabelNumberStyle
        {
            get
            {
                // A missing or unknown S entry reads as None.
                PdfPageLabelNumberStyle pageLabelNumberStyle = PdfPageLabelNumberStyle.None;
                string pageLabelNumberStyleString = cosDictionary.GetStringValue("/S", "");

                switch (pageLabelNumberStyleString)
                {
                    case "/D":
                        pageLabelNumberStyle = PdfPageLabelNumberStyle.Arabic;
                        break;

                    case "/R":
                        pageLabelNumberStyle = PdfPageLabelNumberStyle.UppercaseRoman;
                        break;

                    case "/r":
                        pageLabelNumberStyle = PdfPageLabelNumberStyle.LowercaseRoman;
                        break;

                    case "/A":
                        pageLabelNumberStyle = PdfPageLabelNumberStyle.UppercaseLetter;
                        break;

                    case "/a":
                        pageLabelNumberStyle = PdfPageLabelNumberStyle.LowercaseLetter;
                        break;
                }
                return pageLabelNumberStyle;
            }
            set
            {
                // Any style not listed, such as None, writes an S name built from an empty string.
                string styleName = "";

                switch (value)
                {
                    case PdfPageLabelNumberStyle.Arabic:
                        styleName = "/D";
                        break;

                    case PdfPageLabelNumberStyle.UppercaseRoman:
                        styleName = "/R";
                        break;

                    case PdfPageLabelNumberStyle.LowercaseRoman:
                        styleName = "/r";
                        break;

                    case PdfPageLabelNumberStyle.UppercaseLetter:
                        styleName = "/A";
                        break;

                    case PdfPageLabelNumberStyle.LowercaseLetter:
                        styleName = "/a";
                        break;
                }
                cosDictionary[PdfNames.S] = new PdfCosName(styleName);
            }
        }
    }
}
