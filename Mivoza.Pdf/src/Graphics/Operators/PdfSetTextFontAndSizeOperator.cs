using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents operator that sets the text font in the graphics state.
    /// </summary>
    public class PdfSetTextFontAndSizeOperator:PdfContentStreamOperator
    {
        #region Private field(s)

        /// <summary>
        /// Font resource ID.
        /// </summary>
        private PdfCosName fontID;

        /// <summary>
        /// Font size.
        /// </summary>
        private double fontSize;

        /// <summary>
        /// Register flag.
        /// </summary>
        private bool register;

        /// <summary>
        /// The font.
        /// </summary>
        private PdfFont font;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Creates new instance of the PdfSetTextFontAndSizeOperator class.
        /// </summary>
        public PdfSetTextFontAndSizeOperator() : base(PdfContentStreamOperatorType.SetTextFontAndSize) {}

        /// <summary>
        /// Creates new instance of the PdfSetTextFontAndSizeOperator class.
        /// </summary>
        /// <param name="fontID">Font resource ID.</param>
        /// <param name="fontSize">Font size.</param>
        public PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize):base(PdfContentStreamOperatorType.SetTextFontAndSize)
        {
            // Nothing is registered for an operator built from an ID and size alone, because
            // register stays false.
            this.fontID = fontID;
            this.fontSize = fontSize;
        }

        /// <summary>
        /// Creates new instance of the PdfSetTextFontAndSizeOperator class.
        /// </summary>
        /// <param name="fontID">Font resource ID.</param>
        /// <param name="fontSize">Font size.</param>
        /// <param name="font">The font.</param>
        internal PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize, PdfFont font):this(fontID, fontSize)
        {
            // Setting the field directly leaves register false, so this font is not added to
            // the resources unless the Font property is assigned later.
            this.font = font;
        }

        #endregion

        #region Public propertie(s)

        /// <summary>
        /// Gets or sets font resource ID.
        /// </summary>
        public PdfCosName FontID
        {
            get
            {
                return fontID;
            }
            set
            {
                // Rejecting null here keeps an ID that was already set from being cleared through
                // the property.
                if(value == null) throw (new ArgumentNullException("FontID"));

                fontID = value;
            }
        }

        /// <summary>
        /// Gets or sets font size.
        /// </summary>
        public double FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                // No range check is made. Zero and negative sizes are written unchanged.
                fontSize = value;
            }
        }

        /// <summary>
        /// Gets or sets font emulator.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return font;
            }
            set
            {
                // Registration is flagged only when a different instance is assigned. Assigning
                // the same font again clears the flag.
                register = value != font;
                font = value;
            }
        }

        #endregion

        #region Overriden method(s)

        /// <summary>
        /// Writes the operator to a stream.
        /// </summary>
        /// <param name="stream">Stream to write to.</param>
        internal override void WriteTo(Stream stream)
        {
            // Without a font ID nothing is written, neither the size nor the operator, and nothing
            // is registered.
            if(fontID != null)
            {
                // The operands are written as the name, then a separator, then the size, then the
                // operator token. Changing this order breaks the operator.
                stream.WriteText(fontID.Value);
                stream.WriteByte(PdfStrings.ENAVAIL);

                stream.WriteNumbers(fontSize);

                base.WriteTo(stream);

                // All three must hold. A missing context or font skips registration without an
                // error.
                if(register && font != null && Context != null)
                {
                    // A missing Resources dictionary, or a value of another type, is replaced by a
                    // new empty dictionary.
                    PdfCosDictionary resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                    if(resources == null)
                    {
                        resources = new PdfCosDictionary();
                        Context.ContentStreamContainer[PdfNames.Resources] = resources;
                    }

                    // A missing Font subdictionary, or a value of another type, is replaced by a
                    // new empty dictionary.
                    PdfCosDictionary dictionary2 = resources[PdfNames.Font] as PdfCosDictionary;
                    if(dictionary2 == null)
                    {
                        dictionary2 = new PdfCosDictionary();
                        resources[PdfNames.Font] = dictionary2;
                    }
                    // This overwrites any existing entry under the same ID, so a duplicate ID
                    // points at the last font written.
                    dictionary2[fontID] = font.FontDictionary;
                }
            }
        }

        #endregion
    }
}
